using System.Drawing;
using System.Windows.Forms;
using static Toolkit.Expressions.ExpressionParser;

namespace Toolkit.Expressions.ExpressionEditor;

/// <summary>
/// Contains the core business logic for the ExpressionEditor system.
/// Decoupled from the concrete view implementation and communicates with its
/// counterpart view and owner via the IExpressionEditorLogicOwner interface.
/// </summary>
public sealed class ExpressionEditorLogic : IExpressionEditorViewOwner
{
    // Style name constants, decoupled from concrete implementations
    private const string BracketHighlightStyleName = "BracketHighlight";
    private const string UnknownTokenStyleName = "UnknownTokenHighlight";

    private readonly IExpressionEditorView _view;
    private readonly ExpressionParser _parser;
    private readonly Func<string, ConstantInfo> _constantInfoProvider;

    // Undo/Redo history container
    private record EditorState(string Text, int SelectionStart, int SelectionLength);

    // Flag indicating whether the editor is currently applying a historical state (undo/redo)
    private bool _isApplyingState;

    /// <summary>
    /// The counterpart interface implementation for expression state read/write.
    /// </summary>
    public IExpressionEditorLogicOwner Owner { private get; set; }

    // Dictionary of bracket char pairs
    private readonly Dictionary<char, char> _pairedChars = new()
    {
        { '(', ')' },
        { '[', ']' },
        { '"', '"' }
    };

    private readonly Stack<EditorState> _undoStack = new();
    private readonly Stack<EditorState> _redoStack = new();
    private EditorState _currentState;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExpressionEditorLogic"/> class.
    /// </summary>
    /// <param name="view">The expression editor's view implementation.</param>
    /// <param name="parser">The parser instance used for validation and syntax highlighting.</param>
    /// <param name="constantInfoProvider">A delegate that provides constant type and value information based on root name.</param>
    /// <exception cref="ArgumentNullException">Thrown when any required dependency is null.</exception>
    public ExpressionEditorLogic(
        IExpressionEditorView view,
        ExpressionParser parser,
        Func<string, ConstantInfo> constantInfoProvider)
    {
        // Each dependency is checked before the view's Owner is set below, so a failed constructor
        // never leaves the view pointing at a half-built instance.
        _view = view ?? throw new ArgumentNullException(nameof(view));
        _parser = parser ?? throw new ArgumentNullException(nameof(parser));
        _constantInfoProvider = constantInfoProvider ?? throw new ArgumentNullException(nameof(constantInfoProvider));

        // Establish communication: Logic knows View via interface; View knows Logic via interface
        _view.Owner = this;

        // Initialize the current undo state
        _currentState = new EditorState(_view.Text, _view.SelectionStart, _view.SelectionLength);
    }

    /// <summary>
    /// Pushes the current editor state onto the undo stack.
    /// Also clears the redo stack, following standard undo/redo behavior.
    /// </summary>
    private void PushUndoState(EditorState state)
    {
        // Any new edit after an undo discards the redo branch, so redo only replays states reached
        // by undoing.
        _undoStack.Push(state);
        _redoStack.Clear();
    }

    /// <summary>
    /// Applies the given editor state to the view and owner.
    /// </summary>
    private void ApplyState(EditorState state)
    {
        // Setting the view text raises NotifyTextChanged; this flag makes that callback return
        // early, so restoring a state never pushes a new undo entry.
        _isApplyingState = true;
        try
        {
            // The current state is replaced before the view changes, so a later undo or redo
            // pushes the restored state rather than the one left behind.
            _currentState = state;
            _view.Text = state.Text;
            _view.SetSelection(state.SelectionStart, state.SelectionLength);
            // The owner is told directly because NotifyTextChanged is suppressed while the flag is
            // set, and the owner would otherwise keep the old text and markup.
            Owner.SetText(state.Text);
        }
        finally
        {
            _isApplyingState = false;
        }
    }

