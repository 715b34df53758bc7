// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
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

        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)PropertiesBase;

        internal override RepositoryItem CreateRepositoryItem() => new RepositoryItemButtonEdit();

        public event ButtonPressedEventHandler? ButtonClick;

        internal override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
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
            var defs = p.Buttons.Count > 0 ? p.Buttons.Where(b => b.Visible).ToList() : DefaultButtons.ToList();
            foreach (var def in defs)
            {
                var b = new Button { Text = def.Glyph, Dock = DockStyle.Right, Width = 22, TabStop = false, Enabled = Enabled && def.Enabled, Tag = def, Padding = Padding.Empty };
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
