// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections;
using System.ComponentModel;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowFilterPanelMode { Default, ShowAlways, Never }

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        internal CustomColumnDisplayTextEventArgs(GridColumn column, object? value, string displayText, int listSourceRowIndex)
        {
            Column = column; Value = value; DisplayText = displayText; ListSourceRowIndex = listSourceRowIndex;
        }

        public GridColumn Column { get; }
        public object? Value { get; }
        public string DisplayText { get; set; }
        public int ListSourceRowIndex { get; }
    }

    /// <summary>Data for drawing a part of a view; Handled stops the default drawing.</summary>
    public class CustomDrawEventArgs : EventArgs
    {
        internal CustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance)
        {
            Cache = cache; Bounds = bounds; Appearance = appearance;
        }

        public GraphicsCache Cache { get; }
        public Graphics Graphics => Cache.Graphics;
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
        public bool Handled { get; set; }
    }

    public delegate void CustomDrawEventHandler(object sender, CustomDrawEventArgs e);

    public class RowCellCustomDrawEventArgs : CustomDrawEventArgs
    {
        internal RowCellCustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, int rowHandle, GridColumn column, object? cellValue, string displayText, object cell)
            : base(cache, bounds, appearance)
        {
            RowHandle = rowHandle; Column = column; CellValue = cellValue; DisplayText = displayText; Cell = cell;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object? CellValue { get; }
        public string DisplayText { get; set; }
        public object Cell { get; }
    }

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
        {
            PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle;
        }

        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class FocusedColumnChangedEventArgs : EventArgs
    {
        public FocusedColumnChangedEventArgs(GridColumn? prevFocusedColumn, GridColumn? focusedColumn)
        {
            PrevFocusedColumn = prevFocusedColumn; FocusedColumn = focusedColumn;
        }

        public GridColumn? PrevFocusedColumn { get; }
        public GridColumn? FocusedColumn { get; }
    }

    public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);

    /// <summary>A way of showing a grid control's data.</summary>
    public abstract class BaseView : Component, ISupportInitialize
    {
        GridControl? gridControl;
        int initCount;

        public string? Name { get; set; }

        public GridControl? GridControl
        {
            get => gridControl;
            set
            {
                if (ReferenceEquals(gridControl, value)) return;
                gridControl = value;
                if (value != null && !ReferenceEquals(value.MainView, this)) value.MainView = this;
                OnDataSourceChanged();
            }
        }

        internal bool Initializing => initCount > 0;

        void ISupportInitialize.BeginInit() => initCount++;

        void ISupportInitialize.EndInit()
        {
            if (initCount > 0) initCount--;
            if (initCount == 0) OnDataSourceChanged();
        }

        /// <summary>Re-reads the grid control's data source.</summary>
        internal abstract void OnDataSourceChanged();

        internal abstract void Draw(Graphics g, Rectangle bounds);

        internal virtual void Invalidate() => gridControl?.Invalidate();
    }

    /// <summary>
    /// Columns over the rows of an IList (ITypedList gives the fields; rows are read by index):
    /// auto filter texts and the find text filter rows by their display texts, sort and group
    /// columns order them. Row handles 0..RowCount-1 are the shown data rows in display order;
    /// group rows have negative handles.
    /// </summary>
    public abstract class ColumnView : BaseView
    {
        internal const int InvalidRowHandle = int.MinValue;

        internal sealed class ViewRow
        {
            public bool IsGroup;
            public int ListIndex = -1;
            public int Handle;
            public int Level;
            public string Key = string.Empty;
            public string Text = string.Empty;
            public int DataRowCount;
        }

        IList? list;
        PropertyDescriptorCollection? properties;
        List<ViewRow>? displayRows;
        int[] dataOrder = Array.Empty<int>();
        int[] handleByListIndex = Array.Empty<int>();
        readonly Dictionary<string, bool> expandedGroups = new Dictionary<string, bool>();
        int updates;
        int focusedHandle = InvalidRowHandle;
        int focusedListIndex = -1;
        GridColumn? focusedColumn;
        string findText = string.Empty;
        readonly Dictionary<GridColumn, string> autoFilters = new Dictionary<GridColumn, string>();

        protected ColumnView()
        {
            Columns = new GridColumnCollection(this);
        }

        public GridColumnCollection Columns { get; }
        internal List<GridColumn> VisibleColumns { get; } = new List<GridColumn>();

        public event EventHandler<CustomColumnDisplayTextEventArgs>? CustomColumnDisplayText;
        public event FocusedRowChangedEventHandler? FocusedRowChanged;
        public event FocusedColumnChangedEventHandler? FocusedColumnChanged;
        public event EventHandler? ColumnFilterChanged;

        internal IList? List => list;
        internal abstract bool AutoPopulateColumns { get; }
        internal abstract bool FindFilters { get; }

        #region data source and columns

        internal override void OnDataSourceChanged()
        {
            if (Initializing) return;
            object? source = GridControl?.DataSource;
            if (source is IListSource ls) source = ls.GetList();
            list = source as IList;
            properties = list is ITypedList typed ? typed.GetItemProperties(null)
                : list != null && list.Count > 0 && list[0] != null ? TypeDescriptor.GetProperties(list[0]!)
                : null;
            if (list != null && AutoPopulateColumns && Columns.Count == 0) PopulateColumns(list);
            BindColumns();
            OnDataLayoutChanged();
        }

        /// <summary>Creates a column for each field of <paramref name="dataSource"/>.</summary>
        public void PopulateColumns(object dataSource)
        {
            var source = dataSource is IListSource ls ? ls.GetList() : dataSource as IList;
            var props = source is ITypedList typed ? typed.GetItemProperties(null)
                : source != null && source.Count > 0 && source[0] != null ? TypeDescriptor.GetProperties(source[0]!) : null;
            if (props == null) return;
            BeginUpdateCore();
            Columns.Clear();
            foreach (PropertyDescriptor p in props)
            {
                var column = new GridColumn { FieldName = p.Name, Descriptor = p };
                if (!string.IsNullOrEmpty(p.DisplayName) && p.DisplayName != p.Name) column.Caption = p.DisplayName;
                Columns.Add(column);
                column.Visible = true;
            }
            EndUpdateCore();
        }

        void BindColumns()
        {
            foreach (var c in Columns)
                c.Descriptor = properties?.Find(c.FieldName, false);
        }

        internal void OnColumnAdded(GridColumn column)
        {
            column.Descriptor = properties?.Find(column.FieldName, false);
            OnColumnChanged(true);
        }

        internal void OnColumnRemoved(GridColumn column)
        {
            VisibleColumns.Remove(column);
            autoFilters.Remove(column);
            if (ReferenceEquals(focusedColumn, column)) SetFocusedColumn(VisibleColumns.FirstOrDefault());
            OnColumnChanged(true);
            if (column.SortIndex >= 0 || column.GroupIndex >= 0) OnDataLayoutChanged();
        }

        internal void SetVisibleIndex(GridColumn column, int index)
        {
            VisibleColumns.Remove(column);
            if (index >= 0) VisibleColumns.Insert(Math.Min(index, VisibleColumns.Count), column);
            if (focusedColumn == null || !VisibleColumns.Contains(focusedColumn)) SetFocusedColumn(VisibleColumns.FirstOrDefault());
            OnColumnChanged(true);
            if (findText.Length > 0) OnDataLayoutChanged();
        }

        internal int NextSortIndex() => Columns.Select(c => c.SortIndex).DefaultIfEmpty(-1).Max() + 1;

        /// <summary>A column's size, caption or visibility changed.</summary>
        internal virtual void OnColumnChanged(bool structure) => Invalidate();

        #endregion

        #region values and texts

        internal object? GetListValue(int listIndex, GridColumn column)
        {
            if (list == null || column.Descriptor == null || listIndex < 0 || listIndex >= list.Count) return null;
            return column.Descriptor.GetValue(list[listIndex]);
        }

        internal string GetListDisplayText(int listIndex, GridColumn column, object? value)
        {
            string text = column.DisplayFormat.Format(value);
            var handler = CustomColumnDisplayText;
            if (handler != null)
            {
                var e = new CustomColumnDisplayTextEventArgs(column, value, text, listIndex);
                handler(this, e);
                text = e.DisplayText ?? string.Empty;
            }
            return text;
        }

        internal string GetListDisplayText(int listIndex, GridColumn column) => GetListDisplayText(listIndex, column, GetListValue(listIndex, column));

        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            int listIndex = GetDataSourceRowIndex(rowHandle);
            return listIndex < 0 ? string.Empty : GetListDisplayText(listIndex, column);
        }

        #endregion

        #region rows

        /// <summary>The number of shown data rows (group rows are not counted).</summary>
        public int RowCount { get { EnsureRows(); return dataOrder.Length; } }

        /// <summary>The handle of the data row at <paramref name="visibleIndex"/> among the shown data rows.</summary>
        public int GetVisibleRowHandle(int visibleIndex) => visibleIndex >= 0 && visibleIndex < RowCount ? visibleIndex : InvalidRowHandle;

        public int GetDataSourceRowIndex(int rowHandle)
        {
            EnsureRows();
            return rowHandle >= 0 && rowHandle < dataOrder.Length ? dataOrder[rowHandle] : -1;
        }

        public int GetRowHandle(int dataSourceIndex)
        {
            EnsureRows();
            return dataSourceIndex >= 0 && dataSourceIndex < handleByListIndex.Length ? handleByListIndex[dataSourceIndex] : InvalidRowHandle;
        }

        public int GetFocusedDataSourceRowIndex() => GetDataSourceRowIndex(FocusedRowHandle);

        internal List<ViewRow> DisplayRows { get { EnsureRows(); return displayRows!; } }

        internal bool IsGroupRow(int rowHandle) => rowHandle < 0 && rowHandle != InvalidRowHandle;

        /// <summary>Rows must be rebuilt: the data, a filter, a sort or a grouping changed.</summary>
        internal void OnDataLayoutChanged()
        {
            displayRows = null;
            if (updates == 0) { EnsureRows(); Invalidate(); }
        }

        internal void BeginUpdateCore() => updates++;

        internal void EndUpdateCore()
        {
            if (updates > 0) updates--;
            if (updates == 0) { if (displayRows == null) EnsureRows(); OnColumnChanged(true); Invalidate(); }
        }

        void EnsureRows()
        {
            if (displayRows != null) return;
            var rows = new List<ViewRow>();
            int count = list?.Count ?? 0;
            var candidates = new List<int>(count);
            var filters = autoFilters.Where(f => f.Value.Length > 0 && Columns.Contains(f.Key)).ToList();
            var terms = FindFilters ? FindTerms() : Array.Empty<string>();
            var searchColumns = VisibleColumns.ToList();
            for (int i = 0; i < count; i++)
            {
                bool keep = true;
                foreach (var f in filters)
                    if (GetListDisplayText(i, f.Key).IndexOf(f.Value, StringComparison.CurrentCultureIgnoreCase) < 0) { keep = false; break; }
                if (keep && terms.Length > 0)
                {
                    var texts = searchColumns.Select(c => GetListDisplayText(i, c)).ToList();
                    keep = terms.All(t => texts.Any(x => x.IndexOf(t, StringComparison.CurrentCultureIgnoreCase) >= 0));
                }
                if (keep) candidates.Add(i);
            }

            var groupColumns = Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList();
            var sortColumns = groupColumns.Concat(Columns.Where(c => c.GroupIndex < 0 && c.SortOrder != ColumnSortOrder.None).OrderBy(c => c.SortIndex)).ToList();
            if (sortColumns.Count > 0)
            {
                var keys = sortColumns.Select(c => candidates.ToDictionary(i => i, i => GetListValue(i, c))).ToList();
                candidates.Sort((a, b) =>
                {
                    for (int k = 0; k < sortColumns.Count; k++)
                    {
                        int r = CompareValues(keys[k][a], keys[k][b]);
                        if (r != 0) return sortColumns[k].SortOrder == ColumnSortOrder.Descending ? -r : r;
                    }
                    return a.CompareTo(b);
                });
            }

            int groupHandle = -1;
            var order = new List<int>(candidates.Count);
            void AddRows(List<int> items, int level, string keyPrefix, bool shown)
            {
                if (level >= groupColumns.Count)
                {
                    foreach (var i in items)
                    {
                        if (shown) rows.Add(new ViewRow { ListIndex = i, Handle = order.Count, Level = level });
                        order.Add(i);
                    }
                    return;
                }
                var column = groupColumns[level];
                foreach (var group in items.GroupBy(i => GetListValue(i, column)).ToList())
                {
                    var members = group.ToList();
                    string text = GetListDisplayText(members[0], column, group.Key);
                    string key = keyPrefix + "\u0001" + text;
                    bool expanded = expandedGroups.TryGetValue(key, out var e) && e;
                    if (shown) rows.Add(new ViewRow { IsGroup = true, Handle = groupHandle, Level = level, Key = key, Text = $"{column.Caption}: {text} ({members.Count})", DataRowCount = members.Count });
                    groupHandle--;
                    AddRows(members, level + 1, key, shown && expanded);
                }
            }
            AddRows(candidates, 0, string.Empty, true);

            displayRows = rows;
            dataOrder = order.ToArray();
            handleByListIndex = Enumerable.Repeat(InvalidRowHandle, count).ToArray();
            for (int h = 0; h < dataOrder.Length; h++) handleByListIndex[dataOrder[h]] = h;

            // The focus stays on the same data row when it is still shown; otherwise the first row.
            int newHandle = focusedListIndex >= 0 && focusedListIndex < count && handleByListIndex[focusedListIndex] >= 0 ? handleByListIndex[focusedListIndex]
                : IsGroupRow(focusedHandle) && rows.Any(r => r.Handle == focusedHandle) ? focusedHandle
                : rows.Count > 0 ? rows[0].Handle : InvalidRowHandle;
            SetFocusedRowCore(newHandle);
        }

        static int CompareValues(object? a, object? b)
        {
            if (a == null || a is DBNull) return b == null || b is DBNull ? 0 : -1;
            if (b == null || b is DBNull) return 1;
            if (a is IComparable ca && a.GetType() == b.GetType()) return ca.CompareTo(b);
            if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
            return string.Compare(Convert.ToString(a), Convert.ToString(b), StringComparison.CurrentCulture);
        }

        static bool IsNumber(object o) => o is sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal;

        internal void SetGroupExpanded(ViewRow group, bool expanded)
        {
            expandedGroups[group.Key] = expanded;
            OnDataLayoutChanged();
        }

        public void ExpandAllGroups()
        {
            // Every group key of the current grouping, at every level.
            var groupColumns = Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList();
            if (groupColumns.Count == 0 || list == null) return;
            for (int i = 0; i < list.Count; i++)
            {
                string key = string.Empty;
                foreach (var c in groupColumns)
                {
                    key += "\u0001" + GetListDisplayText(i, c);
                    expandedGroups[key] = true;
                }
            }
            OnDataLayoutChanged();
        }

        public void ClearSorting()
        {
            BeginUpdateCore();
            foreach (var c in Columns.Where(c => c.GroupIndex < 0)) c.SortOrder = ColumnSortOrder.None;
            OnDataLayoutChanged();
            EndUpdateCore();
        }

        #endregion

        #region filters

        internal string FindText => findText;

        internal void RaiseColumnFilterChanged() => ColumnFilterChanged?.Invoke(this, EventArgs.Empty);

        internal string[] FindTerms() => findText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        internal void SetFindText(string text)
        {
            text ??= string.Empty;
            if (text == findText) return;
            findText = text;
            if (FindFilters) { OnDataLayoutChanged(); ColumnFilterChanged?.Invoke(this, EventArgs.Empty); }
            else Invalidate();
        }

        internal string GetAutoFilterText(GridColumn column) => autoFilters.TryGetValue(column, out var t) ? t : string.Empty;

        internal void SetAutoFilterText(GridColumn column, string text)
        {
            text ??= string.Empty;
            if (GetAutoFilterText(column) == text) return;
            if (text.Length == 0) autoFilters.Remove(column); else autoFilters[column] = text;
            OnDataLayoutChanged();
            ColumnFilterChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The column filters as text, e.g. <c>Contains([NAME], 'abc')</c>; setting an empty string clears them.</summary>
        public string ActiveFilterString
        {
            get => string.Join(" And ", autoFilters.Where(f => f.Value.Length > 0).Select(f => $"Contains([{f.Key.FieldName}], '{f.Value.Replace("'", "''")}')"));
            // In this stub, a non-empty value is ignored and only an empty one clears the auto
            // filters. DevExpress instead parses a non-empty string as filter criteria and applies
            // it.
            set
            {
                if (string.IsNullOrEmpty(value) && autoFilters.Count > 0)
                {
                    autoFilters.Clear();
                    OnDataLayoutChanged();
                    ColumnFilterChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region focus

        public int FocusedRowHandle
        {
            get { EnsureRows(); return focusedHandle; }
            set
            {
                EnsureRows();
                bool valid = value >= 0 ? value < dataOrder.Length : displayRows!.Any(r => r.IsGroup && r.Handle == value);
                if (valid) SetFocusedRowCore(value);
            }
        }

        void SetFocusedRowCore(int handle)
        {
            focusedListIndex = handle >= 0 && handle < dataOrder.Length ? dataOrder[handle] : -1;
            if (focusedHandle == handle) return;
            int previous = focusedHandle;
            focusedHandle = handle;
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(previous, handle));
            Invalidate();
        }

        public GridColumn? FocusedColumn
        {
            get => focusedColumn;
            set => SetFocusedColumn(value);
        }

        void SetFocusedColumn(GridColumn? column)
        {
            if (ReferenceEquals(focusedColumn, column)) return;
            var previous = focusedColumn;
            focusedColumn = column;
            FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(previous, column));
            Invalidate();
        }

        #endregion
    }
}
