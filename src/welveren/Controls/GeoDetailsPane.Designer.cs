namespace welveren.Controls {
    partial class GeoDetailsPane {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraTreeList.TreeList treeList;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem btnSelectAll;
        private DevExpress.XtraBars.BarButtonItem btnSelectNone;
        private DevExpress.XtraBars.BarButtonItem btnInvertSelection;
        private DevExpress.XtraBars.BarButtonItem btnShowPeriodChange;
        private DevExpress.XtraBars.BarButtonItem btnCopySelectedRows;
        private DevExpress.XtraBars.BarButtonItem btnExport;
        private DevExpress.XtraEditors.XtraSaveFileDialog fileSaveFileDialog;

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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeoDetailsPane));
            treeList = new DevExpress.XtraTreeList.TreeList();
            barManager1 = new DevExpress.XtraBars.BarManager(components);
            bar1 = new DevExpress.XtraBars.Bar();
            btnSelectAll = new DevExpress.XtraBars.BarButtonItem();
            btnSelectNone = new DevExpress.XtraBars.BarButtonItem();
            btnInvertSelection = new DevExpress.XtraBars.BarButtonItem();
            btnShowPeriodChange = new DevExpress.XtraBars.BarButtonItem();
            btnCopySelectedRows = new DevExpress.XtraBars.BarButtonItem();
            btnExport = new DevExpress.XtraBars.BarButtonItem();
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            fileSaveFileDialog = new DevExpress.XtraEditors.XtraSaveFileDialog(components);
            ((System.ComponentModel.ISupportInitialize)treeList).BeginInit();
            ((System.ComponentModel.ISupportInitialize)barManager1).BeginInit();
            SuspendLayout();

            // treeList
            treeList.Dock = System.Windows.Forms.DockStyle.Fill;
            treeList.Location = new System.Drawing.Point(0, 24);
            treeList.Name = "treeList";
            treeList.OptionsBehavior.Editable = false;
            treeList.OptionsBehavior.ReadOnly = true;
            treeList.OptionsClipboard.AllowCopy = DevExpress.Utils.DefaultBoolean.True;
            treeList.OptionsClipboard.AllowCsvFormat = DevExpress.Utils.DefaultBoolean.True;
            treeList.OptionsClipboard.AllowExcelFormat = DevExpress.Utils.DefaultBoolean.True;
            treeList.OptionsClipboard.AllowHtmlFormat = DevExpress.Utils.DefaultBoolean.False;
            treeList.OptionsClipboard.AllowRtfFormat = DevExpress.Utils.DefaultBoolean.False;
            treeList.OptionsClipboard.AllowTxtFormat = DevExpress.Utils.DefaultBoolean.True;
            treeList.OptionsClipboard.ClipboardMode = DevExpress.Export.ClipboardMode.Formatted;
            treeList.OptionsClipboard.CopyCollapsedData = DevExpress.Utils.DefaultBoolean.True;
            treeList.OptionsClipboard.CopyColumnHeaders = DevExpress.Utils.DefaultBoolean.False;
            treeList.OptionsClipboard.CopyNodeHierarchy = DevExpress.Utils.DefaultBoolean.False;
            treeList.OptionsCustomization.AllowFilter = false;
            treeList.OptionsCustomization.AllowQuickHideColumns = false;
            treeList.OptionsCustomization.AllowSort = false;
            treeList.OptionsFilter.AllowFilterEditor = false;
            treeList.OptionsFind.AllowFindPanel = false;
            treeList.OptionsMenu.EnableColumnMenu = false;
            treeList.OptionsMenu.EnableFooterMenu = false;
            treeList.OptionsMenu.ShowAddNodeItems = DevExpress.Utils.DefaultBoolean.False;
            treeList.OptionsMenu.ShowAutoFilterRowItem = false;
            treeList.OptionsSelection.KeepSelectedOnClick = true;
            treeList.OptionsSelection.MultiSelect = true;
            treeList.OptionsSelection.MultiSelectMode = DevExpress.XtraTreeList.TreeListMultiSelectMode.CellSelect;
            treeList.OptionsSelection.SelectNodesOnRightClick = true;
            treeList.OptionsSelection.UseIndicatorForSelection = true;
            treeList.OptionsView.BestFitMaxNodeCount = 100;
            treeList.OptionsView.BestFitMode = DevExpress.XtraTreeList.TreeListBestFitMode.Fast;
            treeList.OptionsView.BestFitNodes = DevExpress.XtraTreeList.TreeListBestFitNodes.All;
            treeList.Size = new System.Drawing.Size(465, 327);
            treeList.TabIndex = 0;
            treeList.ViewStyle = DevExpress.XtraTreeList.TreeListViewStyle.TreeView;
            treeList.ClipboardNodeCopying += treeList_ClipboardNodeCopying;
            treeList.CalcNodeHeight += treeList_CalcNodeHeight;
            treeList.FocusedNodeChanged += OnTreeListFocusedNodeChanged;
            treeList.PopupMenuShowing += OnPopupMenuShowing;

            // barManager1
            barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] { bar1 });
            barManager1.DockControls.Add(barDockControlTop);
            barManager1.DockControls.Add(barDockControlBottom);
            barManager1.DockControls.Add(barDockControlLeft);
            barManager1.DockControls.Add(barDockControlRight);
            barManager1.Form = this;
            barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] { btnSelectAll, btnSelectNone, btnInvertSelection, btnShowPeriodChange, btnCopySelectedRows, btnExport });
            barManager1.MaxItemId = 6;

            // bar1
            bar1.BarName = "Tools";
            bar1.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            bar1.DockCol = 0;
            bar1.DockRow = 0;
            bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                new DevExpress.XtraBars.LinkPersistInfo(btnSelectAll),
                new DevExpress.XtraBars.LinkPersistInfo(btnSelectNone),
                new DevExpress.XtraBars.LinkPersistInfo(btnInvertSelection),
                new DevExpress.XtraBars.LinkPersistInfo(btnShowPeriodChange, true),
                new DevExpress.XtraBars.LinkPersistInfo(btnCopySelectedRows, true),
                new DevExpress.XtraBars.LinkPersistInfo(btnExport)});
            bar1.OptionsBar.AllowQuickCustomization = false;
            bar1.OptionsBar.DisableClose = true;
            bar1.OptionsBar.DisableCustomization = true;
            bar1.OptionsBar.DrawDragBorder = false;
            bar1.OptionsBar.UseWholeRow = true;
            bar1.Text = "Tools";

            // btnSelectAll
            btnSelectAll.Caption = "Select All";
            btnSelectAll.Hint = "Select all variables currently visible in the Details panel.";
            btnSelectAll.Id = 0;
            btnSelectAll.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnSelectAll.ImageOptions.SvgImage");
            btnSelectAll.Name = "btnSelectAll";
            btnSelectAll.ItemClick += OnSelectAll;

            // btnSelectNone
            btnSelectNone.Caption = "Select None";
            btnSelectNone.Hint = "Deselect all variables currently visible in the Details panel.";
            btnSelectNone.Id = 1;
            btnSelectNone.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnSelectNone.ImageOptions.SvgImage");
            btnSelectNone.Name = "btnSelectNone";
            btnSelectNone.ItemClick += OnSelectNone;

            // btnInvertSelection
            btnInvertSelection.Caption = "Invert Selection";
            btnInvertSelection.Hint = "Invert the current selection, deselecting all selected variables and selecting all unselected ones.";
            btnInvertSelection.Id = 2;
            btnInvertSelection.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnInvertSelection.ImageOptions.SvgImage");
            btnInvertSelection.Name = "btnInvertSelection";
            btnInvertSelection.ItemClick += OnInvertSelection;

            // btnShowPeriodChange
            btnShowPeriodChange.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            btnShowPeriodChange.Caption = "Show Period Change";
            btnShowPeriodChange.Hint = "For Time Series products, toggle the display of period-over-period change. When active, each data cell will show both the absolute value and the change from the previous period.";
            btnShowPeriodChange.Id = 3;
            btnShowPeriodChange.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnShowPeriodChange.ImageOptions.SvgImage");
            btnShowPeriodChange.Name = "btnShowPeriodChange";
            btnShowPeriodChange.DownChanged += OnShowPeriodChange;

            // btnCopySelectedRows
            btnCopySelectedRows.Caption = "Copy Selected Rows";
            btnCopySelectedRows.Hint = "Copy the data for the selected variables (rows) to the clipboard in a tab-separated format, ready to be pasted into applications like Excel.";
            btnCopySelectedRows.Id = 4;
            btnCopySelectedRows.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnCopySelectedRows.ImageOptions.SvgImage");
            btnCopySelectedRows.Name = "btnCopySelectedRows";
            btnCopySelectedRows.ItemClick += OnCopySelectedRows;

            // btnExport
            btnExport.Caption = "Export to CSV";
            btnExport.Hint = "Export the data for the selected variables (rows) to a CSV file. This will open a \"Save File\" dialog.";
            btnExport.Id = 5;
            btnExport.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnExport.ImageOptions.SvgImage");
            btnExport.Name = "btnExport";
            btnExport.ItemClick += OnExport;

            // barDockControlTop
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            barDockControlTop.Location = new System.Drawing.Point(0, 0);
            barDockControlTop.Manager = barManager1;
            barDockControlTop.Size = new System.Drawing.Size(465, 24);

            // barDockControlBottom
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            barDockControlBottom.Location = new System.Drawing.Point(0, 351);
            barDockControlBottom.Manager = barManager1;
            barDockControlBottom.Size = new System.Drawing.Size(465, 0);

            // barDockControlLeft
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            barDockControlLeft.Location = new System.Drawing.Point(0, 24);
            barDockControlLeft.Manager = barManager1;
            barDockControlLeft.Size = new System.Drawing.Size(0, 327);

            // barDockControlRight
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            barDockControlRight.Location = new System.Drawing.Point(465, 24);
            barDockControlRight.Manager = barManager1;
            barDockControlRight.Size = new System.Drawing.Size(0, 327);

            // fileSaveFileDialog
            fileSaveFileDialog.FileName = "xtraSaveFileDialog1";
            fileSaveFileDialog.Filter = "CSV Files|*.csv|All Files|*.*";
            fileSaveFileDialog.Title = "Export";

            // GeoDetailsPane
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(treeList);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            Name = "GeoDetailsPane";
            Size = new System.Drawing.Size(465, 351);
            ((System.ComponentModel.ISupportInitialize)treeList).EndInit();
            ((System.ComponentModel.ISupportInitialize)barManager1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
