/*
 * Shows a tree of variables, grouped under their count nodes and a calculated-variables group,
 * with one row of summary statistics per variable taken from the host's subset data. Host events,
 * visibility changes and finished statistics tasks all go through a short debouncer into
 * UpdateDisplayedValues. That method runs on the UI thread, rebuilds the wanted hierarchy and
 * reconciles it with the existing tree nodes by key, so rows are added, moved, removed or
 * refreshed in place instead of recreated. Checkable menu buttons are paired with statistic
 * columns to toggle their visibility. Display text and CSV export share a per-column minimum
 * precision combined with each variable's own precision.
 */
using DevExpress.Utils.Extensions;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using welveren.Background;
using welveren.DataManagement;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using MiscUtils;
using Utils.Concurrency;
using Utils.Hierarchy;
using System.Drawing;
using System.Windows.Forms;

namespace welveren.Controls;

public class SummaryPane : VariableListControl
{
    /// <summary>
    /// Indexed by column AbsoluteIndex, which follows the AddRange order in InitializeComponent and
    /// the value order in RowForVariable; all 23 columns have an entry, and 2 here forces at least
    /// two decimals in that column.
    /// </summary>
    private static readonly int[] columnMinPrecision = [0, 0, 0, 0, 0, 0, 2, 2, 0, 0, 0, 0, 0, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2];
    /// <summary>
    /// Indexed by decimal count from 0 to 16; for example, Average (index 6, minimum 2) on a
    /// variable with precision 1 uses max(1, 2) = 2, "##,0.00", so 1234.5 shows as 1,234.50.
    /// </summary>
    private static readonly string[] formatStrings = ["##,0", "##,0.0", "##,0.00", "##,0.000", "##,0.0000", "##,0.00000",
        "##,0.000000", "##,0.0000000", "##,0.00000000", "##,0.000000000", "##,0.0000000000", "##,0.00000000000",
        "##,0.000000000000", "##,0.0000000000000", "##,0.00000000000000", "##,0.000000000000000", "##,0.0000000000000000"];
    /// <summary>
    /// Same decimal counts as formatStrings but with "F" formats, which have no group separator, so
    /// 1234.5 at precision 2 exports as 1234.50 and no comma lands inside a CSV field.
    /// </summary>
    private static readonly string[] exportFormatStrings = ["F0", "F1", "F2", "F3", "F4", "F5", "F6", "F7", "F8", "F9", "F10",
        "F11", "F12", "F13", "F14", "F15", "F16"];

    private RequestHost? _host;
    /// <summary>
    /// Each toggle button paired with the column it shows or hides; OnPopup and the DownChanged
    /// handlers both walk this list.
    /// </summary>
    private (BarButtonItem button, TreeListColumn column)[] uiElements;
    /// <summary>
    /// Set while OnPopup copies column visibility into the buttons, so those programmatic Down
    /// changes are not handled as user toggles.
    /// </summary>
    private bool suppressEvents;
    /// <summary>
    /// Collapses bursts of refresh requests from many events into UpdateDisplayedValues runs, with
    /// a 50 ms window.
    /// </summary>
    private Debouncer updateDebouncer;

    private System.ComponentModel.IContainer components;
    private TreeList treeList;
    private TreeListColumn colCount;
    private TreeListColumn colSum;
    private TreeListColumn colAverage;
    private TreeListColumn colMin;
    private TreeListColumn colMax;
    private TreeListColumn colDesc;
    private DevExpress.XtraWaitForm.ProgressPanel progressPanel;
    private TreeListColumn colN;
    private TreeListColumn colCountValid;
    private TreeListColumn colCountDistinct;
    private TreeListColumn colMedian;
    private TreeListColumn colVariance;
    private TreeListColumn colStDev;
    private TreeListColumn colVarianceS;
    private TreeListColumn colStDevS;
    private TreeListColumn colMode;
    private TreeListColumn colP10;
    private TreeListColumn colP20;
    private TreeListColumn colP30;
    private TreeListColumn colP40;
    private TreeListColumn colP60;
    private TreeListColumn colP70;
    private TreeListColumn colP80;
    private TreeListColumn colP90;
    private BarManager barManager1;
    private Bar bar1;
    private BarDockControl barDockControlTop;
    private BarDockControl barDockControlBottom;
    private BarDockControl barDockControlLeft;
    private BarDockControl barDockControlRight;
    private BarButtonItem btnSelectAll;
    private BarButtonItem btnSelectNone;
    private BarButtonItem btnInvertSelection;
    private BarButtonItem btnCopySelectedRows;
    private BarButtonItem btnExport;
    private XtraSaveFileDialog fileSaveFileDialog;
    private BarButtonItem btnSelectAggregates;
    private PopupMenu popupMenu1;
    private BarButtonItem btnN;
    private BarButtonItem btnCountValid;
    private BarButtonItem btnCountDistinct;
    private BarButtonItem btnSum;
    private BarButtonItem btnAverage;
    private BarButtonItem btnMedian;
    private BarButtonItem btnMin;
    private BarButtonItem btnMax;
    private BarButtonItem btnVariance;
    private BarButtonItem btnStDev;
    private BarButtonItem btnVarianceS;
    private BarButtonItem btnStDevS;
    private BarButtonItem btnMode;
    private BarSubItem menuPercentile;
    private BarButtonItem btnP10;
    private BarButtonItem btnP20;
    private BarButtonItem btnP30;
    private BarButtonItem btnP40;
    private BarButtonItem btnP60;
    private BarButtonItem btnP70;
    private BarButtonItem btnP80;
    private BarButtonItem btnP90;

    public SummaryPane()
    {
        InitializeComponent();

        // Built after InitializeComponent because the buttons and columns are only created there.
        uiElements = [
            (btnN, colN),
            (btnCountValid, colCountValid),
            (btnCountDistinct, colCountDistinct),
            (btnSum, colSum),
            (btnAverage, colAverage),
            (btnMedian, colMedian),
            (btnMin, colMin),
            (btnMax, colMax),
            (btnVariance, colVariance),
            (btnStDev, colStDev),
            (btnVarianceS, colVarianceS),
            (btnStDevS, colStDevS),
            (btnMode, colMode),
            (btnP10, colP10),
            (btnP20, colP20),
            (btnP30, colP30),
            (btnP40, colP40),
            (btnP60, colP60),
            (btnP70, colP70),
            (btnP80, colP80),
            (btnP90, colP90),
            ];
        foreach (var (btn, col) in uiElements)
        {
            btn.DownChanged += (_, _) =>
            {
                if (!suppressEvents)
                    col.Visible = btn.Down;
            };
        }

        updateDebouncer = new(() => UpdateDisplayedValues(),
            TimeSpan.FromMilliseconds(50), DebounceMode.Hybrid
        );
    }

