using System.Linq;
using System.Windows.Forms;

namespace Toolkit.Expressions.ExpressionEditor;

/// <summary>
/// Contract for receiving notifications from the main expression editor view.
/// </summary>
public interface IExpressionEditorViewOwner
{
    /// <summary>
    /// Notifies the owner that a key has been pressed in the expression editor control.
    /// </summary>
    void NotifyKeyPressed(KeyPressEventArgs e);

    /// <summary>
    /// Notifies the owner that the selection indicator (caret) has moved.
    /// </summary>
    void NotifySelectionChanged();

    /// <summary>
    /// Notifies the owner that the text content has changed (e.g., when an item is inserted from a view).
    /// </summary>
    void NotifyTextChanged(string newText);

    /// <summary>
    /// Requests a hint message for the token under the specified caret position in the main code editor.
    /// </summary>
    string RequestHint(int position);

    /// <summary>
    /// The view only reports the request; the owner holds the undo history.
    /// </summary>
    void NotifyUndoRequested();
    /// <summary>
    /// Same as undo: the owner decides what state is restored.
    /// </summary>
    void NotifyRedoRequested();

    /// <summary>
    /// Polled by the view to enable or disable its undo and redo commands.
    /// </summary>
    bool CanUndo { get; }
    bool CanRedo { get; }
}
