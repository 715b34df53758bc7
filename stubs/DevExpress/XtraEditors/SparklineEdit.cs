// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.Sparkline;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>An editor that shows a series of numbers as a small chart drawn by its <see cref="View"/>.</summary>
    public partial class RepositoryItemSparklineEdit : RepositoryItem
    {
        public SparklineViewBase View { get; set; } = new LineSparklineView();

        public override BaseEditViewInfo CreateViewInfo() => new SparklineEditViewInfo(this);
        public override BaseEditPainter CreatePainter() => new SparklineEditPainter();
    }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    public partial class SparklineEditViewInfo : BaseEditViewInfo
    {
        internal SparklineEditViewInfo(Repository.RepositoryItemSparklineEdit item) : base(item) { }
    }
}

namespace DevExpress.XtraEditors.Drawing
{
    /// <summary>Draws the view info's values (a double[]) with the editor's sparkline view.</summary>
    public partial class SparklineEditPainter : BaseEditPainter
    {
        public override void Draw(ControlGraphicsInfoArgs info)
            => ((Repository.RepositoryItemSparklineEdit)info.ViewInfo.Item).View.Draw(info.Graphics, info.Bounds, info.ViewInfo.EditValue as double[]);
    }
}
