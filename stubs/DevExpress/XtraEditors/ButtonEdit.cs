// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>A small button that draws its glyph centred without the text padding a plain Button needs.</summary>
    internal sealed class GlyphButton : Button
    {
        bool pressed;

        public GlyphButton() { SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true); }

        protected override void OnMouseDown(MouseEventArgs e) { pressed = e.Button == MouseButtons.Left; Invalidate(); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { pressed = false; Invalidate(); base.OnMouseUp(e); }
        protected override void OnMouseEnter(EventArgs e) { Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { pressed = false; Invalidate(); base.OnMouseLeave(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            ControlPaint.DrawButton(e.Graphics, ClientRectangle, !Enabled ? ButtonState.Inactive : pressed ? ButtonState.Pushed : ButtonState.Normal);
            var r = ClientRectangle;
            if (pressed) r.Offset(1, 1);
            TextRenderer.DrawText(e.Graphics, Text, Font, r, Enabled ? SystemColors.ControlText : SystemColors.GrayText,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
        }
    }

    /// <summary>
    /// A text editor with buttons at its right (one "…" button when none are defined); a click raises ButtonClick.
    /// </summary>
    public partial class ButtonEdit : TextEdit
    {
        readonly List<Button> buttonControls = new List<Button>();
        static readonly EditorButton DefaultButton = new EditorButton(ButtonPredefines.Ellipsis);

        public ButtonEdit()
        {
            RebuildButtons();
        }

        public RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)PropertiesBase;

        internal override RepositoryItem CreateRepositoryItem() => new RepositoryItemButtonEdit();

        public event ButtonPressedEventHandler? ButtonClick;

        internal override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            // Any TextEditStyle other than Standard only makes the text read-only in this stub,
            // whereas DevExpress hides the text box entirely for HideTextEditor.
            if (PropertiesBase is RepositoryItemButtonEdit p && p.TextEditStyle != TextEditStyles.Standard) MaskBox.ReadOnly = true;
            RebuildButtons();
        }

        /// <summary>The buttons shown when none are defined in Properties.</summary>
        internal virtual IEnumerable<EditorButton> DefaultButtons => new[] { DefaultButton };

        void RebuildButtons()
        {
            if (PropertiesBase is not RepositoryItemButtonEdit p) return;
            SuspendLayout();
            foreach (var b in buttonControls) { Controls.Remove(b); b.Dispose(); }
            buttonControls.Clear();
            // An empty Buttons list shows the default ellipsis button in this stub; in DevExpress
            // the repository item starts with one ellipsis button in Buttons, and clearing Buttons
            // leaves the editor with no buttons.
            var defs = p.Buttons.Count > 0 ? p.Buttons.Where(b => b.Visible).ToList() : DefaultButtons.ToList();
            foreach (var def in defs)
            {
                var b = new GlyphButton { Text = def.Glyph, Dock = DockStyle.Right, Width = 22, TabStop = false, Enabled = Enabled && def.Enabled, Tag = def, Padding = Padding.Empty };
                b.Click += (s, e) => OnButtonClick(def);
                buttonControls.Add(b);
                Controls.Add(b);
            }
            MaskBox.BringToFront();
            ResumeLayout(true);
        }

        internal virtual void OnButtonClick(EditorButton button)
        {
            if (!Enabled) return;
            ButtonClick?.Invoke(this, new ButtonPressedEventArgs(button));
            Properties.RaiseButtonClick(this, button);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            foreach (var b in buttonControls) b.Enabled = Enabled && ((EditorButton)b.Tag!).Enabled;
        }
    }
}
