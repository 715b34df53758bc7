// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    /// <summary>
    /// An editor in a bar, edited with its Edit repository item: a combo box, check box, progress bar, button edit or
    /// token edit (a text box otherwise), with its caption in front when the paint style is Caption.
    /// </summary>
    public partial class BarEditItem : BarItem
    {
        object? editValue;
        RepositoryItem? edit;
        int editWidth = 100;
        readonly List<Action<object?>> showValue = new List<Action<object?>>();

        public RepositoryItem? Edit { get => edit; set { edit = value; Manager?.Rebuild(); } }
        public int EditWidth { get => editWidth; set { editWidth = value; UpdateViews(); } }
        public int MinWidth { get; set; }
        public bool AutoFillWidth { get; set; }

        public object? EditValue
        {
            get => editValue;
            set
            {
                if (Equals(editValue, value)) return;
                editValue = value;
                foreach (var show in showValue.ToList()) show(value);
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler? EditValueChanged;

        /// <summary>A value changed in one of the shown editors.</summary>
        void OnEditorValue(object? value, Action<object?> from)
        {
            if (Equals(editValue, value)) return;
            editValue = value;
            foreach (var show in showValue.ToList()) if (show != from) show(value);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        sealed class EditHost : ToolStripControlHost
        {
            internal EditHost(Control c) : base(c) { AutoSize = false; Margin = new Padding(1, 1, 1, 2); }
            // Mono's host disposes its control even from the finalizer (a dropped bar view), when the display may be gone.
            protected override void Dispose(bool disposing) { if (disposing) base.Dispose(true); }
        }

        internal override ToolStripItem CreateView(LinkContext context, LinkPersistInfo? info)
        {
            bool showCaption = PaintStyle == BarItemPaintStyle.Caption || (info?.PaintStyle ?? BarItemPaintStyle.Standard) == BarItemPaintStyle.Caption;
            int width = info != null && info.UserDefines.HasFlag(BarLinkUserDefines.Width) && info.Width > 0 ? info.Width : editWidth;
            width = Math.Max(width, MinWidth);
            var panel = new Panel { Height = 22, Margin = Padding.Empty, Padding = Padding.Empty };
            Control editor = CreateEditor(out var show);
            showValue.Add(show);
            editor.Disposed += (s, e) => showValue.Remove(show);
            Label? label = showCaption && !string.IsNullOrEmpty(Caption) ? new Label { Text = Caption, AutoSize = true } : null;
            if (label != null) panel.Controls.Add(label);
            panel.Controls.Add(editor);
            var host = new EditHost(panel);
            int editorWidth = width;
            // Lays the caption and the editor out again whenever the strip's font reaches them.
            void Arrange()
            {
                int x = 0;
                if (label != null) { label.Location = new Point(2, (22 - label.PreferredHeight) / 2); x = label.Left + label.PreferredWidth + 4; }
                editor.SetBounds(x, (22 - Math.Min(editor.Height, 22)) / 2, editorWidth, Math.Min(editor.Height, 22));
                var size = new Size(x + editorWidth + 2, 22);
                if (panel.Size != size) panel.Size = size;
                if (host.Size != size) host.Size = size;
            }
            panel.FontChanged += (s, e) => Arrange();
            Arrange();
            if (AutoFillWidth)
                host.OwnerChanged += (s, e) =>
                {
                    if (host.Owner is ToolStrip ts)
                        ts.SizeChanged += (s2, e2) =>
                        {
                            int others = ts.Items.Cast<ToolStripItem>().Where(i => i != host && i.Available).Sum(i => i.Width + i.Margin.Horizontal);
                            int captionWidth = label == null ? 0 : label.PreferredWidth + 6;
                            editorWidth = Math.Max(60, ts.DisplayRectangle.Width - others - captionWidth - 12);
                            Arrange();
                        };
                };
            show(editValue);
            return host;
        }

        /// <summary>Makes the WinForms control that edits the value, and how to show a value in it.</summary>
        Control CreateEditor(out Action<object?> show)
        {
            switch (edit)
            {
                case RepositoryItemComboBox combo:
                {
                    var cb = new ComboBox();
                    ComboBinder? binder = null;
                    Action<object?> self = null!;
                    binder = new ComboBinder(cb, combo, this, () => OnEditorValue(binder!.EditValue, self));
                    self = v => binder.ShowValue(v);
                    show = self;
                    return cb;
                }
                case RepositoryItemCheckEdit check:
                {
                    var box = new CheckBox { Text = check.Caption ?? string.Empty, AutoSize = false, ThreeState = check.AllowGrayed };
                    bool setting = false;
                    Action<object?> self = null!;
                    box.CheckStateChanged += (s, e) =>
                    {
                        if (setting) return;
                        object? v = box.CheckState == CheckState.Indeterminate ? null : box.Checked;
                        check.RaiseEditValueChanged(box);
                        OnEditorValue(v, self);
                    };
                    self = v => { setting = true; try { box.CheckState = v == null && check.AllowGrayed ? CheckState.Indeterminate : v is true ? CheckState.Checked : CheckState.Unchecked; } finally { setting = false; } };
                    show = self;
                    return box;
                }
                case RepositoryItemProgressBar progress:
                {
                    var bar = new ProgressBar { Minimum = progress.Minimum, Maximum = Math.Max(progress.Minimum, progress.Maximum), Height = 16 };
                    show = v => { int n = v == null ? bar.Minimum : Convert.ToInt32(v); bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, n)); };
                    return bar;
                }
                case RepositoryItemTokenEdit token:
                {
                    var te = new TokenEdit();
                    te.UseProperties(token);
                    // In this stub, setting EditValue puts nothing into a token editor, unlike
                    // DevExpress, where the bar's token edit displays the item's value.
                    show = v => { };
                    return te;
                }
                case RepositoryItemButtonEdit button:
                {
                    var be = new ButtonEdit();
                    be.UseProperties(button);
                    bool setting = false;
                    Action<object?> self = null!;
                    be.EditValueChanged += (s, e) => { if (!setting) OnEditorValue(be.EditValue, self); };
                    self = v => { setting = true; try { be.EditValue = v; } finally { setting = false; } };
                    show = self;
                    return be;
                }
                default:
                {
                    var te = new TextEdit();
                    if (edit != null) te.UseProperties(edit);
                    bool setting = false;
                    Action<object?> self = null!;
                    te.EditValueChanged += (s, e) => { if (!setting) OnEditorValue(te.EditValue, self); };
                    self = v => { setting = true; try { te.EditValue = v; } finally { setting = false; } };
                    show = self;
                    return te;
                }
            }
        }

        internal override void UpdateView(ToolStripItem view, LinkPersistInfo? info)
        {
            view.Enabled = Enabled;
            view.Available = IsShown && (info?.Visible ?? true);
            view.ToolTipText = Utils.HtmlText.Strip(Hint);
            if (view is ToolStripControlHost h)
            {
                h.Control.Visible = view.Available;   // Mono's status strip still shows the hosted control of an item not available
                foreach (Control c in h.Control.Controls) EditorToolTip(c, Hint);
            }
        }

        static ToolTip? tip;
        static void EditorToolTip(Control c, string? text)
        {
            tip ??= new ToolTip { AutoPopDelay = 20000 };
            tip.SetToolTip(c, string.IsNullOrEmpty(text) ? null : Utils.HtmlText.Strip(text));
        }
    }
}
