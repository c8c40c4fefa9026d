// Stand-in for the CAD host's native classic-menu builder (CyvovelClassicCUI and its menu item structure), which the customization code feeds.
namespace EvnoTec.ZaldeLix.Customization
{
    public struct CyvovelClassicMenuItemInterOp
    {
        public int ChildCount;
    }

    public static unsafe partial class CyvovelClassicCUI
    {
        public enum eClassicUiOrient { eOriActive, eOriTop, eOriBottom, eOriLeft, eOriRight, eOriFloat }

        public enum eClassicUiControl
        {
            kNone, kButton, kComboBox, kComboEdit, kSpinner, kSlider, kColorPicker, kButtonImage, kButtonPulldownImage,
            kButtonFlyoutImage, kButtonPopupImage, kButtonFlyout, kControlContainer, kDockedFlyoutToolbar, kFlyoutToolbar,
            kDockedFullSizeToolbar, kFullSizeToolbar, kDockedToolbar, kNewRow, kText, kSeparator, kEditBox,
        }

        // The stand-in builds no menu: it counts the children handed to a parent item.
        public static void addChildMenuItem(CyvovelClassicMenuItemInterOp* parent, char* menuGroupName, string label, string command)
        {
            parent->ChildCount++;
        }
    }
}
