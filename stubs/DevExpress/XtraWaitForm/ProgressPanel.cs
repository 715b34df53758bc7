// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.Utils;

namespace DevExpress.XtraWaitForm
{
    /// <summary>A "please wait" panel: a caption, a description and a marquee progress bar.</summary>
    public partial class ProgressPanel : UserControl
    {
        readonly Label caption = new Label { AutoSize = true, Font = new Font(Control.DefaultFont, FontStyle.Bold), Text = "Please Wait" };
        readonly Label description = new Label { AutoSize = true, Text = "Loading ..." };
        readonly ProgressBar bar = new ProgressBar { Style = ProgressBarStyle.Marquee, Width = 150, Height = 12 };
        bool showCaption = true;

        public ProgressPanel()
        {
            Controls.AddRange(new Control[] { caption, description, bar });
            Appearance.Changed += (s, e) => { if (Appearance.Options.UseBackColor) BackColor = Appearance.BackColor; };
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            ArrangeChildren();
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool AutoHeight { get; set; }
        public bool AutoWidth { get; set; }
        public string Description { get => description.Text; set { description.Text = value; ArrangeChildren(); } }
        public bool ShowCaption { get => showCaption; set { showCaption = value; caption.Visible = value; ArrangeChildren(); } }

        void ArrangeChildren()
        {
            int y = Padding.Top + 4, x = Padding.Left + 8;
            if (showCaption) { caption.Location = new Point(x, y); y += caption.PreferredHeight + 2; }
            description.Location = new Point(x, y);
            y += description.PreferredHeight + 4;
            bar.Location = new Point(x, y);
            y += bar.Height + 6;
            int w = Math.Max(bar.Width, Math.Max(showCaption ? caption.PreferredWidth : 0, description.PreferredWidth)) + x + 8;
            if (AutoWidth) Width = w;
            if (AutoHeight) Height = y + Padding.Bottom;
        }

        protected override void OnPaddingChanged(EventArgs e) { base.OnPaddingChanged(e); ArrangeChildren(); }
    }
}
