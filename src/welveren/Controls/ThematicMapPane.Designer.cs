namespace welveren.Controls {
    partial class ThematicMapPane {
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThematicMapPane));
            DevExpress.XtraEditors.Repository.TrackBarLabel trackBarLabel1 = new DevExpress.XtraEditors.Repository.TrackBarLabel();
            DevExpress.XtraEditors.Repository.TrackBarLabel trackBarLabel2 = new DevExpress.XtraEditors.Repository.TrackBarLabel();
            DevExpress.XtraEditors.Repository.TrackBarLabel trackBarLabel3 = new DevExpress.XtraEditors.Repository.TrackBarLabel();
            DevExpress.XtraEditors.Repository.TrackBarLabel trackBarLabel4 = new DevExpress.XtraEditors.Repository.TrackBarLabel();
            DevExpress.XtraCharts.XYDiagram xyDiagram3 = new DevExpress.XtraCharts.XYDiagram();
            DevExpress.XtraCharts.Series series2 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.SideBySideBarSeriesView sideBySideBarSeriesView2 = new DevExpress.XtraCharts.SideBySideBarSeriesView();
            cbCounts = new DevExpress.XtraEditors.ComboBoxEdit();
            labelControl1 = new DevExpress.XtraEditors.LabelControl();
            cbAlgo = new DevExpress.XtraEditors.ComboBoxEdit();
            labelControl2 = new DevExpress.XtraEditors.LabelControl();
            tbRanges = new TrackBarControlEx();
            labelControl3 = new DevExpress.XtraEditors.LabelControl();
            cbColor = new DevExpress.XtraEditors.ColorPickEdit();
            labelControl4 = new DevExpress.XtraEditors.LabelControl();
            chkIgnoreNulls = new DevExpress.XtraEditors.CheckEdit();
            chartControl = new DevExpress.XtraCharts.ChartControl();
            closeButton = new CloseButton();
            ((System.ComponentModel.ISupportInitialize)cbCounts.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cbAlgo.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)tbRanges).BeginInit();
            ((System.ComponentModel.ISupportInitialize)tbRanges.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cbColor.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)chkIgnoreNulls.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)chartControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)xyDiagram3).BeginInit();
            ((System.ComponentModel.ISupportInitialize)series2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)sideBySideBarSeriesView2).BeginInit();
            SuspendLayout();
            // 
            // cbCounts
            // 
            cbCounts.Location = new System.Drawing.Point(98, 9);
            cbCounts.Name = "cbCounts";
            cbCounts.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            cbCounts.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            cbCounts.Size = new System.Drawing.Size(100, 20);
            cbCounts.TabIndex = 2;
            cbCounts.ToolTip = "Select the data variable you want to visualize on the map.";
            // 
            // labelControl1
            // 
            labelControl1.Location = new System.Drawing.Point(63, 12);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new System.Drawing.Size(29, 13);
            labelControl1.TabIndex = 1;
            labelControl1.Text = "Count";
            // 
            // cbAlgo
            // 
            cbAlgo.EditValue = "Equal Ranges";
            cbAlgo.Location = new System.Drawing.Point(98, 35);
            cbAlgo.Name = "cbAlgo";
            cbAlgo.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            cbAlgo.Properties.Items.AddRange(new object[] { "Equal Ranges", "Equal Counts", "Mean +/- SD" });
            cbAlgo.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            cbAlgo.Size = new System.Drawing.Size(100, 20);
            cbAlgo.TabIndex = 4;
            cbAlgo.ToolTip = resources.GetString("cbAlgo.ToolTip");
            // 
            // labelControl2
            // 
            labelControl2.Location = new System.Drawing.Point(47, 38);
            labelControl2.Name = "labelControl2";
            labelControl2.Size = new System.Drawing.Size(45, 13);
            labelControl2.TabIndex = 3;
            labelControl2.Text = "Algorithm";
            // 
            // tbRanges
            // 
            tbRanges.EditValue = 10;
            tbRanges.Location = new System.Drawing.Point(98, 61);
            tbRanges.Name = "tbRanges";
            tbRanges.Properties.AutoSize = false;
            tbRanges.Properties.LabelAppearance.Options.UseTextOptions = true;
            tbRanges.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            trackBarLabel1.Label = "2";
            trackBarLabel1.Value = 2;
            trackBarLabel2.Label = "10";
            trackBarLabel2.Value = 10;
            trackBarLabel3.Label = "20";
            trackBarLabel3.Value = 20;
            trackBarLabel4.Label = "30";
            trackBarLabel4.Value = 30;
            tbRanges.Properties.Labels.AddRange(new DevExpress.XtraEditors.Repository.TrackBarLabel[] { trackBarLabel1, trackBarLabel2, trackBarLabel3, trackBarLabel4 });
            tbRanges.Properties.Maximum = 30;
            tbRanges.Properties.Minimum = 2;
            tbRanges.Properties.ShowLabels = true;
            tbRanges.Properties.ShowValueToolTip = true;
            tbRanges.Size = new System.Drawing.Size(100, 45);
            tbRanges.TabIndex = 4;
            tbRanges.ToolTip = "Adjust the slider to set the number of distinct color ranges (or classes) to display on the map. \r\nFor precise input, right-click the trackbar to enter an exact value.";
            tbRanges.Value = 10;
            // 
            // labelControl3
            // 
            labelControl3.Location = new System.Drawing.Point(56, 64);
            labelControl3.Name = "labelControl3";
            labelControl3.Size = new System.Drawing.Size(36, 13);
            labelControl3.TabIndex = 5;
            labelControl3.Text = "Ranges";
            // 
            // cbColor
            // 
            cbColor.EditValue = System.Drawing.Color.Empty;
            cbColor.Location = new System.Drawing.Point(98, 108);
            cbColor.Name = "cbColor";
            cbColor.Properties.AutomaticColor = System.Drawing.Color.Black;
            cbColor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            cbColor.Properties.ShowAutomaticButton = false;
            cbColor.Properties.ShowSystemColors = false;
            cbColor.Size = new System.Drawing.Size(100, 20);
            cbColor.TabIndex = 7;
            cbColor.ToolTip = resources.GetString("cbColor.ToolTip");
            // 
            // labelControl4
            // 
            labelControl4.Location = new System.Drawing.Point(67, 111);
            labelControl4.Name = "labelControl4";
            labelControl4.Size = new System.Drawing.Size(25, 13);
            labelControl4.TabIndex = 6;
            labelControl4.Text = "Color";
            // 
            // chkIgnoreNulls
            // 
            chkIgnoreNulls.Location = new System.Drawing.Point(98, 134);
            chkIgnoreNulls.Name = "chkIgnoreNulls";
            chkIgnoreNulls.Properties.AutoWidth = true;
            chkIgnoreNulls.Properties.Caption = "Ignore Zeroes";
            chkIgnoreNulls.Size = new System.Drawing.Size(91, 20);
            chkIgnoreNulls.TabIndex = 8;
            chkIgnoreNulls.ToolTip = "Check this box to exclude geographies with a value of zero from the classification algorithm. This is useful for preventing zeroes from skewing the color ranges.";
            // 
            // chartControl
            // 
            chartControl.CrosshairOptions.ArgumentLineColor = System.Drawing.Color.Transparent;
            chartControl.CrosshairOptions.CrosshairLabelMode = DevExpress.XtraCharts.CrosshairLabelMode.ShowCommonForAllSeries;
            chartControl.CrosshairOptions.ValueLineColor = System.Drawing.Color.Transparent;
            xyDiagram3.AxisX.Visibility = DevExpress.Utils.DefaultBoolean.False;
            xyDiagram3.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram3.AxisY.Visibility = DevExpress.Utils.DefaultBoolean.False;
            xyDiagram3.AxisY.VisibleInPanesSerializable = "-1";
            chartControl.Diagram = xyDiagram3;
            chartControl.Legend.AlignmentHorizontal = DevExpress.XtraCharts.LegendAlignmentHorizontal.Left;
            chartControl.Legend.AlignmentVertical = DevExpress.XtraCharts.LegendAlignmentVertical.TopOutside;
            chartControl.Legend.Border.Visibility = DevExpress.Utils.DefaultBoolean.True;
            chartControl.Legend.Direction = DevExpress.XtraCharts.LegendDirection.LeftToRight;
            chartControl.Legend.Visibility = DevExpress.Utils.DefaultBoolean.False;
            chartControl.Location = new System.Drawing.Point(14, 159);
            chartControl.MaximumSize = new System.Drawing.Size(200, 400);
            chartControl.MinimumSize = new System.Drawing.Size(150, 150);
            chartControl.Name = "chartControl";
            chartControl.RuntimeHitTesting = true;
            series2.Name = "Series 1";
            sideBySideBarSeriesView2.BarWidth = 0.8D;
            sideBySideBarSeriesView2.ColorEach = true;
            sideBySideBarSeriesView2.FillStyle.FillMode = DevExpress.XtraCharts.FillMode.Solid;
            series2.View = sideBySideBarSeriesView2;
            chartControl.SeriesSerializable = new DevExpress.XtraCharts.Series[] { series2 };
            chartControl.Size = new System.Drawing.Size(184, 400);
            chartControl.TabIndex = 9;
            chartControl.MouseMove += OnChartControlMouseMove;
            // 
            // closeButton
            // 
            closeButton.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            closeButton.Location = new System.Drawing.Point(14, 9);
            closeButton.Name = "closeButton";
            closeButton.Size = new System.Drawing.Size(21, 20);
            closeButton.TabIndex = 0;
            // 
            // ThematicMapPane
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(chartControl);
            Controls.Add(chkIgnoreNulls);
            Controls.Add(cbColor);
            Controls.Add(tbRanges);
            Controls.Add(labelControl3);
            Controls.Add(labelControl2);
            Controls.Add(labelControl4);
            Controls.Add(labelControl1);
            Controls.Add(cbAlgo);
            Controls.Add(cbCounts);
            Controls.Add(closeButton);
            Name = "ThematicMapPane";
            Size = new System.Drawing.Size(209, 668);
            Resize += ThematicMapPane_Resize;
            ((System.ComponentModel.ISupportInitialize)cbCounts.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)cbAlgo.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)tbRanges.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)tbRanges).EndInit();
            ((System.ComponentModel.ISupportInitialize)cbColor.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)chkIgnoreNulls.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)xyDiagram3).EndInit();
            ((System.ComponentModel.ISupportInitialize)sideBySideBarSeriesView2).EndInit();
            ((System.ComponentModel.ISupportInitialize)series2).EndInit();
            ((System.ComponentModel.ISupportInitialize)chartControl).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private CloseButton closeButton;
        private DevExpress.XtraEditors.ComboBoxEdit cbCounts;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.ComboBoxEdit cbAlgo;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private TrackBarControlEx tbRanges;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.ColorPickEdit cbColor;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.CheckEdit chkIgnoreNulls;
        private DevExpress.XtraCharts.ChartControl chartControl;
    }
}
