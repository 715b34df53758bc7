// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.XtraBars
{
    public enum BarDockStyle { None, Left, Top, Right, Bottom }

    [Flags]
    public enum BarCanDockStyle { Left = 2, Top = 4, Bottom = 16 }

    public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }

    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }

    public enum BarItemPaintStyle { Standard, Caption }

    [Flags]
    public enum BarLinkUserDefines { None = 0, PaintStyle = 1, Width = 2 }

    public enum BarStaticItemSize { Content, Spring }

    public enum BarItemLinkAlignment { Default, Right }
}
