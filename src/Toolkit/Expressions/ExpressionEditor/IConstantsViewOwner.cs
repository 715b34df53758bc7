using System.Windows.Forms;

namespace Toolkit.Expressions.ExpressionEditor;

/// <summary>
/// Defines a contract for the owner of the constant view.
/// </summary>
public interface IConstantsViewOwner<TConst> where TConst : class
{
    /// <summary>
    /// Notifies the owner that a constant has been selected and should be inserted into the editor.
    /// </summary>
    /// <param name="item">The selected constant.</param>
    void NotifyConstantSelected(TConst item);
}

/// <summary>
/// Defines the contract for a view component that represents constants or identifier.
/// </summary>
public interface IConstantsView<TConst> where TConst : class
{
    /// <summary>
    /// The reference to object which observes the view.
    /// </summary>
    IConstantsViewOwner<TConst> Owner { set; }
}