    /// <summary>
    /// Executes the requested text insertion based on the provided text, cursor offset, and selection offset.
    /// </summary>
    public void PerformInsertion((string Text, int CursorOffset, int SelectionOffset) insertion)
    {
        // The start is read before the replacement, because replacing the selection moves the
        // caret; offsets are measured from where the selection began.
        int originalSelectionStart = _view.SelectionStart;

        _view.ReplaceSelection(insertion.Text);

        // Example: a selection starting at 5 with CursorOffset 1 puts the caret at 6, just inside
        // an inserted opening bracket.
        int newCursorPos = originalSelectionStart + insertion.CursorOffset;

        // A positive SelectionOffset reselects that many characters from the new position, such as
        // wrapped text; zero or a negative value only places the caret.
        if (insertion.SelectionOffset > 0)
        {
            _view.SetSelection(newCursorPos, insertion.SelectionOffset);
        }
        else
        {
            _view.CaretPosition = newCursorPos;
        }

        _view.Focus();
    }

    /// <summary>
    /// Applies syntax highlighting, token styles, and critical matching bracket styles for the expression in the editor.
    /// </summary>
    public void ApplyMarkup()
    {
        // Styles and the error mark are cleared first so that highlights from an earlier caret
        // position or text do not remain.
        _view.ClearAllStyles();
        _view.ClearError();

        IReadOnlyList<Token> tokens = Owner.GetTokens();
        IReadOnlyList<ExpressionException> errors = Owner.GetErrors();

        // 1. Highlight unknown tokens
        foreach (Token token in tokens.Where(static t => t.Type == TokenType.Unknown))
        {
            _view.ApplyStyleToRange(token.Position, token.Length, UnknownTokenStyleName, Color.FromArgb(255, 230, 230));
        }

        // 2. Find first syntax error and move cursor/scroll to it
        ExpressionException? firstSyntaxError = errors.FirstOrDefault(static e => e is not UnknownTokenException);
        if (firstSyntaxError is not null)
        {
            _view.ShowError(firstSyntaxError.Position, firstSyntaxError.Length);
        }

        // 3. Match and highlight paired brackets around the current cursor
        if (!tokens.Any())
        {
            return;
        }

        // Only bracket and quote tokens can be a pivot, so a caret next to an identifier never
        // highlights anything.
        TokenType[] availableTokenTypes =
        [
            TokenType.OpenParen,
            TokenType.CloseParen,
            TokenType.OpenBracket,
            TokenType.CloseBracket,
            TokenType.OpenQuote,
            TokenType.CloseQuote
        ];

        // FindTokenIndexNear checks the character before the caret first, so a caret just after a
        // closing bracket matches that bracket.
        int? pivotTokenIndex = FindTokenIndexNear(tokens, _view.CaretPosition, availableTokenTypes);
        if (!pivotTokenIndex.HasValue)
        {
            return;
        }

        int? matchIndex = FindMatchingPairToken(tokens, pivotTokenIndex.Value);
        if (matchIndex.HasValue)
        {
            Token t1 = tokens[pivotTokenIndex.Value];
            Token t2 = tokens[matchIndex.Value];

            _view.ApplyStyleToRange(t1.Position, t1.Length, BracketHighlightStyleName, Color.LightGray);
            _view.ApplyStyleToRange(t2.Position, t2.Length, BracketHighlightStyleName, Color.LightGray);
        }
    }

    /// <summary>
    /// Gets a value indicating whether the editor can undo the last change.
    /// Computed dynamically from the presence of states in the undo stack.
    /// </summary>
    public bool CanUndo => _undoStack.Any();

    /// <summary>
    /// Gets a value indicating whether the editor can redo the next change.
    /// Computed dynamically from the presence of states in the redo stack.
    /// </summary>
    public bool CanRedo => _redoStack.Any();

