/*
 * A WrapPanel subclass that adds no members, so it arranges children exactly like WrapPanel.
 */
using System.Windows.Controls;
using System.Windows;

namespace EvnoTec.ZaldeLix.ViewModel.CommandLine
{
    public class LastFillWrapPanel : WrapPanel
    {
    }
}
