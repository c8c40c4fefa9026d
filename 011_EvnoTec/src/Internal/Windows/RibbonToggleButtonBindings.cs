/*
 * Keeps an optional binding for a toggle button's check state on the button's bindings object and
 * reads or writes the state through it. HasCheckStateBinding and the Try methods report whether
 * such a binding exists; when none does, the Try methods return false and leave the work to the
 * caller. GetCheckStateBinding falls back to a new Binding on the button's own CheckState
 * property, and SetCheckStateBinding creates the bindings object on demand.
 */
using System.Windows;
using System.Windows.Data;
using EvnoTec.Windows;

namespace EvnoTec.Internal.Windows
{
    internal class RibbonToggleButtonBindings : RibbonCommandItemBindings
    {
        /// <summary>
        /// Defaults to false rather than null, and bindings on this property are two-way unless
        /// they say otherwise; changes go through the inherited OnDependencyPropertyChanged
        /// callback.
        /// </summary>
        public static readonly DependencyProperty CheckStateProperty = DependencyProperty.Register("CheckState", typeof(bool?), typeof(RibbonToggleButtonBindings), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnDependencyPropertyChanged));

        private BindingBase CheckStateBinding
        {
            get;
            set;
        }

        public static bool TryGetCheckState(RibbonToggleButton button, out bool? value)
        {
            var b = button.Bindings as RibbonToggleButtonBindings;

            if (b != null && b.CheckStateBinding != null)
            {
                value = (bool?)RibbonItemBindings.GetValue(b, CheckStateProperty, b.CheckStateBinding);
                return true;
            }

            // On a false return the out value is null, which callers cannot tell apart from a
            // bound null; only the return value distinguishes the two.
            value = default(bool?);
            return false;
        }

        public static bool TrySetCheckState(RibbonToggleButton button, bool? value)
        {
            var b = button.Bindings as RibbonToggleButtonBindings;

            if (b != null && b.CheckStateBinding != null)
            {
                RibbonItemBindings.SetValue(b, CheckStateProperty, b.CheckStateBinding, value);
                return true;
            }
            return false;
        }

        public static BindingBase GetCheckStateBinding(RibbonToggleButton button)
        {
            var b = button.Bindings as RibbonToggleButtonBindings;
            if (b == null || b.CheckStateBinding == null)
            {
                // A new Binding is built on each call rather than cached, so callers get an object
                // of their own.
                var sb = new Binding()
                {
                    Source = button,
                    Path = new PropertyPath("CheckState")
                };
                return sb;
            }
            else {
                return b.CheckStateBinding;
            }
        }

        public static void SetCheckStateBinding(RibbonToggleButton button, BindingBase bind)
        {
            var b = button.Bindings as RibbonToggleButtonBindings;
            // A bindings object of another type counts as absent too, since the as cast yields
            // null, so a new one is requested from the button.
            if (b == null)
            {
                b = button.CreateBindings() as RibbonToggleButtonBindings;
            }
            // Passing null clears the stored binding, after which HasCheckStateBinding returns
            // false and GetCheckStateBinding falls back to the button's own property.
            b.CheckStateBinding = bind;
        }
        public static bool HasCheckStateBinding(RibbonToggleButton button)
        {
            var b = button.Bindings as RibbonToggleButtonBindings;
            return b != null && b.CheckStateBinding != null;
        }
    }
}
