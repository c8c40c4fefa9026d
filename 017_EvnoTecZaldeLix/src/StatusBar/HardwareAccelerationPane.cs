/*
 * A hybrid status bar item that adds no behavior of its own.
 */
using System.Windows;

namespace EvnoTec.ZaldeLix.StatusBar
{
    public class HardwareAccelerationPane : HybridStatusBarItem
    {
        public HardwareAccelerationPane() : base()
        {
        }
    }
}
