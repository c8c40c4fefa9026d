using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using EvnoTec.Internal.Windows;

namespace EvnoTec.Windows
{
    /// <summary>
    /// Represents type of ribbon panel that is only used for spacing conventions
    /// </summary>
    [PublicApi]
    public class RibbonPanelSpacer : RibbonPanelSource
    {
        /// <summary>
        /// Gets or sets the left border color of the panel spacer.
        /// </summary>
        [DefaultValue("Transparent")]
        [PublicApi]
        public Brush LeftBorderBrush
        {
            get
            {
                return ValueForBrush["PanelSpacer_mLeftBorderBrush"];
            }
            set
            {
                // Reference comparison: a new Brush instance with the same color still counts as a
                // change.
                if (ValueForBrush["PanelSpacer_mLeftBorderBrush"] == value)
                    return;

                ValueForBrush["PanelSpacer_mLeftBorderBrush"] = value;
                // No name constant exists for this property, so this literal must match the
                // property name for bindings to update.
                NotifyPropertyChanged("LeftBorderBrush");
            }
        }

        /// <summary>
        /// Gets or sets the right border color of the panel spacer
        /// </summary>
        [DefaultValue("Transparent")]
        [PublicApi]
        public Brush RightBorderBrush
        {
            get
            {
                return ValueForBrush["PanelSpacer_mRightBorderBrush"];
            }
            set
            {
                // The same reference comparison and literal-name rule as LeftBorderBrush apply
                // here.
                if (ValueForBrush["PanelSpacer_mRightBorderBrush"] == value)
                    return;

                ValueForBrush["PanelSpacer_mRightBorderBrush"] = value;
                NotifyPropertyChanged("RightBorderBrush");
            }
        }
    }
}
