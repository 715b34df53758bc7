// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections;
using System.Collections.ObjectModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>The items of a combo box editor.</summary>
    public partial class ComboBoxItemCollection : Collection<object>
    {
        int lockCount;
        internal event EventHandler? Changed;

        public void AddRange(object[] items) => AddMany(items);
        public void AddRange(ICollection items) => AddMany(items.Cast<object>());

        void AddMany(IEnumerable<object> items)
        {
            lockCount++;
            try { foreach (var i in items) Add(i); }
            finally { lockCount--; }
            OnChanged();
        }

        void OnChanged() { if (lockCount == 0) Changed?.Invoke(this, EventArgs.Empty); }
        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); OnChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); OnChanged(); }
        protected override void ClearItems() { base.ClearItems(); OnChanged(); }
        protected override void SetItem(int index, object item) { base.SetItem(index, item); OnChanged(); }
    }

    public partial class CustomItemDisplayTextEventArgs : EventArgs
    {
        internal CustomItemDisplayTextEventArgs(object? value, string displayText) { Value = value; DisplayText = displayText; }
        public object? Value { get; }
        public string? DisplayText { get; set; }
    }

    public delegate void CustomItemDisplayTextEventHandler(object sender, CustomItemDisplayTextEventArgs e);
}

namespace DevExpress.XtraEditors
{
    /// <summary>Drawing of one item of a combo box list; a handler may change the Appearance (e.g. gray it out).</summary>
    public partial class ListBoxDrawItemEventArgs : EventArgs
    {
        internal ListBoxDrawItemEventArgs(object? item, AppearanceObject appearance) { Item = item; Appearance = appearance; }
        public object? Item { get; }
        public AppearanceObject Appearance { get; }
    }

    public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Settings of a combo box editor: its items and how they are shown.</summary>
    public partial class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        bool autoComplete = true;
        int dropDownRows = 7;

        public RepositoryItemComboBox() { Items.Changed += (s, e) => OnPropertiesChanged(); }

        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
        /// <summary>
        /// AutoComplete is stored and raises PropertiesChanged, but nothing here reads it, so typed
        /// text is never completed from the items; in DevExpress, true completes typed text from
        /// the list.
        /// </summary>
        public bool AutoComplete { get => autoComplete; set { autoComplete = value; OnPropertiesChanged(); } }
        public int DropDownRows { get => dropDownRows; set { dropDownRows = value; OnPropertiesChanged(); } }
        public bool AllowFocused { get; set; } = true;

        public event CustomItemDisplayTextEventHandler? CustomItemDisplayText;
        public event ListBoxDrawItemEventHandler? DrawItem;

        internal bool HasDrawItem => DrawItem != null;
        internal void RaiseDrawItem(object sender, ListBoxDrawItemEventArgs e) => DrawItem?.Invoke(sender, e);

        /// <summary>The text of <paramref name="value"/> in the drop-down list.</summary>
        internal string GetItemText(object sender, object? value)
        {
            var text = value?.ToString() ?? string.Empty;
            if (CustomItemDisplayText != null)
            {
                var e = new CustomItemDisplayTextEventArgs(value, text);
                CustomItemDisplayText(sender, e);
                return e.DisplayText ?? string.Empty;
            }
            return GetDisplayText(sender, value);
        }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Keeps a WinForms ComboBox in step with a RepositoryItemComboBox: items, display texts, owner-drawn item colours,
    /// and EditValue (the selected item, or the typed text) with its Changing/Changed events.
    /// </summary>
    internal sealed class ComboBinder
    {
        readonly ComboBox combo;
        readonly RepositoryItemComboBox item;
        readonly object sender;
        readonly Action onChanged;
        object? editValue;
        bool updating;

        internal ComboBinder(ComboBox combo, RepositoryItemComboBox item, object sender, Action onChanged)
        {
            this.combo = combo; this.item = item; this.sender = sender; this.onChanged = onChanged;
            combo.FormattingEnabled = true;
            combo.Format += (s, e) => e.Value = item.GetItemText(this.sender, e.ListItem);
            combo.DrawItem += OnDrawItem;
            combo.SelectedIndexChanged += (s, e) => OnUserChange();
            combo.TextChanged += (s, e) => { if (combo.DropDownStyle != ComboBoxStyle.DropDownList && combo.SelectedIndex < 0) OnUserChange(); };
            item.PropertiesChanged += (s, e) => Apply();
            Apply();
        }

