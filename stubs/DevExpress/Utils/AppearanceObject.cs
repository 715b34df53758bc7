// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.Utils.Drawing;

namespace DevExpress.Utils
{
    /// <summary>Which of an appearance's settings are in force.</summary>
    public partial class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
    }

    /// <summary>Text alignment and wrapping of an appearance.</summary>
    public partial class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
        public WordWrap WordWrap { get; set; }

        internal StringFormat ToStringFormat()
        {
            var sf = new StringFormat(StringFormat.GenericDefault);
            sf.Alignment = HAlignment switch { HorzAlignment.Center => StringAlignment.Center, HorzAlignment.Far => StringAlignment.Far, _ => StringAlignment.Near };
            sf.LineAlignment = VAlignment == VertAlignment.Top ? StringAlignment.Near : StringAlignment.Center;
            if (WordWrap == WordWrap.NoWrap) sf.FormatFlags |= StringFormatFlags.NoWrap;
            // Trimming is always an ellipsis in this stub, which has no Trimming setting in
            // TextOptions, unlike DevExpress, where TextOptions.Trimming chooses it.
            sf.Trimming = StringTrimming.EllipsisCharacter;
            return sf;
        }
    }

    /// <summary>Colours, font and text options of a painted element.</summary>
    public partial class AppearanceObject
    {
        Color backColor, foreColor;
        Font? font;
        FontStyle fontStyleDelta;

        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();

        internal event EventHandler? Changed;
        void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        public Color BackColor { get => backColor; set { backColor = value; Options.UseBackColor = !value.IsEmpty; OnChanged(); } }
        public Color ForeColor { get => foreColor; set { foreColor = value; Options.UseForeColor = !value.IsEmpty; OnChanged(); } }

        Font? styledFont;

        /// <summary>The font set (or the default one) with FontStyleDelta added.</summary>
        public Font Font
        {
            get
            {
                var f = font ?? Control.DefaultFont;
                if (fontStyleDelta == FontStyle.Regular || (f.Style & fontStyleDelta) == fontStyleDelta) return f;
                if (styledFont == null || styledFont.Style != (f.Style | fontStyleDelta) || styledFont.Size != f.Size || styledFont.FontFamily.Name != f.FontFamily.Name)
                    styledFont = new Font(f, f.Style | fontStyleDelta);
                return styledFont;
            }
            set { font = value; Options.UseFont = value != null; OnChanged(); }
        }

        public FontStyle FontStyleDelta { get => fontStyleDelta; set { fontStyleDelta = value; OnChanged(); } }

        public void Assign(AppearanceObject source)
        {
            backColor = source.backColor; foreColor = source.foreColor;
            font = source.font; fontStyleDelta = source.fontStyleDelta;
            Options.UseBackColor = source.Options.UseBackColor; Options.UseForeColor = source.Options.UseForeColor;
            Options.UseFont = source.Options.UseFont; Options.UseTextOptions = source.Options.UseTextOptions;
            TextOptions.HAlignment = source.TextOptions.HAlignment; TextOptions.VAlignment = source.TextOptions.VAlignment;
            TextOptions.WordWrap = source.TextOptions.WordWrap;
            OnChanged();
        }

        public void DrawBackground(GraphicsCache cache, Rectangle bounds)
        {
            if (backColor.IsEmpty) return;
            using var b = new SolidBrush(backColor);
            cache.Graphics.FillRectangle(b, bounds);
        }

        public void DrawString(GraphicsCache cache, string text, Rectangle bounds)
        {
            using var b = new SolidBrush(foreColor.IsEmpty ? SystemColors.WindowText : foreColor);
            using var sf = TextOptions.ToStringFormat();
            cache.Graphics.DrawString(text, Font, b, bounds, sf);
        }
    }
}