    /// <inheritdoc />
    public void NotifyUndoRequested()
    {
        if (!CanUndo)
        {
            return;
        }

        EditorState previousState = _undoStack.Pop();
        // The state being left goes onto the redo stack, so undo followed by redo returns to it
        // exactly.
        _redoStack.Push(_currentState);
        ApplyState(previousState);
    }

    /// <inheritdoc />
    public void NotifyRedoRequested()
    {
        if (!CanRedo)
        {
            return;
        }

        EditorState nextState = _redoStack.Pop();
        _undoStack.Push(_currentState);
        ApplyState(nextState);
    }

    /// <inheritdoc />
    public void NotifyTextChanged(string newText)
    {
        // Changes caused by ApplyState are the restoration itself and must not be recorded as new
        // edits.
        if (_isApplyingState)
        {
            return;
        }

        // The state before this change goes on the undo stack; the new state takes the view's
        // selection as it is after the edit.
        PushUndoState(_currentState);
        _currentState = new EditorState(newText, _view.SelectionStart, _view.SelectionLength);
        Owner.SetText(newText);
    }

    /// <inheritdoc />
    public void NotifyKeyPressed(KeyPressEventArgs e)
{
    // 1. Overtype closing parenthesis or bracket
    if (e.KeyChar is ')' or ']' && _view.SelectionLength == 0)
    {
        // The bounds check comes first because the caret may sit at the end of the text. Typing
        // the closer right in front of the same closer steps over it instead of adding a second
        // one.
        if (_view.CaretPosition < Owner.CurrentText.Length && Owner.CurrentText[_view.CaretPosition] == e.KeyChar)
        {
            _view.CaretPosition++;
            e.Handled = true;
            return;
        }
    }

    // 2. Context-aware quote handling
    if (e.KeyChar == '"' && _view.SelectionLength == 0 && _view.CaretPosition < Owner.CurrentText.Length && Owner.CurrentText[_view.CaretPosition] == e.KeyChar)
    {
        // Look up existing tokens
        var tokens = Owner.GetTokens();
        
        // If there are more opening than closing quotes to the left, we are currently inside an active quote
        // (which is why the character to the right is also a quote). So we should skip typing a new pair.
        int openQuotes = tokens.Count(t => t.Type == ExpressionParser.TokenType.OpenQuote && t.Position < _view.CaretPosition);
        // Quote tokens left of the caret are counted; more openers than closers means the caret is
        // inside a string, so the quote to the right closes it and is stepped over.
        int closeQuotes = tokens.Count(t => t.Type == ExpressionParser.TokenType.CloseQuote && t.Position < _view.CaretPosition);
        
        if (openQuotes - closeQuotes > 0)
        {
            _view.CaretPosition++;
            e.Handled = true;
            return;
        }
    }

    // 3. Standard paired-char insertion
    if (!_pairedChars.TryGetValue(e.KeyChar, out char closingChar))
    {
        // Characters without a pair are left for the control to insert normally.
        return;
    }

    // The key is marked handled because the pair is inserted through PerformInsertion, and the
    // control must not insert the typed character as well.
    e.Handled = true;

    int cursorOffset = 1;
    int selectionOffset = 0;
    string insertText;

    // With a selection, the selected text is wrapped and stays selected after the opener; example:
    // typing '(' over "a+b" gives "(a+b)" with "a+b" selected from offset 1.
    if (_view.SelectionLength > 0)
    {
        selectionOffset = _view.SelectionLength;
        insertText = $"{e.KeyChar}{_view.SelectedText}{closingChar}";
    }
    else
    {
        insertText = $"{e.KeyChar}{closingChar}";
    }

    PerformInsertion((insertText, cursorOffset, selectionOffset));
}

    /// <inheritdoc />
    public void NotifySelectionChanged()
    {
        ApplyMarkup();
    }

