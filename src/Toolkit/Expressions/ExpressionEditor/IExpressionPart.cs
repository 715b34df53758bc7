namespace Toolkit.Expressions.ExpressionEditor;

/// <summary>
/// Interface for a constant that provides custom insert logic.
/// </summary>
public interface IExpressionPart
{
    /// <summary>
    /// Gets the parameters required to insert this constant into the editor.
    /// </summary>
    /// <returns>A tuple containing the text to insert and the cursor position adjustment.</returns>
    (string TextToInsert, int CursorRelativeStart, int CursorRelativeLength) GetInsertionParams();
}

/// <summary>
/// Contract for an expression editor part data adapter.
/// </summary>
public interface IExpressionPartAdapter<T> where T : class
{
    /// <summary>
    /// Gets the parameters required to insert a constant into the editor.
    /// </summary>
    /// <returns>A tuple containing the text to insert and the cursor position adjustment.</returns>
    (string TextToInsert, int CursorRelativeStart, int CursorRelativeLength) GetInsertionParams(T item);
}
