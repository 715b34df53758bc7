using System.Windows.Forms;

namespace Toolkit.Expressions.ExpressionEditor;

/// <summary>
/// Displays error messages during code compilation.
/// </summary>
public interface IErrorView
{
    /// <summary>
    /// Displays a message.
    /// </summary>
    void ShowMessage(string message);

    /// <summary>
    /// Clears all displayed error messages.
    /// </summary>
    void Clear();
}
