using System.Windows;
using EvnoTec.ZaldeLix.Internal;

namespace EvnoTec.ZaldeLix.LivePreview
{
    /// <summary>
    /// Provides the attached properties used to setup Live Preview bindings for an element. 
    /// </summary>
    public class LivePreviewBindings : DependencyObject
    {
        #region Private Fields
        /// <summary>
        /// Identity alone marks this object; compare with it by reference, since it has no other
        /// content.
        /// </summary>
        public static readonly object mEndPreview = new object(); 
        #endregion

        #region Public Fields

        /// <summary>
        /// Defines the IsPreviewable attached property.
        /// </summary>
        public static readonly DependencyProperty IsPreviewableProperty =
            DependencyProperty.RegisterAttached("IsPreviewable", typeof(bool), typeof(LivePreviewBindings), new UIPropertyMetadata(false));

        /// <summary>
        /// Defines the Value attached property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.RegisterAttached("Value", typeof(object), typeof(LivePreviewBindings), new UIPropertyMetadata(mEndPreview));

        /// <summary>
        /// Defines the Target attached property.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.RegisterAttached("Target", typeof(object), typeof(LivePreviewBindings),
                                   new FrameworkPropertyMetadata(mEndPreview, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Defines the IsPreviewing attached property.
        /// </summary>
        public static readonly DependencyProperty IsPreviewingProperty =
            DependencyProperty.RegisterAttached("IsPreviewing", typeof(bool), typeof(LivePreviewBindings), new UIPropertyMetadata(false));

        /// <summary>
        /// Defines the IsMarked attached property.
        /// </summary>
        public static readonly DependencyProperty IsMarkedProperty =
            DependencyProperty.RegisterAttached("IsMarked", typeof(bool), typeof(LivePreviewBindings), new UIPropertyMetadata(false));

        /// <summary>
        /// Defines the Rule attached property.
        /// </summary>
        public static readonly DependencyProperty RuleProperty =
            DependencyProperty.RegisterAttached("Rule", typeof(ILivePreviewRule), typeof(LivePreviewBindings), new UIPropertyMetadata((ILivePreviewRule) null));

        /// <summary>
        /// Defines the PreviewDelay attached property.
        /// </summary>
        public static readonly DependencyProperty PreviewDelayProperty =
            DependencyProperty.RegisterAttached("PreviewDelay", typeof(short), typeof(LivePreviewBindings), new UIPropertyMetadata((short) -1));

        /// <summary>
        /// Used to stop or end the preview and is used in conjunction with the Value property.
        /// </summary>
        public static object EndPreview
        {
            // A shared sentinel object; it is the registered default of both Value and Target, so
            // those properties read as EndPreview until a real value is set.
            get { return mEndPreview; }
        }

        /// <summary>
        /// Instances carry no state; the class only serves as the owner of the attached properties.
        /// </summary>
        public LivePreviewBindings()
        {
            
        } 
        #endregion

        #region Property Accessors
        #region IsPreviewable

        /// <summary>
        /// Gets whether rubber banding is enabled on the element.
        /// </summary>
        /// <param name="obj">The element which is having customization rubber banding enabled.</param>
        /// <returns>The current value of the IsPreviewable property.</returns>
        public static bool GetIsPreviewable(DependencyObject obj)
        {
            // The unboxing cast is safe because the property is registered as bool with default
            // false.
            return (bool) obj.GetValue(IsPreviewableProperty);
        }

        /// <summary>
        /// Sets whether rubber banding is enabled on the element.
        /// </summary>
        /// <param name="obj">The element which is having customization rubber banding enabled.</param>
        public static void SetIsPreviewable(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPreviewableProperty, value);
        }

        #endregion

        #region Value
        /// <summary>
        /// Gets the value of the value attached property.
        /// Used in conjunction with the Target attached property to perform the
        /// two way binding needed in a preview scenario.
        /// </summary>
        /// <param name="obj">The element which is having customization rubber banding enabled.</param>
        /// <returns>The value of the attached property.</returns>
        public static object GetValue(DependencyObject obj)
        {
            // This static method hides DependencyObject.GetValue by name, so use the full
            // ValueProperty call when reading other properties.
            return obj.GetValue(ValueProperty);
        }

