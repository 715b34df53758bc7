// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Ellipsis, Combo, DropDown, Undo, Redo, Clear, Delete, OK, Close, Search, Plus, Minus, Glyph }

    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }

    public enum CheckBoxStyle { Default, Check, Radio, SvgRadioButton1, SvgCheckBox1 }

    public enum EditValueChangedFiringMode { Default, Buffered }

    /// <summary>A button shown at the right of a button editor.</summary>
    public partial class EditorButton
    {
        public EditorButton() { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }

        public ButtonPredefines Kind { get; set; }
        public string? Caption { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public object? Tag { get; set; }

        /// <summary>The text the stand-in shows on the button.</summary>
        internal string Glyph => !string.IsNullOrEmpty(Caption) ? Caption! : Kind switch
        {
            ButtonPredefines.Combo or ButtonPredefines.DropDown => "▾",
            ButtonPredefines.Undo => "↶",
            ButtonPredefines.Redo => "↷",
            ButtonPredefines.Clear or ButtonPredefines.Delete or ButtonPredefines.Close => "×",
            ButtonPredefines.OK => "✓",
            ButtonPredefines.Search => "🔍",
            ButtonPredefines.Plus => "+",
            ButtonPredefines.Minus => "−",
            _ => "…",
        };
    }

    public partial class EditorButtonCollection : Collection<EditorButton>
    {
        internal event EventHandler? Changed;
        public void AddRange(EditorButton[] buttons) { foreach (var b in buttons) Add(b); }
        protected override void InsertItem(int index, EditorButton item) { base.InsertItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(this, EventArgs.Empty); }
    }

    public partial class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public partial class CustomDisplayTextEventArgs : EventArgs
    {
        public CustomDisplayTextEventArgs(object? value, string displayText) { Value = value; DisplayText = displayText; }
        public object? Value { get; }
        public string? DisplayText { get; set; }
    }

    public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);

    /// <summary>A proposed value change that a handler may cancel.</summary>
    public partial class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object? oldValue, object? newValue) { OldValue = oldValue; NewValue = newValue; }
        public object? OldValue { get; }
        public object? NewValue { get; set; }
    }

    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    /// <summary>Validating arguments of an editor: a handler that cancels may give the error text shown.</summary>
    public partial class BaseEditValidatingEventArgs : CancelEventArgs
    {
        public BaseEditValidatingEventArgs(object? value) { Value = value; }
        public object? Value { get; }
        public string? ErrorText { get; set; }
    }

    public partial class ItemCheckEventArgs : EventArgs
    {
        public ItemCheckEventArgs(int index, CheckState state) { Index = index; State = state; }
        public int Index { get; }
        public CheckState State { get; }
    }

    public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs e);

    public partial class ItemCheckingEventArgs : CancelEventArgs
    {
        public ItemCheckingEventArgs(int index, CheckState newValue, CheckState oldValue) { Index = index; NewValue = newValue; OldValue = oldValue; }
        public int Index { get; }
        public CheckState NewValue { get; set; }
        public CheckState OldValue { get; }
    }

    public delegate void ItemCheckingEventHandler(object sender, ItemCheckingEventArgs e);

    public partial class QueryDisplayTextEventArgs : EventArgs
    {
        public QueryDisplayTextEventArgs(object? editValue, string displayText) { EditValue = editValue; DisplayText = displayText; }
        public object? EditValue { get; }
        public string DisplayText { get; set; }
    }

    public delegate void QueryDisplayTextEventHandler(object sender, QueryDisplayTextEventArgs e);

    public partial class QueryResultValueEventArgs : EventArgs
    {
        public QueryResultValueEventArgs(object? value) { Value = value; }
        public object? Value { get; set; }
    }

    public delegate void QueryResultValueEventHandler(object sender, QueryResultValueEventArgs e);
}
