// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>The settings of an editor, shared by an editor control or by cells/bar items that edit with it.</summary>
    public partial class RepositoryItem : Component, ISupportInitialize
    {
        bool enabled = true, readOnly;
        string? nullText;

        public string? Name { get; set; }
        public bool AutoHeight { get; set; } = true;
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public BorderStyles BorderStyle { get; set; }
        public bool Enabled { get => enabled; set { enabled = value; OnPropertiesChanged(); } }
        public bool ReadOnly { get => readOnly; set { readOnly = value; OnPropertiesChanged(); } }
        public string? NullText { get => nullText; set { nullText = value; OnPropertiesChanged(); } }
        public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }

        public void BeginInit() { }
        public void EndInit() => OnPropertiesChanged();

        public event EventHandler? EditValueChanged;
        public event ChangingEventHandler? EditValueChanging;
        public event CustomDisplayTextEventHandler? CustomDisplayText;

        internal void RaiseEditValueChanged(object sender) => EditValueChanged?.Invoke(sender, EventArgs.Empty);

        /// <summary>Raises EditValueChanging; false when a handler cancelled the change.</summary>
        internal bool RaiseEditValueChanging(object sender, object? oldValue, object? newValue)
        {
            if (EditValueChanging == null) return true;
            var e = new ChangingEventArgs(newValue);
            EditValueChanging(sender, e);
            return !e.Cancel;
        }

        /// <summary>The text shown for <paramref name="value"/>, after the CustomDisplayText handlers.</summary>
        internal string GetDisplayText(object sender, object? value)
        {
            var text = value?.ToString() ?? string.Empty;
            if (CustomDisplayText == null) return text;
            var e = new CustomDisplayTextEventArgs(value, text);
            CustomDisplayText(sender, e);
            return e.DisplayText ?? string.Empty;
        }

        /// <summary>Raised when a setting that the owning editor shows changes.</summary>
        internal event EventHandler? PropertiesChanged;
        internal void OnPropertiesChanged() => PropertiesChanged?.Invoke(this, EventArgs.Empty);

        public virtual BaseEditViewInfo CreateViewInfo() => new BaseEditViewInfo(this);
        public virtual BaseEditPainter CreatePainter() => new BaseEditPainter();
    }

    public partial class RepositoryItemCollection : Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items)
        {
            foreach (var i in items) Add(i);
        }

        /// <summary>Adds a new item of the editor kind named (e.g. "CheckEdit" adds a RepositoryItemCheckEdit) and returns it.</summary>
        public RepositoryItem Add(string editorName)
        {
            var type = typeof(RepositoryItem).Assembly.GetType(typeof(RepositoryItem).Namespace + ".RepositoryItem" + editorName)
                ?? throw new ArgumentException("Unknown editor: " + editorName, nameof(editorName));
            var item = (RepositoryItem)Activator.CreateInstance(type)!;
            Add(item);
            return item;
        }
    }

    /// <summary>Settings of a text editor.</summary>
    public partial class RepositoryItemTextEdit : RepositoryItem
    {
        public override BaseEditViewInfo CreateViewInfo() => new TextEditViewInfo(this);
        public override BaseEditPainter CreatePainter() => new TextEditPainter();
    }

    /// <summary>Settings of a multi-line text editor.</summary>
    public partial class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        public DefaultBoolean AllowHtmlDraw { get; set; }
        public override BaseEditViewInfo CreateViewInfo() => new MemoEditViewInfo(this);
    }

    /// <summary>Settings of an editor with buttons at its right.</summary>
    public partial class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        TextEditStyles textEditStyle;

        public RepositoryItemButtonEdit() { Buttons.Changed += (s, e) => OnPropertiesChanged(); }

        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get => textEditStyle; set { textEditStyle = value; OnPropertiesChanged(); } }

        public event ButtonPressedEventHandler? ButtonClick;

        internal void RaiseButtonClick(object sender, EditorButton button) => ButtonClick?.Invoke(sender, new ButtonPressedEventArgs(button));
    }

    public partial class CheckBoxOptions
    {
        public CheckBoxStyle Style { get; set; }
    }

    /// <summary>Settings of a check box editor; also draws check cells in a tree list.</summary>
    public partial class RepositoryItemCheckEdit : RepositoryItem
    {
        string? caption;
        int radioGroupIndex = -1;
        bool autoWidth, allowGrayed;

        public string? Caption { get => caption; set { caption = value; OnPropertiesChanged(); } }
        public HorzAlignment GlyphAlignment { get; set; }
        public bool AllowGrayed { get => allowGrayed; set { allowGrayed = value; OnPropertiesChanged(); } }
        public bool AutoWidth { get => autoWidth; set { autoWidth = value; OnPropertiesChanged(); } }
        public CheckBoxOptions CheckBoxOptions { get; } = new CheckBoxOptions();

        /// <summary>Check editors of the same parent with the same index &gt;= 0 act as radio buttons.</summary>
        public int RadioGroupIndex { get => radioGroupIndex; set { radioGroupIndex = value; OnPropertiesChanged(); } }
    }
}
