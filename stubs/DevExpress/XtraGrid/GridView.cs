// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Globalization;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    /// <summary>
    /// Imitates the DevExpress grid view on top of ColumnView: option classes, hit testing,
    /// hand-drawn headers, auto filter row, group rows and cells, cell selection by mouse and
    /// keyboard, a find panel and right-click menus, with GridControl supplying the bounds, scroll
    /// bars, find box and filter editor.
    /// </summary>
    public enum GridHitTest { None, Column, ColumnEdge, AutoFilterRowCell, RowCell, GroupRow, EmptyRow }

    /// <summary>What lies at a point of a grid view.</summary>
    public class GridHitInfo
    {
        internal GridHitInfo(GridHitTest hitTest, int rowHandle, GridColumn? column)
        {
            HitTest = hitTest; RowHandle = rowHandle; Column = column;
        }

        public GridHitTest HitTest { get; }
        public int RowHandle { get; }
        public GridColumn? Column { get; }
        public bool InColumn => HitTest is GridHitTest.Column or GridHitTest.ColumnEdge;
        public bool InRowCell => HitTest == GridHitTest.RowCell;
        public bool InDataRow => HitTest == GridHitTest.RowCell && RowHandle >= 0;
        internal bool InGroupRow => HitTest == GridHitTest.GroupRow;
    }

    /// <summary>A drawn cell: its bounds and the part that shows the value.</summary>
    public class GridCellInfo
    {
        internal GridCellInfo(int rowHandle, GridColumn column, Rectangle bounds)
        {
            RowHandle = rowHandle; Column = column; Bounds = bounds; CellValueRect = Rectangle.Inflate(bounds, -2, -1);
        }

        internal int RowHandle { get; }
        internal GridColumn Column { get; }
        internal Rectangle Bounds { get; }
        public Rectangle CellValueRect { get; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridMultiSelectMode { RowSelect, CellSelect }
    public enum GridBestFitMode { Default, Fast, Full }
    public enum GridMenuType { User, Summary, Column, Group, Row }

    public class GridOptionsBehavior
    {
        public DefaultBoolean AlignGroupSummaryInGroupRow { get; set; }
        public DefaultBoolean AllowAddRows { get; set; }
        public DefaultBoolean AllowDeleteRows { get; set; }
        public DefaultBoolean AllowFixedGroups { get; set; }
        public DefaultBoolean AllowGroupExpandAnimation { get; set; }
        public DefaultBoolean AllowPartialGroups { get; set; }
        public DefaultBoolean AllowSortAnimation { get; set; }
        public bool AllowValidationErrors { get; set; } = true;
        public bool AutoPopulateColumns { get; set; } = true;
        public bool AutoUpdateTotalSummary { get; set; } = true;
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
    }

    public class GridOptionsCustomization
    {
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public DefaultBoolean AllowMergedGrouping { get; set; }
        public bool AllowQuickHideColumns { get; set; } = true;
        public bool AllowSort { get; set; } = true;
    }

    public class ColumnViewOptionsFind
    {
        readonly Action changed;
        FindPanelBehavior behavior;
        internal ColumnViewOptionsFind(Action changed) { this.changed = changed; }

        public bool AllowFindPanel { get; set; } = true;

        public FindPanelBehavior Behavior
        {
            get => behavior;
            set { if (behavior == value) return; behavior = value; changed(); }
        }
    }

    public class GridOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
        public bool EnableGroupPanelMenu { get; set; } = true;
        public DefaultBoolean ShowAddNewSummaryItem { get; set; }
        public bool ShowDateTimeGroupIntervalItems { get; set; } = true;
        public bool ShowGroupSortSummaryItems { get; set; } = true;
        public DefaultBoolean ShowSummaryItemMode { get; set; }
    }

    public class GridOptionsSelection
    {
        public bool MultiSelect { get; set; }
        public GridMultiSelectMode MultiSelectMode { get; set; }
    }

    public class GridOptionsView
    {
        readonly GridView view;
        bool showAutoFilterRow;
        internal GridOptionsView(GridView view) { this.view = view; }

        public int BestFitMaxRowCount { get; set; } = -1;
        public GridBestFitMode BestFitMode { get; set; }
        public bool ColumnAutoWidth { get; set; } = true;
        public bool EnableAppearanceEvenRow { get; set; }
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
        public bool ShowGroupExpandCollapseButtons { get; set; } = true;
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowGroupedColumns { get; set; }

        public bool ShowAutoFilterRow
        {
            get => showAutoFilterRow;
            set
            {
                if (showAutoFilterRow == value) return;
                showAutoFilterRow = value;
                view.OnLayoutOptionChanged();
            }
        }
    }

    /// <summary>The menu a grid view shows on right click; its standard items carry a GridStringId tag.</summary>
    public class GridViewMenu : DXPopupMenu
    {
        internal GridViewMenu(GridView view) : base(view.GridControl) { }
    }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        internal PopupMenuShowingEventArgs(GridMenuType menuType, GridViewMenu menu, GridHitInfo hitInfo)
        {
            MenuType = menuType; Menu = menu; HitInfo = hitInfo;
        }

        public GridMenuType MenuType { get; }
        public GridViewMenu Menu { get; }
        public GridHitInfo HitInfo { get; }
        public bool Allow { get; set; } = true;
    }

    /// <summary>
    /// Rows and columns drawn by hand: headers (click sorts, drag an edge resizes, double click an
    /// edge best-fits), an auto filter row, group rows, alternating rows, the focused row and the
    /// selected cells; cells go through CustomDrawCell. Cell selection with Ctrl/Shift, keyboard
    /// focus, a find panel and right-click menus.
    /// </summary>
    public class GridView : ColumnView
    {
        internal const int HeaderHeight = 22;
        const int GroupIndent = 16;
        const int EdgeTolerance = 3;

        readonly HashSet<(int listIndex, GridColumn column)> selection = new HashSet<(int, GridColumn)>();
        (int handle, GridColumn? column) anchor = (InvalidRowHandle, null);
        int topRow;
        int leftOffset;
        bool findPanelVisible;
        GridColumn? resizing;
        int resizeStartX, resizeStartWidth;
        bool selectingWithMouse;
        int viewUpdates;

        public GridView()
        {
            OptionsView = new GridOptionsView(this);
            OptionsFind = new ColumnViewOptionsFind(() =>
            {
                // Switching between highlighting and filtering re-reads the rows when text is entered.
                if (findPanelVisible && FindText.Length > 0) { OnDataLayoutChanged(); RaiseColumnFilterChanged(); }
                else Invalidate();
            });
        }

        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public ColumnViewOptionsFind OptionsFind { get; }
        public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsView OptionsView { get; }

        public event EventHandler<RowCellCustomDrawEventArgs>? CustomDrawCell;
        public event CustomDrawEventHandler? CustomDrawEmptyForeground;
        public event EventHandler<PopupMenuShowingEventArgs>? PopupMenuShowing;
        public event EventHandler? DoubleClick;
        public event EventHandler? Layout;

        internal override bool AutoPopulateColumns => OptionsBehavior.AutoPopulateColumns;
        // DevExpress filters by default; only Search highlights.
        internal override bool FindFilters => findPanelVisible && OptionsFind.Behavior != FindPanelBehavior.Search;

        #region updates

        public void BeginUpdate() { viewUpdates++; BeginUpdateCore(); }
        public void EndUpdate() { if (viewUpdates > 0) viewUpdates--; EndUpdateCore(); }
        public void BeginDataUpdate() => BeginUpdateCore();
        public void EndDataUpdate() { OnDataLayoutChanged(); EndUpdateCore(); }

        /// <summary>Re-reads the rows (values, filters, order) and redraws.</summary>
        public void RefreshData() => OnDataLayoutChanged();

        /// <summary>Recomputes the layout and redraws.</summary>
        public void LayoutChanged()
        {
            GridControl?.UpdateScrollBars();
            Invalidate();
            Layout?.Invoke(this, EventArgs.Empty);
        }

        internal void OnLayoutOptionChanged()
        {
            GridControl?.OnViewLayoutChanged();
            Layout?.Invoke(this, EventArgs.Empty);
        }

        internal override void OnColumnChanged(bool structure)
        {
            if (viewUpdates > 0) return;
            GridControl?.UpdateScrollBars();
            Invalidate();
            if (structure) Layout?.Invoke(this, EventArgs.Empty);
        }

        internal override void Invalidate()
        {
            GridControl?.UpdateScrollBars();
            base.Invalidate();
        }

        #endregion

        #region find panel

        public bool IsFindPanelVisible => findPanelVisible;

        public void ShowFindPanel()
        {
            if (findPanelVisible) { GridControl?.FocusFindPanel(); return; }
            findPanelVisible = true;
            GridControl?.OnViewLayoutChanged();
            GridControl?.FocusFindPanel();
            if (FindText.Length > 0) OnDataLayoutChanged();
            Layout?.Invoke(this, EventArgs.Empty);
        }

        public void HideFindPanel()
        {
            if (!findPanelVisible) return;
            bool wasFiltering = FindFilters && FindText.Length > 0;
            findPanelVisible = false;
            SetFindText(string.Empty);
            if (wasFiltering) { OnDataLayoutChanged(); RaiseColumnFilterChanged(); }
            GridControl?.ClearFindBox();
            GridControl?.OnViewLayoutChanged();
            Layout?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region selection

        public void ClearSelection()
        {
            if (selection.Count == 0) return;
            selection.Clear();
            Invalidate();
        }

        /// <summary>The handles of the rows that have selected cells (the focused row when none is selected), in display order.</summary>
        public int[] GetSelectedRows()
        {
            if (selection.Count == 0)
                return FocusedRowHandle >= 0 ? new[] { FocusedRowHandle } : Array.Empty<int>();
            return selection.Select(s => GetRowHandle(s.listIndex)).Where(h => h >= 0).Distinct().OrderBy(h => h).ToArray();
        }

        /// <summary>The selected columns of the row (the focused column of the focused row when nothing is selected).</summary>
        public GridColumn[] GetSelectedCells(int rowHandle)
        {
            if (selection.Count == 0)
                return rowHandle == FocusedRowHandle && FocusedColumn != null ? new[] { FocusedColumn } : Array.Empty<GridColumn>();
            int listIndex = GetDataSourceRowIndex(rowHandle);
            return VisibleColumns.Where(c => selection.Contains((listIndex, c))).ToArray();
        }

        bool IsCellSelected(int listIndex, GridColumn column) => selection.Contains((listIndex, column));

        void SelectRange(int fromHandle, GridColumn? fromColumn, int toHandle, GridColumn? toColumn, bool add)
        {
            if (!add) selection.Clear();
            if (fromHandle < 0 || toHandle < 0 || fromColumn == null || toColumn == null) return;
            int c0 = VisibleColumns.IndexOf(fromColumn), c1 = VisibleColumns.IndexOf(toColumn);
            if (!OptionsSelection.MultiSelect) { fromHandle = toHandle; c0 = c1; }
            else if (OptionsSelection.MultiSelectMode == GridMultiSelectMode.RowSelect) { c0 = 0; c1 = VisibleColumns.Count - 1; }
            for (int h = Math.Min(fromHandle, toHandle); h <= Math.Max(fromHandle, toHandle); h++)
                for (int c = Math.Min(c0, c1); c <= Math.Max(c0, c1); c++)
                    if (c >= 0 && c < VisibleColumns.Count) selection.Add((GetDataSourceRowIndex(h), VisibleColumns[c]));
            Invalidate();
        }

        #endregion

        #region geometry

        internal int RowHeight => (GridControl?.Font.Height ?? 13) + 8;

        internal int FilterRowHeight => OptionsView.ShowAutoFilterRow ? RowHeight : 0;

        /// <summary>Left edges and widths of the shown columns, before horizontal scrolling.</summary>
        internal List<(GridColumn column, int left, int width)> ColumnLayout(int available)
        {
            var result = new List<(GridColumn, int, int)>();
            var columns = VisibleColumns.ToList();
            int total = columns.Sum(c => c.Width);
            bool scale = OptionsView.ColumnAutoWidth && total > 0 && available > 0;
            int x = 0;
            for (int i = 0; i < columns.Count; i++)
            {
                int w = scale ? (i == columns.Count - 1 ? available - x : (int)((long)columns[i].Width * available / total)) : columns[i].Width;
                result.Add((columns[i], x, Math.Max(4, w)));
                x += Math.Max(4, w);
            }
            return result;
        }

        internal int TotalColumnWidth(int available) => ColumnLayout(available).Select(c => c.left + c.width).DefaultIfEmpty(0).Max();

        Rectangle ViewBounds => GridControl?.ViewBounds ?? Rectangle.Empty;
        int HeaderTop => ViewBounds.Top;
        int FilterRowTop => HeaderTop + HeaderHeight;
        int RowsTop => FilterRowTop + FilterRowHeight;
        internal int VisibleRowCapacity => Math.Max(1, (ViewBounds.Bottom - RowsTop) / RowHeight);

        internal int TopRow
        {
            get => topRow;
            set
            {
                int max = Math.Max(0, DisplayRows.Count - VisibleRowCapacity);
                int v = Math.Max(0, Math.Min(max, value));
                if (v == topRow) return;
                topRow = v;
                GridControl?.UpdateScrollBars();
                base.Invalidate();
            }
        }

        internal int LeftOffset
        {
            get => leftOffset;
            set
            {
                int max = Math.Max(0, TotalColumnWidth(ViewBounds.Width) - ViewBounds.Width);
                int v = Math.Max(0, Math.Min(max, value));
                if (v == leftOffset) return;
                leftOffset = v;
                GridControl?.UpdateScrollBars();
                base.Invalidate();
            }
        }

        Rectangle ColumnRect((GridColumn column, int left, int width) c, int top, int height) =>
            new Rectangle(ViewBounds.Left + c.left - leftOffset, top, c.width, height);

        public GridHitInfo CalcHitInfo(Point pt)
        {
            var b = ViewBounds;
            if (!b.Contains(pt)) return new GridHitInfo(GridHitTest.None, InvalidRowHandle, null);
            var columns = ColumnLayout(b.Width);
            GridColumn? ColumnAt(int x) => columns.FirstOrDefault(c => x >= b.Left + c.left - leftOffset && x < b.Left + c.left - leftOffset + c.width).column;
            if (pt.Y < FilterRowTop)
            {
                foreach (var c in columns)
                    if (Math.Abs(pt.X - (b.Left + c.left - leftOffset + c.width)) <= EdgeTolerance) return new GridHitInfo(GridHitTest.ColumnEdge, InvalidRowHandle, c.column);
                var col = ColumnAt(pt.X);
                return new GridHitInfo(col == null ? GridHitTest.None : GridHitTest.Column, InvalidRowHandle, col);
            }
            if (pt.Y < RowsTop) return new GridHitInfo(GridHitTest.AutoFilterRowCell, InvalidRowHandle, ColumnAt(pt.X));
            int index = topRow + (pt.Y - RowsTop) / RowHeight;
            var rows = DisplayRows;
            if (index >= rows.Count) return new GridHitInfo(GridHitTest.EmptyRow, InvalidRowHandle, null);
            var row = rows[index];
            if (row.IsGroup) return new GridHitInfo(GridHitTest.GroupRow, row.Handle, null);
            var column = ColumnAt(pt.X);
            return new GridHitInfo(column == null ? GridHitTest.EmptyRow : GridHitTest.RowCell, row.Handle, column);
        }

        /// <summary>Scrolls so that <paramref name="column"/> is in view.</summary>
        public void MakeColumnVisible(GridColumn column)
        {
            var b = ViewBounds;
            var c = ColumnLayout(b.Width).FirstOrDefault(x => ReferenceEquals(x.column, column));
            if (c.column == null) return;
            if (c.left < leftOffset) LeftOffset = c.left;
            else if (c.left + c.width > leftOffset + b.Width) LeftOffset = c.left + c.width - b.Width;
        }

        void MakeRowVisible(int handle)
        {
            int index = DisplayRows.FindIndex(r => r.Handle == handle);
            if (index < 0) return;
            if (index < topRow) TopRow = index;
            else if (index >= topRow + VisibleRowCapacity) TopRow = index - VisibleRowCapacity + 1;
        }

        #endregion

        #region best fit

        public void BestFitColumns()
        {
            BeginUpdate();
            foreach (var c in VisibleColumns.ToList()) c.Width = CalcBestWidth(c);
            EndUpdate();
        }

        internal int CalcBestWidth(GridColumn column)
        {
            var font = GridControl?.Font ?? Control.DefaultFont;
            int width = TextRenderer.MeasureText(column.Caption, font).Width + 20;
            if (List != null)
            {
                // When BestFitMaxRowCount is zero or negative (the default is -1), this stub
                // measures at most 1000 rows, while DevExpress processes all rows for -1;
                // BestFitMode is not read here, so Fast and Full measure the same way.
                int max = OptionsView.BestFitMaxRowCount > 0 ? OptionsView.BestFitMaxRowCount : 1000;
                int rows = Math.Min(RowCount, max);
                for (int h = 0; h < rows; h++)
                    width = Math.Max(width, TextRenderer.MeasureText(GetRowCellDisplayText(h, column), font).Width + 10);
            }
            return width;
        }

        #endregion

        #region drawing

        internal override void Draw(Graphics g, Rectangle bounds)
        {
            var font = GridControl?.Font ?? Control.DefaultFont;
            var b = ViewBounds;
            var columns = ColumnLayout(b.Width);
            var cache = new GraphicsCache(g);
            var clip = g.Clip;
            g.SetClip(b);

            // Headers.
            foreach (var c in columns)
            {
                var r = ColumnRect(c, HeaderTop, HeaderHeight);
                g.FillRectangle(SystemBrushes.Control, r);
                g.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
                var textRect = Rectangle.Inflate(r, -4, 0);
                if (c.column.SortOrder != ColumnSortOrder.None)
                {
                    textRect.Width -= 12;
                    int gx = r.Right - 12, gy = r.Top + r.Height / 2;
                    var tri = c.column.SortOrder == ColumnSortOrder.Ascending
                        ? new[] { new Point(gx, gy + 3), new Point(gx + 8, gy + 3), new Point(gx + 4, gy - 3) }
                        : new[] { new Point(gx, gy - 3), new Point(gx + 8, gy - 3), new Point(gx + 4, gy + 3) };
                    g.FillPolygon(SystemBrushes.ControlDarkDark, tri);
                }
                TextRenderer.DrawText(g, c.column.Caption, font, textRect, SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            }

            // Auto filter row.
            if (OptionsView.ShowAutoFilterRow)
                foreach (var c in columns)
                {
                    var r = ColumnRect(c, FilterRowTop, FilterRowHeight);
                    g.FillRectangle(SystemBrushes.Window, r);
                    g.DrawRectangle(SystemPens.ControlLight, r.X, r.Y, r.Width - 1, r.Height - 1);
                    string text = GetAutoFilterText(c.column);
                    TextRenderer.DrawText(g, text, font, Rectangle.Inflate(r, -4, 0), SystemColors.WindowText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                }

            // Rows.
            var rows = DisplayRows;
            var terms = findPanelVisible && !FindFilters ? FindTerms() : Array.Empty<string>();
            int totalWidth = TotalColumnWidth(b.Width);
            int y = RowsTop;
            for (int i = topRow; i < rows.Count && y < b.Bottom; i++, y += RowHeight)
            {
                var row = rows[i];
                if (row.IsGroup)
                {
                    var r = new Rectangle(b.Left - leftOffset, y, Math.Max(totalWidth, b.Width + leftOffset), RowHeight);
                    g.FillRectangle(row.Handle == FocusedRowHandle ? SystemBrushes.ControlLight : SystemBrushes.Control, r);
                    g.DrawLine(SystemPens.ControlDark, r.Left, r.Bottom - 1, r.Right, r.Bottom - 1);
                    int indent = b.Left - leftOffset + row.Level * GroupIndent;
                    bool expanded = i + 1 < rows.Count && (!rows[i + 1].IsGroup || rows[i + 1].Level > row.Level);
                    TextRenderer.DrawText(g, expanded ? "▾" : "▸", font, new Rectangle(indent, y, GroupIndent, RowHeight), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
                    using var bold = new Font(font, FontStyle.Bold);
                    TextRenderer.DrawText(g, row.Text, bold, new Rectangle(indent + GroupIndent, y, r.Right - indent - GroupIndent, RowHeight), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
                    continue;
                }
                bool focusedRow = row.Handle == FocusedRowHandle;
                foreach (var c in columns)
                {
                    var r = ColumnRect(c, y, RowHeight);
                    if (r.Right < b.Left || r.Left > b.Right) continue;
                    object? value = GetListValue(row.ListIndex, c.column);
                    string text = GetListDisplayText(row.ListIndex, c.column, value);
                    bool selected = IsCellSelected(row.ListIndex, c.column) || (selection.Count == 0 && focusedRow && ReferenceEquals(c.column, FocusedColumn) && GridControl?.Focused == true);
                    var appearance = new AppearanceObject { Font = font };
                    appearance.BackColor = selected ? SystemColors.Highlight
                        : focusedRow ? Color.FromArgb(226, 234, 247)
                        : OptionsView.EnableAppearanceEvenRow && row.Handle % 2 == 1 ? Color.FromArgb(245, 245, 245)
                        : SystemColors.Window;
                    appearance.ForeColor = selected ? SystemColors.HighlightText : SystemColors.WindowText;
                    appearance.TextOptions.HAlignment = IsNumeric(value) ? HorzAlignment.Far : HorzAlignment.Near;
                    appearance.TextOptions.WordWrap = WordWrap.NoWrap;
                    var cell = new GridCellInfo(row.Handle, c.column, r);
                    appearance.DrawBackground(cache, r);
                    var args = new RowCellCustomDrawEventArgs(cache, r, appearance, row.Handle, c.column, value, text, cell);
                    CustomDrawCell?.Invoke(this, args);
                    if (!args.Handled)
                    {
                        if (terms.Length > 0) DrawFindHighlights(g, args.DisplayText, cell.CellValueRect, appearance, terms);
                        appearance.DrawString(cache, args.DisplayText, cell.CellValueRect);
                    }
                    g.DrawLine(SystemPens.ControlLight, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
                    g.DrawLine(SystemPens.ControlLight, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
                }
            }

            if (RowCount == 0 && rows.Count == 0)
            {
                var empty = Rectangle.FromLTRB(b.Left, RowsTop, b.Right, b.Bottom);
                var args = new CustomDrawEventArgs(cache, empty, new AppearanceObject { Font = font });
                CustomDrawEmptyForeground?.Invoke(this, args);
            }
            g.Clip = clip;
        }

        static bool IsNumeric(object? o) => o is sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal;

        /// <summary>Marks the parts of <paramref name="text"/> that match the find terms (measured as drawn: near or far aligned).</summary>
        void DrawFindHighlights(Graphics g, string text, Rectangle r, AppearanceObject appearance, string[] terms)
        {
            using var sf = appearance.TextOptions.ToStringFormat();
            foreach (var term in terms)
            {
                int at = text.IndexOf(term, StringComparison.CurrentCultureIgnoreCase);
                if (at < 0) continue;
                sf.SetMeasurableCharacterRanges(new[] { new CharacterRange(at, term.Length) });
                foreach (var region in g.MeasureCharacterRanges(text, appearance.Font, r, sf))
                {
                    g.FillRegion(Brushes.Gold, region);
                    region.Dispose();
                }
            }
        }

        #endregion

        #region mouse and keyboard

        internal void OnMouseDown(MouseEventArgs e)
        {
            var hit = CalcHitInfo(e.Location);
            GridControl?.CloseFilterEditor(true);
            switch (hit.HitTest)
            {
                case GridHitTest.ColumnEdge when e.Button == MouseButtons.Left && hit.Column != null:
                    resizing = hit.Column;
                    resizeStartX = e.X;
                    resizeStartWidth = ColumnLayout(ViewBounds.Width).First(c => ReferenceEquals(c.column, hit.Column)).width;
                    return;
                case GridHitTest.Column when e.Button == MouseButtons.Left && hit.Column != null && OptionsCustomization.AllowSort:
                    if ((Control.ModifierKeys & Keys.Control) != 0) hit.Column.SortOrder = ColumnSortOrder.None;
                    else
                    {
                        var order = hit.Column.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
                        BeginUpdateCore();
                        if ((Control.ModifierKeys & Keys.Shift) == 0)
                            foreach (var c in Columns.Where(c => !ReferenceEquals(c, hit.Column) && c.GroupIndex < 0)) c.SortOrder = ColumnSortOrder.None;
                        hit.Column.SortOrder = ColumnSortOrder.None;
                        hit.Column.SortOrder = order;
                        EndUpdateCore();
                    }
                    return;
                case GridHitTest.AutoFilterRowCell when e.Button == MouseButtons.Left && hit.Column != null:
                    var c0 = ColumnLayout(ViewBounds.Width).First(c => ReferenceEquals(c.column, hit.Column));
                    GridControl?.OpenFilterEditor(hit.Column, ColumnRect(c0, FilterRowTop, FilterRowHeight), GetAutoFilterText(hit.Column));
                    return;
                case GridHitTest.GroupRow:
                    FocusedRowHandle = hit.RowHandle;
                    var group = DisplayRows.First(r => r.Handle == hit.RowHandle);
                    if (e.Button == MouseButtons.Left && (e.Clicks > 1 || e.X - ViewBounds.Left + leftOffset < (group.Level + 1) * GroupIndent))
                    {
                        int index = DisplayRows.IndexOf(group);
                        bool expanded = index + 1 < DisplayRows.Count && (!DisplayRows[index + 1].IsGroup || DisplayRows[index + 1].Level > group.Level);
                        SetGroupExpanded(group, !expanded);
                    }
                    return;
                case GridHitTest.RowCell when hit.Column != null:
                    int listIndex = GetDataSourceRowIndex(hit.RowHandle);
                    if (e.Button == MouseButtons.Right)
                    {
                        if (!IsCellSelected(listIndex, hit.Column)) { selection.Clear(); selection.Add((listIndex, hit.Column)); anchor = (hit.RowHandle, hit.Column); }
                        FocusedRowHandle = hit.RowHandle;
                        FocusedColumn = hit.Column;
                        Invalidate();
                        return;
                    }
                    bool ctrl = (Control.ModifierKeys & Keys.Control) != 0, shift = (Control.ModifierKeys & Keys.Shift) != 0;
                    if (shift && OptionsSelection.MultiSelect && anchor.handle >= 0) SelectRange(anchor.handle, anchor.column, hit.RowHandle, hit.Column, ctrl);
                    else if (ctrl && OptionsSelection.MultiSelect)
                    {
                        if (!selection.Remove((listIndex, hit.Column))) selection.Add((listIndex, hit.Column));
                        anchor = (hit.RowHandle, hit.Column);
                    }
                    else
                    {
                        SelectRange(hit.RowHandle, hit.Column, hit.RowHandle, hit.Column, false);
                        anchor = (hit.RowHandle, hit.Column);
                        selectingWithMouse = e.Button == MouseButtons.Left && OptionsSelection.MultiSelect;
                    }
                    FocusedRowHandle = hit.RowHandle;
                    FocusedColumn = hit.Column;
                    Invalidate();
                    return;
            }
        }

        internal void OnMouseMove(MouseEventArgs e)
        {
            if (resizing != null)
            {
                resizing.Width = Math.Max(10, resizeStartWidth + e.X - resizeStartX);
                return;
            }
            var hit = CalcHitInfo(e.Location);
            if (GridControl != null) GridControl.Cursor = hit.HitTest == GridHitTest.ColumnEdge ? Cursors.VSplit : Cursors.Default;
            if (selectingWithMouse && e.Button == MouseButtons.Left && hit.InDataRow && hit.Column != null && anchor.handle >= 0)
            {
                SelectRange(anchor.handle, anchor.column, hit.RowHandle, hit.Column, false);
                FocusedRowHandle = hit.RowHandle;
                FocusedColumn = hit.Column;
            }
        }

        internal void OnMouseUp(MouseEventArgs e)
        {
            bool wasResizing = resizing != null;
            resizing = null;
            selectingWithMouse = false;
            if (wasResizing || e.Button != MouseButtons.Right) return;
            var hit = CalcHitInfo(e.Location);
            GridMenuType? type = hit.InColumn && OptionsMenu.EnableColumnMenu ? GridMenuType.Column
                : hit.InRowCell ? GridMenuType.Row
                : hit.InGroupRow ? GridMenuType.Group : null;
            if (type == null || GridControl == null) return;
            var menu = new GridViewMenu(this);
            if (type == GridMenuType.Column && hit.Column != null) AddColumnMenuItems(menu, hit.Column);
            var args = new PopupMenuShowingEventArgs(type.Value, menu, hit);
            PopupMenuShowing?.Invoke(this, args);
            if (args.Allow && args.Menu.Items.Any(i => i.Visible)) args.Menu.ShowPopup(GridControl, e.Location);
        }

        void AddColumnMenuItems(GridViewMenu menu, GridColumn column)
        {
            DXMenuItem Item(string caption, GridStringId id, Action action)
            {
                var item = new DXMenuItem(caption, (s, e) => action()) { Tag = id, Enabled = OptionsCustomization.AllowSort };
                menu.Items.Add(item);
                return item;
            }
            // This stub's column menu has only the three sort items and a disabled Column Chooser,
            // and all four are enabled or disabled by AllowSort alone; the DevExpress column menu
            // also offers grouping, hiding, best fit and filter items.
            Item("Sort Ascending", GridStringId.MenuColumnSortAscending, () => { ClearSorting(); column.SortOrder = ColumnSortOrder.Ascending; });
            Item("Sort Descending", GridStringId.MenuColumnSortDescending, () => { ClearSorting(); column.SortOrder = ColumnSortOrder.Descending; });
            Item("Clear Sorting", GridStringId.MenuColumnClearSorting, () => column.SortOrder = ColumnSortOrder.None);
            // In DevExpress, Column Chooser opens the column customization form; here the item is
            // disabled and its action does nothing.
            Item("Column Chooser", GridStringId.MenuColumnColumnCustomization, () => { }).Enabled = false;
        }

        internal void OnDoubleClick(MouseEventArgs e)
        {
            var args = new DXMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
            DoubleClick?.Invoke(this, args);
            if (args.Handled) return;
            var hit = CalcHitInfo(e.Location);
            if (hit.HitTest == GridHitTest.ColumnEdge && hit.Column != null) hit.Column.Width = CalcBestWidth(hit.Column);
        }

        internal void OnMouseWheel(MouseEventArgs e) => TopRow -= Math.Sign(e.Delta) * 3;

        internal bool OnKeyDown(KeyEventArgs e)
        {
            var rows = DisplayRows;
            int index = rows.FindIndex(r => r.Handle == FocusedRowHandle);
            int target = index;
            switch (e.KeyCode)
            {
                case Keys.Up: target = index - 1; break;
                case Keys.Down: target = index + 1; break;
                case Keys.PageUp: target = index - VisibleRowCapacity; break;
                case Keys.PageDown: target = index + VisibleRowCapacity; break;
                case Keys.Home when e.Control: target = 0; break;
                case Keys.End when e.Control: target = rows.Count - 1; break;
                case Keys.Home: MoveColumn(-VisibleColumns.Count, e.Shift); return true;
                case Keys.End: MoveColumn(VisibleColumns.Count, e.Shift); return true;
                case Keys.Left: MoveColumn(-1, e.Shift); return true;
                case Keys.Right: MoveColumn(1, e.Shift); return true;
                case Keys.Enter when index >= 0 && rows[index].IsGroup:
                    bool expanded = index + 1 < rows.Count && (!rows[index + 1].IsGroup || rows[index + 1].Level > rows[index].Level);
                    SetGroupExpanded(rows[index], !expanded);
                    return true;
                case Keys.A when e.Control && OptionsSelection.MultiSelect:
                    if (RowCount > 0 && VisibleColumns.Count > 0) SelectRange(0, VisibleColumns[0], RowCount - 1, VisibleColumns[VisibleColumns.Count - 1], false);
                    return true;
                case Keys.C when e.Control: CopySelection(); return true;
                case Keys.F when e.Control && OptionsFind.AllowFindPanel: ShowFindPanel(); return true;
                case Keys.Escape when findPanelVisible: HideFindPanel(); return true;
                default: return false;
            }
            if (rows.Count == 0) return true;
            target = Math.Max(0, Math.Min(rows.Count - 1, target));
            int handle = rows[target].Handle;
            if (e.Shift && OptionsSelection.MultiSelect && handle >= 0 && anchor.handle >= 0) SelectRange(anchor.handle, anchor.column, handle, FocusedColumn, false);
            else if (handle >= 0) { SelectRange(handle, FocusedColumn, handle, FocusedColumn, false); anchor = (handle, FocusedColumn); }
            FocusedRowHandle = handle;
            MakeRowVisible(handle);
            return true;
        }

        void MoveColumn(int delta, bool shift)
        {
            if (VisibleColumns.Count == 0) return;
            int i = FocusedColumn == null ? 0 : VisibleColumns.IndexOf(FocusedColumn);
            var column = VisibleColumns[Math.Max(0, Math.Min(VisibleColumns.Count - 1, i + delta))];
            FocusedColumn = column;
            if (FocusedRowHandle >= 0)
            {
                if (shift && OptionsSelection.MultiSelect && anchor.handle >= 0) SelectRange(anchor.handle, anchor.column, FocusedRowHandle, column, false);
                else { SelectRange(FocusedRowHandle, column, FocusedRowHandle, column, false); anchor = (FocusedRowHandle, column); }
            }
            MakeColumnVisible(column);
        }

        /// <summary>Puts the selected cells' display texts on the clipboard, tab separated.</summary>
        void CopySelection()
        {
            var rows = GetSelectedRows();
            if (rows.Length == 0) return;
            var lines = rows.Select(h => string.Join("\t", GetSelectedCells(h).Select(c => GetRowCellDisplayText(h, c))));
            try { Clipboard.SetText(string.Join(Environment.NewLine, lines)); } catch (Exception) { }
        }

        #endregion
    }
}