        internal object? EditValue
        {
            get => editValue;
            set
            {
                if (Equals(editValue, value)) { Show(); return; }
                if (!item.RaiseEditValueChanging(sender, editValue, value)) { Show(); return; }
                editValue = value;
                Show();
                onChanged();
            }
        }

        /// <summary>Sets the value shown without the Changing/Changed events (a value set by code on a bar item).</summary>
        internal void ShowValue(object? value)
        {
            editValue = value;
            Show();
        }

        void Apply()
        {
            updating = true;
            try
            {
                // DisableTextEditor and HideTextEditor both become a drop-down list here, which
                // still shows the selected text; DevExpress hides the text box entirely with
                // HideTextEditor.
                combo.DropDownStyle = item.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
                combo.DrawMode = item.HasDrawItem ? DrawMode.OwnerDrawFixed : DrawMode.Normal;
                combo.MaxDropDownItems = Math.Max(1, item.DropDownRows);
                combo.Enabled = item.Enabled;
                if (!combo.Items.Cast<object>().SequenceEqual(item.Items))
                {
                    combo.BeginUpdate();
                    combo.Items.Clear();
                    combo.Items.AddRange(item.Items.ToArray());
                    combo.EndUpdate();
                }
            }
            finally { updating = false; }
            Show();
        }

        /// <summary>Shows the current value in the combo without raising events.</summary>
        void Show()
        {
            updating = true;
            try
            {
                int idx = editValue == null ? -1 : combo.Items.IndexOf(editValue);
                if (combo.SelectedIndex != idx) combo.SelectedIndex = idx;
                if (idx < 0 && combo.DropDownStyle != ComboBoxStyle.DropDownList) combo.Text = editValue == null ? string.Empty : item.GetDisplayText(sender, editValue);
            }
            finally { updating = false; }
        }

        void OnUserChange()
        {
            if (updating) return;
            object? value = combo.SelectedIndex >= 0 ? combo.SelectedItem : (combo.DropDownStyle == ComboBoxStyle.DropDownList ? null : combo.Text);
            if (Equals(value, editValue)) return;
            if (!item.RaiseEditValueChanging(sender, editValue, value)) { Show(); return; }
            editValue = value;
            onChanged();
        }

        void OnDrawItem(object? s, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0 || e.Index >= combo.Items.Count) return;
            var value = combo.Items[e.Index];
            var appearance = new AppearanceObject();
            item.RaiseDrawItem(sender, new ListBoxDrawItemEventArgs(value, appearance));
            bool selected = (e.State & DrawItemState.Selected) != 0;
            // Of the Appearance a DrawItem handler fills, only ForeColor is used in this stub; a
            // BackColor or Font it sets is ignored, whereas DevExpress paints the item with the
            // changed appearance.
            var fore = !appearance.ForeColor.IsEmpty ? appearance.ForeColor : selected ? SystemColors.HighlightText : combo.ForeColor;
            TextRenderer.DrawText(e.Graphics, item.GetItemText(sender, value), e.Font ?? combo.Font, e.Bounds, fore,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);
            e.DrawFocusRectangle();
        }
    }

    /// <summary>A WinForms ComboBox whose items and display come from Properties; EditValue is the selected item.</summary>
    public partial class ComboBoxEdit : ComboBox
    {
        readonly RepositoryItemComboBox properties = new RepositoryItemComboBox();
        readonly ComboBinder binder;
        string? toolTip;

        public ComboBoxEdit()
        {
            binder = new ComboBinder(this, properties, this, OnEditValueChanged);
        }

        public RepositoryItemComboBox Properties => properties;

        public object? EditValue { get => binder.EditValue; set => binder.EditValue = value; }

        void OnEditValueChanged() => properties.RaiseEditValueChanged(this);

        public string? ToolTip { get => toolTip; set { toolTip = value; EditorToolTips.Set(this, value); } }
    }
}
