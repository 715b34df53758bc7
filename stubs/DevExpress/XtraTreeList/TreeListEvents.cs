// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Menu;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList
{
    public enum TreeListViewStyle { Default, TreeList, TreeView }

    public enum NodeCheckBoxStyle { Default, None, Check }

    public enum TreeListMultiSelectMode { RowSelect, CellSelect }

    public enum TreeListBestFitMode { Default, Fast }

    public enum TreeListBestFitNodes { Default, All, TopLevel }

    /// <summary>Which part of a tree list a point is over.</summary>
    public enum HitInfoType { None, Empty, Column, ColumnEdge, Cell, Button, NodeCheckBox, RowIndent }

    public partial class NodeEventArgs : EventArgs
    {
        internal NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
    }

    public delegate void NodeEventHandler(object sender, NodeEventArgs e);

    public partial class CheckNodeEventArgs : NodeEventArgs
    {
        internal CheckNodeEventArgs(TreeListNode node, CheckState prevState, CheckState state) : base(node) { PrevState = prevState; State = state; }
        public CheckState PrevState { get; }
        public CheckState State { get; set; }
        /// <summary>
        /// CanCheck is internal and fixed at true in this stub, unlike DevExpress, where a
        /// BeforeCheckNode handler can set it to false to stop the node's check state from
        /// changing.
        /// </summary>
        internal bool CanCheck => true;
    }

    public delegate void CheckNodeEventHandler(object sender, CheckNodeEventArgs e);

    public partial class BeforeExpandEventArgs : NodeEventArgs
    {
        internal BeforeExpandEventArgs(TreeListNode node) : base(node) { }
        /// <summary>
        /// CanExpand is internal and fixed at true in this stub, unlike DevExpress, where a
        /// BeforeExpand handler can set it to false to keep the node collapsed.
        /// </summary>
        internal bool CanExpand => true;
    }

    public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);

    public partial class FocusedNodeChangedEventArgs : NodeEventArgs
    {
        internal FocusedNodeChangedEventArgs(TreeListNode? node) : base(node!) { }
    }

    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public partial class CustomRowFilterEventArgs : EventArgs
    {
        internal CustomRowFilterEventArgs(TreeListNode node, bool visible) { Node = node; Visible = visible; }
        public TreeListNode Node { get; }
        public bool Visible { get; set; }
        public bool Handled { get; set; }
    }

    public delegate void CustomRowFilterEventHandler(object sender, CustomRowFilterEventArgs e);

    public partial class GetCustomNodeCellStyleEventArgs : EventArgs
    {
        internal GetCustomNodeCellStyleEventArgs(TreeListNode node, AppearanceObject appearance) { Node = node; Appearance = appearance; }
        public TreeListNode Node { get; }
        public AppearanceObject Appearance { get; }
    }

    public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);

    public partial class GetCustomNodeCellEditEventArgs : EventArgs
    {
        internal GetCustomNodeCellEditEventArgs(TreeListNode node, TreeListColumn column, RepositoryItem? item) { Node = node; Column = column; RepositoryItem = item; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public RepositoryItem? RepositoryItem { get; set; }
    }

    public delegate void GetCustomNodeCellEditEventHandler(object sender, GetCustomNodeCellEditEventArgs e);

    public partial class CellValueChangedEventArgs : EventArgs
    {
        internal CellValueChangedEventArgs(TreeListNode node, TreeListColumn column, object? value) { Node = node; Column = column; Value = value; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public object? Value { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public partial class CustomColumnDisplayTextEventArgs : EventArgs
    {
        internal CustomColumnDisplayTextEventArgs(TreeListNode node, TreeListColumn column, object? value, string displayText)
        { Node = node; Column = column; Value = value; DisplayText = displayText; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        public object? Value { get; }
        public string DisplayText { get; set; }
    }

    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);

    public partial class CalcNodeHeightEventArgs : NodeEventArgs
    {
        internal CalcNodeHeightEventArgs(TreeListNode node, int nodeHeight) : base(node) { NodeHeight = nodeHeight; }
        public int NodeHeight { get; set; }
    }

    public delegate void CalcNodeHeightEventHandler(object sender, CalcNodeHeightEventArgs e);

    /// <summary>Base of the custom-draw arguments: where to draw, with what, and whether the handler did it.</summary>
    public partial class TreeListCustomDrawEventArgs : EventArgs
    {
        internal TreeListCustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance)
        { Cache = cache; Bounds = bounds; Appearance = appearance; }
        public GraphicsCache Cache { get; }
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
        public bool Handled { get; set; }
        internal Action? DefaultDrawAction { get; set; }

        /// <summary>Draws the element the default way now, with the current Appearance.</summary>
        public void DefaultDraw() { DefaultDrawAction?.Invoke(); Handled = true; }
    }

    public partial class CustomDrawNodeCellEventArgs : TreeListCustomDrawEventArgs
    {
        internal CustomDrawNodeCellEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, TreeListNode node, TreeListColumn column, string cellText, object? cellValue)
            : base(cache, bounds, appearance) { Node = node; Column = column; CellText = cellText; CellValue = cellValue; }
        public TreeListNode Node { get; }
        public TreeListColumn Column { get; }
        internal string CellText { get; set; }
        internal object? CellValue { get; }
    }

    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

    public partial class CustomDrawColumnHeaderEventArgs : TreeListCustomDrawEventArgs
    {
        internal CustomDrawColumnHeaderEventArgs(GraphicsCache cache, ColumnInfo info, ObjectPainter painter, AppearanceObject appearance)
            : base(cache, info.Bounds, appearance) { Info = info; Painter = painter; }
        public TreeListColumn? Column => Info.Column;
        public ColumnInfo Info { get; }
        public ObjectPainter Painter { get; }
    }

    public delegate void CustomDrawColumnHeaderEventHandler(object sender, CustomDrawColumnHeaderEventArgs e);

    /// <summary>A cell value about to be put on the clipboard; a handler may change it.</summary>
    public partial class TreeListClipboardValue
    {
        internal TreeListClipboardValue(TreeListColumn column, object? value) { Column = column; Value = value; }
        public TreeListColumn Column { get; }
        public object? Value { get; set; }
    }

    public partial class ClipboardNodeCopyingEventArgs : EventArgs
    {
        internal ClipboardNodeCopyingEventArgs(TreeListNode node, List<TreeListClipboardValue?> values) { Node = node; Values = values; }
        internal TreeListNode Node { get; }
        public DevExpress.XtraExport.Helpers.ClipboardInfoType Type => DevExpress.XtraExport.Helpers.ClipboardInfoType.Copy;
        public List<TreeListClipboardValue?> Values { get; }
    }

    public delegate void ClipboardNodeCopyingEventHandler(object sender, ClipboardNodeCopyingEventArgs e);

    public partial class PopupMenuShowingEventArgs : EventArgs
    {
        internal PopupMenuShowingEventArgs(TreeListMenu menu, TreeListHitInfo hitInfo) { Menu = menu; HitInfo = hitInfo; }
        public TreeListMenu Menu { get; }
        public TreeListHitInfo HitInfo { get; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    /// <summary>What is under a point of a tree list.</summary>
    public partial class TreeListHitInfo
    {
        internal TreeListHitInfo(HitInfoType hitInfoType, TreeListNode? node, TreeListColumn? column)
        { HitInfoType = hitInfoType; Node = node; Column = column; }
        public HitInfoType HitInfoType { get; }
        public TreeListNode? Node { get; }
        public TreeListColumn? Column { get; }
        public bool InRow => Node != null;
        internal bool InColumn => HitInfoType == HitInfoType.Column || HitInfoType == HitInfoType.ColumnEdge;
    }
}
