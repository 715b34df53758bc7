// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Columns
{
    /// <summary>How a column turns values into text: FormatType.Numeric applies FormatString as a .NET format.</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = string.Empty;

        internal string Format(object? value)
        {
            if (value == null || value is DBNull) return string.Empty;
            if (FormatType != FormatType.None && !string.IsNullOrEmpty(FormatString))
            {
                try { return string.Format(CultureInfo.CurrentCulture, "{0:" + FormatString + "}", value); }
                catch (FormatException) { }
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
        }
    }

    public class OptionsColumnFilter
    {
        public bool ImmediateUpdateAutoFilter { get; set; } = true;
    }

    /// <summary>A grid column bound to a field of the data source.</summary>
    public class GridColumn
    {
        string? caption;
        int width = 75;
        ColumnSortOrder sortOrder;
        string? toolTip;

        public GridColumn() { }

        internal ColumnView? View { get; set; }
        internal PropertyDescriptor? Descriptor { get; set; }

        public string FieldName { get; set; } = string.Empty;
        public object? Tag { get; set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();

        public string Caption
        {
            get => caption ?? FieldName;
            set { caption = value; View?.OnColumnChanged(false); }
        }

        public string? ToolTip
        {
            get => toolTip;
            set => toolTip = value;
        }

        public int Width
        {
            get => width;
            set { width = Math.Max(10, value); View?.OnColumnChanged(false); }
        }

        /// <summary>The column's position in the view's columns.</summary>
        public int AbsoluteIndex => View?.Columns.IndexOf(this) ?? -1;

        public bool Visible
        {
            get => VisibleIndex >= 0;
            set
            {
                if (value == Visible) return;
                View?.SetVisibleIndex(this, value ? int.MaxValue : -1);
            }
        }

        /// <summary>The column's position among the shown columns; -1 hides it.</summary>
        public int VisibleIndex
        {
            get => View?.VisibleColumns.IndexOf(this) ?? -1;
            set => View?.SetVisibleIndex(this, value);
        }

        public ColumnSortOrder SortOrder
        {
            get => sortOrder;
            set
            {
                if (sortOrder == value) return;
                sortOrder = value;
                SortIndex = value == ColumnSortOrder.None ? -1 : (View?.NextSortIndex() ?? 0);
                View?.OnDataLayoutChanged();
            }
        }

        internal int SortIndex { get; set; } = -1;
        internal int GroupIndex { get; set; } = -1;

        /// <summary>Groups the view's rows by this column (after any columns already grouped).</summary>
        public void Group()
        {
            if (View == null || GroupIndex >= 0) return;
            GroupIndex = View.Columns.Count(c => c.GroupIndex >= 0);
            if (sortOrder == ColumnSortOrder.None) sortOrder = ColumnSortOrder.Ascending;
            View.OnDataLayoutChanged();
        }

        /// <summary>The width that shows the caption and the first rows' texts.</summary>
        public int GetBestWidth() => (View as Views.Grid.GridView)?.CalcBestWidth(this) ?? width;

        public override string ToString() => Caption;
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        readonly ColumnView view;

        internal GridColumnCollection(ColumnView view) { this.view = view; }

        protected override void InsertItem(int index, GridColumn item)
        {
            item.View = view;
            base.InsertItem(index, item);
            view.OnColumnAdded(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            view.OnColumnRemoved(item);
            item.View = null;
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            foreach (var item in items) { view.OnColumnRemoved(item); item.View = null; }
        }
    }
}
