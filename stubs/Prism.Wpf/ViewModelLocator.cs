// Stand-in for Prism's ViewModelLocator (Prism.Wpf): the AutoWireViewModel attached property. Set on a view, it
// gives the view without a DataContext a new view model found by Prism's naming rule (Views.X -> ViewModels.XViewModel)
// when that class has a parameterless constructor; a view model that needs arguments is left to the view's owner.
using System;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty =
            DependencyProperty.RegisterAttached("AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator), new PropertyMetadata(null, OnAutoWireViewModelChanged));

        public static bool? GetAutoWireViewModel(DependencyObject obj)
        {
            return (bool?)obj.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(DependencyObject obj, bool? value)
        {
            obj.SetValue(AutoWireViewModelProperty, value);
        }

        private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as FrameworkElement;
            if (view == null || (bool?)e.NewValue != true || view.DataContext != null)
                return;
            var viewType = view.GetType();
            string name = viewType.FullName.Replace(".Views.", ".ViewModels.");
            name += name.EndsWith("View", StringComparison.Ordinal) ? "Model" : "ViewModel";
            var viewModelType = viewType.Assembly.GetType(name);
            if (viewModelType != null && viewModelType.GetConstructor(Type.EmptyTypes) != null)
                view.DataContext = Activator.CreateInstance(viewModelType);
        }
    }
}
