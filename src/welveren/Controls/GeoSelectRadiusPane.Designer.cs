namespace welveren.Controls
{
    partial class GeoSelectRadiusPane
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var trackBarLabel1 = new DevExpress.XtraEditors.Repository.TrackBarLabel();
            var trackBarLabel2 = new DevExpress.XtraEditors.Repository.TrackBarLabel();
            var trackBarLabel3 = new DevExpress.XtraEditors.Repository.TrackBarLabel();
            this.closeButton = new welveren.Controls.CloseButton();
            this.txLat = new DevExpress.XtraEditors.ButtonEdit();
            this.txLon = new DevExpress.XtraEditors.ButtonEdit();
            this.tbRadius = new welveren.Controls.TrackBarControlEx();
            this.cbUnit = new DevExpress.XtraEditors.ComboBoxEdit();
            this.separatorControl1 = new DevExpress.XtraEditors.SeparatorControl();
            this.btnReplace = new DevExpress.XtraEditors.SimpleButton();
            this.btnAdd = new DevExpress.XtraEditors.SimpleButton();
            this.btnRemove = new DevExpress.XtraEditors.SimpleButton();
            var labelLat = new DevExpress.XtraEditors.LabelControl();
            var labelLon = new DevExpress.XtraEditors.LabelControl();
            var labelRadius = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.txLat.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txLon.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbRadius)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbRadius.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUnit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.separatorControl1)).BeginInit();
            this.SuspendLayout();
            labelLat.Location = new System.Drawing.Point(42, 11);
            labelLat.Name = "labelControl1";
            labelLat.Size = new System.Drawing.Size(39, 13);
            labelLat.TabIndex = 0;
            labelLat.Text = "Latitude";
            labelLon.Location = new System.Drawing.Point(182, 11);
            labelLon.Name = "labelControl2";
            labelLon.Size = new System.Drawing.Size(47, 13);
            labelLon.TabIndex = 2;
            labelLon.Text = "Longitude";
            labelRadius.Location = new System.Drawing.Point(332, 11);
            labelRadius.Name = "labelControl3";
            labelRadius.Size = new System.Drawing.Size(32, 13);
            labelRadius.TabIndex = 4;
            labelRadius.Text = "Radius";
            // 
            // closeButton
            // 
            this.closeButton.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.closeButton.Location = new System.Drawing.Point(12, 44);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(21, 20);
            this.closeButton.TabIndex = 0;
            // 
            // txLat
            // 
            this.txLat.EditValue = "";
            this.txLat.Location = new System.Drawing.Point(87, 8);
            this.txLat.Name = "txLat";
            this.txLat.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.txLat.Size = new System.Drawing.Size(86, 20);
            this.txLat.TabIndex = 1;
            this.txLat.ToolTip = "Enter the latitude (e.g., 40.7128) for the center point of your selection circle.";
            this.txLat.ButtonClick += this.OnLatLonButtonClick;
            this.txLat.EditValueChanged += this.OnCoordinateValueChanged;
            // 
            // txLon
            // 
            this.txLon.Location = new System.Drawing.Point(235, 8);
            this.txLon.Name = "txLon";
            this.txLon.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.txLon.Size = new System.Drawing.Size(86, 20);
            this.txLon.TabIndex = 3;
            this.txLon.ToolTip = "Enter the longitude (e.g., -74.0060) for the center point of your selection circle.";
            this.txLon.ButtonClick += this.OnLatLonButtonClick;
            this.txLon.EditValueChanged += this.OnCoordinateValueChanged;
            // 
            // tbRadius
            // 
            this.tbRadius.EditValue = 50;
            this.tbRadius.Location = new System.Drawing.Point(370, 7);
            this.tbRadius.Name = "tbRadius";
            this.tbRadius.Properties.AutoSize = false;
            this.tbRadius.Properties.LabelAppearance.Options.UseTextOptions = true;
            this.tbRadius.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            trackBarLabel1.Label = "0";
            trackBarLabel2.Label = "50";
            trackBarLabel2.Value = 50;
            trackBarLabel3.Label = "100";
            trackBarLabel3.Value = 100;
            this.tbRadius.Properties.Labels.AddRange(new DevExpress.XtraEditors.Repository.TrackBarLabel[] {
                trackBarLabel1,
                trackBarLabel2,
                trackBarLabel3});
            this.tbRadius.Properties.Maximum = 100;
            this.tbRadius.Properties.ShowLabels = true;
            this.tbRadius.Properties.ShowValueToolTip = true;
            this.tbRadius.Size = new System.Drawing.Size(166, 45);
            this.tbRadius.TabIndex = 5;
            this.tbRadius.ToolTip = "Adjust the slider to set the radius of the selection circle. \r\nFor more precise c" +
    "ontrol, right-click the trackbar to enter an exact numeric value.";
            this.tbRadius.Value = 50;
            // 
            // cbUnit
            // 
            this.cbUnit.EditValue = "km";
            this.cbUnit.Location = new System.Drawing.Point(542, 8);
            this.cbUnit.Name = "cbUnit";
            this.cbUnit.Properties.AllowFocused = false;
            this.cbUnit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton((DevExpress.XtraEditors.Controls.ButtonPredefines)(-5))});
            this.cbUnit.Properties.Items.AddRange(new object[] {
            "km",
            "mi"});
            this.cbUnit.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbUnit.Size = new System.Drawing.Size(41, 20);
            this.cbUnit.TabIndex = 6;
            this.cbUnit.ToolTip = "Select the measurement unit for the radius value (e.g., kilometers or miles).";
            // 
            // separatorControl1
            // 
            this.separatorControl1.Location = new System.Drawing.Point(42, 49);
            this.separatorControl1.Margin = new System.Windows.Forms.Padding(0);
            this.separatorControl1.Name = "separatorControl1";
            this.separatorControl1.Padding = new System.Windows.Forms.Padding(0);
            this.separatorControl1.Size = new System.Drawing.Size(541, 10);
            this.separatorControl1.TabIndex = 7;
            // 
            // btnReplace
            // 
            this.btnReplace.Location = new System.Drawing.Point(119, 67);
            this.btnReplace.Name = "btnReplace";
            this.btnReplace.Size = new System.Drawing.Size(125, 23);
            this.btnReplace.TabIndex = 8;
            this.btnReplace.Text = "Replace Selection";
            this.btnReplace.ToolTip = "Click to select all geographies within the defined circle, replacing any current" +
    " selection.";
            this.btnReplace.Click += this.OnReplaceButtonClick;
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(250, 67);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(125, 23);
            this.btnAdd.TabIndex = 9;
            this.btnAdd.Text = "Add to Selection";
            this.btnAdd.ToolTip = "Click to select all geographies within the defined circle, replacing any current" +
    " selection.";
            this.btnAdd.Click += this.OnAddButtonClick;
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(381, 67);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(125, 23);
            this.btnRemove.TabIndex = 10;
            this.btnRemove.Text = "Remove from Selection";
            this.btnRemove.ToolTip = "Click to remove all geographies within the defined circle from your current selec" +
    "tion.";
            this.btnRemove.Click += this.OnRemoveButtonClick;
            // 
            // GeoSelectRadiusPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnReplace);
            this.Controls.Add(this.separatorControl1);
            this.Controls.Add(this.cbUnit);
            this.Controls.Add(this.tbRadius);
            this.Controls.Add(labelRadius);
            this.Controls.Add(labelLon);
            this.Controls.Add(labelLat);
            this.Controls.Add(this.txLon);
            this.Controls.Add(this.txLat);
            this.Controls.Add(this.closeButton);
            this.Name = "GeoSelectRadiusPane";
            this.Size = new System.Drawing.Size(624, 100);
            ((System.ComponentModel.ISupportInitialize)(this.txLat.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txLon.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbRadius.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbRadius)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbUnit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.separatorControl1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private welveren.Controls.CloseButton closeButton;
        private DevExpress.XtraEditors.ButtonEdit txLat;
        private DevExpress.XtraEditors.ButtonEdit txLon;
        private welveren.Controls.TrackBarControlEx tbRadius;
        private DevExpress.XtraEditors.ComboBoxEdit cbUnit;
        private DevExpress.XtraEditors.SeparatorControl separatorControl1;
        private DevExpress.XtraEditors.SimpleButton btnReplace;
        private DevExpress.XtraEditors.SimpleButton btnAdd;
        private DevExpress.XtraEditors.SimpleButton btnRemove;
    }
}
