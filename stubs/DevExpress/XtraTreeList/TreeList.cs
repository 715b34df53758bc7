// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Menu;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList
{
    /// <summary>The selected nodes of a tree list, in the order they were selected.</summary>
    public partial class TreeListMultiSelection : IEnumerable<TreeListNode>
    {
        readonly TreeList treeList;
        readonly List<TreeListNode> list = new List<TreeListNode>();
        int lockCount;
        bool changed;

        internal TreeListMultiSelection(TreeList treeList) { this.treeList = treeList; }

        public int Count => list.Count;
        public void BeginSelect() => lockCount++;

        public void EndSelect()
        {
            if (lockCount > 0 && --lockCount == 0 && changed) Changed();
        }

        internal bool Contains(TreeListNode node) => node.IsSelected;

        internal void Add(TreeListNode node)
        {
            if (node.IsSelected) return;
            node.SetSelected(true);
            list.Add(node);
            Changed();
        }

        internal void Remove(TreeListNode node)
        {
            if (!node.IsSelected) return;
            node.SetSelected(false);
            list.Remove(node);
            Changed();
        }

        internal void Clear()
        {
            if (list.Count == 0) return;
            foreach (var n in list) n.SetSelected(false);
            list.Clear();
            Changed();
        }

        void Changed()
        {
            if (lockCount > 0) { changed = true; return; }
            changed = false;
            treeList.OnSelectionChanged();
        }

        public IEnumerator<TreeListNode> GetEnumerator() => list.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// A tree of rows with columns, owner-drawn on a plain Control: expand buttons, node check boxes, check-box cell
    /// editors, custom draw/style/filter events, multi-selection, a popup menu and clipboard copy.
    /// Cell editors other than check boxes only display their value (no in-place text editing).
    /// </summary>
    public partial class TreeList : Control, ISupportInitialize
    {
        const int IndentWidth = 18, CheckSize = 13;

        readonly VScrollBar vScroll = new VScrollBar { Visible = false, TabStop = false };
        readonly HScrollBar hScroll = new HScrollBar { Visible = false, TabStop = false };
        readonly ToolTip headerToolTip = new ToolTip();
        readonly HeaderPainter headerPainter = new HeaderPainter();
        readonly List<TreeListNode> rows = new List<TreeListNode>();
        readonly Dictionary<TreeListNode, int> heightCache = new Dictionary<TreeListNode, int>();
        readonly Dictionary<TreeListColumn, ColumnInfo> columnInfos = new Dictionary<TreeListColumn, ColumnInfo>();
        List<(TreeListColumn column, int x, int width)> layout = new List<(TreeListColumn, int, int)>();
        bool rowsDirty = true, layoutDirty = true, pendingFocusEvent;
        int topRow, hOffset, updateCount, nodeIdCounter;
        TreeListNode? focusedNode, selectionAnchor, mouseDownNode;
        TreeListColumn? focusedColumn;
        Point mouseDownPoint;
        bool mouseDownKeepSelection;
        TreeListColumn? resizeColumn;
        int resizeStartX, resizeStartWidth;
        TreeListColumn? tipColumn;

        public TreeList()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            Nodes = new TreeListNodes(this, null);
            Columns = new TreeListColumnCollection(this);
            Selection = new TreeListMultiSelection(this);
            ViewInfo = new TreeListViewInfo(this);
            vScroll.ValueChanged += (s, e) => { topRow = vScroll.Value; Invalidate(); };
            hScroll.ValueChanged += (s, e) => { hOffset = hScroll.Value; layoutDirty = true; Invalidate(); };
            Controls.Add(vScroll);
            Controls.Add(hScroll);
        }

        #region public surface
        public TreeListNodes Nodes { get; }
        public TreeListColumnCollection Columns { get; }
        public TreeListMultiSelection Selection { get; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public TreeListViewInfo ViewInfo { get; }
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
        public TreeListOptionsCustomization OptionsCustomization { get; } = new TreeListOptionsCustomization();
        public TreeListOptionsFilter OptionsFilter { get; } = new TreeListOptionsFilter();
        public TreeListOptionsFind OptionsFind { get; } = new TreeListOptionsFind();
        public TreeListOptionsClipboard OptionsClipboard { get; } = new TreeListOptionsClipboard();
        public bool ActiveFilterEnabled { get; set; } = true;
        public IDXMenuManager? MenuManager { get; set; }

        TreeListViewStyle viewStyle;
        public TreeListViewStyle ViewStyle { get => viewStyle; set { viewStyle = value; OnLayoutChanged(); } }

        TreeListColumn? treeViewColumn;
        /// <summary>The column that shows the tree (indent, buttons, check boxes); the first visible column when not set.</summary>
        public TreeListColumn? TreeViewColumn { get => treeViewColumn; set { treeViewColumn = value; OnLayoutChanged(); } }

        public event CustomRowFilterEventHandler? CustomRowFilter;
        public event GetCustomNodeCellStyleEventHandler? NodeCellStyle;
        public event GetCustomNodeCellEditEventHandler? CustomNodeCellEdit;
        public event FocusedNodeChangedEventHandler? FocusedNodeChanged;
        public event CustomDrawNodeCellEventHandler? CustomDrawNodeCell;
        public event CustomDrawColumnHeaderEventHandler? CustomDrawColumnHeader;
        public event CellValueChangedEventHandler? CellValueChanging;
        public event CancelEventHandler? ShowingEditor;
        public event CustomColumnDisplayTextEventHandler? CustomColumnDisplayText;
        public event CheckNodeEventHandler? BeforeCheckNode;
        public event NodeEventHandler? AfterCheckNode;
        public event BeforeExpandEventHandler? BeforeExpand;
        public event CalcNodeHeightEventHandler? CalcNodeHeight;
        public event ClipboardNodeCopyingEventHandler? ClipboardNodeCopying;
        public event PopupMenuShowingEventHandler? PopupMenuShowing;

        public void BeginInit() => updateCount++;
        public void EndInit() => EndUpdate();
        public void BeginUpdate() => updateCount++;
        public void BeginUnboundLoad() => updateCount++;
        public void EndUnboundLoad() => EndUpdate();

        public void EndUpdate()
        {
            if (updateCount > 0) updateCount--;
            if (updateCount > 0) return;
            rowsDirty = layoutDirty = true;
            heightCache.Clear();
            if (pendingFocusEvent)
            {
                pendingFocusEvent = false;
                FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(focusedNode));
            }
            SafeInvalidate();
        }

        /// <summary>Adds a node under <paramref name="parentNode"/> (null = root) with the given cell values.</summary>
        public TreeListNode AppendNode(object? nodeData, TreeListNode? parentNode)
        {
            var nodes = parentNode?.Nodes ?? Nodes;
            return nodes.Insert(nodes.Count, nodeData);
        }

        public TreeListNode AppendNode(object? nodeData, TreeListNode? parentNode, CheckState checkState, object? tag)
        {
            var node = AppendNode(nodeData, parentNode);
            node.Tag = tag;
            node.CheckState = checkState;
            return node;
        }

        /// <summary>Moves <paramref name="sourceNode"/> under <paramref name="destinationNode"/> (null = root) at <paramref name="index"/>.</summary>
        public void MoveNode(TreeListNode sourceNode, TreeListNode? destinationNode, bool modifySource, int index)
        {
            if (destinationNode == sourceNode || (destinationNode != null && sourceNode.IsAncestorOf(destinationNode))) return;
            var target = destinationNode?.Nodes ?? Nodes;
            var owner = sourceNode.Owner;
            int current = owner.IndexOf(sourceNode);
            if (owner == target && current >= 0 && current < index) index--;
            owner.Detach(sourceNode);
            target.InsertExisting(index, sourceNode);
        }

        public void ExpandAll()
        {
            BeginUpdate();
            try { foreach (var n in AllNodes().ToList()) if (n.HasChildren) ExpandNode(n); }
            finally { EndUpdate(); }
        }

        /// <summary>Runs CustomRowFilter on every node; a handled result sets the node's Visible.</summary>
        public void FilterNodes()
        {
            foreach (var n in AllNodes())
            {
                var e = new CustomRowFilterEventArgs(n, n.Visible);
                CustomRowFilter?.Invoke(this, e);
                if (e.Handled) n.Visible = e.Visible;
            }
            OnStructureChanged();
        }

        public TreeListNode? FocusedNode
        {
            get => focusedNode;
            set => SetFocusedNodeCore(value, true);
        }

        public void SetFocusedNode(TreeListNode? node) => FocusedNode = node;

        public TreeListColumn? FocusedColumn
        {
            get => focusedColumn ?? VisibleColumns().FirstOrDefault();
            set { focusedColumn = value; SafeInvalidate(); }
        }

        public int TopVisibleNodeIndex
        {
            get => topRow;
            set { EnsureRows(); topRow = Math.Max(0, Math.Min(value, Math.Max(0, rows.Count - 1))); UpdateScrollBars(); SafeInvalidate(); }
        }

        public int VisibleNodesCount { get { EnsureRows(); return rows.Count; } }

        public void SelectNode(TreeListNode node)
        {
            if (!OptionsSelection.MultiSelect) { FocusedNode = node; return; }
            Selection.Add(node);
        }

        public void SelectAll()
        {
            if (!OptionsSelection.MultiSelect) return;
            Selection.BeginSelect();
            foreach (var n in AllNodes()) if (IsShown(n)) Selection.Add(n);
            Selection.EndSelect();
        }

        public void ClearSelection() => Selection.Clear();

        /// <summary>
        /// Empty in this stub, which never opens an in-place editor; in DevExpress this closes the
        /// active cell editor and saves its value.
        /// </summary>
        public void CloseEditor() { }

        /// <summary>
        /// Both arguments are ignored here and the whole control is repainted, where DevExpress
        /// refreshes only the given cell.
        /// </summary>
        public void RefreshCell(TreeListNode node, TreeListColumn column) => SafeInvalidate();

        /// <summary>Copies the selected nodes (or the focused one) as tab-separated text.</summary>
        public void CopyToClipboard()
        {
            var order = AllNodes().Select((n, i) => (n, i)).ToDictionary(t => t.n, t => t.i);
            var nodes = (Selection.Count > 0 ? Selection.ToList() : focusedNode != null ? new List<TreeListNode> { focusedNode } : new List<TreeListNode>())
                .Where(n => order.ContainsKey(n)).OrderBy(n => order[n]).ToList();
            if (nodes.Count == 0) return;
            var cols = VisibleColumns();
            var sb = new System.Text.StringBuilder();
            if (OptionsClipboard.CopyColumnHeaders != DefaultBoolean.False)
                sb.AppendLine(string.Join("\t", cols.Select(c => HtmlText.Strip(c.Caption))));
            foreach (var n in nodes)
            {
                var values = cols.Select(c => (TreeListClipboardValue?)new TreeListClipboardValue(c, GetDisplayText(n, c))).ToList();
                ClipboardNodeCopying?.Invoke(this, new ClipboardNodeCopyingEventArgs(n, values));
                sb.AppendLine(string.Join("\t", values.Select(v => v?.Value?.ToString()?.Replace("\r\n", " ").Replace("\n", " ") ?? "")));
            }
            try { Clipboard.SetText(sb.ToString()); } catch (System.Runtime.InteropServices.ExternalException) { }
        }

        public TreeListHitInfo CalcHitInfo(Point pt)
        {
            if (updateCount > 0) return new TreeListHitInfo(HitInfoType.None, null, null);
            EnsureLayout();
            if (pt.X < 0 || pt.Y < 0 || pt.X >= DataWidth || pt.Y >= DataHeight + HeaderHeight)
                return new TreeListHitInfo(HitInfoType.None, null, null);
            if (pt.Y < HeaderHeight)
            {
                foreach (var (col, x, w) in layout)
                {
                    if (pt.X >= x + w - 3 && pt.X < x + w + 3) return new TreeListHitInfo(HitInfoType.ColumnEdge, null, col);
                    if (pt.X >= x && pt.X < x + w) return new TreeListHitInfo(HitInfoType.Column, null, col);
                }
                return new TreeListHitInfo(HitInfoType.Empty, null, null);
            }
            var (node, rowTop, rowHeight) = RowAt(pt.Y);
            if (node == null) return new TreeListHitInfo(HitInfoType.Empty, null, null);
            foreach (var (col, x, w) in layout)
            {
                if (pt.X < x || pt.X >= x + w) continue;
                if (col == TreeColumn)
                {
                    var btn = ExpandButtonRect(node, x, rowTop, rowHeight);
                    if (!btn.IsEmpty && Rectangle.Inflate(btn, 2, 2).Contains(pt)) return new TreeListHitInfo(HitInfoType.Button, node, col);
                    var chk = CheckBoxRect(node, x, rowTop, rowHeight);
                    if (!chk.IsEmpty && Rectangle.Inflate(chk, 1, 1).Contains(pt)) return new TreeListHitInfo(HitInfoType.NodeCheckBox, node, col);
                    if (pt.X < x + ContentOffset(node)) return new TreeListHitInfo(HitInfoType.RowIndent, node, col);
                }
                return new TreeListHitInfo(HitInfoType.Cell, node, col);
            }
            return new TreeListHitInfo(HitInfoType.Empty, node, null);
        }
        #endregion

        #region internals used by nodes and columns
        internal int NextNodeId() => Interlocked.Increment(ref nodeIdCounter) - 1;

        internal object?[] ToValues(object? nodeData) => nodeData switch
        {
            object?[] arr => (object?[])arr.Clone(),
            null => Array.Empty<object?>(),
            _ => new[] { nodeData },
        };

        internal void OnStructureChanged()
        {
            rowsDirty = true;
            heightCache.Clear();
            SafeInvalidate();
        }

        internal void OnLayoutChanged()
        {
            layoutDirty = true;
            heightCache.Clear();
            SafeInvalidate();
        }

        internal void InvalidateNodes()
        {
            heightCache.Clear();
            SafeInvalidate();
        }

        internal void OnNodeRemoved(TreeListNode node, bool structureChanged = true)
        {
            bool focusGone = focusedNode != null && (focusedNode == node || node.IsAncestorOf(focusedNode));
            foreach (var n in new[] { node }.Concat(Descendants(node))) if (n.IsSelected) Selection.Remove(n);
            if (selectionAnchor == node) selectionAnchor = null;
            if (focusGone) SetFocusedNodeCore(null, false);
            if (structureChanged) OnStructureChanged();
        }

        internal void OnSelectionChanged() => SafeInvalidate();

        internal string GetDisplayText(TreeListNode node, TreeListColumn column)
        {
            var value = node.GetValue(column);
            var text = value switch { null => string.Empty, IFormattable f => f.ToString(null, System.Globalization.CultureInfo.CurrentCulture), _ => value.ToString() ?? string.Empty };
            if (CustomColumnDisplayText != null)
            {
                var e = new CustomColumnDisplayTextEventArgs(node, column, value, text);
                CustomColumnDisplayText(this, e);
                text = e.DisplayText ?? string.Empty;
            }
            return text;
        }

        internal ColumnInfo? GetColumnInfo(TreeListColumn column)
        {
            EnsureLayout();
            if (columnInfos.TryGetValue(column, out var ci)) return ci;
            var l = layout.FirstOrDefault(t => t.column == column);
            if (l.column == null) return null;
            ci = new ColumnInfo(column) { Bounds = new Rectangle(l.x, 0, l.width, HeaderHeight) };
            ci.CaptionRect = new Rectangle(l.x + 4, 0, Math.Max(0, l.width - 8), HeaderHeight);
            return ci;
        }

        internal void ExpandNode(TreeListNode node)
        {
            if (node.Expanded) return;
            var e = new BeforeExpandEventArgs(node);
            BeforeExpand?.Invoke(this, e);
            if (!e.CanExpand) return;
            node.SetExpanded(true);
            OnStructureChanged();
        }

        internal void CollapseNode(TreeListNode node)
        {
            if (!node.Expanded) return;
            node.SetExpanded(false);
            if (focusedNode != null && node.IsAncestorOf(focusedNode)) FocusedNode = node;
            OnStructureChanged();
        }
        #endregion

        #region helpers
        IEnumerable<TreeListNode> AllNodes() => Nodes.SelectMany(n => new[] { n }.Concat(Descendants(n)));

        static IEnumerable<TreeListNode> Descendants(TreeListNode node) => node.Nodes.SelectMany(n => new[] { n }.Concat(Descendants(n)));

        bool IsShown(TreeListNode node)
        {
            if (!node.Visible) return false;
            for (var p = node.ParentNode; p != null; p = p.ParentNode) if (!p.Visible || !p.Expanded) return false;
            return true;
        }

        void SetFocusedNodeCore(TreeListNode? value, bool makeVisible)
        {
            if (value == focusedNode) return;
            focusedNode = value;
            if (value != null && makeVisible)
            {
                for (var p = value.ParentNode; p != null; p = p.ParentNode) if (!p.Expanded) { p.SetExpanded(true); rowsDirty = true; }
                if (!OptionsSelection.MultiSelect) { Selection.BeginSelect(); Selection.Clear(); Selection.Add(value); Selection.EndSelect(); }
                if (updateCount == 0 && !InvokeRequired) MakeRowVisible(value);
            }
            else if (value == null && !OptionsSelection.MultiSelect) Selection.Clear();
            if (updateCount > 0 || InvokeRequired)
            {
                pendingFocusEvent = true;
            }
            else FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(value));
            SafeInvalidate();
        }

        void SafeInvalidate()
        {
            if (updateCount > 0 || IsDisposed) return;
            if (InvokeRequired)
            {
                if (IsHandleCreated) try { BeginInvoke(new Action(SafeInvalidate)); } catch (InvalidOperationException) { }
                return;
            }
            UpdateScrollBars();
            Invalidate();
        }

        List<TreeListColumn> VisibleColumns()
            => Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex < 0 ? int.MaxValue : c.VisibleIndex).ThenBy(c => c.AbsoluteIndex).ToList();

        TreeListColumn? TreeColumn
        {
            get
            {
                var cols = VisibleColumns();
                return treeViewColumn != null && cols.Contains(treeViewColumn) ? treeViewColumn : cols.FirstOrDefault();
            }
        }

        bool ShowHeader => OptionsView.ShowColumns && (ViewStyle != TreeListViewStyle.TreeView || Columns.Count(c => c.Visible) > 1);
        int HeaderHeight => ShowHeader ? Font.Height + 8 : 0;
        int DefaultRowHeight => Math.Max(Font.Height + 6, 18);
        int DataWidth => ClientSize.Width - (vScroll.Visible ? vScroll.Width : 0);
        int DataHeight => ClientSize.Height - HeaderHeight - (hScroll.Visible ? hScroll.Height : 0);

        void EnsureRows()
        {
            if (!rowsDirty) return;
            rowsDirty = false;
            rows.Clear();
            void Add(TreeListNodes nodes)
            {
                foreach (var n in nodes)
                {
                    if (!n.Visible) continue;
                    rows.Add(n);
                    if (n.Expanded) Add(n.Nodes);
                }
            }
            Add(Nodes);
            if (topRow > Math.Max(0, rows.Count - 1)) topRow = Math.Max(0, rows.Count - 1);
        }

        void EnsureLayout()
        {
            EnsureRows();
            if (!layoutDirty) return;
            layoutDirty = false;
            columnInfos.Clear();
            var cols = VisibleColumns();
            layout = new List<(TreeListColumn, int, int)>();
            int avail = Math.Max(0, ClientSize.Width - (vScroll.Visible ? vScroll.Width : 0));
            if (cols.Count == 0) return;
            int[] widths;
            if (OptionsView.AutoWidth || (ViewStyle == TreeListViewStyle.TreeView && cols.Count == 1))
            {
                int total = cols.Sum(c => Math.Max(c.Width, 1));
                widths = cols.Select(c => Math.Max(c.MinWidth, (int)((long)Math.Max(c.Width, 1) * avail / Math.Max(total, 1)))).ToArray();
                int diff = avail - widths.Sum();
                if (diff > 0) widths[widths.Length - 1] += diff;
            }
            else widths = cols.Select(c => c.Width).ToArray();
            int x = -hOffset;
            for (int i = 0; i < cols.Count; i++) { layout.Add((cols[i], x, widths[i])); x += widths[i]; }
        }

        int RowHeight(TreeListNode node)
        {
            if (CalcNodeHeight == null) return DefaultRowHeight;
            if (heightCache.TryGetValue(node, out var h)) return h;
            var e = new CalcNodeHeightEventArgs(node, DefaultRowHeight);
            CalcNodeHeight(this, e);
            h = Math.Max(4, e.NodeHeight);
            heightCache[node] = h;
            return h;
        }

        (TreeListNode? node, int top, int height) RowAt(int y)
        {
            EnsureRows();
            int top = HeaderHeight;
            for (int i = topRow; i < rows.Count && top < HeaderHeight + DataHeight; i++)
            {
                int h = RowHeight(rows[i]);
                if (y >= top && y < top + h) return (rows[i], top, h);
                top += h;
            }
            return (null, 0, 0);
        }

        int PageRows()
        {
            int avail = DataHeight, n = 0, used = 0;
            for (int i = topRow; i < rows.Count; i++)
            {
                used += RowHeight(rows[i]);
                if (used > avail) break;
                n++;
            }
            return Math.Max(1, n);
        }

        void UpdateScrollBars()
        {
            if (!IsHandleCreated || updateCount > 0) return;
            EnsureRows();
            int totalHeight = 0;
            foreach (var r in rows) { totalHeight += RowHeight(r); if (totalHeight > ClientSize.Height) break; }
            bool needV = totalHeight > ClientSize.Height - HeaderHeight;
            int colsWidth = Columns.Where(c => c.Visible).Sum(c => c.Width);
            bool needH = !OptionsView.AutoWidth && !(ViewStyle == TreeListViewStyle.TreeView && Columns.Count(c => c.Visible) == 1)
                && colsWidth > ClientSize.Width - (needV ? vScroll.Width : 0);
            if (needV != vScroll.Visible || needH != hScroll.Visible) layoutDirty = true;
            vScroll.Visible = needV;
            hScroll.Visible = needH;
            vScroll.SetBounds(ClientSize.Width - vScroll.Width, 0, vScroll.Width, ClientSize.Height - (needH ? hScroll.Height : 0));
            hScroll.SetBounds(0, ClientSize.Height - hScroll.Height, ClientSize.Width - (needV ? vScroll.Width : 0), hScroll.Height);
            if (needV)
            {
                int page = PageRows();
                vScroll.Minimum = 0;
                vScroll.Maximum = Math.Max(0, rows.Count - 1);
                vScroll.LargeChange = Math.Max(1, page);
                vScroll.SmallChange = 1;
                int maxTop = Math.Max(0, rows.Count - page);
                if (topRow > maxTop) topRow = maxTop;
                if (vScroll.Value != topRow) vScroll.Value = Math.Min(topRow, vScroll.Maximum);
            }
            else topRow = 0;
            if (needH)
            {
                hScroll.Minimum = 0;
                hScroll.Maximum = Math.Max(0, colsWidth - 1);
                hScroll.LargeChange = Math.Max(1, hScroll.Width);
                hScroll.SmallChange = 20;
                int maxOff = Math.Max(0, colsWidth - hScroll.Width);
                if (hOffset > maxOff) { hOffset = maxOff; layoutDirty = true; }
                if (hScroll.Value != hOffset) hScroll.Value = hOffset;
            }
            else if (hOffset != 0) { hOffset = 0; layoutDirty = true; }
        }

        void MakeRowVisible(TreeListNode node)
        {
            EnsureRows();
            int idx = rows.IndexOf(node);
            if (idx < 0) return;
            if (idx < topRow) topRow = idx;
            else
            {
                int used = 0;
                for (int i = topRow; i <= idx; i++) used += RowHeight(rows[i]);
                while (used > DataHeight && topRow < idx) { used -= RowHeight(rows[topRow]); topRow++; }
            }
            UpdateScrollBars();
        }

        int Slots(TreeListNode node) => node.Level + (OptionsView.ShowRoot ? 1 : 0);

        NodeCheckBoxStyle CheckStyle(TreeListNode node)
        {
            var s = node.ParentNode == null ? OptionsView.RootCheckBoxStyle : node.ParentNode.ChildrenCheckBoxStyle;
            if (s == NodeCheckBoxStyle.Default) s = OptionsView.ShowCheckBoxes ? NodeCheckBoxStyle.Check : NodeCheckBoxStyle.None;
            return s;
        }

        int ContentOffset(TreeListNode node) => Slots(node) * IndentWidth + (CheckStyle(node) == NodeCheckBoxStyle.Check ? CheckSize + 6 : 0) + 2;

        Rectangle ExpandButtonRect(TreeListNode node, int x, int top, int height)
        {
            int slots = Slots(node);
            if (slots == 0 || !node.HasChildren) return Rectangle.Empty;
            int cx = x + (slots - 1) * IndentWidth + IndentWidth / 2, cy = top + height / 2;
            return new Rectangle(cx - 5, cy - 5, 9, 9);
        }

        Rectangle CheckBoxRect(TreeListNode node, int x, int top, int height)
        {
            if (CheckStyle(node) != NodeCheckBoxStyle.Check) return Rectangle.Empty;
            return new Rectangle(x + Slots(node) * IndentWidth + 2, top + (height - CheckSize) / 2, CheckSize, CheckSize);
        }

        RepositoryItem? GetCellEditor(TreeListNode node, TreeListColumn column)
        {
            var item = column.ColumnEdit;
            if (CustomNodeCellEdit != null)
            {
                var e = new GetCustomNodeCellEditEventArgs(node, column, item);
                CustomNodeCellEdit(this, e);
                item = e.RepositoryItem;
            }
            return item;
        }
        #endregion

        #region painting
        protected override void OnPaint(PaintEventArgs e)
        {
            // While an update (possibly an unbound load on a worker thread) is open, the nodes are not read.
            if (updateCount > 0) { e.Graphics.Clear(BackColor); return; }
            EnsureLayout();
            var g = e.Graphics;
            using var cache = new GraphicsCache(e);
            g.Clear(BackColor);
            var tree = TreeColumn;
            int headerH = HeaderHeight, dataBottom = headerH + DataHeight, dataRight = DataWidth;
            var clipAll = new Rectangle(0, 0, dataRight, dataBottom);
            if (headerH > 0) PaintHeaders(cache, headerH, dataRight);
            bool gridLines = ViewStyle != TreeListViewStyle.TreeView;
            int top = headerH;
            for (int i = topRow; i < rows.Count && top < dataBottom; i++)
            {
                var node = rows[i];
                int h = RowHeight(node);
                bool focused = node == focusedNode, selected = node.IsSelected || focused;
                bool active = Focused || ContainsFocus;
                var rowRect = new Rectangle(0, top, dataRight, h);
                if (selected) using (var b = new SolidBrush(active ? SystemColors.Highlight : SystemColors.ControlLight)) g.FillRectangle(b, rowRect);
                Color defaultFore = selected && active ? SystemColors.HighlightText : ForeColor;
                foreach (var (col, x, w) in layout)
                {
                    if (x + w < 0 || x > dataRight) continue;
                    var cell = new Rectangle(x, top, w, h);
                    g.SetClip(Rectangle.Intersect(cell, clipAll));
                    var content = cell;
                    if (col == tree)
                    {
                        PaintTreePart(g, node, x, top, h, defaultFore);
                        int off = ContentOffset(node);
                        content = new Rectangle(x + off, top, Math.Max(0, w - off), h);
                    }
                    PaintCell(cache, node, col, content, defaultFore, selected);
                    g.ResetClip();
                    if (gridLines) using (var p = new Pen(SystemColors.ControlLight)) g.DrawLine(p, x + w - 1, top, x + w - 1, top + h - 1);
                }
                if (gridLines) using (var p = new Pen(SystemColors.ControlLight)) g.DrawLine(p, 0, top + h - 1, dataRight, top + h - 1);
                if (focused && Focused) ControlPaint.DrawFocusRectangle(g, rowRect);
                top += h;
            }
            if (vScroll.Visible && hScroll.Visible)
                g.FillRectangle(SystemBrushes.Control, vScroll.Left, hScroll.Top, vScroll.Width, hScroll.Height);
            base.OnPaint(e);
        }

        void PaintHeaders(GraphicsCache cache, int headerH, int dataRight)
        {
            var g = cache.Graphics;
            g.FillRectangle(SystemBrushes.Control, 0, 0, dataRight, headerH);
            headerPainter.Font = Font;
            columnInfos.Clear();
            foreach (var (col, x, w) in layout)
            {
                var ci = new ColumnInfo(col) { Bounds = new Rectangle(x, 0, w, headerH), Cache = cache };
                ci.CaptionRect = new Rectangle(x + 4, 0, Math.Max(0, w - 8), headerH);
                columnInfos[col] = ci;
                var appearance = new AppearanceObject();
                appearance.Assign(col.AppearanceHeader);
                headerPainter.Font = appearance.Options.UseFont ? appearance.Font : Font;
                g.SetClip(new Rectangle(x, 0, w, headerH));
                bool handled = false;
                if (CustomDrawColumnHeader != null)
                {
                    var e = new CustomDrawColumnHeaderEventArgs(cache, ci, headerPainter, appearance);
                    e.DefaultDrawAction = () => headerPainter.DrawObject(ci);
                    CustomDrawColumnHeader(this, e);
                    handled = e.Handled;
                }
                if (!handled) headerPainter.DrawObject(ci);
                g.ResetClip();
            }
        }

        void PaintTreePart(Graphics g, TreeListNode node, int x, int top, int h, Color fore)
        {
            var btn = ExpandButtonRect(node, x, top, h);
            if (!btn.IsEmpty)
            {
                g.FillRectangle(SystemBrushes.Window, btn);
                g.DrawRectangle(SystemPens.ControlDark, btn);
                int cy = btn.Top + btn.Height / 2, cx = btn.Left + btn.Width / 2;
                g.DrawLine(SystemPens.ControlText, btn.Left + 2, cy, btn.Right - 2, cy);
                if (!node.Expanded) g.DrawLine(SystemPens.ControlText, cx, btn.Top + 2, cx, btn.Bottom - 2);
            }
            var chk = CheckBoxRect(node, x, top, h);
            if (!chk.IsEmpty)
            {
                if (node.CheckState == CheckState.Indeterminate)
                    ControlPaint.DrawMixedCheckBox(g, chk, ButtonState.Checked);
                else
                    ControlPaint.DrawCheckBox(g, chk, node.Checked ? ButtonState.Checked : ButtonState.Normal);
            }
        }

        void PaintCell(GraphicsCache cache, TreeListNode node, TreeListColumn col, Rectangle bounds, Color defaultFore, bool selected)
        {
            var appearance = new AppearanceObject();
            appearance.Assign(col.AppearanceCell);
            NodeCellStyle?.Invoke(this, new GetCustomNodeCellStyleEventArgs(node, appearance));
            var editor = GetCellEditor(node, col);
            var text = GetDisplayText(node, col);
            var value = node.GetValue(col);
            void Draw() => DrawCellContent(cache.Graphics, appearance, editor, value, text, bounds, defaultFore, selected);
            if (CustomDrawNodeCell != null)
            {
                var e = new CustomDrawNodeCellEventArgs(cache, bounds, appearance, node, col, text, value);
                e.DefaultDrawAction = () => { text = e.CellText; Draw(); };
                CustomDrawNodeCell(this, e);
                if (e.Handled) return;
                text = e.CellText;
            }
            Draw();
        }

        void DrawCellContent(Graphics g, AppearanceObject appearance, RepositoryItem? editor, object? value, string text, Rectangle bounds, Color defaultFore, bool selected)
        {
            if (!selected && appearance.Options.UseBackColor && !appearance.BackColor.IsEmpty)
                using (var b = new SolidBrush(appearance.BackColor)) g.FillRectangle(b, bounds);
            var fore = appearance.Options.UseForeColor && !appearance.ForeColor.IsEmpty && !selected ? appearance.ForeColor : defaultFore;
            var font = appearance.Options.UseFont || appearance.FontStyleDelta != FontStyle.Regular ? (appearance.Options.UseFont ? appearance.Font : DeltaFont(appearance.FontStyleDelta)) : Font;
            var textRect = Rectangle.Inflate(bounds, -3, 0);
            if (editor is DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ce)
            {
                var glyph = new Rectangle(bounds.Left + 3, bounds.Top + (bounds.Height - CheckSize) / 2, CheckSize, CheckSize);
                if (ce.GlyphAlignment == HorzAlignment.Center && string.IsNullOrEmpty(ce.Caption)) glyph.X = bounds.Left + (bounds.Width - CheckSize) / 2;
                var state = ce.Enabled && !ce.ReadOnly ? ButtonState.Normal : ButtonState.Inactive;
                if (value == null && ce.AllowGrayed) ControlPaint.DrawMixedCheckBox(g, glyph, ButtonState.Checked | state);
                else ControlPaint.DrawCheckBox(g, glyph, (value is true ? ButtonState.Checked : ButtonState.Normal) | state);
                if (!string.IsNullOrEmpty(ce.Caption))
                    TextRenderer.DrawText(g, ce.Caption, font, new Rectangle(glyph.Right + 4, bounds.Top, Math.Max(0, bounds.Right - glyph.Right - 4), bounds.Height),
                        ce.Enabled ? fore : SystemColors.GrayText, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                return;
            }
            bool html = editor is DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit me && me.AllowHtmlDraw == DefaultBoolean.True;
            bool multiLine = editor is DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit;
            if (html) text = HtmlText.Strip(text);
            var flags = TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis
                | (appearance.TextOptions.HAlignment switch { HorzAlignment.Far => TextFormatFlags.Right, HorzAlignment.Center => TextFormatFlags.HorizontalCenter, _ => TextFormatFlags.Left })
                | (multiLine ? TextFormatFlags.WordBreak | TextFormatFlags.VerticalCenter : TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            TextRenderer.DrawText(g, text, font, textRect, fore, flags);
        }

        readonly Dictionary<FontStyle, Font> deltaFonts = new Dictionary<FontStyle, Font>();
        Font DeltaFont(FontStyle delta)
        {
            if (!deltaFonts.TryGetValue(delta, out var f) || f.FontFamily.Name != Font.FontFamily.Name || f.Size != Font.Size)
                deltaFonts[delta] = f = new Font(Font, Font.Style | delta);
            return f;
        }
        #endregion

        #region input
        protected override void OnResize(EventArgs e)
        {
            layoutDirty = true;
            UpdateScrollBars();
            base.OnResize(e);
        }

        protected override void OnFontChanged(EventArgs e) { OnLayoutChanged(); base.OnFontChanged(e); }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            UpdateScrollBars();
        }

        protected override void OnGotFocus(EventArgs e) { Invalidate(); base.OnGotFocus(e); }
        protected override void OnLostFocus(EventArgs e) { Invalidate(); base.OnLostFocus(e); }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (vScroll.Visible)
            {
                int v = Math.Max(0, Math.Min(vScroll.Maximum - vScroll.LargeChange + 1, vScroll.Value - Math.Sign(e.Delta) * 3));
                vScroll.Value = Math.Max(0, v);
            }
            base.OnMouseWheel(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (!Focused) Focus();
            var hit = CalcHitInfo(e.Location);
            mouseDownPoint = e.Location;
            mouseDownNode = null;
            mouseDownKeepSelection = false;
            if (e.Button == MouseButtons.Left && hit.HitInfoType == HitInfoType.ColumnEdge && hit.Column != null)
            {
                resizeColumn = hit.Column;
                resizeStartX = e.X;
                resizeStartWidth = layout.FirstOrDefault(t => t.column == hit.Column).width;
            }
            else if (hit.Node != null)
            {
                var node = hit.Node;
                if (e.Button == MouseButtons.Left)
                {
                    if (hit.HitInfoType == HitInfoType.Button) { node.Expanded = !node.Expanded; base.OnMouseDown(e); return; }
                    ClickSelect(node);
                    if (hit.Column != null && hit.Column.OptionsColumn.AllowFocus) focusedColumn = hit.Column;
                    if (hit.HitInfoType == HitInfoType.NodeCheckBox) ToggleNodeCheck(node);
                    else if (hit.HitInfoType == HitInfoType.Cell && hit.Column != null) TryToggleCellCheck(node, hit.Column);
                }
                else if (e.Button == MouseButtons.Right && OptionsSelection.SelectNodesOnRightClick && !node.IsSelected)
                {
                    Selection.BeginSelect(); Selection.Clear(); Selection.EndSelect();
                    FocusedNode = node;
                    if (OptionsSelection.MultiSelect) Selection.Add(node);
                }
            }
            Invalidate();
            base.OnMouseDown(e);
        }

        void ClickSelect(TreeListNode node)
        {
            bool multi = OptionsSelection.MultiSelect;
            var mods = ModifierKeys;
            if (multi && (mods & Keys.Control) != 0)
            {
                if (node.IsSelected) Selection.Remove(node); else Selection.Add(node);
                selectionAnchor = node;
                FocusedNode = node;
            }
            else if (multi && (mods & Keys.Shift) != 0 && selectionAnchor != null)
            {
                EnsureRows();
                int a = rows.IndexOf(selectionAnchor), b = rows.IndexOf(node);
                if (a < 0) a = b;
                Selection.BeginSelect();
                Selection.Clear();
                for (int i = Math.Min(a, b); i <= Math.Max(a, b); i++) Selection.Add(rows[i]);
                Selection.EndSelect();
                FocusedNode = node;
            }
            else if (multi && node.IsSelected && OptionsSelection.KeepSelectedOnClick && Selection.Count > 1)
            {
                mouseDownNode = node;
                mouseDownKeepSelection = true;
                FocusedNode = node;
            }
            else
            {
                FocusedNode = node;
                if (multi) { Selection.BeginSelect(); Selection.Clear(); Selection.Add(node); Selection.EndSelect(); }
                selectionAnchor = node;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (resizeColumn != null)
            {
                resizeColumn.Width = Math.Max(resizeColumn.MinWidth, resizeStartWidth + e.X - resizeStartX);
                if (OptionsView.AutoWidth) layoutDirty = true;
            }
            else
            {
                var hit = CalcHitInfo(e.Location);
                Cursor = hit.HitInfoType == HitInfoType.ColumnEdge ? Cursors.VSplit : Cursors.Default;
                var col = hit.HitInfoType == HitInfoType.Column ? hit.Column : null;
                if (col != tipColumn)
                {
                    tipColumn = col;
                    if (string.IsNullOrEmpty(col?.ToolTip)) headerToolTip.Hide(this);
                    else headerToolTip.Show(HtmlText.Strip(col!.ToolTip), this, e.X + 12, e.Y + 20, 15000);
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            tipColumn = null;
            headerToolTip.Hide(this);
            base.OnMouseLeave(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (resizeColumn != null) { resizeColumn = null; base.OnMouseUp(e); return; }
            if (e.Button == MouseButtons.Left && mouseDownKeepSelection && mouseDownNode != null
                && Math.Abs(e.X - mouseDownPoint.X) < SystemInformation.DragSize.Width && Math.Abs(e.Y - mouseDownPoint.Y) < SystemInformation.DragSize.Height)
            {
                Selection.BeginSelect(); Selection.Clear(); Selection.Add(mouseDownNode); Selection.EndSelect();
                selectionAnchor = mouseDownNode;
            }
            mouseDownKeepSelection = false;
            mouseDownNode = null;
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right) ShowMenu(e.Location);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            var hit = CalcHitInfo(e.Location);
            if (e.Button == MouseButtons.Left && OptionsBehavior.AllowExpandOnDblClick && hit.Node != null
                && hit.HitInfoType is HitInfoType.Cell or HitInfoType.RowIndent && hit.Node.HasChildren)
                hit.Node.Expanded = !hit.Node.Expanded;
            else if (e.Button == MouseButtons.Left && hit.HitInfoType == HitInfoType.ColumnEdge && hit.Column != null)
                FitColumn(hit.Column);
            base.OnMouseDoubleClick(e);
        }

        internal void FitColumn(TreeListColumn col)
        {
            using var g = CreateGraphics();
            int w = TextRenderer.MeasureText(g, HtmlText.Strip(col.Caption), Font).Width + 12;
            EnsureRows();
            foreach (var n in rows) w = Math.Max(w, TextRenderer.MeasureText(g, GetDisplayText(n, col), Font).Width + 10 + (col == TreeColumn ? ContentOffset(n) : 0));
            col.Width = w;
        }

        void ShowMenu(Point p)
        {
            if (PopupMenuShowing == null) return;
            var hit = CalcHitInfo(p);
            var menu = new TreeListMenu(this);
            PopupMenuShowing(this, new PopupMenuShowingEventArgs(menu, hit));
            if (menu.Items.Count > 0) menu.ShowPopup(this, p);
        }

        void ToggleNodeCheck(TreeListNode node)
        {
            var prev = node.CheckState;
            var e = new CheckNodeEventArgs(node, prev, prev == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked);
            BeforeCheckNode?.Invoke(this, e);
            if (!e.CanCheck) return;
            node.CheckState = e.State;
            AfterCheckNode?.Invoke(this, new NodeEventArgs(node));
            Invalidate();
        }

        void TryToggleCellCheck(TreeListNode node, TreeListColumn column)
        {
            if (!OptionsBehavior.Editable || OptionsBehavior.ReadOnly || !column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly) return;
            if (GetCellEditor(node, column) is not DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit ce || ce.ReadOnly || !ce.Enabled) return;
            focusedColumn = column;
            var cancel = new CancelEventArgs();
            ShowingEditor?.Invoke(this, cancel);
            if (cancel.Cancel) return;
            object? newValue = node.GetValue(column) is true ? false : true;
            CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(node, column, newValue));
            node.SetValue(column, newValue);
            Invalidate();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right: case Keys.Home: case Keys.End: case Keys.PageUp: case Keys.PageDown:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled) return;
            EnsureRows();
            int idx = focusedNode != null ? rows.IndexOf(focusedNode) : -1;
            TreeListNode? target = null;
            switch (e.KeyCode)
            {
                case Keys.Up: target = idx > 0 ? rows[idx - 1] : rows.FirstOrDefault(); break;
                case Keys.Down: target = idx + 1 < rows.Count ? rows[idx + 1] : rows.LastOrDefault(); break;
                case Keys.Home: target = rows.FirstOrDefault(); break;
                case Keys.End: target = rows.LastOrDefault(); break;
                case Keys.PageUp: if (rows.Count > 0) target = rows[Math.Max(0, idx - PageRows())]; break;
                case Keys.PageDown: if (rows.Count > 0) target = rows[Math.Min(rows.Count - 1, Math.Max(0, idx) + PageRows())]; break;
                case Keys.Left:
                    if (focusedNode != null) { if (focusedNode.Expanded) focusedNode.Expanded = false; else target = focusedNode.ParentNode; }
                    break;
                case Keys.Right:
                    if (focusedNode != null) { if (!focusedNode.Expanded && focusedNode.HasChildren) focusedNode.Expanded = true; else if (focusedNode.Expanded && focusedNode.Nodes.Count > 0) target = focusedNode.Nodes.FirstOrDefault(n => n.Visible); }
                    break;
                case Keys.Space:
                    if (focusedNode != null)
                    {
                        if (CheckStyle(focusedNode) == NodeCheckBoxStyle.Check) ToggleNodeCheck(focusedNode);
                        else if (FocusedColumn != null) TryToggleCellCheck(focusedNode, FocusedColumn);
                    }
                    e.Handled = true;
                    break;
                case Keys.C:
                    if (e.Control && OptionsClipboard.AllowCopy != DefaultBoolean.False) { CopyToClipboard(); e.Handled = true; }
                    break;
                case Keys.A:
                    if (e.Control && OptionsSelection.MultiSelect) { SelectAll(); e.Handled = true; }
                    break;
            }
            if (target != null)
            {
                if (OptionsSelection.MultiSelect && e.Shift && selectionAnchor != null)
                {
                    int a = rows.IndexOf(selectionAnchor), b = rows.IndexOf(target);
                    Selection.BeginSelect(); Selection.Clear();
                    for (int i = Math.Min(a, b); i <= Math.Max(a, b) && i >= 0; i++) Selection.Add(rows[i]);
                    Selection.EndSelect();
                    FocusedNode = target;
                }
                else
                {
                    FocusedNode = target;
                    if (OptionsSelection.MultiSelect) { Selection.BeginSelect(); Selection.Clear(); Selection.Add(target); Selection.EndSelect(); selectionAnchor = target; }
                }
                e.Handled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                headerToolTip.Dispose();
                foreach (var f in deltaFonts.Values) f.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
