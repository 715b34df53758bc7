// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.Data.Controls.ExpressionEditor
{
    /// <summary>Kinds of parts of an expression that an expression editor colours.</summary>
    public enum ExpressionElementKind { Text }

    /// <summary>Gives the colour of each kind of expression part.</summary>
    public partial interface IExpressionEditorColorProvider
    {
        Color GetColorForElement(ExpressionElementKind elementKind);
    }
}
