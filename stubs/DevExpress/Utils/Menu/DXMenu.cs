// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections.ObjectModel;
using DevExpress.Utils.Svg;

namespace DevExpress.Utils.Menu
{
    public partial class DXMenuItemEventArgs : EventArgs
    {
        internal DXMenuItemEventArgs(DXMenuItem item) { Item = item; }
        public DXMenuItem Item { get; }
    }

    public delegate void DXMenuItemEventHandler(object sender, DXMenuItemEventArgs e);

    /// <summary>A command of a popup menu.</summary>
    public partial class DXMenuItem
    {
        internal DXMenuItem() { }
        public DXMenuItem(string caption) { Caption = caption; }
        public DXMenuItem(string caption, EventHandler click) : this(caption) { if (click != null) Click += click; }
        public DXMenuItem(string caption, EventHandler click, SvgImage? svgImage) : this(caption, click) { SvgImage = svgImage; }

        internal string? Caption { get; set; }
        public object? Tag { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public bool BeginGroup { get; set; }
        internal SvgImage? SvgImage { get; set; }

        internal event EventHandler? Click;

        internal virtual void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);

        /// <summary>Builds the WinForms item that shows this item; <paramref name="onClick"/> runs after Click.</summary>
        internal virtual ToolStripMenuItem CreateToolStripItem(Action<DXMenuItem> onClick)
        {
            var t = new ToolStripMenuItem(Caption) { Enabled = Enabled, Tag = this };
            t.Click += (s, e) => { RaiseClick(); onClick(this); };
            return t;
        }
    }

    /// <summary>A menu item with a check mark that toggles on click.</summary>
    public partial class DXMenuCheckItem : DXMenuItem
    {
        bool isChecked;

        public DXMenuCheckItem(string caption) : base(caption) { }

        public bool Checked
        {
            get => isChecked;
            set { if (isChecked == value) return; isChecked = value; CheckedChanged?.Invoke(this, EventArgs.Empty); }
        }

        public event EventHandler? CheckedChanged;

        internal override void RaiseClick() { Checked = !Checked; base.RaiseClick(); }

        internal override ToolStripMenuItem CreateToolStripItem(Action<DXMenuItem> onClick)
        {
            var t = base.CreateToolStripItem(onClick);
            t.Checked = Checked;
            return t;
        }
    }

    /// <summary>A menu item that opens a submenu.</summary>
    public partial class DXSubMenuItem : DXMenuItem
    {
        internal DXSubMenuItem() { }
        public DXSubMenuItem(string caption) : base(caption) { }

        public DXMenuItemCollection Items { get; } = new DXMenuItemCollection();

        internal override ToolStripMenuItem CreateToolStripItem(Action<DXMenuItem> onClick)
        {
            var t = new ToolStripMenuItem(Caption) { Enabled = Enabled, Tag = this };
            DXPopupMenu.FillItems(t.DropDownItems, Items, onClick);
            return t;
        }
    }

    public partial class DXMenuItemCollection : Collection<DXMenuItem> { }

    /// <summary>A popup menu shown on a WinForms ContextMenuStrip.</summary>
    public partial class DXPopupMenu : DXSubMenuItem
    {
        ContextMenuStrip? strip;

        public DXPopupMenu(Control? owner) { Owner = owner; }

        internal Control? Owner { get; }

        /// <summary>Runs before the menu opens (a derived menu raises its BeforePopup here).</summary>
        internal virtual void OnBeforePopup() { }

        /// <summary>Runs after an item's own Click (a derived menu raises its ItemClick here).</summary>
        internal virtual void OnItemClick(DXMenuItem item) { }

        public void ShowPopup(Control control, Point pos)
        {
            OnBeforePopup();
            strip?.Dispose();
            strip = new ContextMenuStrip();
            FillItems(strip.Items, Items, OnItemClick);
            if (strip.Items.Count == 0) return;
            strip.Show(control, pos);
        }

        internal static void FillItems(ToolStripItemCollection target, IEnumerable<DXMenuItem> items, Action<DXMenuItem> onClick)
        {
            foreach (var item in items)
            {
                if (!item.Visible) continue;
                if (item.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
                target.Add(item.CreateToolStripItem(onClick));
            }
        }
    }
}

namespace DevExpress.Utils.Menu
{
    /// <summary>Something that serves menus to controls (a BarManager); the stand-in's controls build their own menus.</summary>
    public partial interface IDXMenuManager { }
}
