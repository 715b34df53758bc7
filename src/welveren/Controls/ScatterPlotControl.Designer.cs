namespace welveren.Controls {
    partial class ScatterPlotControl {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            DevExpress.XtraCharts.XYDiagram xyDiagram1 = new DevExpress.XtraCharts.XYDiagram();
            DevExpress.XtraCharts.Series series1 = new DevExpress.XtraCharts.Series();
            DevExpress.XtraCharts.PointSeriesView pointSeriesView1 = new DevExpress.XtraCharts.PointSeriesView();
            DevExpress.XtraCharts.RegressionLine regressionLine1 = new DevExpress.XtraCharts.RegressionLine();
            chartControl1 = new DevExpress.XtraCharts.ChartControl();
            toolTipController1 = new DevExpress.Utils.ToolTipController(components);
            optionsPanel = new DevExpress.XtraEditors.PanelControl();
            labelControl2 = new DevExpress.XtraEditors.LabelControl();
            labelControl1 = new DevExpress.XtraEditors.LabelControl();
            cbYAxisColumn = new DevExpress.XtraEditors.ComboBoxEdit();
            cbXAxisColumn = new DevExpress.XtraEditors.ComboBoxEdit();
            ((System.ComponentModel.ISupportInitialize)chartControl1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)xyDiagram1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)series1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pointSeriesView1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)regressionLine1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)optionsPanel).BeginInit();
            optionsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)cbYAxisColumn.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)cbXAxisColumn.Properties).BeginInit();
            SuspendLayout();
            // 
            // chartControl1
            // 
            chartControl1.CrosshairEnabled = DevExpress.Utils.DefaultBoolean.False;
            xyDiagram1.AxisX.Title.MaxLineCount = 1;
            xyDiagram1.AxisX.Title.Text = "";
            xyDiagram1.AxisX.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            xyDiagram1.AxisX.VisibleInPanesSerializable = "-1";
            xyDiagram1.AxisY.Title.MaxLineCount = 1;
            xyDiagram1.AxisY.Title.Text = "";
            xyDiagram1.AxisY.Title.Visibility = DevExpress.Utils.DefaultBoolean.True;
            xyDiagram1.AxisY.VisibleInPanesSerializable = "-1";
            chartControl1.Diagram = xyDiagram1;
            chartControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            chartControl1.Legend.Visibility = DevExpress.Utils.DefaultBoolean.False;
            chartControl1.Location = new System.Drawing.Point(0, 30);
            chartControl1.Name = "chartControl1";
            chartControl1.RuntimeHitTesting = true;
            series1.Name = "Series 1";
            regressionLine1.Color = System.Drawing.Color.FromArgb(84, 141, 212);
            regressionLine1.Name = "Regression Line";
            pointSeriesView1.Indicators.AddRange(new DevExpress.XtraCharts.Indicator[] { regressionLine1 });
            series1.View = pointSeriesView1;
            chartControl1.SeriesSerializable = new DevExpress.XtraCharts.Series[] { series1 };
            chartControl1.Size = new System.Drawing.Size(551, 597);
            chartControl1.TabIndex = 0;
            chartControl1.ToolTipController = toolTipController1;
            chartControl1.Visible = false;
            chartControl1.MouseClick += OnChartMouseClick;
            chartControl1.MouseDoubleClick += OnChartMouseDoubleClick;
            // 
            // toolTipController1
            // 
            toolTipController1.AllowHtmlText = true;
            toolTipController1.GetActiveObjectInfo += toolTipController1_GetActiveObjectInfo;
            // 
            // optionsPanel
            // 
            optionsPanel.Controls.Add(labelControl2);
            optionsPanel.Controls.Add(labelControl1);
            optionsPanel.Controls.Add(cbYAxisColumn);
            optionsPanel.Controls.Add(cbXAxisColumn);
            optionsPanel.Dock = System.Windows.Forms.DockStyle.Top;
            optionsPanel.Location = new System.Drawing.Point(0, 0);
            optionsPanel.Name = "optionsPanel";
            optionsPanel.Size = new System.Drawing.Size(551, 30);
            optionsPanel.TabIndex = 1;
            optionsPanel.Visible = false;
            // 
            // labelControl2
            // 
            labelControl2.Location = new System.Drawing.Point(164, 8);
            labelControl2.Name = "labelControl2";
            labelControl2.Size = new System.Drawing.Size(29, 13);
            labelControl2.TabIndex = 1;
            labelControl2.Text = "Y Axis";
            // 
            // labelControl1
            // 
            labelControl1.Location = new System.Drawing.Point(5, 8);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new System.Drawing.Size(29, 13);
            labelControl1.TabIndex = 1;
            labelControl1.Text = "X Axis";
            // 
            // cbYAxisColumn
            // 
            cbYAxisColumn.Location = new System.Drawing.Point(199, 5);
            cbYAxisColumn.Name = "cbYAxisColumn";
            cbYAxisColumn.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            cbYAxisColumn.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cbYAxisColumn.Size = new System.Drawing.Size(113, 20);
            cbYAxisColumn.TabIndex = 0;
            cbYAxisColumn.SelectedIndexChanged += OnAxisColumnChanged;
            // 
            // cbXAxisColumn
            // 
            cbXAxisColumn.Location = new System.Drawing.Point(40, 5);
            cbXAxisColumn.Name = "cbXAxisColumn";
            cbXAxisColumn.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            cbXAxisColumn.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cbXAxisColumn.Size = new System.Drawing.Size(113, 20);
            cbXAxisColumn.TabIndex = 0;
            cbXAxisColumn.SelectedIndexChanged += OnAxisColumnChanged;
            // 
            // ScatterPlotControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(chartControl1);
            Controls.Add(optionsPanel);
            Name = "ScatterPlotControl";
            Size = new System.Drawing.Size(551, 627);
            Paint += ScatterPlotControl_Paint;
            ((System.ComponentModel.ISupportInitialize)xyDiagram1).EndInit();
            ((System.ComponentModel.ISupportInitialize)regressionLine1).EndInit();
            ((System.ComponentModel.ISupportInitialize)pointSeriesView1).EndInit();
            ((System.ComponentModel.ISupportInitialize)series1).EndInit();
            ((System.ComponentModel.ISupportInitialize)chartControl1).EndInit();
            ((System.ComponentModel.ISupportInitialize)optionsPanel).EndInit();
            optionsPanel.ResumeLayout(false);
            optionsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)cbYAxisColumn.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)cbXAxisColumn.Properties).EndInit();
            ResumeLayout(false);
        }

        private DevExpress.XtraCharts.ChartControl chartControl1;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private DevExpress.XtraEditors.PanelControl optionsPanel;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.ComboBoxEdit cbYAxisColumn;
        private DevExpress.XtraEditors.ComboBoxEdit cbXAxisColumn;
    }
}
