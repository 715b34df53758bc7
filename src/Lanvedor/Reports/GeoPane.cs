/*
 * Shows the geographic hierarchy as a check-box tree that mirrors the host's geography selection.
 * A table-source change on the host makes LoadGeos rebuild the first two levels, and deeper levels
 * are created on demand in BeforeExpand. Each node's Tag holds its GeographyHierarchyNodeInfo.
 * firstChild and lastChild index into the next level's area list. The
 * firstGrandchild..lastGrandchild range is what gets sent to the host and compared against its
 * selection. Checking a node pushes that range to the host, and a change of the host's selection
 * recomputes every node's check state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Lanvedor.Reports.Core;
using Search;
using DataContainers;
using MiscUtils;
using welveren;

namespace Lanvedor.Reports
{
    public partial class GeoPane : XtraUserControl
    {
        /// <summary>
        /// Holds the Load delegate so UnbindEventHandlers can detach the same instance.
        /// </summary>
        EventHandler?                     onLoad;
        DefaultRequestHost?               host;

        public GeoPane()
        {
            InitializeComponent();
            // The tree needs this one column to show the names passed to AppendNode in
            // CreateTreeNode.
            tvGeos.TreeViewColumn = tvGeos.Columns.Add();
            BindEventHandlers();
        }

        internal DefaultRequestHost? Host {
            get => host;
            // The host must be assigned before its table source changes, because loading and every
            // handler go through Host.
            set {
                host = value;
                host.TableSourceChanged += OnHostTableSourceChanged;
                host.GeographySelectionChanged += OnHostGeographySelectionChanged;
            }
        }

        /// <summary>
        /// A selection change can touch any part of the tree, so every root is refreshed
        /// recursively.
        /// </summary>
        void OnHostGeographySelectionChanged(object? sender, EventArgs e)
        {
            var nodes = tvGeos.Nodes.Cast<TreeListNode>();
            foreach (var node in nodes)
                UpdateNodeCheckState(node, true);
        }

        void OnHostTableSourceChanged(object? sender, RequestHost.TableSourceChangedEventArgs e)
        {
            LoadGeos();
        }

        void BindEventHandlers()
        {
            // The form-closed hook is attached on Load because ParentForm is only set once the
            // control sits on a form.
            this.Load += onLoad = delegate {
                ParentForm!.FormClosed += delegate { UnbindEventHandlers(); };
            };
            tvGeos.BeforeCheckNode += OnGeosTreeBeforeCheckNode;
            tvGeos.AfterCheckNode += OnGeosTreeAfterCheckNode;
            tvGeos.BeforeExpand += OnGeosTreeBeforeExpand;
            tvGeos.FocusedNodeChanged += OnGeosFocusedNodeChanged;
            tvGeos.MouseClick += OnGeosTreeMouseClick;
        }

        /// <summary>
        /// On right-click, the grandchild ranges of the selected nodes are merged into one
        /// RangeList and handed to ContextMenuHelper to fill a popup at the click point.
        /// </summary>
        private void OnGeosTreeMouseClick(object? sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                IEnumerable<TreeListNode> nodes = tvGeos.Selection.Count > 0 ? tvGeos.Selection : Enumerable.Empty<TreeListNode>();
                var node = tvGeos.CalcHitInfo(e.Location).Node;
                if (node is not null)
                    nodes.Append(node);

                if (nodes.Any())
                {
                    var geoIndex = new RangeList<int>();
                    foreach (var selected in tvGeos.Selection)
                    {
                        if (selected.Tag is GeographyHierarchyNodeInfo geo)
                            geoIndex.Add(geo.firstGrandchild, geo.lastGrandchild);
                    }
                    var dxPopupMenu = new DevExpress.Utils.Menu.DXPopupMenu(tvGeos);
                    ContextMenuHelper.PopulateMenu(dxPopupMenu, [geoIndex], typeof(GeoPane));
                    dxPopupMenu.ShowPopup(tvGeos, e.Location);
                }
            }
        }

        /// <summary>
        /// Only a checked node moves the host's focused geography, which is set to the first id in
        /// that node's range.
        /// </summary>
        private void OnGeosFocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            if (e.Node?.Checked ?? false)
            {
                if (e.Node?.Tag is GeographyHierarchyNodeInfo geo)
                    Host.FocusedGeography = geo.firstGrandchild;
            }
        }

        void UnbindEventHandlers()
        {
            this.Load -= onLoad;
            host.TableSourceChanged -= OnHostTableSourceChanged;
        }

        private void OnGeosTreeBeforeExpand(object sender, BeforeExpandEventArgs e)
        {
            // if it has already been expanded, ignore it
            if (e.Node.Nodes.Count != 0)
                return;

            // find level number
            int level = 1;
            // Roots count as level 1, so expanding a root loads hierarchy[1]. For example, with a
            // hierarchy of length 3, expanding a child of a root gives level 2, loads
            // hierarchy[2], and marks the new nodes as leaves because 2 == 3 - 1.
            for (var parentNode = e.Node; parentNode.ParentNode != null; parentNode = parentNode.ParentNode)
                level++;

            var l = Host.GetSummaryLevel();
            if (l == null)
                return;
            // No deeper level exists, so the node stays without children.
            if (level >= l.hierarchy.Length)
                return;

            var areaList = Host.GetAreaList(l.hierarchy[level]);

            if (!Host.GetDataset().displayOptions.geoDisplay.TryGetValue(l.hierarchy[level], out var displayWay))
                displayWay = Host.GetDataset().displayOptions.defaultGeoDisplay;

            bool isLeaf = level == (l.hierarchy.Length - 1);

            // create geographic area nodes
            var area = e.Node.Tag as GeographyHierarchyNodeInfo ?? throw new Exception();
            // Children are created from the area's firstChild..lastChild slice of the next level,
            // and each is checked against the host's selection as it is added.
            for (int i = area.firstChild; i <= area.lastChild; i++)
                UpdateNodeCheckState(CreateTreeNode(e.Node, areaList[i], displayWay, isLeaf));
        }

        void OnGeosTreeBeforeCheckNode(object sender, CheckNodeEventArgs e)
        {
            // the node goes from indeterminate to checked, skip to unchecked.
            if (e.PrevState == System.Windows.Forms.CheckState.Indeterminate && e.State == System.Windows.Forms.CheckState.Checked)
                e.State = System.Windows.Forms.CheckState.Unchecked;
        }

        void OnGeosTreeAfterCheckNode(object sender, NodeEventArgs e)
        {
            // If the changed node is part of a multi-selection, the new state is sent for every
            // selected node's range in one call; otherwise only this node's range is sent.
            if (tvGeos.Selection.Count > 1 && e.Node.IsSelected)
                Host.SelectGeographies(tvGeos.Selection.Select(n => ((GeographyHierarchyNodeInfo)n.Tag).Transform(area => (area.firstGrandchild, area.lastGrandchild))).ToArray(), e.Node.CheckState == System.Windows.Forms.CheckState.Checked);
            else if (e.Node?.Tag is GeographyHierarchyNodeInfo geo)
                Host.SelectGeographies(geo.firstGrandchild, geo.lastGrandchild, e.Node.CheckState == System.Windows.Forms.CheckState.Checked);
        }

        void UpdateNodeCheckState(TreeListNode? node, bool recursive = false)
        {
            if (node?.Tag is GeographyHierarchyNodeInfo nodeInfo)
            {
                // The check state comes from how much of the range is selected. For range 10..14,
                // which has 5 ids: 0 selected gives Unchecked, 5 gives Checked, and 2 gives
                // Indeterminate.
                var selected = Host.FindSelectedGeographiesInRange(nodeInfo.firstGrandchild, nodeInfo.lastGrandchild);

                if (selected.Count == 0)
                    node.CheckState = System.Windows.Forms.CheckState.Unchecked;
                else if (selected.Count == nodeInfo.lastGrandchild - nodeInfo.firstGrandchild + 1)
                    node.CheckState = System.Windows.Forms.CheckState.Checked;
                else
                    node.CheckState = System.Windows.Forms.CheckState.Indeterminate;

                if (recursive)
                    foreach (var child in node.Nodes.Cast<TreeListNode>())
                        UpdateNodeCheckState(child, true);
            }
        }

        void LoadGeos()
        {
            // Updates are suspended while nodes are rebuilt, and the early return below must also
            // call EndUpdate so the tree is not left frozen.
            tvGeos.BeginUpdate();
            tvGeos.Nodes.Clear();
            var ds = Host.GetDataset()!;
            var displayOptions = ds.displayOptions;
            var visualOptions = displayOptions.geoDisplay;
            var l = Host.GetSummaryLevel();
            if (l is null)
            {
                tvGeos.EndUpdate();
                return;
            }
            var areaList = Host.GetAreaList(l.hierarchy[0]);
            if (!visualOptions.TryGetValue(l.hierarchy[0], out var displayWay))
                displayWay = displayOptions.defaultGeoDisplay;
            ReadOnlyList<GeographyHierarchyNodeInfo>? subareaList;
            if (l.hierarchy.Length > 1)
                subareaList = Host.GetAreaList(l.hierarchy[1]);
            else
                subareaList = null!;
            // A single-level hierarchy or a level with no entry in geoDisplay falls back to the
            // default display way.
            if (l.hierarchy.Length < 2 || !visualOptions.TryGetValue(l.hierarchy[1], out var subareaDisplayWay))
                subareaDisplayWay = displayOptions.defaultGeoDisplay;
            
            // Second-level nodes are leaves when the hierarchy has at most two levels; otherwise
            // they keep an expand button and load lazily.
            bool isLeaf = l.hierarchy.Length <= 2;
                                               
            foreach (var item in areaList)
            {
                // Top-level nodes are created with isLeaf true because their children are appended
                // here directly, not through BeforeExpand.
                var p = CreateTreeNode(null, item, displayWay, true);
                if (subareaList is not null)
                {
                    // Range takes a start and a count. For firstChild 3 and lastChild 5 the count
                    // is 3, which yields the subareas at 3, 4 and 5.
                    foreach (var sub in Enumerable.Range(item.firstChild, item.lastChild - item.firstChild + 1).Select(n => subareaList[n]))
                        CreateTreeNode(p, sub, subareaDisplayWay, isLeaf);
                    p.Expand();
                }
                UpdateNodeCheckState(p, true);
            }
            tvGeos.EndUpdate();
        }

        TreeListNode CreateTreeNode(TreeListNode? parent, GeographyHierarchyNodeInfo subarea, EntityDisplayWay displayWay, bool isLeaf)
        {
            var node = tvGeos.AppendNode(new string[] { GetEntityDisplayName(subarea, displayWay) }, parent);
            node.ChildrenCheckBoxStyle = NodeCheckBoxStyle.Check;
            node.Tag = subarea;
            node.HasChildren = !isLeaf;
            return node;
        }

        /// <summary>
        /// Builds the label for a node. With key "A1" and name "North": KeyAndName gives "A1
        /// North", and PreferredKey gives "A1" unless the key is empty. Any value outside the five
        /// cases throws.
        /// </summary>
        public static string GetEntityDisplayName(GeographyHierarchyNodeInfo subarea, EntityDisplayWay displayWay)
        {
            string name = displayWay switch {
                EntityDisplayWay.KeyAndName => subarea.key + " " + subarea.name,
                EntityDisplayWay.PreferredKey => string.IsNullOrEmpty(subarea.key) ? subarea.name : subarea.key,
                EntityDisplayWay.PreferredName => string.IsNullOrEmpty(subarea.name) ? subarea.key : subarea.name,
                EntityDisplayWay.KeyOnly => subarea.key,
                EntityDisplayWay.NameOnly => subarea.name,
                _ => throw new NotSupportedException("Unknown display way."),
            };
            return name;
        }
    }
}
