/*
 * Tests ExpressionParser's parse, analyse and evaluate path and the logic of ExpressionEditor.
 * Meta resolves constant names case-insensitively to ConstantInfo, giving a type and an optional
 * scale, and returns null for unknown names, which is what makes an identifier undefined. Evaluate
 * compiles an analysed QueryPlan into a delegate whose parameters are the top-level constants
 * followed by the aggregate results, then invokes it with values in that same order. The editor
 * tests drive ExpressionEditor through FakeView, an in-memory IExpressionEditorView that forwards
 * text, selection and key events to its owner, so the editor's rules run without any UI control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Toolkit.Expressions;
using Toolkit.Expressions.ExpressionEditor;
using Xunit;
using static Toolkit.Expressions.ExpressionParser;

namespace welveren.Tests.Libraries;

public static class TestAggregates
{
    /// <summary>
    /// Registered through FunctionTypes so that Sum is parsed as an aggregate. Its body is never
    /// relied on, because the tests pass aggregate results in directly.
    /// </summary>
    [AggregateFunction] public static double? Sum(double d) => null;
}

public class ExpressionParserTests
{
    /// <summary>
    /// ToUpperInvariant lets "b" resolve to B. Only A carries a scale (2), which is what the plan's
    /// Scale reports in the first test.
    /// </summary>
    static ConstantInfo Meta(string name) => name.ToUpperInvariant() switch
    {
        "A" => new ConstantInfo("A", typeof(double), 2),
        "B" => new ConstantInfo("B", typeof(int)),
        "FYD" => new ConstantInfo("FYD", typeof(double)),
        _ => null,
    };

    static ExpressionParser Parser()
    {
        var p = new ExpressionParser();
        p.FunctionTypes.Add(typeof(TestAggregates));
        return p;
    }

    // Compiles the plan the way CalculatedVariable does: top-level constants, then aggregate results.
    static object Evaluate(QueryPlan plan, Dictionary<string, object> values, params object[] aggregates)
    {
        // Holds one parameter for every constant in the expression, including constants used only
        // inside aggregates, each typed by Meta.
        var ps = plan.AllScalarConstants.ToDictionary(c => c, c => Expression.Parameter(Meta(c).ResultType, c));
        // Holds one parameter per aggregate, keyed by its Id and typed by the aggregate's return
        // type.
        var ag = plan.Aggregates.ToDictionary(a => a.Id, a => Expression.Parameter(a.AggregateFunction.ReturnType));
        // The third argument fixes the delegate's input order: top-level constants first, then
        // aggregates. Constants used only inside an aggregate have parameters but are not delegate
        // inputs.
        var del = plan.CreateDelegate(ps, ag, [.. plan.TopLevelScalarConstants.Select(c => ps[c]), .. plan.Aggregates.Select(a => ag[a.Id])]);
        // The arguments must follow the order given to CreateDelegate, and values must hold every
        // top-level constant.
        return del.DynamicInvoke([.. plan.TopLevelScalarConstants.Select(c => values[c]), .. aggregates]);
    }

    [Fact]
    public void AnalyseAndEvaluateAnExpressionWithConstants()
    {
        // Worked example: with A = 3.5 and B = 4, [A] * 2 + b = 7 + 4 = 11.0.
        var plan = Parser().Analyze("[A] * 2 + b", Meta);
        Assert.Equal(typeof(double), plan.ResultType);
        Assert.Equal(2, plan.Scale);
        Assert.Equal(new[] { "A", "B" }, plan.TopLevelScalarConstants);
        Assert.Equal(11.0, Evaluate(plan, new() { ["A"] = 3.5, ["B"] = 4 }));
    }

    /// <summary>
    /// ChangeType converts the result to the type of the InlineData value, so an int expectation
    /// compares with whatever numeric type the plan returns. For example 2 ^ 3 ^ 2 is 2 ^ 9 = 512,
    /// and 10 % 4 - -1 is 2 + 1 = 3.
    /// </summary>
    [Theory]
    [InlineData("1 + 2 * 3", 7)]
    [InlineData("2 ^ 3 ^ 2", 512.0)]      // right-associative power
    [InlineData("7 \\ 2", 3)]             // integer division
    [InlineData("7 / 2", 3.5)]            // real division, even of two integers
    [InlineData("10 % 4 - -1", 3)]
    [InlineData("1 < 2 & !(3 <> 3)", true)]
    [InlineData("\"a\" + ToUpper(\"b\")", "aB")]
    [InlineData("Max(2, 5.5)", 5.5)]
    public void OperatorsAndFunctionsEvaluate(string expression, object expected) =>
        Assert.Equal(expected, Convert.ChangeType(Evaluate(Parser().Analyze(expression, Meta), new()), expected.GetType()));

    [Fact]
    public void DivisionOfIntegralColumnsIsReal()
    {
        // Worked example: with B = 7, 7 * 100 / 8 = 87.5, so the division is not truncated to 87.
        var plan = Parser().Analyze("[B] * 100 / 8", Meta);   // B is an int column
        Assert.Equal(typeof(double), plan.ResultType);
        Assert.Equal(16, plan.Scale);
        Assert.Equal(87.5, Evaluate(plan, new() { ["B"] = 7 }));
    }

    [Fact]
    public void AggregateCallsBecomeSeparateInputs()
    {
        // Sum(A * B) becomes one aggregate input. With A = 2 and the aggregate fed 10.0, the
        // result is 10 + 2 = 12.
        var plan = Parser().Analyze("Sum(A * B) + A", Meta);
        Assert.Equal("Sum", plan.Aggregates.Single().AggregateFunction.Name);
        Assert.Equal(new[] { "A" }, plan.TopLevelScalarConstants);       // B is only inside the aggregate
        Assert.Equal(new[] { "A", "B" }, plan.AllScalarConstants.OrderBy(c => c));
        Assert.Equal(12.0, Evaluate(plan, new() { ["A"] = 2.0 }, 10.0));
    }

    [Fact]
    public void DivisionByASingleConstantSetsTheWeight()
    {
        // WeightBy names the divisor only when the divisor is a single constant. A compound
        // divisor leaves it null.
        Assert.Equal("FYD", Parser().Analyze("(A + B) / FYD", Meta).WeightBy);
        Assert.Null(Parser().Analyze("A / (B + FYD)", Meta).WeightBy);
    }

    /// <summary>
    /// Position is a zero-based character offset. For example, "1 + (2" reports the '(' at 4. The
    /// undefined "Foo" and the unmatched "Max" each cover their whole name, 0 to 3.
    /// </summary>
    [Theory]
    [InlineData("1 + (2", nameof(MismatchedParenthesesException), 4, 1)]
    [InlineData("1 + 2)", nameof(MismatchedParenthesesException), 5, 1)]
    [InlineData("a $ b", nameof(UnknownTokenException), 2, 1)]
    [InlineData("\"abc", nameof(UnclosedStringLiteralException), 0, 1)]
    [InlineData("1, 2", nameof(MisplacedCommaException), 1, 1)]
    [InlineData("()", nameof(EmptyParenthesesException), 1, 1)]
    [InlineData("1 2", nameof(MissingOperatorException), 2, 1)]
    [InlineData("1 +", nameof(InsufficientOperandsException), 2, 1)]
    [InlineData("Foo + 1", nameof(UndefinedIdentifierException), 0, 3)]
    [InlineData("Max(1, 2, 3)", nameof(OverloadNotFoundException), 0, 3)]
    public void ErrorsCarryTheirPosition(string expression, string error, int position, int length)
    {
        // TryParse collects errors instead of throwing, and only the first one is checked.
        var e = Parser().TryParse(expression, Meta).Errors.First();
        Assert.Equal((error, position, length), (e.GetType().Name, e.Position, e.Length));
    }

    [Fact]
    public void ParseAndAnalyzeThrowOnErrors()
    {
        var p = Parser();
        Assert.Throws<UnknownTokenException>(() => p.Parse("1 # 2"));
        Assert.Throws<UndefinedIdentifierException>(() => p.Analyze("C + 1", Meta));
        // Analyze on a failed TryParse result throws InvalidOperationException, not the parse
        // error itself.
        Assert.Throws<InvalidOperationException>(() => p.Analyze(p.TryParse("1 +", Meta), Meta));
        var tokens = p.ParseToTokens("Max([A], 2.5) >= \"x\"");
        Assert.Equal(new[] { TokenType.Identifier, TokenType.OpenParen, TokenType.OpenBracket, TokenType.Identifier, TokenType.CloseBracket, TokenType.Comma,
            TokenType.Number, TokenType.CloseParen, TokenType.Operator, TokenType.OpenQuote, TokenType.StringContent, TokenType.CloseQuote }, tokens.Select(t => t.Type).ToArray());
        // Token 8 is ">=", which starts after "Max([A], 2.5) " at offset 14 and spans two
        // characters.
        Assert.Equal((14, 2), (tokens[8].Position, tokens[8].Length));
    }

    #region Expression editor, driven through its view interface (no DevExpress types needed)

    public sealed class Part(string text, int caret) : IExpressionPart
    {
        /// <summary>
        /// Returns the text to insert, the caret offset relative to the start of the insertion, and
        /// a zero-length selection.
        /// </summary>
        public (string TextToInsert, int CursorRelativeStart, int CursorRelativeLength) GetInsertionParams() => (text, caret, 0);
    }

    /// <summary>A plain text box: edits raise NotifyTextChanged, caret moves raise NotifySelectionChanged.</summary>
    sealed class FakeView : IExpressionEditorView
    {
        /// <summary>
        /// The editor assigns Owner. Every Text or selection change calls into the owner, so it
        /// must be set before any edit.
        /// </summary>
        IExpressionEditorViewOwner owner;
        string text = "";
        public IExpressionEditorViewOwner Owner { set => owner = value; }
        public List<(int, int)> Styles = [];
        public (int, int)? Error;
        public string Text { get => text; set { text = value; owner.NotifyTextChanged(value); } }
        public int CaretPosition { get => SelectionStart; set => SetSelection(value, 0); }
        public int SelectionStart { get; private set; }
        public int SelectionLength { get; private set; }
        public string SelectedText => text.Substring(SelectionStart, SelectionLength);
        public void SetSelection(int start, int length) { (SelectionStart, SelectionLength) = (start, length); owner.NotifySelectionChanged(); }
        public void ReplaceSelection(string newText)
        {
            // Moving the caret to the end of the inserted text before assigning Text means the
            // owner's NotifyTextChanged already sees the post-edit caret.
            var (start, length) = (SelectionStart, SelectionLength);
            (SelectionStart, SelectionLength) = (start + newText.Length, 0);
            Text = text.Remove(start, length).Insert(start, newText);
        }
        public void ApplyStyleToRange(int start, int length, string styleName, Color backColor) => Styles.Add((start, length));
        public void ClearAllStyles() => Styles.Clear();
        public void ShowError(int position, int length) => Error = (position, length);
        public void ClearError() => Error = null;
        public void Focus() { }
        /// <summary>
        /// Simulates a key press. If the owner marks the event Handled, the view inserts nothing,
        /// which is how the editor's own pairing and stepping take over.
        /// </summary>
        public void Type(char c)
        {
            var e = new KeyPressEventArgs(c);
            owner.NotifyKeyPressed(e);
            if (!e.Handled) ReplaceSelection(c.ToString());
        }
        public IExpressionEditorViewOwner Logic => owner;
    }

    static (ExpressionEditor<Part, Part, Part> editor, FakeView view) Editor(string text = "")
    {
        var view = new FakeView();
        // The hint callback returns "hint " plus the token's value, which the hint test checks for
        // B.
        var editor = new ExpressionEditor<Part, Part, Part>(text, view, Meta, t => $"hint {t.Value}", Parser());
        return (editor, view);
    }

    [Fact]
    public void EditorPairsBracketsStepsOverClosersAndWrapsSelections()
    {
        var (_, view) = Editor("A");
        // Typing '(' after A inserts the pair and leaves the caret between them, at 2.
        view.Type('(');
        Assert.Equal(("A()", 2), (view.Text, view.CaretPosition));
        view.Type(')');
        Assert.Equal(("A()", 3), (view.Text, view.CaretPosition));   // stepped over, no second ')'
        view.Type('"');
        view.Type('"');
        Assert.Equal(("A()\"\"", 5), (view.Text, view.CaretPosition)); // typed quote closes the open one
        // With "A" selected, typing '[' wraps the selection in brackets and keeps A selected at
        // offset 1, length 1.
        view.SetSelection(0, 1);
        view.Type('[');
        Assert.Equal("[A]()\"\"", view.Text);
        Assert.Equal((1, 1), (view.SelectionStart, view.SelectionLength));
    }

    [Fact]
    public void EditorUndoesAndRedoesEdits()
    {
        var (_, view) = Editor("A");
        var logic = view.Logic;
        view.CaretPosition = 1;
        view.ReplaceSelection(" + B");
        Assert.True(logic.CanUndo);
        logic.NotifyUndoRequested();
        Assert.Equal("A", view.Text);
        Assert.True(logic.CanRedo);
        logic.NotifyRedoRequested();
        Assert.Equal("A + B", view.Text);
        logic.NotifyUndoRequested();
        // The undo has restored "A" with the redo branch available. This edit must discard that
        // branch.
        view.ReplaceSelection("1");                                 // a new edit drops the redo branch
        Assert.False(logic.CanRedo);
    }

    [Fact]
    public void EditorHighlightsMatchingBracketsAndShowsErrorsAndHints()
    {
        var (editor, view) = Editor("Max((A), B) + (1");
        // Constructing the editor with text parses it at once. The unmatched '(' sits at offset
        // 14.
        Assert.Equal((14, 1), view.Error);                          // the unmatched '('
        view.CaretPosition = 11;                                    // just after the outer ')'
        // The ')' at 10 is highlighted together with its partner '(' at 3, not the inner one at 4.
        Assert.Equal(new[] { (10, 1), (3, 1) }, view.Styles);
        var owner = view.Logic;
        Assert.Equal("The expression contains a mismatched parenthesis.", owner.RequestHint(14));
        Assert.Equal("hint B", owner.RequestHint(9));
        // Offset 12 is the '+' operator, which has no hint.
        Assert.Null(owner.RequestHint(12));

        // With the caret at 10, "FYD" is inserted before the ')' and its relative caret of 3 lands
        // the caret at 13.
        view.CaretPosition = 10;
        ((IConstantsViewOwner<Part>)editor).NotifyConstantSelected(new Part("FYD", 3));
        Assert.Equal(("Max((A), BFYD) + (1", 13), (view.Text, view.CaretPosition));
    }

    #endregion
}
