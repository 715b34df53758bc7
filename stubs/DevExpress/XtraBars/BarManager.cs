// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public partial class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink? link) { Item = item; Link = link; }
        public BarItem Item { get; }
        internal BarItemLink? Link { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public partial class HighlightedLinkChangedEventArgs : EventArgs
    {
        internal HighlightedLinkChangedEventArgs(BarItemLink? link) { Link = link; }
        public BarItemLink? Link { get; }
    }

    public delegate void HighlightedLinkChangedEventHandler(object sender, HighlightedLinkChangedEventArgs e);

    /// <summary>A designer-style description of a link: item, group start, width, paint style.</summary>
    public partial class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) { Item = item; }
        public LinkPersistInfo(BarItem item, bool beginGroup) : this(item) { BeginGroup = beginGroup; }
        public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, BarItemPaintStyle paintStyle) : this(item) { UserDefines = userDefines; PaintStyle = paintStyle; }
        /// <summary>
        /// The keyTip and mostRecentlyUsed arguments are dropped in this stub, unlike DevExpress,
        /// where the link keeps them as its KeyTip and MostRecentlyUsed settings.
        /// </summary>
        public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, string keyTip, bool beginGroup, bool visible, bool mostRecentlyUsed, int width)
            : this(item, beginGroup) { UserDefines = userDefines; Visible = visible; Width = width; }
        /// <summary>
        /// The image argument is dropped in this stub, so the link shows no image of its own,
        /// unlike DevExpress, where the link keeps it.
        /// </summary>
        public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, string keyTip, bool beginGroup, bool visible, bool mostRecentlyUsed, int width, Image? image, BarItemPaintStyle paintStyle)
            : this(userDefines, item, keyTip, beginGroup, visible, mostRecentlyUsed, width) { PaintStyle = paintStyle; }

        internal BarItem Item { get; }
        public bool BeginGroup { get; set; }
        internal BarLinkUserDefines UserDefines { get; }
        public bool Visible { get; set; } = true;
        internal int Width { get; }
        internal BarItemPaintStyle PaintStyle { get; }
    }

    /// <summary>The links of a bar, submenu or popup menu, as the designer lists them.</summary>
    public partial class LinksInfo : Collection<LinkPersistInfo>
    {
        internal event EventHandler? Changed;
        public void AddRange(LinkPersistInfo[] links) { foreach (var l in links) Add(l); }
        protected override void InsertItem(int index, LinkPersistInfo item) { base.InsertItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>One shown place of an item: the WinForms item that shows it.</summary>
    public partial class BarItemLink
    {
        internal BarItemLink(BarItem item, LinkPersistInfo? info, ToolStripItem view) { Item = item; Info = info; View = view; }

        public BarItem Item { get; }
        internal LinkPersistInfo? Info { get; }
        internal ToolStripItem View { get; }
        /// <summary>Bounds of the link within its bar.</summary>
        public Rectangle Bounds => View.Bounds;

        /// <summary>Converts a point of the link's bar to screen coordinates.</summary>
        public Point LinkPointToScreen(Point pt) => View.Owner?.PointToScreen(pt) ?? pt;
    }

    public partial class BarItemLinkCollection : ReadOnlyCollection<BarItemLink>
    {
        internal BarItemLinkCollection(IList<BarItemLink> list) : base(list) { }
    }

    public partial class BarManagerCategory
    {
        /// <summary>The category of items put in none (Index -1).</summary>
        internal static readonly BarManagerCategory Unassigned = new BarManagerCategory("(none)", Guid.Empty);

        public BarManagerCategory(string name, Guid guid) : this(name, guid, true) { }
        /// <summary>
        /// The visible argument is ignored in this stub, unlike DevExpress, which keeps it as the
        /// category's Visible setting.
        /// </summary>
        public BarManagerCategory(string name, Guid guid, bool visible) { Name = name; Guid = guid; }

        internal string Name { get; }
        internal Guid Guid { get; }
        internal BarManagerCategoryCollection? Owner { get; set; }

        /// <summary>The position in the manager's categories, -1 when in none.</summary>
        public int Index => Owner?.IndexOf(this) ?? -1;
    }

    public partial class BarManagerCategoryCollection : Collection<BarManagerCategory>
    {
        public void AddRange(BarManagerCategory[] categories) { foreach (var c in categories) Add(c); }
        public BarManagerCategory? this[string name] => this.FirstOrDefault(c => c.Name == name);
        protected override void InsertItem(int index, BarManagerCategory item) { item.Owner = this; base.InsertItem(index, item); }
    }

    public partial class Bars : Collection<Bar>
    {
        internal event EventHandler? Changed;
        public void AddRange(Bar[] bars) { foreach (var b in bars) Add(b); }
        protected override void InsertItem(int index, Bar item) { base.InsertItem(index, item); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(this, EventArgs.Empty); }
    }

    public partial class BarItems : Collection<BarItem>
    {
        readonly BarManager manager;
        internal BarItems(BarManager manager) { this.manager = manager; }
        public void AddRange(BarItem[] items) { foreach (var i in items) Add(i); }
        protected override void InsertItem(int index, BarItem item) { item.Manager ??= manager; base.InsertItem(index, item); }
    }

    public partial class BarDockControls : Collection<BarDockControl>
    {
        readonly BarManager manager;
        internal BarDockControls(BarManager manager) { this.manager = manager; }
        protected override void InsertItem(int index, BarDockControl item) { item.Manager ??= manager; base.InsertItem(index, item); }
    }

    public partial class BarOptionsBar
    {
        public bool AllowQuickCustomization { get; set; } = true;
        public bool DisableClose { get; set; }
        public bool DisableCustomization { get; set; }
        public bool DrawDragBorder { get; set; } = true;
        public bool MultiLine { get; set; }
        public bool UseWholeRow { get; set; }
    }

    /// <summary>A toolbar, main menu or status bar of a <see cref="BarManager"/>.</summary>
    public partial class Bar
    {
        BarManager? manager;

        public Bar() { LinksPersistInfo.Changed += (s, e) => Manager?.Rebuild(); }
        internal BarManager? Manager { get => manager; set => manager = value; }
        public string? BarName { get; set; }
        public string? Text { get; set; }
        public BarDockStyle DockStyle { get; set; } = BarDockStyle.Top;
        public BarCanDockStyle CanDockStyle { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public int Offset { get; set; }
        public Point FloatLocation { get; set; }
        /// <summary>
        /// Internal in this stub, so callers cannot set it to hide a bar, unlike DevExpress, where
        /// Bar.Visible is public.
        /// </summary>
        internal bool Visible { get; set; } = true;
        public BarOptionsBar OptionsBar { get; } = new BarOptionsBar();
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
    }

    /// <summary>The control at one side of the form that holds the bars docked there.</summary>
    public partial class BarDockControl : Control
    {
        public BarDockControl()
        {
            TabStop = false;
            SetStyle(ControlStyles.Selectable, false);
        }

        public BarManager? Manager { get; set; }

        /// <summary>One row of bars that share a dock row: the strips side by side, in column order.</summary>
        sealed class BarRow : Panel
        {
            internal BarRow(IEnumerable<ToolStrip> strips)
            {
                foreach (var s in strips)
                {
                    s.Dock = DockStyle.None;
                    s.AutoSize = true;
                    s.SizeChanged += (o, e) => Arrange();
                    Controls.Add(s);
                }
                Arrange();
            }

            internal void Arrange()
            {
                int x = 0, h = 0;
                foreach (var s in Controls.OfType<ToolStrip>())
                {
                    s.Location = new Point(x, 0);
                    x += s.Width + 2;
                    h = Math.Max(h, s.Height);
                }
                if (Height != h) Height = h;
                (Parent as BarDockControl)?.FitToStrips();
            }
        }

        /// <summary>Replaces the strips shown (grouped in rows by dock row) and sizes the control to them.</summary>
        internal void SetStrips(IList<(ToolStrip strip, int row, bool wholeRow)> strips)
        {
            SuspendLayout();
            // Old strips are dropped, not disposed: drop-down containers they hosted live on and are re-hosted by the new ones.
            foreach (var c in Controls.Cast<Control>().ToList()) Controls.Remove(c);
            bool vertical = Dock is DockStyle.Left or DockStyle.Right;
            var parts = new List<Control>();
            if (vertical)
                foreach (var (s, _, _) in strips) { s.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow; s.Dock = DockStyle.Left; parts.Add(s); }
            else
                foreach (var row in strips.GroupBy(t => t.row).OrderBy(g => g.Key))
                {
                    var list = row.ToList();
                    if (list.Count == 1 && (list[0].wholeRow || list[0].strip is MenuStrip or StatusStrip))
                    {
                        list[0].strip.Dock = DockStyle.Top;
                        parts.Add(list[0].strip);
                    }
                    else parts.Add(new BarRow(list.Select(t => t.strip)) { Dock = DockStyle.Top });
                }
            for (int i = parts.Count - 1; i >= 0; i--) Controls.Add(parts[i]);
            ResumeLayout(true);
            foreach (var r in parts.OfType<BarRow>()) r.Arrange();
            FitToStrips();
        }

        internal void FitToStrips()
        {
            var parts = Controls.Cast<Control>().ToList();
            int Size(Control c, bool vertical) => c is ToolStrip s ? (vertical ? s.PreferredSize.Width : s.PreferredSize.Height) : (vertical ? c.Width : c.Height);
            if (Dock is DockStyle.Left or DockStyle.Right) Width = parts.Sum(c => Size(c, true));
            else Height = parts.Sum(c => Size(c, false));
        }
    }

    /// <summary>
    /// Holds a form's bars and items and shows them on WinForms strips in its BarDockControls: the main menu on a
    /// MenuStrip, the status bar on a StatusStrip and other bars on ToolStrips.
    /// </summary>
    public partial class BarManager : Component, ISupportInitialize, IDXMenuManager
    {
        int initCount;
        bool built;
        Control? form;
        BarItemLink? highlighted;

        public BarManager()
        {
            Items = new BarItems(this);
            DockControls = new BarDockControls(this);
            Bars.Changed += (s, e) => Rebuild();
        }

        public BarManager(IContainer container) : this() { container.Add(this); }

        public Bars Bars { get; } = new Bars();
        public BarItems Items { get; }
        public BarDockControls DockControls { get; }
        public BarManagerCategoryCollection Categories { get; } = new BarManagerCategoryCollection();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public Bar? MainMenu { get; set; }
        public Bar? StatusBar { get; set; }
        public int MaxItemId { get; set; }
        public bool ShowScreenTipsInMenus { get; set; }

        /// <summary>The form or user control whose bars these are.</summary>
        public Control? Form
        {
            get => form;
            set
            {
                if (form == value) return;
                if (form != null) form.HandleCreated -= OnFormHandleCreated;
                form = value;
                if (form != null) form.HandleCreated += OnFormHandleCreated;
                Rebuild();
            }
        }

        void OnFormHandleCreated(object? sender, EventArgs e) { if (!built) Rebuild(); }

        public event HighlightedLinkChangedEventHandler? HighlightedLinkChanged;
        public event EventHandler? StartCustomization;

        public virtual void BeginInit() => initCount++;

        public virtual void EndInit()
        {
            if (initCount > 0) initCount--;
            Rebuild();
        }

        /// <summary>Builds the strips now (they are otherwise built at EndInit or when the form gets its handle).</summary>
        public void ForceInitialize() => Rebuild();

        /// <summary>
        /// Empty in this stub: no layout is written, unlike DevExpress, which saves the bars'
        /// layout to the given registry path.
        /// </summary>
        public void SaveLayoutToRegistry(string path) { }
        /// <summary>
        /// Empty in this stub: no layout is read, unlike DevExpress, which restores the bars'
        /// layout from the given registry path.
        /// </summary>
        public void RestoreLayoutFromRegistry(string path) { }


        internal void OnLinkHighlighted(BarItemLink? link)
        {
            if (link == highlighted) return;
            highlighted = link;
            HighlightedLinkChanged?.Invoke(this, new HighlightedLinkChangedEventArgs(link));
        }

        /// <summary>Recreates all strips from the bars (after init only).</summary>
        internal void Rebuild()
        {
            if (initCount > 0 || form == null) return;
            built = true;
            foreach (var item in Items) item.ClearViews();
            foreach (var bar in Bars) bar.Manager ??= this;
            var sides = new[] { BarDockStyle.Top, BarDockStyle.Bottom, BarDockStyle.Left, BarDockStyle.Right };
            foreach (var side in sides)
            {
                var bars = Bars.Where(b => b.Visible && b.DockStyle == side).OrderBy(b => b.DockRow).ThenBy(b => b.DockCol).ToList();
                var dock = DockControlFor(side, bars.Count > 0);
                if (dock == null) continue;
                dock.SetStrips(bars.Select(b => (BuildStrip(b), b.DockRow, b.OptionsBar.UseWholeRow)).ToList());
            }
        }

        BarDockControl? DockControlFor(BarDockStyle side, bool create)
        {
            var dockStyle = side switch { BarDockStyle.Top => DockStyle.Top, BarDockStyle.Bottom => DockStyle.Bottom, BarDockStyle.Left => DockStyle.Left, _ => DockStyle.Right };
            var dock = DockControls.FirstOrDefault(d => d.Dock == dockStyle);
            if (dock == null && create && form != null)
            {
                dock = new BarDockControl { Dock = dockStyle, Manager = this };
                DockControls.Add(dock);
                form.Controls.Add(dock);
            }
            return dock;
        }

        ToolStrip BuildStrip(Bar bar)
        {
            ToolStrip strip = bar == MainMenu ? new MenuStrip() : bar == StatusBar ? new StatusStrip() : new ToolStrip { GripStyle = bar.OptionsBar.DrawDragBorder ? ToolStripGripStyle.Visible : ToolStripGripStyle.Hidden };
            strip.Text = bar.Text;
            strip.Name = bar.BarName;
            strip.ShowItemToolTips = true;
            if (strip is MenuStrip or StatusStrip) strip.Stretch = true;
            if (bar == MainMenu && form is Form f && f.MainMenuStrip == null) f.MainMenuStrip = (MenuStrip)strip;
            BarItem.FillItems(strip.Items, bar.LinksPersistInfo, strip is MenuStrip ? LinkContext.MenuBar : strip is StatusStrip ? LinkContext.StatusBar : LinkContext.ToolBar);
            strip.LayoutCompleted += (s, e) => (strip.Parent as BarDockControl ?? strip.Parent?.Parent as BarDockControl)?.FitToStrips();
            return strip;
        }
    }

    /// <summary>Where a link is shown, which decides the WinForms item made for it.</summary>
    internal enum LinkContext { MenuBar, ToolBar, StatusBar, DropDown }
}
