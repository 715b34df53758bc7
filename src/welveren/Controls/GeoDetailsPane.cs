/*
 * Shows the variables the host has selected, with their values for the focused geography, as a
 * tree with three fixed columns (Count, Description, Weight By) and one column per time-series
 * period. Host and calculation events do not redraw directly: they feed a debouncer through
 * Request, which keeps the fullest refresh asked for, and UpdateDisplayedData then runs on the UI
 * thread. It rebuilds the wanted hierarchy and reconciles the existing tree nodes against it,
 * adding, moving, removing or rewriting rows. Period-change cells carry inline markup, which is
 * stripped again for copying and CSV export. Row heights are measured with editor view infos kept
 * for that purpose.
 */
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using welveren.Background;
using welveren.DataManagement;
using Utils;
using Utils.Concurrency;
using Utils.Hierarchy;
using MiscUtils;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Windows.Forms;

namespace welveren.Controls {
    public partial class GeoDetailsPane : VariableListControl {
        (string Name, string ToolTip)[] periods = [];
        /// <summary>
        /// Null until the Host setter runs; SetupTreeList and UpdateDisplayedData both read it.
        /// </summary>
        private RequestHost host;
        private TreeListNode? calcColsNode;
        /// <summary>
        /// The two editors and their view infos and painter are created once in the constructor;
        /// the view infos measure row heights in treeList_CalcNodeHeight, and memoEdit also renders
        /// the markup in period columns after the first.
        /// </summary>
        private RepositoryItemMemoEdit memoEdit;
        private RepositoryItemTextEdit textEdit;
        private MemoEditViewInfo memoEditInfo;
        private TextEditViewInfo textEditInfo;
        private TextEditPainter textEditPainter;
        /// <summary>
        /// Measuring surface for the view infos; created in SetupTreeList and recreated whenever
        /// the look and feel changes.
        /// </summary>
        private Graphics? treeListGraphics;
        private Debouncer<UpdateValuesStrategy>? updateDebouncer;
        /// <summary>
        /// Matches tags such as &lt;i&gt;, &lt;/size&gt;, &lt;size=-1&gt; or &lt;color=green&gt;,
        /// and the two arrow glyphs, so StripValue can turn a formatted cell back into plain text.
        /// </summary>
        private Regex rxStrip = new("(\\</?(\\w+)(=[a-z\\-\\d]+)?\\>)|▲|▼");

        /// <summary>
        /// Declaration order matters: a lower value is a fuller refresh, and Request keeps the
        /// minimum. All rewrites every row's cells, CalculatedOnly only calculated variables'
        /// cells, None only adds and removes rows.
        /// </summary>
        private enum UpdateValuesStrategy {
            All,
            CalculatedOnly,
            None
        }

        /// <summary>
        /// The fullest refresh asked for since the last one ran. The debouncer hands on only its
        /// newest argument, so each request passes this, and a full refresh is not lost to a
        /// lighter one asked for after it.
        /// </summary>
        private UpdateValuesStrategy requestedUpdate = UpdateValuesStrategy.None;
        /// <summary>
        /// Keeps the fuller of the pending and the new strategy and returns it as the debouncer
        /// argument. Example: All is pending, CalculatedOnly arrives; CalculatedOnly &lt; All is
        /// false, so All stays and is passed on.
        /// </summary>
        private UpdateValuesStrategy Request(UpdateValuesStrategy strategy) => requestedUpdate = strategy < requestedUpdate ? strategy : requestedUpdate;
        
