using System.Collections.Generic;
using System.Windows.Forms;
using static Toolkit.Expressions.ExpressionParser;

namespace Toolkit.Expressions.ExpressionEditor;

/// <summary>
/// Defines the contract for the business logic component of the expression editor.
/// </summary>
public interface IExpressionEditorLogicOwner
{
    /// <summary>
    /// Gets the current text content of the code editor.
    /// </summary>
    string CurrentText { get; }

    /// <summary>
    /// Parses the current code and returns its tokens.
    /// </summary>
    IReadOnlyList<Token> GetTokens();

    /// <summary>
    /// Parses the current code and returns any syntax errors.
    /// </summary>
    IReadOnlyList<ExpressionException> GetErrors();

    /// <summary>
    /// Sets new text in the code editor.
    /// </summary>
    /// <param name="text">The new code text.</param>
    void SetText(string text);

    /// <summary>
    /// Requests a hint message for the specified token.
    /// </summary>
    string RequestHint(Token token);
}