    /// <summary>
    /// Gives the key the reconciler matches nodes on: a count node's key, a variable's ordinal as
    /// text, or a plain string such as the "CALC" group; any other object throws.
    /// </summary>
    static string ObjToKey(object obj)
    {
        return obj switch
        {
            CountNodeInformation cni => cni.key,
            IVariable v => v.Ordinal.ToString(),
            string key => key,
            _ => throw new InvalidOperationException()
        };
    }

    static string HierarchyKeySelector(object arg)
    {
        return arg switch
        {
            CountNodeInformation cni => cni.key,
            IVariable v => v.Ordinal.ToString(),
            string key => key,
            _ => throw new InvalidOperationException()
        };
    }

    internal RequestHost? Host
    {
        get => _host;

        set
        {
            // Handlers are attached to each host assigned here; every source or selection change
            // only schedules a debounced refresh.
            _host = value;
            if (_host != null)
            {
                _host.TableSourceChanged += (_, _) => OnSourceChanged();
                _host.CountSelectionChanged += (_, _) => OnSourceChanged();
                _host.GeographySelectionChanged += (_, _) => OnSourceChanged();
                _host.SelectedTimeSeriesChanged += (_, _) => OnSourceChanged();
                _host.SubsetData.CalculationStarted += () => ShowProgress(true);
                _host.SubsetData.CalculationFailed += _ => ShowProgress(false);
                // Hides the progress panel and refreshes once at once, then again whenever the
                // result reports a finished task, since rows only show statistics whose tasks have
                // completed.
                _host.SubsetData.CalculationCompleted += result =>
                {
                    ShowProgress(false);
                    updateDebouncer.Invoke();
                    result.TaskFinished += (_, _) => updateDebouncer.Invoke();
                };

                // Fills the tree for the new host right away instead of waiting for its first
                // event.
                OnSourceChanged();
            }
        }
    }