        public GeoDetailsPane() {
            this.InitializeComponent();
            
            // Prevent drop on Details Pane.
            this.AllowDrop = true;
            // AllowDrop is on so that DragOver fires, and forcing the effect to None there refuses
            // every drop on the pane.
            this.DragOver += (_, e) => { e.Effect = DragDropEffects.None; };

            treeList.RepositoryItems.Add(memoEdit = new RepositoryItemMemoEdit());
            treeList.RepositoryItems.Add(textEdit = new RepositoryItemTextEdit());
            textEdit.BorderStyle = memoEdit.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            memoEdit.AllowHtmlDraw = DefaultBoolean.True;
            textEditInfo = (TextEditViewInfo)textEdit.CreateViewInfo();
            textEditPainter = (TextEditPainter)textEdit.CreatePainter();
            memoEditInfo = (MemoEditViewInfo)memoEdit.CreateViewInfo();
            // With automatic heights off, row height is left to treeList_CalcNodeHeight.
            treeList.OptionsBehavior.AutoNodeHeight = false;
            // The default look and feel outlives the pane: the handler leaves when the pane is disposed.
            EventHandler onStyleChanged;
            // The view infos copied their appearance when created, so after a skin change they
            // copy it again and the graphics are rebuilt, keeping height measurement in step with
            // the new style.
            DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged += onStyleChanged =
                (_, _) => {
                    textEditInfo.Appearance.Assign(textEdit.Appearance);
                    memoEditInfo.Appearance.Assign(memoEdit.Appearance);
                    this.treeListGraphics?.Dispose();
                    this.treeListGraphics = this.treeList.CreateGraphics();
                };
            this.Disposed += (_, _) => DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged -= onStyleChanged;

            // The pending strategy is reset to None before the refresh runs, so requests arriving
            // during or after it start a fresh accumulation instead of inheriting the old one.
            this.updateDebouncer = new Debouncer<UpdateValuesStrategy>(
                (s) => {
                    requestedUpdate = UpdateValuesStrategy.None;
                    this.UpdateDisplayedData(s);
                },
                TimeSpan.FromMilliseconds(50),
                DebounceMode.Hybrid);

        }

        /// <summary>
        /// Configure the TreeList control according to the supplied host.
        /// </summary>
        void SetupTreeList() {
            // Columns and period captions come from the host, so this cannot run before one is
            // set.
            if (this.Host == null) {
                throw new InvalidOperationException();
            }

            // Clear any children
            treeList.Columns.Clear();

            // Populate the children with the dynamic columns
            treeList.Columns.Add(new TreeListColumn() {
                Caption = "Count",
                Visible = true,
                MinWidth = 90,
                ToolTip = @"<b>Count</b>

The unique identifier for each variable or group. This code is used when referencing the variable in formulas for calculated columns.",
            });
            treeList.Columns.Add(new TreeListColumn() {
                Caption = "Description",
                Visible = true,
                MinWidth = 200,
                ToolTip = @"<b>Description</b>

The full, unabbreviated description of the variable or group. This provides the complete context for the identifier in the 'Count' column.",

            });
            treeList.Columns.Add(new TreeListColumn() {
                Caption = "Weight By",
                Visible = true,
                MinWidth = 90,
                ToolTip = @"<b>Weight By</b>

Specifies the weighting variable used to calculate a correct <b>weighted average</b> in the Summary panel. This is essential for variables
that are rates or percentages.

<b>Example</b>: If you create a column for % of Population Under 18, its 'Weight By' column should be Total Population. This ensures that 
the average percentage across multiple geographies is properly weighted by population size and not just a simple average of the percentages. 
It also disables the meaningless SUM calculation for this variable.",
            });
            // The three fixed columns cannot be moved or filtered, which keeps period column i at
            // absolute index i + 3, an offset the rest of the class relies on.
            treeList.Columns[0].OptionsFilter.AllowFilter = treeList.Columns[0].OptionsColumn.AllowMove = false;
            treeList.Columns[1].OptionsFilter.AllowFilter = treeList.Columns[1].OptionsColumn.AllowMove = false;
            treeList.Columns[2].OptionsFilter.AllowFilter = treeList.Columns[2].OptionsColumn.AllowMove = false;
            // One column per time-series label; a dataset without time series gets a single
            // "Value" column.
            this.periods = host.GetDataset()?.timeSeries?.Select((ts) => (ts, $"<b>{ts}</b>\r\n\r\nThe value of this variable for the selected geography in {ts}."))?.ToArray()
                ?? [("Value", "<b>Value</b>\r\n\r\nThe value of this variable for the currently selected geography.")];
            for (int i = 0; i < periods.Length; i++) {
                var (name, tooltip) = periods[i];
                var colIndex = treeList.Columns.Add(new TreeListColumn() {
                    Caption = name,
                    ToolTip = tooltip,
                    Visible = true,
                    MinWidth = 80,
                });
                var col = treeList.Columns[colIndex];
                col.OptionsFilter.AllowFilter = false;
                col.OptionsColumn.AllowMove = false;
                col.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Far;
                // Only a period with a predecessor can show change text, which spans two lines
                // with markup, so only those columns use the memo editor.
                if (i > 0) {
                    col.ColumnEdit = memoEdit;
                }
            }

            // Sets the control up for "main" operation
            treeList.OptionsMenu.EnableColumnMenu = false;
            // With several periods the columns keep their widths and the tree scrolls sideways
            // instead of squeezing them.
            if (periods.Length > 1) {
                treeList.OptionsView.AutoWidth = false;
            }
            treeListGraphics = treeList.CreateGraphics();
            MarkSelectedTimeSeriesColumn();
            // Calculated values change while a calculation runs, so each calculation event asks
            // for a CalculatedOnly refresh. On completion a handler is also attached to
            // TaskFinished of the adapter then current, so its later task completions refresh as
            // well.
            host.SubsetData.CalculationStarted
                += () => { updateDebouncer?.Invoke(Request(UpdateValuesStrategy.CalculatedOnly)); };
            host.SubsetData.CalculationCompleted += a => {
                updateDebouncer?.Invoke(Request(UpdateValuesStrategy.CalculatedOnly));
                host.SubsetData.Value.TaskFinished += (_, _) => updateDebouncer?.Invoke(Request(UpdateValuesStrategy.CalculatedOnly));
            };
            host.SubsetData.CalculationFailed += _ => { updateDebouncer?.Invoke(Request(UpdateValuesStrategy.CalculatedOnly)); };
        }

