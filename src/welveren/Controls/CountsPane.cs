/*
 * Shows the count groups and counts of a RequestHost as a checkable tree, with a filter box above
 * it. Once a host is assigned, its table-source changes clear the filter and rebuild the tree, and
 * its selection changes re-sync the check marks. Checking a node sends the selection back through
 * Host.SelectCounts, and focusing a node sets Host.FocusedVariable. Filter text is turned into a
 * set of matching count ids, which the tree's custom row filter reads. A hit-test callback given
 * to DragDropHelper supplies the multivalued counts under a point, and the context menu is filled
 * with the library variables under the clicked node.
 */
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Serializing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using welveren.DataManagement;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using DataContainers;
using MiscUtils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Utils.Hierarchy;

namespace welveren.Controls
{
    public class CountsPane : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Snapshot of Host.CountNodes taken by the last tree rebuild.
        /// </summary>
        CountNodeInformation[] countNodes;
        /// <summary>
        /// Ids of counts that match the current filter text. It stays empty while the filter is
        /// empty, and OnCountsTreeCustomRowFilter then ignores it.
        /// </summary>
        HashSet<int> filteredCounts = new HashSet<int>();
        /// <summary>
        /// Kept so UnbindEventHandlers can detach the same lambda that was attached to Load.
        /// </summary>
        EventHandler onLoad;
        RequestHost host;

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarEditItem txtFilter;
        private RepositoryItemButtonEdit repositoryItemButtonEdit1;
        private TreeList tvCounts;

