// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using DevExpress.Office.Utils;
using DevExpress.Utils;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Commands;
using DevExpress.XtraRichEdit.Services;

namespace DevExpress.XtraRichEdit
{
    /// <summary>
    /// Imitates the DevExpress rich edit control as a WinForms editor that draws itself. The
    /// document keeps the text and per-character formats, and every text edit comes back through
    /// this control's document-owner methods. These snapshot state for undo, move the selection and
    /// drop the cached layout. Outside BeginUpdate/EndUpdate they also raise TextChanged and
    /// SelectionChanged at once. Keys and the mouse become selection moves and text replacements,
    /// and undo/redo run through whichever command factory service is registered. Painting lays out
    /// one cell per character, wrapping at the right edge, and scrolls vertically only.
    /// </summary>
    public enum RichEditViewType { Simple, Draft, PrintLayout }
    public enum DocumentLayoutUnit { Document, Twip, Pixel }
    public enum DocumentFormat { Undefined, PlainText, Rtf }
    public enum RichEditRulerVisibility { Auto, Visible, Hidden }
    public enum RichEditScrollbarVisibility { Auto, Visible, Hidden }

    public class DocumentSaveOptions { public DocumentFormat CurrentFormat { get; set; } }
    public class RulerOptions { public RichEditRulerVisibility Visibility { get; set; } }
    public class ScrollbarOptions { public RichEditScrollbarVisibility Visibility { get; set; } }

    public class RichEditControlOptions
    {
        public DocumentSaveOptions DocumentSaveOptions { get; } = new DocumentSaveOptions();
        /// <summary>
        /// Ruler visibility is only stored here and no ruler is ever drawn, unlike DevExpress,
        /// which shows rulers beside the document.
        /// </summary>
        public RulerOptions HorizontalRuler { get; } = new RulerOptions();
        public RulerOptions VerticalRuler { get; } = new RulerOptions();
        public ScrollbarOptions HorizontalScrollbar { get; } = new ScrollbarOptions();
    }

    /// <summary>
    /// A text editor drawn by itself: typed keys, Backspace/Delete, arrows/Home/End (with Shift to
    /// select), mouse selection, Ctrl+A/C/X/V, and Ctrl+Z/Ctrl+Y through the command factory
    /// service. Each character keeps its style (its back colour is drawn) and underline (a wave is
    /// drawn as a zig-zag). Text edits are kept for undo.
    /// </summary>
    public class RichEditControl : Control, IRichEditControl, IDocumentOwner
    {
        sealed class EditState
        {
            public string Text = string.Empty;
            public List<CharFormat> Formats = new List<CharFormat>();
            public int Anchor, Caret;
        }

        readonly ServiceContainer services = new ServiceContainer();
        /// <summary>
        /// Only text replacements push onto these stacks, so character formatting applied through
        /// EndUpdateCharacters is not undone here, unlike DevExpress, whose undo history also
        /// covers formatting changes.
        /// </summary>
        readonly Stack<EditState> undo = new Stack<EditState>();
        readonly Stack<EditState> redo = new Stack<EditState>();
        readonly System.Windows.Forms.Timer caretTimer = new System.Windows.Forms.Timer { Interval = 530 };
        int anchor, caret;
        int updates;
        bool textChangedPending, selectionChangedPending;
        bool caretOn = true;
        bool mouseSelecting;
        int scrollY;
        ToolTipController? toolTipController;
        List<(int index, RectangleF bounds)>? layout;

        public RichEditControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            ForeColor = SystemColors.WindowText;
            Cursor = Cursors.IBeam;
            Document = new Document(this);
            services.AddService(typeof(IRichEditCommandFactoryService), new DefaultCommandFactoryService(this));
            caretTimer.Tick += (s, e) => { caretOn = !caretOn; Invalidate(); };
        }

        public Document Document { get; }
        public RichEditControlOptions Options { get; } = new RichEditControlOptions();
        /// <summary>
        /// The view type is only stored here and drawing is the same for every value, unlike
        /// DevExpress, where the view changes the layout (PrintLayout shows the text on pages).
        /// </summary>
        public RichEditViewType ActiveViewType { get; set; } = RichEditViewType.PrintLayout;
        public DocumentLayoutUnit LayoutUnit { get; set; }

