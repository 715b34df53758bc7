namespace welveren.Forms;

partial class SetupModelForm {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
        this.components = new System.ComponentModel.Container();
        this.treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
        this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
        this.stackPanel1 = new DevExpress.Utils.Layout.StackPanel();
        this.stackPanel2 = new DevExpress.Utils.Layout.StackPanel();
        this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
        this.pcTargetVariable = new DevExpress.XtraEditors.PopupContainerEdit();
        this.stackPanel3 = new DevExpress.Utils.Layout.StackPanel();
        this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
        this.cbPeriodTV = new DevExpress.XtraEditors.ComboBoxEdit();
        this.stackPanel4 = new DevExpress.Utils.Layout.StackPanel();
        this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
        this.tokenEdit1 = new DevExpress.XtraEditors.TokenEdit();
        this.stackPanel5 = new DevExpress.Utils.Layout.StackPanel();
        this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
        this.cbPeriodPD = new DevExpress.XtraEditors.ComboBoxEdit();
        this.stackPanel8 = new DevExpress.Utils.Layout.StackPanel();
        this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
        this.cbModelType = new DevExpress.XtraEditors.ComboBoxEdit();
        this.stackPanel6 = new DevExpress.Utils.Layout.StackPanel();
        this.separatorControl1 = new DevExpress.XtraEditors.SeparatorControl();
        this.stackPanel7 = new DevExpress.Utils.Layout.StackPanel();
        this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
        this.btnCreate = new DevExpress.XtraEditors.SimpleButton();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).BeginInit();
        this.stackPanel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel2)).BeginInit();
        this.stackPanel2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.pcTargetVariable.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel3)).BeginInit();
        this.stackPanel3.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.cbPeriodTV.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel4)).BeginInit();
        this.stackPanel4.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.tokenEdit1.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel5)).BeginInit();
        this.stackPanel5.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.cbPeriodPD.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel8)).BeginInit();
        this.stackPanel8.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.cbModelType.Properties)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel6)).BeginInit();
        this.stackPanel6.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.separatorControl1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel7)).BeginInit();
        this.stackPanel7.SuspendLayout();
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
        // toolTipController1
        // 
        this.toolTipController1.AllowHtmlText = true;
        this.toolTipController1.KeepWhileHovered = true;
        this.toolTipController1.GetActiveObjectInfo += this.toolTipController1_GetActiveObjectInfo;
        // 
        // stackPanel1
        // 
        this.stackPanel1.AutoSize = true;
        this.stackPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.stackPanel1.Controls.Add(this.stackPanel2);
        this.stackPanel1.Controls.Add(this.stackPanel3);
        this.stackPanel1.Controls.Add(this.stackPanel4);
        this.stackPanel1.Controls.Add(this.stackPanel5);
        this.stackPanel1.Controls.Add(this.stackPanel8);
        this.stackPanel1.Controls.Add(this.stackPanel6);
        this.stackPanel1.Controls.Add(this.stackPanel7);
        this.stackPanel1.LayoutDirection = DevExpress.Utils.Layout.StackPanelLayoutDirection.TopDown;
        this.stackPanel1.Location = new System.Drawing.Point(0, 10);
        this.stackPanel1.Name = "stackPanel1";
        this.stackPanel1.Size = new System.Drawing.Size(606, 266);
        this.stackPanel1.TabIndex = 19;
        // 
        // stackPanel2
        // 
        this.stackPanel2.Controls.Add(this.labelControl2);
        this.stackPanel2.Controls.Add(this.pcTargetVariable);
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
        this.labelControl2.Size = new System.Drawing.Size(125, 20);
        this.labelControl2.TabIndex = 21;
        this.labelControl2.Text = "Target Variable";
        // 
        // pcTargetVariable
        // 
        this.pcTargetVariable.Location = new System.Drawing.Point(134, 3);
        this.pcTargetVariable.Name = "pcTargetVariable";
        this.pcTargetVariable.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        this.pcTargetVariable.Properties.NullText = "Select the target variable to explain...";
        this.pcTargetVariable.Size = new System.Drawing.Size(463, 20);
        this.stackPanel2.SetStretched(this.pcTargetVariable, true);
        this.pcTargetVariable.TabIndex = 22;
        this.pcTargetVariable.EditValueChanged += this.pcTargetVariable_EditValueChanged;
        // 
        // stackPanel3
        // 
        this.stackPanel3.Controls.Add(this.labelControl1);
        this.stackPanel3.Controls.Add(this.cbPeriodTV);
        this.stackPanel3.Location = new System.Drawing.Point(3, 35);
        this.stackPanel3.Name = "stackPanel3";
        this.stackPanel3.Size = new System.Drawing.Size(600, 26);
        this.stackPanel3.TabIndex = 1;
        this.stackPanel3.Visible = false;
        // 
        // labelControl1
        // 
        this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
        this.labelControl1.Location = new System.Drawing.Point(3, 3);
        this.labelControl1.Name = "labelControl1";
        this.labelControl1.Size = new System.Drawing.Size(125, 20);
        this.labelControl1.TabIndex = 21;
        this.labelControl1.Text = "Period of Target Variable";
        // 
        // cbPeriodTV
        // 
        this.cbPeriodTV.Location = new System.Drawing.Point(134, 3);
        this.cbPeriodTV.Name = "cbPeriodTV";
        this.cbPeriodTV.Properties.AutoComplete = false;
        this.cbPeriodTV.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        this.cbPeriodTV.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
        this.cbPeriodTV.Properties.CustomItemDisplayText += this.OnPeriodCustomItemDisplayText;
        this.cbPeriodTV.Properties.CustomDisplayText += this.OnPeriodCustomDisplayText;
        this.cbPeriodTV.Size = new System.Drawing.Size(100, 20);
        this.cbPeriodTV.TabIndex = 22;
        // 
        // stackPanel4
        // 
        this.stackPanel4.Controls.Add(this.labelControl4);
        this.stackPanel4.Controls.Add(this.tokenEdit1);
        this.stackPanel4.Location = new System.Drawing.Point(3, 67);
        this.stackPanel4.Name = "stackPanel4";
        this.stackPanel4.Size = new System.Drawing.Size(600, 60);
        this.stackPanel4.TabIndex = 2;
        // 
        // labelControl4
        // 
        this.labelControl4.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
        this.labelControl4.Location = new System.Drawing.Point(3, 20);
        this.labelControl4.Name = "labelControl4";
        this.labelControl4.Size = new System.Drawing.Size(125, 20);
        this.labelControl4.TabIndex = 21;
        this.labelControl4.Text = "Potential Drivers";
        // 
        // tokenEdit1
        // 
        this.tokenEdit1.Location = new System.Drawing.Point(134, 3);
        this.tokenEdit1.Name = "tokenEdit1";
        this.tokenEdit1.Properties.AutoHeightMode = DevExpress.XtraEditors.TokenEditAutoHeightMode.RestrictedExpand;
        this.tokenEdit1.Properties.EditMode = DevExpress.XtraEditors.TokenEditMode.Manual;
        this.tokenEdit1.Properties.MaxExpandLines = 3;
        this.tokenEdit1.Properties.MaxTokenCount = 10;
        this.tokenEdit1.Properties.MinRowCount = 3;
        this.tokenEdit1.Properties.NullText = "Click to select variables...";
        this.tokenEdit1.Properties.Separators.AddRange(new string[] { "," });
        this.tokenEdit1.Properties.SelectedItemsChanged += this.tokenEdit1_Properties_SelectedItemsChanged;
        this.tokenEdit1.Size = new System.Drawing.Size(463, 54);
        this.stackPanel4.SetStretched(this.tokenEdit1, true);
        this.tokenEdit1.TabIndex = 22;
        this.tokenEdit1.ToolTipController = this.toolTipController1;
        // 
        // stackPanel5
        // 
        this.stackPanel5.Controls.Add(this.labelControl3);
        this.stackPanel5.Controls.Add(this.cbPeriodPD);
        this.stackPanel5.Location = new System.Drawing.Point(3, 133);
        this.stackPanel5.Name = "stackPanel5";
        this.stackPanel5.Size = new System.Drawing.Size(600, 26);
        this.stackPanel5.TabIndex = 3;
        this.stackPanel5.Visible = false;
        // 
        // labelControl3
        // 
        this.labelControl3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
        this.labelControl3.Location = new System.Drawing.Point(3, 3);
        this.labelControl3.Name = "labelControl3";
        this.labelControl3.Size = new System.Drawing.Size(125, 20);
        this.labelControl3.TabIndex = 21;
        this.labelControl3.Text = "Period of Potential Drivers";
        // 
        // cbPeriodPD
        // 
        this.cbPeriodPD.Location = new System.Drawing.Point(134, 3);
        this.cbPeriodPD.Name = "cbPeriodPD";
        this.cbPeriodPD.Properties.AutoComplete = false;
        this.cbPeriodPD.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        this.cbPeriodPD.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
        this.cbPeriodPD.Properties.CustomItemDisplayText += this.OnPeriodCustomItemDisplayText;
        this.cbPeriodPD.Properties.CustomDisplayText += this.OnPeriodCustomDisplayText;
        this.cbPeriodPD.Size = new System.Drawing.Size(100, 20);
        this.cbPeriodPD.TabIndex = 22;
        // 
        // stackPanel8
        // 
        this.stackPanel8.Controls.Add(this.labelControl5);
        this.stackPanel8.Controls.Add(this.cbModelType);
        this.stackPanel8.Location = new System.Drawing.Point(3, 165);
        this.stackPanel8.Name = "stackPanel8";
        this.stackPanel8.Size = new System.Drawing.Size(600, 26);
        this.stackPanel8.TabIndex = 6;
        // 
        // labelControl5
        // 
        this.labelControl5.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
        this.labelControl5.Location = new System.Drawing.Point(3, 3);
        this.labelControl5.Name = "labelControl5";
        this.labelControl5.Size = new System.Drawing.Size(125, 20);
        this.labelControl5.TabIndex = 21;
        this.labelControl5.Text = "Model Type";
        // 
        // cbModelType
        // 
        this.cbModelType.Location = new System.Drawing.Point(134, 3);
        this.cbModelType.Name = "cbModelType";
        this.cbModelType.Properties.AutoComplete = false;
        this.cbModelType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        this.cbModelType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
        this.cbModelType.Properties.CustomItemDisplayText += this.OnModelTypeCustomItemDisplayText;
        this.cbModelType.Properties.CustomDisplayText += this.OnModelTypeCustomDisplayText;
        this.cbModelType.Size = new System.Drawing.Size(206, 20);
        this.cbModelType.TabIndex = 22;
        // 
        // stackPanel6
        // 
        this.stackPanel6.Controls.Add(this.separatorControl1);
        this.stackPanel6.Location = new System.Drawing.Point(3, 197);
        this.stackPanel6.Name = "stackPanel6";
        this.stackPanel6.Size = new System.Drawing.Size(600, 29);
        this.stackPanel6.TabIndex = 4;
        // 
        // separatorControl1
        // 
        this.separatorControl1.Anchor = System.Windows.Forms.AnchorStyles.Left;
        this.separatorControl1.Location = new System.Drawing.Point(3, 3);
        this.separatorControl1.Name = "separatorControl1";
        this.separatorControl1.Padding = new System.Windows.Forms.Padding(0, 9, 0, 9);
        this.separatorControl1.Size = new System.Drawing.Size(594, 23);
        this.stackPanel6.SetStretched(this.separatorControl1, true);
        this.separatorControl1.TabIndex = 21;
        // 
        // stackPanel7
        // 
        this.stackPanel7.Controls.Add(this.btnCancel);
        this.stackPanel7.Controls.Add(this.btnCreate);
        this.stackPanel7.LayoutDirection = DevExpress.Utils.Layout.StackPanelLayoutDirection.RightToLeft;
        this.stackPanel7.Location = new System.Drawing.Point(3, 232);
        this.stackPanel7.Name = "stackPanel7";
        this.stackPanel7.Size = new System.Drawing.Size(600, 31);
        this.stackPanel7.TabIndex = 5;
        // 
        // btnCancel
        // 
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnCancel.Location = new System.Drawing.Point(517, 3);
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size(80, 25);
        this.btnCancel.TabIndex = 14;
        this.btnCancel.Text = "Cancel";
        this.btnCancel.ToolTip = "Close this window without creating or changing the model.";
        // 
        // btnCreate
        // 
        this.btnCreate.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.btnCreate.Location = new System.Drawing.Point(431, 3);
        this.btnCreate.Name = "btnCreate";
        this.btnCreate.Size = new System.Drawing.Size(80, 25);
        this.btnCreate.TabIndex = 15;
        this.btnCreate.Text = "Create Model";
        this.btnCreate.ToolTip = "Click to build the model based on your selected parameters. The results will be " +
    "displayed as a report in the Key Drivers panel.";
        // 
        // SetupModelForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.AutoSize = true;
        this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.ClientSize = new System.Drawing.Size(610, 277);
        this.Controls.Add(this.stackPanel1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "SetupModelForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Setup Model";
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).EndInit();
        this.stackPanel1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel2)).EndInit();
        this.stackPanel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.pcTargetVariable.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel3)).EndInit();
        this.stackPanel3.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.cbPeriodTV.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel4)).EndInit();
        this.stackPanel4.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.tokenEdit1.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel5)).EndInit();
        this.stackPanel5.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.cbPeriodPD.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel8)).EndInit();
        this.stackPanel8.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.cbModelType.Properties)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel6)).EndInit();
        this.stackPanel6.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.separatorControl1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.stackPanel7)).EndInit();
        this.stackPanel7.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion

    private DevExpress.Utils.ToolTipController toolTipController1;
    private DevExpress.Utils.Layout.StackPanel stackPanel1;
    private DevExpress.Utils.Layout.StackPanel stackPanel2;
    private DevExpress.XtraEditors.LabelControl labelControl2;
    private DevExpress.XtraEditors.PopupContainerEdit pcTargetVariable;
    private DevExpress.Utils.Layout.StackPanel stackPanel3;
    private DevExpress.XtraEditors.LabelControl labelControl1;
    private DevExpress.XtraEditors.ComboBoxEdit cbPeriodTV;
    private DevExpress.Utils.Layout.StackPanel stackPanel4;
    private DevExpress.XtraEditors.LabelControl labelControl4;
    private DevExpress.XtraEditors.TokenEdit tokenEdit1;
    private DevExpress.Utils.Layout.StackPanel stackPanel5;
    private DevExpress.XtraEditors.LabelControl labelControl3;
    private DevExpress.XtraEditors.ComboBoxEdit cbPeriodPD;
    private DevExpress.Utils.Layout.StackPanel stackPanel6;
    private DevExpress.XtraEditors.SeparatorControl separatorControl1;
    private DevExpress.Utils.Layout.StackPanel stackPanel7;
    private DevExpress.XtraEditors.SimpleButton btnCancel;
    private DevExpress.XtraEditors.SimpleButton btnCreate;
    private DevExpress.Utils.Layout.StackPanel stackPanel8;
    private DevExpress.XtraEditors.LabelControl labelControl5;
    private DevExpress.XtraEditors.ComboBoxEdit cbModelType;
}
