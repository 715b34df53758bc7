// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>The WinForms TextBox inside a text editor.</summary>
    public partial class TextBoxMaskBox : TextBox
    {
    }

    /// <summary>
    /// The base of the text editors (TextEdit, ButtonEdit, ...): a control holding a WinForms TextBox (MaskBox) that
    /// fills it, plus any buttons at its right. Text is the text box's text; EditValue is the value shown in it.
    /// </summary>
    public partial class BaseEdit : Control
    {
        object? editValue;
        bool settingText;
        string? toolTip;
        ToolTipController? toolTipController;

        public BaseEdit()
        {
            MaskBox = new TextBoxMaskBox { Dock = DockStyle.Fill, BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D };
            MaskBox.TextChanged += (s, e) => OnTextChanged(e);
            MaskBox.KeyDown += (s, e) => OnKeyDown(e);
            MaskBox.KeyPress += (s, e) => OnKeyPress(e);
            MaskBox.KeyUp += (s, e) => OnKeyUp(e);
            MaskBox.MouseMove += (s, e) => OnMouseMove(e);
            MaskBox.MouseDown += (s, e) => OnMouseDown(e);
            MaskBox.MouseUp += (s, e) => OnMouseUp(e);
            MaskBox.Click += (s, e) => OnClick(e);
            MaskBox.DoubleClick += (s, e) => OnDoubleClick(e);
            Controls.Add(MaskBox);
            SetStyle(ControlStyles.Selectable, true);
        }

        protected override Size DefaultSize => new Size(100, 20);

        /// <summary>The text box that edits the text.</summary>
        public TextBoxMaskBox MaskBox { get; }

#pragma warning disable CS8765
        public override string Text
        {
            get => MaskBox?.Text ?? string.Empty;
            set { if (MaskBox != null) MaskBox.Text = value; }
        }
#pragma warning restore CS8765

        /// <summary>The value edited; shown as its text. Typing replaces it with the typed string.</summary>
        public virtual object? EditValue
        {
            get => editValue;
            set
            {
                if (Equals(editValue, value)) { ShowValue(); return; }
                if (!PropertiesBase.RaiseEditValueChanging(this, editValue, value)) return;
                editValue = value;
                ShowValue();
                OnEditValueChanged();
            }
        }

        /// <summary>Shows the current value's display text in the text box.</summary>
        internal void ShowValue()
        {
            var text = DisplayTextOf(editValue);
            if (MaskBox.Text == text) return;
            settingText = true;
            try { MaskBox.Text = text; } finally { settingText = false; }
        }

        internal virtual string DisplayTextOf(object? value) => PropertiesBase.GetDisplayText(this, value);

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (settingText || !AcceptsTypedText) return;
            if (editValue is string s && s == Text) return;
            editValue = Text;
            OnEditValueChanged();
        }

        /// <summary>Whether typing in the text box sets EditValue to the typed string.</summary>
        internal virtual bool AcceptsTypedText => true;

        private protected virtual void OnEditValueChanged()
        {
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            PropertiesBase.RaiseEditValueChanged(this);
        }

        public event EventHandler? EditValueChanged;

        /// <summary>The settings object of this editor, made on first use by <see cref="CreateRepositoryItem"/>.</summary>
        internal RepositoryItem PropertiesBase
        {
            get
            {
                if (properties == null) UseProperties(CreateRepositoryItem());
                return properties!;
            }
        }
        RepositoryItem? properties;

        /// <summary>Makes this editor use <paramref name="item"/> (e.g. the repository item of a bar edit item).</summary>
        internal void UseProperties(RepositoryItem item)
        {
            properties = item;
            item.PropertiesChanged += (s, e) => OnPropertiesChanged();
            OnPropertiesChanged();
        }

        internal virtual RepositoryItem CreateRepositoryItem() => new RepositoryItemTextEdit();

        /// <summary>Applies the settings to the control after one of them changed.</summary>
        internal virtual void OnPropertiesChanged()
        {
            MaskBox.ReadOnly = PropertiesBase.ReadOnly;
            MaskBox.BorderStyle = PropertiesBase.BorderStyle == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
        }

        public string? ToolTip { get => toolTip; set { toolTip = value; EditorToolTips.Set(this, value); EditorToolTips.Set(MaskBox, value); } }

        public ToolTipController? ToolTipController
        {
            get => toolTipController;
            set { toolTipController?.Detach(this); toolTipController = value; value?.Attach(this); }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            MaskBox.Focus();
        }

        /// <summary>Runs the Validating handlers with editor arguments; returns the error text when one cancelled.</summary>
        internal string? ValidateEditor(out bool cancelled)
        {
            var e = new BaseEditValidatingEventArgs();
            OnValidating(e);
            cancelled = e.Cancel;
            return e.Cancel ? (e.ErrorText ?? "Invalid value.") : null;
        }
    }

    /// <summary>A single-line text editor.</summary>
    public partial class TextEdit : BaseEdit
    {
    }
}
