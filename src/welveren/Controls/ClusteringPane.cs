/*
 * A DevExpress user control for cluster analysis: the user picks numeric variables, an algorithm
 * and a cluster count, and runs the analysis through a RequestHost. The resulting cluster
 * centroids are shown in a grid and a scatter plot. Checks in the popup variable list and requests
 * from the host both flow through ds.Update, then PopulateColumns, which rebuilds the grid. Host
 * events and task-manager events keep the table, the variable list, the Run button and the
 * progress panel in step. The suppressEvents flag stops programmatic repopulation of the list from
 * feeding back into ds, and Host must be assigned before any handler that reads it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BackgroundTasks.Events;
using static ClusterAnalysis.Clustering;
using Point = System.Drawing.Point;
using DevExpress.Utils.Extensions;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using welveren.DataManagement;
using welveren.Tasks;
using Lanvedor.Reports;
using MiscUtils;

namespace welveren.Controls;

public class ClusteringPane : XtraUserControl
{
    /// <summary>
    /// Holds the chosen variable names and the centroid matrix; the grid is bound to it, and its
    /// Columns list is the working set of analysis variables.
    /// </summary>
    private readonly ClusteringDataSource ds = new ClusteringDataSource();
    /// <summary>
    /// Shown in the drop-down under Select Variables; it lists the selected numeric, non-special
    /// variables, each checked when it is already in ds.Columns.
    /// </summary>
    private readonly CheckedListBoxControl clb = new CheckedListBoxControl { Dock = DockStyle.Fill, CheckOnClick = true };
    /// <summary>
    /// Set while the list is refilled in code, so OnListItemCheck ignores check events that the
    /// refill itself raises.
    /// </summary>
    private bool suppressEvents;

    /// <summary>
    /// Stays null until Host is assigned; the Host getter throws while it is null.
    /// </summary>
    private RequestHost? host;

    public ClusteringPane()
    {
        InitializeComponent();

        // The popup is created hidden and is attached to btnAddCount as its drop-down, so clb
        // opens from that button.
        PopupControlContainer popup = new() { Visible = false, Manager = barManager1, Size = new Size(120, 80) };

        clb.ItemCheck += OnListItemCheck;
        popup.Controls.Add(clb);

        btnAddCount.DropDownControl = popup;

        // ds is still empty here, so the grid gets no columns and UpdateColumns never reaches
        // Host, which is not set yet and would throw.
        gridControl1.DataSource = ds;
        UpdateColumns();

        gridView1.BestFitColumns();
        gridView1.CustomDrawCell += OnCustomDrawCell;

        repositoryItemComboBox1.Items.AddRange(ClusterAnalysis.Clustering.ClusteringAlgorithm.All);
        cbAlgoritm.EditValue = ClusterAnalysis.Clustering.ClusteringAlgorithm.KMeans;

        // Offers the NumberOfClusters.All presets followed by fixed counts: Range(2, 9) yields 2
        // through 10.
        repositoryItemComboBox2.Items.AddRange(ClusterAnalysis.Clustering.NumberOfClusters.All.Concat(Enumerable.Range(2, 9).Select(n => new NumberOfClusters(n))).ToArray());
        cbNumClusters.EditValue = NumberOfClusters.AutoElbow;
    }

    // used to draw colored squares to help distinguish clusters
    private void OnCustomDrawCell(object? sender, RowCellCustomDrawEventArgs e)
    {
        // Column 0 is the 1-based Cluster ID, so subtract 1 to index the palette; for example, ID
        // 3 is filled with clusteringPalette[2]. Colors are painted only when the map is
        // available.
        if (host?.IsMapAvailable == true && e.Column.AbsoluteIndex == 0)
        {
            int cn = (int)e.CellValue! - 1;
            using SolidBrush b = new(DrawHelper.clusteringPalette[cn]);
            e.Graphics.FillRectangle(b, e.Bounds);
        }
    }

    private void OnCustomDrawEmptyForeground(object? sender, CustomDrawEventArgs e)
    {
        if (gridView1.Columns.Count == 0) // only draw help if there are no columns - really just a check for clustering having been performed and populating the table
        {
            DrawHelper.DrawEmptyText(e, "Create Your First Cluster Analysis\r\n ", """
                This powerful tool groups similar geographies into distinct clusters based on the variables you select. It's the perfect way to uncover hidden segments, profile different types of areas, and understand the underlying structure of your data.

                Follow these simple steps to begin:

                    1. Use the Select Variables button to choose two or more numeric variables that will define your clusters.
                    2. Set the desired Number of Clusters you want to find.
                    3. Click the Run Clustering button to perform the analysis.

                After the calculation, this panel will display the profile of each cluster, a new 'Cluster ID' column will be added to the Data table, and the Map will be updated to visualize the results.
                """);
        }
    }

    // keep the progress panel centered
    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);

        // Centres the panel and clamps it at 0 when the control is smaller than the panel. For
        // example, (839 - 137) / 2 = 351.
        progressPanel.Location = new Point(Math.Max(0, (ClientRectangle.Width - progressPanel.Width) / 2), Math.Max(0, (ClientRectangle.Height - progressPanel.Height) / 2));
    }

    // user has checked/unchecked a variable (other than through selection mode)
    private void OnListItemCheck(object? sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
    {
        if (!suppressEvents)
        {
            // Orders by each variable's Ordinal, not by click order, so grid columns follow the
            // host's variable order.
            string[] columns = clb.CheckedIndices.Select(n => clb.Items[n].Value).Cast<string>().OrderBy(col => Host.GetVariable(col).Ordinal).ToArray();
            // Passing null data drops any existing centroids, so the table shows only headers
            // until clustering is run again.
            ds.Update(columns, null);
            PopulateColumns();
            ClusteringParametersChanged();
        }
    }

    public RequestHost Host
    {
        // Any member that reads Host before assignment fails here with a plain Exception.
        get => host ?? throw new Exception();
        set
        {
            // Reassigning the same host returns early, so its events are not subscribed twice.
            if (host == value)
            {
                return;
            }

            host = value;
            host.TableSourceChanged += OnTableSourceChanged;
            host.CountSelectionChanged += OnCountSelectionChanged;
            host.ClusteringChanged += OnClusteringChanged;
            host.AddToClusterAnalysisRequested += OnAddToClusterAnalysisRequested;

            host.TaskManager.TaskCompleted += OnTaskCompleted;
            host.TaskManager.TaskCancellationRequested += OnTaskCancellationRequested;
            host.TaskManager.TaskFailed += OnTaskFailed;
            host.TaskManager.TaskStarted += OnTaskStarted;
        }
    }

    private void OnTaskStarted(object? sender, TaskStartedEventArgs e)
    {
        // Only clustering tasks toggle the progress panel; other task types are ignored.
        if (e.Metadata.TypeId == ClusteringAnalysisTask.TYPE_GUID)
        {
            this.SafeBeginInvoke(_ =>
            {
                progressPanel.Visible = true;
                progressPanel.BringToFront();
            });
        }
    }

    /// <summary>
    /// Failure, cancellation request and completion all just hide the progress panel.
    /// </summary>
    private void OnTaskFailed(object? sender, TaskFailedEventArgs e)
    {
        if (e.Metadata.TypeId == ClusteringAnalysisTask.TYPE_GUID)
        {
            this.SafeBeginInvoke(_ =>
            {
                progressPanel.Visible = false;
            });
        }
    }

    private void OnTaskCancellationRequested(object? sender, TaskCancellationRequestedEventArgs e)
    {
        if (e.Metadata.TypeId == ClusteringAnalysisTask.TYPE_GUID)
        {
            this.SafeBeginInvoke(_ =>
            {
                progressPanel.Visible = false;
            });
        }
    }

    private void OnTaskCompleted(object? sender, TaskCompletedEventArgs e)
    {
        if (e.Metadata.TypeId == ClusteringAnalysisTask.TYPE_GUID)
        {
            this.SafeBeginInvoke(_ =>
            {
                progressPanel.Visible = false;
            });
        }
    }

    // user has selected a column or columns in table, and requested to add to the list
    private void OnAddToClusterAnalysisRequested(object? sender, IReadOnlyList<IVariable> e)
    {
        // Union with the current columns gives a superset, so the length differs only if at least
        // one new variable was added. For example, [A,B] plus a request for [B,C] gives [A,B,C],
        // so 3 ≠ 2 and the update runs.
        string[] columns = e.Select(v => v.PropertyName).Union(ds.Columns).Distinct().OrderBy(col => Host.GetVariable(col).Ordinal).ToArray();
        if (columns.Length != ds.Columns.Count)
        {
            suppressEvents = true;
            // The new column set invalidates any earlier centroids, so data is null.
            ds.Update(columns, null);
            PopulateColumns();
            PopulateDropList();
            ClusteringParametersChanged();
            suppressEvents = false;
        }
    }

    // cluster analysis was updated (typically, from clicking the Run button)
    private void OnClusteringChanged(object? sender, EventArgs e)
    {
        // Without a window handle the update cannot be posted, so the event is dropped.
        if (!IsHandleCreated)
        {
            return;
        }

        this.SafeBeginInvoke(_ =>
        {
            var ci = Host.ClusteringData;
            // No clustering data means the clustering was cleared; ClearTable then keeps only the
            // columns that are still valid.
            if (ci == null)
            {
                ClearTable();
            }
            else
            {
                // Replaces the column names and centroid rows together; RefreshDataSource makes
                // the grid re-read Count and the cell values.
                ds.Update(ci.columns, ci.centroids);
                gridControl1.RefreshDataSource();
            }

            PopulateDropList();
            ClusteringParametersChanged();
            UpdateScatterPlot();
        });
    }

    // the data table source changed: repopulate the list, clear the clustering and the table
    private void OnTableSourceChanged(object? sender, RequestHost.TableSourceChangedEventArgs e)
    {
        ClearTable();
        PopulateDropList();
        ClusteringParametersChanged();
    }

    // selection changed: repopulate the list
    private void OnCountSelectionChanged(object? sender, EventArgs e)
    {
        // Clears the clustering when any analysed variable is no longer selected in the host. For
        // example, columns [A,B,C] and selection [A,C,D] intersect to 2 items, and 2 ≠ 3.
        if (ds.Columns.Intersect(Host.SelectedVariables).ToList().Count != ds.Columns.Count)
        {
            Host.ClearClustering();
        }
        PopulateDropList();
    }

    // clear the table
    private void ClearTable()
    {
        // Keeps only the current columns that are still selected, numeric and not Special; null
        // data leaves zero rows.
        List<string> geoCols = Host.GetSelectedVariables().Where(v => v.Kind != VariableKind.Special && MiscUtils.Util.IsNumeric(v.Type)).Select(v => v.PropertyName).ToList();
        ds.Update(ds.Columns.Intersect(geoCols).ToArray(), null);
        PopulateColumns();
    }

    // repopulate the columns
    private void PopulateColumns()
    {
        // Clearing the columns and rebinding through null forces the grid to bind again and read
        // the new descriptors from GetItemProperties.
        gridView1.Columns.Clear();
        gridControl1.DataSource = null;
        gridControl1.DataSource = ds;
        UpdateColumns();
    }

    // repopulate the drop list
    private void PopulateDropList()
    {
        suppressEvents = true;
        // Uses the same variable filter as ClearTable, so the list offers exactly the variables
        // that may stay in ds.
        List<string> geoCols = Host.GetSelectedVariables().Where(v => v.Kind != VariableKind.Special && MiscUtils.Util.IsNumeric(v.Type)).Select(v => v.PropertyName).ToList();
        clb.Items.Clear();
        foreach (string column in geoCols)
        {
            clb.Items.Add(column, Util.IndexOf(ds.Columns, column) >= 0);
        }
        suppressEvents = false;
    }

    // add tool tips, formats to table
    private void UpdateColumns()
    {
        for (int n = 0; n < gridView1.Columns.Count; ++n)
        {
            GridColumn column = gridView1.Columns[n];
            // Column 0 is the Cluster ID that ClusteringDataSource prepends; every other column is
            // a variable.
            if (column.AbsoluteIndex != 0)
            {
                column.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
                // Group separators with two decimals; for example, 12345.678 shows as 12,345.68.
                column.DisplayFormat.FormatString = "##,0.00";
                column.ToolTip = Host.GetVariable(column.FieldName).ToolTip;
            }
            else
            {
                column.ToolTip = $"The unique identifier for each calculated cluster. The corresponding row displays the average profile of all geographies within this cluster. This ID matches the values in the 'Cluster ID' column added to the Data table and the colors on the Map.";
            }
        }
    }

    // clear button clicked: cancel all (currently, running) tasks and clear table
    private void OnClear(object sender, ItemClickEventArgs e)
    {
        // Cancels clustering tasks, clears the host's result, then empties ds. With no columns
        // left, OnCustomDrawEmptyForeground shows the getting-started text again.
        Host.TaskManager.CancelAll(ClusteringAnalysisTask.TYPE_GUID);
        Host.ClearClustering();
        ds.Update(Array.Empty<string>(), null);
        PopulateColumns();
        PopulateDropList();
    }

    // clustering conditions changed: enable/disable run button as appropriate
    private void ClusteringParametersChanged() => btnRun.Enabled = CheckClusteringConditions();

    // check prerequisites for the kmeans clustering algorithm based on selections
    private bool CheckClusteringConditions() => ds.Columns.Count >= 2 && Host.SelectedGeographies.Count > 1;

    // execute selected clustering algorithm on selected columns
    private void OnRunClustering(object sender, ItemClickEventArgs e)
    {
        // Checked again because the button state is set only when parameters change, so it may be
        // stale.
        if (CheckClusteringConditions())
        {
            // Both combos have the text editor disabled, so EditValue comes from the item lists
            // filled in the constructor; ToArray passes a snapshot of the column list.
            Host.RunClustering((ClusteringAlgorithm)cbAlgoritm.EditValue, (NumberOfClusters)cbNumClusters.EditValue, ds.Columns.ToArray());
        }
    }

    /// <summary>
    /// Updates the ScatterPlotControl to display how the clusters are separated based 
    /// on their X and Y variables.
    /// 
    /// This implementation is called by the OnClusteringChanged event signifying that the
    /// clustering has been computed and is available in the Host's ClusteringData.
    /// </summary>
    private void UpdateScatterPlot()
    {
        if (Host.ClusteringData is not null)
        {
            // Each analysis column is paired with its host format string; the snapshot and geos
            // from the clustering result are passed as they are.
            scatterPlotControl1.SetData(Host.ClusteringData.columns.Select(colName => (colName, Host.GetVariable(colName).FormatString)).ToList(), Host.ClusteringData.snapshot, Host.ClusteringData.geos);
            dockPanel1.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Visible;
        }
        else
        {
            // Clears the plot and hides the panel, which starts out hidden in the designer
            // settings.
            scatterPlotControl1.SetData(null, null, Array.Empty<int>());
            dockPanel1.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
        }
    }

    /// <summary>
    /// Shows the help tool tip when hovering over the caption of the scatter plot panel.
    /// </summary>
    private void toolTipController1_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
    {
        // Only the caption area of a dock panel gets the HTML help tip; toolTipController1 has
        // AllowHtmlText set, so the tags render.
        if (e.SelectedObject is DevExpress.XtraBars.Docking.DockPanel dp && dp.GetHitInfo(e.ControlMousePosition).HitTest == DevExpress.XtraBars.Docking.HitTest.Caption)
        {
            e.Info = new DevExpress.Utils.ToolTipControlInfo(e.SelectedObject, """
                <b>Cluster Visualization</b>
                This scatter plot is a powerful tool for understanding and interpreting your cluster analysis. It allows you to visually inspect how your geographies are grouped 
                based on the variables you've chosen.

                <b>How to Use:</b>
                  The plot automatically displays the distribution of your clusters. Each colored point represents a geography, belonging to the cluster of the same color in the profile table.
                  Use the X Axis and Y Axis dropdowns at the top to dynamically change the variables on the plot. This allows you to explore how your clusters relate to each other across 
                    different demographic dimensions, not just the ones used for the analysis.
                  Like other charts, you can hover over points for details and click to locate them in the main application.
                """);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    private System.ComponentModel.IContainer components;
    private BarButtonItem btnAddCount;
    private BarManager barManager1;
    private Bar bar1;
    private BarButtonItem btnClear;
    private BarEditItem cbAlgoritm;
    private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
    private BarButtonItem btnRun;
    private BarDockControl barDockControlTop;
    private BarDockControl barDockControlBottom;
    private BarDockControl barDockControlLeft;
    private BarDockControl barDockControlRight;
    private DevExpress.XtraGrid.GridControl gridControl1;
    private GridView gridView1;
    private DevExpress.XtraWaitForm.ProgressPanel progressPanel;
    private BarEditItem cbNumClusters;
    private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox2;
    private DevExpress.XtraBars.Docking.DockManager dockManager1;
    private DevExpress.XtraBars.Docking.DockPanel dockPanel1;
    private DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container;
    private ScatterPlotControl scatterPlotControl1;
    private DevExpress.Utils.ToolTipController toolTipController1;

    /// <summary>
    /// Designer setup of the toolbar (variable selector, Clear, algorithm and cluster-count combos,
    /// Run), the read-only cell-select grid, the centred progress panel and the hidden right-docked
    /// scatter-plot panel.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClusteringPane));
        btnAddCount = new BarButtonItem();
        barManager1 = new BarManager(components);
        bar1 = new Bar();
        btnClear = new BarButtonItem();
        cbAlgoritm = new BarEditItem();
        repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
        cbNumClusters = new BarEditItem();
        repositoryItemComboBox2 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
        btnRun = new BarButtonItem();
        barDockControlTop = new BarDockControl();
        barDockControlBottom = new BarDockControl();
        barDockControlLeft = new BarDockControl();
        barDockControlRight = new BarDockControl();
        dockManager1 = new DevExpress.XtraBars.Docking.DockManager(components);
        dockPanel1 = new DevExpress.XtraBars.Docking.DockPanel();
        dockPanel1_Container = new DevExpress.XtraBars.Docking.ControlContainer();
        scatterPlotControl1 = new ScatterPlotControl();
        toolTipController1 = new DevExpress.Utils.ToolTipController(components);
        gridControl1 = new DevExpress.XtraGrid.GridControl();
        gridView1 = new GridView();
        progressPanel = new DevExpress.XtraWaitForm.ProgressPanel();
        ((ISupportInitialize)barManager1).BeginInit();
        ((ISupportInitialize)repositoryItemComboBox1).BeginInit();
        ((ISupportInitialize)repositoryItemComboBox2).BeginInit();
        ((ISupportInitialize)dockManager1).BeginInit();
        dockPanel1.SuspendLayout();
        dockPanel1_Container.SuspendLayout();
        ((ISupportInitialize)gridControl1).BeginInit();
        ((ISupportInitialize)gridView1).BeginInit();
        SuspendLayout();
        // 
        // btnAddCount
        // 
        btnAddCount.ActAsDropDown = true;
        btnAddCount.ButtonStyle = BarButtonStyle.DropDown;
        btnAddCount.Caption = "Select Variables";
        btnAddCount.Hint = "Open the variable selector to choose two or more numeric variables that will be used to define the clusters.";
        btnAddCount.Id = 0;
        btnAddCount.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnAddCount.ImageOptions.SvgImage");
        btnAddCount.Name = "btnAddCount";
        // 
        // barManager1
        // 
        barManager1.Bars.AddRange(new Bar[] { bar1 });
        barManager1.DockControls.Add(barDockControlTop);
        barManager1.DockControls.Add(barDockControlBottom);
        barManager1.DockControls.Add(barDockControlLeft);
        barManager1.DockControls.Add(barDockControlRight);
        barManager1.DockManager = dockManager1;
        barManager1.Form = this;
        barManager1.Items.AddRange(new BarItem[] { btnAddCount, cbAlgoritm, btnRun, btnClear, cbNumClusters });
        barManager1.MaxItemId = 9;
        barManager1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repositoryItemComboBox1, repositoryItemComboBox2 });
        // 
        // bar1
        // 
        bar1.BarName = "Tools";
        bar1.CanDockStyle = BarCanDockStyle.Top;
        bar1.DockCol = 0;
        bar1.DockRow = 0;
        bar1.DockStyle = BarDockStyle.Top;
        bar1.LinksPersistInfo.AddRange(new LinkPersistInfo[]
        {
            new LinkPersistInfo(btnAddCount),
            new LinkPersistInfo(btnClear),
            new LinkPersistInfo(BarLinkUserDefines.Width, cbAlgoritm, "", false, true, true, 85),
            new LinkPersistInfo(BarLinkUserDefines.Width, cbNumClusters, "", false, true, true, 126),
            new LinkPersistInfo(btnRun)
        });
        bar1.OptionsBar.AllowQuickCustomization = false;
        bar1.OptionsBar.DisableClose = true;
        bar1.OptionsBar.DisableCustomization = true;
        bar1.OptionsBar.DrawDragBorder = false;
        bar1.OptionsBar.UseWholeRow = true;
        bar1.Text = "Tools";
        // 
        // btnClear
        // 
        btnClear.Caption = "Clear";
        btnClear.Hint = "Remove all variables from the analysis and clear the cluster profiles. This is the fastest way to start a new cluster analysis from scratch.";
        btnClear.Id = 6;
        btnClear.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnClear.ImageOptions.SvgImage");
        btnClear.Name = "btnClear";
        btnClear.ItemClick += OnClear;
        // 
        // cbAlgoritm
        // 
        cbAlgoritm.Caption = "Algorithm";
        cbAlgoritm.Edit = repositoryItemComboBox1;
        cbAlgoritm.EditValue = "";
        cbAlgoritm.Hint = resources.GetString("cbAlgoritm.Hint");
        cbAlgoritm.Id = 1;
        cbAlgoritm.MinWidth = 50;
        cbAlgoritm.Name = "cbAlgoritm";
        cbAlgoritm.PaintStyle = BarItemPaintStyle.Caption;
        // 
        // repositoryItemComboBox1
        // 
        repositoryItemComboBox1.AutoComplete = false;
        repositoryItemComboBox1.AutoHeight = false;
        repositoryItemComboBox1.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
        repositoryItemComboBox1.Name = "repositoryItemComboBox1";
        repositoryItemComboBox1.TextEditStyle = TextEditStyles.DisableTextEditor;
        // 
        // cbNumClusters
        // 
        cbNumClusters.Caption = "Number of Clusters";
        cbNumClusters.Edit = repositoryItemComboBox2;
        cbNumClusters.Hint = resources.GetString("cbNumClusters.Hint");
        cbNumClusters.Id = 8;
        cbNumClusters.Name = "cbNumClusters";
        cbNumClusters.PaintStyle = BarItemPaintStyle.Caption;
        // 
        // repositoryItemComboBox2
        // 
        repositoryItemComboBox2.AutoComplete = false;
        repositoryItemComboBox2.AutoHeight = false;
        repositoryItemComboBox2.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
        repositoryItemComboBox2.Name = "repositoryItemComboBox2";
        repositoryItemComboBox2.TextEditStyle = TextEditStyles.DisableTextEditor;
        // 
        // btnRun
        // 
        btnRun.Caption = "Run Clustering";
        btnRun.Hint = "Perform the cluster analysis based on the selected variables and parameters. This will generate cluster profiles, add a 'Cluster ID' column to the Data table, and update the Map.";
        btnRun.Id = 5;
        btnRun.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnRun.ImageOptions.SvgImage");
        btnRun.Name = "btnRun";
        btnRun.ItemClick += OnRunClustering;
        // 
        // barDockControlTop
        // 
        barDockControlTop.CausesValidation = false;
        barDockControlTop.Dock = DockStyle.Top;
        barDockControlTop.Location = new Point(0, 0);
        barDockControlTop.Manager = barManager1;
        barDockControlTop.Size = new Size(839, 24);
        // 
        // barDockControlBottom
        // 
        barDockControlBottom.CausesValidation = false;
        barDockControlBottom.Dock = DockStyle.Bottom;
        barDockControlBottom.Location = new Point(0, 467);
        barDockControlBottom.Manager = barManager1;
        barDockControlBottom.Size = new Size(839, 0);
        // 
        // barDockControlLeft
        // 
        barDockControlLeft.CausesValidation = false;
        barDockControlLeft.Dock = DockStyle.Left;
        barDockControlLeft.Location = new Point(0, 24);
        barDockControlLeft.Manager = barManager1;
        barDockControlLeft.Size = new Size(0, 443);
        // 
        // barDockControlRight
        // 
        barDockControlRight.CausesValidation = false;
        barDockControlRight.Dock = DockStyle.Right;
        barDockControlRight.Location = new Point(839, 24);
        barDockControlRight.Manager = barManager1;
        barDockControlRight.Size = new Size(0, 443);
        // 
        // dockManager1
        // 
        dockManager1.Form = this;
        dockManager1.HiddenPanels.AddRange(new DevExpress.XtraBars.Docking.DockPanel[] { dockPanel1 });
        dockManager1.MenuManager = barManager1;
        dockManager1.ToolTipController = toolTipController1;
        dockManager1.TopZIndexControls.AddRange(new string[]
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
        // 
        // dockPanel1
        // 
        dockPanel1.Controls.Add(dockPanel1_Container);
        dockPanel1.Dock = DevExpress.XtraBars.Docking.DockingStyle.Right;
        dockPanel1.ID = new Guid("ffc1e034-d687-4df3-81de-a93fcfcbde7d");
        dockPanel1.Location = new Point(439, 24);
        dockPanel1.Name = "dockPanel1";
        dockPanel1.Options.AllowDockAsTabbedDocument = false;
        dockPanel1.Options.AllowFloating = false;
        dockPanel1.Options.FloatOnDblClick = false;
        dockPanel1.Options.ShowAutoHideButton = false;
        dockPanel1.Options.ShowCloseButton = false;
        dockPanel1.Options.ShowMaximizeButton = false;
        dockPanel1.Options.ShowMinimizeButton = false;
        dockPanel1.OriginalSize = new Size(400, 200);
        dockPanel1.SavedDock = DevExpress.XtraBars.Docking.DockingStyle.Right;
        dockPanel1.SavedIndex = 0;
        dockPanel1.Size = new Size(400, 443);
        dockPanel1.Text = "Scatter Plot";
        dockPanel1.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
        // 
        // dockPanel1_Container
        // 
        dockPanel1_Container.Controls.Add(scatterPlotControl1);
        dockPanel1_Container.Location = new Point(4, 26);
        dockPanel1_Container.Name = "dockPanel1_Container";
        dockPanel1_Container.Size = new Size(393, 414);
        dockPanel1_Container.TabIndex = 0;
        // 
        // scatterPlotControl1
        // 
        scatterPlotControl1.Appearance.BackColor = Color.FromArgb(255, 255, 255);
        scatterPlotControl1.Appearance.Options.UseBackColor = true;
        scatterPlotControl1.Dock = DockStyle.Fill;
        scatterPlotControl1.Location = new Point(0, 0);
        scatterPlotControl1.Name = "scatterPlotControl1";
        scatterPlotControl1.Size = new Size(393, 414);
        scatterPlotControl1.TabIndex = 0;
        // 
        // toolTipController1
        // 
        toolTipController1.AllowHtmlText = true;
        toolTipController1.KeepWhileHovered = true;
        toolTipController1.GetActiveObjectInfo += toolTipController1_GetActiveObjectInfo;
        // 
        // gridControl1
        // 
        gridControl1.Dock = DockStyle.Fill;
        gridControl1.Location = new Point(0, 24);
        gridControl1.MainView = gridView1;
        gridControl1.MenuManager = barManager1;
        gridControl1.Name = "gridControl1";
        gridControl1.Size = new Size(839, 443);
        gridControl1.TabIndex = 6;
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
        gridView1.OptionsSelection.MultiSelectMode = GridMultiSelectMode.CellSelect;
        gridView1.OptionsView.ColumnAutoWidth = false;
        gridView1.OptionsView.EnableAppearanceEvenRow = true;
        gridView1.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
        gridView1.OptionsView.ShowGroupPanel = false;
        gridView1.CustomDrawEmptyForeground += OnCustomDrawEmptyForeground;
        // 
        // progressPanel
        // 
        progressPanel.Appearance.BackColor = Color.Transparent;
        progressPanel.Appearance.Options.UseBackColor = true;
        progressPanel.AutoHeight = true;
        progressPanel.AutoWidth = true;
        progressPanel.Description = "Calculating ...";
        progressPanel.Location = new Point(0, 272);
        progressPanel.Name = "progressPanel";
        progressPanel.Padding = new Padding(5);
        progressPanel.ShowCaption = false;
        progressPanel.Size = new Size(137, 45);
        progressPanel.TabIndex = 5;
        progressPanel.Visible = false;
        // 
        // ClusteringPane
        // 
        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(progressPanel);
        Controls.Add(gridControl1);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        Name = "ClusteringPane";
        Size = new Size(839, 467);
        ((ISupportInitialize)barManager1).EndInit();
        ((ISupportInitialize)repositoryItemComboBox1).EndInit();
        ((ISupportInitialize)repositoryItemComboBox2).EndInit();
        ((ISupportInitialize)dockManager1).EndInit();
        dockPanel1.ResumeLayout(false);
        dockPanel1_Container.ResumeLayout(false);
        ((ISupportInitialize)gridControl1).EndInit();
        ((ISupportInitialize)gridView1).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    #region data source

    // implement a custom data source so we can have the columns change dynamically
    // based on whether clustering stats exist of not
    private sealed class ClusteringDataSource : IList, ITypedList
    {
        /// <summary>
        /// Rebuilt on every Update and returned to the grid from GetItemProperties.
        /// </summary>
        private PropertyDescriptorCollection pdc;
        private string[] columns;
        /// <summary>
        /// Indexed [row, column]: each row is a cluster, and each column lines up with the same
        /// position in columns.
        /// </summary>
        private double?[,]? values;

        public ClusteringDataSource()
        {
            // Runs Update so pdc and columns are never null after construction.
            Update(Array.Empty<string>(), null);
        }

        internal double? GetValue(int colIdx, int rowIdx)
        {
            // Update takes the same lock, so a read never sees columns and values from different
            // updates.
            lock (this)
            {
                return values?[rowIdx, colIdx];
            }
        }

        /// <summary>
        /// Tells the compiler that Update assigns pdc and columns, which allows the constructor to
        /// rely on it.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(pdc), nameof(columns))]
        internal void Update(string[] columns, double?[,]? data)
        {
            lock (this)
            {
                this.columns = columns;
                if (columns.Length == 0)
                {
                    // With no variables, even the Cluster ID descriptor is left out, so the grid
                    // has no columns at all.
                    pdc = new PropertyDescriptorCollection(Array.Empty<PropertyDescriptor>());
                }
                else
                {
                    // The Cluster ID descriptor is prepended as column 0, and each variable
                    // descriptor keeps its index in columns. For example, [A,B] gives Cluster ID,
                    // then A with index 0, then B with index 1.
                    pdc = new PropertyDescriptorCollection([.. columns.Select<string, PropertyDescriptor>((col, n) => new ClusteringPropertyDescriptor(this, col, n)).Prepend(new FirstColumnPropertyDescriptor(this))]);
                }
                values = data;
            }
        }

        /// <summary>
        /// Each row's item is its own index, so descriptors receive the row number as the
        /// component; writes are ignored.
        /// </summary>
        public object? this[int index] { get => index; set { } }
        public bool IsFixedSize => true;
        public bool IsReadOnly => true;
        /// <summary>
        /// Row count comes from the first dimension of values; with no data it is 0.
        /// </summary>
        public int Count => values?.GetLength(0) ?? 0;
        public bool IsSynchronized => false;
        public object SyncRoot => this;
        public int Add(object? value) => throw new NotSupportedException();
        public void Clear() => throw new NotSupportedException();
        public bool Contains(object? value) => false;
        public void CopyTo(Array array, int index) => throw new NotSupportedException();
        public System.Collections.IEnumerator GetEnumerator() => null!;
        public int IndexOf(object? value) => -1;
        public void Insert(int index, object? value) => throw new NotSupportedException();
        public void Remove(object? value) => throw new NotSupportedException();
        public void RemoveAt(int index) => throw new NotSupportedException();
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[]? listAccessors) => pdc;
        public string GetListName(PropertyDescriptor[]? listAccessors) => string.Empty;

        public IReadOnlyList<string> Columns => columns;

        private sealed class FirstColumnPropertyDescriptor : PropertyDescriptor
        {
            private readonly ClusteringDataSource host;

            public FirstColumnPropertyDescriptor(ClusteringDataSource host) : base("Cluster ID", null) => this.host = host;
            public override Type ComponentType => typeof(ClusteringDataSource);
            public override bool IsReadOnly => true;
            public override Type PropertyType => typeof(int);
            public override bool CanResetValue(object component) => false;
            /// <summary>
            /// Turns the 0-based row index into a 1-based ID, so row 0 shows 1; OnCustomDrawCell
            /// subtracts 1 to get back to the palette index.
            /// </summary>
            public override object GetValue(object? component) => (int)(component ?? throw new ArgumentNullException(nameof(component))) + 1;
            public override void ResetValue(object component) => throw new NotSupportedException();
            public override void SetValue(object? component, object? value) => throw new NotSupportedException();
            public override bool ShouldSerializeValue(object component) => false;
        }

        private sealed class ClusteringPropertyDescriptor : PropertyDescriptor
        {
            private readonly ClusteringDataSource host;
            private int index;

            public ClusteringPropertyDescriptor(ClusteringDataSource host, string key, int index) : base(key, null)
            {
                this.host = host;
                this.index = index;
            }

            public override Type ComponentType => typeof(ClusteringDataSource);
            public override bool IsReadOnly => true;
            public override Type PropertyType => typeof(double);
            public override bool CanResetValue(object component) => false;
            /// <summary>
            /// Reads values[row, index], where the row number is the boxed int item passed as the
            /// component.
            /// </summary>
            public override object? GetValue(object? component) => host.GetValue(index, (int)(component ?? throw new ArgumentNullException(nameof(component))));
            public override void ResetValue(object component) => throw new NotSupportedException();
            public override void SetValue(object? component, object? value) => throw new NotSupportedException();
            public override bool ShouldSerializeValue(object component) => false;
        }
    }
    #endregion
}
