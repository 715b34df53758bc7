// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    /// <summary>A WinForms ListBox.</summary>
    public partial class ListBoxControl : ListBox, ISupportInitialize
    {
        /// <summary>
        /// BeginInit and EndInit do nothing in this stub, whereas the DevExpress controls hold back
        /// layout and updates between the two calls.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>An item of a checked list: its value and check state.</summary>
    public partial class CheckedListBoxItem
    {
        /// <summary>
        /// The constructor is internal in this stub, while DevExpress gives CheckedListBoxItem
        /// public constructors that take a value and a check state.
        /// </summary>
        internal CheckedListBoxItem(object? value, bool isChecked) { Value = value; CheckState = isChecked ? CheckState.Checked : CheckState.Unchecked; }
        public object? Value { get; set; }
        internal CheckState CheckState { get; set; }
        public override string ToString() => Value?.ToString() ?? string.Empty;
    }

    public partial class CheckedListBoxItemCollection : Collection<CheckedListBoxItem>
    {
        readonly CheckedListBoxControl owner;
        internal CheckedListBoxItemCollection(CheckedListBoxControl owner) { this.owner = owner; }

        public int Add(object? value) => Add(value, false);

        public int Add(object? value, bool isChecked)
        {
            base.Add(new CheckedListBoxItem(value, isChecked));
            return Count - 1;
        }

        protected override void InsertItem(int index, CheckedListBoxItem item) { base.InsertItem(index, item); owner.SyncItems(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); owner.SyncItems(); }
        protected override void ClearItems() { base.ClearItems(); owner.SyncItems(); }
    }

    /// <summary>
    /// A list with a check box per item (an owner-drawn WinForms ListBox). A check change, by click or SetItemChecked,
    /// raises ItemChecking (cancellable) and then ItemCheck once the state is set.
    /// </summary>
    public partial class CheckedListBoxControl : ListBox, ISupportInitialize
    {
        public CheckedListBoxControl()
        {
            Items = new CheckedListBoxItemCollection(this);
            DrawMode = DrawMode.OwnerDrawFixed;
            ItemHeight = Math.Max(16, Font.Height + 3);
            IntegralHeight = false;
        }

        public new CheckedListBoxItemCollection Items { get; }
        public bool CheckOnClick { get; set; }

        public IEnumerable<int> CheckedIndices => Items.Select((item, i) => (item, i)).Where(t => t.item.CheckState == CheckState.Checked).Select(t => t.i).ToList();

        public event ItemCheckingEventHandler? ItemChecking;
        public event DevExpress.XtraEditors.Controls.ItemCheckEventHandler? ItemCheck;

        /// <summary>
        /// These are empty here too, so nothing is deferred until EndInit, unlike DevExpress.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }

        internal void SyncItems()
        {
            BeginUpdate();
            base.Items.Clear();
            foreach (var i in Items) base.Items.Add(i);
            EndUpdate();
        }

        public void SetItemChecked(int index, bool value) => SetItemCheckState(index, value ? CheckState.Checked : CheckState.Unchecked);

        internal void SetItemCheckState(int index, CheckState state)
        {
            if (index < 0 || index >= Items.Count) return;
            var item = Items[index];
            if (item.CheckState == state) return;
            var e = new ItemCheckingEventArgs(state);
            ItemChecking?.Invoke(this, e);
            if (e.Cancel) return;
            item.CheckState = e.NewValue;
            Invalidate(GetItemRectangle(index));
            ItemCheck?.Invoke(this, new DevExpress.XtraEditors.Controls.ItemCheckEventArgs(index, item.CheckState));
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0 || e.Index >= Items.Count) return;
            var item = Items[e.Index];
            var glyph = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + (e.Bounds.Height - 13) / 2, 13, 13);
            if (item.CheckState == CheckState.Indeterminate) ControlPaint.DrawMixedCheckBox(e.Graphics, glyph, ButtonState.Checked);
            else ControlPaint.DrawCheckBox(e.Graphics, glyph, item.CheckState == CheckState.Checked ? ButtonState.Checked : ButtonState.Normal);
            var textRect = new Rectangle(glyph.Right + 4, e.Bounds.Top, Math.Max(0, e.Bounds.Right - glyph.Right - 4), e.Bounds.Height);
            TextRenderer.DrawText(e.Graphics, item.ToString(), e.Font ?? Font, textRect, (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : ForeColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);
            e.DrawFocusRectangle();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int index = IndexFromPoint(e.Location);
            if (index < 0 || e.Button != MouseButtons.Left) return;
            var r = GetItemRectangle(index);
            if (CheckOnClick || e.X < r.Left + 18)
                SetItemChecked(index, Items[index].CheckState != CheckState.Checked);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Space && SelectedIndex >= 0)
            {
                SetItemChecked(SelectedIndex, Items[SelectedIndex].CheckState != CheckState.Checked);
                e.Handled = true;
            }
        }
    }
}