        /// <summary>
        /// Setting a non-null host subscribes to its events, shows the period-change toggle only
        /// when the host has time series, and rebuilds the columns. Setting null just clears the
        /// field.
        /// </summary>
        public RequestHost? Host {
            get => host;
            set {
                this.host = value;
                if (host != null) {
                    host.CountSelectionChanged += OnHostCountSelectionChanged;
                    host.FocusedGeographyChanged += this.OnHostFocusedGeographyChanged;
                    host.TableSourceChanged += this.OnHostTableSourceChanged;
                    host.SelectedTimeSeriesChanged += (_, _) => this.MarkSelectedTimeSeriesColumn();
                    this.btnShowPeriodChange.Visibility = host.TimeSeries is {Length: > 0} ? BarItemVisibility.Always : BarItemVisibility.Never;
                    SetupTreeList();
                }
            }
        }

        /// <summary>
        /// Bolds the header and cells of the selected period and sets every other column regular.
        /// With three fixed columns in front, SelectedTimeSeries 1 bolds absolute column 4. Nothing
        /// happens with fewer than two periods.
        /// </summary>
        void MarkSelectedTimeSeriesColumn() {
            if (this.Host?.GetDataset().timeSeries is { Length: > 1 }) {
                this.treeList.BeginUpdate();
                for (int i = 0, n = this.treeList.Columns.Count; i < n; i++) {
                    this.treeList.Columns[i].AppearanceCell.FontStyleDelta
                        = this.treeList.Columns[i].AppearanceHeader.FontStyleDelta
                            = i == host.SelectedTimeSeries + 3 ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular;
                }

                this.treeList.EndUpdate();
            }
        }

        void OnHostTableSourceChanged(object sender, RequestHost.TableSourceChangedEventArgs e) {
            this.updateDebouncer?.Invoke(Request(UpdateValuesStrategy.All));
        }

        void OnHostFocusedGeographyChanged(object? sender, EventArgs e) {
            lock (this.treeList) {
                this.updateDebouncer?.Invoke(Request(UpdateValuesStrategy.All));
            }
        }

