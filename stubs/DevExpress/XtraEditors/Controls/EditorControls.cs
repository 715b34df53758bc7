// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// Only four kinds exist in this stub; the DevExpress enum has many more predefined buttons,
    /// such as OK, Close, Search and Clear.
    /// </summary>
    public enum ButtonPredefines { Ellipsis, Combo, Undo, Redo }

    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    public enum BorderStyles { Default, NoBorder }

    public enum CheckBoxStyle { Default, SvgRadioButton1 }

    /// <summary>
    /// DevExpress also has a Buffered mode, which this stub lacks.
    /// </summary>
    public enum EditValueChangedFiringMode { Default }

    /// <summary>A button shown at the right of a button editor.</summary>
    public partial class EditorButton
    {
        public EditorButton() { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }

        internal ButtonPredefines Kind { get; }
        /// <summary>
        /// Visible and Enabled are fixed to true and cannot be set in this stub; DevExpress lets
        /// each button be hidden or disabled.
        /// </summary>
        internal bool Visible => true;
        internal bool Enabled => true;

        /// <summary>The text the stand-in shows on the button.</summary>
        internal string Glyph => Kind switch
        {
            ButtonPredefines.Combo => "▾",
            ButtonPredefines.Undo => "↶",
            ButtonPredefines.Redo => "↷",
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
        internal ButtonPressedEventArgs(EditorButton button) { Button = button; }
        internal EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public partial class CustomDisplayTextEventArgs : EventArgs
    {
        internal CustomDisplayTextEventArgs(object? value, string displayText) { Value = value; DisplayText = displayText; }
        public object? Value { get; }
        public string? DisplayText { get; set; }
    }

    public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);

    /// <summary>A proposed value change that a handler may cancel.</summary>
    public partial class ChangingEventArgs : CancelEventArgs
    {
        internal ChangingEventArgs(object? newValue) { NewValue = newValue; }
        public object? NewValue { get; set; }
    }

    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    /// <summary>Validating arguments of an editor: a handler that cancels may give the error text shown.</summary>
    public partial class BaseEditValidatingEventArgs : CancelEventArgs
    {
        internal BaseEditValidatingEventArgs() { }
        public string? ErrorText { get; set; }
    }

    public partial class ItemCheckEventArgs : EventArgs
    {
        internal ItemCheckEventArgs(int index, CheckState state) { Index = index; State = state; }
        public int Index { get; }
        public CheckState State { get; }
    }

    public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs e);

    public partial class ItemCheckingEventArgs : CancelEventArgs
    {
        internal ItemCheckingEventArgs(CheckState newValue) { NewValue = newValue; }
        public CheckState NewValue { get; set; }
    }

    public delegate void ItemCheckingEventHandler(object sender, ItemCheckingEventArgs e);

    public partial class QueryDisplayTextEventArgs : EventArgs
    {
        internal QueryDisplayTextEventArgs(object? editValue, string displayText) { EditValue = editValue; DisplayText = displayText; }
        public object? EditValue { get; }
        public string DisplayText { get; set; }
    }

    public delegate void QueryDisplayTextEventHandler(object sender, QueryDisplayTextEventArgs e);

    public partial class QueryResultValueEventArgs : EventArgs
    {
        internal QueryResultValueEventArgs(object? value) { Value = value; }
        public object? Value { get; set; }
    }

    public delegate void QueryResultValueEventHandler(object sender, QueryResultValueEventArgs e);
}