        public float DpiX { get { using var g = CreateGraphics(); return g.DpiX; } }
        public float DpiY { get { using var g = CreateGraphics(); return g.DpiY; } }

        public ToolTipController? ToolTipController
        {
            get => toolTipController;
            set
            {
                toolTipController?.Detach(this);
                toolTipController = value;
                value?.Attach(this);
            }
        }

        [AllowNull]
        public override string Text
        {
            // The base constructor may ask before the document exists.
            get => ((Document?)Document)?.Text ?? string.Empty;
            set => Document.Text = value ?? string.Empty;
        }

        public event EventHandler? SelectionChanged;

        #region services

        public new object? GetService(Type serviceType) => services.GetService(serviceType);
        public void AddService(Type serviceType, object serviceInstance) => services.AddService(serviceType, serviceInstance);
        public void RemoveService(Type serviceType) => services.RemoveService(serviceType);

        void RunCommand(RichEditCommandId id)
        {
            var command = (GetService(typeof(IRichEditCommandFactoryService)) as IRichEditCommandFactoryService)?.CreateCommand(id);
            if (command != null && command.CanExecute()) command.Execute();
        }

        #endregion

        #region document owner

        int IDocumentOwner.Caret => caret;

        DocumentRange IDocumentOwner.GetSelection() => new DocumentRange(Math.Min(anchor, caret), Math.Abs(caret - anchor));

        void IDocumentOwner.SetSelection(int anchor, int caret) => SetSelection(anchor, caret);

        DocumentRange IDocumentOwner.ReplaceText(int start, int length, string newText) => ReplaceText(start, length, newText, true);

        void IDocumentOwner.FormatChanged() => Invalidate();

        void IDocumentOwner.BeginUpdate() => updates++;

        void IDocumentOwner.EndUpdate()
        {
            if (updates > 0) updates--;
            if (updates == 0) FlushEvents();
        }

        void SetSelection(int newAnchor, int newCaret)
        {
            newAnchor = Document.Clamp(newAnchor);
            newCaret = Document.Clamp(newCaret);
            if (newAnchor == anchor && newCaret == caret) return;
            anchor = newAnchor;
            caret = newCaret;
            caretOn = true;
            selectionChangedPending = true;
            Invalidate();
            if (updates == 0) FlushEvents();
        }

        /// <summary>Replaces <paramref name="length"/> characters at <paramref name="start"/>; the caret ends after the new text.</summary>
        DocumentRange ReplaceText(int start, int length, string newText, bool recordUndo)
        {
            start = Document.Clamp(start);
            length = Math.Max(0, Math.Min(length, Document.Length - start));
            if (recordUndo)
            {
                if (length == 0 && newText.Length == 0) return new DocumentRange(start, 0);
                undo.Push(Snapshot());
                redo.Clear();
            }
            var text = Document.text;
            var inherited = start > 0 && start <= Document.formats.Count ? Document.formats[start - 1] : default;
            inherited.Underline = UnderlineType.None;
            text.Remove(start, length);
            Document.formats.RemoveRange(start, length);
            text.Insert(start, newText);
            Document.formats.InsertRange(start, Enumerable.Repeat(inherited, newText.Length));
            anchor = caret = start + newText.Length;
            textChangedPending = selectionChangedPending = true;
            layout = null;
            Invalidate();
            if (updates == 0) FlushEvents();
            return new DocumentRange(start, newText.Length);
        }

        void FlushEvents()
        {
            if (textChangedPending) { textChangedPending = false; OnTextChanged(EventArgs.Empty); }
            if (selectionChangedPending) { selectionChangedPending = false; EnsureCaretVisible(); SelectionChanged?.Invoke(this, EventArgs.Empty); }
        }

        #endregion

        #region undo

        EditState Snapshot() => new EditState { Text = Document.Text, Formats = new List<CharFormat>(Document.formats), Anchor = anchor, Caret = caret };

