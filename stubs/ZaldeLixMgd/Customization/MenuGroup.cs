// Stand-in for the CAD host's customization object model: the menu group and the elements it holds (macros, double-click actions, Lisp files, classic menus).
using System.Collections.Generic;

namespace EvnoTec.ZaldeLix.Customization
{
    public partial class MenuGroup
    {
        public DoubleClickCollection DoubleClickActions { get; } = new DoubleClickCollection();
        public LspFileCollection LspFiles { get; } = new LspFileCollection();
        public MacroGroupCollection MacroGroups { get; } = new MacroGroupCollection();
    }

    public partial class LspFileCollection : List<string> { }
    public partial class MacroGroupCollection : List<MacroGroup> { }
    public partial class MenuMacroCollection : List<MenuMacro> { }
    public partial class DoubleClickCollection : List<DoubleClickAction> { }
    public partial class ButtonItemCollection : List<ButtonItem> { }
    public partial class ImageMenuItemCollection : List<ImageMenuItem> { }

    public partial class MacroGroup
    {
        public MenuMacroCollection MenuMacros { get; } = new MenuMacroCollection();
    }

    public partial class MenuMacro
    {
        public string ElementID { get; set; }
        public Macro macro { get; set; }
    }

    public partial class Macro
    {
        public string Name { get; set; }
        public string Command { get; set; }
        public string MacroAlia { get; set; }
        public string CLICommand { get; set; }
    }

    // An element that runs a macro.
    public partial class CustomizationReference
    {
        public MenuMacro MenuMacroReference { get; set; }
    }

    public partial class DoubleClickCmd : CustomizationReference { }

    public partial class DoubleClickAction
    {
        public string DxfName { get; set; }
        public DoubleClickCmd DoubleClickCmd { get; set; }
    }

    public partial class MenuAccelerator : CustomizationReference
    {
        public string AccKeys { get; set; }
        public string VirtualChar { get; set; }
        public string AccelChar { get; set; }
        public string AcceleratorShortcutKey { get; set; }
    }

    public partial class ButtonItem : CustomizationReference { }

    public partial class ButtonGroup
    {
        public ButtonItemCollection ButtonItems { get; } = new ButtonItemCollection();
    }

    public partial class ImageMenuItem : CustomizationReference
    {
        public string Name { get; set; }
    }

    public partial class ImageMenu
    {
        public ImageMenuItemCollection ImageMenuItems { get; } = new ImageMenuItemCollection();
    }

    public enum ControlType
    {
        BUTTON, COMBOBOX, COMBOEDIT, SPINNER, SLIDER, COLORPICKER, BUTTONIMAGE, BUTTONPULLDOWNIMAGE, BUTTONFLYOUTIMAGE,
        BUTTONPOPUPIMAGE, BUTTONFLYOUT, CONTROLCONTAINER, DOCKFLOATEDTOOLBAR, FLYOUTTOOLBAR, DOCKFULLSIZE, FULLSIZETOOLBAR,
        DOCKTOOLBAR, NEWROW, TEXT, SEPARATOR, EDITBOX,
    }
}
