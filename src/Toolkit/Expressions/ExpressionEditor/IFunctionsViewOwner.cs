using System.Windows.Forms;

namespace Toolkit.Expressions.ExpressionEditor;


/// <summary>
/// Defines a contract for the owner of the functions view, which handles function selection.
/// </summary>
public interface IFunctionsViewOwner<TFunc> where TFunc : class
{
    /// <summary>
    /// Notifies the owner that a function has been selected and should be inserted into the editor.
    /// </summary>
    /// <param name="item">The selected function.</param>
    void NotifyFunctionSelected(TFunc item);
}

/// <summary>
/// Defines the contract for a view component that represents a collection of functions.
/// </summary>
public interface IFunctionsView<TFunc> where TFunc: class
{
    /// <summary>
    /// The reference to object which observes the view.
    /// </summary>
    IFunctionsViewOwner<TFunc> Owner { set; }
}
