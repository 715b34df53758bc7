// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    /// <summary>Identifies a grid's standard menu items (their DXMenuItem.Tag).</summary>
    public enum GridStringId { MenuColumnSortAscending, MenuColumnSortDescending, MenuColumnClearSorting, MenuColumnColumnCustomization }

    public class NavigatorButton
    {
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
    }

    /// <summary>
    /// These flags are only stored. This stub's navigator draws just the record counter, while the
    /// DevExpress embedded navigator shows these buttons and acts on them.
    /// </summary>
    public class NavigatorButtons
    {
        public NavigatorButton Append { get; } = new NavigatorButton();
        public NavigatorButton CancelEdit { get; } = new NavigatorButton();
        public NavigatorButton Edit { get; } = new NavigatorButton();
        public NavigatorButton EndEdit { get; } = new NavigatorButton();
        public NavigatorButton Remove { get; } = new NavigatorButton();
    }

    public class ControlNavigator
    {
        public NavigatorButtons Buttons { get; } = new NavigatorButtons();
    }

    public class ViewCollection : List<BaseView>
    {
        public void AddRange(BaseView[] views) => base.AddRange(views);
    }

    /// <summary>
    /// Shows its main view over the data source, with scroll bars, the view's find panel (a text
    /// box on top) and a record counter at the bottom when the embedded navigator is on.
    /// </summary>
    public class GridControl : Control, ISupportInitialize
    {
        const int FindPanelHeight = 30;
        const int NavigatorHeight = 20;

        object? dataSource;
        BaseView? mainView;
        ToolTipController? toolTipController;
        int updates;
        readonly VScrollBar vScroll = new VScrollBar { Visible = false };
        readonly HScrollBar hScroll = new HScrollBar { Visible = false };
        readonly Panel findPanel = new Panel { Visible = false, Height = FindPanelHeight, Dock = DockStyle.Top, BackColor = SystemColors.Control };
        readonly TextBox findBox = new TextBox();
        /// <summary>
        /// The search runs 300 ms after the last keystroke, whereas DevExpress waits
        /// OptionsFind.FindDelay, which is 1000 ms by default.
        /// </summary>
        readonly System.Windows.Forms.Timer findTimer = new System.Windows.Forms.Timer { Interval = 300 };
        readonly TextBox filterEditor = new TextBox { Visible = false, BorderStyle = BorderStyle.FixedSingle };
        DevExpress.XtraGrid.Columns.GridColumn? filterColumn;

        public GridControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            var close = new Button { Text = "Close", Width = 60, Height = 23, Top = 3, Anchor = AnchorStyles.Top | AnchorStyles.Left, FlatStyle = FlatStyle.System };
            var findLabel = new Label { Text = "Find:", AutoSize = true, Top = 8, Left = 6 };
            findBox.SetBounds(44, 4, 240, 22);
            close.Left = 290;
            findPanel.Controls.AddRange(new Control[] { findLabel, findBox, close });
            close.Click += (s, e) => (mainView as GridView)?.HideFindPanel();
            findBox.TextChanged += (s, e) => { findTimer.Stop(); findTimer.Start(); };
            findBox.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter) { ApplyFindText(); e.Handled = true; }
                else if (e.KeyCode == Keys.Escape) { (mainView as GridView)?.HideFindPanel(); Focus(); e.Handled = true; }
            };
            findTimer.Tick += (s, e) => ApplyFindText();
            filterEditor.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter) { CloseFilterEditor(true); Focus(); e.Handled = e.SuppressKeyPress = true; }
                else if (e.KeyCode == Keys.Escape) { CloseFilterEditor(false); Focus(); e.Handled = e.SuppressKeyPress = true; }
            };
            filterEditor.TextChanged += (s, e) =>
            {
                if (filterColumn?.OptionsFilter.ImmediateUpdateAutoFilter == true) (mainView as ColumnView)?.SetAutoFilterText(filterColumn, filterEditor.Text);
            };
            filterEditor.Leave += (s, e) => CloseFilterEditor(true);
            vScroll.Scroll += (s, e) => { if (mainView is GridView v) v.TopRow = vScroll.Value; };
            hScroll.Scroll += (s, e) => { if (mainView is GridView v) v.LeftOffset = hScroll.Value; };
            Controls.AddRange(new Control[] { filterEditor, vScroll, hScroll, findPanel });
        }

        public object? DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                if (updates == 0) mainView?.OnDataSourceChanged();
            }
        }

        public BaseView? MainView
        {
            get => mainView;
            set
            {
                if (ReferenceEquals(mainView, value)) return;
                mainView = value;
                if (value != null)
                {
                    if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                    value.GridControl = this;
                }
                OnViewLayoutChanged();
            }
        }

        public ViewCollection ViewCollection { get; } = new ViewCollection();
        public ControlNavigator EmbeddedNavigator { get; } = new ControlNavigator();
        public IDXMenuManager? MenuManager { get; set; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();

        public bool UseEmbeddedNavigator
        {
            get => useEmbeddedNavigator;
            set { useEmbeddedNavigator = value; OnViewLayoutChanged(); }
        }
        bool useEmbeddedNavigator;

        public ToolTipController? ToolTipController
        {
            get => toolTipController;
            set
            {
                toolTipController?.Detach(this);
                toolTipController = value;
                value?.Attach(this, SelectedObjectAt, HeaderToolTipAt);
            }
        }

        object? SelectedObjectAt(Point p)
        {
            if (mainView is not GridView v) return null;
            return v.CalcHitInfo(p).Column;
        }

        /// <summary>A column header shows its column's tooltip.</summary>
        ToolTipControlInfo? HeaderToolTipAt(Point p)
        {
            if (mainView is not GridView v) return null;
            var hit = v.CalcHitInfo(p);
            return hit.InColumn && hit.Column != null && !string.IsNullOrEmpty(hit.Column.ToolTip) ? new ToolTipControlInfo(hit.Column, hit.Column.ToolTip) : null;
        }

        void ISupportInitialize.BeginInit() => updates++;

        void ISupportInitialize.EndInit()
        {
            if (updates > 0) updates--;
            if (updates == 0) mainView?.OnDataSourceChanged();
        }

        public void BeginUpdate() { updates++; SuspendLayout(); }

        public void EndUpdate()
        {
            if (updates > 0) updates--;
            ResumeLayout(false);
            if (updates == 0) { mainView?.OnDataSourceChanged(); Invalidate(); }
        }

        /// <summary>Re-reads the data source's rows.</summary>
        public void RefreshDataSource()
        {
            if (mainView is ColumnView v) v.OnDataLayoutChanged();
            Invalidate();
        }

        #region layout

        /// <summary>The area the view draws in: below the find panel, above the navigator and left of the scroll bars.</summary>
        internal Rectangle ViewBounds
        {
            get
            {
                var r = ClientRectangle;
                int top = findPanel.Visible ? FindPanelHeight : 0;
                int bottom = r.Bottom - (UseEmbeddedNavigator ? NavigatorHeight : 0) - (hScroll.Visible ? hScroll.Height : 0);
                int right = r.Right - (vScroll.Visible ? vScroll.Width : 0);
                return Rectangle.FromLTRB(r.Left + 1, top + 1, Math.Max(r.Left + 1, right - 1), Math.Max(top + 1, bottom - 1));
            }
        }

        internal void OnViewLayoutChanged()
        {
            findPanel.Visible = (mainView as GridView)?.IsFindPanelVisible == true;
            UpdateScrollBars();
            Invalidate();
        }

        internal void UpdateScrollBars()
        {
            if (mainView is not GridView v || updating) return;
            updating = true;
            try
            {
                var client = ClientRectangle;
                int navigator = UseEmbeddedNavigator ? NavigatorHeight : 0;
                int top = findPanel.Visible ? FindPanelHeight : 0;
                int rows = v.DisplayRows.Count;
                bool needV = rows > v.VisibleRowCapacity;
                vScroll.Visible = needV;
                int width = v.TotalColumnWidth(ViewBounds.Width);
                bool needH = !v.OptionsView.ColumnAutoWidth && width > ViewBounds.Width;
                hScroll.Visible = needH;
                vScroll.SetBounds(client.Right - vScroll.Width, top, vScroll.Width, Math.Max(0, client.Height - top - navigator - (needH ? hScroll.Height : 0)));
                hScroll.SetBounds(0, client.Bottom - navigator - hScroll.Height, Math.Max(0, client.Width - (needV ? vScroll.Width : 0)), hScroll.Height);
                if (needV)
                {
                    vScroll.Minimum = 0;
                    vScroll.LargeChange = Math.Max(1, v.VisibleRowCapacity);
                    vScroll.Maximum = Math.Max(0, rows - 1);
                    vScroll.Value = Math.Max(0, Math.Min(v.TopRow, vScroll.Maximum));
                }
                else if (v.TopRow != 0) v.TopRow = 0;
                if (needH)
                {
                    hScroll.Minimum = 0;
                    hScroll.LargeChange = Math.Max(1, ViewBounds.Width);
                    hScroll.SmallChange = 20;
                    hScroll.Maximum = Math.Max(0, width - 1);
                    hScroll.Value = Math.Max(0, Math.Min(v.LeftOffset, hScroll.Maximum));
                }
                else if (v.LeftOffset != 0) v.LeftOffset = 0;
            }
            finally { updating = false; }
        }
        bool updating;

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateScrollBars();
        }

        #endregion

        #region find panel and filter editor

        internal void FocusFindPanel()
        {
            findPanel.Visible = true;
            findBox.Focus();
            findBox.SelectAll();
        }

        internal void ClearFindBox()
        {
            findBox.Text = string.Empty;
            findTimer.Stop();
        }

        void ApplyFindText()
        {
            findTimer.Stop();
            if (mainView is ColumnView v) v.SetFindText(findBox.Text.Trim());
        }

        internal void OpenFilterEditor(DevExpress.XtraGrid.Columns.GridColumn column, Rectangle bounds, string text)
        {
            filterColumn = column;
            filterEditor.Bounds = bounds;
            filterEditor.Text = text;
            filterEditor.Visible = true;
            filterEditor.BringToFront();
            filterEditor.Focus();
            filterEditor.SelectAll();
        }

        internal void CloseFilterEditor(bool apply)
        {
            if (!filterEditor.Visible || filterColumn == null) return;
            var column = filterColumn;
            filterColumn = null;
            filterEditor.Visible = false;
            if (apply && mainView is ColumnView v) v.SetAutoFilterText(column, filterEditor.Text.Trim());
        }

        #endregion

        #region painting and input

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.Clear(BackColor);
            mainView?.Draw(e.Graphics, ViewBounds);
            if (UseEmbeddedNavigator && mainView is GridView v)
            {
                var r = new Rectangle(0, ClientSize.Height - NavigatorHeight, ClientSize.Width, NavigatorHeight);
                e.Graphics.FillRectangle(SystemBrushes.Control, r);
                int focused = v.FocusedRowHandle;
                string text = $"Record {(focused >= 0 ? focused + 1 : 0):#,0} of {v.RowCount:#,0}";
                TextRenderer.DrawText(e.Graphics, text, Font, Rectangle.Inflate(r, -6, 0), SystemColors.ControlText, TextFormatFlags.VerticalCenter);
            }
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            (mainView as GridView)?.OnMouseDown(e);
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            (mainView as GridView)?.OnMouseMove(e);
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            (mainView as GridView)?.OnMouseUp(e);
            base.OnMouseUp(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            (mainView as GridView)?.OnDoubleClick(e);
            base.OnMouseDoubleClick(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            (mainView as GridView)?.OnMouseWheel(e);
            base.OnMouseWheel(e);
        }

        protected override bool IsInputKey(Keys keyData) =>
            (keyData & Keys.KeyCode) is Keys.Up or Keys.Down or Keys.Left or Keys.Right or Keys.PageUp or Keys.PageDown or Keys.Home or Keys.End or Keys.Enter
            || base.IsInputKey(keyData);

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (!e.Handled && mainView is GridView v && v.OnKeyDown(e)) e.Handled = true;
        }

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); }
        protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) findTimer.Dispose();
            base.Dispose(disposing);
        }

        #endregion
    }
}
