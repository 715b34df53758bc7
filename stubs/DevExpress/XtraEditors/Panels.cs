// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.ComponentModel;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    /// <summary>A WinForms Panel with a single border unless BorderStyle is NoBorder.</summary>
    public partial class PanelControl : Panel, ISupportInitialize
    {
        BorderStyles borderStyle;

        public PanelControl()
        {
            base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        public new BorderStyles BorderStyle
        {
            get => borderStyle;
            set { borderStyle = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A WinForms GroupBox; its Text is the caption.</summary>
    public partial class GroupControl : GroupBox, ISupportInitialize
    {
        public GroupStyle GroupStyle { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A thin etched line across the middle of the control, inside its Padding.</summary>
    public partial class SeparatorControl : Control, ISupportInitialize
    {
        public SeparatorControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            Padding = new Padding(9);
            TabStop = false;
        }

        protected override Size DefaultSize => new Size(100, 19);

        /// <summary>Kept for the designer; the line is drawn the same either way.</summary>
        public bool AutoSizeMode { get; set; }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnPaint(PaintEventArgs e)
        {
            var r = new Rectangle(Padding.Left, Padding.Top, Math.Max(0, Width - Padding.Horizontal), Math.Max(0, Height - Padding.Vertical));
            int y = r.Top + r.Height / 2;
            e.Graphics.DrawLine(SystemPens.ControlDark, r.Left, y, r.Right, y);
            e.Graphics.DrawLine(SystemPens.ControlLightLight, r.Left, y + 1, r.Right, y + 1);
            base.OnPaint(e);
        }
    }

    /// <summary>A WinForms Splitter (docked left unless told otherwise).</summary>
    public partial class SplitterControl : Splitter
    {
    }
}
