// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.Utils.Drawing;
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList.ViewInfo
{
    /// <summary>Where a column header is drawn, and its caption area.</summary>
    public partial class ColumnInfo : ObjectInfoArgs
    {
        internal ColumnInfo(TreeListColumn? column) { Column = column; }
        internal TreeListColumn? Column { get; }
        internal string Caption => Column?.Caption ?? string.Empty;
        public Rectangle CaptionRect { get; set; }
    }

    /// <summary>The header infos of a tree list, by column.</summary>
    public partial class ColumnsInfo
    {
        readonly TreeList treeList;
        internal ColumnsInfo(TreeList treeList) { this.treeList = treeList; }

        public ColumnInfo? this[TreeListColumn column] => treeList.GetColumnInfo(column);
    }

    public partial class TreeListViewInfo
    {
        internal TreeListViewInfo(TreeList treeList) { ColumnsInfo = new ColumnsInfo(treeList); }
        public ColumnsInfo ColumnsInfo { get; }
    }

    /// <summary>Draws a column header: a raised button face and the caption in CaptionRect.</summary>
    internal sealed class HeaderPainter : ObjectPainter
    {
        internal Font Font = Control.DefaultFont;
        internal Color ForeColor = SystemColors.ControlText;

        public override void DrawObject(ObjectInfoArgs e)
        {
            if (e.Cache == null) return;
            var g = e.Cache.Graphics;
            g.FillRectangle(SystemBrushes.Control, e.Bounds);
            ControlPaint.DrawBorder3D(g, e.Bounds, Border3DStyle.Etched, Border3DSide.Right | Border3DSide.Bottom);
            if (e is ColumnInfo ci)
                TextRenderer.DrawText(g, Utils.HtmlText.Strip(ci.Caption), Font, ci.CaptionRect, ForeColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }
    }
}