        /// <summary>
        /// Requests may come from other threads; off the UI thread the call is re-posted with
        /// BeginInvoke and this invocation returns.
        /// </summary>
        void UpdateDisplayedData(UpdateValuesStrategy updateStrategy) {
            if (this.host == null)
                return;
            if (this.InvokeRequired) {
                this.BeginInvoke(() => { this.UpdateDisplayedData(updateStrategy); }); // Enqueue asynchronously
                return;
            }

            // Two parent lookups built from host.CountNodes: parents is indexed by a
            // CountNodeInformation, parents2 by a library variable's count id.
            var parents = _parents.GetValue(host.CountNodes);
            var parents2 = _parents2.GetValue(host.CountNodes);
            var adapter = host.SubsetData.Value;
            // One slot per period, reused for every variable that getValueVariable reads.
            object?[] varData = new object[periods.Length];
            var geo = this.host.FocusedGeography;
            // The parent function places library variables under their count node, or at the root
            // when parents2 lacks the id; every calculated variable goes under a synthetic "CALC"
            // root. Any other kind of item throws.
            var builder = new HierarchyBuilder<object, string>(
                arg => {
                    // Determine parent by looking up in the dictionary.
                    if (arg is LibraryVariable vr) {
                        return parents2.TryGetValue(vr.CountInformation.id, out var p) ? p : null;
                    }
                    if (arg is CalculatedVariable) {
                        return "CALC";
                    }
                    if (arg is CountNodeInformation info) {
                        return parents[info];
                    }
                    if (arg is string str && str == "CALC") {
                        return null;
                    }

                    throw new InvalidOperationException();
                }, GetKey);

            // Keys pair existing tree nodes with hierarchy items across refreshes: count nodes by
            // key, variables by ordinal, the "CALC" group by its own string.
            string GetKey(object arg) {
                if (arg is CountNodeInformation info) return info.key;
                if (arg is IVariable vr) return vr.Ordinal.ToString();
                if (arg is string key) return key;
                throw new InvalidOperationException();
            }

            // Variables of kind Special never get a row.
            builder.Build(host.GetSelectedVariables().Where(v => v.Kind != VariableKind.Special));

            // Helpers for reconciliation
            object?[] GetValues(object? arg) {
                // A count node with an empty key shows its name in the Count column and leaves
                // Description empty.
                if (arg is CountNodeInformation info) {
                    return [
                            string.IsNullOrEmpty(info.key) ? info.name : info.key,
                            string.IsNullOrEmpty(info.key) ? null : info.name
                        ];
                } else if (arg is IVariable variable) {
                    return getValueVariable(variable);
                } else if (arg is string carg && carg == "CALC") {
                    return ["CALC", "Calculated Variables", null];
                }

                throw new InvalidOperationException();
            }
            // Builds a full row: code, name, weight-by (a calculated variable's expression or
            // another variable's property name), then one formatted cell per period.
            object?[] getValueVariable(IVariable variable) {
                object?[] result = new object?[3 + periods.Length];
                result[0] = variable.PropertyName;
                result[1] = variable.Name;
                result[2] = variable.WeightBy switch {
                        CalculatedVariable cv => cv.Expression,
                        IVariable wb => wb.PropertyName,
                        _ => null
                    };
                variable.GetValues(host.UnfilteredAdapter, geo, varData);
                for (var i = 0; i < periods.Length; i++) {
                    // The first period, a single-period dataset or the toggle being up gives the
                    // plain value; otherwise the cell also shows the change from the period before
                    // it.
                    result[3 + i] = (i == 0 || periods.Length == 1 || !btnShowPeriodChange.Down)
                        ? FormatValue(varData[i], variable)
                        : FormatValue(varData[i], varData[i-1], variable);
                }
                return result;
            }
            // Nodes created during reconciliation, expanded once it finishes.
            List<TreeListNode> newNodes = [];
            var comparer = new HierarchyComparer<TreeListNode, object, string>(
                node => node.Nodes,
                builder.GetChildren,
                node => GetKey(node.Tag),
                GetKey, (parent, previous, obj) => {
                    // A new node is appended and, when a previous sibling is known, moved to just
                    // after it, so row order follows the hierarchy. The item itself becomes the
                    // node's Tag.
                    var result = this.treeList.AppendNode(GetValues(obj), parent, CheckState.Unchecked, obj);
                    if (previous != null) {
                        this.treeList.MoveNode(result, parent, false, (parent?.Nodes ?? (this.treeList.Nodes)).IndexOf(previous) +1);
                    }
                    newNodes.Add(result);
                    return result;
                },
                node => { // Remove
                    node.Remove();
                },
                (node, obj) => {  // Update
                    // The strategy only limits cell rewrites: rows are still added and removed
                    // under None, and under CalculatedOnly only calculated variables get fresh
                    // values.
                    if (updateStrategy == UpdateValuesStrategy.None 
                    || (updateStrategy == UpdateValuesStrategy.CalculatedOnly && obj is not CalculatedVariable))
                        return;
                    var cellValues = GetValues(obj);
                    for (var i = 0; i < cellValues.Length; i++) {
                        node[i] = cellValues[i];
                    }

                    node.Tag = obj;
                });
            // Updates are batched so the tree repaints once; the finally block ends the batch even
            // if reconciliation throws.
            try {
                this.treeList.BeginUpdate();
                comparer.Reconcile(this.treeList.Nodes, builder.Roots);
                foreach(var n in newNodes) {
                    n.Expand();
                }
            } finally {
                this.treeList.EndUpdate();
            }
        }

