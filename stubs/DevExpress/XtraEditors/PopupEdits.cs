// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Repository
{
    public partial class RepositoryItemPopupContainerEdit : RepositoryItemButtonEdit
    {
        public PopupContainerControl? PopupControl { get; set; }
    }

    public partial class RepositoryItemLookUpEdit : RepositoryItemButtonEdit
    {
        object? dataSource;

        /// <summary>The rows to choose from (any enumerable; each row is shown as its text).</summary>
        public object? DataSource { get => dataSource; set { dataSource = value; OnPropertiesChanged(); } }

        public void ForceInitialize() => OnPropertiesChanged();
    }

    public partial class RepositoryItemColorPickEdit : RepositoryItemButtonEdit
    {
        /// <summary>
        /// AutomaticColor, ShowAutomaticButton and ShowSystemColors are only stored: the stub's
        /// ColorPickEdit uses none of them, while DevExpress shows an automatic-colour button and
        /// system colours in its picker.
        /// </summary>
        public Color AutomaticColor { get; set; } = Color.Black;
        public bool ShowAutomaticButton { get; set; } = true;
        public bool ShowSystemColors { get; set; } = true;
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>The panel shown as a popup container editor's drop-down.</summary>
    public partial class PopupContainerControl : PanelControl
    {
        public PopupContainerControl() { Visible = false; }
    }

    /// <summary>
    /// An editor whose drop-down is a PopupContainerControl. The text shows QueryDisplayText's answer (NullText when
    /// empty); closing the drop-down asks QueryResultValue for the new EditValue.
    /// </summary>
    public partial class PopupContainerEdit : ButtonEdit
    {
        ToolStripDropDown? dropDown;

        public PopupContainerEdit() { MaskBox.ReadOnly = true; MaskBox.Click += (s, e) => ShowPopup(); ShowValue(); }

        public new RepositoryItemPopupContainerEdit Properties => (RepositoryItemPopupContainerEdit)PropertiesBase;
        internal override RepositoryItem CreateRepositoryItem() => new RepositoryItemPopupContainerEdit();
        internal override IEnumerable<EditorButton> DefaultButtons => new[] { new EditorButton(ButtonPredefines.Combo) };
        internal override bool AcceptsTypedText => false;

        public event EventHandler? Popup;
        public event QueryDisplayTextEventHandler? QueryDisplayText;
        public event QueryResultValueEventHandler? QueryResultValue;

        internal override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            MaskBox.ReadOnly = true;
            if (IsHandleCreated) ShowValue();
        }

        internal override string DisplayTextOf(object? value)
        {
            var text = value?.ToString() ?? string.Empty;
            if (QueryDisplayText != null)
            {
                var e = new QueryDisplayTextEventArgs(value, text);
                QueryDisplayText(this, e);
                text = e.DisplayText ?? string.Empty;
            }
            return value == null ? (PropertiesBase.NullText ?? string.Empty) : text;
        }

        internal override void OnButtonClick(EditorButton button)
        {
            base.OnButtonClick(button);
            ShowPopup();
        }

        internal void ShowPopup()
        {
            var content = Properties.PopupControl;
            if (content == null || dropDown != null || !Enabled) return;
            // Popup is raised here before the drop-down opens, while DevExpress raises it after
            // the popup window has opened.
            Popup?.Invoke(this, EventArgs.Empty);
            dropDown = PopupHelper.Show(this, content, new Size(Math.Max(Width, content.Width), content.Height), () =>
            {
                dropDown = null;
                var e = new QueryResultValueEventArgs(EditValue);
                QueryResultValue?.Invoke(this, e);
                EditValue = e.Value;
            });
        }

        public void ClosePopup() => dropDown?.Close(ToolStripDropDownCloseReason.CloseCalled);
    }

    /// <summary>A drop-down list (WinForms ComboBox) of the DataSource rows; ItemIndex is the chosen row.</summary>
    public partial class LookUpEdit : ComboBox
    {
        readonly RepositoryItemLookUpEdit properties = new RepositoryItemLookUpEdit();
        string? toolTip;

        public LookUpEdit()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            properties.PropertiesChanged += (s, e) => Fill();
        }

        public RepositoryItemLookUpEdit Properties => properties;

        public int ItemIndex { get => SelectedIndex; set => SelectedIndex = value < Items.Count ? value : -1; }

        public string? ToolTip { get => toolTip; set { toolTip = value; EditorToolTips.Set(this, value); } }

        void Fill()
        {
            // Rows are shown by their text and chosen only through ItemIndex, with no
            // DisplayMember, ValueMember or EditValue as in DevExpress LookUpEdit.
            var rows = (properties.DataSource as IEnumerable)?.Cast<object>().ToArray() ?? Array.Empty<object>();
            if (Items.Cast<object>().SequenceEqual(rows)) return;
            BeginUpdate();
            Items.Clear();
            Items.AddRange(rows);
            EndUpdate();
        }
    }

    /// <summary>A colour editor: the text box shows the colour; the button opens the WinForms ColorDialog.</summary>
    public partial class ColorPickEdit : ButtonEdit
    {
        public ColorPickEdit() { MaskBox.ReadOnly = true; }

        public new RepositoryItemColorPickEdit Properties => (RepositoryItemColorPickEdit)PropertiesBase;
        internal override RepositoryItem CreateRepositoryItem() => new RepositoryItemColorPickEdit();
        internal override IEnumerable<EditorButton> DefaultButtons => new[] { new EditorButton(ButtonPredefines.Combo) };
        internal override bool AcceptsTypedText => false;

        internal override string DisplayTextOf(object? value) => value is Color c ? (c.IsEmpty ? string.Empty : c.IsNamedColor ? c.Name : $"{c.R}, {c.G}, {c.B}") : value?.ToString() ?? string.Empty;

        private protected override void OnEditValueChanged()
        {
            var c = EditValue is Color col && !col.IsEmpty ? col : SystemColors.Window;
            MaskBox.BackColor = c;
            MaskBox.ForeColor = c.GetBrightness() < 0.5f ? Color.White : Color.Black;
            base.OnEditValueChanged();
        }

        internal override void OnButtonClick(EditorButton button)
        {
            base.OnButtonClick(button);
            // The button opens the standard WinForms ColorDialog rather than the DevExpress colour
            // palette drop-down.
            using var dlg = new ColorDialog { FullOpen = true };
            if (EditValue is Color c && !c.IsEmpty) dlg.Color = c;
            if (dlg.ShowDialog(FindForm()) == DialogResult.OK) EditValue = dlg.Color;
        }
    }
}
