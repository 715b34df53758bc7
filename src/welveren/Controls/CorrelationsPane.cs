/*
 * Shows a correlation matrix of the selected numeric variables in a grid, with a scatter plot of
 * the focused cell's variable pair beside it. Host events and toolbar actions change the column
 * list held by the nested data source, and then MatrixParametersChanged either starts a
 * CalculateCorrelationMatrixTask or clears the values and marks the results stale. Task lifecycle
 * events write results into the data source and queue grid refreshes through SafeBeginInvoke. The
 * data source presents row indices as list items and one property descriptor per column, so grid
 * cell (row r, column c) reads matrix entry [r, c]. Host must be assigned before any selection or
 * task event arrives, because the Host getter throws while it is unset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using BackgroundTasks;
using BackgroundTasks.Abstractions;
using BackgroundTasks.Events;
using DevExpress.Data;
using DevExpress.Data.Helpers;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Extensions;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Lanvedor.Reports;
using welveren.DataManagement;
using welveren.Tasks;
using MiscUtils;

namespace welveren.Controls;

/// <summary>
/// The column list and results live in ds, and DirtyFlag records whether the shown values lag
/// behind the current variables, geographies or coefficient.
/// </summary>
public class CorrelationsPane : XtraUserControl
{
    /// <summary>
    /// Checked list shown in the Select Variables dropdown. Its items are the host's selected
    /// numeric, non-special variables, and the checked items are the matrix columns.
    /// </summary>
    private readonly CheckedListBoxControl clb;
    /// <summary>
    /// Raised while PopulateDropList rebuilds clb, so that adding pre-checked items does not reach
    /// OnListItemCheck and rewrite the columns or trigger a recalculation.
    /// </summary>
    private bool suppressEvents;
    private bool dirtyFlag;
    /// <summary>
    /// Stays null until the Host setter runs. RecalcMatrix tests this field rather than Host,
    /// because the Host getter throws when no host is set.
    /// </summary>
    private RequestHost? host;
    private CorrelationsDataSource ds;

    private System.ComponentModel.IContainer components = null!;
    private DevExpress.XtraBars.BarManager barManager1 = null!;
    private DevExpress.XtraBars.Bar bar1 = null!;
    private DevExpress.XtraBars.BarDockControl barDockControlTop = null!;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom = null!;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft = null!;
    private DevExpress.XtraBars.BarDockControl barDockControlRight = null!;
    private DevExpress.XtraGrid.GridControl gridControl1 = null!;
    private DevExpress.XtraGrid.Views.Grid.GridView gridView1 = null!;
    private DevExpress.XtraBars.BarButtonItem btnAddCount = null!;
    private DevExpress.XtraBars.BarEditItem cbCoefficient = null!;
    private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1 = null!;
    private DevExpress.XtraBars.BarToggleSwitchItem tglAutoRefresh = null!;
    private DevExpress.XtraBars.BarButtonItem btnRefresh = null!;
    private DevExpress.XtraWaitForm.ProgressPanel progressPanel = null!;
    private DevExpress.Utils.ToolTipController toolTipController1 = null!;
    private DevExpress.XtraBars.BarButtonItem btnClear = null!;
    private DevExpress.XtraBars.Docking.DockManager dockManager1 = null!;
    private DevExpress.XtraBars.Docking.DockPanel dockPanel1 = null!;
    private DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container = null!;
    private ScatterPlotControl scatterPlot = null!;

    /// <summary>
    /// The popup and checked list are built after InitializeComponent because they attach to
    /// btnAddCount and barManager1, which that call creates. Setting the coefficient raises
    /// OnCoefficientChanged. With no host yet, RecalcMatrix does nothing, and the final DirtyFlag =
    /// false clears any dirty mark that path left behind.
    /// </summary>
    public CorrelationsPane()
    {
        InitializeComponent();
        var popup =
            new PopupControlContainer
            {
                Visible = false,
                Manager = barManager1,
                Size = new(120, 80)
            };

        clb = new CheckedListBoxControl
        {
            CheckOnClick = true,
            Dock = DockStyle.Fill
        };
        clb.ItemCheck += OnListItemCheck;
        popup.Controls.Add(clb);
        btnAddCount.DropDownControl = popup;

        // The pane passes itself so the data source can post NotifyDataSourceChanged back after
        // each Update.
        ds = new CorrelationsDataSource(this);
        gridControl1.DataSource = ds;
        UpdateColumns();

        gridView1.BestFitColumns();

        // The combo items are the enum values themselves, with only their display text mapped.
        // RecalcMatrix casts EditValue straight back to the enum, so the items must stay enum
        // values.
        repositoryItemComboBox1.Items.AddRange(Enum.GetValues(typeof(CalculateCorrelationMatrixTask.CoefficientType)));
        repositoryItemComboBox1.CustomItemDisplayText +=
            (_, e) => e.DisplayText = e.Value is null ? null : GetCorrelationTypeName((CalculateCorrelationMatrixTask.CoefficientType)e.Value);
        repositoryItemComboBox1.CustomDisplayText +=
            (_, e) => e.DisplayText = e.Value is null ? null : GetCorrelationTypeName((CalculateCorrelationMatrixTask.CoefficientType)e.Value);
        // Replaces the designer's empty-string EditValue with an enum value, which the cast in
        // RecalcMatrix requires.
        cbCoefficient.EditValue = CalculateCorrelationMatrixTask.CoefficientType.Pearson;
        DirtyFlag = false;
    }

    /// <summary>
    /// Gives the display name for each coefficient kind. A value outside the five listed throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private string GetCorrelationTypeName(CalculateCorrelationMatrixTask.CoefficientType coefficientType) =>
        coefficientType switch
        {
            CalculateCorrelationMatrixTask.CoefficientType.Pearson    => "Pearson's correlation coefficient",
            CalculateCorrelationMatrixTask.CoefficientType.Spearman   => "Spearman's rank correlation coefficient",
            CalculateCorrelationMatrixTask.CoefficientType.KendallTauA => "Kendall tau-a rank correlation coefficient",
            CalculateCorrelationMatrixTask.CoefficientType.KendallTauB => "Kendall tau-b rank correlation coefficient",
            CalculateCorrelationMatrixTask.CoefficientType.KendallTauC => "Kendall tau-c rank correlation coefficient",
            _ => throw new ArgumentOutOfRangeException(nameof(coefficientType), coefficientType, null)
        };

    /// <summary>
    /// Centres the progress panel and clamps it at 0 when it is larger than the control. For
    /// example, a 737x431 client area with a 137x45 panel places it at (300, 193).
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);
        progressPanel.Location = new(
            Math.Max(0, (ClientRectangle.Width - progressPanel.Width) / 2),
            Math.Max(0, (ClientRectangle.Height - progressPanel.Height) / 2));
    }

    /// <summary>
    /// Catches up on work deferred while hidden. It recalculates only when results are stale,
    /// auto-refresh is on and at least one column exists.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);
        if (Visible && DirtyFlag && tglAutoRefresh.Checked && ds.Columns.Count > 0)
        {
            RecalcMatrix();
        }
    }

    /// <summary>
    /// The setter also keeps Refresh enabled only while auto-refresh is off and the results are
    /// stale, so the button state follows every change to the flag.
    /// </summary>
    bool DirtyFlag
    {
        get => dirtyFlag;
        set
        {
            dirtyFlag = value;
            btnRefresh.Enabled = !tglAutoRefresh.Checked && value;
        }
    }

    /// <summary>
    /// This is the common path after any parameter change. When the pane is hidden or auto-refresh
    /// is off, it drops the values so the cells read null and marks the results stale instead of
    /// computing them. Otherwise it starts the task at once.
    /// </summary>
    void MatrixParametersChanged()
    {
        if (!Visible || !tglAutoRefresh.Checked)
        {
            ds.ClearValues();
            gridControl1.RefreshDataSource();
            DirtyFlag = true;
        }
        else
        {
            RecalcMatrix();
        }
    }

    /// <summary>
    /// Assigning the host that is already set returns early, so the handlers are not subscribed
    /// twice. The getter throws while no host is set.
    /// </summary>
    public RequestHost Host
    {
        get => host ?? throw new Exception();
        set
        {
            if (host == value)
                return;

            host = value;
            host.TableSourceChanged += OnTableSourceChanged;
            host.CountSelectionChanged += OnCountSelectionChanged;
            host.GeographySelectionChanged += OnGeographySelectionChanged;
            host.AddToCorrelationMatrixRequested += OnAddToCorrelationMatrixRequested;
            host.TaskManager.TaskStarted += OnTaskStarted;
            host.TaskManager.TaskCompleted += OnTaskCompleted;
            host.TaskManager.TaskFailed += OnTaskFailed;
        }
    }

    /// <summary>
    /// Only correlation tasks matter here. The values were already cleared when the task started,
    /// so this just hides the progress panel and redraws the empty cells.
    /// </summary>
    private void OnTaskFailed(object? sender, TaskFailedEventArgs e)
    {
        if (e.Metadata.TypeId == CalculateCorrelationMatrixTask.TYPE_GUID)
        {
            this.SafeBeginInvoke(_ => RefreshTable(false));
        }
    }

    /// <summary>
    /// The result is cast to a tuple of column names, geography ids, per-variable series and the
    /// value matrix. A result of any other shape throws InvalidCastException. The data source is
    /// updated on the raising thread, and only the flag reset and grid refresh are queued. A
    /// finished clustering task is treated as a parameter change, so the matrix is either cleared
    /// or recomputed.
    /// </summary>
    void OnTaskCompleted(object? sender, TaskCompletedEventArgs e)
    {
        if (e.Metadata.TypeId == CalculateCorrelationMatrixTask.TYPE_GUID)
        {
            var (columns, geos, snapshot, values) =
                ((string[], IReadOnlyList<int>, double?[][], double?[,]))(
                    e.Metadata.Result ?? throw new Exception());
            ds.Update(columns, (snapshot, values, geos.ToArray()));
            this.SafeBeginInvoke(_ =>
            {
                DirtyFlag = false;
                RefreshTable(false);
            });
            return;
        }

        if (e.Metadata.TypeId == ClusteringAnalysisTask.TYPE_GUID)
        {
            this.SafeBeginInvoke(_ => MatrixParametersChanged());
        }
    }

    /// <summary>
    /// Clears the old numbers as soon as a correlation task begins, so that no stale values show
    /// under the progress panel.
    /// </summary>
    private void OnTaskStarted(object? sender, TaskStartedEventArgs e)
    {
        if (e.Metadata.TypeId == CalculateCorrelationMatrixTask.TYPE_GUID)
        {
            ds.ClearValues();
            this.SafeBeginInvoke(_ => RefreshTable(true));
        }
    }

    /// <summary>
    /// Merges the requested variables into the current columns and orders them by variable ordinal.
    /// For example, columns [A, C] with a request for [C, B] give [A, B, C], whose length 3 differs
    /// from 2, so the matrix is rebuilt. If the merged length equals the current count, nothing new
    /// was added and the method returns. Otherwise it updates the data source, the checkboxes and
    /// the grid columns, then recalculates and notifies the host.
    /// </summary>
    void OnAddToCorrelationMatrixRequested(
        object? sender, IReadOnlyList<IVariable> e)
    {
        var columns = e.Select(v => v.PropertyName)
                          .Union(ds.Columns)
                          .Distinct()
                          .OrderBy(col => Host.GetVariable(col).Ordinal)
                          .ToArray();
        if (columns.Length == ds.Columns.Count)
            return;

        ds.Update(columns);
        PopulateDropList();
        PopulateColumns();
        MatrixParametersChanged();
        Host.NotifyCorrelationMatrixChanged();
    }

    /// <summary>
    /// A new table invalidates every column, so the matrix is emptied before the checklist is
    /// rebuilt from the new selection.
    /// </summary>
    private void OnTableSourceChanged(object? sender, RequestHost.TableSourceChangedEventArgs e)
    {
        ClearMatrix();
        PopulateDropList();
        MatrixParametersChanged();
    }

    void OnCountSelectionChanged(
        object? sender, EventArgs e)
    {
        PopulateDropList();
        CheckColumns();
    }

    /// <summary>
    /// Drops matrix columns whose variables are no longer selected, numeric and non-special. An
    /// intersection can only shrink the list, so an unchanged count means nothing was removed. For
    /// example, [A, B, C] with only A and C still selected becomes [A, C], and the pane
    /// recalculates.
    /// </summary>
    void CheckColumns()
    {
        var columns =
            ds.Columns
              .Intersect(
                  Host.GetSelectedVariables()
                      .Where(v => v.Kind != VariableKind.Special && v.Type.IsNumeric())
                      .Select(v => v.PropertyName))
              .OrderBy(col => Host.GetVariable(col).Ordinal)
              .ToList();
        if (columns.Count == ds.Columns.Count)
            return;

        ds.Update(columns.ToArray());
        PopulateColumns();
        PopulateDropList();
        MatrixParametersChanged();
    }

    private void OnGeographySelectionChanged(
        object? sender, EventArgs e)
    {
        MatrixParametersChanged();
    }

    /// <summary>
    /// Updating with no data also sets ReadyFlag to false, so the scatter plot panel hides when the
    /// notification runs.
    /// </summary>
    void ClearMatrix()
    {
        ds.Update(Array.Empty<string>());
        PopulateColumns();
    }

    /// <summary>
    /// Clearing the columns and rebinding through null forces the grid to ask the ITypedList for
    /// its descriptors again, so the grid columns match the new column list. UpdateColumns must run
    /// afterwards to format the new columns.
    /// </summary>
    void PopulateColumns()
    {
        gridView1.Columns.Clear();

        gridControl1.DataSource = null;
        gridControl1.DataSource = ds;
        UpdateColumns();
    }

    /// <summary>
    /// Each item starts checked when its variable is already a matrix column.
    /// </summary>
    void PopulateDropList()
    {
        suppressEvents = true;
        var variables =
            Host.GetSelectedVariables()
                .Where(v => v.Kind != VariableKind.Special && v.Type.IsNumeric())
                .Select(v => v.PropertyName)
                .ToList();
        clb.Items.Clear();
        foreach (var propertyName in variables)
            clb.Items.Add(propertyName, ds.Columns.IndexOf(propertyName) >= 0);
        suppressEvents = false;
    }

    /// <summary>
    /// BringToFront keeps the progress panel above the grid, which shares the same parent.
    /// </summary>
    void RefreshTable(bool showProgress)
    {
        gridControl1.RefreshDataSource();

        progressPanel.BringToFront();
        progressPanel.Visible = showProgress;
    }

    /// <summary>
    /// Rebuilds the whole column list from the checked items, ordered by ordinal, rather than
    /// applying the single change. The query is deferred until ToArray evaluates it.
    /// </summary>
    void OnListItemCheck(
        object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
    {
        if (suppressEvents)
            return;
        var columns =
            from n in clb.CheckedIndices
            let item = clb.Items[n]
            select (string)item.Value into col
            orderby Host.GetVariable(col).Ordinal
            select col;
        ds.Update(columns.ToArray());
        PopulateColumns();
        MatrixParametersChanged();
    }

    /// <summary>
    /// Absolute index 0 is the row-name column and stays text. Every other column shows four
    /// decimals with group separators, for example 1 as "1.0000" and -0.5 as "-0.5000".
    /// </summary>
    private void UpdateColumns()
    {
        for (int i = 0; i < gridView1.Columns.Count; i++)
        {
            GridColumn col = gridView1.Columns[i];
            if (col.AbsoluteIndex == 0)
            {
                continue;
            }
            col.DisplayFormat.FormatType = FormatType.Numeric;
            col.DisplayFormat.FormatString = "##,0.0000";
        }
    }

    /// <summary>
    /// The data source calls this through SafeBeginInvoke after each Update.
    /// </summary>
    void NotifyDataSourceChanged()
    {
        UpdateScatterPlot();
    }

    /// <summary>
    /// Returns early until the dock manager is initialized, since an Update during construction can
    /// post this call. The column index is shifted by 1 to skip the name column, and a null focused
    /// column gives -1. For example, focus on absolute column 2 in row 0 gives i=1 and j=0, which
    /// plots Columns[1] against Columns[0]. When the results are not ready or either index is out
    /// of range, the plot is emptied.
    /// </summary>
    void UpdateScatterPlot()
    {
        if (!dockManager1.IsInitialized)
            return;

        dockPanel1.Visibility =
            ds.ReadyFlag ? DockVisibility.Visible : DockVisibility.Hidden;

        int i =
            (gridView1.FocusedColumn?.AbsoluteIndex) - 1 ?? -1;
        int j =
            gridView1.GetDataSourceRowIndex(gridView1.FocusedRowHandle);
        if (ds.ReadyFlag && i >= 0 && j >= 0 && i < ds.Columns.Count && j < ds.Columns.Count)
        {
            scatterPlot.SetData(
                new[] { ds.Columns[i], ds.Columns[j] }
                    .Select(colName => (colName, Host.GetVariable(colName).FormatString))
                    .ToList(),
                [ds.Snapshot?[i], ds.Snapshot?[j]],
                ds.Geographies);
        }
        else
        {
            scatterPlot.SetData(null, null, Array.Empty<int>());
        }
    }

    void OnCoefficientChanged(
        object? sender, EventArgs e)
    {
        MatrixParametersChanged();
    }

    /// <summary>
    /// Switching auto-refresh on with stale results recalculates at once.
    /// </summary>
    void OnAutoRefreshCheckedChanged(object? sender, ItemClickEventArgs e)
    {
        if (tglAutoRefresh.Checked && DirtyFlag)
        {
            RecalcMatrix();
        }
    }

    void OnRefresh(
        object sender, ItemClickEventArgs e)
    {
        RecalcMatrix();
    }

    /// <summary>
    /// Does nothing without a host. Variables are resolved from the column names in their current
    /// order, so the result matrix indexes match ds.Columns. CancelOthers is set in the run
    /// options.
    /// </summary>
    void RecalcMatrix()
    {
        if (host is not null)
        {
            Host.TaskManager.RunTask(new CalculateCorrelationMatrixTask(
                               Host, Host.CopySelectedGeographies(),
                               ds.Columns.Select(col => Host.GetVariable(col)).ToList(),
                               Host.SelectedTimeSeries, (CalculateCorrelationMatrixTask.CoefficientType)cbCoefficient.EditValue),
                               new TaskRunOptions { CancelOthers = true },
                               null);
        }
    }

    /// <summary>
    /// When the cursor is over the dock panel caption, this shows fixed HTML help, which works
    /// because the controller has AllowHtmlText set. In the grid, a row-name cell maps through its
    /// row index to that variable, and a header past column 0 maps through its FieldName, which is
    /// the variable name. Either case shows that variable's tooltip.
    /// </summary>
    private void OnGetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
    {
        lock (gridView1)
        {
            if (e.SelectedObject is DockPanel panel &&
                panel.GetHitInfo(e.ControlMousePosition).HitTest == DevExpress.XtraBars.Docking.HitTest.Caption)
            {
                e.Info = new ToolTipControlInfo(
                    e.SelectedObject,
                    "<b>Scatter Plot Visualization</b>\r\n" +
                    "This chart provides a visual representation of the correlation between the two variables you selected in the matrix above. Each point on the plot represents one \r\n" +
                    "of your selected geographies, allowing you to see the overall pattern, identify outliers, and assess the strength of the relationship visually.\r\n\r\n" +
                    "<b>How to Use:</b>\r\n" +
                    "    Select a cell in the correlation matrix to display the corresponding scatter plot.\r\n" +
                    "    Hover over any point to see a tooltip with the geography's name and its precise values.\r\n" +
                    "    Click on any point to highlight that geography in the Data table and on the Map.\r\n" +
                    "    If a cluster analysis has been performed, the points will be colored by their Cluster ID, allowing you to see how different segments behave within the correlation\r\n");
                return;
            }
            string? colName = null;
            if (e.Info is null && e.SelectedControl == gridControl1)
            {
                GridHitInfo hit = gridView1.CalcHitInfo(e.ControlMousePosition);
                if (hit.InRowCell && hit.Column?.AbsoluteIndex == 0)
                {   // target for current column
                    int currentColIdx =
                        gridView1.GetDataSourceRowIndex(hit.RowHandle);
                    if (!(currentColIdx < 0 || currentColIdx >= ds.Columns.Count))
                        colName = ds.GetColumnName(currentColIdx);
                }
                else if (hit.InColumn)
                {
                    if (hit.Column?.AbsoluteIndex > 0)
                    {   // target for other columns
                        colName = hit.Column?.FieldName;
                    }
                }
            }
            if (colName is not null)
            {
                var variable = Host.GetVariable(colName);
                e.Info = new(variable.PropertyName, variable.ToolTip);
            }
        }
    }

    void OnClearCorrelationMatrix(object sender, ItemClickEventArgs e)
    {
        ClearMatrix();
        PopulateDropList();
        MatrixParametersChanged();
    }

    /// <summary>
    /// Draws the getting-started text only when the grid has no columns, that is, when no variables
    /// are in the matrix.
    /// </summary>
    void OnCustomDrawEmptyForeground(object sender, CustomDrawEventArgs e)
    {
        if (gridView1.Columns.Count == 0)
        {
            DrawHelper.DrawEmptyText(e,
                "Ready for Correlation Analysis\r\n ",
                "This panel helps you discover the statistical relationship between multiple numeric variables. The results will be displayed here as a correlation matrix, showing how strongly different variables move together.\r\n\r\n" +
                "To get started, select the variables you want to analyze using one of these methods:\r\n" +
                "    - Click the Select Variables button on the toolbar above.\r\n" +
                "    - Alternatively, right-click on column headers in the Data table or on variables in the Details panel to add them directly to the analysis."
            );
        }
    }

    void OnFocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
    {
        UpdateScatterPlot();
    }

    void OnFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
    {
        UpdateScatterPlot();
    }

    /// <summary>
    /// Disposing components also disposes the bar manager, dock manager and tooltip controller
    /// created with it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the toolbar, grid, hidden scatter plot dock panel and progress panel, and wires their
    /// events to the handlers above.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CorrelationsPane));
        barManager1 = new DevExpress.XtraBars.BarManager(components);
        bar1 = new DevExpress.XtraBars.Bar();
        btnAddCount = new DevExpress.XtraBars.BarButtonItem();
        btnClear = new DevExpress.XtraBars.BarButtonItem();
        cbCoefficient = new DevExpress.XtraBars.BarEditItem();
        repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
        tglAutoRefresh = new DevExpress.XtraBars.BarToggleSwitchItem();
        btnRefresh = new DevExpress.XtraBars.BarButtonItem();
        barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        dockManager1 = new DevExpress.XtraBars.Docking.DockManager(components);
        dockPanel1 = new DevExpress.XtraBars.Docking.DockPanel();
        dockPanel1_Container = new DevExpress.XtraBars.Docking.ControlContainer();
        scatterPlot = new ScatterPlotControl();
        toolTipController1 = new DevExpress.Utils.ToolTipController(components);
        gridControl1 = new DevExpress.XtraGrid.GridControl();
        gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
        progressPanel = new DevExpress.XtraWaitForm.ProgressPanel();
        ((System.ComponentModel.ISupportInitialize)barManager1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)repositoryItemComboBox1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)dockManager1).BeginInit();
        dockPanel1.SuspendLayout();
        dockPanel1_Container.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)gridControl1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)gridView1).BeginInit();
        SuspendLayout();
        // 
        // barManager1
        // 
        barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] { bar1 });
        barManager1.DockControls.Add(barDockControlTop);
        barManager1.DockControls.Add(barDockControlBottom);
        barManager1.DockControls.Add(barDockControlLeft);
        barManager1.DockControls.Add(barDockControlRight);
        barManager1.DockManager = dockManager1;
        barManager1.Form = this;
        barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] { btnAddCount, cbCoefficient, tglAutoRefresh, btnRefresh, btnClear });
        barManager1.MaxItemId = 7;
        barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryItemComboBox1 });
        // 
        // bar1
        // 
        bar1.BarName = "Tools";
        bar1.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
        bar1.DockCol = 0;
        bar1.DockRow = 0;
        bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
        bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(btnAddCount),
            new DevExpress.XtraBars.LinkPersistInfo(btnClear),
            new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.Width, cbCoefficient, "", false, true, true, 170),
            new DevExpress.XtraBars.LinkPersistInfo(tglAutoRefresh),
            new DevExpress.XtraBars.LinkPersistInfo(btnRefresh) });
        bar1.OptionsBar.AllowQuickCustomization = false;
        bar1.OptionsBar.DisableClose = true;
        bar1.OptionsBar.DisableCustomization = true;
        bar1.OptionsBar.DrawDragBorder = false;
        bar1.OptionsBar.UseWholeRow = true;
        bar1.Text = "Tools";
        // 
        // btnAddCount
        // 
        btnAddCount.ActAsDropDown = true;
        btnAddCount.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
        btnAddCount.Caption = "Select Variables";
        btnAddCount.Hint = "Open the variable selector. Check the boxes next to the numeric variables you want to include in the correlation matrix.";
        btnAddCount.Id = 0;
        btnAddCount.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnAddCount.ImageOptions.SvgImage");
        btnAddCount.Name = "btnAddCount";
        // 
        // btnClear
        // 
        btnClear.Caption = "Clear";
        btnClear.Hint = "Remove all variables from the analysis and clear the correlation matrix. This is the fastest way to start a new correlation analysis from scratch.";
        btnClear.Id = 6;
        btnClear.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnClear.ImageOptions.SvgImage");
        btnClear.Name = "btnClear";
        btnClear.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(OnClearCorrelationMatrix);
        // 
        // cbCoefficient
        // 
        cbCoefficient.Caption = "Coefficient";
        cbCoefficient.Edit = repositoryItemComboBox1;
        cbCoefficient.EditValue = "";
        cbCoefficient.Hint = "Select the statistical method for calculating the correlation. Pearson measures linear relationships, while Spearman and Kendall measure monotonic relationships.";
        cbCoefficient.Id = 1;
        cbCoefficient.MinWidth = 50;
        cbCoefficient.Name = "cbCoefficient";
        cbCoefficient.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
        cbCoefficient.EditValueChanged += new System.EventHandler(OnCoefficientChanged);
        // 
        // repositoryItemComboBox1
        // 
        repositoryItemComboBox1.AutoComplete = false;
        repositoryItemComboBox1.AutoHeight = false;
        repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
        repositoryItemComboBox1.Name = "repositoryItemComboBox1";
        repositoryItemComboBox1.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
        // 
        // tglAutoRefresh
        // 
        tglAutoRefresh.BindableChecked = true;
        tglAutoRefresh.Caption = "Auto-Refresh";
        tglAutoRefresh.Checked = true;
        tglAutoRefresh.Hint = "Toggle automatic recalculation. When ON, the matrix updates instantly after any change. When OFF, you must click the Refresh button to see updates.";
        tglAutoRefresh.Id = 4;
        tglAutoRefresh.Name = "tglAutoRefresh";
        tglAutoRefresh.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(OnAutoRefreshCheckedChanged);
        // 
        // btnRefresh
        // 
        btnRefresh.Caption = "Refresh";
        btnRefresh.Hint = "Manually recalculate the correlation matrix with the current settings. This button is active only when Auto-Refresh is turned OFF.";
        btnRefresh.Id = 5;
        btnRefresh.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnRefresh.ImageOptions.SvgImage");
        btnRefresh.Name = "btnRefresh";
        btnRefresh.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(OnRefresh);
        // 
        // barDockControlTop
        // 
        barDockControlTop.CausesValidation = false;
        barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
        barDockControlTop.Location = new System.Drawing.Point(0, 0);
        barDockControlTop.Manager = barManager1;
        barDockControlTop.Size = new System.Drawing.Size(737, 24);
        // 
        // barDockControlBottom
        // 
        barDockControlBottom.CausesValidation = false;
        barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
        barDockControlBottom.Location = new System.Drawing.Point(0, 431);
        barDockControlBottom.Manager = barManager1;
        barDockControlBottom.Size = new System.Drawing.Size(737, 0);
        // 
        // barDockControlLeft
        // 
        barDockControlLeft.CausesValidation = false;
        barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
        barDockControlLeft.Location = new System.Drawing.Point(0, 24);
        barDockControlLeft.Manager = barManager1;
        barDockControlLeft.Size = new System.Drawing.Size(0, 407);
        // 
        // barDockControlRight
        // 
        barDockControlRight.CausesValidation = false;
        barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
        barDockControlRight.Location = new System.Drawing.Point(737, 24);
        barDockControlRight.Manager = barManager1;
        barDockControlRight.Size = new System.Drawing.Size(0, 407);
        // 
        // dockManager1
        // 
        dockManager1.Form = this;
        dockManager1.HiddenPanels.AddRange(new DevExpress.XtraBars.Docking.DockPanel[] { dockPanel1 });
        dockManager1.MenuManager = barManager1;
        dockManager1.ToolTipController = toolTipController1;
        dockManager1.TopZIndexControls.AddRange(new string[] {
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
            "DevExpress.XtraBars.ToolbarForm.ToolbarFormControl" });
        // 
        // dockPanel1
        // 
        dockPanel1.Controls.Add(dockPanel1_Container);
        dockPanel1.Dock = DevExpress.XtraBars.Docking.DockingStyle.Right;
        dockPanel1.ID = new System.Guid("abba7155-7a17-42bd-8697-72a6eda17848");
        dockPanel1.Location = new System.Drawing.Point(337, 24);
        dockPanel1.Name = "dockPanel1";
        dockPanel1.Options.AllowDockAsTabbedDocument = false;
        dockPanel1.Options.AllowFloating = false;
        dockPanel1.Options.FloatOnDblClick = false;
        dockPanel1.Options.ShowAutoHideButton = false;
        dockPanel1.Options.ShowCloseButton = false;
        dockPanel1.Options.ShowMaximizeButton = false;
        dockPanel1.Options.ShowMinimizeButton = false;
        dockPanel1.OriginalSize = new System.Drawing.Size(400, 200);
        dockPanel1.SavedDock = DevExpress.XtraBars.Docking.DockingStyle.Right;
        dockPanel1.SavedIndex = 0;
        dockPanel1.Size = new System.Drawing.Size(400, 407);
        dockPanel1.Text = "Scatter Plot";
        dockPanel1.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
        // 
        // dockPanel1_Container
        // 
        dockPanel1_Container.Controls.Add(scatterPlot);
        dockPanel1_Container.Location = new System.Drawing.Point(4, 26);
        dockPanel1_Container.Name = "dockPanel1_Container";
        dockPanel1_Container.Size = new System.Drawing.Size(393, 378);
        dockPanel1_Container.TabIndex = 0;
        // 
        // scatterPlot
        // 
        scatterPlot.Dock = System.Windows.Forms.DockStyle.Fill;
        scatterPlot.Location = new System.Drawing.Point(0, 0);
        scatterPlot.Name = "scatterPlot";
        scatterPlot.Size = new System.Drawing.Size(393, 378);
        scatterPlot.TabIndex = 0;
        // 
        // toolTipController1
        // 
        toolTipController1.AllowHtmlText = true;
        toolTipController1.KeepWhileHovered = true;
        toolTipController1.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(OnGetActiveObjectInfo);
        // 
        // gridControl1
        // 
        gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
        gridControl1.Location = new System.Drawing.Point(0, 24);
        gridControl1.MainView = gridView1;
        gridControl1.MenuManager = barManager1;
        gridControl1.Name = "gridControl1";
        gridControl1.Size = new System.Drawing.Size(737, 407);
        gridControl1.TabIndex = 4;
        gridControl1.ToolTipController = toolTipController1;
        gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridView1 });
        // 
        // gridView1
        // 
        gridView1.GridControl = gridControl1;
        gridView1.Name = "gridView1";
        gridView1.OptionsBehavior.AlignGroupSummaryInGroupRow = DevExpress.Utils.DefaultBoolean.False;
        gridView1.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
        gridView1.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
        gridView1.OptionsBehavior.AllowFixedGroups = DevExpress.Utils.DefaultBoolean.False;
        gridView1.OptionsBehavior.AllowGroupExpandAnimation = DevExpress.Utils.DefaultBoolean.False;
        gridView1.OptionsBehavior.AllowPartialGroups = DevExpress.Utils.DefaultBoolean.False;
        gridView1.OptionsBehavior.AllowSortAnimation = DevExpress.Utils.DefaultBoolean.False;
        gridView1.OptionsBehavior.AllowValidationErrors = false;
        gridView1.OptionsBehavior.AutoUpdateTotalSummary = false;
        gridView1.OptionsBehavior.Editable = false;
        gridView1.OptionsBehavior.ReadOnly = true;
        gridView1.OptionsCustomization.AllowColumnMoving = false;
        gridView1.OptionsCustomization.AllowFilter = false;
        gridView1.OptionsCustomization.AllowGroup = false;
        gridView1.OptionsCustomization.AllowMergedGrouping = DevExpress.Utils.DefaultBoolean.False;
        gridView1.OptionsCustomization.AllowQuickHideColumns = false;
        gridView1.OptionsCustomization.AllowSort = false;
        gridView1.OptionsFind.AllowFindPanel = false;
        gridView1.OptionsMenu.EnableColumnMenu = false;
        gridView1.OptionsMenu.EnableFooterMenu = false;
        gridView1.OptionsMenu.EnableGroupPanelMenu = false;
        gridView1.OptionsSelection.MultiSelect = true;
        gridView1.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CellSelect;
        gridView1.OptionsView.ColumnAutoWidth = false;
        gridView1.OptionsView.EnableAppearanceEvenRow = true;
        gridView1.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
        gridView1.OptionsView.ShowGroupPanel = false;
        gridView1.CustomDrawEmptyForeground += new DevExpress.XtraGrid.Views.Base.CustomDrawEventHandler(OnCustomDrawEmptyForeground);
        gridView1.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(OnFocusedRowChanged);
        gridView1.FocusedColumnChanged += new DevExpress.XtraGrid.Views.Base.FocusedColumnChangedEventHandler(OnFocusedColumnChanged);
        // 
        // progressPanel
        // 
        progressPanel.Appearance.BackColor = System.Drawing.Color.Transparent;
        progressPanel.Appearance.Options.UseBackColor = true;
        progressPanel.AutoHeight = true;
        progressPanel.AutoWidth = true;
        progressPanel.Description = "Calculating ...";
        progressPanel.Location = new System.Drawing.Point(0, 383);
        progressPanel.Name = "progressPanel";
        progressPanel.Padding = new System.Windows.Forms.Padding(5);
        progressPanel.ShowCaption = false;
        progressPanel.Size = new System.Drawing.Size(137, 45);
        progressPanel.TabIndex = 0;
        progressPanel.Visible = false;
        // 
        // CorrelationsPane
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(progressPanel);
        Controls.Add(gridControl1);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        Name = "CorrelationsPane";
        Size = new System.Drawing.Size(737, 431);
        ((System.ComponentModel.ISupportInitialize)barManager1).EndInit();
        ((System.ComponentModel.ISupportInitialize)repositoryItemComboBox1).EndInit();
        ((System.ComponentModel.ISupportInitialize)dockManager1).EndInit();
        dockPanel1.ResumeLayout(false);
        dockPanel1_Container.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)gridControl1).EndInit();
        ((System.ComponentModel.ISupportInitialize)gridView1).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    /// <summary>
    /// Presents the matrix to the grid without row objects. Each list item is its own row index,
    /// the row count equals the column count, and each property descriptor reads one matrix column
    /// for a given row index. All reads and writes of the arrays take a lock on this object.
    /// </summary>
    private sealed class CorrelationsDataSource :
        IList, ITypedList
    {
        PropertyDescriptorCollection? pdc;

        string[]? columns;
        /// <summary>
        /// Correlation values indexed [row, column]. The diagonal is never read from it.
        /// </summary>
        double?[,] values = new double?[0, 0];
        /// <summary>
        /// Per-variable series, one per column, that the scatter plot draws from.
        /// </summary>
        double?[][] snapshot  = Array.Empty<double?[]>();
        int[] geos = Array.Empty<int>();
        readonly CorrelationsPane? hostPane;

        public CorrelationsDataSource(CorrelationsPane hostPane)
        {
            this.hostPane = hostPane ?? throw new ArgumentNullException(nameof(hostPane));
            columns = Array.Empty<string>();
            pdc = new PropertyDescriptorCollection(Array.Empty<PropertyDescriptor>());
        }

        /// <summary>
        /// Swaps the columns and rebuilds the descriptors: columns [A, B] give "Count", then A at
        /// index 0 and B at index 1. Without data, ReadyFlag goes false and the old arrays stay in
        /// place but are hidden by the accessors. With data, all three arrays are replaced
        /// together. Either way, the pane is notified afterwards.
        /// </summary>
        [MemberNotNull(nameof(pdc)), MemberNotNull(nameof(columns))]
        internal void Update(string[] columns, (
                                 double?[][] snapshot, double?[,] values, int[] geos) data = default)
        {
            lock (this)
            {
                this.columns = columns;
                pdc =
                    columns.Length == 0
                        ? new PropertyDescriptorCollection(Array.Empty<PropertyDescriptor>())
                        : new PropertyDescriptorCollection(
                            columns.Select((col, n) => (PropertyDescriptor)new CorrelationPropertyDescriptor(this, col, n))
                                    .Prepend(new FirstColumnPropertyDescriptor(this))
                                    .ToArray());
                if (data.values is null)
                {
                    ReadyFlag = false;
                }
                else
                {
                    values = data.values;
                    snapshot = data.snapshot;
                    geos = data.geos;
                    ReadyFlag = true;
                }
                hostPane!.SafeBeginInvoke(_ => hostPane.NotifyDataSourceChanged());
            }
        }

        /// <summary>
        /// Returns null when the results are not ready or an index exceeds the matrix, and 1.0 on
        /// the diagonal. For example, column 1 in row 0 reads values[0, 1].
        /// </summary>
        internal double? GetValue(int colIdx, int rowIdx)
        {
            lock (this)
            {
                return !ReadyFlag || colIdx >= values.GetLength(0) || rowIdx >= values.GetLength(1)
                           ? null
                           : colIdx == rowIdx
                               ? 1.0
                               : values[rowIdx, colIdx];
            }
        }

        /// <summary>
        /// Both accessors hide arrays kept from an earlier result while the current one is not
        /// ready.
        /// </summary>
        internal double?[][]? Snapshot => ReadyFlag ? snapshot : null;

        internal int[] Geographies => ReadyFlag ? geos : Array.Empty<int>();

        internal bool ReadyFlag { get; private set; }

        /// <summary>
        /// Callers check the bounds first, because an index outside the columns throws.
        /// </summary>
        internal string GetColumnName(int idx) => columns![idx];

        /// <summary>
        /// Keeps the columns but drops the data, so every cell reads null until the next result.
        /// </summary>
        internal void ClearValues()
        {
            Update(columns!);
        }

        /// <summary>
        /// Describes the leading "Count" column, whose value for a row index is that row's variable
        /// name.
        /// </summary>
        private sealed class FirstColumnPropertyDescriptor : PropertyDescriptor
        {
            private readonly CorrelationsDataSource host;

            public FirstColumnPropertyDescriptor(CorrelationsDataSource host)
                : base("Count", null)
            {
                this.host = host;
            }

            public override Type ComponentType => typeof(CorrelationsDataSource);

            public override bool IsReadOnly => true;

            public override Type PropertyType => typeof(string);

            public override bool CanResetValue(object component) => false;

            public override object? GetValue(object? component) =>
                host.GetColumnName((int)(component ?? throw new ArgumentNullException(nameof(component))));

            public override void ResetValue(object component)
            {
                throw new NotSupportedException();
            }

            public override void SetValue(object? component, object? value)
            {
                throw new NotSupportedException();
            }

            public override bool ShouldSerializeValue(object component) => false;
        }

        /// <summary>
        /// Describes one matrix column. The fixed index selects the column, and the component
        /// passed in is the row index.
        /// </summary>
        private sealed class CorrelationPropertyDescriptor : PropertyDescriptor
        {
            private readonly CorrelationsDataSource host;
            private int index;

            public CorrelationPropertyDescriptor(
                CorrelationsDataSource host, string key, int index)
                : base(key, null)
            {
                this.host = host;
                this.index = index;
            }

            public override Type ComponentType => typeof(CorrelationsDataSource);

            public override bool IsReadOnly => true;

            public override Type PropertyType => typeof(double);

            public override bool CanResetValue(object component) => false;

            public override object? GetValue(object? component) =>
                host.GetValue(index, (int)(component ?? throw new ArgumentNullException(nameof(component))));

            public override void ResetValue(object component)
            {
                throw new NotSupportedException();
            }

            public override void SetValue(object? component, object? value)
            {
                throw new NotSupportedException();
            }

            public override bool ShouldSerializeValue(object component) => false;
        }

        #region IList Members

        /// <summary>
        /// The row object is just its index, and the descriptors cast it back to int. Assignments
        /// are ignored.
        /// </summary>
        object? IList.this[int index]
        {
            get => index;
            set { }
        }

        bool IList.IsFixedSize => true;

        bool IList.IsReadOnly => true;

        int IList.Add(object? value)
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        bool IList.Contains(object? value) => false;

        void ICollection.CopyTo(Array array, int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// One row per column keeps the matrix square.
        /// </summary>
        int ICollection.Count => columns!.Length;

        bool ICollection.IsSynchronized => false;

        IEnumerator IEnumerable.GetEnumerator() => null!;

        object ICollection.SyncRoot => this;

        int IList.IndexOf(object? value) => -1;

        void IList.Insert(int index, object? value)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object? value)
        {
            throw new NotSupportedException();
        }

        void IList.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ITypedList Members

        /// <summary>
        /// Returns whatever descriptor set Update built last. The grid picks up a new set only when
        /// rebound, as PopulateColumns does.
        /// </summary>
        PropertyDescriptorCollection ITypedList.GetItemProperties(
            PropertyDescriptor[]? listAccessors) => pdc!;

        string ITypedList.GetListName(
            PropertyDescriptor[]? listAccessors) => string.Empty;

        public IReadOnlyList<string> Columns => columns!;

        #endregion
    }

}