    /// <inheritdoc />
    public string? RequestHint(int position)
    {
        // 1. Check for syntax error tooltip first
        ExpressionException? error = Owner.GetErrors().FirstOrDefault(err => position >= err.Position && position < err.Position + err.Length);
        if (error is not null)
        {
            return error.Message;
        }

        // 2. Check for token hint
        IReadOnlyList<Token> tokens = Owner.GetTokens();
        // Hints are only offered for identifiers, after error messages, which take priority at the
        // same position.
        TokenType[] availableTokenTypes = [TokenType.Identifier];

        int? pivotTokenIndex = FindTokenIndexNear(tokens, position, availableTokenTypes);
        if (pivotTokenIndex.HasValue)
        {
            return Owner.RequestHint(tokens[pivotTokenIndex.Value]);
        }

        return null;
    }

    /// <summary>
    /// Returns the index of the token at the given character position, or the previous one, whichever's available.
    /// </summary>
    private int? FindTokenIndexNear(IReadOnlyList<Token> tokens, int charPosition, TokenType[] relevantTypes)
    {
        // The character at charPosition - 1 is checked first, so a caret right after a token
        // counts as touching it; at position 0 this becomes -1 and FindTokenIndexAt returns null.
        int? previousTokenIndex = FindTokenIndexAt(tokens, charPosition - 1);
        if (previousTokenIndex.HasValue && relevantTypes.Contains(tokens[previousTokenIndex.Value].Type))
        {
            return previousTokenIndex;
        }

        int? currentTokenIndex = FindTokenIndexAt(tokens, charPosition);
        if (currentTokenIndex.HasValue && relevantTypes.Contains(tokens[currentTokenIndex.Value].Type))
        {
            return currentTokenIndex;
        }

        return null;
    }

    /// <summary>
    /// Returns the index of the token at the given position, or null if it doesn't exist.
    /// </summary>
    private int? FindTokenIndexAt(IReadOnlyList<Token> tokens, int charPosition)
    {
        if (charPosition < 0)
        {
            return null;
        }

        // The scan runs from the end, so if tokens overlap, the later one wins.
        for (int i = tokens.Count - 1; i >= 0; i--)
        {
            Token t = tokens[i];
            if (charPosition >= t.Position && charPosition < t.Position + t.Length)
            {
                return i;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the matching token if found.
    /// </summary>
    private int? FindMatchingPairToken(IReadOnlyList<Token> tokens, int startIndex)
    {
        Token startToken = tokens[startIndex];

        Dictionary<TokenType, TokenType> matchingTokenTypeMap = new()
        {
            { TokenType.OpenParen, TokenType.CloseParen },
            { TokenType.OpenBracket, TokenType.CloseBracket },
            { TokenType.OpenQuote, TokenType.CloseQuote }
        };

        if (matchingTokenTypeMap.TryGetValue(startToken.Type, out TokenType matchingType))
        {
            // Depth counts nested pairs of the same kind; a closer matches only when depth is 0.
            // Example: in "((a))", the first '(' skips the inner ')' and matches the last.
            int depth = 0;

            // Search forward
            for (int i = startIndex + 1; i < tokens.Count; i++)
            {
                TokenType t = tokens[i].Type;

                if (t == startToken.Type)
                {
                    depth++;
                }
                else if (t == matchingType)
                {
                    if (depth == 0)
                    {
                        return i;
                    }

                    depth--;
                }
            }
        }
        else if (matchingTokenTypeMap.ContainsValue(startToken.Type))
        {
            // The closer's opening type comes from the reverse lookup, so both directions share
            // one map.
            TokenType openingType = matchingTokenTypeMap.First(kvp => kvp.Value == startToken.Type).Key;
            int depth = 0;

            // Search backward
            for (int i = startIndex - 1; i >= 0; i--)
            {
                TokenType t = tokens[i].Type;

                if (t == startToken.Type)
                {
                    depth++;
                }
                else if (t == openingType)
                {
                    if (depth == 0)
                    {
                        return i;
                    }

                    depth--;
                }
            }
        }

        return null;
    }
}
