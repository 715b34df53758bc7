using Toolkit.Expressions.ExpressionEditor;
using Toolkit.Expressions.ExpressionEditor.DevExpress;
using System;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using System.Drawing;
using welveren.DataManagement;

namespace welveren.ExpressionEditor
{
    /// <summary>
    /// Value object that describes a function offered by
    /// <see cref="IFunctionsView{T}"/>.
    /// </summary>
    /// <param name="Name">Display name of the function (can be empty if not known).</param>
    /// <param name="InsertionTemplate">
    /// Physical text that must be inserted into the content; can be <c>null</c>.
    /// </param>
    /// <param name="selectionStart">  
    /// Where to position the caret after base implementation inserts text.
    /// </param>
    /// <param name="selectionLength">
    /// How many characters should be selected after insertion (usually 0 or the length of a placeholder).
    /// </param>
    public record FuncDef( string Name, string InsertionTemplate, int selectionStart, int selectionLength ) : IExpressionPart
    {
        /// <summary>
        /// Returns the text to insert together with the caret position and selection length.
        /// </summary>
        public (string TextToInsert, int CursorRelativeStart, int CursorRelativeLength) GetInsertionParams()
        {
            // The template and caret values are returned exactly as stored, and the template may
            // be null.
            return (InsertionTemplate, selectionStart, selectionLength);
        }
    }

    /// <summary>
    /// Adapts a <see cref="TreeList"/> to <see cref="IConstantsView{T}"/>.
    /// </summary>
    /// <remarks>
    /// Each row of the tree is expected to expose its constant as the
    /// <b>Tag</b> property of the node.
    /// </remarks>
    public sealed class ConstantsAdapter : TreeListAdapter , IConstantsView< IVariable >
    {
        /// <summary>
        /// The getter is private, so the owner can be assigned from outside but read only by this
        /// adapter.
        /// </summary>
        public IConstantsViewOwner<IVariable> Owner { private get ; set ; }

        /// <inheritdoc />
        public ConstantsAdapter( TreeList treeList ) 	: base( treeList )
		{
		}

        /// <summary>
        /// Propagates a double-click to <see cref="IConstantsViewOwner{T}.NotifyConstantSelected(T)"/>.
        /// </summary>
        protected override void OnDoubleClick( TreeListNode node )
        {
            // Nodes whose Tag is not a variable, such as group rows, are ignored, and so is any
            // double-click before Owner is set.
            if( node.Tag is IVariable c )
                Owner?.NotifyConstantSelected( c );
        }
    }

    /// <summary>
    /// Adapts a <see cref="TreeList"/> to <see cref="IFunctionsView{T}"/>.
    /// </summary>
    public sealed class FunctionAdapter : TreeListAdapter , IFunctionsView< FuncDef >
    {
        public IFunctionsViewOwner< FuncDef > Owner { private get; set; }

        /// <inheritdoc />
        public FunctionAdapter( TreeList treeList ) : base( treeList )
        {
        }

        /// <summary>
        /// Propagates a double-click to <see cref="IFunctionsViewOwner{T}.NotifyFunctionSelected(T)"/>.
        /// </summary>
        protected override void OnDoubleClick( TreeListNode node )
        {
            // Only nodes carrying a FuncDef react; all other nodes and an unset Owner make the
            // double-click do nothing.
            if( node.Tag is FuncDef f )
                Owner?.NotifyFunctionSelected( f );
        }
    }
	
	public sealed class OperatorAdapter : ListBoxAdapter, IOperatorsView<string>
	{
		public IOperatorsViewOwner<string> Owner		{ private get; set; }
		
		public OperatorAdapter( ListBoxControl listBox ) : base(listBox)
		{
		}
		
		protected override void OnDoubleClick( object selectedItem )
		{	Owner?.NotifyOperatorSelected($" {selectedItem} ");
		}
	}
	
	/// <summary>
	/// Adapter for showing error messages in a label.
	/// </summary>
	public sealed class ErrorLabelAdapter : IErrorView
	{
		private readonly LabelControl _label;

		/// <summary>
		/// Initializes a new instance and tunes label appearance.
		/// </summary>
		/// <param name="label">Target label (e.g. labelError).</param>
		public ErrorLabelAdapter(LabelControl label)
		{
			// This fails at construction so later calls never see a null label.
			_label = label ?? throw new ArgumentNullException(nameof(label));

			// default appearance for errors
			_label.Appearance.ForeColor = Color.Red;
			// The label stays hidden until the first non-empty message arrives.
			_label.Visible = false;
		}

		/// <inheritdoc />
		public void ShowMessage(string message)
		{
			_label.Text = message;
			// The text is always assigned, but a null or empty message hides the label instead of
			// showing an empty red line.
			_label.Visible = !string.IsNullOrEmpty(message);
		}

		/// <inheritdoc />
		public void Clear()
		{
			// This has the same effect as ShowMessage with an empty message.
			_label.Text = string.Empty;
			_label.Visible = false;
		}
	}

    /// <summary>
    /// The Adapter is responsible for converting the specific object
    /// into the text that must be inserted into the expression.
    /// </summary>
    public sealed class VariableAdapter : IExpressionPartAdapter<IVariable>
    {
        /// <inheritdoc />
        public (string TextToInsert, int CursorRelativeStart, int CursorRelativeLength) GetInsertionParams(IVariable item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            // Inserts something like: "[PropertyName]"
            return ($"[{item.PropertyName}]", item.PropertyName.Length + 2, 0);
        }
    }
	
    /// <summary>  
    /// Adapter for <see cref="IExpressionPartAdapter{T}"/> to convert a string
    /// into text to insert surrounded by spaces, e.g: " + ", " AND ",
    /// etc.
    /// </summary>
    public sealed class OperatorPartAdapter : IExpressionPartAdapter<string>
    {	
		public (string TextToInsert, int CursorRelativeStart, int CursorRelativeLength) GetInsertionParams(string item)
		{	if (item == null) throw new ArgumentNullException(nameof(item));
			
			// The caret goes after the trailing space, so the next typed text follows the
			// operator. For example, "+" becomes " + " with the caret at 1 + 2 = 3 and nothing
			// selected.
			return (" " + item + " ", item.Length + 2, 0);
		}
	}
}