        /// <summary>
        /// Null becomes an empty string, strings and special results show their own text, and
        /// numeric types use the variable's format string.
        /// </summary>
        private string FormatValue(object? val, IVariable vr) {
            if (val == null)
                return string.Empty;
            if (val is string str)
                return str;
            if (val is SpecialResult sr)
                return val.ToString()!;
            if (vr.Type.IsNumeric())
                return Convert.ToDouble(val).ToString(vr.FormatString);
            return val.ToString() ?? string.Empty;
        }

        private string FormatValue(object? val, object? prevVal, IVariable vr) {
            // If either value is a special result, its text replaces the whole cell.
            if (val is SpecialResult sr)
                return val.ToString() ?? string.Empty;
            if (prevVal is SpecialResult sr2)
                return prevVal.ToString() ?? string.Empty;
            var fval = FormatValue(val, vr);
            // Change is shown only for numeric, multivalued variables with both values present.
            if (!string.IsNullOrEmpty(fval) && val != null && prevVal != null && vr.Type.IsNumeric() && vr.IsMultivalued) {
                double v = Convert.ToDouble(val), pv = Convert.ToDouble(prevVal);
                // v - v is NaN when v is NaN or infinite, so no change is shown for non-finite
                // values.
                if (!double.IsNaN(v - v) && !double.IsNaN(pv - pv)) {
                    bool direction = v >= pv;
                    double absDelta = Math.Abs(pv - v);
                    // A previous value within 1e-6 of zero gives no percentage, only the absolute
                    // delta.
                    double relDelta = Math.Abs(pv) < 1e-6 ? double.NaN : Math.Abs((pv - v) / pv);
                    var delta = $"{(direction ? '+' : '-')}{FormatValue(absDelta, vr)}";
                    var rel = double.IsNaN(relDelta) ? string.Empty : $" ({(direction ? '+' : '-')}{relDelta:P}){(direction ? "<color=green>▲</color>" : "<color=red>▼</color>")}";
                    // Example: pv 8, v 10 gives direction up, absDelta 2, relDelta 0.25, so the
                    // second line reads "+2 (+25.00%)" with a green up arrow under en-US settings,
                    // the 2 formatted with the variable's format string, all in smaller italic
                    // text.
                    fval = $"{fval}\r\n<size=-1><i>{delta}{rel}</i></size>";
                }
            }
            return fval;
        }

        void OnHostCountSelectionChanged(object? sender, EventArgs e) {
            lock (this.treeList) {
                if (this.calcColsNode is not null) {
                    this.treeList.Nodes.Remove(this.calcColsNode);
                    this.calcColsNode = null;
                }
                // None asks only for rows to be added or removed for the new selection; a fuller
                // refresh already pending is kept.
                this.updateDebouncer?.Invoke(Request(UpdateValuesStrategy.None));
            }
        }

        void OnTreeListFocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e) {
            if (host is not null) {
                // A count node focuses the first selected count within its ranges, a library
                // variable its own count id; -1 means nothing matched and leaves the host's
                // focused variable unchanged.
                var id = e.Node?.Tag is CountNodeInformation info ? host.FindSelectedCountsInRange(info.ranges).Transform(list => list.Count() > 0 ? list[0] : -1) : e.Node?.Tag is LibraryVariable lv ? lv.CountInformation.id : -1;
                if (id >= 0){
                    host.FocusedVariable = id;
                }
            }
        }

        void OnPopupMenuShowing(object sender, PopupMenuShowingEventArgs e) {
            if (this.Host != null && e.Menu != null) {
                // The menu acts on the variables in the selected rows, or on the right-clicked
                // row's variable when nothing is selected; rows without a variable are dropped.
                // The single list entry is itself the list of those variables.
                var vars = new List<object>() { 
                    (this.treeList.Selection.Count == 0 
                        ? (from node in new[] { e.HitInfo.Node?.Tag as IVariable } where node != null select node!).Cast<IVariable>()
                        : (from node in this.treeList.Selection select node.Tag as IVariable into vr where vr != null select vr).Cast<IVariable>())!.ToList()
                };
                ContextMenuHelper.PopulateMenu(e.Menu, vars, typeof(GeoDetailsPane));
            }
        }

        
        void OnSelectAll(object sender, ItemClickEventArgs e) {
            treeList.SelectAll();
        }

        void OnSelectNone(object sender, ItemClickEventArgs e) {
            treeList.ClearSelection();
        }

