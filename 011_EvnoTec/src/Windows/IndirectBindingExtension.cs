/*
 * Markup extension whose bound value is itself a binding. It picks a source object: the explicit
 * Source, or else the DataContext of the target element, of a matching ancestor, or of its
 * templated parent. It evaluates Path against that source on a throwaway dependency object,
 * expects a BindingBase there, and returns that binding's own ProvideValue result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace EvnoTec.Windows
{
	class IndirectBindingExtension : MarkupExDataMgd
	{
		/// <summary>
		/// Exists only so the Path can be evaluated through WPF's normal binding engine; the
		/// property is typed BindingBase because the value found at Path must be a binding.
		/// </summary>
		private class DummyBindingTarget : DependencyObject
		{
			public static readonly DependencyProperty BindingBaseProperty =
				DependencyProperty.Register("BindingBase", typeof(BindingBase), typeof(DummyBindingTarget));
		}

		/// <summary>
		/// Gets or sets the binding source.
		/// </summary>
		public object Source
		{
			get { return ValueForObject["MarkupEx_mSource"]; }
			set
			{
				ValueForObject["MarkupEx_mSource"] = value;
			}
		}
		/// <summary>
		/// Gets or sets the binding path.
		/// </summary>
		public PropertyPath Path
		{
			get { return ValueForPropertyPath["MarkupEx_mPath"]; }
			set
			{
				ValueForPropertyPath["MarkupEx_mPath"] = value;
			}
		}
		/// <summary>
		/// Gets or sets the binding relative source.
		/// </summary>
		public RelativeSource RelativeSource
		{
			get { return ValueForRelativeSource["MarkupEx_mRelativeSource"]; }
			set
			{
				ValueForRelativeSource["MarkupEx_mRelativeSource"] = value;
			}
		}

		public IndirectBindingExtension()
			: base()
		{
		}
		/// <summary>
		/// Lets markup give the path as the positional argument.
		/// </summary>
		public IndirectBindingExtension(string path)
			: base()
		{
			ValueForPropertyPath["MarkupEx_mPath"] = new PropertyPath(path);
		}

		/// <summary>
		/// Prefers the templated parent over the visual parent, so a walk from inside a control
		/// template climbs to the templated control.
		/// </summary>
		static FrameworkElement GetParent(FrameworkElement element)
		{
			return (element.TemplatedParent as FrameworkElement)
				   ?? VisualTreeHelper.GetParent(element) as FrameworkElement;
		}
		/// <summary>
		/// Matches the exact runtime type only: with AncestorType Button, a RepeatButton ancestor
		/// is passed over. Returns null when the walk runs out of parents.
		/// </summary>
		static FrameworkElement FindAncestor(FrameworkElement element, Type type)
		{
			while (element != null && type != element.GetType())
				element = GetParent(element);
			return element;
		}
		/// <summary>
		/// Provides a binding.
		/// </summary>
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			IProvideValueTarget provideValueTarget =
				serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
			if (provideValueTarget != null)
			{
				object source = Source;
				// An explicit Source wins, and RelativeSource is then ignored.
				if (source == null)
				{
					DependencyObject target = provideValueTarget.TargetObject as DependencyObject;
					// When the target is not a dependency object, the extension returns itself
					// rather than a value.
					if (target == null)
						return this;
					if (RelativeSource != null)
					{
						FrameworkElement element = target as FrameworkElement;
						// A target that is not a FrameworkElement keeps itself as the target, and
						// RelativeSource is not applied.
						if (element != null)
						{
							switch (RelativeSource.Mode)
							{
							case RelativeSourceMode.FindAncestor:
								target = FindAncestor(element, RelativeSource.AncestorType);
								break;
							case RelativeSourceMode.TemplatedParent:
								target = element.TemplatedParent;
								break;
							// Only FindAncestor and TemplatedParent are handled; Self,
							// PreviousData and the other modes throw.
							default:
								throw new ArgumentException("Unsupported RelativeSourceMode in IndirectBinding");
							}
						}
					}
					// Reached when FindAncestor found no match or the element has no templated
					// parent.
					if (target == null)
						throw new InvalidOperationException(
							"IndirectBinding couldn't resolve its target object");
					// Reads DataContext straight from the resolved element at the time
					// ProvideValue runs.
					source = target.GetValue(FrameworkElement.DataContextProperty);
				}
				Binding binding = new Binding()
					{
						Source = source,
						Path = Path,
					};
				// Setting the binding on the dummy object makes WPF resolve Source and Path at
				// once, so GetValue returns the object found at the path.
				DependencyObject dummyTarget = new DummyBindingTarget();
				DependencyProperty dummyProperty =
					DummyBindingTarget.BindingBaseProperty;
				BindingExpressionBase dummyExpression =
					BindingOperations.SetBinding(dummyTarget, dummyProperty, binding);
				object value = dummyTarget.GetValue(dummyProperty);
				// Keeps the dummy target reachable until its value has been read.
				GC.KeepAlive(dummyTarget);
				// The cast throws InvalidCastException if the value at Path is not a BindingBase.
				if (value != null)
					return ((BindingBase) value).ProvideValue(serviceProvider);

				// Most common err is to not reference a property that the BindingBase exposes, so we try to provide a little more info in debug
				System.Diagnostics.Debug.Assert(false);
				if (System.Diagnostics.Debugger.IsAttached)
					System.Diagnostics.Debugger.Break();
			}
			// Also the result when no IProvideValueTarget service is offered.
			return null;
		}
	}
}
