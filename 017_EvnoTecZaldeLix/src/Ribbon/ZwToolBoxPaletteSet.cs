using System;
using System.Windows;
using EvnoTec.Internal.Windows;

namespace EvnoTec.ZaldeLix.Ribbon
{
    /// <summary>
    /// The palette window that hosts the toolbox; it tells the dock container when its size
    /// changes.
    /// </summary>
    internal class ZwToolBoxPaletteSet : Window
    {
        public event EventHandler<RibbonHostWindowSizeEventArgs> HostSizeChanged;

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            HostSizeChanged?.Invoke(this, new RibbonHostWindowSizeEventArgs(sizeInfo.NewSize));
        }
    }
}