        void Restore(EditState state)
        {
            Document.text.Clear().Append(state.Text);
            Document.formats.Clear();
            Document.formats.AddRange(state.Formats);
            anchor = Document.Clamp(state.Anchor);
            caret = Document.Clamp(state.Caret);
            textChangedPending = selectionChangedPending = true;
            layout = null;
            Invalidate();
            if (updates == 0) FlushEvents();
        }

        internal bool CanUndoEdit => undo.Count > 0;
        internal bool CanRedoEdit => redo.Count > 0;

        internal void UndoEdit()
        {
            if (undo.Count == 0) return;
            redo.Push(Snapshot());
            Restore(undo.Pop());
        }

        internal void RedoEdit()
        {
            if (redo.Count == 0) return;
            undo.Push(Snapshot());
            Restore(redo.Pop());
        }

        #endregion

        #region keyboard and mouse

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left: case Keys.Right: case Keys.Up: case Keys.Down: case Keys.Home: case Keys.End:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled) return;
            bool shift = e.Shift, ctrl = e.Control;
            int selStart = Math.Min(anchor, caret), selLength = Math.Abs(caret - anchor);
            void MoveTo(int pos) => SetSelection(shift ? anchor : pos, pos);
            switch (e.KeyCode)
            {
                case Keys.Left: MoveTo(ctrl ? WordStart(caret) : !shift && selLength > 0 ? selStart : caret - 1); break;
                case Keys.Right: MoveTo(ctrl ? WordEnd(caret) : !shift && selLength > 0 ? selStart + selLength : caret + 1); break;
                case Keys.Home: MoveTo(ctrl ? 0 : LineStart(caret)); break;
                case Keys.End: MoveTo(ctrl ? Document.Length : LineEnd(caret)); break;
                case Keys.Up: MoveTo(VerticalMove(caret, -1)); break;
                case Keys.Down: MoveTo(VerticalMove(caret, 1)); break;
                case Keys.Back:
                    if (selLength > 0) ReplaceText(selStart, selLength, string.Empty, true);
                    else if (caret > 0) ReplaceText(caret - 1, 1, string.Empty, true);
                    break;
                case Keys.Delete:
                    if (selLength > 0) ReplaceText(selStart, selLength, string.Empty, true);
                    else if (caret < Document.Length) ReplaceText(caret, 1, string.Empty, true);
                    break;
                case Keys.A when ctrl: SetSelection(0, Document.Length); break;
                case Keys.C when ctrl: CopySelection(); break;
                case Keys.X when ctrl: if (CopySelection()) ReplaceText(selStart, selLength, string.Empty, true); break;
                case Keys.V when ctrl: Paste(); break;
                case Keys.Insert when shift: Paste(); break;
                case Keys.Z when ctrl: RunCommand(RichEditCommandId.Undo); break;
                case Keys.Y when ctrl: RunCommand(RichEditCommandId.Redo); break;
                default: return;
            }
            e.Handled = true;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled || char.IsControl(e.KeyChar)) return;
            int selStart = Math.Min(anchor, caret), selLength = Math.Abs(caret - anchor);
            ReplaceText(selStart, selLength, e.KeyChar.ToString(), true);
            e.Handled = true;
        }

        bool CopySelection()
        {
            int selStart = Math.Min(anchor, caret), selLength = Math.Abs(caret - anchor);
            if (selLength == 0) return false;
            try { Clipboard.SetText(Document.text.ToString(selStart, selLength)); } catch (Exception) { return false; }
            return true;
        }

        void Paste()
        {
            string? pasted;
            try { pasted = Clipboard.ContainsText() ? Clipboard.GetText() : null; } catch (Exception) { pasted = null; }
            if (string.IsNullOrEmpty(pasted)) return;
            ReplaceText(Math.Min(anchor, caret), Math.Abs(caret - anchor), pasted!.Replace("\r\n", "\n"), true);
        }

        int LineStart(int pos) { var t = Document.text; while (pos > 0 && t[pos - 1] != '\n') pos--; return pos; }
        int LineEnd(int pos) { var t = Document.text; while (pos < t.Length && t[pos] != '\n') pos++; return pos; }
        int WordStart(int pos) { var t = Document.text; while (pos > 0 && char.IsWhiteSpace(t[pos - 1])) pos--; while (pos > 0 && char.IsLetterOrDigit(t[pos - 1])) pos--; return pos == caret ? Math.Max(0, pos - 1) : pos; }
        int WordEnd(int pos) { var t = Document.text; while (pos < t.Length && char.IsLetterOrDigit(t[pos])) pos++; while (pos < t.Length && char.IsWhiteSpace(t[pos])) pos++; return pos == caret ? Math.Min(t.Length, pos + 1) : pos; }

        int VerticalMove(int pos, int lines)
        {
            var bounds = CaretBounds(pos);
            var target = new PointF(bounds.X, bounds.Y + bounds.Height / 2 + lines * Font.Height);
            return target.Y < 0 ? 0 : OffsetAt(Point.Round(target), true) ?? (lines < 0 ? 0 : Document.Length);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            if (e.Button != MouseButtons.Left) return;
            int pos = OffsetAt(e.Location, true) ?? Document.Length;
            if (e.Clicks == 2)
            {
                int s = pos, t = pos;
                var text = Document.text;
                while (s > 0 && char.IsLetterOrDigit(text[s - 1])) s--;
                while (t < text.Length && char.IsLetterOrDigit(text[t])) t++;
                SetSelection(s, t);
                return;
            }
            SetSelection((ModifierKeys & Keys.Shift) != 0 ? anchor : pos, pos);
            mouseSelecting = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (mouseSelecting && e.Button == MouseButtons.Left)
                SetSelection(anchor, OffsetAt(e.Location, true) ?? Document.Length);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            mouseSelecting = false;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            scrollY = Math.Max(0, scrollY - Math.Sign(e.Delta) * Font.Height * 3);
            ClampScroll();
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); caretOn = true; caretTimer.Start(); Invalidate(); }
        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); caretTimer.Stop(); Invalidate(); }
        protected override void OnResize(EventArgs e) { base.OnResize(e); layout = null; }
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); layout = null; Invalidate(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) caretTimer.Dispose();
            base.Dispose(disposing);
        }

        #endregion

        #region layout and drawing

        const int Margin = 4;

        /// <summary>Each character's cell, in unscrolled client coordinates; lines break at '\n' and wrap at the right edge.</summary>
        List<(int index, RectangleF bounds)> Layout()
        {
            if (layout != null) return layout;
            var result = new List<(int, RectangleF)>();
            using var g = CreateGraphics();
            var text = Document.text;
            float lineHeight = Font.Height, x = Margin, y = Margin, right = Math.Max(Margin + 20, ClientSize.Width - Margin);
            var widths = new Dictionary<char, float>();
            using var format = (StringFormat)StringFormat.GenericTypographic.Clone();
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\n')
                {
                    result.Add((i, new RectangleF(x, y, 4, lineHeight)));
                    x = Margin; y += lineHeight;
                    continue;
                }
                if (c == '\r') { result.Add((i, new RectangleF(x, y, 0, lineHeight))); continue; }
                if (!widths.TryGetValue(c, out float w)) widths[c] = w = Math.Max(1, g.MeasureString(c.ToString(), Font, PointF.Empty, format).Width);
                if (x + w > right && x > Margin) { x = Margin; y += lineHeight; }
                result.Add((i, new RectangleF(x, y, w, lineHeight)));
                x += w;
            }
            return layout = result;
        }

        RectangleF CaretBounds(int pos)
        {
            var cells = Layout();
            if (pos < cells.Count) { var b = cells[pos].bounds; return new RectangleF(b.X, b.Y - scrollY, 1, b.Height); }
            if (cells.Count == 0) return new RectangleF(Margin, Margin - scrollY, 1, Font.Height);
            var last = cells[cells.Count - 1].bounds;
            return Document.text[cells.Count - 1] == '\n'
                ? new RectangleF(Margin, last.Bottom - scrollY, 1, Font.Height)
                : new RectangleF(last.Right, last.Y - scrollY, 1, last.Height);
        }

        /// <summary>The caret offset nearest to <paramref name="pt"/>; null when the point is past the text and <paramref name="nearest"/> is false.</summary>
        int? OffsetAt(Point pt, bool nearest)
        {
            var cells = Layout();
            float y = pt.Y + scrollY;
            int? best = null;
            for (int i = 0; i < cells.Count; i++)
            {
                var b = cells[i].bounds;
                if (y < b.Top || y >= b.Bottom) continue;
                if (pt.X < b.Left + b.Width / 2) return i;
                best = Document.text[i] == '\n' ? i : i + 1;
            }
            if (best != null || !nearest) return best;
            if (cells.Count == 0 || y < cells[0].bounds.Top) return 0;
            return y >= cells[cells.Count - 1].bounds.Bottom ? Document.Length : best;
        }

        /// <summary>The document position under <paramref name="point"/> (in document units, 1/300 inch), or null off the text.</summary>
        public DocumentPosition? GetPositionFromPoint(Point point)
        {
            var px = Units.DocumentsToPixels(point, DpiX, DpiY);
            var cells = Layout();
            float y = px.Y + scrollY;
            foreach (var (index, b) in cells)
                if (b.Contains(px.X, y)) return new DocumentPosition(index);
            return null;
        }

        /// <summary>Keeps the scroll offset between the top and the end of the text.</summary>
        void ClampScroll()
        {
            var cells = Layout();
            float contentBottom = cells.Count == 0 ? 0 : cells[cells.Count - 1].bounds.Bottom + Margin;
            scrollY = Math.Max(0, Math.Min(scrollY, (int)Math.Ceiling(contentBottom) - ClientSize.Height));
        }

        void EnsureCaretVisible()
        {
            if (ClientSize.Height <= 0) return;
            var b = CaretBounds(caret);
            if (b.Top < 0) scrollY = Math.Max(0, scrollY + (int)Math.Floor(b.Top) - Margin);
            else if (b.Bottom > ClientSize.Height) scrollY += (int)Math.Ceiling(b.Bottom - ClientSize.Height) + Margin;
            ClampScroll();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            g.Clear(Enabled ? BackColor : SystemColors.Control);
            ClampScroll();
            var cells = Layout();
            var text = Document.text;
            int selStart = Math.Min(anchor, caret), selEnd = Math.Max(anchor, caret);
            using var format = (StringFormat)StringFormat.GenericTypographic.Clone();
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            using var textBrush = new SolidBrush(ForeColor);
            using var selectedBrush = new SolidBrush(SystemColors.HighlightText);
            using var selectionBack = new SolidBrush(Focused ? SystemColors.Highlight : Color.FromArgb(200, 215, 235));
            for (int i = 0; i < cells.Count; i++)
            {
                var b = cells[i].bounds;
                b.Offset(0, -scrollY);
                if (b.Bottom < 0 || b.Top > ClientSize.Height) continue;
                var f = Document.formats[i];
                bool selected = i >= selStart && i < selEnd;
                if (selected) g.FillRectangle(selectionBack, b);
                else if (f.Style?.BackColor is Color back && back.A > 0) { using var br = new SolidBrush(back); g.FillRectangle(br, b); }
                char c = text[i];
                if (c != '\n' && c != '\r') g.DrawString(c.ToString(), Font, selected && Focused ? selectedBrush : textBrush, b.Location, format);
                if (f.Underline != UnderlineType.None && c != '\n')
                {
                    using var pen = new Pen(f.UnderlineColor.IsEmpty ? ForeColor : f.UnderlineColor);
                    float uy = b.Bottom - 2;
                    if (f.Underline == UnderlineType.Wave)
                        for (float x = b.Left; x < b.Right; x += 2)
                            g.DrawLine(pen, x, uy + ((int)(x / 2) % 2 == 0 ? -1 : 1), Math.Min(b.Right, x + 2), uy + ((int)(x / 2) % 2 == 0 ? 1 : -1));
                    else g.DrawLine(pen, b.Left, uy, b.Right, uy);
                }
            }
            if (Focused && caretOn)
            {
                var cb = CaretBounds(caret);
                g.DrawLine(SystemPens.WindowText, cb.X, cb.Top, cb.X, cb.Bottom);
            }
            using var border = new Pen(SystemColors.ControlDark);
            g.DrawRectangle(border, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            base.OnPaint(e);
        }

        #endregion
    }
}
