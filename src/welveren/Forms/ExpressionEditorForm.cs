/*
 * Lets the user type an expression in a rich edit control beside lists of variables, functions and
 * operators, and enables OK only while the expression is non-blank and has no errors. The string
 * constructor fills the variable and function trees, builds a parser limited to Math and
 * AggregateFunctions, and passes these views and providers to an ExpressionEditor orchestrator.
 * The orchestrator's ExpressionChanged event then drives UpdateButtonState, and Expression reads
 * the orchestrator's current text back. The parameterless constructor only builds the controls and
 * leaves orchestrator null, so Expression and UpdateButtonState need one of the other
 * constructors.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Toolkit.Expressions.ExpressionEditor;
using Toolkit.Expressions.ExpressionEditor.DevExpress;
using Toolkit.Expressions;
using System.Reflection;
using System.Linq;
using Lanvedor.Reports;
using welveren.Controls;
using welveren.DataManagement;
using welveren.ExpressionEditor;
using static Toolkit.Expressions.ExpressionParser;

namespace welveren.Forms
{
    public class ExpressionEditorForm : XtraForm
    {
        /// <summary>
        /// Assigned only in the string constructor; every read of the expression text and its
        /// errors goes through it.
        /// </summary>
        private ExpressionEditor<IVariable, FuncDef, string> orchestrator;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionEditorForm"/> class.
        /// </summary>
        public ExpressionEditorForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionEditorForm"/> class with the specified expression.
        /// </summary>
        /// <param name="expression">The expression to be edited.</param>
        public ExpressionEditorForm(string expression) : this()
        {
            // Both trees are filled before the adapters that wrap them are created below.
            InitializeConstantList();
            InitializeFunctionList();

            // Create a new parser to be used for determining which functions are available
            var parser = new ExpressionParser();

            // Clear the built-in functions so that only the desired types are offered
            parser.FunctionTypes.Clear();

            // Add the desired types of functions
            parser.FunctionTypes.Add(typeof(Math));
            // These are the same two types that InitializeFunctionList lists, so the parser
            // accepts the functions the tree offers.
            parser.FunctionTypes.Add(typeof(AggregateFunctions));

            orchestrator = new(
                initialExpression: expression,
                editorView: new RichEditControlAdapter(richEditControl1, toolTipController1),
                constantInfoProvider: (constantName) =>
                {
                    // Returns null when there is no request host or no variable with that name;
                    // otherwise the info is built from the variable's property name, type and
                    // precision.
                    var variable = RequestHost.Instance?.TryGetVariable(constantName);
                    return variable == null ? null : new ConstantInfo(variable.PropertyName, variable.Type, variable.Precision, null);
                },
                hintProvider: HintProvider,
                parser: parser,
                constantsView: new ConstantsAdapter(treeList1),
                functionsView: new FunctionAdapter(tlFunctions),
                operatorsView: new OperatorAdapter(listBoxControl1),
                constAdapter: new VariableAdapter(),
                funcAdapter: null,
                operAdapter: new OperatorPartAdapter()
            );
            // The handler is attached only after construction, so the OK button's initial state
            // comes from the explicit call below.
            orchestrator.ExpressionChanged += OnExpressionChanged;

            UpdateButtonState();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionEditorForm"/> class with the specified calculated variable.
        /// </summary>
        /// <param name="variable">The calculated variable to be edited.</param>
        public ExpressionEditorForm(CalculatedVariable variable) : this(variable.Expression)
        {

        }

        /// <summary>
        /// Handles the Load event of the form.
        /// </summary>
        /// <param name="e">The EventArgs object that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Focus is set after the base load so the caret starts in the expression editor.
            richEditControl1.Focus();
        }

        /// <summary>
        /// Initializes the constant list.
        /// </summary>
        private void InitializeConstantList()
        {
            PopupVariableTreeHelper.SetupTreeList(
                treeList1,
                v => { },
                v => false,
                true
            );
            PopupVariableTreeHelper.AddRootNodes(treeList1);
            // With no docking, the tree keeps the location, size and anchors set in
            // InitializeComponent.
            treeList1.Dock = DockStyle.None;
        }

        /// <summary>
        /// Initializes the function tree with the math and statistics functions.
        /// </summary>
        /// <remarks>This method populates the function tree with the public static methods of the function
        /// types, allowing users to select and use these functions in their operations.</remarks>
        private void InitializeFunctionList()
        {
            // Each pair is a category caption and the type whose public static methods fill that
            // category.
            var functionLocations = new[] { ("Math", typeof(Math)), ("Statistics", typeof(AggregateFunctions)) };

            tlFunctions.BeginUpdate();

            foreach (var (categoryName, functionType) in functionLocations)
            {
                var parentNode = tlFunctions.AppendNode(categoryName, null);

                // DistinctBy keeps only the first method of each name, so an overloaded function
                // appears once, and its placeholders come from that first overload.
                var functions =
                    functionType.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public)
                    .DistinctBy(m => m.Name)
                    .ToList();

                foreach (var method in functions)
                {
                    var paramNames = method.GetParameters().Select(p => $"<{p.Name}>").ToList();

                    // For a method "Max(a, b)" the text is "Max(<a>, <b>)". The third argument is
                    // 4, the offset just past "(", and the fourth is 3, the length of "<a>". A
                    // parameterless method gets an offset just past "()" and a length of 0.
                    var funcDef = new FuncDef(method.Name,
                        $"{method.Name}({string.Join(", ", paramNames)})",
                        paramNames.Count == 0 ? method.Name.Length + 2 : method.Name.Length + 1,
                        paramNames.Count == 0 ? 0 : paramNames[0].Length);

                    var node = tlFunctions.AppendNode(funcDef.Name, parentNode);
                    // Only function nodes carry a FuncDef tag; the category nodes added above have
                    // none.
                    node.Tag = funcDef;
                }
            }

            tlFunctions.EndUpdate();
            // Expanding after EndUpdate shows every category open once the batch of appended nodes
            // is applied.
            tlFunctions.ExpandAll();
        }

        /// <summary>
        /// Provides a hint for the specified token based on its type and value.
        /// </summary>
        /// <remarks>This method is used to provide hints for identifier tokens by retrieving information
        /// from the request host.</remarks>
        /// <param name="token">The token for which to retrieve the hint.</param>
        /// <returns>The hint text for the token.</returns>
        private string HintProvider(Token token)
        {
            // Yields null when there is no request host or no matching variable.
            if (token.Type == TokenType.Identifier)
            {
                return RequestHost.Instance?.TryGetVariable(token.Value)?.ToolTip;
            }

            // Any token type other than Identifier is rejected with an exception rather than given
            // an empty hint.
            throw new ArgumentException("Only Identifier tokens are supported", nameof(token));
        }

        /// <summary>
        /// Reads the orchestrator's current text through the interface.
        /// </summary>
        public string Expression => ((IExpressionEditorLogicOwner)orchestrator).CurrentText;

        /// <summary>
        /// Event handler for the ExpressionChanged event.
        /// </summary>
        private void OnExpressionChanged(object sender, EventArgs e)
        {
            UpdateButtonState();
        }

        /// <summary>
        /// Updates the state of the Ok button based on the current state of the expression.
        /// </summary>
        private void UpdateButtonState()
        {
            // Whitespace-only text disables OK even when the orchestrator reports no errors.
            btnOk.Enabled = !string.IsNullOrWhiteSpace(Expression) && ((IExpressionEditorLogicOwner)orchestrator).GetErrors().Count == 0;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; the base call disposes the form and
            // its child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            toolTipController1 = new ToolTipController(components);
            btnCancel = new SimpleButton();
            btnOk = new SimpleButton();
            separatorControl1 = new SeparatorControl();
            groupControl1 = new GroupControl();
            richEditControl1 = new DevExpress.XtraRichEdit.RichEditControl();
            groupControl2 = new GroupControl();
            treeList1 = new TreeList();
            groupControl3 = new GroupControl();
            tlFunctions = new TreeList();
            treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            groupControl4 = new GroupControl();
            listBoxControl1 = new ListBoxControl();
            ((ISupportInitialize)separatorControl1).BeginInit();
            ((ISupportInitialize)groupControl1).BeginInit();
            groupControl1.SuspendLayout();
            ((ISupportInitialize)groupControl2).BeginInit();
            groupControl2.SuspendLayout();
            ((ISupportInitialize)treeList1).BeginInit();
            ((ISupportInitialize)groupControl3).BeginInit();
            groupControl3.SuspendLayout();
            ((ISupportInitialize)tlFunctions).BeginInit();
            ((ISupportInitialize)groupControl4).BeginInit();
            groupControl4.SuspendLayout();
            ((ISupportInitialize)listBoxControl1).BeginInit();
            SuspendLayout();
            // 
            // toolTipController1
            // 
            toolTipController1.AllowHtmlText = true;
            toolTipController1.KeepWhileHovered = true;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(753, 387);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(80, 25);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            btnCancel.ToolTip = "Close this window. No look-alike analysis will be performed.";
            // 
            // btnOk
            // 
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Location = new System.Drawing.Point(667, 387);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(80, 25);
            btnOk.TabIndex = 4;
            btnOk.Text = "OK";
            btnOk.ToolTip = "Run the look-alike analysis based on the specified parameters. The results will replace the current selection in the Data table and on the Map.";
            // 
            // separatorControl1
            // 
            separatorControl1.Location = new System.Drawing.Point(0, 360);
            separatorControl1.Name = "separatorControl1";
            separatorControl1.Size = new System.Drawing.Size(844, 23);
            separatorControl1.TabIndex = 15;
            // 
            // groupControl1
            // 
            groupControl1.Controls.Add(richEditControl1);
            groupControl1.GroupStyle = GroupStyle.Title;
            groupControl1.Location = new System.Drawing.Point(12, 12);
            groupControl1.Name = "groupControl1";
            groupControl1.Size = new System.Drawing.Size(821, 170);
            groupControl1.TabIndex = 0;
            groupControl1.Text = "EXPRESSION";
            // 
            // richEditControl1
            // 
            richEditControl1.ActiveViewType = DevExpress.XtraRichEdit.RichEditViewType.Simple;
            richEditControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            richEditControl1.LayoutUnit = DevExpress.XtraRichEdit.DocumentLayoutUnit.Pixel;
            richEditControl1.Location = new System.Drawing.Point(10, 32);
            richEditControl1.Name = "richEditControl1";
            richEditControl1.Options.DocumentSaveOptions.CurrentFormat = DevExpress.XtraRichEdit.DocumentFormat.PlainText;
            richEditControl1.Options.HorizontalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
            richEditControl1.Options.HorizontalScrollbar.Visibility = DevExpress.XtraRichEdit.RichEditScrollbarVisibility.Hidden;
            richEditControl1.Options.VerticalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
            richEditControl1.Size = new System.Drawing.Size(799, 128);
            richEditControl1.TabIndex = 0;
            richEditControl1.ToolTipController = toolTipController1;
            // 
            // groupControl2
            // 
            groupControl2.Controls.Add(treeList1);
            groupControl2.GroupStyle = GroupStyle.Title;
            groupControl2.Location = new System.Drawing.Point(12, 188);
            groupControl2.Name = "groupControl2";
            groupControl2.Size = new System.Drawing.Size(541, 168);
            groupControl2.TabIndex = 1;
            groupControl2.Text = "VARIABLES";
            // 
            // treeList1
            // 
            treeList1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            treeList1.Location = new System.Drawing.Point(10, 32);
            treeList1.Name = "treeList1";
            treeList1.Size = new System.Drawing.Size(522, 126);
            treeList1.TabIndex = 0;
            treeList1.ViewStyle = TreeListViewStyle.TreeView;
            // 
            // groupControl3
            // 
            groupControl3.Controls.Add(tlFunctions);
            groupControl3.GroupStyle = GroupStyle.Title;
            groupControl3.Location = new System.Drawing.Point(559, 188);
            groupControl3.Name = "groupControl3";
            groupControl3.Size = new System.Drawing.Size(168, 168);
            groupControl3.TabIndex = 2;
            groupControl3.Text = "FUNCTIONS";
            // 
            // tlFunctions
            // 
            tlFunctions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tlFunctions.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] { treeListColumn1 });
            tlFunctions.Location = new System.Drawing.Point(10, 32);
            tlFunctions.Name = "tlFunctions";
            tlFunctions.OptionsBehavior.Editable = false;
            tlFunctions.OptionsBehavior.ReadOnly = true;
            tlFunctions.Size = new System.Drawing.Size(149, 126);
            tlFunctions.TabIndex = 0;
            tlFunctions.ViewStyle = TreeListViewStyle.TreeView;
            // 
            // treeListColumn1
            // 
            treeListColumn1.Caption = "Function";
            treeListColumn1.FieldName = "Function";
            treeListColumn1.Name = "treeListColumn1";
            treeListColumn1.Visible = true;
            treeListColumn1.VisibleIndex = 0;
            // 
            // groupControl4
            // 
            groupControl4.Controls.Add(listBoxControl1);
            groupControl4.GroupStyle = GroupStyle.Title;
            groupControl4.Location = new System.Drawing.Point(733, 188);
            groupControl4.Name = "groupControl4";
            groupControl4.Size = new System.Drawing.Size(100, 168);
            groupControl4.TabIndex = 3;
            groupControl4.Text = "OPERATORS";
            // 
            // listBoxControl1
            // 
            listBoxControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listBoxControl1.Items.AddRange(new object[] { "+", "-", "*", "/", "%", "\\", ">", "<", ">=", "<=", "==", "!=" });
            listBoxControl1.Location = new System.Drawing.Point(10, 32);
            listBoxControl1.Name = "listBoxControl1";
            listBoxControl1.Size = new System.Drawing.Size(81, 126);
            listBoxControl1.TabIndex = 0;
            // 
            // ExpressionEditorForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(845, 424);
            Controls.Add(groupControl4);
            Controls.Add(groupControl3);
            Controls.Add(groupControl2);
            Controls.Add(groupControl1);
            Controls.Add(btnCancel);
            Controls.Add(btnOk);
            Controls.Add(separatorControl1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ExpressionEditorForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Expression Editor";
            ((ISupportInitialize)separatorControl1).EndInit();
            ((ISupportInitialize)groupControl1).EndInit();
            groupControl1.ResumeLayout(false);
            ((ISupportInitialize)groupControl2).EndInit();
            groupControl2.ResumeLayout(false);
            ((ISupportInitialize)treeList1).EndInit();
            ((ISupportInitialize)groupControl3).EndInit();
            groupControl3.ResumeLayout(false);
            ((ISupportInitialize)tlFunctions).EndInit();
            ((ISupportInitialize)groupControl4).EndInit();
            groupControl4.ResumeLayout(false);
            ((ISupportInitialize)listBoxControl1).EndInit();
            ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// Owns the tooltip controller created in InitializeComponent, so disposing the container
        /// releases it.
        /// </summary>
        private IContainer components;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private SimpleButton btnCancel;
        private SimpleButton btnOk;
        private SeparatorControl separatorControl1;
        private GroupControl groupControl1;
        private DevExpress.XtraRichEdit.RichEditControl richEditControl1;
        private GroupControl groupControl2;
        private TreeList treeList1;
        private GroupControl groupControl3;
        private TreeList tlFunctions;
        private GroupControl groupControl4;
        private ListBoxControl listBoxControl1;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn1;

    }
}
