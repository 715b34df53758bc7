namespace welveren.Controls
{
    partial class ChartPane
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChartPane));
            this.documentManager1 = new DevExpress.XtraBars.Docking2010.DocumentManager(this.components);
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.btnFilter = new DevExpress.XtraBars.BarButtonItem();
            this.btnAddTsDiagram = new DevExpress.XtraBars.BarButtonItem();
            this.btnSelectNone = new DevExpress.XtraBars.BarButtonItem();
            this.btnSameSize = new DevExpress.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.btnSelectAll = new DevExpress.XtraBars.BarButtonItem();
            this.widgetView1 = new DevExpress.XtraBars.Docking2010.Views.Widget.WidgetView(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.documentManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.widgetView1)).BeginInit();
            this.SuspendLayout();
            // 
            // documentManager1
            // 
            this.documentManager1.ContainerControl = this;
            this.documentManager1.DocumentActivationScope = DevExpress.XtraBars.Docking2010.Views.DocumentActivationScope.Cross;
            this.documentManager1.MenuManager = this.barManager1;
            this.documentManager1.View = this.widgetView1;
            this.documentManager1.ViewCollection.AddRange(new DevExpress.XtraBars.Docking2010.Views.BaseView[] {
            this.widgetView1});
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.btnFilter,
            this.btnSelectAll,
            this.btnSelectNone,
            this.btnSameSize,
            this.btnAddTsDiagram});
            this.barManager1.MaxItemId = 7;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Left;
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btnFilter),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnAddTsDiagram),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnSelectNone, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.btnSameSize)});
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.OptionsBar.DisableClose = true;
            this.bar1.OptionsBar.DisableCustomization = true;
            this.bar1.OptionsBar.DrawDragBorder = false;
            this.bar1.OptionsBar.UseWholeRow = true;
            this.bar1.Text = "Tools";
            // 
            // btnFilter
            // 
            this.btnFilter.ActAsDropDown = true;
            this.btnFilter.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.btnFilter.Caption = "Chart Library";
            this.btnFilter.Hint = "Select from a library of pre-configured charts to build a custom visual dashboard" +
                " for your analysis.";
            this.btnFilter.Id = 2;
            this.btnFilter.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("btnFilter.ImageOptions.SvgImage")));
            this.btnFilter.Name = "btnFilter";
            // 
            // btnAddTsDiagram
            // 
            this.btnAddTsDiagram.Caption = "Time Series Chart Builder";
            this.btnAddTsDiagram.Hint = "Open the builder to create a chart comparing historical trends for up to 10 selec" +
                "ted variables. You can also drag-and-drop variables onto the chart panel.";
            this.btnAddTsDiagram.Id = 6;
            this.btnAddTsDiagram.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("btnAddTsDiagram.ImageOptions.SvgImage")));
            this.btnAddTsDiagram.Name = "btnAddTsDiagram";
            this.btnAddTsDiagram.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            this.btnAddTsDiagram.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnAddTsDiagram);
            // 
            // btnSelectNone
            // 
            this.btnSelectNone.Caption = "Close All";
            this.btnSelectNone.Hint = "Instantly close all active charts to clear the dashboard.";
            this.btnSelectNone.Id = 4;
            this.btnSelectNone.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("btnSelectNone.ImageOptions.SvgImage")));
            this.btnSelectNone.Name = "btnSelectNone";
            this.btnSelectNone.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnHideAll);
            // 
            // btnSameSize
            // 
            this.btnSameSize.Caption = "Equalize Chart Sizes";
            this.btnSameSize.Hint = "Instantly resize and arrange all active charts to match the size of the last one " +
                "adjusted, creating a clean and uniform dashboard.";
            this.btnSameSize.Id = 5;
            this.btnSameSize.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("btnSameSize.ImageOptions.SvgImage")));
            this.btnSameSize.Name = "btnSameSize";
            this.btnSameSize.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnMakeSameSize);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(619, 24);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 296);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(619, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 24);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 272);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(619, 24);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 272);
            // 
            // btnSelectAll
            // 
            this.btnSelectAll.Caption = "Show All Sunburst Charts";
            this.btnSelectAll.Id = 3;
            this.btnSelectAll.ImageOptions.SvgImage = ((DevExpress.Utils.Svg.SvgImage)(resources.GetObject("btnSelectAll.ImageOptions.SvgImage")));
            this.btnSelectAll.Name = "btnSelectAll";
            this.btnSelectAll.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnShowAll);
            // 
            // widgetView1
            // 
            this.widgetView1.LayoutMode = DevExpress.XtraBars.Docking2010.Views.Widget.LayoutMode.Table;
            this.widgetView1.RootContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // ChartPane
            // 
            this.AllowDrop = true;
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "ChartPane";
            this.Size = new System.Drawing.Size(619, 296);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ChartPane_DragDrop);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.ChartPane_DragOver);
            ((System.ComponentModel.ISupportInitialize)(this.documentManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.widgetView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        
        private DevExpress.XtraBars.Docking2010.DocumentManager documentManager1;
        private DevExpress.XtraBars.Docking2010.Views.Widget.WidgetView widgetView1;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem btnFilter;
        private DevExpress.XtraBars.BarButtonItem btnSelectAll;
        private DevExpress.XtraBars.BarButtonItem btnSelectNone;
        private DevExpress.XtraBars.BarButtonItem btnSameSize;
        private DevExpress.XtraBars.BarButtonItem btnAddTsDiagram;

        #endregion
    }
}
