namespace EvnoTec.ZaldeLix.Customization
{
    static partial class CustSectionManager
    {
        //***readImageMenuItem***//
        unsafe static private void readImageMenuItem(ImageMenuItem imageMenuItem, char* pMenuGroupName, CyvovelClassicMenuItemInterOp* pChildMenuItem)
        {
            // The item's label and macro command go to the native classic menu as a child item.
            MenuMacro menuMacroRef = imageMenuItem.MenuMacroReference;
            string command = (null != menuMacroRef && null != menuMacroRef.macro) ? menuMacroRef.macro.Command : null;
            CyvovelClassicCUI.addChildMenuItem(pChildMenuItem, pMenuGroupName, imageMenuItem.Name, command);
        }
    }
}
