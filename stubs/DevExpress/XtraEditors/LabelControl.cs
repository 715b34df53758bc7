// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.LookAndFeel;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

    /// <summary>
    /// A WinForms Label that draws its text with its Appearance (alignment, wrapping, font, colour).
    /// With AllowHtmlString the markup is stripped for display.
    /// </summary>
    public partial class LabelControl : Label
    {
        LabelAutoSizeMode autoSizeMode;
        bool allowHtmlString;
        string? toolTip;

        public LabelControl()
        {
            AutoSize = true;
            Appearance.Changed += (s, e) => ApplyAppearance();
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        /// <summary>
        /// This LookAndFeel is never read by the stub, so the label is not skinned; in DevExpress
        /// it selects the skin the label is painted with.
        /// </summary>
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

        public bool AllowHtmlString { get => allowHtmlString; set { allowHtmlString = value; UpdateSize(); Invalidate(); } }

        public LabelAutoSizeMode AutoSizeMode
        {
            get => autoSizeMode;
            set { autoSizeMode = value; AutoSize = value is LabelAutoSizeMode.Default or LabelAutoSizeMode.Horizontal; UpdateSize(); }
        }

        public string? ToolTip { get => toolTip; set { toolTip = value; EditorToolTips.Set(this, value); } }

        string DisplayText => allowHtmlString ? HtmlText.Strip(Text) : Text;

        void ApplyAppearance()
        {
            if (Appearance.Options.UseForeColor || !Appearance.ForeColor.IsEmpty) ForeColor = Appearance.ForeColor;
            if (Appearance.Options.UseBackColor || !Appearance.BackColor.IsEmpty) BackColor = Appearance.BackColor;
            if (Appearance.Options.UseFont) Font = Appearance.Font;
            else if (Appearance.FontStyleDelta != FontStyle.Regular) Font = new Font(Font, Font.Style | Appearance.FontStyleDelta);
            UpdateSize();
            Invalidate();
        }

        TextFormatFlags Flags
        {
            get
            {
                var o = Appearance.TextOptions;
                var f = TextFormatFlags.TextBoxControl | (UseMnemonic ? 0 : TextFormatFlags.NoPrefix);
                f |= o.HAlignment switch { HorzAlignment.Center => TextFormatFlags.HorizontalCenter, HorzAlignment.Far => TextFormatFlags.Right, _ => TextFormatFlags.Left };
                f |= o.VAlignment == VertAlignment.Center ? TextFormatFlags.VerticalCenter : TextFormatFlags.Top;
                if (o.WordWrap == WordWrap.NoWrap && autoSizeMode != LabelAutoSizeMode.Vertical) f |= TextFormatFlags.SingleLine;
                else if (autoSizeMode is LabelAutoSizeMode.None or LabelAutoSizeMode.Vertical) f |= TextFormatFlags.WordBreak;
                return f;
            }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            var pad = Padding.Size;
            if (autoSizeMode == LabelAutoSizeMode.Vertical)
            {
                int w = Math.Max(1, Width - pad.Width);
                var s = TextRenderer.MeasureText(DisplayText.Length == 0 ? " " : DisplayText, Font, new Size(w, int.MaxValue), Flags | TextFormatFlags.WordBreak);
                return new Size(Width, s.Height + pad.Height);
            }
            var size = TextRenderer.MeasureText(DisplayText.Length == 0 ? " " : DisplayText, Font, Size.Empty, Flags & ~TextFormatFlags.WordBreak);
            return new Size(size.Width + pad.Width, size.Height + pad.Height);
        }

        void UpdateSize()
        {
            if (autoSizeMode == LabelAutoSizeMode.Vertical)
            {
                int h = GetPreferredSize(Size.Empty).Height;
                if (Height != h) Height = h;
            }
            else if (AutoSize)
            {
                var s = GetPreferredSize(Size.Empty);
                if (Size != s) Size = s;
            }
        }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); UpdateSize(); Invalidate(); }
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); UpdateSize(); }
        protected override void OnPaddingChanged(EventArgs e) { base.OnPaddingChanged(e); UpdateSize(); }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (autoSizeMode == LabelAutoSizeMode.Vertical) UpdateSize();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var rect = new Rectangle(Padding.Left, Padding.Top, Math.Max(0, ClientSize.Width - Padding.Horizontal), Math.Max(0, ClientSize.Height - Padding.Vertical));
            TextRenderer.DrawText(e.Graphics, DisplayText, Font, rect, Enabled ? ForeColor : SystemColors.GrayText, Flags);
        }
    }
}
