// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.ViewInfo
{
    /// <summary>What an editor painter needs to draw a value: the value, bounds and appearance.</summary>
    public partial class BaseEditViewInfo
    {
        internal BaseEditViewInfo(RepositoryItem item) { Item = item; Appearance.Assign(item.Appearance); }

        internal RepositoryItem Item { get; }
        public object? EditValue { get; set; }
        public Rectangle Bounds { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();

        /// <summary>The text drawn for the value.</summary>
        internal virtual string DisplayText => Item.GetDisplayText(this, EditValue);

        public virtual void CalcViewInfo() { }
    }

    public partial class TextEditViewInfo : BaseEditViewInfo
    {
        internal TextEditViewInfo(RepositoryItem item) : base(item) { }

        /// <summary>The height of one line of text plus the editor's padding.</summary>
        public int CalcMinHeight(Graphics g)
        {
            var size = TextRenderer.MeasureText(g, "Wg", Appearance.Font);
            return size.Height + (Item.BorderStyle == Controls.BorderStyles.NoBorder ? 4 : 8);
        }
    }

    public partial class MemoEditViewInfo : TextEditViewInfo
    {
        internal MemoEditViewInfo(RepositoryItem item) : base(item) { }

        internal override string DisplayText
            => Item is RepositoryItemMemoEdit m && m.AllowHtmlDraw == DefaultBoolean.True ? HtmlText.Strip(base.DisplayText) : base.DisplayText;

        /// <summary>The size of the whole (multi-line) text.</summary>
        public Size CalcBestFit(Graphics g)
            => TextRenderer.MeasureText(g, DisplayText.Length == 0 ? " " : DisplayText, Appearance.Font, Size.Empty, TextFormatFlags.NoPrefix);
    }
}
