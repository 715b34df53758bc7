// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
// Types of other DevExpress namespaces that only the grid here uses.
namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
}

namespace DevExpress.XtraEditors
{
    /// <summary>What the find panel does with matching rows: highlight them (Search) or hide the others (Filter).</summary>
    public enum FindPanelBehavior { Default, Search, Filter }
}

namespace DevExpress.Utils
{
    /// <summary>Mouse event data a handler can mark as handled to stop the default action.</summary>
    public class DXMouseEventArgs : MouseEventArgs
    {
        public DXMouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta) : base(button, clicks, x, y, delta) { }
        public bool Handled { get; set; }
    }
}