    private void ShowProgress(bool show)
    {
        // Calculation events may arrive off the UI thread, so the visibility change is marshalled.
        this.SafeBeginInvoke(_ =>
        {
            progressPanel.Visible = show;
        });
    }

    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);
        // Centres the progress panel, clamped to 0 when the pane is smaller; for example, width
        // 500 and panel width 137 give x = (500 - 137) / 2 = 181.
        progressPanel.Location = new(
            Math.Max(0, (ClientRectangle.Width - progressPanel.Width) / 2),
            Math.Max(0, (ClientRectangle.Height - progressPanel.Height) / 2)
        );
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
        base.OnVisibleChanged(e);
        updateDebouncer.Invoke();
    }

    private void OnSourceChanged()
    {
        updateDebouncer.Invoke();
    }

    private void UpdateDisplayedValues()
    {
        // Events can come from background calculation threads, so the tree is only changed on the
        // UI thread (through the window while the pane has no handle of its own, as under Mono before it is first shown).
        if (InvokeRequired || TopLevelControl is { IsHandleCreated: true, InvokeRequired: true })
        {
            (IsHandleCreated ? this : TopLevelControl).BeginInvoke(() => UpdateDisplayedValues());
            return;
        }
        if (_host == null) return;
        // Parent lookups for count nodes and for library variables, both derived from the host's
        // current count nodes.
        var parents = _parents.GetValue(_host.CountNodes);
        var parents2 = _parents2.GetValue(_host.CountNodes);
        var subsetData = _host.SubsetData.Value;
        var period = _host.SelectedTimeSeries;

        // Parent selector: a library variable hangs under the parent found for its count id, or at
        // the root when there is none; calculated variables go under the "CALC" group, which is
        // itself a root; count nodes use their parent lookup; anything else throws.
        var builder = new HierarchyBuilder<object, string>(arg =>
        {
            return arg switch
            {
                LibraryVariable v => parents2.TryGetValue(v.CountInformation.id, out var @parent) ? @parent : null,
                CalculatedVariable => "CALC",
                CountNodeInformation cni => parents[cni],
                string key when key == "CALC" => null,
                _ => throw new InvalidOperationException(),
            };
        }, HierarchyKeySelector);

        builder.Build(_host.GetVariableListToShowSummaries());

        // Cell values for one row; group rows supply only two or three values, and the update
        // callback writes only that many cells.
        object[] ToRowValues(object arg)
        {
            return arg switch
            {
                CountNodeInformation n => [string.IsNullOrEmpty(n.key) ? n.name : n.key, string.IsNullOrEmpty(n.key) ? null : n.name],
                IVariable variable => RowForVariable(variable),
                string key when key == "CALC" => ["CALC", "Calculated Variables", null],
                _ => throw new InvalidOperationException(),
            };
        }

        object[] RowForVariable(IVariable variable)
        {
            // Only a statistics task that has already completed is read, so this never blocks;
            // until then the statistic cells stay null and show blank, and the TaskFinished
            // handler triggers the later refresh.
            var statTask = subsetData?.CalcStatistics(variable, period);
            var stat = statTask?.IsCompleted == true ? statTask.Result : null;

            return [
                variable.PropertyName,
                new string(' ', (variable as LibraryVariable)?.CountInformation.indent ?? 0) + variable.Name,
                subsetData?.Count,
                stat?.countValid,
                stat?.countDistinct,
                stat?.sum,
                stat?.var.WeightBy == null ? stat?.mean : stat?.wAvg,
                stat is null ? null : StatisticsCalculator.CalculatePercentile(stat.sortedValues, 50),
                stat?.min,
                stat?.max,
                stat?.variance,
                stat?.stdev,
                stat?.varianceS,
                stat?.stdevS,
                stat?.mode,
                stat is null ? null : StatisticsCalculator.CalculatePercentile(stat.sortedValues, 10),
                stat is null ? null : StatisticsCalculator.CalculatePercentile(stat.sortedValues, 20),
                stat is null ? null : StatisticsCalculator.CalculatePercentile(stat.sortedValues, 30),
                stat is null ? null : StatisticsCalculator.CalculatePercentile(stat.sortedValues, 40),
                stat is null ? null : StatisticsCalculator.CalculatePercentile(stat.sortedValues, 60),
                stat is null ? null : StatisticsCalculator.CalculatePercentile(stat.sortedValues, 70),
                stat is null ? null : StatisticsCalculator.CalculatePercentile(stat.sortedValues, 80),
                stat is null ? null : StatisticsCalculator.CalculatePercentile(stat.sortedValues, 90),
            ];
        }

        List<TreeListNode> newNodes = [];

        // Reconciles the current nodes with the builder's hierarchy by key: unmatched objects get
        // new nodes, nodes without a match are removed, and matched ones are updated in place.
        var comparer = new HierarchyComparer<TreeListNode, object, string>(
            static node => node.Nodes,
            builder.GetChildren,
            static node => ObjToKey(node.Tag),
            ObjToKey,
            (parent, previous, obj) =>
            {
                TreeListNode node = treeList.AppendNode(ToRowValues(obj), parent, checkState: CheckState.Unchecked, tag: obj);
                // AppendNode adds at the end of the sibling list, so when a previous sibling is
                // given the new node is moved to just after it, keeping the builder's order.
                if (previous != null) treeList.MoveNode(node, parent, false, (parent?.Nodes ?? treeList.Nodes).IndexOf(previous) + 1);
                // Collected so only newly created nodes get expanded, leaving the user's collapse
                // state on existing ones alone.
                newNodes.Add(node);
                return node;
            },
            node => node.Remove(),
            (node, obj) =>
            {
                var vs = ToRowValues(obj);
                for (int i = 0; i < vs.Length; i++) node[i] = vs[i];
                node.Tag = obj;
            }
        );

        // BeginUpdate batches all node changes into one repaint; the finally keeps EndUpdate
        // paired even if building or reconciling throws.
        try
        {
            treeList.BeginUpdate();
            comparer.Reconcile(treeList.Nodes, builder.Roots);

            foreach (TreeListNode node in newNodes)
                node.Expand();
        }
        finally
        {
            treeList.EndUpdate();
        }
    }

    private string FormatValue(object? val, int prec)
    {
        return FormatValue(val, formatStrings[prec]);
    }

    private string FormatValue(object? val, string formatString)
    {
        // Null, including a statistic not yet calculated, becomes an empty string; values that are
        // neither double nor float, such as counts, use plain ToString.
        if (val == null) return "";
        if (val is double d) return d.ToString(formatString);
        if (val is float f) return f.ToString(formatString);
        return val.ToString() ?? "";
    }

    private void OnPopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
    {
        if (Host == null || e.Menu == null || e.HitInfo.Node == null) return;

        var arg = new List<object>();

        // With no selected rows the right-clicked row alone is used; group rows have no IVariable
        // tag and are filtered out, so the list may be empty.
        var vs = treeList.Selection.Count == 0
            ? Enumerable.Repeat(e.HitInfo.Node?.Tag as IVariable, 1)
            : treeList.Selection.Select((TreeListNode n) => n.Tag as IVariable);
        var varList = vs.Where(static n => n != null).Cast<IVariable>().ToList();

        arg.Add(varList);

        ContextMenuHelper.PopulateMenu(e.Menu, arg, typeof(SummaryPane));
    }

    private void OnSelectAll(object sender, ItemClickEventArgs e)
    {
        treeList.SelectAll();
    }

    private void OnSelectNone(object sender, ItemClickEventArgs e)
    {
        treeList.ClearSelection();
    }

    private void OnInvertSelection(object sender, ItemClickEventArgs e)
    {
        // Flattens every level, collapsed children included, and records the current selection
        // before it is cleared.
        var nodes = treeList.Nodes.Flatten(n => n.Nodes).ToList();
        var selectedNodes = nodes.Where(n => n.IsSelected).ToHashSet();

        // BeginSelect and EndSelect wrap the clear and reselect as one selection change.
        treeList.Selection.BeginSelect();
        treeList.ClearSelection();
        foreach (var node in nodes)
            if (!selectedNodes.Contains(node))
                treeList.SelectNode(node);
        treeList.Selection.EndSelect();
    }

    private void OnCopySelectedRows(object sender, ItemClickEventArgs e)
    {
        treeList.CopyToClipboard();
    }

    private void OnExport(object sender, ItemClickEventArgs e)
    {
        fileSaveFileDialog.FileName = "summary.csv";
        if (fileSaveFileDialog.ShowDialog(Host?.Form) == DialogResult.OK)
        {
            // Exports only visible nodes and visible columns, in AbsoluteIndex order, with a
            // header line of column captions prepended.
            var rows = treeList.Nodes.Flatten(n => n.Nodes).Where(n => n.Visible).ToList();
            var columns = treeList.Columns.Where(col => col.Visible).Select(col => col.AbsoluteIndex).ToList();
            File.WriteAllLines(
                fileSaveFileDialog.FileName,
                rows.Select(n => ItemToLine(n, columns)).Prepend(
                    string.Join(",", columns.Select(col => treeList.Columns[col].Caption))
                )
            );
        }
    }

    private string ItemToLine(TreeListNode n, List<int> columns)
    {
        var v = n.Tag as IVariable;
        var vPrec = v?.Precision ?? 0;
        // Variable rows beyond the two text columns get the export number format; group rows and
        // the first two columns use ToString; every field then goes through Quote with comma and
        // double quote.
        return string.Join(",", columns.Select(col => (v switch
        {
            not null when col > 1 => FormatValue(n[col], exportFormatStrings[Math.Max(vPrec, columnMinPrecision[col])]),
            _ => n[col]?.ToString()
        }).Quote(','!, '"'!)));
    }

    private void OnCustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
    {
        // Same precision rule as export but with thousands separators; group rows and the first
        // two columns keep their default text.
        if (e.Node.Tag is IVariable v && e.Column.AbsoluteIndex > 1)
            e.DisplayText = FormatValue(e.Value, Math.Max(v.Precision ?? 0, columnMinPrecision[e.Column.AbsoluteIndex]));
    }

    private void OnPopup(object? sender, EventArgs e)
    {
        suppressEvents = true;
        // Syncs each checkbox with its column's current visibility before the menu opens.
        foreach (var (btn, col) in uiElements)
            btn.Down = col.Visible;
        suppressEvents = false;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// The AddRange order of treeList columns fixes the AbsoluteIndex values used by
    /// columnMinPrecision, RowForVariable and export; only Count, Description, Sum, Average,
    /// Median, Min and Max start visible, and both popupMenu1 and the percentile submenu call
    /// OnPopup when opened.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SummaryPane));
        treeList = new TreeList();
        colCount = new TreeListColumn();
        colDesc = new TreeListColumn();
        colN = new TreeListColumn();
        colCountValid = new TreeListColumn();
        colCountDistinct = new TreeListColumn();
        colSum = new TreeListColumn();
        colAverage = new TreeListColumn();
        colMedian = new TreeListColumn();
        colMin = new TreeListColumn();
        colMax = new TreeListColumn();
        colVariance = new TreeListColumn();
        colStDev = new TreeListColumn();
        colVarianceS = new TreeListColumn();
        colStDevS = new TreeListColumn();
        colMode = new TreeListColumn();
        colP10 = new TreeListColumn();
        colP20 = new TreeListColumn();
        colP30 = new TreeListColumn();
        colP40 = new TreeListColumn();
        colP60 = new TreeListColumn();
        colP70 = new TreeListColumn();
        colP80 = new TreeListColumn();
        colP90 = new TreeListColumn();
        progressPanel = new DevExpress.XtraWaitForm.ProgressPanel();
        barManager1 = new BarManager(components);
        bar1 = new Bar();
        btnSelectAll = new BarButtonItem();
        btnSelectNone = new BarButtonItem();
        btnInvertSelection = new BarButtonItem();
        btnSelectAggregates = new BarButtonItem();
        popupMenu1 = new PopupMenu(components);
        btnN = new BarButtonItem();
        btnCountValid = new BarButtonItem();
        btnCountDistinct = new BarButtonItem();
        btnSum = new BarButtonItem();
        btnAverage = new BarButtonItem();
        btnMedian = new BarButtonItem();
        btnMin = new BarButtonItem();
        btnMax = new BarButtonItem();
        btnVariance = new BarButtonItem();
        btnStDev = new BarButtonItem();
        btnVarianceS = new BarButtonItem();
        btnStDevS = new BarButtonItem();
        btnMode = new BarButtonItem();
        menuPercentile = new BarSubItem();
        btnP10 = new BarButtonItem();
        btnP20 = new BarButtonItem();
        btnP30 = new BarButtonItem();
        btnP40 = new BarButtonItem();
        btnP60 = new BarButtonItem();
        btnP70 = new BarButtonItem();
        btnP80 = new BarButtonItem();
        btnP90 = new BarButtonItem();
        btnCopySelectedRows = new BarButtonItem();
        btnExport = new BarButtonItem();
        barDockControlTop = new BarDockControl();
        barDockControlBottom = new BarDockControl();
        barDockControlLeft = new BarDockControl();
        barDockControlRight = new BarDockControl();
        fileSaveFileDialog = new XtraSaveFileDialog(components);
        ((System.ComponentModel.ISupportInitialize)treeList).BeginInit();
        ((System.ComponentModel.ISupportInitialize)barManager1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)popupMenu1).BeginInit();
        SuspendLayout();
        // 
        // treeList
        // 
        treeList.Columns.AddRange(new TreeListColumn[] { colCount, colDesc, colN, colCountValid, colCountDistinct, colSum, colAverage, colMedian, colMin, colMax, colVariance, colStDev, colVarianceS, colStDevS, colMode, colP10, colP20, colP30, colP40, colP60, colP70, colP80, colP90 });
        treeList.Dock = DockStyle.Fill;
        treeList.Location = new Point(0, 24);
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
        treeList.OptionsSelection.MultiSelectMode = TreeListMultiSelectMode.CellSelect;
        treeList.OptionsSelection.SelectNodesOnRightClick = true;
        treeList.OptionsSelection.UseIndicatorForSelection = true;
        treeList.OptionsView.AutoWidth = false;
        treeList.OptionsView.BestFitMaxNodeCount = 100;
        treeList.OptionsView.BestFitMode = TreeListBestFitMode.Fast;
        treeList.OptionsView.BestFitNodes = TreeListBestFitNodes.TopLevel;
        treeList.Size = new Size(1091, 412);
        treeList.TabIndex = 0;
        treeList.ViewStyle = TreeListViewStyle.TreeView;
        treeList.CustomColumnDisplayText += OnCustomColumnDisplayText;
        treeList.PopupMenuShowing += OnPopupMenuShowing;
        // 
        // colCount
        // 
        colCount.Caption = "Count";
        colCount.FieldName = "Count";
        colCount.Name = "colCount";
        colCount.OptionsColumn.AllowMove = false;
        colCount.OptionsColumn.AllowSort = false;
        colCount.OptionsFilter.AllowFilter = false;
        colCount.ToolTip = "<b>Count</b>\r\n\r\nThe unique identifier for the variable. This code is used in formulas for calculated columns.";
        colCount.Visible = true;
        colCount.VisibleIndex = 0;
        colCount.Width = 153;
        // 
        // colDesc
        // 
        colDesc.Caption = "Description";
        colDesc.FieldName = "Description";
        colDesc.Name = "colDesc";
        colDesc.OptionsColumn.AllowMove = false;
        colDesc.OptionsColumn.AllowSort = false;
        colDesc.OptionsFilter.AllowFilter = false;
        colDesc.ToolTip = "<b>Description</b>\r\n\r\nThe full, unabbreviated name of the variable.";
        colDesc.Visible = true;
        colDesc.VisibleIndex = 1;
        colDesc.Width = 231;
        // 
        // colN
        // 
        colN.AppearanceCell.Options.UseTextOptions = true;
        colN.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colN.Caption = "N";
        colN.FieldName = "N";
        colN.Name = "colN";
        colN.OptionsColumn.AllowSort = false;
        colN.OptionsFilter.AllowFilter = false;
        colN.ToolTip = "<b>N</b>\r\n\r\nThe total number of geographies currently in your selection. This value is the same for all variables.";
        // 
        // colCountValid
        // 
        colCountValid.AppearanceCell.Options.UseTextOptions = true;
        colCountValid.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colCountValid.Caption = "Count Valid";
        colCountValid.FieldName = "CountValid";
        colCountValid.Name = "colCountValid";
        colCountValid.OptionsColumn.AllowSort = false;
        colCountValid.OptionsFilter.AllowFilter = false;
        colCountValid.ToolTip = "<b>Count Valid</b>\r\n\r\nThe number of geographies that have a valid, non-empty value for this specific variable.";
        // 
        // colCountDistinct
        // 
        colCountDistinct.AppearanceCell.Options.UseTextOptions = true;
        colCountDistinct.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colCountDistinct.Caption = "Count Distinct";
        colCountDistinct.FieldName = "CountDistinct";
        colCountDistinct.Name = "colCountDistinct";
        colCountDistinct.OptionsColumn.AllowSort = false;
        colCountDistinct.OptionsFilter.AllowFilter = false;
        colCountDistinct.ToolTip = "<b>Count Distinct</b>\r\n\r\nThe number of unique (distinct) values for this variable across all selected geographies.";
        // 
        // colSum
        // 
        colSum.AppearanceCell.Options.UseTextOptions = true;
        colSum.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colSum.Caption = "Sum";
        colSum.FieldName = "Sum";
        colSum.Name = "colSum";
        colSum.OptionsColumn.AllowSort = false;
        colSum.OptionsFilter.AllowFilter = false;
        colSum.ToolTip = "<b>Sum</b>\r\n\r\nThe total sum of all valid values for this variable.";
        colSum.Visible = true;
        colSum.VisibleIndex = 2;
        colSum.Width = 80;
        // 
        // colAverage
        // 
        colAverage.AppearanceCell.Options.UseTextOptions = true;
        colAverage.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colAverage.Caption = "Average";
        colAverage.FieldName = "Average";
        colAverage.Name = "colAverage";
        colAverage.OptionsColumn.AllowSort = false;
        colAverage.OptionsFilter.AllowFilter = false;
        colAverage.ToolTip = resources.GetString("colAverage.ToolTip");
        colAverage.Visible = true;
        colAverage.VisibleIndex = 3;
        colAverage.Width = 80;
        // 
        // colMedian
        // 
        colMedian.AppearanceCell.Options.UseTextOptions = true;
        colMedian.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colMedian.Caption = "Median";
        colMedian.FieldName = "Median";
        colMedian.Name = "colMedian";
        colMedian.OptionsColumn.AllowSort = false;
        colMedian.OptionsFilter.AllowFilter = false;
        colMedian.ToolTip = "<b>Median</b>\r\n\r\nThe median (50th percentile) value. This is the 'middle' value that separates the higher half from the lower half of the data, making it robust to outliers.";
        colMedian.Visible = true;
        colMedian.VisibleIndex = 4;
        // 
        // colMin
        // 
        colMin.AppearanceCell.Options.UseTextOptions = true;
        colMin.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colMin.Caption = "Min";
        colMin.FieldName = "Min";
        colMin.Name = "colMin";
        colMin.OptionsColumn.AllowSort = false;
        colMin.OptionsFilter.AllowFilter = false;
        colMin.ToolTip = "<b>Min</b>\r\n\r\nThe minimum (smallest) value found for this variable.";
        colMin.Visible = true;
        colMin.VisibleIndex = 5;
        colMin.Width = 80;
        // 
        // colMax
        // 
        colMax.AppearanceCell.Options.UseTextOptions = true;
        colMax.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colMax.Caption = "Max";
        colMax.FieldName = "Max";
        colMax.Name = "colMax";
        colMax.OptionsColumn.AllowSort = false;
        colMax.OptionsFilter.AllowFilter = false;
        colMax.ToolTip = "<b>Max</b>\r\n\r\nThe maximum (largest) value found for this variable.";
        colMax.Visible = true;
        colMax.VisibleIndex = 6;
        colMax.Width = 80;
        // 
        // colVariance
        // 
        colVariance.AppearanceCell.Options.UseTextOptions = true;
        colVariance.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colVariance.Caption = "Variance";
        colVariance.FieldName = "Variance";
        colVariance.Name = "colVariance";
        colVariance.OptionsColumn.AllowSort = false;
        colVariance.OptionsFilter.AllowFilter = false;
        colVariance.ToolTip = "<b>Variance</b>\r\n\r\nThe <b>population variance</b>, a measure of how spread out the data is.\r\n\r\n<b>Note:</b> This is calculated using the 'n' denominator. Use this when your selected geographies represent the <b>entire population</b> you are analyzing.";
        // 
        // colStDev
        // 
        colStDev.AppearanceCell.Options.UseTextOptions = true;
        colStDev.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colStDev.Caption = "StDev";
        colStDev.FieldName = "StDev";
        colStDev.Name = "colStDev";
        colStDev.OptionsColumn.AllowSort = false;
        colStDev.OptionsFilter.AllowFilter = false;
        colStDev.ToolTip = "<b>StDev</b>\r\n\r\nThe <b>population standard deviation</b>, a measure of dispersion. It is the square root of the population variance.\r\n\r\n<b>Note:</b> This is calculated using the 'n' denominator.";
        // 
        // colVarianceS
        // 
        colVarianceS.AppearanceCell.Options.UseTextOptions = true;
        colVarianceS.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colVarianceS.Caption = "Variance.S";
        colVarianceS.FieldName = "VarianceS";
        colVarianceS.Name = "colVarianceS";
        colVarianceS.OptionsColumn.AllowSort = false;
        colVarianceS.OptionsFilter.AllowFilter = false;
        colVarianceS.ToolTip = "<b>Variance.S</b>\r\n\r\nThe <b>sample variance</b>, a measure of how spread out the data is.\r\n\r\nNote: This is calculated using Bessel's correction ('n-1' denominator). Use this when your selected geographies are a <b>sample</b> of a larger population.";
        // 
        // colStDevS
        // 
        colStDevS.AppearanceCell.Options.UseTextOptions = true;
        colStDevS.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colStDevS.Caption = "StDev.S";
        colStDevS.FieldName = "StDevS";
        colStDevS.Name = "colStDevS";
        colStDevS.OptionsColumn.AllowSort = false;
        colStDevS.OptionsFilter.AllowFilter = false;
        colStDevS.ToolTip = "<b>StDev.S</b>\r\n\r\nThe <b>sample standard deviation</b>, a measure of dispersion. It is the square root of the sample variance.\r\n\r\n<b>Note:</b> This is calculated using Bessel's correction ('n-1' denominator).";
        // 
        // colMode
        // 
        colMode.AppearanceCell.Options.UseTextOptions = true;
        colMode.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colMode.Caption = "Mode";
        colMode.FieldName = "Mode";
        colMode.Name = "colMode";
        colMode.OptionsColumn.AllowSort = false;
        colMode.OptionsFilter.AllowFilter = false;
        colMode.ToolTip = "<b>Mode</b>\r\n\r\nThe most frequently occurring value for this variable. <b>Note:</b> If multiple modes exist, their average is returned. If all values are unique, this is considered to have no mode.";
        // 
        // colP10
        // 
        colP10.AppearanceCell.Options.UseTextOptions = true;
        colP10.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colP10.Caption = "P10";
        colP10.FieldName = "P10";
        colP10.Name = "colP10";
        colP10.OptionsColumn.AllowSort = false;
        colP10.OptionsFilter.AllowFilter = false;
        colP10.ToolTip = "<b>P10</b>\r\n\r\nThe 10th percentile value. This is the value below which 10% of the observations may be found.";
        // 
        // colP20
        // 
        colP20.AppearanceCell.Options.UseTextOptions = true;
        colP20.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colP20.Caption = "P20";
        colP20.FieldName = "P20";
        colP20.Name = "colP20";
        colP20.OptionsColumn.AllowSort = false;
        colP20.OptionsFilter.AllowFilter = false;
        colP20.ToolTip = "<b>P20</b>\r\n\r\nThe 20th percentile value. This is the value below which 20% of the observations may be found.";
        // 
        // colP30
        // 
        colP30.AppearanceCell.Options.UseTextOptions = true;
        colP30.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colP30.Caption = "P30";
        colP30.FieldName = "P30";
        colP30.Name = "colP30";
        colP30.OptionsColumn.AllowSort = false;
        colP30.OptionsFilter.AllowFilter = false;
        colP30.ToolTip = "<b>P30</b>\r\n\r\nThe 30th percentile value. This is the value below which 30% of the observations may be found.";
        // 
        // colP40
        // 
        colP40.AppearanceCell.Options.UseTextOptions = true;
        colP40.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colP40.Caption = "P40";
        colP40.FieldName = "P40";
        colP40.Name = "colP40";
        colP40.OptionsColumn.AllowSort = false;
        colP40.OptionsFilter.AllowFilter = false;
        colP40.ToolTip = "<b>P40</b>\r\n\r\nThe 40th percentile value. This is the value below which 40% of the observations may be found.";
        // 
        // colP60
        // 
        colP60.AppearanceCell.Options.UseTextOptions = true;
        colP60.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colP60.Caption = "P60";
        colP60.FieldName = "P60";
        colP60.Name = "colP60";
        colP60.OptionsColumn.AllowSort = false;
        colP60.OptionsFilter.AllowFilter = false;
        colP60.ToolTip = "<b>P60</b>\r\n\r\nThe 60th percentile value. This is the value below which 60% of the observations may be found.";
        // 
        // colP70
        // 
        colP70.AppearanceCell.Options.UseTextOptions = true;
        colP70.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colP70.Caption = "P70";
        colP70.FieldName = "P70";
        colP70.Name = "colP70";
        colP70.OptionsColumn.AllowSort = false;
        colP70.OptionsFilter.AllowFilter = false;
        colP70.ToolTip = "<b>P70</b>\r\n\r\nThe 70th percentile value. This is the value below which 70% of the observations may be found.";
        // 
        // colP80
        // 
        colP80.AppearanceCell.Options.UseTextOptions = true;
        colP80.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colP80.Caption = "P80";
        colP80.FieldName = "P80";
        colP80.Name = "colP80";
        colP80.OptionsColumn.AllowSort = false;
        colP80.OptionsFilter.AllowFilter = false;
        colP80.ToolTip = "<b>P80</b>\r\n\r\nThe 80th percentile value. This is the value below which 80% of the observations may be found.";
        // 
        // colP90
        // 
        colP90.AppearanceCell.Options.UseTextOptions = true;
        colP90.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
        colP90.Caption = "P90";
        colP90.FieldName = "P90";
        colP90.Name = "colP90";
        colP90.OptionsColumn.AllowSort = false;
        colP90.OptionsFilter.AllowFilter = false;
        colP90.ToolTip = "<b>P90</b>\r\n\r\nThe 90th percentile value. This is the value below which 90% of the observations may be found.";
        // 
        // progressPanel
        // 
        progressPanel.Appearance.BackColor = Color.Transparent;
        progressPanel.Appearance.Options.UseBackColor = true;
        progressPanel.AutoHeight = true;
        progressPanel.AutoWidth = true;
        progressPanel.Description = "Calculating ...";
        progressPanel.Location = new Point(274, 196);
        progressPanel.Name = "progressPanel";
        progressPanel.Padding = new Padding(5);
        progressPanel.ShowCaption = false;
        progressPanel.Size = new Size(137, 45);
        progressPanel.TabIndex = 15;
        progressPanel.Visible = false;
        // 
        // barManager1
        // 
        barManager1.Bars.AddRange(new Bar[] { bar1 });
        barManager1.DockControls.Add(barDockControlTop);
        barManager1.DockControls.Add(barDockControlBottom);
        barManager1.DockControls.Add(barDockControlLeft);
        barManager1.DockControls.Add(barDockControlRight);
        barManager1.Form = this;
        barManager1.Items.AddRange(new BarItem[] { btnSelectAll, btnSelectNone, btnInvertSelection, btnCopySelectedRows, btnExport, btnSelectAggregates, btnN, btnCountValid, btnCountDistinct, btnSum, btnAverage, btnMedian, btnMin, btnMax, btnVariance, btnStDev, btnVarianceS, btnStDevS, btnMode, menuPercentile, btnP10, btnP20, btnP30, btnP40, btnP60, btnP70, btnP80, btnP90 });
        barManager1.MaxItemId = 14;
        barManager1.ShowScreenTipsInMenus = true;
        // 
        // bar1
        // 
        bar1.BarName = "Tools";
        bar1.CanDockStyle = BarCanDockStyle.Top;
        bar1.DockCol = 0;
        bar1.DockRow = 0;
        bar1.DockStyle = BarDockStyle.Top;
        bar1.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(btnSelectAll),
            new LinkPersistInfo(btnSelectNone),
            new LinkPersistInfo(btnInvertSelection),
            new LinkPersistInfo(btnSelectAggregates, true),
            new LinkPersistInfo(btnCopySelectedRows, true),
            new LinkPersistInfo(btnExport) });
        bar1.OptionsBar.AllowQuickCustomization = false;
        bar1.OptionsBar.DisableClose = true;
        bar1.OptionsBar.DisableCustomization = true;
        bar1.OptionsBar.DrawDragBorder = false;
        bar1.OptionsBar.UseWholeRow = true;
        bar1.Text = "Tools";
        // 
        // btnSelectAll
        // 
        btnSelectAll.Caption = "Select All";
        btnSelectAll.Hint = "Select all variables currently visible in the Summary panel.";
        btnSelectAll.Id = 0;
        btnSelectAll.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnSelectAll.ImageOptions.SvgImage");
        btnSelectAll.Name = "btnSelectAll";
        btnSelectAll.ItemClick += OnSelectAll;
        // 
        // btnSelectNone
        // 
        btnSelectNone.Caption = "Select None";
        btnSelectNone.Hint = "Deselect all variables currently visible in the Summary panel.";
        btnSelectNone.Id = 1;
        btnSelectNone.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnSelectNone.ImageOptions.SvgImage");
        btnSelectNone.Name = "btnSelectNone";
        btnSelectNone.ItemClick += OnSelectNone;
        // 
        // btnInvertSelection
        // 
        btnInvertSelection.Caption = "Invert Selection";
        btnInvertSelection.Hint = "Invert the current selection, deselecting all selected variables and selecting all unselected ones.";
        btnInvertSelection.Id = 2;
        btnInvertSelection.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnInvertSelection.ImageOptions.SvgImage");
        btnInvertSelection.Name = "btnInvertSelection";
        btnInvertSelection.ItemClick += OnInvertSelection;
        // 
        // btnSelectAggregates
        // 
        btnSelectAggregates.ActAsDropDown = true;
        btnSelectAggregates.ButtonStyle = BarButtonStyle.DropDown;
        btnSelectAggregates.Caption = "Select Aggregates";
        btnSelectAggregates.DropDownControl = popupMenu1;
        btnSelectAggregates.Hint = resources.GetString("btnSelectAggregates.Hint");
        btnSelectAggregates.Id = 0;
        btnSelectAggregates.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnSelectAggregates.ImageOptions.SvgImage");
        btnSelectAggregates.Name = "btnSelectAggregates";
        // 
        // popupMenu1
        // 
        popupMenu1.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(btnN),
            new LinkPersistInfo(btnCountValid),
            new LinkPersistInfo(btnCountDistinct),
            new LinkPersistInfo(btnSum),
            new LinkPersistInfo(btnAverage),
            new LinkPersistInfo(btnMedian),
            new LinkPersistInfo(btnMin),
            new LinkPersistInfo(btnMax),
            new LinkPersistInfo(btnVariance),
            new LinkPersistInfo(btnStDev),
            new LinkPersistInfo(btnVarianceS),
            new LinkPersistInfo(btnStDevS),
            new LinkPersistInfo(btnMode),
            new LinkPersistInfo(menuPercentile) });
        popupMenu1.Manager = barManager1;
        popupMenu1.Name = "popupMenu1";
        popupMenu1.Popup += OnPopup;
        // 
        // btnN
        // 
        btnN.ButtonStyle = BarButtonStyle.Check;
        btnN.Caption = "N";
        btnN.Hint = "The total number of geographies currently in your selection. This value is the same for all variables.";
        btnN.Id = 1;
        btnN.Name = "btnN";
        // 
        // btnCountValid
        // 
        btnCountValid.ButtonStyle = BarButtonStyle.Check;
        btnCountValid.Caption = "Count Valid";
        btnCountValid.Hint = "The number of geographies that have a valid, non-empty value for this specific variable.";
        btnCountValid.Id = 2;
        btnCountValid.Name = "btnCountValid";
        // 
        // btnCountDistinct
        // 
        btnCountDistinct.ButtonStyle = BarButtonStyle.Check;
        btnCountDistinct.Caption = "Count Distinct";
        btnCountDistinct.Hint = "The number of unique (distinct) values for this variable across all selected geographies.";
        btnCountDistinct.Id = 3;
        btnCountDistinct.Name = "btnCountDistinct";
        // 
        // btnSum
        // 
        btnSum.ButtonStyle = BarButtonStyle.Check;
        btnSum.Caption = "Sum";
        btnSum.Hint = "The total sum of all valid values for this variable.";
        btnSum.Id = 4;
        btnSum.Name = "btnSum";
        // 
        // btnAverage
        // 
        btnAverage.ButtonStyle = BarButtonStyle.Check;
        btnAverage.Caption = "Average";
        btnAverage.Hint = "The average value for this variable.";
        btnAverage.Id = 5;
        btnAverage.Name = "btnAverage";
        // 
        // btnMedian
        // 
        btnMedian.ButtonStyle = BarButtonStyle.Check;
        btnMedian.Caption = "Median";
        btnMedian.Hint = "The median (50th percentile) value. This is the 'middle' value that separates the higher half from the lower half of the data, making it robust to outliers.";
        btnMedian.Id = 6;
        btnMedian.Name = "btnMedian";
        // 
        // btnMin
        // 
        btnMin.ButtonStyle = BarButtonStyle.Check;
        btnMin.Caption = "Min";
        btnMin.Hint = "The minimum (smallest) value found for this variable.";
        btnMin.Id = 7;
        btnMin.Name = "btnMin";
        // 
        // btnMax
        // 
        btnMax.ButtonStyle = BarButtonStyle.Check;
        btnMax.Caption = "Max";
        btnMax.Hint = "The maximum (largest) value found for this variable.";
        btnMax.Id = 8;
        btnMax.Name = "btnMax";
        // 
        // btnVariance
        // 
        btnVariance.ButtonStyle = BarButtonStyle.Check;
        btnVariance.Caption = "Variance";
        btnVariance.Hint = "The <b>population variance</b>, a measure of how spread out the data is.\r\n\r\n<b>Note:</b> This is calculated using the 'n' denominator. Use this when your selected geographies represent the <b>entire population</b> you are analyzing.";
        btnVariance.Id = 9;
        btnVariance.Name = "btnVariance";
        // 
        // btnStDev
        // 
        btnStDev.ButtonStyle = BarButtonStyle.Check;
        btnStDev.Caption = "StDev";
        btnStDev.Hint = "The <b>population standard deviation</b>, a measure of dispersion. It is the square root of the population variance.\r\n\r\n<b>Note:</b> This is calculated using the 'n' denominator.";
        btnStDev.Id = 10;
        btnStDev.Name = "btnStDev";
        // 
        // btnVarianceS
        // 
        btnVarianceS.ButtonStyle = BarButtonStyle.Check;
        btnVarianceS.Caption = "Variance.S";
        btnVarianceS.Hint = "The <b>sample variance</b>, a measure of how spread out the data is.\r\n\r\nNote: This is calculated using Bessel's correction ('n-1' denominator). Use this when your selected geographies are a <b>sample</b> of a larger population.";
        btnVarianceS.Id = 11;
        btnVarianceS.Name = "btnVarianceS";
        // 
        // btnStDevS
        // 
        btnStDevS.ButtonStyle = BarButtonStyle.Check;
        btnStDevS.Caption = "StDev.S";
        btnStDevS.Hint = "The <b>sample standard deviation</b>, a measure of dispersion. It is the square root of the sample variance.\r\n\r\n<b>Note:</b> This is calculated using Bessel's correction ('n-1' denominator).";
        btnStDevS.Id = 12;
        btnStDevS.Name = "btnStDevS";
        // 
        // btnMode
        // 
        btnMode.ButtonStyle = BarButtonStyle.Check;
        btnMode.Caption = "Mode";
        btnMode.Hint = "The most frequently occurring value for this variable.";
        btnMode.Id = 13;
        btnMode.Name = "btnMode";
        // 
        // menuPercentile
        // 
        menuPercentile.Caption = "Percentile";
        menuPercentile.Id = 14;
        menuPercentile.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
            new LinkPersistInfo(btnP10),
            new LinkPersistInfo(btnP20),
            new LinkPersistInfo(btnP30),
            new LinkPersistInfo(btnP40),
            new LinkPersistInfo(btnP60),
            new LinkPersistInfo(btnP70),
            new LinkPersistInfo(btnP80),
            new LinkPersistInfo(btnP90) });
        menuPercentile.Name = "menuPercentile";
        menuPercentile.Popup += OnPopup;
        // 
        // btnP10
        // 
        btnP10.ButtonStyle = BarButtonStyle.Check;
        btnP10.Caption = "P10";
        btnP10.Hint = "The 10th percentile value. This is the value below which 10% of the observations may be found.";
        btnP10.Id = 15;
        btnP10.Name = "btnP10";
        // 
        // btnP20
        // 
        btnP20.ButtonStyle = BarButtonStyle.Check;
        btnP20.Caption = "P20";
        btnP20.Hint = "The 20th percentile value. This is the value below which 20% of the observations may be found.";
        btnP20.Id = 16;
        btnP20.Name = "btnP20";
        // 
        // btnP30
        // 
        btnP30.ButtonStyle = BarButtonStyle.Check;
        btnP30.Caption = "P30";
        btnP30.Hint = "The 30th percentile value. This is the value below which 30% of the observations may be found.";
        btnP30.Id = 17;
        btnP30.Name = "btnP30";
        // 
        // btnP40
        // 
        btnP40.ButtonStyle = BarButtonStyle.Check;
        btnP40.Caption = "P40";
        btnP40.Hint = "The 40th percentile value. This is the value below which 40% of the observations may be found.";
        btnP40.Id = 18;
        btnP40.Name = "btnP40";
        // 
        // btnP60
        // 
        btnP60.ButtonStyle = BarButtonStyle.Check;
        btnP60.Caption = "P60";
        btnP60.Hint = "The 60th percentile value. This is the value below which 60% of the observations may be found.";
        btnP60.Id = 19;
        btnP60.Name = "btnP60";
        // 
        // btnP70
        // 
        btnP70.ButtonStyle = BarButtonStyle.Check;
        btnP70.Caption = "P70";
        btnP70.Hint = "The 70th percentile value. This is the value below which 70% of the observations may be found.";
        btnP70.Id = 20;
        btnP70.Name = "btnP70";
        // 
        // btnP80
        // 
        btnP80.ButtonStyle = BarButtonStyle.Check;
        btnP80.Caption = "P80";
        btnP80.Hint = "The 80th percentile value. This is the value below which 80% of the observations may be found.";
        btnP80.Id = 21;
        btnP80.Name = "btnP80";
        // 
        // btnP90
        // 
        btnP90.ButtonStyle = BarButtonStyle.Check;
        btnP90.Caption = "P90";
        btnP90.Hint = "The 90th percentile value. This is the value below which 90% of the observations may be found.";
        btnP90.Id = 22;
        btnP90.Name = "btnP90";
        // 
        // btnCopySelectedRows
        // 
        btnCopySelectedRows.Caption = "Copy Selected Rows";
        btnCopySelectedRows.Hint = "Copy the data for the selected variables (rows) to the clipboard in a tab-separated format, ready to be pasted into applications like Excel.";
        btnCopySelectedRows.Id = 4;
        btnCopySelectedRows.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnCopySelectedRows.ImageOptions.SvgImage");
        btnCopySelectedRows.Name = "btnCopySelectedRows";
        btnCopySelectedRows.ItemClick += OnCopySelectedRows;
        // 
        // btnExport
        // 
        btnExport.Caption = "Export to CSV";
        btnExport.Hint = "Export the data for the selected variables (rows) to a CSV file. This will open a \"Save File\" dialog.";
        btnExport.Id = 5;
        btnExport.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("btnExport.ImageOptions.SvgImage");
        btnExport.Name = "btnExport";
        btnExport.ItemClick += OnExport;
        // 
        // barDockControlTop
        // 
        barDockControlTop.CausesValidation = false;
        barDockControlTop.Dock = DockStyle.Top;
        barDockControlTop.Location = new Point(0, 0);
        barDockControlTop.Manager = barManager1;
        barDockControlTop.Size = new Size(1091, 24);
        // 
        // barDockControlBottom
        // 
        barDockControlBottom.CausesValidation = false;
        barDockControlBottom.Dock = DockStyle.Bottom;
        barDockControlBottom.Location = new Point(0, 436);
        barDockControlBottom.Manager = barManager1;
        barDockControlBottom.Size = new Size(1091, 0);
        // 
        // barDockControlLeft
        // 
        barDockControlLeft.CausesValidation = false;
        barDockControlLeft.Dock = DockStyle.Left;
        barDockControlLeft.Location = new Point(0, 24);
        barDockControlLeft.Manager = barManager1;
        barDockControlLeft.Size = new Size(0, 412);
        // 
        // barDockControlRight
        // 
        barDockControlRight.CausesValidation = false;
        barDockControlRight.Dock = DockStyle.Right;
        barDockControlRight.Location = new Point(1091, 24);
        barDockControlRight.Manager = barManager1;
        barDockControlRight.Size = new Size(0, 412);
        // 
        // SummaryPane
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(progressPanel);
        Controls.Add(treeList);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        Name = "SummaryPane";
        Size = new Size(1091, 436);
        ((System.ComponentModel.ISupportInitialize)treeList).EndInit();
        ((System.ComponentModel.ISupportInitialize)barManager1).EndInit();
        ((System.ComponentModel.ISupportInitialize)popupMenu1).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
