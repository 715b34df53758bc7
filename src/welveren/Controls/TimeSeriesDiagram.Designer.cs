namespace welveren.Controls;

partial class TimeSeriesDiagram
{
    /// <summary> 
    ///  Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    ///  Clean up any resources being used.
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
    ///  Required method for Designer support - do not modify
    ///  the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        DevExpress.XtraCharts.XYDiagram xyDiagram = new DevExpress.XtraCharts.XYDiagram();
        DevExpress.XtraCharts.Series series = new DevExpress.XtraCharts.Series();
        DevExpress.XtraCharts.LineSeriesView lineSeriesView = new DevExpress.XtraCharts.LineSeriesView();
        chartControl1 = new DevExpress.XtraCharts.ChartControl();
        contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(components);
        legendToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        topToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        leftToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        rightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        bottomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        hideToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        labelsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        keyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        nameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        bothToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        logarithmicScaleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        alwaysShowZeroLevelToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        printPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        ((System.ComponentModel.ISupportInitialize)chartControl1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)xyDiagram).BeginInit();
        ((System.ComponentModel.ISupportInitialize)series).BeginInit();
        ((System.ComponentModel.ISupportInitialize)lineSeriesView).BeginInit();
        contextMenuStrip1.SuspendLayout();
        SuspendLayout();
        // 
        // chartControl1
        // 
        chartControl1.ContextMenuStrip = contextMenuStrip1;
        xyDiagram.AxisX.Tickmarks.MinorVisible = false;
        xyDiagram.AxisX.VisibleInPanesSerializable = "-1";
        xyDiagram.AxisY.MinorCount = 1;
        xyDiagram.AxisY.Visibility = DevExpress.Utils.DefaultBoolean.True;
        xyDiagram.AxisY.VisibleInPanesSerializable = "-1";
        xyDiagram.AxisY.WholeRange.AlwaysShowZeroLevel = false;
        chartControl1.Diagram = xyDiagram;
        chartControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        chartControl1.Legend.AlignmentHorizontal = DevExpress.XtraCharts.LegendAlignmentHorizontal.Left;
        chartControl1.Legend.AlignmentVertical = DevExpress.XtraCharts.LegendAlignmentVertical.BottomOutside;
        chartControl1.Legend.Direction = DevExpress.XtraCharts.LegendDirection.TopToBottom;
        chartControl1.Legend.MarkerMode = DevExpress.XtraCharts.LegendMarkerMode.Marker;
        chartControl1.Legend.Visibility = DevExpress.Utils.DefaultBoolean.True;
        chartControl1.Location = new System.Drawing.Point(0, 0);
        chartControl1.Name = "chartControl1";
        chartControl1.RuntimeHitTesting = true;
        series.Name = "Series 1";
        series.View = lineSeriesView;
        chartControl1.SeriesSerializable = new DevExpress.XtraCharts.Series[] { series };
        chartControl1.Size = new System.Drawing.Size(533, 369);
        chartControl1.TabIndex = 0;
        // 
        // contextMenuStrip1
        // 
        contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { legendToolStripMenuItem, labelsToolStripMenuItem, logarithmicScaleToolStripMenuItem, alwaysShowZeroLevelToolStripMenuItem, printPreviewToolStripMenuItem });
        contextMenuStrip1.Name = "contextMenuStrip1";
        contextMenuStrip1.Size = new System.Drawing.Size(201, 136);
        contextMenuStrip1.Opening += OnContextMenuStripOpening;
        // 
        // legendToolStripMenuItem
        // 
        legendToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { topToolStripMenuItem, leftToolStripMenuItem, rightToolStripMenuItem, bottomToolStripMenuItem, toolStripSeparator1, hideToolStripMenuItem });
        legendToolStripMenuItem.Name = "legendToolStripMenuItem";
        legendToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
        legendToolStripMenuItem.Text = "Legend";
        // 
        // topToolStripMenuItem
        // 
        topToolStripMenuItem.Name = "topToolStripMenuItem";
        topToolStripMenuItem.Size = new System.Drawing.Size(114, 22);
        topToolStripMenuItem.Text = "Top";
        topToolStripMenuItem.Click += topToolStripMenuItem_Click;
        // 
        // leftToolStripMenuItem
        // 
        leftToolStripMenuItem.Name = "leftToolStripMenuItem";
        leftToolStripMenuItem.Size = new System.Drawing.Size(114, 22);
        leftToolStripMenuItem.Text = "Left";
        leftToolStripMenuItem.Click += leftToolStripMenuItem_Click;
        // 
        // rightToolStripMenuItem
        // 
        rightToolStripMenuItem.Name = "rightToolStripMenuItem";
        rightToolStripMenuItem.Size = new System.Drawing.Size(114, 22);
        rightToolStripMenuItem.Text = "Right";
        rightToolStripMenuItem.Click += rightToolStripMenuItem_Click;
        // 
        // bottomToolStripMenuItem
        // 
        bottomToolStripMenuItem.Name = "bottomToolStripMenuItem";
        bottomToolStripMenuItem.Size = new System.Drawing.Size(114, 22);
        bottomToolStripMenuItem.Text = "Bottom";
        bottomToolStripMenuItem.Click += bottomToolStripMenuItem_Click;
        // 
        // toolStripSeparator1
        // 
        toolStripSeparator1.Name = "toolStripSeparator1";
        toolStripSeparator1.Size = new System.Drawing.Size(111, 6);
        // 
        // hideToolStripMenuItem
        // 
        hideToolStripMenuItem.Name = "hideToolStripMenuItem";
        hideToolStripMenuItem.Size = new System.Drawing.Size(114, 22);
        hideToolStripMenuItem.Text = "Hide";
        hideToolStripMenuItem.Click += hideToolStripMenuItem_Click;
        // 
        // labelsToolStripMenuItem
        // 
        labelsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { keyToolStripMenuItem, nameToolStripMenuItem, bothToolStripMenuItem });
        labelsToolStripMenuItem.Name = "labelsToolStripMenuItem";
        labelsToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
        labelsToolStripMenuItem.Text = "Labels";
        // 
        // keyToolStripMenuItem
        // 
        keyToolStripMenuItem.Name = "keyToolStripMenuItem";
        keyToolStripMenuItem.Size = new System.Drawing.Size(106, 22);
        keyToolStripMenuItem.Text = "Key";
        keyToolStripMenuItem.Click += keyToolStripMenuItem_Click;
        // 
        // nameToolStripMenuItem
        // 
        nameToolStripMenuItem.Name = "nameToolStripMenuItem";
        nameToolStripMenuItem.Size = new System.Drawing.Size(106, 22);
        nameToolStripMenuItem.Text = "Name";
        nameToolStripMenuItem.Click += nameToolStripMenuItem_Click;
        // 
        // bothToolStripMenuItem
        // 
        bothToolStripMenuItem.Name = "bothToolStripMenuItem";
        bothToolStripMenuItem.Size = new System.Drawing.Size(106, 22);
        bothToolStripMenuItem.Text = "Both";
        bothToolStripMenuItem.Click += bothToolStripMenuItem_Click;
        // 
        // logarithmicScaleToolStripMenuItem
        // 
        logarithmicScaleToolStripMenuItem.Name = "logarithmicScaleToolStripMenuItem";
        logarithmicScaleToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
        logarithmicScaleToolStripMenuItem.Text = "Logarithmic Scale";
        logarithmicScaleToolStripMenuItem.Click += logarithmicScaleToolStripMenuItem_Click;
        // 
        // alwaysShowZeroLevelToolStripMenuItem
        // 
        alwaysShowZeroLevelToolStripMenuItem.Name = "alwaysShowZeroLevelToolStripMenuItem";
        alwaysShowZeroLevelToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
        alwaysShowZeroLevelToolStripMenuItem.Text = "Always Show Zero Level";
        alwaysShowZeroLevelToolStripMenuItem.Click += alwaysShowZeroLevelToolStripMenuItem_Click;
        // 
        // printPreviewToolStripMenuItem
        // 
        printPreviewToolStripMenuItem.Name = "printPreviewToolStripMenuItem";
        printPreviewToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
        printPreviewToolStripMenuItem.Text = "Print / Export";
        printPreviewToolStripMenuItem.Click += printPreviewToolStripMenuItem_Click;
        // 
        // TimeSeriesDiagram
        // 
        AllowDrop = true;
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(chartControl1);
        Name = "TimeSeriesDiagram";
        Size = new System.Drawing.Size(533, 369);
        DragDrop += OnDragDrop;
        DragOver += OnDragOver;
        ((System.ComponentModel.ISupportInitialize)xyDiagram).EndInit();
        ((System.ComponentModel.ISupportInitialize)lineSeriesView).EndInit();
        ((System.ComponentModel.ISupportInitialize)series).EndInit();
        ((System.ComponentModel.ISupportInitialize)chartControl1).EndInit();
        contextMenuStrip1.ResumeLayout(false);
        ResumeLayout(false);
    }

    #endregion

    private DevExpress.XtraCharts.ChartControl chartControl1;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
    private System.Windows.Forms.ToolStripMenuItem legendToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem topToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem leftToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem rightToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem bottomToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem hideToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem logarithmicScaleToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem labelsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem keyToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem nameToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem bothToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem alwaysShowZeroLevelToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem printPreviewToolStripMenuItem;
}
