/*
 * Declares the enumerations and event-handler delegate signatures used by the customization code.
 * Most enums carry XmlType so XmlSerializer can read and write them, and many members carry a
 * DescriptionAttribute string that can be read back through reflection. The enums hold no logic,
 * so any behaviour comes from the code that switches on them or stores their numbers.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace EvnoTec.ZaldeLix.Customization
{
    /// <summary>
    /// Members without explicit values are numbered from 0, so Above is 0 and Below is 1.
    /// XmlSerializer writes enum member names, so renaming any member here changes the XML it reads
    /// and writes.
    /// </summary>
    [XmlType()]
    public enum QuickAccessToolbarOrientation
    {
        [Description("IDS_Above")]
        Above,
        [Description("IDS_Below")]
        Below
    }

    [XmlType()]
    public enum RibbonAutoHideMode
    {
        /// <summary>
        /// None of these members has a Description attribute, so code that looks one up gets
        /// nothing for this enum.
        /// </summary>
        None,

        HidePanelBar,

        HidePanel,

        TruncatePanelBar,
    }

    [XmlType()]
    public enum RibbonButtonStyle
    {
        [Description("IDS_LargeWithText")]
        LargeWithText,

        [Description("IDS_LargeWithHorizontalText")]
        LargeWithHorizontalText,

        [Description("IDS_LargeWithoutText")]
        LargeWithoutText,

        [Description("IDS_SmallWithText")]
        SmallWithText,

        [Description("IDS_SmallWithoutText")]
        SmallWithoutText,
         
        /// <summary>
        /// The only member of this enum without a Description; it takes the next value, 5.
        /// </summary>
        SmallOnlyText,
        
    }

    [XmlType()]
    public enum RibbonFoldPanelItemSize
    {
        /// <summary>
        /// Numbering starts at 1, giving Small=1, Medium=2 and Large=3, so a zero-initialized field
        /// holds 0, which names no member.
        /// </summary>
        [Description("IDS_Small")]
        Small = 1,

        [Description("IDS_Medium")]
        Medium ,

        [Description("IDS_Large")]
        Large 
    }

    [XmlType()]
    public enum RibbonFoldPanelResizeStyle
    {
        [Description("IDS_None")]
        None,

        [Description("IDS_DoNotResize")]
        DoNotResize,
    }

    /// <summary>
    /// No XmlType here, and 2 is left unnamed: None is 0, Standard follows as 1, Large is set to 3,
    /// so casting 2 gives a value with no member.
    /// </summary>
    public enum RibbonImageSize : int
    {
        [Description("None")]
        None = 0, 
        [Description("Standard")]
        Standard , 
        [Description("Large")]
        Large = 3 
    }

    /// <summary>
    /// Without an access modifier this enum is internal, so only its own assembly can use it.
    /// </summary>
    [XmlType]
    enum RibbonItemSize
    {
        [Description("Standard")]
        Standard = 1, 
        [Description("Medium")]
        Medium = 2, 
        [Description("Large")]
        Large = 3 
    }

    /// <summary>
    /// Each lock takes its own bit so modes combine with |; LockAll is 1|2|4 = 7, and
    /// LockDockedPanels|LockTabs is 5. Test a single lock with (mode &amp; LockTabs) != 0 rather
    /// than ==.
    /// </summary>
    [XmlType()]
    [System.Flags]
    public enum RibbonLockModes
    {
        None = 0, 
        LockDockedPanels = 1, 
        LockFloatingPanels = 2, 
        LockTabs = 4, 
        LockAll = LockDockedPanels | LockFloatingPanels | LockTabs 
    }

    [XmlType()]
    public enum RibbonPanelOrient
    {
        /// <summary>
        /// Docked is 1 and Floating 2; 0 has no member.
        /// </summary>
        [Description("IDS_Docked")]
        Docked = 1,

        [Description("IDS_Floatingg")]
        Floating
    }

    [XmlType()]
    public enum RibbonPanelResizeStyle
    {
        [Description("IDS_Default")]
        Default,

        [Description("IDS_NoCollapse")]
        NoCollapse,

        [Description("IDS_CollapseLast")]
        CollapseLast,
    }

    [XmlType()]
    public enum RibbonRowPanelResizeStyle
    {
        [Description("IDS_None")]
        None,

        [Description("IDS_NeverHideText")]
        NeverHideText,

        [Description("IDS_NeverWrap")]
        NeverWrap,

        [Description("IDS_NeverShrink")]
        NeverShrink,

        [Description("IDS_DoNotResize")]
        DoNotResize,
    }

    [XmlType()]
    public enum RibbonSeparatorStyle
    {
        /// <summary>
        /// Line is 1 and Spacer 2, so 0 names no member.
        /// </summary>
        [Description("IDS_Line")]
        Line = 1,

        [Description("IDS_Spacer")]
        Spacer 
    }

    [XmlType()]
    public enum RibbonSplitButtonBehavior
    {
        /// <summary>
        /// Values run from DropDownFollow=1 to SplitFollowStaticText=5.
        /// </summary>
        [Description("IDS_DropDownFollow")]
        DropDownFollow = 1,

        [Description("IDS_DropDownNoFollow")]
        DropDownNoFollow,

        [Description("IDS_SplitFollow")]
        SplitFollow,

        [Description("IDS_SplitNoFollow")]
        SplitNoFollow,

        [Description("IDS_SplitFollowStaticText")]
        SplitFollowStaticText,
    }

    [XmlType()]
    public enum RibbonSplitButtonListStyle
    {
        /// <summary>
        /// Icon=1, IconText=2, Descriptive=3.
        /// </summary>
        [Description("IDS_Icon")]
        Icon = 1,

        [Description("IDS_IconText")]
        IconText,

        [Description("IDS_Descriptive")]
        Descriptive,
    }

    /// <summary>
    /// Has no XmlType and no Description attributes.
    /// </summary>
    public enum ShortcutKeyChangeAction
    {
        NameChanged,
        KeyChanged
    }

    /// <summary>
    /// Internal like RibbonItemSize; off is 0 and on is 1.
    /// </summary>
    enum StatusBarToggle
    {
        [Description("IDS_Off")]
        off,

        [Description("IDS_On")]
        on,
    }

    [XmlType()]
    public enum TabDisplayPosition
    {
        [Description("IDS_Ribbon")]
        Ribbon,

        [Description("IDS_Toolbox")]
        Toolbox,
    }

    [XmlType()]
    public enum TabWorkspaceBehavior
    {
        [Description("IDS_AddTabOnly")]
        AddTabOnly,

        [Description("IDS_MergeTabOnly")]
        MergeTabOnly,

        [Description("IDS_MergeOrAddTab")]
        MergeOrAddTab,
    }

    [XmlType()]
    public enum ToolbarOrient
    {
        /// <summary>
        /// Values run from floating=1 to right=5, so 0 matches no orientation.
        /// </summary>
        [Description("IDS_Floating")]
        floating = 1,

        [Description("IDS_Top")]
        top,

        [Description("IDS_Bottom")]
        bottom,

        [Description("IDS_Left")]
        left,

        [Description("IDS_Right")]
        right,
    }

    [XmlType()]
    public enum ToolbarVisible
    {
        [Description("IDS_Hide")]
        hide,

        [Description("IDS_Show")]
        show,
    }

    /// <summary>
    /// Each delegate here takes the sender and an event-args object of the named type, matching the
    /// usual .NET event pattern.
    /// </summary>
    public delegate void ToolPanelNameChangedEventHandler(object sender, ToolPanelNameChangedEventArgs e);

    public delegate void ToolbarNameChangedEventHandler(object sender, ToolbarNameChangedEventArgs e);

    public delegate void ShortcutKeyChangedEventHandler(object sender, ShortcutKeyChangedEventArgs e);

    public enum UpdateType
    {
        None,

        New,

        Modified,
    }

    /// <summary>
    /// Year members are numbered in order from 0 for 2006 to 19 for 2025, so comparing values by
    /// number follows year order.
    /// </summary>
    public enum Version
    {
        [Description("2006")]
        TwoThousandSix,

        [Description("2007")]
        TwoThousandSeven,

        [Description("2008")]
        TwoThousandEight,

        [Description("2009")]
        TwoThousandNine,

        [Description("2010")]
        TwoThousandTen,

        [Description("2011")]
        TwoThousandEleven,

        [Description("2012")]
        TwoThousandTwelve,

        [Description("2013")]
        TwoThousandThirteen,

        [Description("2014")]
        TwoThousandFourteen,

        [Description("2015")]
        TwoThousandFifteen,

        [Description("2016")]
        TwoThousandSixteen,

        [Description("2017")]
        TwoThousandSeventeen,

        [Description("2018")]
        TwoThousandEighteen,

        [Description("2019")]
        TwoThousandNineteen,

        [Description("2020")]
        TwoThousandTwenty,

        [Description("2021")]
        TwoThousandTwentyOne,

        [Description("2022")]
        TwoThousandTwentyTwo,

        [Description("2023")]
        TwoThousandTwentyThree,

        [Description("2024")]
        TwoThousandTwentyFour,

        [Description("2025")]
        TwoThousandTwentyFive,

        /// <summary>
        /// CurrentVersion is 20 and Unknown is 21. Adding a year before them shifts both numbers,
        /// which changes any stored numeric value.
        /// </summary>
        CurrentVersion,
        Unknown
    }

    public delegate void WSQuickAccessToolbarChangedEventHandler(object sender, WSQuickAccessToolbarChangedEventArgs e);

    public delegate void WSToolbarChangedEventHandler(object sender, WSToolbarChangedEventArgs e);

    /// <summary>
    /// no=0, yes=1, ignore=2.
    /// </summary>
    [XmlType()]
    public enum YesNoIgnoreToggle
    {
        [Description("IDS_No")]
        no,

        [Description("IDS_Yes")]
        yes,

        [Description("IDS_Ignore")]
        ignore,
    }
}
