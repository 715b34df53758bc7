/*
 * Shows a RequestHost's table in a read-only DevExpress grid bound to a VirtualDataSource, keeps
 * the grid's rows, columns, focus and sparklines in step with host events, and reports the user's
 * focus, filter and layout changes back. Setting Host subscribes to host events. A table source
 * change builds a new data source and reloads the columns; later data source notifications either
 * rebuild the columns or only update which ones are visible. Focus flows both ways: host focus
 * changes move the focused row with suppressEvents set, while user row changes are debounced
 * through a one-shot timer before they write Host.FocusedGeography. Grid rows are filtered indices
 * and the host uses unfiltered geography indices, so every crossing goes through
 * GetGeographyIndex.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Sparkline;
using DevExpress.Utils;
using DevExpress.Utils.Extensions;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraSplashScreen;
using Lanvedor.Reports;
using MiscUtils;
using welveren.Background;
using welveren.DataManagement;

namespace welveren.Controls;

public class DataPane : XtraUserControl {
	/// <summary>
	/// Field names of columns that draw a sparkline beside their value; OnCustomDrawCell and every
	/// width calculation read it, and a table source change clears it.
	/// </summary>
	private readonly HashSet<string> sparklines = [];

	/// <summary>
	/// Pixels reserved inside a cell for the sparkline, added to a column's best width whenever its
	/// field is in sparklines.
	/// </summary>
	private const int SPARKLINE_WIDTH = 80;

	private VirtualDataSource? ds;

	private Form? parentForm;

	private RequestHost? host;

	private const int FOCUSED_ROW_TIMER_PERIOD = 100;

	/// <summary>
	/// One-shot timer that delays reporting row focus to the host; it is created disarmed (due time
	/// -1) and armed by OnFocusedRowChanged.
	/// </summary>
	private readonly System.Threading.Timer focusedRowTimer;
	/// <summary>
	/// Counts timer callbacks in progress; only the callback that raises it to 1 posts work to the
	/// UI thread, so overlapping callbacks post at most once.
	/// </summary>
	private int timerSemaphore;

	/// <summary>
	/// Set while this control moves focus or rebinds itself, so OnFocusedRowChanged does not arm
	/// the timer and echo the change back to the host.
	/// </summary>
	private bool suppressEvents;

	/// <summary>
	/// Buffer reused for every sparkline cell, holding one value per time series period; it is
	/// resized when the table source changes.
	/// </summary>
	private double[] timeSeriesValues = [];

	/// <summary>
	/// These three are created in OnLoad and stay null until then; OnCustomDrawCell skips sparkline
	/// drawing while info or painter is null.
	/// </summary>
	private RepositoryItemSparklineEdit? sparklineEdit;
	private SparklineEditViewInfo? info;
	private SparklineEditPainter? painter;

	private IContainer? components;
	private GridControl gridControl1;
	private GridView gridView1;
	
	/// <summary>
	/// Carries the current auto filter row and find panel visibility, so the owner can keep its
	/// toggles in sync after any grid layout change.
	/// </summary>
	internal event EventHandler<(bool showAutoFilterRow, bool showFindPanel)>? GridLayoutChanged;
	internal event EventHandler? FilterChanged;

	public DataPane() {
		InitializeComponent();

		BindEventHandlers();
		gridControl1.ToolTipController = new ToolTipController {
			AllowHtmlText = true
		};

		// Runs on a thread pool thread, so the grid work is posted to the UI thread instead of
		// being done here.
		focusedRowTimer = new System.Threading.Timer(_ => {
			if (Interlocked.Increment(ref timerSemaphore) == 1) {
				this.SafeBeginInvoke(_ => OnFocusedRowTimer());
			}
			Interlocked.Decrement(ref timerSemaphore);
		}, null, -1, -1);

		// When the bound value is null, shows the variable's raw value for the selected period
		// from RequestHost.Instance's filtered adapter; negative list source indices are left
		// alone.
		gridView1.CustomColumnDisplayText += (sender, e) => {
			if (e.Value is null && e.ListSourceRowIndex >= 0 && RequestHost.Instance != null) {
				e.DisplayText = (e.Column.Tag as IVariable)?.GetRawValue(RequestHost.Instance.FilteredAdapter, e.ListSourceRowIndex, Host.SelectedTimeSeries);
			}
		};
		gridView1.PopupMenuShowing += OnGridViewPopupMenuShowing;
		gridView1.ColumnFilterChanged += OnFilterChanged;

		this.AllowDrop = true;
		this.DragOver += (_, e) => e.Effect = DragDropEffects.None;
	}

	/// <summary>
	/// Yields -1 for a null column or one whose tag is not a LibraryVariable;
	/// OnHostFocusedVariableChanged compares this id with Host.FocusedVariable.
	/// </summary>
	private int GetColumnId(GridColumn? column) => (column?.Tag as LibraryVariable)?.CountInformation.id ?? -1;
	
	/// <summary>
	/// Assigning a host subscribes to its events. ClusteringChanged and SimilarityDataChanged are
	/// attached later, in OnHostTableSourceChanged, and UnbindEventHandlers detaches all of them.
	/// </summary>
	public RequestHost Host {
		get => host!;
		set {
			host = value;

			if (host is not null) {
				host.TableSourceChanged += OnHostTableSourceChanged;
				host.SelectedTimeSeriesChanged += OnHostSelectedTimeSeriesChanged;
				host.GeographySelectionChanged += OnHostGeographySelectionChanged;
				host.FocusedGeographyChanged += OnHostFocusedGeographyChanged;
				host.FocusedVariableChanged += OnHostFocusedVariableChanged;
				host.SparklineToggleRequested += OnHostSparklineToggleRequested;
				host.SparklineStyleChanged += OnHostSparklineStyleChanged;
				host.ToggleSparklines += OnHostToggleSparklines;
				host.CalculatedVariableChanged += OnCalculatedVariableChanged;
				host.SubsetData.CalculationCompleted += OnHostSubsetDataCalculationCompleted;
			}
		}
	}

	/// <summary>
	/// May be raised off the UI thread, so it re-posts itself; on the UI thread it hooks
	/// TaskFinished so the grid refreshes once that calculation finishes. Each call adds another
	/// handler to the given data.
	/// </summary>
	private void OnHostSubsetDataCalculationCompleted(GeographySubsetData data) {
		if (this.InvokeRequired) {
			this.SafeBeginInvoke(_ => OnHostSubsetDataCalculationCompleted(data));
		} else {
			data.TaskFinished += delegate {
				gridControl1.SafeBeginInvoke(_ => {
					gridView1.RefreshData();
				});
			};
		}
	}

	/// <summary>
	/// Re-applies caption, tag, tooltip and format to the column of a calculated variable. For a
	/// numeric variable with Precision 2 the format becomes "##,0.00"; a null or zero precision
	/// gives "##,0"; non-numeric types get no format.
	/// </summary>
	private void OnCalculatedVariableChanged(object? sender, (string? oldName, string newName, string expression) e) {
		gridView1.LayoutChanged();

		GridColumn? col = gridView1.Columns.FirstOrDefault(c => c.FieldName == e.newName);
		if (col != null) {
			IVariable variable = Host.GetVariable(col.FieldName);
			col.Caption = variable.Caption;
			col.Tag = variable;
			col.ToolTip = variable.ToolTip;
			col.DisplayFormat.FormatType = MiscUtils.Util.IsNumeric(variable.Type) ? FormatType.Numeric : FormatType.None;
			col.DisplayFormat.FormatString = MiscUtils.Util.IsNumeric(variable.Type) ? (variable.Precision is > 0 ? "##,0." + new string('0', variable.Precision.Value) : "##,0") : string.Empty;
			col.OptionsFilter.ImmediateUpdateAutoFilter = false;
			
			// Scrolls the changed column into view.
			gridView1.MakeColumnVisible(col);
		}
	}

	/// <summary>
	/// Rebuilds all columns from ds and does nothing until ds exists. Visible order follows host
	/// selection: if the first and third of three variables are selected, their visible indices are
	/// 0, -1, 1, and -1 hides the column while keeping it in the collection.
	/// </summary>
	private void ReloadColumns() {
		if (ds is null) {
			return;
		}

		// Captured before the columns are cleared, so widths the user set survive the rebuild;
		// only new fields get a computed width.
		Dictionary<string, int> savedColumnWidths = gridView1.Columns.ToDictionary(c => c.FieldName, c => c.Width);

		// Rebinding moves the focused row, so events are suppressed and the focused handle is
		// restored at the end.
		suppressEvents = true;
		gridView1.BeginDataUpdate();
		int focusedRowHandle = gridView1.FocusedRowHandle;
		gridView1.Columns.Clear();
		// Clearing the source first makes the grid rebind even though the same ds object is
		// assigned again.
		gridControl1.DataSource = null;
		gridControl1.DataSource = ds;
		gridView1.PopulateColumns(ds);
		int visibleIndex = 0;
		foreach (GridColumn col in gridView1.Columns) {
			IVariable variable = Host.GetVariable(col.FieldName);
			col.Caption = variable.Caption;
			col.Tag = variable;
			col.Visible = true;
			col.VisibleIndex = Host.IsVariableSelected(variable) ? visibleIndex++ : -1;
			// A visible column keeps whatever sparkline state it had when ShowSparklines is off;
			// only hidden columns lose theirs.
			if (col.VisibleIndex >= 0 && Host.ShowSparklines) {
				ShowSparkline(col);
			} else if (col.VisibleIndex < 0) {
				HideSparkline(col);
			}
			col.ToolTip = variable.ToolTip;
			col.DisplayFormat.FormatType = MiscUtils.Util.IsNumeric(variable.Type) ? FormatType.Numeric : FormatType.None;
			col.DisplayFormat.FormatString = variable.FormatString;
			col.OptionsFilter.ImmediateUpdateAutoFilter = false;
			// For a new field the width is its best width, plus 80 when it shows a sparkline.
			col.Width = savedColumnWidths.TryGetValue(col.FieldName, out int savedWidth) ? savedWidth : col.GetBestWidth() + (sparklines.Contains(col.FieldName) ? SPARKLINE_WIDTH : 0);
		}

		// remove sparkline keys from columns that are not present
		sparklines.Except(gridView1.Columns.Select(c => c.FieldName)).ToList().ForEach(k => sparklines.Remove(k));
		
		gridView1.EndDataUpdate();
		// Restores the row that had focus before rebinding.
		gridView1.FocusedRowHandle = focusedRowHandle;
		suppressEvents = false;
	}

	private void BindEventHandlers() {
		Load += OnLoad;
		gridView1.FocusedRowChanged += OnFocusedRowChanged;
		gridControl1.MouseDoubleClick += OnGridControlMouseDoubleClick;
	}

	/// <summary>
	/// Called once, from OnParentFormClosed; it needs parentForm and host, which OnLoad and the
	/// Host setter provide.
	/// </summary>
	private void UnbindEventHandlers() {
		Load -= OnLoad;
		gridView1.FocusedRowChanged -= OnFocusedRowChanged;
		gridControl1.ToolTipController.GetActiveObjectInfo -= OnGridToolTipControllerGetActiveObjectInfo;
		gridControl1.MouseDoubleClick -= OnGridControlMouseDoubleClick;
		parentForm!.FormClosed -= OnParentFormClosed;
		host!.TableSourceChanged -= OnHostTableSourceChanged;
		host!.GeographySelectionChanged -= OnHostGeographySelectionChanged;
		host!.FocusedGeographyChanged -= OnHostFocusedGeographyChanged;
		host!.SelectedTimeSeriesChanged -= OnHostSelectedTimeSeriesChanged;
		host!.FocusedVariableChanged -= OnHostFocusedVariableChanged;
		host!.SparklineToggleRequested -= OnHostSparklineToggleRequested;
		host!.SparklineStyleChanged -= OnHostSparklineStyleChanged;
		host!.ToggleSparklines -= OnHostToggleSparklines;
		host!.CalculatedVariableChanged -= OnCalculatedVariableChanged;
		host!.SubsetData.CalculationCompleted -= OnHostSubsetDataCalculationCompleted;
		host!.ClusteringChanged -= OnHostClusteringChanged;
		host!.SimilarityDataChanged -= OnHostSimilarityDataChanged;
	}

	/// <summary>
	/// Maps each visible row position to a row handle, drops negative (non-data) handles, and
	/// converts the rest to unfiltered geography indices in display order.
	/// </summary>
	internal int[] GetExportRows() {
		// Takes the same lock on gridView1 as the other methods that read rows or focus.
		lock (gridView1) {
			return [.. Enumerable.Range(0, gridView1.RowCount).Select(row => gridView1.GetVisibleRowHandle(row)).Where(handle => handle >= 0).Select(handle => Host.GetGeographyIndex(gridView1.GetDataSourceRowIndex(handle), RequestHost.GeoMappingType.FilteredToUnfiltered))];
		}
	}

	/// <summary>
	/// ParentForm is read here rather than in the constructor, because the control has no parent
	/// until it is loaded.
	/// </summary>
	private void OnLoad(object? sender, EventArgs e) {
		(parentForm = ParentForm).FormClosed += OnParentFormClosed;
		gridControl1.ToolTipController.GetActiveObjectInfo += OnGridToolTipControllerGetActiveObjectInfo;

		// configure the sparkline edit and its view info and painter
		sparklineEdit = new RepositoryItemSparklineEdit {
			BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder,
			View = new AreaSparklineView()
		};
		gridControl1.RepositoryItems.Add(sparklineEdit);
		// One view info and painter are reused for every sparkline cell; a style change only swaps
		// sparklineEdit.View.
		info = (SparklineEditViewInfo)sparklineEdit.CreateViewInfo();
		painter = (SparklineEditPainter)sparklineEdit.CreatePainter();
	}

	/// <summary>
	/// After refreshing, focuses the row of the host's focused geography if it still passes the
	/// filter; otherwise, if any rows remain, reports the grid's own focused row to the host as the
	/// new focus.
	/// </summary>
	private void UpdateRowsVisibility() {
		lock (gridView1) {
			gridControl1.RefreshDataSource();

			if (Host.FocusedGeography >= 0 && gridView1.GetRowHandle(Host.GetGeographyIndex(Host.FocusedGeography, RequestHost.GeoMappingType.UnfilteredToFiltered)) is var rowHandle && rowHandle >= 0) {
				gridView1.FocusedRowHandle = rowHandle;
			} else if (gridView1.RowCount > 0) {
				Host.FocusedGeography = Host.GetGeographyIndex(gridView1.GetFocusedDataSourceRowIndex(), RequestHost.GeoMappingType.FilteredToUnfiltered);
			}
		}
	}

	/// <summary>
	/// Like ReloadColumns but keeps the existing columns and their widths; only columns that become
	/// visible are resized to best width plus sparkline room.
	/// </summary>
	private void UpdateColumnsVisibility() {
		lock (gridView1) {
			gridView1.BeginUpdate();
			int visibleIndex = 0;
			for (int index = 0, count = gridView1.Columns.Count; index < count; index++) {
				GridColumn col = gridView1.Columns[index];
				// Every column is expected to carry an IVariable tag, which ReloadColumns assigns;
				// a column without one throws.
				int value = Host.IsVariableSelected(col.Tag as IVariable ?? throw new Exception()) ? visibleIndex++ : -1;
				bool isNewlySelected = col.VisibleIndex < 0 && value >= 0;
				col.VisibleIndex = value;
				if (col.VisibleIndex >= 0 && Host.ShowSparklines) {
					ShowSparkline(col);
				} else if (col.VisibleIndex < 0) {
					HideSparkline(col);
				}
				if (isNewlySelected) {
					col.Width = col.GetBestWidth() + (sparklines.Contains(col.FieldName) ? SPARKLINE_WIDTH : 0);
				}
			}
			gridView1.EndUpdate();
		}
	}

	/// <summary>
	/// Runs on the UI thread once focus has stayed put for the timer period; a negative focused
	/// handle leaves the host's focus unchanged.
	/// </summary>
	private void OnFocusedRowTimer() {
		// Keeps the one-shot timer disarmed until the next row change.
		focusedRowTimer.Change(-1, -1);

		lock (gridView1) {
			if (gridView1.FocusedRowHandle >= 0) {
				Host.FocusedGeography = Host.GetGeographyIndex(gridView1.GetDataSourceRowIndex(gridView1.FocusedRowHandle), RequestHost.GeoMappingType.FilteredToUnfiltered);
			}
		}
	}

	internal void ShowFindPanel(bool show) {
		if (show) {
			gridView1.ShowFindPanel();
		} else {
			gridView1.HideFindPanel();
		}
	}

	internal void ShowAutoFilterRow(bool show) {
		gridView1.OptionsView.ShowAutoFilterRow = show;
	}

	public bool FindPanelModeFind {
		get => gridView1.OptionsFind.Behavior == FindPanelBehavior.Search;
		internal set => gridView1.OptionsFind.Behavior = value ? FindPanelBehavior.Search : FindPanelBehavior.Filter;
	}

	/// <summary>
	/// True when fewer rows are shown than the source holds, e.g. 45 of 120; with no ds the count
	/// is 0.
	/// </summary>
	public bool HasActiveFilter => gridView1.RowCount != (((System.Collections.ICollection?)ds)?.Count ?? 0);

	private void OnFilterChanged(object? sender, EventArgs e) => FilterChanged?.Invoke(this, EventArgs.Empty);

	/// <summary>
	/// Turns the current filter result into the host's geography selection, then clears the filter
	/// so the rows are no longer filtered twice.
	/// </summary>
	internal void Snapshot() {
		Host.ReplaceSelectedGeographies([.. Enumerable.Range(0, gridView1.RowCount).Select(row => gridView1.GetVisibleRowHandle(row)).Where(handle => handle >= 0).Select(handle => Host.GetGeographyIndex(gridView1.GetDataSourceRowIndex(handle), RequestHost.GeoMappingType.FilteredToUnfiltered))]);
		gridView1.ActiveFilterString = string.Empty;
	}

	/// <summary>
	/// Flips a column between plain and sparkline display and recomputes its width; nothing happens
	/// before a data source exists.
	/// </summary>
	internal void ToggleSparklineMode(GridColumn col) {
		if (col is null || ds is null) {
			return;
		}

		if (sparklines.Contains(col.FieldName)) {
			// turn the sparkline off
			HideSparkline(col);
			col.Width = col.GetBestWidth();
		} else {
			// show the sparkline
			ShowSparkline(col);
			col.Width = col.GetBestWidth() + SPARKLINE_WIDTH;
		}

		gridView1.LayoutChanged();
	}

	/// <summary>
	/// Adds the field only once, and only for numeric variables whose kind is not Special.
	/// </summary>
	private void ShowSparkline(GridColumn col) {
		// turn the sparkline on for numeric, non-special variables
		if (!sparklines.Contains(col.FieldName) && col.Tag is IVariable variable && MiscUtils.Util.IsNumeric(variable.Type) && variable.Kind != VariableKind.Special) {
			sparklines.Add(col.FieldName);
		}
	}

	private void HideSparkline(GridColumn col) => sparklines.Remove(col.FieldName);
	
	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Sets up a read-only grid without adding, deleting or user grouping, with cell multi-select;
	/// columns are not auto-populated or auto-sized because ReloadColumns populates them and sets
	/// widths itself.
	/// </summary>
	private void InitializeComponent() {
		gridControl1 = new GridControl();
		gridView1 = new GridView();
		((ISupportInitialize)gridControl1).BeginInit();
		((ISupportInitialize)gridView1).BeginInit();
		SuspendLayout();
		// 
		// gridControl1
		// 
		gridControl1.Dock = DockStyle.Fill;
		gridControl1.EmbeddedNavigator.Buttons.Append.Enabled = false;
		gridControl1.EmbeddedNavigator.Buttons.Append.Visible = false;
		gridControl1.EmbeddedNavigator.Buttons.CancelEdit.Enabled = false;
		gridControl1.EmbeddedNavigator.Buttons.CancelEdit.Visible = false;
		gridControl1.EmbeddedNavigator.Buttons.Edit.Enabled = false;
		gridControl1.EmbeddedNavigator.Buttons.Edit.Visible = false;
		gridControl1.EmbeddedNavigator.Buttons.EndEdit.Enabled = false;
		gridControl1.EmbeddedNavigator.Buttons.EndEdit.Visible = false;
		gridControl1.EmbeddedNavigator.Buttons.Remove.Enabled = false;
		gridControl1.EmbeddedNavigator.Buttons.Remove.Visible = false;
		gridControl1.Location = new System.Drawing.Point(0, 0);
		gridControl1.MainView = gridView1;
		gridControl1.Name = "gridControl1";
		gridControl1.Size = new System.Drawing.Size(797, 588);
		gridControl1.TabIndex = 0;
		gridControl1.UseEmbeddedNavigator = true;
		gridControl1.ViewCollection.AddRange([gridView1]);
		// 
		// gridView1
		// 
		gridView1.GridControl = gridControl1;
		gridView1.Name = "gridView1";
		gridView1.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
		gridView1.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
		gridView1.OptionsBehavior.AllowFixedGroups = DevExpress.Utils.DefaultBoolean.True;
		gridView1.OptionsBehavior.AllowGroupExpandAnimation = DevExpress.Utils.DefaultBoolean.True;
		gridView1.OptionsBehavior.AutoPopulateColumns = false;
		gridView1.OptionsBehavior.AutoUpdateTotalSummary = false;
		gridView1.OptionsBehavior.Editable = false;
		gridView1.OptionsBehavior.ReadOnly = true;
		gridView1.OptionsCustomization.AllowGroup = false;
		gridView1.OptionsMenu.EnableFooterMenu = false;
		gridView1.OptionsMenu.EnableGroupPanelMenu = false;
		gridView1.OptionsMenu.ShowAddNewSummaryItem = DevExpress.Utils.DefaultBoolean.False;
		gridView1.OptionsMenu.ShowDateTimeGroupIntervalItems = false;
		gridView1.OptionsMenu.ShowGroupSortSummaryItems = false;
		gridView1.OptionsMenu.ShowSummaryItemMode = DevExpress.Utils.DefaultBoolean.False;
		gridView1.OptionsSelection.MultiSelect = true;
		gridView1.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CellSelect;
		gridView1.OptionsView.BestFitMaxRowCount = 50;
		gridView1.OptionsView.BestFitMode = DevExpress.XtraGrid.Views.Grid.GridBestFitMode.Full;
		gridView1.OptionsView.ColumnAutoWidth = false;
		gridView1.OptionsView.EnableAppearanceEvenRow = true;
		gridView1.OptionsView.ShowGroupedColumns = true;
		gridView1.OptionsView.ShowGroupExpandCollapseButtons = false;
		gridView1.OptionsView.ShowGroupPanel = false;
		gridView1.CustomDrawCell += OnCustomDrawCell;
		gridView1.DoubleClick += OnGridViewDoubleClick;
		gridView1.Layout += OnGridViewLayout;
		// 
		// DataPane
		// 
		AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		AutoScaleMode = AutoScaleMode.Font;
		Controls.Add(gridControl1);
		this.Name = "DataPane";
		Size = new System.Drawing.Size(797, 588);
		((ISupportInitialize)gridControl1).EndInit();
		((ISupportInitialize)gridView1).EndInit();
		ResumeLayout(false);
	}

	/// <summary>
	/// Raised on every grid layout change so GridLayoutChanged reports the current toggle state.
	/// </summary>
	private void OnGridViewLayout(object? sender, EventArgs e) => GridLayoutChanged?.Invoke(this, (gridView1.OptionsView.ShowAutoFilterRow, gridView1.IsFindPanelVisible));
	
	/// <summary>
	/// Without a column under the pointer, a menu or a host, the menu is suppressed, so a row menu
	/// opens only over a cell.
	/// </summary>
	private void OnGridViewPopupMenuShowing(object? sender, PopupMenuShowingEventArgs e) {
		GridColumn? column = e.HitInfo.Column;

		if (column is null || e.Menu is null || e.Menu.Items is null || host is null) {
			e.Allow = false;
			return;
		}

		if (e.MenuType == GridMenuType.Column) {
			// intercept the column header menu before it is shown to:
			// - remove menu items we don't require
			// - add our own menu items
			foreach (DXMenuItem item in e.Menu.Items.Cast<DXMenuItem>()) {
				// Hides the customization and sort entries of the built-in column header menu.
				if (item.Tag is GridStringId.MenuColumnColumnCustomization or GridStringId.MenuColumnClearSorting or GridStringId.MenuColumnSortDescending or GridStringId.MenuColumnSortAscending) {
					item.Visible = false;
				}
			}

			// add our own menu items for the column's variable
			if ((column.Tag as IVariable ?? Host.GetVariable(column.FieldName)) is IVariable variable) {
				ContextMenuHelper.PopulateMenu(e.Menu, [variable], typeof(DataPane));
			}
		} else if (e.MenuType == GridMenuType.Row) {
			// intercept the row menu before it is shown to add our own menu items
			int[] rowHandles = gridView1.GetSelectedRows();

			// selected columns
			List<IVariable> selectedVariables = [.. rowHandles.SelectMany(gridView1.GetSelectedCells).Select(col => col.Tag as IVariable).Where(v => v is not null).Distinct()!.OrderBy(v => v!.Ordinal)];

			// selected geographies
			List<int> selectedGeographies = [.. rowHandles.Where(rowHandle => rowHandle >= 0).Select(rowHandle => gridView1.GetDataSourceRowIndex(rowHandle)).Select(geoIndex => Host.GetGeographyIndex(geoIndex, RequestHost.GeoMappingType.FilteredToUnfiltered))];

			// Passes the distinct variables of the selected cells ordered by Ordinal, and the
			// unfiltered geography indices of the selected data rows.
			ContextMenuHelper.PopulateMenu(e.Menu, [selectedVariables, selectedGeographies], typeof(DataPane));
		}
	}

	/// <summary>
	/// Moves grid focus to the host's geography with events suppressed, so the move is not reported
	/// back to the host.
	/// </summary>
	private void OnHostFocusedGeographyChanged(object? sender, EventArgs e) {
		lock (gridView1) {
			suppressEvents = true;
			gridView1.FocusedRowHandle = gridView1.GetRowHandle(Host.GetGeographyIndex(Host.FocusedGeography, RequestHost.GeoMappingType.UnfilteredToFiltered));
			suppressEvents = false;
		}
	}

	/// <summary>
	/// When no column's LibraryVariable id matches, null is assigned as the focused column.
	/// </summary>
	private void OnHostFocusedVariableChanged(object? sender, EventArgs e) {
		lock (gridView1) {
			gridView1.FocusedColumn = gridView1.Columns.Where(col => GetColumnId(col) == Host.FocusedVariable).FirstOrDefault();
		}
	}

	/// <summary>
	/// Posted to the UI thread; the selection is cleared because old selected handles may now point
	/// to other rows.
	/// </summary>
	private void OnHostGeographySelectionChanged(object? sender, EventArgs e) {
		this.SafeBeginInvoke(_ => {
			UpdateRowsVisibility();
			gridView1.ClearSelection();
		});
	}

	/// <summary>
	/// Detaches and disposes the old source before building a new one for the new table. The
	/// clustering and similarity handlers are removed before being added, so repeated table changes
	/// do not attach them twice.
	/// </summary>
	private void OnHostTableSourceChanged(object? sender, EventArgs e) {
		if (ds is not null) {
			ds.Changed -= OnDataSourceChanged;
			ds.Dispose();
		}

		sparklines.Clear();
		timeSeriesValues = new double[Host.TimeSeries?.Length ?? 0];
		ds = new VirtualDataSource(Host);
		Host.ClusteringChanged -= OnHostClusteringChanged;
		Host.ClusteringChanged += OnHostClusteringChanged;
		Host.SimilarityDataChanged -= OnHostSimilarityDataChanged;
		Host.SimilarityDataChanged += OnHostSimilarityDataChanged;
		ds.Changed += OnDataSourceChanged;
		gridView1.Columns.Clear();
		gridControl1.DataSource = ds;

		ReloadColumns();
		// Reports the grid's initial focused row to the host after the reload.
		Host.FocusedGeography = Host.GetGeographyIndex(gridView1.GetFocusedDataSourceRowIndex(), RequestHost.GeoMappingType.FilteredToUnfiltered);
	}

	/// <summary>
	/// A structural change reloads every column behind a wait form; any other change only updates
	/// visibility. Both end by rebinding the source.
	/// </summary>
	private void OnDataSourceChanged(object? sender, bool structureChanged) {
		if (InvokeRequired) {
			this.SafeBeginInvoke(_ => OnDataSourceChanged(sender, structureChanged));
			return;
		}

		gridView1.ClearSelection();
		gridControl1.BeginUpdate();

		if (structureChanged) {
			// With no Host.Form no wait form is shown, but CloseForm is still called.
			Host.Form?.Callback(form => SplashScreenManager.ShowDefaultWaitForm(form, true, true, "Loading", "Please wait..."));
			ReloadColumns();
			SplashScreenManager.CloseForm(false);
		} else {
			UpdateColumnsVisibility();
		}

		gridControl1.DataSource = null;
		gridControl1.DataSource = ds;
		gridControl1.EndUpdate();
	}

	/// <summary>
	/// Refreshes so display text and sparklines pick up the newly selected period.
	/// </summary>
	private void OnHostSelectedTimeSeriesChanged(object? sender, EventArgs e) {
		gridControl1.RefreshDataSource();
	}

	/// <summary>
	/// Double-clicking a data row asks the host to zoom to that row's unfiltered geography.
	/// </summary>
	private void OnGridControlMouseDoubleClick(object? sender, MouseEventArgs e) {
		lock (gridView1) {
			GridHitInfo hitInfo = gridView1.CalcHitInfo(e.Location);
			if (hitInfo.InDataRow) {
				int geoIndex = Host.GetGeographyIndex(gridView1.GetDataSourceRowIndex(hitInfo.RowHandle), RequestHost.GeoMappingType.FilteredToUnfiltered);
				Host.RequestZoomToGeography(geoIndex);
			}
		}
	}

	/// <summary>
	/// Acts only when no tooltip is set yet. For a multivalued variable it lists every period as
	/// HTML with the selected one bold: with format "##,0.00" a raw "1234.5" is parsed and shown as
	/// "1,234.50", while text that does not parse passes through unchanged. Other cells get the
	/// data dictionary text, and the field:row key lets the tooltip change per cell.
	/// </summary>
	private void OnGridToolTipControllerGetActiveObjectInfo(object? sender, ToolTipControllerGetActiveObjectInfoEventArgs e) {
		lock (gridView1) {
			if (e.Info == null && e.SelectedControl == gridControl1) {
				GridHitInfo hti = gridView1.CalcHitInfo(e.ControlMousePosition);
				if (hti.InRowCell) {
					string[]? ts = Host.TimeSeries;
					IVariable v = Host.GetVariable(hti.Column.FieldName);
					if (v.IsMultivalued && ts != null) {
						string format = "{0:" + hti.Column.DisplayFormat.FormatString + "}";
						string? columnToolTipContent = $"{hti.Column.ToolTip}<br><br>" + string.Join(string.Empty, ts.Select((period, n) => $@"<p>{(n == Host.SelectedTimeSeries ? "<b>" : string.Empty)}{period} : {string.Format(format, v.GetRawValue(Host.FilteredAdapter, gridView1.GetDataSourceRowIndex(hti.RowHandle), n).Transform(val => { if (!double.TryParse(val, out double dbl)) { return val; } return (object)dbl; }))}{(n == Host.SelectedTimeSeries ? "</b>" : string.Empty)}</p>"));
						if (columnToolTipContent != null) {
							e.Info = new ToolTipControlInfo($"{hti.Column.FieldName}:{hti.RowHandle}", columnToolTipContent);
						}
					} else {
						string cellToolTipContent = Host.GetDataDictionaryText(hti.Column.FieldName, gridView1.GetRowCellDisplayText(hti.RowHandle, hti.Column));
						if (cellToolTipContent != null) {
							e.Info = new ToolTipControlInfo($"{hti.Column.FieldName}:{hti.RowHandle}", cellToolTipContent);
						}
					}
				}
			}
		}
	}

	private void OnParentFormClosed(object? sender, FormClosedEventArgs e) => UnbindEventHandlers();

	/// <summary>
	/// Each row change restarts the 100 ms one-shot timer, so fast moves such as holding an arrow
	/// key report only the last row.
	/// </summary>
	private void OnFocusedRowChanged(object? sender, FocusedRowChangedEventArgs e) {
		if (!suppressEvents) {
			focusedRowTimer.Change(FOCUSED_ROW_TIMER_PERIOD, -1);
		}
	}

	/// <summary>
	/// Splits the value area: the text gets the width minus 82 and the chart the rest, up to 80. A
	/// 150-pixel cell gives 68 for the text and 80 for the chart; a 50-pixel cell gives 0 and 50.
	/// Cells not drawn here fall back to default drawing.
	/// </summary>
	private void OnCustomDrawCell(object? sender, RowCellCustomDrawEventArgs e) {
		string? fieldName = e.Column?.FieldName;
		IVariable? variable = e.Column?.Tag as IVariable;

		if (variable is null || fieldName is null || !sparklines.Contains(fieldName) || e.Cell is not GridCellInfo cell || info is null || painter is null) {
			return;
		}

		if (Host.TimeSeries != null) {
			Rectangle valueTextBounds = new(cell.CellValueRect.Left, cell.CellValueRect.Top, Math.Max(0, cell.CellValueRect.Width - SPARKLINE_WIDTH - 2), cell.CellValueRect.Height);
			Rectangle bounds = new(valueTextBounds.Right + 2, cell.CellValueRect.Top, Math.Min(SPARKLINE_WIDTH, cell.CellValueRect.Width - valueTextBounds.Width), cell.CellValueRect.Height);
			e.Appearance.DrawBackground(e.Cache, e.Bounds);
			e.Appearance.DrawString(e.Cache, e.DisplayText, valueTextBounds);
			for (int n = 0, n2 = Host.TimeSeries.Length; n < n2; n++) {
				// A null value becomes NaN.
				timeSeriesValues[n] = Convert.ToDouble(variable.GetValue(Host.FilteredAdapter, gridView1.GetDataSourceRowIndex(e.RowHandle), n) ?? double.NaN);
			}

			info.EditValue = timeSeriesValues;
			info.Bounds = bounds;
			info.CalcViewInfo();
			painter.Draw(new ControlGraphicsInfoArgs(info, e.Cache, bounds));

			e.Handled = true;
		}
	}

	/// <summary>
	/// A double-click on a column edge applies best width plus sparkline room and marks the event
	/// handled, so the grid's own best fit does not replace it.
	/// </summary>
	private void OnGridViewDoubleClick(object? sender, EventArgs e) {
		if (e is DXMouseEventArgs ea && gridView1.CalcHitInfo(ea.Location) is var hitInfo && hitInfo.HitTest == GridHitTest.ColumnEdge && hitInfo.Column is var column) {
			column.Width = column.GetBestWidth() + (sparklines.Contains(column.FieldName) ? SPARKLINE_WIDTH : 0);
			ea.Handled = true;
		}
	}

	/// <summary>
	/// Toggles each variable whose PropertyName matches a column's FieldName; variables without a
	/// column are skipped.
	/// </summary>
	private void OnHostSparklineToggleRequested(object? sender, IReadOnlyList<IVariable> vars) {
		foreach (IVariable v in vars) {
			if (gridView1.Columns.FirstOrDefault(c => c.FieldName == v.PropertyName) is GridColumn col) {
				ToggleSparklineMode(col);
			}
		}
	}

	/// <summary>
	/// Turning on clears the set and toggles each visible multivalued numeric column, which adds it
	/// because the set is empty. Turning off toggles a copy of the set, because each toggle removes
	/// from it.
	/// </summary>
	private void OnHostToggleSparklines(object? sender, EventArgs e) {
		if (Host.ShowSparklines) {
			// clear sparklines (to be applied to all columns with pertinent data)
			sparklines.Clear();

			// turn sparklines on for variables where they are relevant
			foreach (GridColumn col in gridView1.Columns
				.Where(col => col.Visible && Host.GetVariable(col.FieldName).Transform(v => v.IsMultivalued && MiscUtils.Util.IsNumeric(v.Type))))
			{			
				ToggleSparklineMode(col);
			}
		} else {
			// turn sparklines off
			foreach (string fieldName in sparklines.ToList()) {
				if (gridView1.Columns.FirstOrDefault(c => c.FieldName == fieldName) is GridColumn col) {
					ToggleSparklineMode(col);
				}
			}
		}
	}

	/// <summary>
	/// Style 1 selects a line view, 2 a bar view, and anything else an area view; LayoutChanged
	/// repaints the cells with the new view.
	/// </summary>
	private void OnHostSparklineStyleChanged(object? sender, EventArgs e) {
		switch (Program.registrySettings.SparklineStyle) {
			case 1:
				sparklineEdit!.View = new LineSparklineView();
				break;
			case 2:
				sparklineEdit!.View = new BarSparklineView();
				break;
			default:
				sparklineEdit!.View = new AreaSparklineView();
				break;
		}

		gridView1.LayoutChanged();
	}

	/// <summary>
	/// Groups by CLUSTER_ID, if that column exists, and expands every group, on the UI thread.
	/// </summary>
	private void OnHostClusteringChanged(object? sender, EventArgs e) {
		GridColumn? clusterIdCol = gridView1.Columns.FirstOrDefault(col => col.FieldName == "CLUSTER_ID");
		if (clusterIdCol is not null) {
			this.SafeBeginInvoke(_ => {
				clusterIdCol.Group();
				gridView1.ExpandAllGroups();
			});
		}
	}

	/// <summary>
	/// Clears all other sorting and sorts SIM_SCORE descending, if that column exists, on the UI
	/// thread.
	/// </summary>
	private void OnHostSimilarityDataChanged(object? sender, EventArgs e) {
		GridColumn? simScoreCol = gridView1.Columns.FirstOrDefault(col => col.FieldName == "SIM_SCORE");
		if (simScoreCol is not null) {
			this.SafeBeginInvoke(_ => {
#pragma warning disable CS0618 // Type or member is obsolete
				gridView1.ClearSorting();
#pragma warning restore CS0618 // Type or member is obsolete
				simScoreCol.SortOrder = DevExpress.Data.ColumnSortOrder.Descending;
			});
		}
	}
}
