// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraTreeList.Columns
{
    public partial class TreeListOptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public bool AllowMove { get; set; } = true;
        public bool AllowMoveToCustomizationForm { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool ReadOnly { get; set; }
    }

    public partial class TreeListOptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;
    }

    /// <summary>A column of a <see cref="TreeList"/>; its AbsoluteIndex is the index of its value in each node.</summary>
    public partial class TreeListColumn : Component
    {
        bool visible;
        int visibleIndex = -1, width = 75, minWidth = 20;
        string? caption;

        internal TreeList? TreeList { get; set; }
        public string? Name { get; set; }
        public string? FieldName { get; set; }
        public string? ToolTip { get; set; }
        public RepositoryItem? ColumnEdit { get; set; }
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
        public TreeListOptionsColumnFilter OptionsFilter { get; } = new TreeListOptionsColumnFilter();
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();

        public string Caption
        {
            get => caption ?? FieldName ?? Name ?? string.Empty;
            set { caption = value; TreeList?.OnLayoutChanged(); }
        }

        /// <summary>Sizes the column to its header and cell texts.</summary>
        public void BestFit() => TreeList?.FitColumn(this);

        /// <summary>The index of this column in its tree list's Columns (and of its value in each node).</summary>
        public int AbsoluteIndex => TreeList?.Columns.IndexOf(this) ?? -1;

        public bool Visible
        {
            get => visible;
            set
            {
                if (visible == value) return;
                visible = value;
                if (value && visibleIndex < 0) visibleIndex = TreeList?.Columns.NextVisibleIndex() ?? 0;
                if (!value) visibleIndex = -1;
                TreeList?.OnLayoutChanged();
            }
        }

        public int VisibleIndex
        {
            get => visibleIndex;
            set { visibleIndex = value; visible = value >= 0; TreeList?.OnLayoutChanged(); }
        }

        public int Width
        {
            get => width;
            set { width = Math.Max(value, minWidth); TreeList?.OnLayoutChanged(); }
        }

        public int MinWidth
        {
            get => minWidth;
            set { minWidth = value; if (width < value) width = value; TreeList?.OnLayoutChanged(); }
        }
    }

    public partial class TreeListColumnCollection : IEnumerable<TreeListColumn>
    {
        readonly List<TreeListColumn> list = new List<TreeListColumn>();
        readonly TreeList treeList;

        internal TreeListColumnCollection(TreeList treeList) { this.treeList = treeList; }

        public int Count => list.Count;
        public TreeListColumn this[int index] => list[index];

        /// <summary>Adds a new visible column and returns it.</summary>
        public TreeListColumn Add()
        {
            var col = new TreeListColumn();
            Add(col);
            col.Visible = true;
            return col;
        }

        /// <summary>Adds <paramref name="column"/> and returns its index.</summary>
        public int Add(TreeListColumn column)
        {
            column.TreeList = treeList;
            list.Add(column);
            if (column.Visible && column.VisibleIndex < 0) column.VisibleIndex = NextVisibleIndex();
            treeList.OnLayoutChanged();
            return list.Count - 1;
        }

        public void AddRange(TreeListColumn[] columns) { foreach (var c in columns) Add(c); }

        public void Clear()
        {
            foreach (var c in list) c.TreeList = null;
            list.Clear();
            treeList.OnLayoutChanged();
        }

        internal int IndexOf(TreeListColumn column) => list.IndexOf(column);

        internal int NextVisibleIndex() => list.Count == 0 ? 0 : list.Max(c => c.VisibleIndex) + 1;

        public IEnumerator<TreeListColumn> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }
}