        void OnInvertSelection(object sender, ItemClickEventArgs e) {
            // Walks every node, collapsed children included, and selects exactly those not
            // selected before; Begin/EndSelect batch the changes into one selection update.
            var list = this.treeList.Nodes.Flatten(n => n.Nodes).ToList();
            var selectedNodes = list.Where(n => n.IsSelected).ToHashSet();
            var unSelectedNodes = list.Where(n => !selectedNodes.Contains(n));
            this.treeList.Selection.BeginSelect();
            this.treeList.ClearSelection();
            foreach (var unselected in unSelectedNodes) {
                this.treeList.SelectNode(unselected);
            }
            this.treeList.Selection.EndSelect();
        }

        void OnShowPeriodChange(object sender, ItemClickEventArgs e) {
            // Cell text differs with the toggle, so a full refresh is requested, and the period
            // columns (absolute index above 2) are best-fitted.
            updateDebouncer?.Invoke(Request(UpdateValuesStrategy.All));
            this.treeList.BeginUpdate();
            try {
                foreach (var col in this.treeList.Columns.Where(col => col.AbsoluteIndex > 2))
                    col.BestFit();
            }
            finally {
                this.treeList.EndUpdate();
            }
        }

        void OnCopySelectedRows(object sender, ItemClickEventArgs e) {
            // Markup is removed from the copied text by treeList_ClipboardNodeCopying.
            this.treeList.CopyToClipboard();
        }

        void OnExport(object sender, ItemClickEventArgs e) {
            fileSaveFileDialog.FileName = "details.csv";
            // The dialog is owned by the host's form; nothing is written unless the user confirms.
            if (fileSaveFileDialog.ShowDialog((IWin32Window)this.Host?.Form) is DialogResult.OK) {
                // Exports nodes whose Visible flag is set, with a header row of column captions.
                // The three fixed columns are written as is, period columns with markup and line
                // breaks stripped, and every cell goes through Quote(',').
                var visibleNodes = treeList.Nodes.Flatten(n => n.Nodes).Where(n => n.Visible).ToList();
                var columns = Enumerable.Range(0, treeList.Columns.Count);
                File.WriteAllLines(fileSaveFileDialog.FileName,
                    visibleNodes
                        .Select(n => string.Join(",", columns.Select(col => (col < 3 ? n[col]?.ToString() : this.StripValue(n[col])).Quote(',')))!)
                        .Prepend(string.Join(",", columns.Select(col => treeList.Columns[col].Caption))));
            }
        }

        void treeList_ClipboardNodeCopying(object sender, ClipboardNodeCopyingEventArgs e) {
            // Only ordinary copies are rewritten; period columns (absolute index 3 and up) lose
            // their markup.
            if (e.Type != DevExpress.XtraExport.Helpers.ClipboardInfoType.Copy)
                return;
            for (int i = 0; i < e.Values.Count; ++i) {
                var vi = e.Values[i];
                // Remove all formatting marks from the values -- but not the retained ones
                if (vi?.Column.AbsoluteIndex >= 3) {
                    vi.Value = StripValue(vi.Value);
                }
            }
        }

        /// <summary>
        /// Line breaks become spaces before the tags go, so a change cell such as "10", a line
        /// break, "&lt;size=-1&gt;&lt;i&gt;+2
        /// (+25.00%)&lt;color=green&gt;▲&lt;/color&gt;&lt;/i&gt;&lt;/size&gt;" ends up as "10 +2
        /// (+25.00%)".
        /// </summary>
        string? StripValue(object? value) => value?.ToString()?.Replace("\r\n", " ").Transform(s => {
            return rxStrip.Replace(s, "");
        });

        void treeList_CalcNodeHeight(object sender, CalcNodeHeightEventArgs e) {
            // Rows that are not variables keep their default height.
            if (e.Node is null || e.Node.Tag is not IVariable variable) {
                return;
            }
            // Without change text a row is one text line high; otherwise it takes the tallest
            // best-fit memo height over every column, plus 4 pixels.
            if (!variable.IsMultivalued || btnShowPeriodChange.Down is not true) {
                textEditInfo.EditValue = string.Empty;
                e.NodeHeight = textEditInfo.CalcMinHeight(treeListGraphics);
            } else {
                for (int i = 0, n = this.treeList.Columns.Count; i < n; i++) {
                    memoEditInfo.EditValue = e.Node[i];
                    e.NodeHeight = Math.Max(e.NodeHeight, memoEditInfo.CalcBestFit(treeListGraphics).Height + 4);
                }
            }
        }
    }
}
