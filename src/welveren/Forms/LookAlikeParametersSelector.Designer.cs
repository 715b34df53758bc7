namespace welveren.Forms;

partial class LookAlikeParametersSelector
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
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
        this.components = new System.ComponentModel.Container();
        this.treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
        this.stackPanel1 = new DevExpress.Utils.Layout.StackPanel();
        this.stackPanel2 = new DevExpress.Utils.Layout.StackPanel();
        this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
        this.leGeographies = new DevExpress.XtraEditors.LookUpEdit();
        this.stackPanel3 = new DevExpress.Utils.Layout.StackPanel();
        this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
        this.teVariables = new DevExpress.XtraEditors.TokenEdit();
        this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
        this.stackPanel4 = new DevExpress.Utils.Layout.StackPanel();
        this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
        this.seResults = new DevExpress.XtraEditors.SpinEdit();
        this.stackPanel5 = new DevExpress.Utils.Layout.StackPanel();
        this.separatorControl1 = new DevExpress.XtraEditors.SeparatorControl();
        this.stackPanel6 = new DevExpress.Utils.Layout.StackPanel();
        this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
        this.btnFind = new DevExpress.XtraEditors.SimpleButton();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).BeginInit();
        this.stackPanel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel2)).BeginInit();
        this.stackPanel2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.leGeographies.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel3)).BeginInit();
        this.stackPanel3.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.teVariables.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel4)).BeginInit();
        this.stackPanel4.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.seResults.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel5)).BeginInit();
        this.stackPanel5.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.separatorControl1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel6)).BeginInit();
        this.stackPanel6.SuspendLayout();
        this.SuspendLayout();
        // 
        // treeListColumn1
        // 
        this.treeListColumn1.Caption = "Count";
        this.treeListColumn1.FieldName = "Count";
        this.treeListColumn1.Name = "treeListColumn1";
        this.treeListColumn1.Visible = true;
        this.treeListColumn1.VisibleIndex = 0;
        // 
        // stackPanel1
        // 
        this.stackPanel1.AutoSize = true;
        this.stackPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.stackPanel1.Controls.Add(this.stackPanel2);
        this.stackPanel1.Controls.Add(this.stackPanel3);
        this.stackPanel1.Controls.Add(this.stackPanel4);
        this.stackPanel1.Controls.Add(this.stackPanel5);
        this.stackPanel1.Controls.Add(this.stackPanel6);
        this.stackPanel1.LayoutDirection = DevExpress.Utils.Layout.StackPanelLayoutDirection.TopDown;
        this.stackPanel1.Location = new System.Drawing.Point(0, 10);
        this.stackPanel1.Name = "stackPanel1";
        this.stackPanel1.Size = new System.Drawing.Size(606, 202);
        this.stackPanel1.TabIndex = 7;
        // 
        // stackPanel2
        // 
        this.stackPanel2.Controls.Add(this.labelControl2);
        this.stackPanel2.Controls.Add(this.leGeographies);
        this.stackPanel2.Location = new System.Drawing.Point(3, 3);
        this.stackPanel2.Name = "stackPanel2";
        this.stackPanel2.Size = new System.Drawing.Size(600, 26);
        this.stackPanel2.TabIndex = 0;
        // 
        // labelControl2
        // 
        this.labelControl2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
        this.labelControl2.Location = new System.Drawing.Point(3, 3);
        this.labelControl2.Name = "labelControl2";
        this.labelControl2.Size = new System.Drawing.Size(130, 20);
        this.labelControl2.TabIndex = 5;
        this.labelControl2.Text = "Source Geography";
        // 
        // leGeographies
        // 
        this.leGeographies.Location = new System.Drawing.Point(139, 3);
        this.leGeographies.Name = "leGeographies";
        this.leGeographies.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        this.leGeographies.Properties.NullText = "Select the source geography...";
        this.leGeographies.Size = new System.Drawing.Size(458, 20);
        this.stackPanel2.SetStretched(this.leGeographies, true);
        this.leGeographies.TabIndex = 6;
        // 
        // stackPanel3
        // 
        this.stackPanel3.Controls.Add(this.labelControl4);
        this.stackPanel3.Controls.Add(this.teVariables);
        this.stackPanel3.Location = new System.Drawing.Point(3, 35);
        this.stackPanel3.Name = "stackPanel3";
        this.stackPanel3.Size = new System.Drawing.Size(600, 60);
        this.stackPanel3.TabIndex = 1;
        // 
        // labelControl4
        // 
        this.labelControl4.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
        this.labelControl4.Location = new System.Drawing.Point(3, 20);
        this.labelControl4.Name = "labelControl4";
        this.labelControl4.Size = new System.Drawing.Size(130, 20);
        this.labelControl4.TabIndex = 8;
        this.labelControl4.Text = "Based on Variables";
        // 
        // teVariables
        // 
        this.teVariables.Location = new System.Drawing.Point(139, 3);
        this.teVariables.Name = "teVariables";
        this.teVariables.Properties.MaxExpandLines = 3;
        this.teVariables.Properties.MaxTokenCount = 10;
        this.teVariables.Properties.MinRowCount = 3;
        this.teVariables.Properties.NullText = "Click to select variables...";
        this.teVariables.Properties.Separators.AddRange(new string[] {
        ","});
        this.teVariables.Size = new System.Drawing.Size(458, 54);
        this.stackPanel3.SetStretched(this.teVariables, true);
        this.teVariables.TabIndex = 7;
        this.teVariables.ToolTipController = this.toolTipController1;
        this.teVariables.SelectedItemsChanged += new System.ComponentModel.ListChangedEventHandler(this.teVariables_SelectedItemsChanged);
        // 
        // toolTipController1
        // 
        this.toolTipController1.AllowHtmlText = true;
        this.toolTipController1.KeepWhileHovered = true;
        this.toolTipController1.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController1_GetActiveObjectInfo);
        // 
        // stackPanel4
        // 
        this.stackPanel4.Controls.Add(this.labelControl3);
        this.stackPanel4.Controls.Add(this.seResults);
        this.stackPanel4.Location = new System.Drawing.Point(3, 101);
        this.stackPanel4.Name = "stackPanel4";
        this.stackPanel4.Size = new System.Drawing.Size(600, 26);
        this.stackPanel4.TabIndex = 2;
        // 
        // labelControl3
        // 
        this.labelControl3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
        this.labelControl3.Location = new System.Drawing.Point(3, 3);
        this.labelControl3.Name = "labelControl3";
        this.labelControl3.Size = new System.Drawing.Size(130, 20);
        this.labelControl3.TabIndex = 5;
        this.labelControl3.Text = "Number of Results to Find";
        // 
        // seResults
        // 
        this.seResults.EditValue = new decimal(new int[] {
        10,
        0,
        0,
        0});
        this.seResults.Location = new System.Drawing.Point(139, 3);
        this.seResults.Name = "seResults";
        this.seResults.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
        new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
        this.seResults.Properties.IsFloatValue = false;
        this.seResults.Properties.MaskSettings.Set("mask", "N00");
        this.seResults.Properties.MaxValue = new decimal(new int[] {
        1000,
        0,
        0,
        0});
        this.seResults.Properties.MinValue = new decimal(new int[] {
        1,
        0,
        0,
        0});
        this.seResults.Size = new System.Drawing.Size(86, 20);
        this.seResults.TabIndex = 6;
        // 
        // stackPanel5
        // 
        this.stackPanel5.Controls.Add(this.separatorControl1);
        this.stackPanel5.Location = new System.Drawing.Point(3, 133);
        this.stackPanel5.Name = "stackPanel5";
        this.stackPanel5.Size = new System.Drawing.Size(600, 29);
        this.stackPanel5.TabIndex = 3;
        // 
        // separatorControl1
        // 
        this.separatorControl1.Location = new System.Drawing.Point(3, 3);
        this.separatorControl1.Name = "separatorControl1";
        this.separatorControl1.Padding = new System.Windows.Forms.Padding(0, 9, 0, 9);
        this.separatorControl1.Size = new System.Drawing.Size(594, 23);
        this.stackPanel5.SetStretched(this.separatorControl1, true);
        this.separatorControl1.TabIndex = 3;
        // 
        // stackPanel6
        // 
        this.stackPanel6.Controls.Add(this.btnCancel);
        this.stackPanel6.Controls.Add(this.btnFind);
        this.stackPanel6.LayoutDirection = DevExpress.Utils.Layout.StackPanelLayoutDirection.RightToLeft;
        this.stackPanel6.Location = new System.Drawing.Point(3, 168);
        this.stackPanel6.Name = "stackPanel6";
        this.stackPanel6.Size = new System.Drawing.Size(600, 31);
        this.stackPanel6.TabIndex = 4;
        // 
        // btnCancel
        // 
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnCancel.Location = new System.Drawing.Point(517, 3);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(80, 25);
        this.btnCancel.TabIndex = 7;
        this.btnCancel.Text = "Cancel";
        this.btnCancel.ToolTip = "Close this window. No look-alike analysis will be performed.";
        // 
        // btnFind
        // 
        this.btnFind.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.btnFind.Location = new System.Drawing.Point(431, 3);
        this.btnFind.Name = "btnFind";
        this.btnFind.Size = new System.Drawing.Size(80, 25);
        this.btnFind.TabIndex = 8;
        this.btnFind.Text = "Find";
        this.btnFind.ToolTip = "Run the look-alike analysis based on the specified parameters. The results will replace the current selection in the Data table and on the Map.";
        // 
        // LookAlikeParametersSelector
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AutoSize = true;
        this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.ClientSize = new System.Drawing.Size(617, 233);
        this.Controls.Add(this.stackPanel1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "LookAlikeParametersSelector";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Find Look-Alikes";
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).EndInit();
        this.stackPanel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel2)).EndInit();
        this.stackPanel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.leGeographies.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel3)).EndInit();
        this.stackPanel3.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.teVariables.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel4)).EndInit();
        this.stackPanel4.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.seResults.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel5)).EndInit();
        this.stackPanel5.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.separatorControl1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel6)).EndInit();
        this.stackPanel6.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion

    private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn1;
    private DevExpress.Utils.Layout.StackPanel stackPanel1;
    private DevExpress.Utils.Layout.StackPanel stackPanel2;
    private DevExpress.XtraEditors.LabelControl labelControl2;
    private DevExpress.XtraEditors.LookUpEdit leGeographies;
    private DevExpress.Utils.Layout.StackPanel stackPanel3;
    private DevExpress.Utils.Layout.StackPanel stackPanel4;
    private DevExpress.XtraEditors.LabelControl labelControl3;
    private DevExpress.XtraEditors.SpinEdit seResults;
    private DevExpress.Utils.Layout.StackPanel stackPanel5;
    private DevExpress.XtraEditors.SeparatorControl separatorControl1;
    private DevExpress.Utils.Layout.StackPanel stackPanel6;
    private DevExpress.XtraEditors.TokenEdit teVariables;
    private DevExpress.XtraEditors.SimpleButton btnCancel;
    private DevExpress.XtraEditors.SimpleButton btnFind;
    private DevExpress.XtraEditors.LabelControl labelControl4;
    private DevExpress.Utils.ToolTipController toolTipController1;
}