        /// <summary>
        /// Sets the value of the value attached property.
        /// Used in conjunction with the Target attached property to perform the
        /// two way binding needed in a preview scenario.
        /// </summary>
        /// <param name="obj">The element which is having customization rubber banding enabled.</param>
        public static void SetValue(DependencyObject obj, object value)
        {
            // Assigning EndPreview puts the property back to its sentinel default.
            obj.SetValue(ValueProperty, value);
        }
        #endregion

        #region Target

        /// <summary>
        /// Gets the value of the target attached property.
        /// Used in conjunction with the Value attached property to perform the two way
        /// binding needed in a preview scenario.
        /// </summary>
        /// <param name="obj">The element which is having customization rubber banding enabled.</param>
        /// <returns>The value of the attached property.</returns>
        public static object GetTarget(DependencyObject obj)
        {
            // Target binds two-way by default, so a value set here flows back to whatever it is
            // bound to.
            return obj.GetValue(TargetProperty);
        }

        /// <summary>
        /// Sets the value of the target attached property.
        /// Used in conjunction with the Value attached property to perform the two way
        /// binding needed in a preview scenario.
        /// </summary>
        /// <param name="obj">The element which is having customization rubber banding enabled.</param>
        public static void SetTarget(DependencyObject obj, object value)
        {
            obj.SetValue(TargetProperty, value);
        }

        #endregion

        #region IsPreviewing

        /// <summary>
        /// Gets whether the object is being previewed.
        /// </summary>
        /// <param name="obj">The element which is having customization rubber banding enabled.</param>
        /// <returns>The current preview status of the element.</returns>
        public static bool GetIsPreviewing(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsPreviewingProperty);
        }

        /// <summary>
        /// Sets whether the object is being previewed.
        /// </summary>
        /// <param name="obj">The element which is having customization rubber banding enabled.</param>
        public static void SetIsPreviewing(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPreviewingProperty, value);
        }
        #endregion

        #region IsMarked

        /// <summary>
        /// Gets whether the object has been evaluated.
        /// </summary>
        /// <param name="obj">The element which is having customization rubber banding enabled.</param>
        /// <returns>The current marking state of the element.</returns>
        public static bool IsEvaluated(DependencyObject obj)
        {
            // Reads IsMarkedProperty; the accessor names differ from the registered name
            // "IsMarked".
            return (bool)obj.GetValue(IsMarkedProperty);
        }

        /// <summary>
        /// Sets whether the object has been evaluated.
        /// </summary>
        /// <param name="obj">The element which is having customization rubber banding enabled.</param>
        public static void SetIsEvaluated(DependencyObject obj, bool value)
        {
            obj.SetValue(IsMarkedProperty, value);
        }
        #endregion

        #region Rule

        /// <summary>
        /// Gets the rule which has been attached.
        /// </summary>
        /// <param name="obj">The element which is having customization rubber banding enabled.</param>
        /// <returns>The current value of the Rule property.</returns>
        public static ILivePreviewRule GetRule(DependencyObject obj)
        {
            return (ILivePreviewRule) obj.GetValue(RuleProperty);
        }

        /// <summary>
        /// Sets the rule which must be attached.
        /// </summary>
        /// <param name="obj">The element which is having customization rubber banding enabled.</param>
        public static void SetRule(DependencyObject obj, ILivePreviewRule value)
        {
            obj.SetValue(RuleProperty, value);
        }

        #endregion

        #region PreviewDelay

        /// <summary>
        /// Gets the delay with which to evaluate the preview.
        /// </summary>
        /// <param name="obj">The element which is having customization rubber banding enabled.</param>
        /// <returns>The current value of the PreviewDelay property.</returns>
        public static short GetPreviewDelay(DependencyObject obj)
        {
            // Defaults to -1, which lies outside the range of a real delay; the cast relies on the
            // short registration.
            return (short) obj.GetValue(PreviewDelayProperty);
        }

        /// <summary>
        /// Sets the delay with which to evaluate the preview.
        /// </summary>
        /// <param name="obj">The element which is having customization rubber banding enabled.</param>
        public static void SetPreviewDelay(DependencyObject obj, short value)
        {
            obj.SetValue(PreviewDelayProperty, value);
        }
        #endregion

        #endregion

    }
}
