using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.ToolbarForm;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using Lanvedor.Reports;
using welveren.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace welveren {
	public partial class DefaultForm : DevExpress.XtraBars.ToolbarForm.ToolbarForm, Lanvedor.Reports.IProductForm {
		/// <summary>
		/// File dialog filter in Windows Forms syntax: description and pattern alternate, separated
		/// by '|'. Each description|pattern pair is one entry in the file type list.
		/// </summary>
		private const string FILTER_SEL = "Selection files (*.sel)|*.sel|All Files|*.*";
		/// <summary>
		/// The FileDialog FilterIndex is 1-based over these pairs: CSV is 1, DBase is 2, Shapefile
		/// archive is 3 and All Files is 4. Code that branches on the chosen index must agree with
		/// this order.
		/// </summary>
		private const string EXPORT_FILTER = "CSV files (*.csv)|*.csv|DBase files (*.dbf)|*.dbf|Shapefile Archives (*.zip)|*.zip|All Files|*.*";
		/// <summary>
		/// Same as EXPORT_FILTER without the shapefile entry, so All Files moves from index 4 to
		/// index 3. The same FilterIndex means a different format depending on which of the two
		/// strings was assigned.
		/// </summary>
		private const string EXPORT_FILTER_NO_SHP = "CSV files (*.csv)|*.csv|DBase files (*.dbf)|*.dbf|All Files|*.*";
		/// <summary>
		/// Keys are plain strings, so any code that reads or writes them must use exactly this
		/// spelling and case.
		/// </summary>
		private const string KEY_COUNTS = "COUNTS";
		private const string KEY_GEOS = "GEOS";
		private const string DEFAULT_STATUSBAR_TEXT = "Ready";
		/// <summary>
		/// Registry subkey path, relative to a hive chosen where it is opened. The doubled
		/// backslashes are C# escapes, so the stored path uses single '\' separators.
		/// </summary>
		private const string LAYOUT_REGISTRY_PATH = "Software\\TorneRen\\Data&Maps\\Layout";
		/// <summary>
		/// Keyed by object identity, so one tooltip text per UI element. Dictionary.Add with an
		/// existing key throws ArgumentException, while the indexer overwrites the old text.
		/// </summary>
		private Dictionary<object, string> toolTips = new Dictionary<object, string>();
		/// <summary>
		/// At most one action per Shortcut value. Registering the same key combination again needs
		/// the indexer, because Add throws on a duplicate key.
		/// </summary>
		private Dictionary<Shortcut, System.Action> shortcuts = new Dictionary<Shortcut, System.Action>();
		/// <summary>
		/// Pairs each toolbar button with the dock panel it controls. Because the field is
		/// readonly, it can be assigned only in a field initializer or a constructor.
		/// </summary>
		readonly (BarButtonItem btn, DockPanel panel)[] uiElems;
		/// <summary>
		/// Pairs each toolbar button with the map mode it stands for. Like uiElems, it is readonly
		/// and fixed once construction ends.
		/// </summary>
		readonly (BarButtonItem btn, welveren.Controls.WelveRenMapControl.MapMode mode)[] buttonModePairs;
		/// <summary>
		/// Starts false. It is a plain bool with no locking, so it only makes sense on the UI
		/// thread, where Windows Forms events are raised.
		/// </summary>
		private bool suppressEvents = false;
		private DefaultToolTipController defaultToolTipController1;
		private IContainer components;
		private ToolbarFormManager toolbarFormManager1;
		private BarDockControl barDockControl1;
		private BarDockControl barDockControl2;
		private BarDockControl barDockControl3;
		private BarDockControl barDockControl4;
		private BarManager barManager1;
		private Bar barView;
		private Bar bar2;
		private Bar bar3;
		private BarButtonItem btnAreas;
		private BarButtonItem btnCounts;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DockManager dockManager1;
		private DockPanel dockPanelCounts;
		private ControlContainer dockPanel3_Container;
		private DevExpress.XtraEditors.PanelControl panelControl2;
		private DockPanel dockPanelAreas;
		private ControlContainer dockPanel2_Container;
		private DockPanel dockPanelCharts;
		
		private CountsPane countsPane;
		private GeoPane geoPane;
		private DevExpress.XtraBars.BarButtonItem menuFileExit;
		private DevExpress.XtraBars.Docking.DockPanel panelContainer1;
		private BarStaticItem statusText;
		private ControlContainer dockPanel1_Container;
		private XtraUserControl xtraUserControl1;
		private DevExpress.XtraBars.Docking2010.DocumentManager documentManager1;
		private DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView tabbedView1;
		private DockPanel dockPanelTable;
		private ControlContainer controlContainer1;
		private DockPanel dockPanelMap;
		private ControlContainer controlContainer2;
		private DataPane dataPane;
		private MapPane mapPane;
		private ChartPane chartPane;
		private DevExpress.XtraBars.BarButtonItem barButtonExport;
		private DevExpress.XtraBars.BarButtonItem btnMap;
		private DevExpress.XtraBars.BarButtonItem btnTable;
		private DevExpress.XtraBars.BarButtonItem btnCharts;
		private DockPanel dockPanelDetails;
		private ControlContainer controlContainer3;
		private DockPanel panelContainer2;
		private welveren.Controls.GeoDetailsPane geoDetailsPane;
		private XtraSaveFileDialog saveDialog;
		private BarEditItem barProgress;
		private BarButtonItem barButtonCancel;
		private BarStaticItem barFiller;
		private BarButtonItem btnViewHelp;
		private BarButtonItem btnAbout;
		private BarButtonItem btnSelectAllGeos;
		private BarButtonItem btnSelectNoneGeos;
		private BarButtonItem btnDetails;
		private BarButtonItem btnInvertSelectionGeos;
		private BarButtonItem barSelectAllCounts;
		private BarButtonItem barSelectNoneCounts;
		private BarButtonItem barInvertSelection;
		private Bar barMap;
		internal BarButtonItem btnSelectionModeToggle;
		internal BarButtonItem btnSelectionModeRadius;
		internal BarButtonItem btnSelectionModeBounds;
		internal BarButtonItem barSelectionToolRadius;
		internal BarButtonItem barSelectionToolBounds;
		internal BarButtonItem barThematicMap;
		private BarButtonItem barDefaultSelection;
		private BarButtonItem btnOptions;
		private BarSubItem barSubItem1;
		private BarSubItem menuView;
		private BarSubItem barSubItem3;
		private BarSubItem menuMap;
		private BarSubItem barSubItem6;
		private BarSubItem barSubItem7;
		private BarButtonItem btnCustomize;
		private SkinBarSubItem skinBarSubItem1;
		private SkinPaletteDropDownButtonItem skinPaletteDropDownButtonItem1;
		private Bar barSumLev;
		private BarEditItem barComboDataset;
		private BarEditItem barCheckView;
		private BarEditItem barComboSumLevel;
		private BarEditItem barComboGeoComp;
		private BarEditItem barComboCharIter;
		private BarButtonItem btnMapImages;
		protected BarSubItem barSubItem4;
		private BarEditItem barComboTimeSeries;
		private BarButtonItem barButtonSaveSelection;
		private BarButtonItem barButtonRestoreSelection;
		private XtraOpenFileDialog openDialog;
		private BarButtonItem btnSummary;
		private DockPanel dockPanelSummary;
		private ControlContainer controlContainer4;
		private SummaryPane summaryPane;
		private DockPanel dockPanel1;
		private BarButtonItem btnInstaller;
		private BarButtonItem btnQuickTour;
		private RepositoryItemProgressBar repositoryItemProgressBar1;
		private RepositoryItemComboBox repComboDataset;
		private RepositoryItemComboBox repComboTimeSeries;
		private RepositoryItemCheckEdit repCheckView;
		private RepositoryItemComboBox repComboSumLevel;
		private RepositoryItemComboBox repComboGeoComp;
		private RepositoryItemComboBox repComboCharIter;
		private DevExpress.Utils.ToolTipController toolTipController1;
		private Bar barData;
		private BarButtonItem barButtonCalcCol;
		private BarButtonItem barButtonShowFindPanel;
		private BarButtonItem barButtonFindPanelModeFind;
		private BarButtonItem barButtonFindPanelModeFilter;
		private BarButtonItem barButtonAutoFilterRow;
		private BarButtonItem barButtonSetSelection;
		private BarSubItem barSubItem8;
		private BarSubItem barSubItem9;
		private XtraSaveFileDialog exportDialog;
		private BarButtonItem btnToggleSparklines;
		private BarSubItem menuSparklineStyles;
		private BarButtonItem btnSparklineStyleArea;
		private BarButtonItem btnSparklineStyleLine;
		private BarButtonItem btnSparklineStyleBars;
		private BarButtonItem barButtonItem1;
		private PopupMenu popupMenu1;
		private BarButtonItem menuToggleSparklines;
		private BarButtonItem btnFindAddress;
		private DockPanel dockPanelCorrelations;
		private ControlContainer controlContainer5;
		private BarButtonItem btnResetLayout;
		private DockPanel dockPanel2;
		private DockPanel dockPanel3;
		private CorrelationsPane correlationsPane1;
		private BarButtonItem btnCorrelations;
		private DockPanel dockPanelClustering;
		private ControlContainer dockPanel4_Container;
		private welveren.Controls.ClusteringPane clusteringPane1;
		private BarButtonItem btnClustering;
		private BarButtonItem btnClearMarkers;
		private NotificationPanel notificationPanel;
		private BarStaticItem taskName;
		private DockPanel dockPanelKeyDrivers;
		private ControlContainer controlContainer6;
		private BarButtonItem btnKeyDrivers;
		private KeyDriversPane keyDriversPane1;
		private DevExpress.XtraBars.ToolbarForm.ToolbarFormControl toolbarFormControl1;
		private DevExpress.XtraBars.Docking2010.Views.Tabbed.DocumentGroup documentGroup1;
		private DevExpress.XtraBars.Docking2010.Views.Tabbed.Document document1;
		private DevExpress.XtraBars.Docking2010.Views.Tabbed.Document document2;
		private DevExpress.XtraBars.Docking2010.Views.Tabbed.DocumentGroup documentGroup2;

		/// <summary>
		/// InitializeComponent builds and wires the designer-declared controls, bars and dock
		/// panels. Code that touches those fields must run after this call, because before it they
		/// are null.
		/// </summary>
		public DefaultForm() {
			InitializeComponent();
		}

	}
}
