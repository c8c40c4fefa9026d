using EvnoTec.ZaldeLix.Internal;

namespace EvnoTec.ZaldeLix.LivePreview
{
    /// <summary>
    /// Provides general infrastructure properties, events, methods for a control.
    /// </summary>
    public class LivePreviewControl : ILivePreviewControl, IPreviewContext
    {
        #region ILivePreviewControl Members

        /// <summary>
        /// Gets or sets the control name which typically should match the name of the control in the dialog.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the control. 
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the control type. 
        /// </summary>
        public PreviewControlType ControlType { get; set; }

        /// <summary>
        /// Gets or sets the name of the rule that applies to custom controls. 
        /// </summary>
        public string Rule { get; set; }

        /// <summary>
        /// Gets or sets the preview delay for a custom control's rule. 
        /// </summary>
        public short PreviewDelay { get; set; }
        #endregion
    }
}
