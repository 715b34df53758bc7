namespace welveren
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ToolStripPanel RightToolStripPanel;
        private welveren.Controls.MainFormLeftPane leftPane;
        private System.Windows.Forms.ToolStripPanel BottomToolStripPanel;
        private welveren.Controls.MainFormRightPane rightPane;
        private System.Windows.Forms.ToolStripPanel LeftToolStripPanel;
        private System.Windows.Forms.ToolStripPanel TopToolStripPanel;
        private System.Windows.Forms.ToolStripContentPanel ContentPanel;
        private DevExpress.XtraEditors.SplitterControl splitterControl1;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar bar2;
        private DevExpress.XtraBars.BarSubItem barSubItem1;
        private DevExpress.XtraBars.BarSubItem barSubItem2;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem menuFileExit;
        private DevExpress.XtraBars.BarSubItem barSubItem6;
        private DevExpress.XtraBars.BarButtonItem menuViewAll;
        private DevExpress.XtraBars.BarButtonItem menuViewInstalled;
        private DevExpress.XtraBars.BarButtonItem menuUpdatesCheck;
        private DevExpress.XtraBars.BarButtonItem menuUpdatesAll;
        private DevExpress.XtraBars.BarButtonItem menuLogin;
        private DevExpress.XtraBars.BarSubItem barSubItemProduct;
        private DevExpress.XtraBars.BarButtonItem barButtonInstall;
        private DevExpress.XtraBars.BarButtonItem barButtonChange;
        private DevExpress.XtraBars.BarButtonItem barButtonUninstall;
        private DevExpress.XtraBars.BarButtonItem barButtonUpdate;
        private DevExpress.XtraBars.BarButtonItem barButtonRun;
        private DevExpress.XtraBars.BarSubItem barSubItemShortcuts;
        private DevExpress.XtraBars.BarButtonItem barButtonLinkDesktop;
        private DevExpress.XtraBars.BarButtonItem barButtonlinkStartMenu;
        private DevExpress.XtraBars.BarButtonItem barButtonNews;
        private DevExpress.XtraBars.BarButtonItem barButtonHelp;
        private DevExpress.XtraBars.BarButtonItem barButtonAttach;
        private DevExpress.XtraEditors.XtraOpenFileDialog openDialog;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            this.menuFileExit = new DevExpress.XtraBars.BarButtonItem();
            this.menuViewAll = new DevExpress.XtraBars.BarButtonItem();
            this.menuViewInstalled = new DevExpress.XtraBars.BarButtonItem();
            this.barSubItem6 = new DevExpress.XtraBars.BarSubItem();
            this.barButtonHelp = new DevExpress.XtraBars.BarButtonItem();
            this.menuUpdatesCheck = new DevExpress.XtraBars.BarButtonItem();
            this.menuUpdatesAll = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonNews = new DevExpress.XtraBars.BarButtonItem();
            this.RightToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.leftPane = new welveren.Controls.MainFormLeftPane();
            this.BottomToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.rightPane = new welveren.Controls.MainFormRightPane();
            this.LeftToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.TopToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.ContentPanel = new System.Windows.Forms.ToolStripContentPanel();
            this.splitterControl1 = new DevExpress.XtraEditors.SplitterControl();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.barSubItemProduct = new DevExpress.XtraBars.BarSubItem();
            this.barButtonInstall = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonUninstall = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonChange = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonUpdate = new DevExpress.XtraBars.BarButtonItem();
            this.barSubItemShortcuts = new DevExpress.XtraBars.BarSubItem();
            this.barButtonLinkDesktop = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonlinkStartMenu = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonAttach = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonRun = new DevExpress.XtraBars.BarButtonItem();
            this.menuLogin = new DevExpress.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barSubItem1 = new DevExpress.XtraBars.BarSubItem();
            this.barSubItem2 = new DevExpress.XtraBars.BarSubItem();
            this.openDialog = new DevExpress.XtraEditors.XtraOpenFileDialog(this.components);
            var barSubItem3 = new DevExpress.XtraBars.BarSubItem();
            var menuFileOptions = new DevExpress.XtraBars.BarButtonItem();
            var barSubItem4 = new DevExpress.XtraBars.BarSubItem();
            var skinDropDownButtonItem1 = new DevExpress.XtraBars.SkinDropDownButtonItem();
            var skinPaletteDropDownButtonItem1 = new DevExpress.XtraBars.SkinPaletteDropDownButtonItem();
            var barSubItem5 = new DevExpress.XtraBars.BarSubItem();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // barSubItem3
            // 
            barSubItem3.Caption = "&File";
            barSubItem3.Id = 4;
            barSubItem3.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(menuFileOptions),
            new DevExpress.XtraBars.LinkPersistInfo(this.menuFileExit, true)});
            barSubItem3.Name = "barSubItem3";
            // 
            // menuFileOptions
            // 
            menuFileOptions.Caption = "&Options";
            menuFileOptions.Id = 12;
            menuFileOptions.Name = "menuFileOptions";
            menuFileOptions.ItemClick += this.OnFileOptions;
            // 
            // menuFileExit
            // 
            this.menuFileExit.Caption = "E&xit";
            this.menuFileExit.Id = 7;
            this.menuFileExit.Name = "menuFileExit";
            this.menuFileExit.ItemClick += this.OnFileExit;
            // 
            // barSubItem4
            // 
            barSubItem4.Caption = "&View";
            barSubItem4.Id = 5;
            barSubItem4.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.menuViewAll),
            new DevExpress.XtraBars.LinkPersistInfo(this.menuViewInstalled),
            new DevExpress.XtraBars.LinkPersistInfo(this.barSubItem6, true)});
            barSubItem4.Name = "barSubItem4";
            // 
            // menuViewAll
            // 
            this.menuViewAll.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.menuViewAll.Caption = "&All";
            this.menuViewAll.Id = 16;
            this.menuViewAll.Name = "menuViewAll";
            this.menuViewAll.ItemClick += this.OnViewAll;
            // 
            // menuViewInstalled
            // 
            this.menuViewInstalled.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.menuViewInstalled.Caption = "&Installed Only";
            this.menuViewInstalled.Id = 17;
            this.menuViewInstalled.Name = "menuViewInstalled";
            this.menuViewInstalled.ItemClick += this.OnViewInstalled;
            // 
            // barSubItem6
            // 
            this.barSubItem6.Caption = "&Skin";
            this.barSubItem6.Id = 13;
            this.barSubItem6.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(skinDropDownButtonItem1),
            new DevExpress.XtraBars.LinkPersistInfo(skinPaletteDropDownButtonItem1)});
            this.barSubItem6.Name = "barSubItem6";
            // 
            // skinDropDownButtonItem1
            // 
            skinDropDownButtonItem1.ActAsDropDown = true;
            skinDropDownButtonItem1.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            skinDropDownButtonItem1.Id = 14;
            skinDropDownButtonItem1.Name = "skinDropDownButtonItem1";
            // 
            // skinPaletteDropDownButtonItem1
            // 
            skinPaletteDropDownButtonItem1.ActAsDropDown = true;
            skinPaletteDropDownButtonItem1.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            skinPaletteDropDownButtonItem1.Id = 15;
            skinPaletteDropDownButtonItem1.Name = "skinPaletteDropDownButtonItem1";
            // 
            // barSubItem5
            // 
            barSubItem5.Caption = "&Help";
            barSubItem5.Id = 18;
            barSubItem5.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonHelp),
            new DevExpress.XtraBars.LinkPersistInfo(this.menuUpdatesCheck, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.menuUpdatesAll),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonNews, true)});
            barSubItem5.Name = "barSubItem5";
            // 
            // barButtonHelp
            // 
            this.barButtonHelp.Caption = "Help";
            this.barButtonHelp.Id = 34;
            this.barButtonHelp.Name = "barButtonHelp";
            this.barButtonHelp.ItemClick += this.OnBarButtonHelp;
            //
            // menuUpdatesCheck
            // 
            this.menuUpdatesCheck.Caption = "&Check for Updates";
            this.menuUpdatesCheck.Id = 19;
            this.menuUpdatesCheck.Name = "menuUpdatesCheck";
            this.menuUpdatesCheck.ItemClick += this.OnMenuUpdatesCheck;
            // 
            // menuUpdatesAll
            // 
            this.menuUpdatesAll.Caption = "Update &All";
            this.menuUpdatesAll.Id = 20;
            this.menuUpdatesAll.Name = "menuUpdatesAll";
            this.menuUpdatesAll.ItemClick += this.OnMenuUpdateAll;
            // 
            // barButtonNews
            // 
            this.barButtonNews.Caption = "What's new?";
            this.barButtonNews.Id = 33;
            this.barButtonNews.Name = "barButtonNews";
            this.barButtonNews.ItemClick += this.OnBarButtonNews;
            // 
            // RightToolStripPanel
            // 
            this.RightToolStripPanel.Location = new System.Drawing.Point(0, 0);
            this.RightToolStripPanel.Name = "RightToolStripPanel";
            this.RightToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.RightToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.RightToolStripPanel.Size = new System.Drawing.Size(0, 0);
            // 
            // leftPane
            // 
            this.leftPane.Dock = System.Windows.Forms.DockStyle.Left;
            this.leftPane.Location = new System.Drawing.Point(0, 20);
            this.leftPane.Name = "leftPane";
            this.leftPane.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.leftPane.Size = new System.Drawing.Size(501, 548);
            this.leftPane.TabIndex = 1;
            // 
            // BottomToolStripPanel
            // 
            this.BottomToolStripPanel.Location = new System.Drawing.Point(0, 0);
            this.BottomToolStripPanel.Name = "BottomToolStripPanel";
            this.BottomToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.BottomToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.BottomToolStripPanel.Size = new System.Drawing.Size(0, 0);
            // 
            // rightPane
            // 
            this.rightPane.AutoScroll = true;
            this.rightPane.AutoScrollMargin = new System.Drawing.Size(0, 40);
            this.rightPane.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rightPane.Location = new System.Drawing.Point(511, 20);
            this.rightPane.Name = "rightPane";
            this.rightPane.Padding = new System.Windows.Forms.Padding(0, 0, 5, 0);
            this.rightPane.Size = new System.Drawing.Size(537, 548);
            this.rightPane.TabIndex = 0;
            this.rightPane.Visible = false;
            // 
            // LeftToolStripPanel
            // 
            this.LeftToolStripPanel.Location = new System.Drawing.Point(0, 0);
            this.LeftToolStripPanel.Name = "LeftToolStripPanel";
            this.LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.LeftToolStripPanel.Size = new System.Drawing.Size(0, 0);
            // 
            // TopToolStripPanel
            // 
            this.TopToolStripPanel.Location = new System.Drawing.Point(0, 0);
            this.TopToolStripPanel.Name = "TopToolStripPanel";
            this.TopToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.TopToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.TopToolStripPanel.Size = new System.Drawing.Size(0, 0);
            // 
            // ContentPanel
            // 
            this.ContentPanel.Size = new System.Drawing.Size(150, 150);
            // 
            // splitterControl1
            // 
            this.splitterControl1.Location = new System.Drawing.Point(501, 20);
            this.splitterControl1.Name = "splitterControl1";
            this.splitterControl1.Size = new System.Drawing.Size(10, 548);
            this.splitterControl1.TabIndex = 2;
            this.splitterControl1.TabStop = false;
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar2});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barSubItem1,
            this.barSubItem2,
            barSubItem3,
            barSubItem4,
            this.menuFileExit,
            menuFileOptions,
            this.barSubItem6,
            skinDropDownButtonItem1,
            skinPaletteDropDownButtonItem1,
            this.menuViewAll,
            this.menuViewInstalled,
            barSubItem5,
            this.menuUpdatesCheck,
            this.menuUpdatesAll,
            this.menuLogin,
            this.barSubItemProduct,
            this.barButtonInstall,
            this.barButtonUninstall,
            this.barButtonUpdate,
            this.barButtonRun,
            this.barSubItemShortcuts,
            this.barButtonLinkDesktop,
            this.barButtonlinkStartMenu,
            this.barButtonChange,
            this.barButtonNews,
            this.barButtonHelp,
            this.barButtonAttach});
            this.barManager1.MainMenu = this.bar2;
            this.barManager1.MaxItemId = 36;
            // 
            // bar2
            // 
            this.bar2.BarName = "Main menu";
            this.bar2.DockCol = 0;
            this.bar2.DockRow = 0;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(barSubItem3),
            new DevExpress.XtraBars.LinkPersistInfo(barSubItem4),
            new DevExpress.XtraBars.LinkPersistInfo(this.barSubItemProduct),
            new DevExpress.XtraBars.LinkPersistInfo(barSubItem5),
            new DevExpress.XtraBars.LinkPersistInfo(this.menuLogin)});
            this.bar2.OptionsBar.AllowQuickCustomization = false;
            this.bar2.OptionsBar.DrawDragBorder = false;
            this.bar2.OptionsBar.UseWholeRow = true;
            this.bar2.Text = "Main menu";
            // 
            // barSubItemProduct
            // 
            this.barSubItemProduct.Caption = "&Product";
            this.barSubItemProduct.Id = 23;
            this.barSubItemProduct.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonInstall),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonUninstall),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonChange),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonUpdate),
            new DevExpress.XtraBars.LinkPersistInfo(this.barSubItemShortcuts),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonAttach, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonRun, true)});
            this.barSubItemProduct.Name = "barSubItemProduct";
            this.barSubItemProduct.Popup += this.OnBarSubItemProductPopup;
            // 
            // barButtonInstall
            // 
            this.barButtonInstall.Caption = "&Install";
            this.barButtonInstall.Id = 24;
            this.barButtonInstall.Name = "barButtonInstall";
            this.barButtonInstall.ItemClick += this.OnBarButtonInstall;
            // 
            // barButtonUninstall
            // 
            this.barButtonUninstall.Caption = "&Uninstall";
            this.barButtonUninstall.Id = 25;
            this.barButtonUninstall.Name = "barButtonUninstall";
            this.barButtonUninstall.ItemClick += this.OnBarButtonUninstall;
            // 
            // barButtonChange
            // 
            this.barButtonChange.Caption = "&Change";
            this.barButtonChange.Id = 32;
            this.barButtonChange.Name = "barButtonChange";
            this.barButtonChange.ItemClick += this.OnBarButtonChange;
            // 
            // barButtonUpdate
            // 
            this.barButtonUpdate.Caption = "U&pdate";
            this.barButtonUpdate.Id = 26;
            this.barButtonUpdate.Name = "barButtonUpdate";
            this.barButtonUpdate.ItemClick += this.OnBarButtonUpdate;
            // 
            // barSubItemShortcuts
            // 
            this.barSubItemShortcuts.Caption = "&Shortcuts";
            this.barSubItemShortcuts.Id = 28;
            this.barSubItemShortcuts.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonLinkDesktop),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonlinkStartMenu)});
            this.barSubItemShortcuts.Name = "barSubItemShortcuts";
            // 
            // barButtonLinkDesktop
            // 
            this.barButtonLinkDesktop.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.barButtonLinkDesktop.Caption = "&Desktop";
            this.barButtonLinkDesktop.Id = 29;
            this.barButtonLinkDesktop.Name = "barButtonLinkDesktop";
            this.barButtonLinkDesktop.ItemClick += this.OnBarButtonLinkDesktop;
            // 
            // barButtonlinkStartMenu
            // 
            this.barButtonlinkStartMenu.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
            this.barButtonlinkStartMenu.Caption = "&Start Menu";
            this.barButtonlinkStartMenu.Id = 30;
            this.barButtonlinkStartMenu.Name = "barButtonlinkStartMenu";
            this.barButtonlinkStartMenu.ItemClick += this.OnBarButtonlinkStartMenu;
            // 
            // barButtonAttach
            // 
            this.barButtonAttach.Caption = "&Attach...";
            this.barButtonAttach.Id = 35;
            this.barButtonAttach.Name = "barButtonAttach";
            this.barButtonAttach.ItemClick += this.OnBarButtonAttach;
            //
            // barButtonRun
            // 
            this.barButtonRun.Caption = "&Run";
            this.barButtonRun.Id = 27;
            this.barButtonRun.Name = "barButtonRun";
            this.barButtonRun.ItemClick += this.OnBarButtonRun;
            // 
            // menuLogin
            // 
            this.menuLogin.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.menuLogin.Caption = "Log In";
            this.menuLogin.Id = 22;
            this.menuLogin.Name = "menuLogin";
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(1048, 20);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 568);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(1048, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 20);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 548);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1048, 20);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 548);
            // 
            // barSubItem1
            // 
            this.barSubItem1.Caption = "&File";
            this.barSubItem1.Id = 1;
            this.barSubItem1.Name = "barSubItem1";
            // 
            // barSubItem2
            // 
            this.barSubItem2.Caption = "&View";
            this.barSubItem2.Id = 2;
            this.barSubItem2.Name = "barSubItem2";
            // 
            // openDialog
            // 
            this.openDialog.Filter = "TorneRen Archives|*.rac|All Files|*.*";
            this.openDialog.Multiselect = true;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1048, 568);
            this.Controls.Add(this.rightPane);
            this.Controls.Add(this.splitterControl1);
            this.Controls.Add(this.leftPane);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.IconOptions.Icon = global::welveren.Properties.Resources.glxdm;
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TorneRen Data & Maps";
            this.KeyDown += MainForm_KeyDown;
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
