// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.ComponentModel;
using DevExpress.LookAndFeel;

namespace DevExpress.XtraEditors
{
    /// <summary>The WinForms OpenFileDialog (sealed there, so wrapped).</summary>
    public partial class XtraOpenFileDialog : Component
    {
        readonly OpenFileDialog dialog = new OpenFileDialog();

        public XtraOpenFileDialog() { }
        public XtraOpenFileDialog(IContainer container) : this() { container.Add(this); }

        public string Filter { get => dialog.Filter; set => dialog.Filter = value; }
        public string FileName { get => dialog.FileName; set => dialog.FileName = value; }
        public string[] FileNames => dialog.FileNames;
        public bool Multiselect { get => dialog.Multiselect; set => dialog.Multiselect = value; }

        public DialogResult ShowDialog() => dialog.ShowDialog();
        public DialogResult ShowDialog(IWin32Window? owner) => owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);

        protected override void Dispose(bool disposing) { if (disposing) dialog.Dispose(); base.Dispose(disposing); }
    }

    /// <summary>The WinForms SaveFileDialog (sealed there, so wrapped).</summary>
    public partial class XtraSaveFileDialog : Component
    {
        readonly SaveFileDialog dialog = new SaveFileDialog();

        public XtraSaveFileDialog() { }
        public XtraSaveFileDialog(IContainer container) : this() { container.Add(this); }

        public string Filter { get => dialog.Filter; set => dialog.Filter = value; }
        public int FilterIndex { get => dialog.FilterIndex; set => dialog.FilterIndex = value; }
        public string FileName { get => dialog.FileName; set => dialog.FileName = value; }
        public string Title { get => dialog.Title; set => dialog.Title = value; }

        public DialogResult ShowDialog() => dialog.ShowDialog();
        public DialogResult ShowDialog(IWin32Window? owner) => owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);

        protected override void Dispose(bool disposing) { if (disposing) dialog.Dispose(); base.Dispose(disposing); }
    }

    /// <summary>The WinForms FolderBrowserDialog (sealed there, so wrapped).</summary>
    public partial class XtraFolderBrowserDialog : Component
    {
        readonly FolderBrowserDialog dialog = new FolderBrowserDialog();

        public XtraFolderBrowserDialog() { }
        public XtraFolderBrowserDialog(IContainer container) : this() { container.Add(this); }

        public string SelectedPath { get => dialog.SelectedPath; set => dialog.SelectedPath = value; }

        public DialogResult ShowDialog() => dialog.ShowDialog();

        protected override void Dispose(bool disposing) { if (disposing) dialog.Dispose(); base.Dispose(disposing); }
    }

    /// <summary>Message boxes on the WinForms MessageBox; the look-and-feel argument is ignored.</summary>
    public static partial class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            => MessageBox.Show(text, caption, buttons, icon);

        public static DialogResult Show(IWin32Window? owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            => Show(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);

        public static DialogResult Show(IWin32Window? owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
            => owner == null ? MessageBox.Show(text, caption, buttons, icon, defaultButton) : MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);

        public static DialogResult Show(UserLookAndFeel? lookAndFeel, IWin32Window? owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            => Show(owner, text, caption, buttons, icon);

        public static DialogResult Show(UserLookAndFeel? lookAndFeel, IWin32Window? owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
            => Show(owner, text, caption, buttons, icon, defaultButton);
    }

    /// <summary>What an input box asks: owner, prompt, caption, default answer and the editor to type it in.</summary>
    public partial class XtraInputBoxArgs
    {
        public XtraInputBoxArgs() { }

        public XtraInputBoxArgs(IWin32Window? owner, string prompt, string caption, object? defaultResponse)
        {
            Owner = owner; Prompt = prompt; Caption = caption; DefaultResponse = defaultResponse;
        }

        internal IWin32Window? Owner { get; set; }
        public string? Prompt { get; set; }
        public string? Caption { get; set; }
        internal object? DefaultResponse { get; set; }
        public BaseEdit Editor { get; set; } = new TextEdit();
    }

    /// <summary>A small modal dialog with a prompt, the editor and OK/Cancel; OK runs the editor's Validating handlers.</summary>
    public static partial class XtraInputBox
    {
        /// <summary>The editor's value after OK, null after Cancel.</summary>
        public static object? Show(XtraInputBoxArgs args)
        {
            using var form = new XtraForm
            {
                Text = args.Caption ?? string.Empty,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                StartPosition = args.Owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent,
                ClientSize = new Size(360, 118),
            };
            var prompt = new LabelControl { Text = args.Prompt ?? string.Empty, Left = 12, Top = 12 };
            var editor = args.Editor;
            editor.SetBounds(12, 34, 336, editor.Height);
            editor.EditValue = args.DefaultResponse;
            var error = new LabelControl { Left = 12, Top = 60, ForeColor = Color.Firebrick };
            // The OK and Cancel captions are fixed English text here; DevExpress takes them from
            // its localizer.
            var ok = new SimpleButton { Text = "OK", Left = 192, Top = 84, Width = 75 };
            var cancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 273, Top = 84, Width = 75 };
            ok.Click += (s, e) =>
            {
                var message = editor.ValidateEditor(out bool cancelled);
                error.Text = message ?? string.Empty;
                if (!cancelled) form.DialogResult = DialogResult.OK;
            };
            form.Controls.AddRange(new Control[] { prompt, editor, error, ok, cancel });
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            editor.CausesValidation = false;
            var result = args.Owner == null ? form.ShowDialog() : form.ShowDialog(args.Owner);
            form.Controls.Remove(editor);
            return result == DialogResult.OK ? editor.EditValue : null;
        }
    }
}
