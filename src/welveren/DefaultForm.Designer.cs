namespace welveren
{
	partial class DefaultForm
	{
		private global::System.ComponentModel.IContainer components = null;

		private global::DevExpress.XtraBars.Docking2010.Views.Tabbed.DocumentGroup documentGroup1;

		private global::DevExpress.XtraBars.Docking2010.Views.Tabbed.Document document1;

		private global::DevExpress.XtraBars.Docking2010.Views.Tabbed.DocumentGroup documentGroup2;

		private global::DevExpress.XtraBars.Docking2010.Views.Tabbed.Document document2;

		private global::DevExpress.XtraEditors.Repository.RepositoryItemProgressBar repositoryItemProgressBar1;

		private global::DevExpress.XtraEditors.Repository.RepositoryItemComboBox repComboDataset;

		private global::DevExpress.XtraEditors.Repository.RepositoryItemComboBox repComboTimeSeries;

		private global::DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repCheckView;

		private global::DevExpress.XtraEditors.Repository.RepositoryItemComboBox repComboSumLevel;

		private global::DevExpress.XtraEditors.Repository.RepositoryItemComboBox repComboGeoComp;

		private global::DevExpress.XtraEditors.Repository.RepositoryItemComboBox repComboCharIter;

		private global::DevExpress.XtraBars.BarManager barManager1;

		private global::DevExpress.XtraBars.Bar bar2;

		private global::DevExpress.XtraBars.BarSubItem barSubItem1;

		private global::DevExpress.XtraBars.BarButtonItem barButtonExport;

		private global::DevExpress.XtraBars.BarButtonItem barButtonSaveSelection;

		private global::DevExpress.XtraBars.BarButtonItem barButtonRestoreSelection;

		private global::DevExpress.XtraBars.BarButtonItem menuFileExit;

		private global::DevExpress.XtraBars.BarSubItem menuView;

		private global::DevExpress.XtraBars.BarButtonItem btnAreas;

		private global::DevExpress.XtraBars.BarButtonItem btnCounts;

		private global::DevExpress.XtraBars.BarButtonItem btnTable;

		private global::DevExpress.XtraBars.BarButtonItem btnMap;

		private global::DevExpress.XtraBars.BarButtonItem btnDetails;

		private global::DevExpress.XtraBars.BarButtonItem btnSummary;

		private global::DevExpress.XtraBars.BarButtonItem btnCorrelations;

		private global::DevExpress.XtraBars.BarButtonItem btnClustering;

		private global::DevExpress.XtraBars.BarButtonItem btnCharts;

		private global::DevExpress.XtraBars.BarButtonItem btnKeyDrivers;

		private global::DevExpress.XtraBars.SkinBarSubItem skinBarSubItem1;

		private global::DevExpress.XtraBars.SkinPaletteDropDownButtonItem skinPaletteDropDownButtonItem1;

		private global::DevExpress.XtraBars.BarSubItem barSubItem3;

		private global::DevExpress.XtraBars.BarButtonItem btnSelectAllGeos;

		private global::DevExpress.XtraBars.BarButtonItem btnSelectNoneGeos;

		private global::DevExpress.XtraBars.BarButtonItem btnInvertSelectionGeos;

		protected global::DevExpress.XtraBars.BarSubItem barSubItem4;

		private global::DevExpress.XtraBars.BarButtonItem barSelectAllCounts;

		private global::DevExpress.XtraBars.BarButtonItem barSelectNoneCounts;

		private global::DevExpress.XtraBars.BarButtonItem barInvertSelection;

		private global::DevExpress.XtraBars.BarButtonItem barDefaultSelection;

		private global::DevExpress.XtraBars.BarSubItem barSubItem8;

		private global::DevExpress.XtraBars.BarButtonItem barButtonAutoFilterRow;

		private global::DevExpress.XtraBars.BarButtonItem barButtonShowFindPanel;

		private global::DevExpress.XtraBars.BarSubItem barSubItem9;

		private global::DevExpress.XtraBars.BarButtonItem barButtonFindPanelModeFind;

		private global::DevExpress.XtraBars.BarButtonItem barButtonFindPanelModeFilter;

		private global::DevExpress.XtraBars.BarButtonItem barButtonCalcCol;

		private global::DevExpress.XtraBars.BarButtonItem barButtonSetSelection;

		private global::DevExpress.XtraBars.BarButtonItem menuToggleSparklines;

		private global::DevExpress.XtraBars.BarSubItem menuSparklineStyles;

		private global::DevExpress.XtraBars.BarButtonItem btnSparklineStyleArea;

		private global::DevExpress.XtraBars.BarButtonItem btnSparklineStyleLine;

		private global::DevExpress.XtraBars.BarButtonItem btnSparklineStyleBars;

		private global::DevExpress.XtraBars.BarSubItem menuMap;

		private global::DevExpress.XtraBars.BarButtonItem btnSelectionModeToggle;

		private global::DevExpress.XtraBars.BarButtonItem btnSelectionModeRadius;

		private global::DevExpress.XtraBars.BarButtonItem btnSelectionModeBounds;

		private global::DevExpress.XtraBars.BarButtonItem barSelectionToolRadius;

		private global::DevExpress.XtraBars.BarButtonItem barSelectionToolBounds;

		private global::DevExpress.XtraBars.BarButtonItem barThematicMap;

		private global::DevExpress.XtraBars.BarButtonItem btnFindAddress;

		private global::DevExpress.XtraBars.BarButtonItem btnClearMarkers;

		private global::DevExpress.XtraBars.BarButtonItem btnMapImages;

		private global::DevExpress.XtraBars.BarSubItem barSubItem6;

		private global::DevExpress.XtraBars.BarButtonItem btnOptions;

		private global::DevExpress.XtraBars.BarButtonItem btnInstaller;

		private global::DevExpress.XtraBars.BarButtonItem btnCustomize;

		private global::DevExpress.XtraBars.BarButtonItem btnResetLayout;

		private global::DevExpress.XtraBars.BarSubItem barSubItem7;

		private global::DevExpress.XtraBars.BarButtonItem btnViewHelp;

		private global::DevExpress.XtraBars.BarButtonItem btnQuickTour;

		private global::DevExpress.XtraBars.BarButtonItem btnAbout;

		private global::DevExpress.XtraBars.Bar bar3;

		private global::DevExpress.XtraBars.BarStaticItem statusText;

		private global::DevExpress.XtraBars.BarStaticItem taskName;

		private global::DevExpress.XtraBars.BarEditItem barProgress;

		private global::DevExpress.XtraBars.BarButtonItem barButtonCancel;

		private global::DevExpress.XtraBars.BarStaticItem barFiller;

		private global::DevExpress.XtraBars.Bar barMap;

		private global::DevExpress.XtraBars.Bar barView;

		private global::DevExpress.XtraBars.Bar barSumLev;

		private global::DevExpress.XtraBars.BarEditItem barComboDataset;

		private global::DevExpress.XtraBars.BarEditItem barComboTimeSeries;

		private global::DevExpress.XtraBars.BarEditItem barCheckView;

		private global::DevExpress.XtraBars.BarEditItem barComboSumLevel;

		private global::DevExpress.XtraBars.BarEditItem barComboGeoComp;

		private global::DevExpress.XtraBars.BarEditItem barComboCharIter;

		private global::DevExpress.XtraBars.Bar barData;

		private global::DevExpress.XtraBars.BarButtonItem btnToggleSparklines;

		private global::DevExpress.XtraBars.PopupMenu popupMenu1;

		private global::DevExpress.XtraBars.BarDockControl barDockControlTop;

		private global::DevExpress.XtraBars.BarDockControl barDockControlBottom;

		private global::DevExpress.XtraBars.BarDockControl barDockControlLeft;

		private global::DevExpress.XtraBars.BarDockControl barDockControlRight;

		private global::DevExpress.XtraBars.BarButtonItem barButtonItem1;

		private global::DevExpress.XtraBars.Docking2010.DocumentManager documentManager1;

		private global::DevExpress.Utils.DefaultToolTipController defaultToolTipController1;

		private global::DevExpress.XtraBars.Docking.ControlContainer dockPanel2_Container;

		private global::Lanvedor.Reports.GeoPane geoPane;

		private global::DevExpress.XtraBars.Docking.ControlContainer dockPanel3_Container;

		private global::DevExpress.XtraEditors.PanelControl panelControl2;

		private global::welveren.Controls.CountsPane countsPane;

		private global::DevExpress.XtraBars.Docking.ControlContainer controlContainer3;

		private global::welveren.Controls.GeoDetailsPane geoDetailsPane;

		private global::DevExpress.XtraBars.Docking.ControlContainer controlContainer4;

		private global::welveren.Controls.SummaryPane summaryPane;

		private global::DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container;

		private global::welveren.Controls.ChartPane chartPane;

		private global::DevExpress.XtraEditors.XtraUserControl xtraUserControl1;

		private global::DevExpress.XtraBars.Docking.ControlContainer controlContainer1;

		private global::welveren.Controls.DataPane dataPane;

		private global::DevExpress.XtraBars.Docking.ControlContainer controlContainer2;

		private global::welveren.Controls.MapPane mapPane;

		private global::DevExpress.XtraBars.Docking.ControlContainer controlContainer5;

		private global::welveren.Controls.CorrelationsPane correlationsPane1;

		private global::DevExpress.XtraBars.Docking.ControlContainer dockPanel4_Container;

		private global::welveren.Controls.ClusteringPane clusteringPane1;

		private global::DevExpress.XtraBars.Docking.ControlContainer controlContainer6;

		private global::welveren.Controls.KeyDriversPane keyDriversPane1;

		private global::DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView tabbedView1;

		private global::welveren.Controls.NotificationPanel notificationPanel;

		private global::DevExpress.XtraBars.Docking.DockManager dockManager1;

		private global::DevExpress.XtraBars.Docking.DockPanel dockPanelKeyDrivers;

		private global::DevExpress.XtraBars.Docking.DockPanel dockPanel1;

		private global::DevExpress.XtraBars.Docking.DockPanel dockPanelDetails;

		private global::DevExpress.XtraBars.Docking.DockPanel dockPanelSummary;

		private global::DevExpress.XtraBars.Docking.DockPanel dockPanelCorrelations;

		private global::DevExpress.XtraBars.Docking.DockPanel dockPanelClustering;

		private global::DevExpress.XtraBars.Docking.DockPanel panelContainer1;

		private global::DevExpress.XtraBars.Docking.DockPanel dockPanelAreas;

		private global::DevExpress.XtraBars.Docking.DockPanel dockPanelCounts;

		private global::DevExpress.XtraBars.Docking.DockPanel dockPanel3;

		private global::DevExpress.XtraBars.Docking.DockPanel dockPanelCharts;

		private global::DevExpress.XtraBars.Docking.DockPanel dockPanelMap;

		private global::DevExpress.XtraBars.Docking.DockPanel dockPanelTable;

		private global::DevExpress.Utils.ToolTipController toolTipController1;

		private global::DevExpress.XtraBars.Docking.DockPanel panelContainer2;

		private global::DevExpress.XtraBars.ToolbarForm.ToolbarFormControl toolbarFormControl1;

		private global::DevExpress.XtraBars.ToolbarForm.ToolbarFormManager toolbarFormManager1;

		private global::DevExpress.XtraBars.BarDockControl barDockControl1;

		private global::DevExpress.XtraBars.BarDockControl barDockControl2;

		private global::DevExpress.XtraBars.BarDockControl barDockControl3;

		private global::DevExpress.XtraBars.BarDockControl barDockControl4;

		private global::DevExpress.XtraEditors.XtraSaveFileDialog saveDialog;

		private global::DevExpress.XtraEditors.XtraOpenFileDialog openDialog;

		private global::DevExpress.XtraEditors.XtraSaveFileDialog exportDialog;

		private global::DevExpress.XtraBars.Docking.DockPanel dockPanel2;

		private void InitializeComponent()
		{
			components = new global::System.ComponentModel.Container();
			global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(welveren.DefaultForm));
			global::DevExpress.XtraBars.Docking2010.Views.Tabbed.DockingContainer dockingContainer = new global::DevExpress.XtraBars.Docking2010.Views.Tabbed.DockingContainer();
			global::DevExpress.XtraBars.Docking2010.Views.Tabbed.DockingContainer dockingContainer2 = new global::DevExpress.XtraBars.Docking2010.Views.Tabbed.DockingContainer();
			documentGroup1 = new global::DevExpress.XtraBars.Docking2010.Views.Tabbed.DocumentGroup(components);
			document1 = new global::DevExpress.XtraBars.Docking2010.Views.Tabbed.Document(components);
			documentGroup2 = new global::DevExpress.XtraBars.Docking2010.Views.Tabbed.DocumentGroup(components);
			document2 = new global::DevExpress.XtraBars.Docking2010.Views.Tabbed.Document(components);
			repositoryItemProgressBar1 = new global::DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
			repComboDataset = new global::DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			repComboTimeSeries = new global::DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			repCheckView = new global::DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			repComboSumLevel = new global::DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			repComboGeoComp = new global::DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			repComboCharIter = new global::DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			barManager1 = new global::DevExpress.XtraBars.BarManager(components);
			bar2 = new global::DevExpress.XtraBars.Bar();
			barSubItem1 = new global::DevExpress.XtraBars.BarSubItem();
			barButtonExport = new global::DevExpress.XtraBars.BarButtonItem();
			barButtonSaveSelection = new global::DevExpress.XtraBars.BarButtonItem();
			barButtonRestoreSelection = new global::DevExpress.XtraBars.BarButtonItem();
			menuFileExit = new global::DevExpress.XtraBars.BarButtonItem();
			menuView = new global::DevExpress.XtraBars.BarSubItem();
			btnAreas = new global::DevExpress.XtraBars.BarButtonItem();
			btnCounts = new global::DevExpress.XtraBars.BarButtonItem();
			btnTable = new global::DevExpress.XtraBars.BarButtonItem();
			btnMap = new global::DevExpress.XtraBars.BarButtonItem();
			btnDetails = new global::DevExpress.XtraBars.BarButtonItem();
			btnSummary = new global::DevExpress.XtraBars.BarButtonItem();
			btnCorrelations = new global::DevExpress.XtraBars.BarButtonItem();
			btnClustering = new global::DevExpress.XtraBars.BarButtonItem();
			btnCharts = new global::DevExpress.XtraBars.BarButtonItem();
			btnKeyDrivers = new global::DevExpress.XtraBars.BarButtonItem();
			skinBarSubItem1 = new global::DevExpress.XtraBars.SkinBarSubItem();
			skinPaletteDropDownButtonItem1 = new global::DevExpress.XtraBars.SkinPaletteDropDownButtonItem();
			barSubItem3 = new global::DevExpress.XtraBars.BarSubItem();
			btnSelectAllGeos = new global::DevExpress.XtraBars.BarButtonItem();
			btnSelectNoneGeos = new global::DevExpress.XtraBars.BarButtonItem();
			btnInvertSelectionGeos = new global::DevExpress.XtraBars.BarButtonItem();
			barSubItem4 = new global::DevExpress.XtraBars.BarSubItem();
			barSelectAllCounts = new global::DevExpress.XtraBars.BarButtonItem();
			barSelectNoneCounts = new global::DevExpress.XtraBars.BarButtonItem();
			barInvertSelection = new global::DevExpress.XtraBars.BarButtonItem();
			barDefaultSelection = new global::DevExpress.XtraBars.BarButtonItem();
			barSubItem8 = new global::DevExpress.XtraBars.BarSubItem();
			barButtonAutoFilterRow = new global::DevExpress.XtraBars.BarButtonItem();
			barButtonShowFindPanel = new global::DevExpress.XtraBars.BarButtonItem();
			barSubItem9 = new global::DevExpress.XtraBars.BarSubItem();
			barButtonFindPanelModeFind = new global::DevExpress.XtraBars.BarButtonItem();
			barButtonFindPanelModeFilter = new global::DevExpress.XtraBars.BarButtonItem();
			barButtonCalcCol = new global::DevExpress.XtraBars.BarButtonItem();
			barButtonSetSelection = new global::DevExpress.XtraBars.BarButtonItem();
			menuToggleSparklines = new global::DevExpress.XtraBars.BarButtonItem();
			menuSparklineStyles = new global::DevExpress.XtraBars.BarSubItem();
			btnSparklineStyleArea = new global::DevExpress.XtraBars.BarButtonItem();
			btnSparklineStyleLine = new global::DevExpress.XtraBars.BarButtonItem();
			btnSparklineStyleBars = new global::DevExpress.XtraBars.BarButtonItem();
			menuMap = new global::DevExpress.XtraBars.BarSubItem();
			btnSelectionModeToggle = new global::DevExpress.XtraBars.BarButtonItem();
			btnSelectionModeRadius = new global::DevExpress.XtraBars.BarButtonItem();
			btnSelectionModeBounds = new global::DevExpress.XtraBars.BarButtonItem();
			barSelectionToolRadius = new global::DevExpress.XtraBars.BarButtonItem();
			barSelectionToolBounds = new global::DevExpress.XtraBars.BarButtonItem();
			barThematicMap = new global::DevExpress.XtraBars.BarButtonItem();
			btnFindAddress = new global::DevExpress.XtraBars.BarButtonItem();
			btnClearMarkers = new global::DevExpress.XtraBars.BarButtonItem();
			btnMapImages = new global::DevExpress.XtraBars.BarButtonItem();
			barSubItem6 = new global::DevExpress.XtraBars.BarSubItem();
			btnOptions = new global::DevExpress.XtraBars.BarButtonItem();
			btnInstaller = new global::DevExpress.XtraBars.BarButtonItem();
			btnCustomize = new global::DevExpress.XtraBars.BarButtonItem();
			btnResetLayout = new global::DevExpress.XtraBars.BarButtonItem();
			barSubItem7 = new global::DevExpress.XtraBars.BarSubItem();
			btnViewHelp = new global::DevExpress.XtraBars.BarButtonItem();
			btnQuickTour = new global::DevExpress.XtraBars.BarButtonItem();
			btnAbout = new global::DevExpress.XtraBars.BarButtonItem();
			bar3 = new global::DevExpress.XtraBars.Bar();
			statusText = new global::DevExpress.XtraBars.BarStaticItem();
			taskName = new global::DevExpress.XtraBars.BarStaticItem();
			barProgress = new global::DevExpress.XtraBars.BarEditItem();
			barButtonCancel = new global::DevExpress.XtraBars.BarButtonItem();
			barFiller = new global::DevExpress.XtraBars.BarStaticItem();
			barMap = new global::DevExpress.XtraBars.Bar();
			barView = new global::DevExpress.XtraBars.Bar();
			barSumLev = new global::DevExpress.XtraBars.Bar();
			barComboDataset = new global::DevExpress.XtraBars.BarEditItem();
			barComboTimeSeries = new global::DevExpress.XtraBars.BarEditItem();
			barCheckView = new global::DevExpress.XtraBars.BarEditItem();
			barComboSumLevel = new global::DevExpress.XtraBars.BarEditItem();
			barComboGeoComp = new global::DevExpress.XtraBars.BarEditItem();
			barComboCharIter = new global::DevExpress.XtraBars.BarEditItem();
			barData = new global::DevExpress.XtraBars.Bar();
			btnToggleSparklines = new global::DevExpress.XtraBars.BarButtonItem();
			popupMenu1 = new global::DevExpress.XtraBars.PopupMenu(components);
			barDockControlTop = new global::DevExpress.XtraBars.BarDockControl();
			barDockControlBottom = new global::DevExpress.XtraBars.BarDockControl();
			barDockControlLeft = new global::DevExpress.XtraBars.BarDockControl();
			barDockControlRight = new global::DevExpress.XtraBars.BarDockControl();
			barButtonItem1 = new global::DevExpress.XtraBars.BarButtonItem();
			documentManager1 = new global::DevExpress.XtraBars.Docking2010.DocumentManager(components);
			defaultToolTipController1 = new global::DevExpress.Utils.DefaultToolTipController(components);
			dockPanel2_Container = new global::DevExpress.XtraBars.Docking.ControlContainer();
			geoPane = new global::Lanvedor.Reports.GeoPane();
			dockPanel3_Container = new global::DevExpress.XtraBars.Docking.ControlContainer();
			panelControl2 = new global::DevExpress.XtraEditors.PanelControl();
			countsPane = new global::welveren.Controls.CountsPane();
			controlContainer3 = new global::DevExpress.XtraBars.Docking.ControlContainer();
			geoDetailsPane = new global::welveren.Controls.GeoDetailsPane();
			controlContainer4 = new global::DevExpress.XtraBars.Docking.ControlContainer();
			summaryPane = new global::welveren.Controls.SummaryPane();
			dockPanel1_Container = new global::DevExpress.XtraBars.Docking.ControlContainer();
			chartPane = new global::welveren.Controls.ChartPane();
			xtraUserControl1 = new global::DevExpress.XtraEditors.XtraUserControl();
			controlContainer1 = new global::DevExpress.XtraBars.Docking.ControlContainer();
			dataPane = new global::welveren.Controls.DataPane();
			controlContainer2 = new global::DevExpress.XtraBars.Docking.ControlContainer();
			mapPane = new global::welveren.Controls.MapPane();
			controlContainer5 = new global::DevExpress.XtraBars.Docking.ControlContainer();
			correlationsPane1 = new global::welveren.Controls.CorrelationsPane();
			dockPanel4_Container = new global::DevExpress.XtraBars.Docking.ControlContainer();
			clusteringPane1 = new global::welveren.Controls.ClusteringPane();
			controlContainer6 = new global::DevExpress.XtraBars.Docking.ControlContainer();
			keyDriversPane1 = new global::welveren.Controls.KeyDriversPane();
			tabbedView1 = new global::DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView(components);
			notificationPanel = new global::welveren.Controls.NotificationPanel();
			dockManager1 = new global::DevExpress.XtraBars.Docking.DockManager(components);
			dockPanelKeyDrivers = new global::DevExpress.XtraBars.Docking.DockPanel();
			dockPanel1 = new global::DevExpress.XtraBars.Docking.DockPanel();
			dockPanelDetails = new global::DevExpress.XtraBars.Docking.DockPanel();
			dockPanelSummary = new global::DevExpress.XtraBars.Docking.DockPanel();
			dockPanelCorrelations = new global::DevExpress.XtraBars.Docking.DockPanel();
			dockPanelClustering = new global::DevExpress.XtraBars.Docking.DockPanel();
			panelContainer1 = new global::DevExpress.XtraBars.Docking.DockPanel();
			dockPanelAreas = new global::DevExpress.XtraBars.Docking.DockPanel();
			dockPanelCounts = new global::DevExpress.XtraBars.Docking.DockPanel();
			dockPanel3 = new global::DevExpress.XtraBars.Docking.DockPanel();
			dockPanelCharts = new global::DevExpress.XtraBars.Docking.DockPanel();
			dockPanelMap = new global::DevExpress.XtraBars.Docking.DockPanel();
			dockPanelTable = new global::DevExpress.XtraBars.Docking.DockPanel();
			toolTipController1 = new global::DevExpress.Utils.ToolTipController(components);
			panelContainer2 = new global::DevExpress.XtraBars.Docking.DockPanel();
			toolbarFormControl1 = new global::DevExpress.XtraBars.ToolbarForm.ToolbarFormControl();
			toolbarFormManager1 = new global::DevExpress.XtraBars.ToolbarForm.ToolbarFormManager(components);
			barDockControl1 = new global::DevExpress.XtraBars.BarDockControl();
			barDockControl2 = new global::DevExpress.XtraBars.BarDockControl();
			barDockControl3 = new global::DevExpress.XtraBars.BarDockControl();
			barDockControl4 = new global::DevExpress.XtraBars.BarDockControl();
			saveDialog = new global::DevExpress.XtraEditors.XtraSaveFileDialog(components);
			openDialog = new global::DevExpress.XtraEditors.XtraOpenFileDialog(components);
			exportDialog = new global::DevExpress.XtraEditors.XtraSaveFileDialog(components);
			dockPanel2 = new global::DevExpress.XtraBars.Docking.DockPanel();
			((global::System.ComponentModel.ISupportInitialize)documentGroup1).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)document1).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)documentGroup2).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)document2).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)repositoryItemProgressBar1).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)repComboDataset).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)repComboTimeSeries).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)repCheckView).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)repComboSumLevel).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)repComboGeoComp).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)repComboCharIter).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)barManager1).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)popupMenu1).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)documentManager1).BeginInit();
			((global::System.Windows.Forms.Control)dockPanel2_Container).SuspendLayout();
			((global::System.Windows.Forms.Control)dockPanel3_Container).SuspendLayout();
			((global::System.ComponentModel.ISupportInitialize)panelControl2).BeginInit();
			((global::System.Windows.Forms.Control)panelControl2).SuspendLayout();
			((global::System.Windows.Forms.Control)controlContainer3).SuspendLayout();
			((global::System.Windows.Forms.Control)controlContainer4).SuspendLayout();
			((global::System.Windows.Forms.Control)dockPanel1_Container).SuspendLayout();
			((global::System.Windows.Forms.Control)controlContainer1).SuspendLayout();
			((global::System.Windows.Forms.Control)controlContainer2).SuspendLayout();
			((global::System.Windows.Forms.Control)controlContainer5).SuspendLayout();
			((global::System.Windows.Forms.Control)dockPanel4_Container).SuspendLayout();
			((global::System.Windows.Forms.Control)controlContainer6).SuspendLayout();
			((global::System.ComponentModel.ISupportInitialize)tabbedView1).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)notificationPanel).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)dockManager1).BeginInit();
			((global::System.Windows.Forms.Control)dockPanelKeyDrivers).SuspendLayout();
			((global::System.Windows.Forms.Control)dockPanel1).SuspendLayout();
			((global::System.Windows.Forms.Control)dockPanelDetails).SuspendLayout();
			((global::System.Windows.Forms.Control)dockPanelSummary).SuspendLayout();
			((global::System.Windows.Forms.Control)dockPanelCorrelations).SuspendLayout();
			((global::System.Windows.Forms.Control)dockPanelClustering).SuspendLayout();
			((global::System.Windows.Forms.Control)panelContainer1).SuspendLayout();
			((global::System.Windows.Forms.Control)dockPanelAreas).SuspendLayout();
			((global::System.Windows.Forms.Control)dockPanelCounts).SuspendLayout();
			((global::System.Windows.Forms.Control)dockPanel3).SuspendLayout();
			((global::System.Windows.Forms.Control)dockPanelCharts).SuspendLayout();
			((global::System.Windows.Forms.Control)dockPanelMap).SuspendLayout();
			((global::System.Windows.Forms.Control)dockPanelTable).SuspendLayout();
			((global::System.ComponentModel.ISupportInitialize)toolbarFormControl1).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)toolbarFormManager1).BeginInit();
			SuspendLayout();
			documentGroup1.Items.AddRange(new global::DevExpress.XtraBars.Docking2010.Views.Tabbed.Document[1] { document1 });
			document1.Caption = "Data";
			document1.ControlName = "dockPanelTable";
			document1.FloatLocation = new global::System.Drawing.Point(607, 191);
			document1.FloatSize = new global::System.Drawing.Size(420, 403);
			document1.Properties.AllowClose = global::DevExpress.Utils.DefaultBoolean.True;
			document1.Properties.AllowFloat = global::DevExpress.Utils.DefaultBoolean.True;
			document1.Properties.AllowFloatOnDoubleClick = global::DevExpress.Utils.DefaultBoolean.False;
			documentGroup2.Items.AddRange(new global::DevExpress.XtraBars.Docking2010.Views.Tabbed.Document[1] { document2 });
			document2.Caption = "Map";
			document2.ControlName = "dockPanelMap";
			document2.FloatLocation = new global::System.Drawing.Point(1268, 320);
			document2.FloatSize = new global::System.Drawing.Size(449, 403);
			document2.Properties.AllowClose = global::DevExpress.Utils.DefaultBoolean.True;
			document2.Properties.AllowFloat = global::DevExpress.Utils.DefaultBoolean.True;
			document2.Properties.AllowFloatOnDoubleClick = global::DevExpress.Utils.DefaultBoolean.False;
			repositoryItemProgressBar1.Name = "repositoryItemProgressBar1";
			repComboDataset.AutoHeight = false;
			repComboDataset.Buttons.AddRange(new global::DevExpress.XtraEditors.Controls.EditorButton[1]
			{
				new global::DevExpress.XtraEditors.Controls.EditorButton(global::DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
			});
			repComboDataset.Name = "repComboDataset";
			repComboDataset.TextEditStyle = global::DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			repComboTimeSeries.AutoHeight = false;
			repComboTimeSeries.Buttons.AddRange(new global::DevExpress.XtraEditors.Controls.EditorButton[1]
			{
				new global::DevExpress.XtraEditors.Controls.EditorButton(global::DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
			});
			repComboTimeSeries.Name = "repComboTimeSeries";
			repComboTimeSeries.TextEditStyle = global::DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			repCheckView.AutoHeight = false;
			repCheckView.Name = "repCheckView";
			repComboSumLevel.AutoComplete = false;
			repComboSumLevel.AutoHeight = false;
			repComboSumLevel.Buttons.AddRange(new global::DevExpress.XtraEditors.Controls.EditorButton[1]
			{
				new global::DevExpress.XtraEditors.Controls.EditorButton(global::DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
			});
			repComboSumLevel.DropDownRows = 20;
			repComboSumLevel.Name = "repComboSumLevel";
			repComboSumLevel.TextEditStyle = global::DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			repComboGeoComp.AutoComplete = false;
			repComboGeoComp.AutoHeight = false;
			repComboGeoComp.Buttons.AddRange(new global::DevExpress.XtraEditors.Controls.EditorButton[1]
			{
				new global::DevExpress.XtraEditors.Controls.EditorButton(global::DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
			});
			repComboGeoComp.DropDownRows = 20;
			repComboGeoComp.Name = "repComboGeoComp";
			repComboGeoComp.TextEditStyle = global::DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			repComboCharIter.AutoHeight = false;
			repComboCharIter.Buttons.AddRange(new global::DevExpress.XtraEditors.Controls.EditorButton[1]
			{
				new global::DevExpress.XtraEditors.Controls.EditorButton(global::DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
			});
			repComboCharIter.DropDownRows = 20;
			repComboCharIter.Name = "repComboCharIter";
			repComboCharIter.TextEditStyle = global::DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			barManager1.Bars.AddRange(new global::DevExpress.XtraBars.Bar[6] { bar2, bar3, barMap, barView, barSumLev, barData });
			barManager1.Categories.AddRange(new global::DevExpress.XtraBars.BarManagerCategory[7]
			{
				new global::DevExpress.XtraBars.BarManagerCategory("Miscellaneous", new global::System.Guid("d12c013d-5526-4f21-9a36-b21bbbb5042f")),
				new global::DevExpress.XtraBars.BarManagerCategory("Map", new global::System.Guid("7f1bd9a6-ba92-40e4-9ad1-8ef654dff1b0")),
				new global::DevExpress.XtraBars.BarManagerCategory("File", new global::System.Guid("f618d160-f66a-4494-8b40-053511383c73")),
				new global::DevExpress.XtraBars.BarManagerCategory("View", new global::System.Guid("67eaa649-d6fd-4fbb-a4cf-6d70d27e4487")),
				new global::DevExpress.XtraBars.BarManagerCategory("Geographies", new global::System.Guid("30eb3a67-9b52-46f6-b8fc-dda8aec46459")),
				new global::DevExpress.XtraBars.BarManagerCategory("Counts", new global::System.Guid("c3328766-ac4f-4ea8-b297-e7a0f60714e0")),
				new global::DevExpress.XtraBars.BarManagerCategory("__hidden", new global::System.Guid("e4ec5920-c1a0-4998-b6be-ba0e4d8d15d0"), false)
			});
			barManager1.DockControls.Add(barDockControlTop);
			barManager1.DockControls.Add(barDockControlBottom);
			barManager1.DockControls.Add(barDockControlLeft);
			barManager1.DockControls.Add(barDockControlRight);
			barManager1.Form = this;
			barManager1.Items.AddRange(new global::DevExpress.XtraBars.BarItem[72]
			{
				btnAreas,
				btnCounts,
				menuFileExit,
				barButtonExport,
				btnTable,
				btnMap,
				btnDetails,
				btnCharts,
				btnViewHelp,
				btnAbout,
				btnSelectAllGeos,
				btnSelectNoneGeos,
				btnSelectionModeToggle,
				btnSelectionModeRadius,
				btnSelectionModeBounds,
				btnInvertSelectionGeos,
				barSelectAllCounts,
				barSelectNoneCounts,
				barInvertSelection,
				barSelectionToolRadius,
				barSelectionToolBounds,
				barThematicMap,
				barDefaultSelection,
				btnOptions,
				statusText,
				barProgress,
				barButtonCancel,
				barFiller,
				barSubItem1,
				menuView,
				barSubItem3,
				barSubItem4,
				menuMap,
				barSubItem6,
				barSubItem7,
				btnCustomize,
				skinBarSubItem1,
				skinPaletteDropDownButtonItem1,
				barComboDataset,
				barCheckView,
				barComboSumLevel,
				barComboGeoComp,
				barComboCharIter,
				btnMapImages,
				barComboTimeSeries,
				barButtonSaveSelection,
				barButtonRestoreSelection,
				btnSummary,
				btnInstaller,
				btnQuickTour,
				barButtonCalcCol,
				barButtonShowFindPanel,
				barButtonFindPanelModeFind,
				barButtonFindPanelModeFilter,
				barButtonAutoFilterRow,
				barButtonSetSelection,
				barSubItem8,
				barSubItem9,
				btnToggleSparklines,
				barButtonItem1,
				menuSparklineStyles,
				btnSparklineStyleArea,
				btnSparklineStyleLine,
				btnSparklineStyleBars,
				menuToggleSparklines,
				btnFindAddress,
				btnResetLayout,
				btnCorrelations,
				btnClustering,
				btnClearMarkers,
				taskName,
				btnKeyDrivers
			});
			barManager1.MainMenu = bar2;
			barManager1.MaxItemId = 107;
			barManager1.StatusBar = bar3;
			barManager1.StartCustomization += OnStartCustomization;
			barManager1.HighlightedLinkChanged += OnHighlightedLinkChanged;
			bar2.BarName = "Main menu";
			bar2.CanDockStyle = global::DevExpress.XtraBars.BarCanDockStyle.Top;
			bar2.DockCol = 0;
			bar2.DockRow = 0;
			bar2.DockStyle = global::DevExpress.XtraBars.BarDockStyle.Top;
			bar2.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[8]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(barSubItem1),
				new global::DevExpress.XtraBars.LinkPersistInfo(menuView),
				new global::DevExpress.XtraBars.LinkPersistInfo(barSubItem3),
				new global::DevExpress.XtraBars.LinkPersistInfo(barSubItem4),
				new global::DevExpress.XtraBars.LinkPersistInfo(barSubItem8),
				new global::DevExpress.XtraBars.LinkPersistInfo(menuMap),
				new global::DevExpress.XtraBars.LinkPersistInfo(barSubItem6),
				new global::DevExpress.XtraBars.LinkPersistInfo(barSubItem7)
			});
			bar2.OptionsBar.AllowQuickCustomization = false;
			bar2.OptionsBar.DrawDragBorder = false;
			bar2.OptionsBar.MultiLine = true;
			bar2.OptionsBar.UseWholeRow = true;
			bar2.Text = "Main menu";
			barSubItem1.Caption = "&File";
			barSubItem1.Id = 57;
			barSubItem1.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[4]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(barButtonExport),
				new global::DevExpress.XtraBars.LinkPersistInfo(barButtonSaveSelection, true),
				new global::DevExpress.XtraBars.LinkPersistInfo(barButtonRestoreSelection),
				new global::DevExpress.XtraBars.LinkPersistInfo(menuFileExit, true)
			});
			barSubItem1.Name = "barSubItem1";
			barButtonExport.Caption = "Export";
			barButtonExport.Hint = "Saves currently displayed data as a CSV, DBF, or Shapefile.";
			barButtonExport.Id = 14;
			barButtonExport.Name = "barButtonExport";
			barButtonExport.ShortcutKeyDisplayString = "Ctrl+E";
			barButtonExport.ItemClick += OnExport;
			barButtonSaveSelection.Caption = "Save Selection";
			barButtonSaveSelection.Hint = "Save your current selection of both geographies and variables to a single file (.sel). Perfect for saving complex analytical setups for later use.";
			barButtonSaveSelection.Id = 78;
			barButtonSaveSelection.Name = "barButtonSaveSelection";
			barButtonSaveSelection.ShortcutKeyDisplayString = "Ctrl+S";
			barButtonRestoreSelection.Caption = "Restore Selection";
			barButtonRestoreSelection.Hint = "Load a previously saved selection file (.sel). You can choose to restore just the geographies, just the variables, or both, giving you maximum flexibility.";
			barButtonRestoreSelection.Id = 79;
			barButtonRestoreSelection.Name = "barButtonRestoreSelection";
			barButtonRestoreSelection.ShortcutKeyDisplayString = "Ctrl+O";
			menuFileExit.Caption = "E&xit";
			menuFileExit.Hint = "Closes the window";
			menuFileExit.Id = 6;
			menuFileExit.Name = "menuFileExit";
			menuFileExit.ItemClick += OnFileExit;
			menuView.Caption = "&View";
			menuView.Id = 58;
			menuView.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[12]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(btnAreas),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnCounts),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnTable),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnMap),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnDetails),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnSummary),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnCorrelations),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnClustering),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnCharts),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnKeyDrivers),
				new global::DevExpress.XtraBars.LinkPersistInfo(skinBarSubItem1, true),
				new global::DevExpress.XtraBars.LinkPersistInfo(skinPaletteDropDownButtonItem1)
			});
			menuView.Name = "menuView";
			btnAreas.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnAreas.Caption = "Areas";
			btnAreas.Hint = "Shows or hides the Areas panel";
			btnAreas.Id = 1;
			btnAreas.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnAreas.ImageOptions.SvgImage");
			btnAreas.Name = "btnAreas";
			btnAreas.ShortcutKeyDisplayString = "F2";
			btnAreas.ItemClick += OnUIElemButtonClick;
			btnCounts.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnCounts.Caption = "Counts";
			btnCounts.Hint = "Shows or hides the Counts panel";
			btnCounts.Id = 2;
			btnCounts.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnCounts.ImageOptions.SvgImage");
			btnCounts.Name = "btnCounts";
			btnCounts.ShortcutKeyDisplayString = "F3";
			btnCounts.ItemClick += OnUIElemButtonClick;
			btnTable.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnTable.Caption = "Table View";
			btnTable.Hint = "Shows or hides the Table view";
			btnTable.Id = 18;
			btnTable.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnTable.ImageOptions.SvgImage");
			btnTable.Name = "btnTable";
			btnTable.ShortcutKeyDisplayString = "F4";
			btnTable.ItemClick += OnUIElemButtonClick;
			btnMap.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnMap.Caption = "Map View";
			btnMap.Hint = "Shows or hides the Map view";
			btnMap.Id = 17;
			btnMap.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnMap.ImageOptions.SvgImage");
			btnMap.Name = "btnMap";
			btnMap.ShortcutKeyDisplayString = "F5";
			btnMap.ItemClick += OnUIElemButtonClick;
			btnDetails.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnDetails.Caption = "Area Details";
			btnDetails.Hint = "Shows or hides the Details panel";
			btnDetails.Id = 41;
			btnDetails.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnDetails.ImageOptions.SvgImage");
			btnDetails.Name = "btnDetails";
			btnDetails.ShortcutKeyDisplayString = "F6";
			btnDetails.ItemClick += OnUIElemButtonClick;
			btnSummary.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnSummary.Caption = "Summary";
			btnSummary.Hint = "Shows or hides the Summary panel";
			btnSummary.Id = 80;
			btnSummary.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnSummary.ImageOptions.SvgImage");
			btnSummary.Name = "btnSummary";
			btnSummary.ShortcutKeyDisplayString = "F7";
			btnSummary.ItemClick += OnUIElemButtonClick;
			btnCorrelations.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnCorrelations.Caption = "Correlations";
			btnCorrelations.Hint = "Show or hide the Correlations panel. Use it to calculate and analyze the statistical relationship between multiple numeric variables.";
			btnCorrelations.Id = 102;
			btnCorrelations.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnCorrelations.ImageOptions.SvgImage");
			btnCorrelations.Name = "btnCorrelations";
			btnCorrelations.ShortcutKeyDisplayString = "F8";
			btnCorrelations.ItemClick += OnUIElemButtonClick;
			btnClustering.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnClustering.Caption = "Clustering";
			btnClustering.Hint = "Show or hide the Clustering panel. Use it to segment your selected geographies into distinct groups based on multiple data variables.";
			btnClustering.Id = 103;
			btnClustering.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnClustering.ImageOptions.SvgImage");
			btnClustering.Name = "btnClustering";
			btnClustering.ShortcutKeyDisplayString = "F9";
			btnClustering.ItemClick += OnUIElemButtonClick;
			btnCharts.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnCharts.Caption = "Charts";
			btnCharts.Hint = "Shows or hides the Charts panel";
			btnCharts.Id = 19;
			btnCharts.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnCharts.ImageOptions.SvgImage");
			btnCharts.Name = "btnCharts";
			btnCharts.ShortcutKeyDisplayString = "F10";
			btnCharts.ItemClick += OnUIElemButtonClick;
			btnKeyDrivers.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnKeyDrivers.Caption = "Key Drivers";
			btnKeyDrivers.Hint = "Show or hide the Key Drivers panel. Use this powerful tool to identify which demographic variables have the strongest influence on your target variable.";
			btnKeyDrivers.Id = 106;
			btnKeyDrivers.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnKeyDrivers.ImageOptions.SvgImage");
			btnKeyDrivers.Name = "btnKeyDrivers";
			btnKeyDrivers.ShortcutKeyDisplayString = "F11";
			btnKeyDrivers.ItemClick += OnUIElemButtonClick;
			skinBarSubItem1.Caption = "&Skin";
			skinBarSubItem1.Id = 67;
			skinBarSubItem1.Name = "skinBarSubItem1";
			skinPaletteDropDownButtonItem1.ActAsDropDown = true;
			skinPaletteDropDownButtonItem1.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.DropDown;
			skinPaletteDropDownButtonItem1.Id = 68;
			skinPaletteDropDownButtonItem1.Name = "skinPaletteDropDownButtonItem1";
			barSubItem3.Caption = "&Geographies";
			barSubItem3.Id = 59;
			barSubItem3.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[3]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(btnSelectAllGeos),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnSelectNoneGeos),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnInvertSelectionGeos)
			});
			barSubItem3.Name = "barSubItem3";
			btnSelectAllGeos.Caption = "Select &All";
			btnSelectAllGeos.Hint = "Select all geographies";
			btnSelectAllGeos.Id = 35;
			btnSelectAllGeos.Name = "btnSelectAllGeos";
			btnSelectAllGeos.ItemClick += OnSelectAllGeos;
			btnSelectNoneGeos.Caption = "Select &None";
			btnSelectNoneGeos.Hint = "Deselect all selected geographies";
			btnSelectNoneGeos.Id = 36;
			btnSelectNoneGeos.Name = "btnSelectNoneGeos";
			btnSelectNoneGeos.ItemClick += OnDeselectAllGeos;
			btnInvertSelectionGeos.Caption = "&Invert Selection";
			btnInvertSelectionGeos.Hint = "Invert current geography selection";
			btnInvertSelectionGeos.Id = 43;
			btnInvertSelectionGeos.Name = "btnInvertSelectionGeos";
			btnInvertSelectionGeos.ItemClick += OnInvertGeoSelection;
			barSubItem4.Caption = "&Counts";
			barSubItem4.Id = 60;
			barSubItem4.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[4]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(barSelectAllCounts),
				new global::DevExpress.XtraBars.LinkPersistInfo(barSelectNoneCounts),
				new global::DevExpress.XtraBars.LinkPersistInfo(barInvertSelection),
				new global::DevExpress.XtraBars.LinkPersistInfo(barDefaultSelection)
			});
			barSubItem4.Name = "barSubItem4";
			barSelectAllCounts.Caption = "Select &All";
			barSelectAllCounts.Hint = "Select all counts";
			barSelectAllCounts.Id = 45;
			barSelectAllCounts.Name = "barSelectAllCounts";
			barSelectAllCounts.ItemClick += OnSelectAllCounts;
			barSelectNoneCounts.Caption = "Select &None";
			barSelectNoneCounts.Hint = "Deselect all counts";
			barSelectNoneCounts.Id = 46;
			barSelectNoneCounts.Name = "barSelectNoneCounts";
			barSelectNoneCounts.ItemClick += OnDeselectAllCounts;
			barInvertSelection.Caption = "&Invert Selection";
			barInvertSelection.Hint = "Invert current count selection";
			barInvertSelection.Id = 47;
			barInvertSelection.Name = "barInvertSelection";
			barInvertSelection.ItemClick += OnInvertCountSelection;
			barDefaultSelection.Caption = "&Default Selection";
			barDefaultSelection.Hint = "Select default counts";
			barDefaultSelection.Id = 52;
			barDefaultSelection.Name = "barDefaultSelection";
			barDefaultSelection.ItemClick += OnDefaultCountSelection;
			barSubItem8.Caption = "Data";
			barSubItem8.Id = 89;
			barSubItem8.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[7]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(barButtonAutoFilterRow),
				new global::DevExpress.XtraBars.LinkPersistInfo(barButtonShowFindPanel),
				new global::DevExpress.XtraBars.LinkPersistInfo(barSubItem9),
				new global::DevExpress.XtraBars.LinkPersistInfo(barButtonCalcCol, true),
				new global::DevExpress.XtraBars.LinkPersistInfo(barButtonSetSelection),
				new global::DevExpress.XtraBars.LinkPersistInfo(menuToggleSparklines, true),
				new global::DevExpress.XtraBars.LinkPersistInfo(menuSparklineStyles)
			});
			barSubItem8.Name = "barSubItem8";
			barButtonAutoFilterRow.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			barButtonAutoFilterRow.Caption = "Filter Row";
			barButtonAutoFilterRow.Hint = "Show or hide the Filter Row, a powerful tool for querying your data. When active, you can set filter conditions for one or more columns to find geographies that match your specific criteria.";
			barButtonAutoFilterRow.Id = 87;
			barButtonAutoFilterRow.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("barButtonAutoFilterRow.ImageOptions.SvgImage");
			barButtonAutoFilterRow.Name = "barButtonAutoFilterRow";
			barButtonAutoFilterRow.ItemClick += OnAutoFilterRow;
			barButtonShowFindPanel.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			barButtonShowFindPanel.Caption = "Find Panel";
			barButtonShowFindPanel.Hint = "Show or hide the Find Panel. Use it to quickly search for text within the table and either highlight the results (Find Mode) or filter the table to show only matching rows (Filter Mode).";
			barButtonShowFindPanel.Id = 84;
			barButtonShowFindPanel.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("barButtonShowFindPanel.ImageOptions.SvgImage");
			barButtonShowFindPanel.Name = "barButtonShowFindPanel";
			barButtonShowFindPanel.ItemClick += OnShowFindPanel;
			barSubItem9.Caption = "Find Panel Mode";
			barSubItem9.Id = 91;
			barSubItem9.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[2]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(barButtonFindPanelModeFind),
				new global::DevExpress.XtraBars.LinkPersistInfo(barButtonFindPanelModeFilter)
			});
			barSubItem9.Name = "barSubItem9";
			barButtonFindPanelModeFind.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			barButtonFindPanelModeFind.Caption = "Find Mode";
			barButtonFindPanelModeFind.Hint = "Set the Find Panel to 'Find Mode'. In this mode, searching will highlight all matching cells in the table without hiding any rows, allowing you to see results in their full context.";
			barButtonFindPanelModeFind.Id = 85;
			barButtonFindPanelModeFind.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("barButtonFindPanelModeFind.ImageOptions.SvgImage");
			barButtonFindPanelModeFind.Name = "barButtonFindPanelModeFind";
			barButtonFindPanelModeFind.ItemClick += OnFindPanelModeFind;
			barButtonFindPanelModeFilter.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			barButtonFindPanelModeFilter.Caption = "Filter Mode";
			barButtonFindPanelModeFilter.Hint = "Set the Find Panel to 'Filter Mode'. In this mode, searching will hide all non-matching rows, showing only the results that contain your search term.";
			barButtonFindPanelModeFilter.Id = 86;
			barButtonFindPanelModeFilter.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("barButtonFindPanelModeFilter.ImageOptions.SvgImage");
			barButtonFindPanelModeFilter.Name = "barButtonFindPanelModeFilter";
			barButtonFindPanelModeFilter.ItemClick += OnFindPanelModeFilter;
			barButtonCalcCol.Caption = "Add Calculated Column";
			barButtonCalcCol.Hint = "Create a new, custom column in the Data table by defining a formula. For example, calculate a percentage by dividing one variable by another: [B01001_002E] * 100.0 / [B01001_001E]";
			barButtonCalcCol.Id = 83;
			barButtonCalcCol.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("barButtonCalcCol.ImageOptions.SvgImage");
			barButtonCalcCol.Name = "barButtonCalcCol";
			barButtonCalcCol.ItemClick += OnAddCalculatedColumn;
			barButtonSetSelection.Caption = "Set as Selection";
			barButtonSetSelection.Hint = "Create a new selection set based on the currently filtered data. This replaces your current selection in the Areas panel and on the Map with only the rows visible in the table.";
			barButtonSetSelection.Id = 88;
			barButtonSetSelection.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("barButtonSetSelection.ImageOptions.SvgImage");
			barButtonSetSelection.Name = "barButtonSetSelection";
			barButtonSetSelection.ItemClick += OnSnapshot;
			menuToggleSparklines.Caption = "Toggle Sparklines";
			menuToggleSparklines.Hint = "Globally show or hide sparklines—miniature trend charts shown inside data cells. This feature is available for Time Series products and provides instant visual context for each value.";
			menuToggleSparklines.Id = 99;
			menuToggleSparklines.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("menuToggleSparklines.ImageOptions.SvgImage");
			menuToggleSparklines.Name = "menuToggleSparklines";
			menuToggleSparklines.ItemClick += OnToggleSparklinesItemClick;
			menuSparklineStyles.Caption = "Sparkline Style";
			menuSparklineStyles.Id = 95;
			menuSparklineStyles.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[3]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(btnSparklineStyleArea),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnSparklineStyleLine),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnSparklineStyleBars)
			});
			menuSparklineStyles.Name = "menuSparklineStyles";
			menuSparklineStyles.Popup += OnSparklineStyleMenuPopup;
			btnSparklineStyleArea.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnSparklineStyleArea.Caption = "Area";
			btnSparklineStyleArea.Hint = "Displays the trend as a filled area chart. Best for visualizing volume and magnitude over time.";
			btnSparklineStyleArea.Id = 96;
			btnSparklineStyleArea.Name = "btnSparklineStyleArea";
			btnSparklineStyleArea.Tag = "0";
			btnSparklineStyleArea.ItemClick += OnSparklineStyleItemClick;
			btnSparklineStyleLine.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnSparklineStyleLine.Caption = "Line";
			btnSparklineStyleLine.Hint = "Displays the trend as a simple line chart. Best for emphasizing the rate of change and volatility.";
			btnSparklineStyleLine.Id = 97;
			btnSparklineStyleLine.Name = "btnSparklineStyleLine";
			btnSparklineStyleLine.Tag = "1";
			btnSparklineStyleLine.ItemClick += OnSparklineStyleItemClick;
			btnSparklineStyleBars.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnSparklineStyleBars.Caption = "Bar";
			btnSparklineStyleBars.Hint = "Displays the trend as a miniature bar chart. Best for comparing discrete values across periods.";
			btnSparklineStyleBars.Id = 98;
			btnSparklineStyleBars.Name = "btnSparklineStyleBars";
			btnSparklineStyleBars.Tag = "2";
			btnSparklineStyleBars.ItemClick += OnSparklineStyleItemClick;
			menuMap.Caption = "&Map";
			menuMap.Id = 61;
			menuMap.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[9]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(btnSelectionModeToggle),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnSelectionModeRadius),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnSelectionModeBounds),
				new global::DevExpress.XtraBars.LinkPersistInfo(barSelectionToolRadius),
				new global::DevExpress.XtraBars.LinkPersistInfo(barSelectionToolBounds),
				new global::DevExpress.XtraBars.LinkPersistInfo(barThematicMap),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnFindAddress, true),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnClearMarkers),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnMapImages, true)
			});
			menuMap.Name = "menuMap";
			btnSelectionModeToggle.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnSelectionModeToggle.Caption = "&Toggle";
			btnSelectionModeToggle.Hint = "Click on a geography to add it to selection. Hold the Control key to deselect the geography.";
			btnSelectionModeToggle.Id = 38;
			btnSelectionModeToggle.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnSelectionModeToggle.ImageOptions.SvgImage");
			btnSelectionModeToggle.Name = "btnSelectionModeToggle";
			btnSelectionModeToggle.ShortcutKeyDisplayString = "Ctrl+G";
			btnSelectionModeRadius.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnSelectionModeRadius.Caption = "&Radius";
			btnSelectionModeRadius.Hint = "Draw a circle on the map to select all geographies inside it. Hold the Shift key to add those geographies to the current selection. Hold the Control key to remove them from the current selection.";
			btnSelectionModeRadius.Id = 39;
			btnSelectionModeRadius.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnSelectionModeRadius.ImageOptions.SvgImage");
			btnSelectionModeRadius.Name = "btnSelectionModeRadius";
			btnSelectionModeRadius.ShortcutKeyDisplayString = "Ctrl+R";
			btnSelectionModeBounds.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnSelectionModeBounds.Caption = "&Bounds";
			btnSelectionModeBounds.Hint = "Draw a rectangle on the map to select all geographies inside it. Hold the Shift key to add those geographies to the current selection. Hold the Control key to remove them from the current selection.";
			btnSelectionModeBounds.Id = 40;
			btnSelectionModeBounds.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnSelectionModeBounds.ImageOptions.SvgImage");
			btnSelectionModeBounds.Name = "btnSelectionModeBounds";
			btnSelectionModeBounds.ShortcutKeyDisplayString = "Ctrl+B";
			barSelectionToolRadius.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			barSelectionToolRadius.Caption = "Radius by &Coordinates";
			barSelectionToolRadius.Hint = "Define a selection circle by entering its precise center coordinates and radius.";
			barSelectionToolRadius.Id = 49;
			barSelectionToolRadius.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("barSelectionToolRadius.ImageOptions.SvgImage");
			barSelectionToolRadius.Name = "barSelectionToolRadius";
			barSelectionToolRadius.ShortcutKeyDisplayString = "Ctrl+Shift+R";
			barSelectionToolBounds.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			barSelectionToolBounds.Caption = "Bounds by Coordinates";
			barSelectionToolBounds.Hint = "Define a selection rectangle by entering the coordinates of its two opposite corners.";
			barSelectionToolBounds.Id = 50;
			barSelectionToolBounds.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("barSelectionToolBounds.ImageOptions.SvgImage");
			barSelectionToolBounds.Name = "barSelectionToolBounds";
			barSelectionToolBounds.ShortcutKeyDisplayString = "Ctrl+Shift+B";
			barThematicMap.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			barThematicMap.Caption = "Th&ematic Map";
			barThematicMap.Hint = "Color geographies on the map to visualize the spatial distribution of a selected data variable.";
			barThematicMap.Id = 51;
			barThematicMap.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("barThematicMap.ImageOptions.SvgImage");
			barThematicMap.Name = "barThematicMap";
			barThematicMap.ShortcutKeyDisplayString = "Ctrl+T";
			btnFindAddress.Caption = "Find Address";
			btnFindAddress.Hint = "Find any address on the map. The application will center the map on the location.";
			btnFindAddress.Id = 100;
			btnFindAddress.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnFindAddress.ImageOptions.SvgImage");
			btnFindAddress.Name = "btnFindAddress";
			btnFindAddress.ItemClick += OnFindAddressItemClick;
			btnClearMarkers.Caption = "Clear Markers";
			btnClearMarkers.Hint = "Instantly removes all address markers from the map. This is useful for clearing the view to start a new location-based analysis.";
			btnClearMarkers.Id = 104;
			btnClearMarkers.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnClearMarkers.ImageOptions.SvgImage");
			btnClearMarkers.Name = "btnClearMarkers";
			btnClearMarkers.ItemClick += OnRemoveMarkers;
			btnMapImages.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.Check;
			btnMapImages.Caption = "Show Map Images";
			btnMapImages.Hint = "Specifies whether to display the map or a solid background";
			btnMapImages.Id = 75;
			btnMapImages.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnMapImages.ImageOptions.SvgImage");
			btnMapImages.Name = "btnMapImages";
			btnMapImages.ShortcutKeyDisplayString = "Ctrl+M";
			btnMapImages.ItemClick += OnButtonMapImagesClick;
			barSubItem6.Caption = "&Tools";
			barSubItem6.Id = 62;
			barSubItem6.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[4]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(btnOptions),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnInstaller),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnCustomize, true),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnResetLayout)
			});
			barSubItem6.Name = "barSubItem6";
			barSubItem6.Popup += OnMenuToolsPopup;
			btnOptions.Caption = "&Options";
			btnOptions.Hint = "Configure application-wide settings, including default file locations for your data and maps, and automatic update preferences.";
			btnOptions.Id = 55;
			btnOptions.Name = "btnOptions";
			btnOptions.ItemClick += OnMenuToolsOptions;
			btnInstaller.Caption = "TorneRen Library";
			btnInstaller.Hint = "Close the current analysis workspace and return to the TorneRen Library to install, manage, or launch a different data product.";
			btnInstaller.Id = 81;
			btnInstaller.Name = "btnInstaller";
			btnInstaller.ItemClick += OnMenuInstaller;
			btnCustomize.Caption = "&Customize...";
			btnCustomize.Hint = "Customize the application's toolbars and menus. Add, remove, or rearrange commands to create a personalized workspace that fits your workflow.";
			btnCustomize.Id = 64;
			btnCustomize.Name = "btnCustomize";
			btnCustomize.ItemClick += OnCusomize;
			btnResetLayout.Caption = "Reset Layout";
			btnResetLayout.Hint = "Restore the position and size of all panels (Areas, Data, Map, etc.) to their original default layout. Use this if you've accidentally closed or misplaced a panel.";
			btnResetLayout.Id = 101;
			btnResetLayout.Name = "btnResetLayout";
			btnResetLayout.ItemClick += OnResetLayout;
			barSubItem7.Caption = "&Help";
			barSubItem7.Id = 63;
			barSubItem7.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[3]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(btnViewHelp),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnQuickTour),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnAbout, true)
			});
			barSubItem7.Name = "barSubItem7";
			btnViewHelp.Caption = "&View Help";
			btnViewHelp.Hint = "Opens an application help";
			btnViewHelp.Id = 32;
			btnViewHelp.Name = "btnViewHelp";
			btnViewHelp.ShortcutKeyDisplayString = "F1";
			btnViewHelp.ItemClick += OnViewHelp;
			btnQuickTour.Caption = "Quick Tour";
			btnQuickTour.Hint = "Relaunch the interactive 'Getting Started' tour. A great way to refresh your memory on the core workflow of the application.";
			btnQuickTour.Id = 82;
			btnQuickTour.Name = "btnQuickTour";
			btnQuickTour.ItemClick += OnQuickTourClick;
			btnAbout.Caption = "&About...";
			btnAbout.Hint = "Displays product information";
			btnAbout.Id = 33;
			btnAbout.Name = "btnAbout";
			btnAbout.ItemClick += OnHelpAbout;
			bar3.BarName = "Status bar";
			bar3.CanDockStyle = global::DevExpress.XtraBars.BarCanDockStyle.Bottom;
			bar3.DockCol = 0;
			bar3.DockRow = 0;
			bar3.DockStyle = global::DevExpress.XtraBars.BarDockStyle.Bottom;
			bar3.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[5]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(statusText),
				new global::DevExpress.XtraBars.LinkPersistInfo(taskName),
				new global::DevExpress.XtraBars.LinkPersistInfo(global::DevExpress.XtraBars.BarLinkUserDefines.Width, barProgress, "", false, true, true, 151),
				new global::DevExpress.XtraBars.LinkPersistInfo(barButtonCancel),
				new global::DevExpress.XtraBars.LinkPersistInfo(barFiller)
			});
			bar3.OptionsBar.AllowQuickCustomization = false;
			bar3.OptionsBar.DrawDragBorder = false;
			bar3.OptionsBar.UseWholeRow = true;
			bar3.Text = "Status bar";
			statusText.AutoSize = global::DevExpress.XtraBars.BarStaticItemSize.Spring;
			statusText.Id = 8;
			statusText.Name = "statusText";
			statusText.Visibility = global::DevExpress.XtraBars.BarItemVisibility.OnlyInRuntime;
			taskName.Id = 105;
			taskName.Name = "taskName";
			barProgress.Edit = repositoryItemProgressBar1;
			barProgress.Id = 22;
			barProgress.Name = "barProgress";
			barProgress.Visibility = global::DevExpress.XtraBars.BarItemVisibility.OnlyInCustomizing;
			barButtonCancel.Caption = "Cancel";
			barButtonCancel.Id = 29;
			barButtonCancel.Name = "barButtonCancel";
			barButtonCancel.Visibility = global::DevExpress.XtraBars.BarItemVisibility.OnlyInCustomizing;
			barButtonCancel.ItemClick += OnButtonExportCancel;
			barFiller.AutoSize = global::DevExpress.XtraBars.BarStaticItemSize.Spring;
			barFiller.Id = 30;
			barFiller.Name = "barFiller";
			barFiller.Visibility = global::DevExpress.XtraBars.BarItemVisibility.OnlyInCustomizing;
			barMap.BarName = "Map";
			barMap.DockCol = 2;
			barMap.DockRow = 1;
			barMap.DockStyle = global::DevExpress.XtraBars.BarDockStyle.Top;
			barMap.FloatLocation = new global::System.Drawing.Point(258, 159);
			barMap.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[9]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(btnSelectionModeToggle),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnSelectionModeRadius),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnSelectionModeBounds),
				new global::DevExpress.XtraBars.LinkPersistInfo(barSelectionToolRadius, true),
				new global::DevExpress.XtraBars.LinkPersistInfo(barSelectionToolBounds),
				new global::DevExpress.XtraBars.LinkPersistInfo(barThematicMap, true),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnFindAddress, true),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnClearMarkers),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnMapImages, true)
			});
			barMap.Offset = 411;
			barMap.OptionsBar.AllowQuickCustomization = false;
			barMap.OptionsBar.DisableCustomization = true;
			barMap.Text = "Map";
			barView.BarName = "View";
			barView.DockCol = 0;
			barView.DockRow = 1;
			barView.DockStyle = global::DevExpress.XtraBars.BarDockStyle.Top;
			barView.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[10]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(global::DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, btnAreas, "", true, true, true, 0, null, global::DevExpress.XtraBars.BarItemPaintStyle.Standard),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnCounts),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnTable),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnMap),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnDetails),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnSummary),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnCorrelations),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnClustering),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnCharts),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnKeyDrivers)
			});
			barView.OptionsBar.AllowQuickCustomization = false;
			barView.Text = "View";
			barSumLev.BarName = "Data Control";
			barSumLev.DockCol = 0;
			barSumLev.DockRow = 2;
			barSumLev.DockStyle = global::DevExpress.XtraBars.BarDockStyle.Top;
			barSumLev.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[6]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(global::DevExpress.XtraBars.BarLinkUserDefines.PaintStyle | global::DevExpress.XtraBars.BarLinkUserDefines.Width, barComboDataset, "", false, true, true, 79, null, global::DevExpress.XtraBars.BarItemPaintStyle.Caption),
				new global::DevExpress.XtraBars.LinkPersistInfo(global::DevExpress.XtraBars.BarLinkUserDefines.PaintStyle, barComboTimeSeries, global::DevExpress.XtraBars.BarItemPaintStyle.Caption),
				new global::DevExpress.XtraBars.LinkPersistInfo(barCheckView),
				new global::DevExpress.XtraBars.LinkPersistInfo(barComboSumLevel),
				new global::DevExpress.XtraBars.LinkPersistInfo(barComboGeoComp),
				new global::DevExpress.XtraBars.LinkPersistInfo(barComboCharIter)
			});
			barSumLev.OptionsBar.AllowQuickCustomization = false;
			barSumLev.Text = "Data Control";
			barComboDataset.Caption = "Dataset";
			barComboDataset.Edit = repComboDataset;
			barComboDataset.EditWidth = 150;
			barComboDataset.Hint = "Select the specific dataset you want to work with within this product.";
			barComboDataset.Id = 69;
			barComboDataset.Name = "barComboDataset";
			barComboDataset.PaintStyle = global::DevExpress.XtraBars.BarItemPaintStyle.Caption;
			barComboTimeSeries.Caption = "Period";
			barComboTimeSeries.Edit = repComboTimeSeries;
			barComboTimeSeries.EditWidth = 80;
			barComboTimeSeries.Hint = resources.GetString("barComboTimeSeries.Hint");
			barComboTimeSeries.Id = 76;
			barComboTimeSeries.Name = "barComboTimeSeries";
			barComboTimeSeries.PaintStyle = global::DevExpress.XtraBars.BarItemPaintStyle.Caption;
			barComboTimeSeries.Visibility = global::DevExpress.XtraBars.BarItemVisibility.OnlyInRuntime;
			barCheckView.Caption = "Core Geographies";
			barCheckView.Edit = repCheckView;
			barCheckView.EditWidth = 18;
			barCheckView.Hint = "Check this box to simplify the 'Summary Level' dropdown by showing only the most frequently used geographic levels (e.g., State, County, Tract, Block Group), making navigation quicker and easier.";
			barCheckView.Id = 71;
			barCheckView.Name = "barCheckView";
			barCheckView.PaintStyle = global::DevExpress.XtraBars.BarItemPaintStyle.Caption;
			barComboSumLevel.Caption = "Summary Level";
			barComboSumLevel.Edit = repComboSumLevel;
			barComboSumLevel.EditWidth = 200;
			barComboSumLevel.Hint = "Select the primary geographic level for your analysis. This determines whether you see data for States, Counties, Census Tracts, or other levels in the data table.";
			barComboSumLevel.Id = 72;
			barComboSumLevel.Name = "barComboSumLevel";
			barComboSumLevel.PaintStyle = global::DevExpress.XtraBars.BarItemPaintStyle.Caption;
			barComboGeoComp.Caption = "Geographic Component";
			barComboGeoComp.Edit = repComboGeoComp;
			barComboGeoComp.EditWidth = 150;
			barComboGeoComp.Hint = "Refine your analysis by filtering the data to a specific geographic component. For example, you can view data for only the 'Urban' portions of your selected states.";
			barComboGeoComp.Id = 73;
			barComboGeoComp.Name = "barComboGeoComp";
			barComboGeoComp.PaintStyle = global::DevExpress.XtraBars.BarItemPaintStyle.Caption;
			barComboCharIter.Caption = "Characteristic Iteration";
			barComboCharIter.Edit = repComboCharIter;
			barComboCharIter.EditWidth = 150;
			barComboCharIter.Hint = resources.GetString("barComboCharIter.Hint");
			barComboCharIter.Id = 74;
			barComboCharIter.Name = "barComboCharIter";
			barComboCharIter.PaintStyle = global::DevExpress.XtraBars.BarItemPaintStyle.Caption;
			barData.BarName = "Data";
			barData.DockCol = 1;
			barData.DockRow = 1;
			barData.DockStyle = global::DevExpress.XtraBars.BarDockStyle.Top;
			barData.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[7]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(barButtonAutoFilterRow),
				new global::DevExpress.XtraBars.LinkPersistInfo(barButtonShowFindPanel),
				new global::DevExpress.XtraBars.LinkPersistInfo(barButtonFindPanelModeFind, true),
				new global::DevExpress.XtraBars.LinkPersistInfo(barButtonFindPanelModeFilter),
				new global::DevExpress.XtraBars.LinkPersistInfo(barButtonCalcCol, true),
				new global::DevExpress.XtraBars.LinkPersistInfo(barButtonSetSelection),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnToggleSparklines, true)
			});
			barData.Offset = 208;
			barData.Text = "Data";
			btnToggleSparklines.ButtonStyle = global::DevExpress.XtraBars.BarButtonStyle.CheckDropDown;
			btnToggleSparklines.Caption = "Toggle Sparklines";
			btnToggleSparklines.DropDownControl = popupMenu1;
			btnToggleSparklines.Hint = "Globally show or hide sparklines - miniature trend charts shown inside data cells.";
			btnToggleSparklines.Id = 93;
			btnToggleSparklines.ImageOptions.SvgImage = (global::DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnToggleSparklines.ImageOptions.SvgImage");
			btnToggleSparklines.Name = "btnToggleSparklines";
			btnToggleSparklines.ItemClick += OnToggleSparklinesItemClick;
			popupMenu1.LinksPersistInfo.AddRange(new global::DevExpress.XtraBars.LinkPersistInfo[3]
			{
				new global::DevExpress.XtraBars.LinkPersistInfo(btnSparklineStyleArea),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnSparklineStyleLine),
				new global::DevExpress.XtraBars.LinkPersistInfo(btnSparklineStyleBars)
			});
			popupMenu1.Manager = barManager1;
			popupMenu1.Name = "popupMenu1";
			popupMenu1.Popup += OnSparklineStyleMenuPopup;
			barDockControlTop.CausesValidation = false;
			barDockControlTop.Dock = global::System.Windows.Forms.DockStyle.Top;
			barDockControlTop.Location = new global::System.Drawing.Point(0, 31);
			barDockControlTop.Manager = barManager1;
			barDockControlTop.Size = new global::System.Drawing.Size(1604, 66);
			barDockControlBottom.CausesValidation = false;
			barDockControlBottom.Dock = global::System.Windows.Forms.DockStyle.Bottom;
			barDockControlBottom.Location = new global::System.Drawing.Point(0, 769);
			barDockControlBottom.Manager = barManager1;
			barDockControlBottom.Size = new global::System.Drawing.Size(1604, 22);
			barDockControlLeft.CausesValidation = false;
			barDockControlLeft.Dock = global::System.Windows.Forms.DockStyle.Left;
			barDockControlLeft.Location = new global::System.Drawing.Point(0, 97);
			barDockControlLeft.Manager = barManager1;
			barDockControlLeft.Size = new global::System.Drawing.Size(0, 672);
			barDockControlRight.CausesValidation = false;
			barDockControlRight.Dock = global::System.Windows.Forms.DockStyle.Right;
			barDockControlRight.Location = new global::System.Drawing.Point(1604, 97);
			barDockControlRight.Manager = barManager1;
			barDockControlRight.Size = new global::System.Drawing.Size(0, 672);
			barButtonItem1.Caption = "barButtonItem1";
			barButtonItem1.Id = 94;
			barButtonItem1.Name = "barButtonItem1";
			documentManager1.ContainerControl = this;
			documentManager1.MenuManager = barManager1;
			documentManager1.ToolTipController = defaultToolTipController1.DefaultController;
			documentManager1.View = tabbedView1;
			documentManager1.ViewCollection.AddRange(new global::DevExpress.XtraBars.Docking2010.Views.BaseView[1] { tabbedView1 });
			defaultToolTipController1.DefaultController.AllowHtmlText = true;
			defaultToolTipController1.DefaultController.KeepWhileHovered = true;
			defaultToolTipController1.SetAllowHtmlText(dockPanel2_Container, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)dockPanel2_Container).Controls.Add(geoPane);
			((global::System.Windows.Forms.Control)dockPanel2_Container).Location = new global::System.Drawing.Point(3, 26);
			((global::System.Windows.Forms.Control)dockPanel2_Container).Name = "dockPanel2_Container";
			((global::System.Windows.Forms.Control)dockPanel2_Container).Size = new global::System.Drawing.Size(304, 306);
			((global::System.Windows.Forms.Control)dockPanel2_Container).TabIndex = 0;
			defaultToolTipController1.SetAllowHtmlText(geoPane, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)geoPane).Dock = global::System.Windows.Forms.DockStyle.Fill;
			((global::System.Windows.Forms.Control)geoPane).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)geoPane).Name = "geoPane";
			((global::System.Windows.Forms.Control)geoPane).Size = new global::System.Drawing.Size(304, 306);
			((global::System.Windows.Forms.Control)geoPane).TabIndex = 0;
			defaultToolTipController1.SetAllowHtmlText(dockPanel3_Container, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)dockPanel3_Container).Controls.Add(panelControl2);
			((global::System.Windows.Forms.Control)dockPanel3_Container).Location = new global::System.Drawing.Point(3, 26);
			((global::System.Windows.Forms.Control)dockPanel3_Container).Name = "dockPanel3_Container";
			((global::System.Windows.Forms.Control)dockPanel3_Container).Size = new global::System.Drawing.Size(304, 307);
			((global::System.Windows.Forms.Control)dockPanel3_Container).TabIndex = 0;
			defaultToolTipController1.SetAllowHtmlText(panelControl2, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)panelControl2).Controls.Add(countsPane);
			((global::System.Windows.Forms.Control)panelControl2).Dock = global::System.Windows.Forms.DockStyle.Fill;
			((global::System.Windows.Forms.Control)panelControl2).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)panelControl2).Name = "panelControl2";
			((global::System.Windows.Forms.Control)panelControl2).Size = new global::System.Drawing.Size(304, 307);
			((global::System.Windows.Forms.Control)panelControl2).TabIndex = 0;
			((global::System.Windows.Forms.Control)countsPane).AllowDrop = true;
			defaultToolTipController1.SetAllowHtmlText(countsPane, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)countsPane).Dock = global::System.Windows.Forms.DockStyle.Fill;
			countsPane.Filter = "";
			((global::System.Windows.Forms.Control)countsPane).Location = new global::System.Drawing.Point(2, 2);
			((global::System.Windows.Forms.Control)countsPane).Name = "countsPane";
			((global::System.Windows.Forms.Control)countsPane).Size = new global::System.Drawing.Size(300, 303);
			((global::System.Windows.Forms.Control)countsPane).TabIndex = 0;
			defaultToolTipController1.SetAllowHtmlText(controlContainer3, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)controlContainer3).Controls.Add(geoDetailsPane);
			((global::System.Windows.Forms.Control)controlContainer3).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)controlContainer3).Name = "controlContainer3";
			((global::System.Windows.Forms.Control)controlContainer3).Size = new global::System.Drawing.Size(562, 313);
			((global::System.Windows.Forms.Control)controlContainer3).TabIndex = 0;
			((global::System.Windows.Forms.Control)geoDetailsPane).AllowDrop = true;
			defaultToolTipController1.SetAllowHtmlText(geoDetailsPane, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)geoDetailsPane).Dock = global::System.Windows.Forms.DockStyle.Fill;
			geoDetailsPane.Host = null;
			((global::System.Windows.Forms.Control)geoDetailsPane).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)geoDetailsPane).Name = "geoDetailsPane";
			((global::System.Windows.Forms.Control)geoDetailsPane).Size = new global::System.Drawing.Size(562, 313);
			((global::System.Windows.Forms.Control)geoDetailsPane).TabIndex = 0;
			defaultToolTipController1.SetAllowHtmlText(controlContainer4, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)controlContainer4).Controls.Add(summaryPane);
			((global::System.Windows.Forms.Control)controlContainer4).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)controlContainer4).Name = "controlContainer4";
			((global::System.Windows.Forms.Control)controlContainer4).Size = new global::System.Drawing.Size(562, 313);
			((global::System.Windows.Forms.Control)controlContainer4).TabIndex = 0;
			defaultToolTipController1.SetAllowHtmlText(summaryPane, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)summaryPane).Dock = global::System.Windows.Forms.DockStyle.Fill;
			((global::System.Windows.Forms.Control)summaryPane).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)summaryPane).Name = "summaryPane";
			((global::System.Windows.Forms.Control)summaryPane).Size = new global::System.Drawing.Size(562, 313);
			((global::System.Windows.Forms.Control)summaryPane).TabIndex = 0;
			defaultToolTipController1.SetAllowHtmlText(dockPanel1_Container, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)dockPanel1_Container).Controls.Add(chartPane);
			((global::System.Windows.Forms.Control)dockPanel1_Container).Controls.Add(xtraUserControl1);
			((global::System.Windows.Forms.Control)dockPanel1_Container).Location = new global::System.Drawing.Point(3, 27);
			((global::System.Windows.Forms.Control)dockPanel1_Container).Name = "dockPanel1_Container";
			((global::System.Windows.Forms.Control)dockPanel1_Container).Size = new global::System.Drawing.Size(718, 339);
			((global::System.Windows.Forms.Control)dockPanel1_Container).TabIndex = 0;
			((global::System.Windows.Forms.Control)chartPane).AllowDrop = true;
			defaultToolTipController1.SetAllowHtmlText(chartPane, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)chartPane).Dock = global::System.Windows.Forms.DockStyle.Fill;
			((global::System.Windows.Forms.Control)chartPane).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)chartPane).Name = "chartPane";
			((global::System.Windows.Forms.Control)chartPane).Size = new global::System.Drawing.Size(718, 339);
			((global::System.Windows.Forms.Control)chartPane).TabIndex = 1;
			defaultToolTipController1.SetAllowHtmlText(xtraUserControl1, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)xtraUserControl1).Dock = global::System.Windows.Forms.DockStyle.Fill;
			((global::System.Windows.Forms.Control)xtraUserControl1).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)xtraUserControl1).Name = "xtraUserControl1";
			((global::System.Windows.Forms.Control)xtraUserControl1).Size = new global::System.Drawing.Size(718, 339);
			((global::System.Windows.Forms.Control)xtraUserControl1).TabIndex = 0;
			defaultToolTipController1.SetAllowHtmlText(controlContainer1, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)controlContainer1).Controls.Add(dataPane);
			((global::System.Windows.Forms.Control)controlContainer1).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)controlContainer1).Name = "controlContainer1";
			((global::System.Windows.Forms.Control)controlContainer1).Size = new global::System.Drawing.Size(616, 274);
			((global::System.Windows.Forms.Control)controlContainer1).TabIndex = 0;
			((global::System.Windows.Forms.Control)dataPane).AllowDrop = true;
			defaultToolTipController1.SetAllowHtmlText(dataPane, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)dataPane).Dock = global::System.Windows.Forms.DockStyle.Fill;
			dataPane.Host = null;
			((global::System.Windows.Forms.Control)dataPane).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)dataPane).Name = "dataPane";
			((global::System.Windows.Forms.Control)dataPane).Size = new global::System.Drawing.Size(616, 274);
			((global::System.Windows.Forms.Control)dataPane).TabIndex = 11;
			defaultToolTipController1.SetAllowHtmlText(controlContainer2, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)controlContainer2).Controls.Add(mapPane);
			((global::System.Windows.Forms.Control)controlContainer2).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)controlContainer2).Name = "controlContainer2";
			((global::System.Windows.Forms.Control)controlContainer2).Size = new global::System.Drawing.Size(659, 274);
			((global::System.Windows.Forms.Control)controlContainer2).TabIndex = 0;
			defaultToolTipController1.SetAllowHtmlText(mapPane, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)mapPane).Dock = global::System.Windows.Forms.DockStyle.Fill;
			mapPane.Host = null;
			((global::System.Windows.Forms.Control)mapPane).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)mapPane).Name = "mapPane";
			((global::System.Windows.Forms.Control)mapPane).Size = new global::System.Drawing.Size(659, 274);
			((global::System.Windows.Forms.Control)mapPane).TabIndex = 0;
			defaultToolTipController1.SetAllowHtmlText(controlContainer5, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)controlContainer5).Controls.Add(correlationsPane1);
			((global::System.Windows.Forms.Control)controlContainer5).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)controlContainer5).Name = "controlContainer5";
			((global::System.Windows.Forms.Control)controlContainer5).Size = new global::System.Drawing.Size(562, 313);
			((global::System.Windows.Forms.Control)controlContainer5).TabIndex = 0;
			defaultToolTipController1.SetAllowHtmlText(correlationsPane1, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)correlationsPane1).Dock = global::System.Windows.Forms.DockStyle.Fill;
			((global::System.Windows.Forms.Control)correlationsPane1).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)correlationsPane1).Name = "correlationsPane1";
			((global::System.Windows.Forms.Control)correlationsPane1).Size = new global::System.Drawing.Size(562, 313);
			((global::System.Windows.Forms.Control)correlationsPane1).TabIndex = 0;
			defaultToolTipController1.SetAllowHtmlText(dockPanel4_Container, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)dockPanel4_Container).Controls.Add(clusteringPane1);
			((global::System.Windows.Forms.Control)dockPanel4_Container).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)dockPanel4_Container).Name = "dockPanel4_Container";
			((global::System.Windows.Forms.Control)dockPanel4_Container).Size = new global::System.Drawing.Size(562, 313);
			((global::System.Windows.Forms.Control)dockPanel4_Container).TabIndex = 0;
			defaultToolTipController1.SetAllowHtmlText(clusteringPane1, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)clusteringPane1).Dock = global::System.Windows.Forms.DockStyle.Fill;
			((global::System.Windows.Forms.Control)clusteringPane1).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)clusteringPane1).Name = "clusteringPane1";
			((global::System.Windows.Forms.Control)clusteringPane1).Size = new global::System.Drawing.Size(562, 313);
			((global::System.Windows.Forms.Control)clusteringPane1).TabIndex = 0;
			defaultToolTipController1.SetAllowHtmlText(controlContainer6, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)controlContainer6).Controls.Add(keyDriversPane1);
			((global::System.Windows.Forms.Control)controlContainer6).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)controlContainer6).Name = "controlContainer6";
			((global::System.Windows.Forms.Control)controlContainer6).Size = new global::System.Drawing.Size(562, 313);
			((global::System.Windows.Forms.Control)controlContainer6).TabIndex = 0;
			defaultToolTipController1.SetAllowHtmlText(keyDriversPane1, global::DevExpress.Utils.DefaultBoolean.Default);
			((global::System.Windows.Forms.Control)keyDriversPane1).Dock = global::System.Windows.Forms.DockStyle.Fill;
			((global::System.Windows.Forms.Control)keyDriversPane1).Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)keyDriversPane1).Name = "keyDriversPane1";
			((global::System.Windows.Forms.Control)keyDriversPane1).Size = new global::System.Drawing.Size(562, 313);
			((global::System.Windows.Forms.Control)keyDriversPane1).TabIndex = 0;
			tabbedView1.DocumentGroupProperties.ShowDocumentSelectorButton = false;
			tabbedView1.DocumentGroups.AddRange(new global::DevExpress.XtraBars.Docking2010.Views.Tabbed.DocumentGroup[2] { documentGroup1, documentGroup2 });
			tabbedView1.Documents.AddRange(new global::DevExpress.XtraBars.Docking2010.Views.BaseDocument[2] { document1, document2 });
			dockingContainer.Element = documentGroup1;
			dockingContainer.Length.UnitValue = 0.96678121420389463;
			dockingContainer2.Element = documentGroup2;
			dockingContainer2.Length.UnitValue = 1.0332187857961055;
			tabbedView1.RootContainer.Nodes.AddRange(new global::DevExpress.XtraBars.Docking2010.Views.Tabbed.DockingContainer[2] { dockingContainer, dockingContainer2 });
			((global::System.Windows.Forms.Control)notificationPanel).Location = new global::System.Drawing.Point(391, 208);
			((global::System.Windows.Forms.Control)notificationPanel).Name = "notificationPanel";
			((global::System.Windows.Forms.Control)notificationPanel).Size = new global::System.Drawing.Size(259, 150);
			((global::System.Windows.Forms.Control)notificationPanel).TabIndex = 11;
			dockManager1.Form = this;
			dockManager1.HiddenPanels.AddRange(new global::DevExpress.XtraBars.Docking.DockPanel[1] { dockPanelKeyDrivers });
			dockManager1.RootPanels.AddRange(new global::DevExpress.XtraBars.Docking.DockPanel[4] { panelContainer1, dockPanel3, dockPanelMap, dockPanelTable });
			dockManager1.ToolTipController = toolTipController1;
			dockManager1.TopZIndexControls.AddRange(new string[12]
			{
				"DevExpress.XtraBars.BarDockControl",
				"DevExpress.XtraBars.StandaloneBarDockControl",
				"System.Windows.Forms.MenuStrip",
				"System.Windows.Forms.StatusStrip",
				"System.Windows.Forms.StatusBar",
				"DevExpress.XtraBars.Ribbon.RibbonStatusBar",
				"DevExpress.XtraBars.Ribbon.RibbonControl",
				"DevExpress.XtraBars.Navigation.OfficeNavigationBar",
				"DevExpress.XtraBars.Navigation.TileNavPane",
				"DevExpress.XtraBars.TabFormControl",
				"DevExpress.XtraBars.FluentDesignSystem.FluentDesignFormControl",
				"DevExpress.XtraBars.ToolbarForm.ToolbarFormControl"
			});
			((global::System.Windows.Forms.Control)dockPanelKeyDrivers).Controls.Add(controlContainer6);
			dockPanelKeyDrivers.Dock = global::DevExpress.XtraBars.Docking.DockingStyle.Fill;
			dockPanelKeyDrivers.ID = new global::System.Guid("cdf46fa7-8210-48d9-b097-7781dd35d820");
			dockPanelKeyDrivers.Location = new global::System.Drawing.Point(3, 27);
			((global::System.Windows.Forms.Control)dockPanelKeyDrivers).Name = "dockPanelKeyDrivers";
			dockPanelKeyDrivers.OriginalSize = new global::System.Drawing.Size(1293, 303);
			dockPanelKeyDrivers.SavedDock = global::DevExpress.XtraBars.Docking.DockingStyle.Fill;
			dockPanelKeyDrivers.SavedIndex = 4;
			dockPanelKeyDrivers.SavedParent = dockPanel1;
			dockPanelKeyDrivers.Size = new global::System.Drawing.Size(562, 313);
			((global::System.Windows.Forms.Control)dockPanelKeyDrivers).Text = "Key Drivers";
			dockPanelKeyDrivers.Visibility = global::DevExpress.XtraBars.Docking.DockVisibility.Hidden;
			dockPanel1.ActiveChild = dockPanelDetails;
			((global::System.Windows.Forms.Control)dockPanel1).Controls.Add(dockPanelDetails);
			((global::System.Windows.Forms.Control)dockPanel1).Controls.Add(dockPanelSummary);
			((global::System.Windows.Forms.Control)dockPanel1).Controls.Add(dockPanelCorrelations);
			((global::System.Windows.Forms.Control)dockPanel1).Controls.Add(dockPanelClustering);
			((global::System.Windows.Forms.Control)dockPanel1).Controls.Add(dockPanelKeyDrivers);
			dockPanel1.Dock = global::DevExpress.XtraBars.Docking.DockingStyle.Right;
			dockPanel1.FloatSize = new global::System.Drawing.Size(1287, 307);
			dockPanel1.FloatVertical = true;
			dockPanel1.ID = new global::System.Guid("8de67bf1-09cb-432b-b32f-64799654448c");
			dockPanel1.Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)dockPanel1).Name = "dockPanel1";
			dockPanel1.OriginalSize = new global::System.Drawing.Size(391, 369);
			dockPanel1.Size = new global::System.Drawing.Size(569, 369);
			dockPanel1.Tabbed = true;
			((global::System.Windows.Forms.Control)dockPanel1).Text = "panelContainer1";
			((global::System.Windows.Forms.Control)dockPanelDetails).Controls.Add(controlContainer3);
			dockPanelDetails.Dock = global::DevExpress.XtraBars.Docking.DockingStyle.Fill;
			dockPanelDetails.FloatSize = new global::System.Drawing.Size(1287, 307);
			dockPanelDetails.FloatVertical = true;
			dockPanelDetails.ID = new global::System.Guid("82e62e50-b2cc-4297-b274-b272f2bff65a");
			dockPanelDetails.Location = new global::System.Drawing.Point(3, 27);
			((global::System.Windows.Forms.Control)dockPanelDetails).Name = "dockPanelDetails";
			dockPanelDetails.OriginalSize = new global::System.Drawing.Size(200, 200);
			dockPanelDetails.Size = new global::System.Drawing.Size(562, 313);
			((global::System.Windows.Forms.Control)dockPanelDetails).Text = "Details";
			((global::System.Windows.Forms.Control)dockPanelSummary).Controls.Add(controlContainer4);
			dockPanelSummary.Dock = global::DevExpress.XtraBars.Docking.DockingStyle.Fill;
			dockPanelSummary.ID = new global::System.Guid("13ee5d4a-b486-4f55-a9df-3088b51f6c11");
			dockPanelSummary.Location = new global::System.Drawing.Point(3, 27);
			((global::System.Windows.Forms.Control)dockPanelSummary).Name = "dockPanelSummary";
			dockPanelSummary.OriginalSize = new global::System.Drawing.Size(200, 200);
			dockPanelSummary.Size = new global::System.Drawing.Size(562, 313);
			((global::System.Windows.Forms.Control)dockPanelSummary).Text = "Summary";
			((global::System.Windows.Forms.Control)dockPanelCorrelations).Controls.Add(controlContainer5);
			dockPanelCorrelations.Dock = global::DevExpress.XtraBars.Docking.DockingStyle.Fill;
			dockPanelCorrelations.ID = new global::System.Guid("bcfc6a25-8703-448f-8e70-0c532cd892c5");
			dockPanelCorrelations.Location = new global::System.Drawing.Point(3, 27);
			((global::System.Windows.Forms.Control)dockPanelCorrelations).Name = "dockPanelCorrelations";
			dockPanelCorrelations.OriginalSize = new global::System.Drawing.Size(200, 200);
			dockPanelCorrelations.Size = new global::System.Drawing.Size(562, 313);
			((global::System.Windows.Forms.Control)dockPanelCorrelations).Text = "Correlations";
			((global::System.Windows.Forms.Control)dockPanelClustering).Controls.Add(dockPanel4_Container);
			dockPanelClustering.Dock = global::DevExpress.XtraBars.Docking.DockingStyle.Fill;
			dockPanelClustering.ID = new global::System.Guid("ff2e937e-6f6b-4626-8ef6-be9eb2a6f780");
			dockPanelClustering.Location = new global::System.Drawing.Point(3, 27);
			((global::System.Windows.Forms.Control)dockPanelClustering).Name = "dockPanelClustering";
			dockPanelClustering.OriginalSize = new global::System.Drawing.Size(200, 200);
			dockPanelClustering.Size = new global::System.Drawing.Size(562, 313);
			((global::System.Windows.Forms.Control)dockPanelClustering).Text = "Clustering";
			((global::System.Windows.Forms.Control)panelContainer1).Controls.Add(dockPanelAreas);
			((global::System.Windows.Forms.Control)panelContainer1).Controls.Add(dockPanelCounts);
			panelContainer1.Dock = global::DevExpress.XtraBars.Docking.DockingStyle.Left;
			panelContainer1.ID = new global::System.Guid("a9ec5de6-2a7d-406f-b426-954abaf0a243");
			panelContainer1.Location = new global::System.Drawing.Point(0, 97);
			((global::System.Windows.Forms.Control)panelContainer1).Name = "panelContainer1";
			panelContainer1.OriginalSize = new global::System.Drawing.Size(311, 247);
			panelContainer1.Size = new global::System.Drawing.Size(311, 672);
			((global::System.Windows.Forms.Control)panelContainer1).Text = "panelContainer1";
			((global::System.Windows.Forms.Control)dockPanelAreas).Controls.Add(dockPanel2_Container);
			dockPanelAreas.Dock = global::DevExpress.XtraBars.Docking.DockingStyle.Fill;
			dockPanelAreas.ID = new global::System.Guid("014f1071-45df-4f8e-8176-ff82cdadb683");
			dockPanelAreas.Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)dockPanelAreas).Name = "dockPanelAreas";
			dockPanelAreas.OriginalSize = new global::System.Drawing.Size(311, 399);
			dockPanelAreas.Size = new global::System.Drawing.Size(311, 336);
			((global::System.Windows.Forms.Control)dockPanelAreas).Text = "Areas";
			((global::System.Windows.Forms.Control)dockPanelCounts).Controls.Add(dockPanel3_Container);
			dockPanelCounts.Dock = global::DevExpress.XtraBars.Docking.DockingStyle.Fill;
			dockPanelCounts.ID = new global::System.Guid("4aa0ef20-e404-4c56-9c4f-f1cee120a348");
			dockPanelCounts.Location = new global::System.Drawing.Point(0, 336);
			((global::System.Windows.Forms.Control)dockPanelCounts).Name = "dockPanelCounts";
			dockPanelCounts.OriginalSize = new global::System.Drawing.Size(311, 399);
			dockPanelCounts.Size = new global::System.Drawing.Size(311, 336);
			((global::System.Windows.Forms.Control)dockPanelCounts).Text = "Counts";
			((global::System.Windows.Forms.Control)dockPanel3).Controls.Add(dockPanel1);
			((global::System.Windows.Forms.Control)dockPanel3).Controls.Add(dockPanelCharts);
			dockPanel3.Dock = global::DevExpress.XtraBars.Docking.DockingStyle.Bottom;
			dockPanel3.FloatSize = new global::System.Drawing.Size(1287, 307);
			dockPanel3.FloatVertical = true;
			dockPanel3.ID = new global::System.Guid("02ef07b9-5b7c-4428-bd1a-265ef3f4a53b");
			dockPanel3.Location = new global::System.Drawing.Point(311, 400);
			((global::System.Windows.Forms.Control)dockPanel3).Name = "dockPanel3";
			dockPanel3.OriginalSize = new global::System.Drawing.Size(220, 369);
			dockPanel3.Size = new global::System.Drawing.Size(1293, 369);
			((global::System.Windows.Forms.Control)dockPanel3).Text = "panelContainer1";
			((global::System.Windows.Forms.Control)dockPanelCharts).Controls.Add(dockPanel1_Container);
			dockPanelCharts.Dock = global::DevExpress.XtraBars.Docking.DockingStyle.Right;
			dockPanelCharts.FloatSize = new global::System.Drawing.Size(917, 200);
			dockPanelCharts.ID = new global::System.Guid("d5cd51e7-d796-49fa-a32e-c5465b254e4b");
			dockPanelCharts.Location = new global::System.Drawing.Point(569, 0);
			((global::System.Windows.Forms.Control)dockPanelCharts).Name = "dockPanelCharts";
			dockPanelCharts.OriginalSize = new global::System.Drawing.Size(498, 369);
			dockPanelCharts.Size = new global::System.Drawing.Size(724, 369);
			((global::System.Windows.Forms.Control)dockPanelCharts).Text = "Charts";
			((global::System.Windows.Forms.Control)dockPanelMap).Controls.Add(controlContainer2);
			dockPanelMap.Dock = global::DevExpress.XtraBars.Docking.DockingStyle.Float;
			dockPanelMap.DockedAsTabbedDocument = true;
			dockPanelMap.FloatLocation = new global::System.Drawing.Point(1268, 320);
			dockPanelMap.FloatSize = new global::System.Drawing.Size(449, 403);
			dockPanelMap.ID = new global::System.Guid("096ed7c2-cbcc-40ac-840d-029ebb5302c3");
			dockPanelMap.Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)dockPanelMap).Name = "dockPanelMap";
			dockPanelMap.Options.FloatOnDblClick = false;
			dockPanelMap.OriginalSize = new global::System.Drawing.Size(200, 200);
			dockPanelMap.SavedIndex = 3;
			dockPanelMap.SavedMdiDocument = true;
			dockPanelMap.SavedMdiDocumentIndex = 1;
			dockPanelMap.Size = new global::System.Drawing.Size(659, 274);
			((global::System.Windows.Forms.Control)dockPanelMap).Text = "Map";
			((global::System.Windows.Forms.Control)dockPanelTable).Controls.Add(controlContainer1);
			dockPanelTable.Dock = global::DevExpress.XtraBars.Docking.DockingStyle.Float;
			dockPanelTable.DockedAsTabbedDocument = true;
			dockPanelTable.FloatLocation = new global::System.Drawing.Point(607, 191);
			dockPanelTable.FloatSize = new global::System.Drawing.Size(420, 403);
			dockPanelTable.ID = new global::System.Guid("026ccd84-831a-4152-be54-ab32fbb62d45");
			dockPanelTable.Location = new global::System.Drawing.Point(0, 0);
			((global::System.Windows.Forms.Control)dockPanelTable).Name = "dockPanelTable";
			dockPanelTable.Options.FloatOnDblClick = false;
			dockPanelTable.OriginalSize = new global::System.Drawing.Size(200, 200);
			dockPanelTable.SavedIndex = 2;
			dockPanelTable.SavedMdiDocument = true;
			dockPanelTable.SavedMdiDocumentIndex = 0;
			dockPanelTable.Size = new global::System.Drawing.Size(616, 274);
			((global::System.Windows.Forms.Control)dockPanelTable).Text = "Data";
			toolTipController1.AllowHtmlText = true;
			toolTipController1.KeepWhileHovered = true;
			toolTipController1.GetActiveObjectInfo += OnToolTipControllerGetActiveObjectInfo;
			panelContainer2.Dock = global::DevExpress.XtraBars.Docking.DockingStyle.Bottom;
			panelContainer2.FloatSize = new global::System.Drawing.Size(917, 200);
			panelContainer2.FloatVertical = true;
			panelContainer2.ID = new global::System.Guid("64202907-5a43-451a-9e98-f7238ddb5868");
			panelContainer2.Location = new global::System.Drawing.Point(0, 499);
			((global::System.Windows.Forms.Control)panelContainer2).Name = "panelContainer2";
			panelContainer2.OriginalSize = new global::System.Drawing.Size(220, 270);
			panelContainer2.Size = new global::System.Drawing.Size(1604, 270);
			((global::System.Windows.Forms.Control)panelContainer2).Text = "panelContainer2";
			((global::System.Windows.Forms.Control)toolbarFormControl1).Location = new global::System.Drawing.Point(0, 0);
			((global::DevExpress.XtraBars.Controls.CustomControl)toolbarFormControl1).Manager = toolbarFormManager1;
			((global::System.Windows.Forms.Control)toolbarFormControl1).Name = "toolbarFormControl1";
			((global::System.Windows.Forms.Control)toolbarFormControl1).Size = new global::System.Drawing.Size(1604, 31);
			((global::System.Windows.Forms.Control)toolbarFormControl1).TabIndex = 8;
			((global::System.Windows.Forms.Control)toolbarFormControl1).TabStop = false;
			toolbarFormControl1.ToolbarForm = this;
			toolbarFormManager1.DockControls.Add(barDockControl1);
			toolbarFormManager1.DockControls.Add(barDockControl2);
			toolbarFormManager1.DockControls.Add(barDockControl3);
			toolbarFormManager1.DockControls.Add(barDockControl4);
			toolbarFormManager1.Form = this;
			toolbarFormManager1.MaxItemId = 2;
			((global::System.Windows.Forms.Control)barDockControl1).CausesValidation = false;
			barDockControl1.Dock = global::System.Windows.Forms.DockStyle.Top;
			barDockControl1.Location = new global::System.Drawing.Point(0, 31);
			barDockControl1.Manager = toolbarFormManager1;
			barDockControl1.Size = new global::System.Drawing.Size(1604, 0);
			((global::System.Windows.Forms.Control)barDockControl2).CausesValidation = false;
			barDockControl2.Dock = global::System.Windows.Forms.DockStyle.Bottom;
			barDockControl2.Location = new global::System.Drawing.Point(0, 791);
			barDockControl2.Manager = toolbarFormManager1;
			barDockControl2.Size = new global::System.Drawing.Size(1604, 0);
			((global::System.Windows.Forms.Control)barDockControl3).CausesValidation = false;
			barDockControl3.Dock = global::System.Windows.Forms.DockStyle.Left;
			barDockControl3.Location = new global::System.Drawing.Point(0, 31);
			barDockControl3.Manager = toolbarFormManager1;
			barDockControl3.Size = new global::System.Drawing.Size(0, 760);
			((global::System.Windows.Forms.Control)barDockControl4).CausesValidation = false;
			barDockControl4.Dock = global::System.Windows.Forms.DockStyle.Right;
			barDockControl4.Location = new global::System.Drawing.Point(1604, 31);
			barDockControl4.Manager = toolbarFormManager1;
			barDockControl4.Size = new global::System.Drawing.Size(0, 760);
			dockPanel2.Dock = global::DevExpress.XtraBars.Docking.DockingStyle.Bottom;
			dockPanel2.FloatSize = new global::System.Drawing.Size(1287, 307);
			dockPanel2.FloatVertical = true;
			dockPanel2.ID = new global::System.Guid("52a62bb6-5eba-4d37-a01e-e84809304ae0");
			dockPanel2.Location = new global::System.Drawing.Point(0, 499);
			((global::System.Windows.Forms.Control)dockPanel2).Name = "dockPanel2";
			dockPanel2.OriginalSize = new global::System.Drawing.Size(220, 270);
			dockPanel2.Size = new global::System.Drawing.Size(1604, 270);
			((global::System.Windows.Forms.Control)dockPanel2).Text = "panelContainer1";
			defaultToolTipController1.SetAllowHtmlText(this, global::DevExpress.Utils.DefaultBoolean.Default);
			base.AutoScaleDimensions = new global::System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new global::System.Drawing.Size(1604, 791);
			base.Controls.Add(notificationPanel);
			base.Controls.Add(dockPanel3);
			base.Controls.Add(panelContainer1);
			base.Controls.Add(barDockControlLeft);
			base.Controls.Add(barDockControlRight);
			base.Controls.Add(barDockControlBottom);
			base.Controls.Add(barDockControlTop);
			base.Controls.Add(barDockControl3);
			base.Controls.Add(barDockControl4);
			base.Controls.Add(barDockControl2);
			base.Controls.Add(barDockControl1);
			base.Controls.Add(toolbarFormControl1);
			((global::DevExpress.XtraEditors.BaseFormIconOptions)base.IconOptions).Icon = global::welveren.Properties.Resources.glxdm;
			base.KeyPreview = true;
			base.Name = "DefaultForm";
			ToolbarFormControl = toolbarFormControl1;
			KeyDown += new global::System.Windows.Forms.KeyEventHandler(DefaultForm_KeyDown);
			((global::System.ComponentModel.ISupportInitialize)documentGroup1).EndInit();
			((global::System.ComponentModel.ISupportInitialize)document1).EndInit();
			((global::System.ComponentModel.ISupportInitialize)documentGroup2).EndInit();
			((global::System.ComponentModel.ISupportInitialize)document2).EndInit();
			((global::System.ComponentModel.ISupportInitialize)repositoryItemProgressBar1).EndInit();
			((global::System.ComponentModel.ISupportInitialize)repComboDataset).EndInit();
			((global::System.ComponentModel.ISupportInitialize)repComboTimeSeries).EndInit();
			((global::System.ComponentModel.ISupportInitialize)repCheckView).EndInit();
			((global::System.ComponentModel.ISupportInitialize)repComboSumLevel).EndInit();
			((global::System.ComponentModel.ISupportInitialize)repComboGeoComp).EndInit();
			((global::System.ComponentModel.ISupportInitialize)repComboCharIter).EndInit();
			((global::System.ComponentModel.ISupportInitialize)barManager1).EndInit();
			((global::System.ComponentModel.ISupportInitialize)popupMenu1).EndInit();
			((global::System.ComponentModel.ISupportInitialize)documentManager1).EndInit();
			((global::System.Windows.Forms.Control)dockPanel2_Container).ResumeLayout(false);
			((global::System.Windows.Forms.Control)dockPanel3_Container).ResumeLayout(false);
			((global::System.ComponentModel.ISupportInitialize)panelControl2).EndInit();
			((global::System.Windows.Forms.Control)panelControl2).ResumeLayout(false);
			((global::System.Windows.Forms.Control)controlContainer3).ResumeLayout(false);
			((global::System.Windows.Forms.Control)controlContainer4).ResumeLayout(false);
			((global::System.Windows.Forms.Control)dockPanel1_Container).ResumeLayout(false);
			((global::System.Windows.Forms.Control)controlContainer1).ResumeLayout(false);
			((global::System.Windows.Forms.Control)controlContainer2).ResumeLayout(false);
			((global::System.Windows.Forms.Control)controlContainer5).ResumeLayout(false);
			((global::System.Windows.Forms.Control)dockPanel4_Container).ResumeLayout(false);
			((global::System.Windows.Forms.Control)controlContainer6).ResumeLayout(false);
			((global::System.ComponentModel.ISupportInitialize)tabbedView1).EndInit();
			((global::System.ComponentModel.ISupportInitialize)notificationPanel).EndInit();
			((global::System.ComponentModel.ISupportInitialize)dockManager1).EndInit();
			((global::System.Windows.Forms.Control)dockPanelKeyDrivers).ResumeLayout(false);
			((global::System.Windows.Forms.Control)dockPanel1).ResumeLayout(false);
			((global::System.Windows.Forms.Control)dockPanelDetails).ResumeLayout(false);
			((global::System.Windows.Forms.Control)dockPanelSummary).ResumeLayout(false);
			((global::System.Windows.Forms.Control)dockPanelCorrelations).ResumeLayout(false);
			((global::System.Windows.Forms.Control)dockPanelClustering).ResumeLayout(false);
			((global::System.Windows.Forms.Control)panelContainer1).ResumeLayout(false);
			((global::System.Windows.Forms.Control)dockPanelAreas).ResumeLayout(false);
			((global::System.Windows.Forms.Control)dockPanelCounts).ResumeLayout(false);
			((global::System.Windows.Forms.Control)dockPanel3).ResumeLayout(false);
			((global::System.Windows.Forms.Control)dockPanelCharts).ResumeLayout(false);
			((global::System.Windows.Forms.Control)dockPanelMap).ResumeLayout(false);
			((global::System.Windows.Forms.Control)dockPanelTable).ResumeLayout(false);
			((global::System.ComponentModel.ISupportInitialize)toolbarFormControl1).EndInit();
			((global::System.ComponentModel.ISupportInitialize)toolbarFormManager1).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
