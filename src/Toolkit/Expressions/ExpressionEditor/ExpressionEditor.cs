using static Toolkit.Expressions.ExpressionParser;

namespace Toolkit.Expressions.ExpressionEditor;

/// <summary>
/// The main orchestrator for the ExpressionEditor system, implementing all required owner interfaces.
/// It manages the lifecycle of the expression editor and owns the expression parsing logic.
/// </summary>
/// <typeparam name="TConst">The concrete type of initialization data for the constants view.</typeparam>
/// <typeparam name="TFunc">The concrete type of initialization data for the functions view.</typeparam>
/// <typeparam name="TOper">The concrete type of initialization data for the operators view.</typeparam>
public sealed class ExpressionEditor<TConst, TFunc, TOper>
    : IConstantsViewOwner<TConst>,
      IFunctionsViewOwner<TFunc>,
      IOperatorsViewOwner<TOper>,
      IExpressionEditorLogicOwner, 
      IDisposable
    where TConst : class
    where TFunc : class
    where TOper : class
{
    /// <summary>
    /// Holds the view-side logic; this class owns the parsed state it reads through
    /// IExpressionEditorLogicOwner.
    /// </summary>
    private readonly ExpressionEditorLogic _editorLogic;
    private readonly ExpressionParser _parser;
    private readonly IErrorView? _errorView;
    private readonly IExpressionPartAdapter<TConst>? _constAdapter;
    private readonly IExpressionPartAdapter<TFunc>? _funcAdapter;
    private readonly IExpressionPartAdapter<TOper>? _operAdapter;

    private readonly Func<Token, string?>? _hintProvider;
    private readonly Func<string, ConstantInfo?> _constantInfoProvider;

    /// <inheritdoc />
    public event EventHandler? ExpressionChanged;

    private string _expressionText = string.Empty;
    private IReadOnlyList<Token> _rawTokens = [];
    private IReadOnlyList<ExpressionException> _errors = [];

    /// <summary>
    /// Initializes a new instance of the <see cref="ExpressionEditor{TConst, TFunc, TOper}"/> class.
    /// </summary>
    /// <param name="initialExpression">Initial expression.</param>
    /// <param name="editorView">The expression editor's view implementation.</param>
    /// <param name="constantInfoProvider">Provides constant type and value information.</param>
    /// <param name="hintProvider">Optional hint provider.</param>
    /// <param name="parser">Context-provided parser instance; falls back to default if null.</param>
    /// <param name="errorView">Optional error view display.</param>
    /// <param name="constantsView">Optional constants view to show.</param>
    /// <param name="functionsView">Optional functions view to show.</param>
    /// <param name="operatorsView">Optional operators view to show.</param>
    /// <param name="constAdapter">Custom constant adapter.</param>
    /// <param name="funcAdapter">Custom function adapter.</param>
    /// <param name="operAdapter">Custom operator adapter.</param>
    /// <exception cref="ArgumentNullException">Thrown when a required dependency is null.</exception>
    public ExpressionEditor(
        string initialExpression,
        IExpressionEditorView editorView,
        Func<string, ConstantInfo?> constantInfoProvider,
        Func<Token, string?>? hintProvider = null, 
        ExpressionParser? parser = null,
        IErrorView? errorView = null,
        IConstantsView<TConst>? constantsView = null,
        IFunctionsView<TFunc>? functionsView = null,
        IOperatorsView<TOper>? operatorsView = null,
        IExpressionPartAdapter<TConst>? constAdapter = null,
        IExpressionPartAdapter<TFunc>? funcAdapter = null,
        IExpressionPartAdapter<TOper>? operAdapter = null)
    {
        // A null parser falls back to a new default instance, which is used for all validation
        // here.
        _parser = parser ?? new ExpressionParser();
        _constantInfoProvider = constantInfoProvider;
        _hintProvider = hintProvider;
        _errorView = errorView;

        // Assign adapters, using default if not provided
        _constAdapter = constAdapter ?? CreateDefaultAdapter<TConst>(constantsView is not null);
        _funcAdapter = funcAdapter ?? CreateDefaultAdapter<TFunc>(functionsView is not null);
        _operAdapter = operAdapter ?? CreateDefaultAdapter<TOper>(operatorsView is not null);

        // The logic gets a separate parser holding copies of the function types, so the two
        // parsers do not share that collection.
        var localParser = new ExpressionParser();
        localParser.FunctionTypes.Clear();
        foreach (var type in _parser.FunctionTypes)
        {
            localParser.FunctionTypes.Add(type);
        }

        // Create logic and establish mutual communication
        _editorLogic = new ExpressionEditorLogic(editorView, localParser, constantInfoProvider) { Owner = this };

        if (constantsView is not null)
        {
            // CreateDefaultAdapter throws instead of returning null, so in practice this guard is
            // reached only when a default could not be made.
            if (_constAdapter is null)
            {
                throw new ArgumentNullException(nameof(constAdapter), 
                    "A constant adapter must be provided if a constants view is used.");
            }
            constantsView.Owner = this;
        }
        
        if (functionsView is not null)
        {
            if (_funcAdapter is null)
            {
                throw new ArgumentNullException(nameof(funcAdapter), 
                    "A function adapter must be provided if a functions view is used.");
            }
            functionsView.Owner = this;
        }
        
        if (operatorsView is not null)
        {
            if (_operAdapter is null)
            {
                throw new ArgumentNullException(nameof(operAdapter), 
                    "An operator adapter must be provided if an operators view is used.");
            }
            operatorsView.Owner = this;
        }

        // Setting the view text may raise NotifyTextChanged, which records an undo state and calls
        // SetText.
        editorView.Text = initialExpression;
        // Empty text goes straight to ValidateAndMarkup because SetText returns early when the
        // text equals the initial empty _expressionText, which would skip markup and the
        // ExpressionChanged event.
        if (string.IsNullOrEmpty(initialExpression))
        {
            ValidateAndMarkup(initialExpression);
        }
        else
        {
            // Processes the text agnostic of event loops
            ((IExpressionEditorLogicOwner)this).SetText(initialExpression);
        }

        // Places the caret at the end of the initial expression
        _editorLogic.PerformInsertion((string.Empty, initialExpression.Length, 0));
    }

    /// <summary>
    /// Creates a default adapter if none is provided and the type supports IExpressionPart.
    /// </summary>
    /// <typeparam name="T">The data object type.</typeparam>
    /// <returns>A default adapter instance.</returns>
    private static IExpressionPartAdapter<T>? CreateDefaultAdapter<T>(bool viewGiven)
        where T : class
    {
        // Defaults exist only for types implementing IExpressionPart; otherwise there is none,
        // and an exception is thrown when that kind of view is passed.
        if (typeof(IExpressionPart).IsAssignableFrom(typeof(T)))
        {
            return (IExpressionPartAdapter<T>)Activator.CreateInstance(
                typeof(DefaultPartAdapter<>).MakeGenericType(typeof(TConst), typeof(TFunc), typeof(TOper), typeof(T)))!;
        }
        if (!viewGiven)
        {
            return null;
        }
        
        throw new InvalidOperationException(
            $"Failed to create a default expression part adapter for type '{typeof(T).Name}'. " +
            $"When a view (e.g., constantsView) is used without explicitly providing a corresponding adapter, " +
            $"its data type ('{typeof(T).Name}') must implement the '{nameof(IExpressionPart)}' interface. " +
            $"Please either implement the interface on your data type or provide a custom " +
            $"'{nameof(IExpressionPartAdapter<T>)}' instance in the ExpressionEditor constructor.");
    }

    private sealed class DefaultPartAdapter<T> : IExpressionPartAdapter<T> 
        where T : class, IExpressionPart
    {
        public (string TextToInsert, int CursorRelativeStart, int CursorRelativeLength) GetInsertionParams(T item)
            => item.GetInsertionParams();
    }

    /// <summary>
    /// Parses and validates the input expression, retrieves raw tokens and errors, and delegates
    /// rich markup generation (styles) and error reporting to the logic component.
    /// </summary>
    /// <param name="text">The text to parse.</param>
    private void ValidateAndMarkup(string text)
    {
        _expressionText = text;
        // Blank or whitespace-only text is not parsed and leaves no tokens and no errors.
        if (string.IsNullOrWhiteSpace(_expressionText))
        {
            _rawTokens = [];
            _errors = [];
        }
        else
        {
            try
            {
                // Parse using the configured parser
                ParseResult result = _parser.TryParse(_expressionText, _constantInfoProvider);
                _rawTokens = result.RawTokens;
                _errors = result.Errors;
            }
            catch (Exception ex)
            {
                // A parser exception becomes a single error, so the editor still shows a message
                // instead of failing the edit.
                InvalidExpressionException error =
                    new($"An unexpected error occurred: {ex.Message}", _expressionText);

                _errors = new List<ExpressionException> { error };
                // Tokens are rebuilt by the tokenizer alone, so highlighting still works when full
                // parsing throws.
                _rawTokens = _parser.ParseToTokens(_expressionText);
            }
        }

        // Communicate state to view (Error Tooltip)
        _errorView?.ShowMessage(_errors.FirstOrDefault()?.Message);

        // Delegate markup/syntax highlighting to the Logic component
        _editorLogic.ApplyMarkup();

        // Communicate validity change to the consumer
        ExpressionChanged?.Invoke(this, EventArgs.Empty);
    }

    #region Child View Owner Event Handlers

    void IConstantsViewOwner<TConst>.NotifyConstantSelected(TConst item)
    {
        if (_constAdapter is not null)
        {
            _editorLogic.PerformInsertion(_constAdapter.GetInsertionParams(item));
        }
    }

    void IFunctionsViewOwner<TFunc>.NotifyFunctionSelected(TFunc item)
    {
        if (_funcAdapter is not null)
        {
            _editorLogic.PerformInsertion(_funcAdapter.GetInsertionParams(item));
        }
    }

    void IOperatorsViewOwner<TOper>.NotifyOperatorSelected(TOper item)
    {
        if (_operAdapter is not null)
        {
            _editorLogic.PerformInsertion(_operAdapter.GetInsertionParams(item));
        }
    }

    #endregion

    #region IExpressionEditorLogicOwner Implementation

    string IExpressionEditorLogicOwner.CurrentText => _expressionText;
    IReadOnlyList<ExpressionParser.Token> IExpressionEditorLogicOwner.GetTokens() => _rawTokens;
    IReadOnlyList<ExpressionParser.ExpressionException> IExpressionEditorLogicOwner.GetErrors() => _errors;

    void IExpressionEditorLogicOwner.SetText(string text)
    {
        // An ordinal comparison skips reparsing and the ExpressionChanged event when the text did
        // not change, such as after an undo restore.
        if (string.Equals(_expressionText, text, StringComparison.Ordinal))
        {
            return; // Already has this text
        }
        
        ValidateAndMarkup(text);
    }

    string? IExpressionEditorLogicOwner.RequestHint(ExpressionParser.Token token) =>
        _hintProvider?.Invoke(token);

    #endregion

    #region IDisposable

    /// <summary>
    /// Disposes of the editor's resources.
    /// </summary>
    public void Dispose()
    {
    }

    #endregion
}
