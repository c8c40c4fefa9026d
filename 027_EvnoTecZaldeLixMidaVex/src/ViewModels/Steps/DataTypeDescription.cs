/*
 * Declares a handler delegate for column visibility changes and an enum choosing whether
 * extraction covers model space objects or all drawing objects.
 */
using EvnoTec.ZaldeLix.Internal;
using EvnoTec.ZaldeLix.MidaVex.Models;
using EvnoTec.ZaldeLix.MidaVex.Views;

namespace EvnoTec.ZaldeLix.MidaVex.ViewModels.Steps
{
    internal delegate void ColVisibleChangedEventHandler(object sender, ColVisibleChangedEventArgs e);

    public enum ExtractionScope
    {
        ModelSpaceObjects,
        AllDrawingObjects,       
    }

}
