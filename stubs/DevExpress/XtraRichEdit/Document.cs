// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Text;

namespace DevExpress.XtraRichEdit.API.Native
{
    public enum UnderlineType { None, Single, Double, Dotted, Dashed, Wave }

    /// <summary>A character offset in a document.</summary>
    public class DocumentPosition
    {
        readonly int offset;
        internal DocumentPosition(int offset) { this.offset = offset; }
        public int ToInt() => offset;
        public override string ToString() => offset.ToString();
    }

    /// <summary>A run of characters [Start, End) of a document, as it was when the range was made.</summary>
    public class DocumentRange
    {
        internal DocumentRange(int start, int length)
        {
            Start = new DocumentPosition(start);
            End = new DocumentPosition(start + length);
            Length = length;
        }

        public DocumentPosition Start { get; }
        public DocumentPosition End { get; }
        public int Length { get; }

        /// <summary>Whether <paramref name="position"/> is one of the range's characters (an empty range contains its start).</summary>
        public bool Contains(DocumentPosition position)
        {
            int p = position.ToInt();
            return p >= Start.ToInt() && (p < End.ToInt() || (Length == 0 && p == Start.ToInt()));
        }

        public override string ToString() => $"[{Start.ToInt()}, {End.ToInt()})";
    }

    /// <summary>A named set of character settings; the back colour is drawn behind the characters that use it.</summary>
    public class CharacterStyle
    {
        internal CharacterStyle() { }
        public string? Name { get; set; }
        public Color? BackColor { get; set; }
    }

    public class CharacterStyleCollection
    {
        readonly List<CharacterStyle> styles = new List<CharacterStyle>();

        internal CharacterStyleCollection()
        {
            Default = new CharacterStyle { Name = "Default Paragraph Font" };
            styles.Add(Default);
        }

        internal CharacterStyle Default { get; }

        /// <summary>The style named <paramref name="name"/>, or null.</summary>
        public CharacterStyle? this[string name] => styles.FirstOrDefault(s => s.Name == name);

        public CharacterStyle CreateNew() => new CharacterStyle();

        public void Add(CharacterStyle style)
        {
            if (!styles.Contains(style)) styles.Add(style);
        }
    }

    /// <summary>
    /// Character settings of a range: reading gives the range's common value (null when the
    /// characters differ); only the settings assigned are applied at EndUpdateCharacters.
    /// </summary>
    public class CharacterProperties
    {
        readonly SubDocument document;
        CharacterStyle? style;
        UnderlineType? underline;
        Color? underlineColor;

        internal CharacterProperties(SubDocument document, DocumentRange range) { this.document = document; Range = range; }

        internal DocumentRange Range { get; }
        internal bool StyleSet, UnderlineSet, UnderlineColorSet;

        public CharacterStyle? Style
        {
            get => StyleSet ? style : Common(f => f.Style ?? document.DefaultStyle);
            set { style = value; StyleSet = true; }
        }

        public UnderlineType? Underline
        {
            get => UnderlineSet ? underline : Common(f => (UnderlineType?)f.Underline);
            set { underline = value; UnderlineSet = true; }
        }

        public Color? UnderlineColor
        {
            get => UnderlineColorSet ? underlineColor : Common(f => (Color?)f.UnderlineColor);
            set { underlineColor = value; UnderlineColorSet = true; }
        }

        T? Common<T>(Func<CharFormat, T?> get)
        {
            int s = document.Clamp(Range.Start.ToInt()), e = document.Clamp(Range.End.ToInt());
            if (e <= s) return default;
            var first = get(document.formats[s]);
            for (int i = s + 1; i < e; i++)
                if (!Equals(get(document.formats[i]), first)) return default;
            return first;
        }
    }

    /// <summary>The formatting of one character.</summary>
    internal struct CharFormat
    {
        public CharacterStyle? Style;
        public UnderlineType Underline;
        public Color UnderlineColor;
    }

    /// <summary>
    /// The text of a rich edit control with per-character formatting. Edits go through the owning
    /// control so it can record undo steps, move the selection and raise its events.
    /// </summary>
    public class SubDocument
    {
        internal readonly StringBuilder text = new StringBuilder();
        internal readonly List<CharFormat> formats = new List<CharFormat>();
        internal readonly IDocumentOwner owner;

        internal SubDocument(IDocumentOwner owner) { this.owner = owner; }

        public int Length => text.Length;
        public DocumentRange Range => new DocumentRange(0, text.Length);

        public DocumentPosition CreatePosition(int start) => new DocumentPosition(Clamp(start));

        public DocumentRange CreateRange(int start, int length)
        {
            int s = Clamp(start), e = Clamp(start + Math.Max(0, length));
            return new DocumentRange(s, e - s);
        }

        public string GetText(DocumentRange range)
        {
            int s = Clamp(range.Start.ToInt()), e = Clamp(range.End.ToInt());
            return e > s ? text.ToString(s, e - s) : string.Empty;
        }

        public void BeginUpdate() => owner.BeginUpdate();
        public void EndUpdate() => owner.EndUpdate();

        public DocumentRange Replace(DocumentRange range, string newText) => owner.ReplaceText(range.Start.ToInt(), range.Length, newText ?? string.Empty);

        public DocumentRange InsertText(DocumentPosition pos, string newText) => owner.ReplaceText(pos.ToInt(), 0, newText ?? string.Empty);

        public CharacterProperties BeginUpdateCharacters(DocumentRange range) => new CharacterProperties(this, range);

        public CharacterProperties BeginUpdateCharacters(int start, int length) => BeginUpdateCharacters(CreateRange(start, length));

        public void EndUpdateCharacters(CharacterProperties properties)
        {
            int s = Clamp(properties.Range.Start.ToInt()), e = Clamp(properties.Range.End.ToInt());
            for (int i = s; i < e; i++)
            {
                var f = formats[i];
                if (properties.StyleSet) f.Style = properties.Style;
                if (properties.UnderlineSet && properties.Underline is UnderlineType u) f.Underline = u;
                if (properties.UnderlineColorSet && properties.UnderlineColor is Color c) f.UnderlineColor = c;
                formats[i] = f;
            }
            owner.FormatChanged();
        }

        internal int Clamp(int offset) => Math.Max(0, Math.Min(text.Length, offset));

        internal virtual CharacterStyle? DefaultStyle => null;
    }

    /// <summary>The main document of a rich edit control: its text, selection, caret and styles.</summary>
    public class Document : SubDocument
    {
        internal Document(IDocumentOwner owner) : base(owner) { }

        public string Text
        {
            get => text.ToString();
            set => owner.ReplaceText(0, text.Length, value ?? string.Empty);
        }

        public DocumentRange Selection
        {
            get => owner.GetSelection();
            set => owner.SetSelection(Clamp(value.Start.ToInt()), Clamp(value.End.ToInt()));
        }

        public DocumentPosition CaretPosition
        {
            get => new DocumentPosition(owner.Caret);
            set => owner.SetSelection(Clamp(value.ToInt()), Clamp(value.ToInt()));
        }

        public CharacterStyleCollection CharacterStyles { get; } = new CharacterStyleCollection();

        internal override CharacterStyle? DefaultStyle => CharacterStyles.Default;
    }

    /// <summary>What a document needs from the control that shows it.</summary>
    internal interface IDocumentOwner
    {
        int Caret { get; }
        DocumentRange GetSelection();
        void SetSelection(int anchor, int caret);
        DocumentRange ReplaceText(int start, int length, string newText);
        void FormatChanged();
        void BeginUpdate();
        void EndUpdate();
    }
}
