// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.Utils;

namespace DevExpress.XtraTreeList
{
    public partial class TreeListOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
        public bool AllowExpandOnDblClick { get; set; } = true;
        public bool AutoPopulateColumns { get; set; } = true;
        public bool ResizeNodes { get; set; } = true;
        public bool AutoNodeHeight { get; set; } = true;
    }

    public partial class TreeListOptionsView
    {
        public bool ShowRoot { get; set; } = true;
        internal bool ShowColumns => true;
        public bool AutoWidth { get; set; } = true;
        public NodeCheckBoxStyle RootCheckBoxStyle { get; set; }
        internal bool ShowCheckBoxes => false;
        public TreeListBestFitNodes BestFitNodes { get; set; }
        public TreeListBestFitMode BestFitMode { get; set; }
        public int BestFitMaxNodeCount { get; set; }
    }

    public partial class TreeListOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public TreeListMultiSelectMode MultiSelectMode { get; set; }
        public bool KeepSelectedOnClick { get; set; }
        public bool SelectNodesOnRightClick { get; set; }
        public bool UseIndicatorForSelection { get; set; }
    }

    public partial class TreeListOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
        public bool EnableNodeMenu { get; set; } = true;
        public DefaultBoolean ShowAddNodeItems { get; set; }
        public bool ShowAutoFilterRowItem { get; set; } = true;
        public bool ShowExpandCollapseItems { get; set; } = true;
    }

    public partial class TreeListOptionsCustomization
    {
        public bool AllowFilter { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool AllowQuickHideColumns { get; set; } = true;
        public bool AllowBandMoving { get; set; } = true;
        public bool AllowBandResizing { get; set; } = true;
        public bool ShowBandsInCustomizationForm { get; set; } = true;
    }

    public partial class TreeListOptionsFilter
    {
        public bool AllowFilterEditor { get; set; } = true;
    }

    public partial class TreeListOptionsFind
    {
        public bool AllowFindPanel { get; set; } = true;
    }

    public partial class TreeListOptionsClipboard
    {
        public DefaultBoolean AllowCopy { get; set; }
        public DefaultBoolean AllowCsvFormat { get; set; }
        public DefaultBoolean AllowExcelFormat { get; set; }
        public DefaultBoolean AllowHtmlFormat { get; set; }
        public DefaultBoolean AllowRtfFormat { get; set; }
        public DefaultBoolean AllowTxtFormat { get; set; }
        public DevExpress.Export.ClipboardMode ClipboardMode { get; set; }
        public DefaultBoolean CopyCollapsedData { get; set; }
        public DefaultBoolean CopyColumnHeaders { get; set; }
        public DefaultBoolean CopyNodeHierarchy { get; set; }
        public DevExpress.Export.PasteMode PasteMode { get; set; }
    }
}
