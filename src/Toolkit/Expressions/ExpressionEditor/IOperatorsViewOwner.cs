using System.Windows.Forms;

namespace Toolkit.Expressions.ExpressionEditor;

/// <summary>
/// Defines a contract for the owner of the operators view, which handles operator selection.
/// </summary>
public interface IOperatorsViewOwner<TOper> where TOper: class
{
    /// <summary>
    /// Notifies the owner that an operator has been selected and should be inserted into the editor.
    /// </summary>
    /// <param name="item">The selected operator.</param>
    void NotifyOperatorSelected(TOper item);
}
   
/// <summary>
/// Defines a contract implemented by a view component that represents a collection and selection of all supported operators.
/// </summary>
public interface IOperatorsView<TOper> where TOper: class
{
    /// <summary>
    /// The reference to object which observes the view.
    /// </summary>
    IOperatorsViewOwner<TOper> Owner { set; }
}
