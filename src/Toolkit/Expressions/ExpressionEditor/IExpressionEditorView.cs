using System.Drawing;
using System.Windows.Forms;

namespace Toolkit.Expressions.ExpressionEditor;

/// <summary>
/// Defines the contract for a text editor control used for code editing.
/// </summary>
public interface IExpressionEditorView
{
    /// <summary>
    /// The reference to the observer of the view.
    /// </summary>
    IExpressionEditorViewOwner Owner { set; }
        
    /// <summary>
    /// Gets or sets the full text content of the editor.
    /// </summary>
    string Text { get; set; }

    /// <summary>
    /// Gets or sets the caret/cursor position within the text.
    /// </summary>
    int CaretPosition { get; set; }

    /// <summary>
    /// Gets the starting index of the current selection.
    /// </summary>
    int SelectionStart { get; }

    /// <summary>
    /// Gets the length of the current selection.
    /// </summary>
    int SelectionLength { get; }

    /// <summary>
    /// Gets the currently selected text.
    /// </summary>
    string SelectedText { get; }

    /// <summary>
    /// Sets the selection range in the editor.
    /// </summary>
    /// <param name="start">The starting index of the selection.</param>
    /// <param name="length">The length of the selection.</param>
    void SetSelection(int start, int length);

    /// <summary>
    /// Replaces the currently selected text with new text.
    /// </summary>
    /// <param name="newText">The text to replace the selection with.</param>
    void ReplaceSelection(string newText);

    /// <summary>
    /// Applies a named style to a specific range of text.
    /// </summary>
    /// <param name="start">The starting index.</param>
    /// <param name="length">The length of the range to style.</param>
    /// <param name="styleName">The name of the style to apply.</param>
    void ApplyStyleToRange(int start, int length, string styleName, Color backColor);

    /// <summary>
    /// Clears all text styling, reverting to default.
    /// </summary>
    void ClearAllStyles();

    /// <summary>
    /// Displays an error indicator at a specific location in the text.
    /// </summary>
    /// <param name="position">The text position of the error.</param>
    /// <param name="length">The length of the erroneous text.</param>
    void ShowError(int position, int length);

    /// <summary>
    /// Clears any displayed error indicator.
    /// </summary>
    void ClearError();

    /// <summary>
    /// Gives the control keyboard focus.
    /// </summary>
    void Focus();
}
