// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Drawing
{
    /// <summary>A view info to draw, with the cache and bounds to draw it in.</summary>
    public partial class ControlGraphicsInfoArgs
    {
        public ControlGraphicsInfoArgs(BaseEditViewInfo viewInfo, GraphicsCache cache, Rectangle bounds) { ViewInfo = viewInfo; Cache = cache; Bounds = bounds; }
        internal BaseEditViewInfo ViewInfo { get; }
        internal GraphicsCache Cache { get; }
        internal Graphics Graphics => Cache.Graphics;
        internal Rectangle Bounds { get; }
    }

    /// <summary>Draws an editor's value as text.</summary>
    public partial class BaseEditPainter
    {
        public virtual void Draw(ControlGraphicsInfoArgs info)
        {
            var vi = info.ViewInfo;
            var fore = vi.Appearance.ForeColor.IsEmpty ? SystemColors.WindowText : vi.Appearance.ForeColor;
            TextRenderer.DrawText(info.Graphics, vi.DisplayText, vi.Appearance.Font, info.Bounds, fore,
                TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    public partial class TextEditPainter : BaseEditPainter { }
}