        public CountsPane()
        {
            InitializeComponent();

            tvCounts.TreeViewColumn = tvCounts.Columns.Add();
            tvCounts.CustomRowFilter += OnCountsTreeCustomRowFilter;
            BindEventHandlers();

            // The tree's single column has to exist before nodes can be appended with one display
            // value each.
            DragDropHelper.Attach(tvCounts, HitTest, DragDropEffects.Scroll | DragDropEffects.Copy | DragDropEffects.Move);

            // Over the pane's own surface, outside the tree, a drag gets no drop effect.
            AllowDrop = true;
            DragOver += (_, e) => e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// For a count node, returns that count alone if it is multivalued. For a group node, looks
        /// up each id in cn.ranges as an index into Host.Counts and returns at most the first ten
        /// multivalued counts. Returns null for anything else, including a group with no
        /// multivalued counts.
        /// </summary>
        CountInformation[] HitTest(Point pt)
        {
            TreeListHitInfo hitInfo = tvCounts.CalcHitInfo(pt);

            if (hitInfo?.Node?.Tag is CountInformation ci && ci.isMultivalued)
            {
                return new CountInformation[] { ci };
            }

            if (hitInfo?.Node?.Tag is CountNodeInformation cn && Host != null)
            {
                CountInformation[] counts = cn.ranges.Select(n => Host.Counts[n])
                                                     .Where(c => c.isMultivalued)
                                                     .Take(10)
                                                     .ToArray();

                if (counts.Length > 0)
                    return counts;
            }

            return null;
        }

        internal RequestHost Host
        {
            get => host;
            // Assigning null keeps the current host. No tree is built here; the tree is loaded
            // when the host raises TableSourceChanged.
            set
            {
                if (value != null)
                {
                    host = value;
                    host.TableSourceChanged += OnHostTableSourceChanged;
                    host.CountSelectionChanged += OnHostCountSelectionChanged;
                }
            }
        }

        public string Filter
        {
            // Reads as lower case and writes as trimmed text. For example, setting "  Income "
            // stores "Income" and reads back "income". Each write raises txtFilter's
            // EditValueChanged, so the filter is recomputed.
            get => txtFilter.EditValue?.ToString().ToLowerInvariant() ?? string.Empty;
            set => txtFilter.EditValue = value?.Trim() ?? string.Empty;
        }

        void OnHostCountSelectionChanged(object sender, EventArgs e)
        {
            foreach (TreeListNode node in tvCounts.Nodes.Cast<TreeListNode>())
            {
                UpdateNodeCheckState(node);
            }
        }

        void OnHostTableSourceChanged(object sender, RequestHost.TableSourceChangedEventArgs e)
        {
            Filter = string.Empty;
            ReloadCountsTree();
        }

        void OnTextboxFilterValueChanged(object sender, EventArgs e)
        {
            // Copies the in-place editor's text into the bar item, which reruns
            // OnFilterValueChanged as the text changes.
            Filter = (sender as DevExpress.XtraEditors.TextEdit)?.EditValue?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Matching has two stages. First it collects the keys of groups at any depth whose key or
        /// name contains the text. Then a count passes if its table is one of those keys or its own
        /// key or name contains the text. For example, with the filter "inc", a group keyed "T1"
        /// and named "Income" lets every count whose table is "T1" pass. The comparison ignores
        /// case, so the lower-casing done by Filter does not change which counts match.
        /// </summary>
        void OnFilterValueChanged(object sender, EventArgs e)
        {
            var filterValue = Filter;
            filteredCounts.Clear();

            if (Host != null && Filter.Length > 0)
            {
                var filteredTables = this.Host.CountNodes.Flatten(n => n.subnodes)
                         .Where(t => t.key.Contains(filterValue, StringComparison.CurrentCultureIgnoreCase) || t.name.Contains(filterValue, StringComparison.CurrentCultureIgnoreCase))
                         .Select(t => t.key)
                         .ToHashSet();

                filteredCounts = Host.Counts.Where(c => filteredTables.Contains(c.table) ||
                                                        c.key.Contains(filterValue, StringComparison.CurrentCultureIgnoreCase) ||
                                                        c.name.Contains(filterValue, StringComparison.CurrentCultureIgnoreCase))
                                            .Select(c => c.id)
                                            .ToHashSet();
            }

            // Reruns OnCountsTreeCustomRowFilter for every node against the new id set.
            tvCounts.FilterNodes();
        }

        void OnFilterClear(object sender, ButtonPressedEventArgs e)
        {
            Filter = string.Empty;
        }

        void OnCountsTreeFocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            if (Host != null)
            {
                // -1 means nothing to focus. A group with no selected counts therefore leaves
                // Host.FocusedVariable unchanged.
                int selectedId = -1;
                if (e.Node?.Tag is CountNodeInformation cn)
                {
                    // For a group, focus moves to the first selected count within its ranges.
                    selectedId = Host.FindSelectedCountsInRange(cn.ranges).Transform(list => list.Count > 0 ? list[0] : -1);
                }
                else if (e.Node?.Tag is CountInformation ci)
                {
                    selectedId = ci.id;
                }

                if (selectedId >= 0)
                {
                    Host.FocusedVariable = selectedId;
                }
            }
        }

        void OnCountsTreeBeforeCheckNode(object sender, CheckNodeEventArgs e)
        {
            // Without this, clicking a partly selected group would check all of it. Instead, the
            // click clears the group's whole range.
            if (e.PrevState == CheckState.Indeterminate && e.State == CheckState.Checked)
                e.State = CheckState.Unchecked;
        }

        void OnCountsTreeAfterCheckNode(object sender, NodeEventArgs e)
        {
            RangeList<int> ranges = null;

            // A count sends a one-id range. A group sends its whole range, to be selected or
            // deselected together.
            if (e.Node?.Tag is CountInformation ci)
            {
                ranges = new RangeList<int>(ci.id, ci.id);
            }
            else if (e.Node?.Tag is CountNodeInformation cn)
            {
                ranges = cn.ranges;
            }

            if (ranges != null)
            {
                Host?.SelectCounts(ranges, e.Node.CheckState == CheckState.Checked);
            }
        }

        /// <summary>
        /// If called from another thread, the rebuild is marshalled to the tree's thread with
        /// Invoke.
        /// </summary>
        void ReloadCountsTree()
        {
            if (Host != null)
            {
                // The tree is rebuilt on the UI thread. The finally block closes the unbound load
                // even if the rebuild throws.
                Action reload = () =>
                {
                    try
                    {
                        countNodes = Host.CountNodes;
                        tvCounts.BeginUnboundLoad();
                        tvCounts.Nodes.Clear();

                        var displayOptions = this.Host.GetDataset().displayOptions;
                        // Top-level groups whose key starts with '_' are left out. Nested groups
                        // are not tested this way.
                        foreach (CountNodeInformation cn in countNodes.Where(cn => !cn.key.StartsWith('_')))
                        {
                            CreateTreeNode(cn, null, displayOptions);
                        }

                        // Count nodes are created unchecked, so check states are re-synced from
                        // the host after the rebuild.
                        foreach (TreeListNode node in tvCounts.Nodes.Cast<TreeListNode>())
                        {
                            UpdateNodeCheckState(node);
                        }
                    }
                    finally
                    {
                        tvCounts.EndUnboundLoad();
                    }
                };
                if (tvCounts.InvokeRequired)
                    tvCounts.Invoke(reload);
                else
                    reload();
            }
        }

        /// <summary>
        /// Host must be non-null: it is dereferenced without a check. A group is unchecked when
        /// none of its counts are selected and checked when the number selected equals
        /// cn.ranges.Count. Any other case makes it indeterminate. Recursion continues only below
        /// group nodes, because count nodes are leaves.
        /// </summary>
        void UpdateNodeCheckState(TreeListNode node)
        {
            if (node?.Tag is CountInformation ci)
            {
                node.CheckState = Host.IsCountSelected(ci.id) ? CheckState.Checked : CheckState.Unchecked;
            }
            else if (node?.Tag is CountNodeInformation cn)
            {
                var selected = Host.FindSelectedCountsInRange(cn.ranges);
                if (selected.Count == 0)
                {
                    node.CheckState = CheckState.Unchecked;
                }
                else if (selected.Count == cn.ranges.Count)
                {
                    node.CheckState = CheckState.Checked;
                }
                else
                {
                    node.CheckState = CheckState.Indeterminate;
                }

                foreach (TreeListNode childNode in node.Nodes.Cast<TreeListNode>())
                {
                    UpdateNodeCheckState(childNode);
                }
            }
        }

        TreeListNode CreateTreeNode(CountNodeInformation cn, TreeListNode parent, DisplayOptions displayOptions)
        {
            // A group whose own counts and every descendant's counts are empty gets no node, and
            // null is returned. This prunes empty branches.
            if (cn.counts.Length == 0 && (cn.subnodes == null || cn.subnodes.Flatten(n => n.subnodes).All(n => n.counts.Length == 0)))
                return null;

            TreeListNode node = tvCounts.AppendNode(new object[] { GetEntityDisplayName(cn.key, cn.name, displayOptions.tableAndCountDisplay, displayOptions.defaultTableDisplay) }, parent);
            // Child nodes of a group get check boxes, matching the root check box style set in
            // InitializeComponent.
            node.ChildrenCheckBoxStyle = NodeCheckBoxStyle.Check;
            node.Tag = cn;

            if (cn.subnodes?.Length > 0)
            {
                // Subgroups are appended before the group's own counts, so they are listed first
                // under it.
                foreach (var subnode in cn.subnodes)
                    CreateTreeNode(subnode, node, displayOptions);
            }

            foreach (var c in cn.counts)
                CreateTreeNode(c, node, displayOptions);

            return node;
        }

        /// <summary>
        /// A per-key entry in dict overrides defaultWay. With KeyAndName, key "A1" and name "Total"
        /// give "A1: Total", while an empty key, or a key equal to the name, gives just the name.
        /// The Preferred ways fall back to the other field when theirs is empty. An enum value
        /// without a case throws.
        /// </summary>
        static string GetEntityDisplayName(string key, string name, Dictionary<string, EntityDisplayWay> dict, EntityDisplayWay defaultWay)
        {
            switch (dict.TryGetValue(key, out var way) ? way : defaultWay)
            {
                case EntityDisplayWay.KeyAndName:
                    return string.IsNullOrEmpty(key) || key == name ? name : key + ": " + name;
                case EntityDisplayWay.PreferredKey:
                    return string.IsNullOrEmpty(key) ? name : key;
                case EntityDisplayWay.PreferredName:
                    return string.IsNullOrEmpty(name) ? key : name;
                case EntityDisplayWay.KeyOnly:
                    return key;
                case EntityDisplayWay.NameOnly:
                    return name;
                default:
                    throw new NotSupportedException("Unknown display way.");
            }
        }

        TreeListNode CreateTreeNode(CountInformation cnt, TreeListNode parent, DisplayOptions displayOptions)
        {
            // Counts share the same key-to-display dictionary as groups but fall back to
            // defaultCountDisplay instead of defaultTableDisplay.
            var node = tvCounts.AppendNode(new object[] { GetEntityDisplayName(cnt.key, cnt.name, displayOptions.tableAndCountDisplay, displayOptions.defaultCountDisplay) }, parent);
            node.Tag = cnt;
            node.CheckState = CheckState.Unchecked;
            return node;
        }

        void BindEventHandlers()
        {
            // Unbinding is tied to the parent form closing, so ParentForm must be non-null by the
            // time Load fires.
            Load += onLoad = (_, _) => ParentForm.FormClosed += (_, _) => UnbindEventHandlers();
            tvCounts.BeforeCheckNode += OnCountsTreeBeforeCheckNode;
            tvCounts.AfterCheckNode += OnCountsTreeAfterCheckNode;
            tvCounts.FocusedNodeChanged += OnCountsTreeFocusedNodeChanged;
            txtFilter.EditValueChanged += OnFilterValueChanged;
            repositoryItemButtonEdit1.EditValueChanged += OnTextboxFilterValueChanged;
            repositoryItemButtonEdit1.ButtonClick += OnFilterClear;
        }

        /// <summary>
        /// Detaching from the host keeps its events from calling into a pane whose form has closed.
        /// </summary>
        void UnbindEventHandlers()
        {
            Load -= onLoad;
            // A host may not have been assigned before the form closes.
            if (host != null)
            {
                host.TableSourceChanged -= OnHostTableSourceChanged;
                host.CountSelectionChanged -= OnHostCountSelectionChanged;
            }
            txtFilter.EditValueChanged -= OnFilterValueChanged;
            repositoryItemButtonEdit1.EditValueChanged -= OnTextboxFilterValueChanged;
            repositoryItemButtonEdit1.ButtonClick -= OnFilterClear;
        }

        /// <summary>
        /// Setting Handled makes the tree use this visibility instead of its own filtering. A group
        /// stays visible when any id in its ranges matched, so the path to every matching count
        /// remains visible.
        /// </summary>
        void OnCountsTreeCustomRowFilter(object sender, CustomRowFilterEventArgs e)
        {
            if (Filter.Length == 0)
            {
                e.Visible = true;
            }
            else
            {
                if (e.Node?.Tag is CountNodeInformation cn)
                {
                    e.Visible = cn.ranges.Any(id => filteredCounts.Contains(id));
                }
                else if (e.Node?.Tag is CountInformation ci)
                {
                    e.Visible = filteredCounts.Contains(ci.id);
                }
            }
            e.Handled = true;
        }

        private void OnPopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            if (e.HitInfo.Node != null && e.Menu != null && Host != null)
            {
                List<object> vars = new List<object>();

                // In either branch, vars ends up with exactly one entry: a single variable for a
                // count, or one list of all counts below a group at any depth.
                if (e.HitInfo.Node.Tag is CountInformation ci)
                {
                    vars.Add(Host.GetLibraryVariable(ci.id));
                }
                else if (e.HitInfo.Node.Tag is CountNodeInformation cn)
                {
                    vars.Add(cn.Flatten(n => n.subnodes).SelectMany(n => n.counts).Select(ci => Host.GetLibraryVariable(ci.id)).ToList());
                }

                // The handler's own type is passed along with the menu and the variables.
                ContextMenuHelper.PopulateMenu(e.Menu, vars, typeof(CountsPane));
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

        /// <summary>
        /// Designer-generated layout: one whole-row toolbar holding the filter editor, docked above
        /// a read-only tree that fills the rest. The editor's only button is Undo, and its click is
        /// wired to OnFilterClear.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            barManager1 = new DevExpress.XtraBars.BarManager(components);
            bar1 = new DevExpress.XtraBars.Bar();
            txtFilter = new DevExpress.XtraBars.BarEditItem();
            repositoryItemButtonEdit1 = new RepositoryItemButtonEdit();
            barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            tvCounts = new TreeList();
            ((System.ComponentModel.ISupportInitialize)barManager1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemButtonEdit1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)tvCounts).BeginInit();
            SuspendLayout();
            // 
            // barManager1
            // 
            barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] { bar1 });
            barManager1.DockControls.Add(barDockControlTop);
            barManager1.DockControls.Add(barDockControlBottom);
            barManager1.DockControls.Add(barDockControlLeft);
            barManager1.DockControls.Add(barDockControlRight);
            barManager1.Form = this;
            barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] { txtFilter });
            barManager1.MaxItemId = 2;
            barManager1.RepositoryItems.AddRange(new RepositoryItem[] { repositoryItemButtonEdit1 });
            // 
            // bar1
            // 
            bar1.BarName = "Tools";
            bar1.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            bar1.DockCol = 0;
            bar1.DockRow = 0;
            bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                new DevExpress.XtraBars.LinkPersistInfo(DevExpress.XtraBars.BarLinkUserDefines.Width, txtFilter, "", false, true, true, 125)});
            bar1.OptionsBar.AllowQuickCustomization = false;
            bar1.OptionsBar.DisableClose = true;
            bar1.OptionsBar.DisableCustomization = true;
            bar1.OptionsBar.DrawDragBorder = false;
            bar1.OptionsBar.UseWholeRow = true;
            bar1.Text = "Tools";
            // 
            // txtFilter
            // 
            txtFilter.AutoFillWidth = true;
            txtFilter.Caption = "Filter:";
            txtFilter.Edit = repositoryItemButtonEdit1;
            txtFilter.Hint = "Instantly filter the list below. Start typing a variable name or code (e.g., 'income' or 'B01001') to quickly find what you need.";
            txtFilter.Id = 0;
            txtFilter.Name = "txtFilter";
            txtFilter.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
            // 
            // repositoryItemButtonEdit1
            // 
            repositoryItemButtonEdit1.AutoHeight = false;
            repositoryItemButtonEdit1.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Undo) });
            repositoryItemButtonEdit1.Name = "repositoryItemButtonEdit1";
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Dock = DockStyle.Top;
            barDockControlTop.Location = new Point(0, 0);
            barDockControlTop.Manager = barManager1;
            barDockControlTop.Size = new Size(463, 20);
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Dock = DockStyle.Bottom;
            barDockControlBottom.Location = new Point(0, 420);
            barDockControlBottom.Manager = barManager1;
            barDockControlBottom.Size = new Size(463, 0);
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Dock = DockStyle.Left;
            barDockControlLeft.Location = new Point(0, 20);
            barDockControlLeft.Manager = barManager1;
            barDockControlLeft.Size = new Size(0, 400);
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Dock = DockStyle.Right;
            barDockControlRight.Location = new Point(463, 20);
            barDockControlRight.Manager = barManager1;
            barDockControlRight.Size = new Size(0, 400);
            // 
            // tvCounts
            // 
            tvCounts.Dock = DockStyle.Fill;
            tvCounts.Location = new Point(0, 20);
            tvCounts.MenuManager = barManager1;
            tvCounts.Name = "tvCounts";
            tvCounts.OptionsBehavior.Editable = false;
            tvCounts.OptionsBehavior.ReadOnly = true;
            tvCounts.OptionsFind.AllowFindPanel = false;
            tvCounts.OptionsMenu.EnableColumnMenu = false;
            tvCounts.OptionsMenu.EnableFooterMenu = false;
            tvCounts.OptionsMenu.ShowAddNodeItems = DefaultBoolean.False;
            tvCounts.OptionsMenu.ShowAutoFilterRowItem = false;
            tvCounts.OptionsMenu.ShowExpandCollapseItems = false;
            tvCounts.OptionsView.RootCheckBoxStyle = NodeCheckBoxStyle.Check;
            tvCounts.Size = new Size(463, 400);
            tvCounts.TabIndex = 4;
            tvCounts.ViewStyle = TreeListViewStyle.TreeView;
            tvCounts.PopupMenuShowing += OnPopupMenuShowing;
            // 
            // CountsPane
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tvCounts);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            Name = "CountsPane";
            Size = new Size(463, 420);
            ((System.ComponentModel.ISupportInitialize)barManager1).EndInit();
            ((System.ComponentModel.ISupportInitialize)repositoryItemButtonEdit1).EndInit();
            ((System.ComponentModel.ISupportInitialize)tvCounts).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
