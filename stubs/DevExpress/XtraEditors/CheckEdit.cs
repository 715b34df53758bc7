// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// A WinForms CheckBox. With Properties.RadioGroupIndex &gt;= 0 it acts as a radio button: checking it unchecks the
    /// other check editors of the same group in the same parent (their CheckedChanged first, this one's last), and a click
    /// on a checked one leaves it checked.
    /// </summary>
    public partial class CheckEdit : CheckBox
    {
        readonly RepositoryItemCheckEdit properties = new RepositoryItemCheckEdit();
        string? toolTip;

        public CheckEdit()
        {
            properties.PropertiesChanged += (s, e) => ApplyProperties();
        }

        public RepositoryItemCheckEdit Properties => properties;

        public string? ToolTip { get => toolTip; set { toolTip = value; EditorToolTips.Set(this, value); } }

        bool IsRadio => properties.RadioGroupIndex >= 0;

        void ApplyProperties()
        {
            if (properties.Caption != null && Text != properties.Caption) Text = properties.Caption;
            if (AutoSize != properties.AutoWidth) AutoSize = properties.AutoWidth;
            ThreeState = properties.AllowGrayed;
            AutoCheck = !IsRadio && !properties.ReadOnly;
            Invalidate();
        }

        protected override void OnClick(EventArgs e)
        {
            if (IsRadio && !properties.ReadOnly && !Checked) Checked = true;
            base.OnClick(e);
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            if (Checked && IsRadio && Parent != null)
                foreach (var other in Parent.Controls.OfType<CheckEdit>().Where(c => c != this && c.Checked && c.properties.RadioGroupIndex == properties.RadioGroupIndex).ToList())
                    other.Checked = false;
            base.OnCheckedChanged(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            if (!IsRadio)
            {
                base.OnPaint(pevent);
                return;
            }
            var g = pevent.Graphics;
            using (var b = new SolidBrush(BackColor)) g.FillRectangle(b, ClientRectangle);
            int size = 13;
            var glyph = new Rectangle(1, (ClientSize.Height - size) / 2, size, size);
            ControlPaint.DrawRadioButton(g, glyph, (Checked ? ButtonState.Checked : ButtonState.Normal) | (Enabled ? 0 : ButtonState.Inactive));
            var textRect = new Rectangle(glyph.Right + 4, 0, Math.Max(0, ClientSize.Width - glyph.Right - 4), ClientSize.Height);
            TextRenderer.DrawText(g, Text, Font, textRect, Enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            if (Focused && ShowFocusCues) ControlPaint.DrawFocusRectangle(g, textRect);
        }
    }
}
