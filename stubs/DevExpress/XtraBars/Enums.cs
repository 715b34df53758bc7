// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.XtraBars
{
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }

    [Flags]
    public enum BarCanDockStyle { Floating = 1, Left = 2, Top = 4, Right = 8, Bottom = 16, Standalone = 32, All = 63 }

    public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }

    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }

    public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }

    [Flags]
    public enum BarLinkUserDefines { None = 0, PaintStyle = 1, Width = 2, Caption = 4 }

    public enum BarStaticItemSize { None, Content, Spring }

    public enum BarItemLinkAlignment { Default, Left, Right }
}
