// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections;
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList.Nodes
{
    /// <summary>A row of a <see cref="TreeList"/>: its cell values (by column AbsoluteIndex), tag, check state and children.</summary>
    public partial class TreeListNode
    {
        object?[] values;
        bool visible = true, expanded, selected;
        bool? hasChildren;
        CheckState checkState;

        internal TreeListNode(TreeList treeList, TreeListNodes owner, object?[] values)
        {
            TreeList = treeList;
            Owner = owner;
            this.values = values;
            Nodes = new TreeListNodes(treeList, this);
            Id = treeList.NextNodeId();
        }

        internal TreeList TreeList { get; }
        internal TreeListNodes Owner { get; set; }
        public TreeListNodes Nodes { get; }
        public TreeListNode? ParentNode => Owner.ParentNode;
        internal int Id { get; }
        public object? Tag { get; set; }

        internal int Level
        {
            get { int l = 0; for (var p = ParentNode; p != null; p = p.ParentNode) l++; return l; }
        }

        /// <summary>Hidden nodes (and their children) are left out of the view; filtering sets this too.</summary>
        public bool Visible
        {
            get => visible;
            set { if (visible == value) return; visible = value; TreeList.OnStructureChanged(); }
        }

        public bool Expanded
        {
            get => expanded;
            set { if (value) TreeList.ExpandNode(this); else TreeList.CollapseNode(this); }
        }

        internal void SetExpanded(bool value) { expanded = value; }

        public void Expand() => Expanded = true;

        /// <summary>Whether the node shows an expand button; can be set before children are loaded.</summary>
        public bool HasChildren
        {
            get => hasChildren ?? Nodes.Count > 0;
            set { hasChildren = value; TreeList.OnStructureChanged(); }
        }

        public CheckState CheckState
        {
            get => checkState;
            set { if (checkState == value) return; checkState = value; TreeList.InvalidateNodes(); }
        }

        public bool Checked
        {
            get => checkState == CheckState.Checked;
            set => CheckState = value ? CheckState.Checked : CheckState.Unchecked;
        }

        /// <summary>The check box style of this node's children.</summary>
        public NodeCheckBoxStyle ChildrenCheckBoxStyle { get; set; }

        public bool IsSelected => selected;
        internal void SetSelected(bool value) { selected = value; }

        public object? this[int columnIndex]
        {
            get => GetValue(columnIndex);
            set => SetValue(columnIndex, value);
        }

        internal object? GetValue(int columnIndex) => columnIndex >= 0 && columnIndex < values.Length ? values[columnIndex] : null;
        internal object? GetValue(TreeListColumn column) => GetValue(column.AbsoluteIndex);

        internal void SetValue(int columnIndex, object? value)
        {
            if (columnIndex < 0) return;
            if (columnIndex >= values.Length) Array.Resize(ref values, columnIndex + 1);
            values[columnIndex] = value;
            TreeList.InvalidateNodes();
        }

        public void SetValue(TreeListColumn column, object? value) => SetValue(column.AbsoluteIndex, value);

        public void Remove() => Owner.Remove(this);

        internal bool IsAncestorOf(TreeListNode node)
        {
            for (var p = node.ParentNode; p != null; p = p.ParentNode) if (p == this) return true;
            return false;
        }
    }

    /// <summary>The child nodes of a node, or the root nodes of a tree list.</summary>
    public partial class TreeListNodes : IEnumerable<TreeListNode>
    {
        readonly List<TreeListNode> list = new List<TreeListNode>();

        internal TreeListNodes(TreeList treeList, TreeListNode? parentNode) { TreeList = treeList; ParentNode = parentNode; }

        internal TreeList TreeList { get; }
        internal TreeListNode? ParentNode { get; }
        public int Count => list.Count;
        internal TreeListNode this[int index] => list[index];

        /// <summary>Adds a node with one cell value per column.</summary>
        public TreeListNode Add(object?[] nodeData) => Insert(list.Count, nodeData);

        internal TreeListNode Insert(int index, object? nodeData)
        {
            var node = new TreeListNode(TreeList, this, TreeList.ToValues(nodeData));
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), node);
            TreeList.OnStructureChanged();
            return node;
        }

        internal void InsertExisting(int index, TreeListNode node)
        {
            node.Owner = this;
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), node);
            TreeList.OnStructureChanged();
        }

        public int IndexOf(TreeListNode? node) => node == null ? -1 : list.IndexOf(node);

        public void Remove(TreeListNode node)
        {
            if (!list.Remove(node)) return;
            TreeList.OnNodeRemoved(node);
        }

        internal void Detach(TreeListNode node) { list.Remove(node); }

        public void Clear()
        {
            if (list.Count == 0) return;
            var removed = list.ToArray();
            list.Clear();
            foreach (var n in removed) TreeList.OnNodeRemoved(n, false);
            TreeList.OnStructureChanged();
        }

        public IEnumerator<TreeListNode> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }
}
