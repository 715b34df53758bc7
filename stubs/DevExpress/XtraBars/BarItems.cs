// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.ComponentModel;
using DevExpress.Utils.Svg;

namespace DevExpress.XtraBars
{
    public partial class BarItemImageOptions
    {
        /// <summary>Kept only: the stand-in does not draw SVG, so such items show their caption.</summary>
        public SvgImage? SvgImage { get; set; }
    }

    /// <summary>
    /// A command shown in menus and toolbars. Each place it appears (a link) gets its own WinForms ToolStripItem,
    /// kept in step with the item's Caption, Enabled, Visibility and Hint.
    /// </summary>
    public partial class BarItem : Component
    {
        readonly List<BarItemLink> links = new List<BarItemLink>();
        string? caption, hint;
        bool enabled = true;
        BarItemVisibility visibility;
        BarItemLinkAlignment alignment;

        public BarItem() { }

        public string? Caption { get => caption; set { caption = value; UpdateViews(); } }
        public string? Hint { get => hint; set { hint = value; UpdateViews(); } }
        public bool Enabled { get => enabled; set { enabled = value; UpdateViews(); } }
        public BarItemVisibility Visibility { get => visibility; set { visibility = value; UpdateViews(); } }
        public BarItemLinkAlignment Alignment { get => alignment; set { alignment = value; UpdateViews(); } }
        public string? Name { get; set; }
        public int Id { get; set; }
        public object? Tag { get; set; }
        internal BarManager? Manager { get; set; }
        public BarItemImageOptions ImageOptions { get; } = new BarItemImageOptions();
        public BarItemPaintStyle PaintStyle { get; set; }
        BarManagerCategory? category;
        Guid categoryGuid;

        /// <summary>The item's category: the one set, else the manager's category with CategoryGuid, else none (Index -1).</summary>
        public BarManagerCategory Category
        {
            get => category ?? Manager?.Categories.FirstOrDefault(c => c.Guid == categoryGuid && categoryGuid != Guid.Empty) ?? BarManagerCategory.Unassigned;
            set { category = value; categoryGuid = value?.Guid ?? Guid.Empty; }
        }

        public Guid CategoryGuid { get => category?.Guid ?? categoryGuid; set { categoryGuid = value; category = null; } }
        public bool ShowInCustomizationForm { get; set; } = true;

        /// <summary>Where the item is shown now.</summary>
        public BarItemLinkCollection Links => new BarItemLinkCollection(links.ToList());

        public event ItemClickEventHandler? ItemClick;

        internal bool IsShown => visibility is BarItemVisibility.Always or BarItemVisibility.OnlyInRuntime;

        /// <summary>Raises ItemClick for a click on <paramref name="link"/> (a check button toggles Down first).</summary>
        internal virtual void OnClick(BarItemLink? link) => ItemClick?.Invoke(this, new ItemClickEventArgs(this, link));

        internal void ClearViews() => links.Clear();

        internal void RemoveView(ToolStripItem view) => links.RemoveAll(l => l.View == view);

        internal BarItemLink? LinkOf(ToolStripItem view) => links.FirstOrDefault(l => l.View == view);

        /// <summary>Makes the WinForms item that shows this item in <paramref name="context"/>.</summary>
        internal virtual ToolStripItem CreateView(LinkContext context, LinkPersistInfo? info)
            => context switch
            {
                LinkContext.ToolBar => new ToolStripButton(),
                LinkContext.StatusBar => new ToolStripStatusLabel(),
                _ => new ToolStripMenuItem(),
            };

        /// <summary>Copies the item's state to one of its views.</summary>
        internal virtual void UpdateView(ToolStripItem view, LinkPersistInfo? info)
        {
            view.Text = caption ?? string.Empty;
            view.Enabled = enabled;
            view.Available = IsShown && (info?.Visible ?? true);
            view.ToolTipText = Utils.HtmlText.Strip(hint);
            view.Alignment = alignment == BarItemLinkAlignment.Right ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
        }

        internal void UpdateViews()
        {
            foreach (var l in links.ToList())
            {
                UpdateView(l.View, l.Info);
                if (l.View.Owner != null) FixSeparators(l.View.Owner.Items);
            }
        }

        internal BarItemLink AddView(LinkContext context, LinkPersistInfo? info)
        {
            var view = CreateView(context, info);
            var link = new BarItemLink(this, info, view);
            view.Tag = link;
            links.Add(link);
            view.MouseEnter += (s, e) => Manager?.OnLinkHighlighted(link);
            view.MouseLeave += (s, e) => Manager?.OnLinkHighlighted(null);
            UpdateView(view, info);
            return link;
        }

        /// <summary>Adds the WinForms items for <paramref name="infos"/> to <paramref name="target"/>, a separator before each group.</summary>
        internal static void FillItems(ToolStripItemCollection target, IEnumerable<LinkPersistInfo> infos, LinkContext context)
        {
            foreach (var info in infos)
            {
                if (info.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
                var link = info.Item.AddView(context, info);
                target.Add(link.View);
                info.Item.UpdateView(link.View, info);
            }
            FixSeparators(target);
        }

        /// <summary>Removes the bar-item views (and separators) in <paramref name="target"/>, detaching them from their items.</summary>
        internal static void ClearItems(ToolStripItemCollection target)
        {
            foreach (var v in target.Cast<ToolStripItem>().ToList())
            {
                if (v is ToolStripSeparator) { target.Remove(v); v.Dispose(); continue; }
                if (v.Tag is not BarItemLink link) continue;
                if (v is ToolStripDropDownItem dd && dd.HasDropDownItems) ClearItems(dd.DropDownItems);
                link.Item.RemoveView(v);
                target.Remove(v);
                v.Dispose();
            }
        }

        /// <summary>Hides separators that have nothing shown before or after them, or that follow another one.</summary>
        internal static void FixSeparators(ToolStripItemCollection items)
        {
            bool seenVisible = false;
            ToolStripSeparator? pending = null;
            foreach (ToolStripItem it in items)
            {
                if (it is ToolStripSeparator sep)
                {
                    sep.Available = false;
                    if (seenVisible && pending == null) pending = sep;
                    continue;
                }
                if (!it.Available) continue;
                if (pending != null) { pending.Available = true; pending = null; }
                seenVisible = true;
            }
        }
    }

    /// <summary>A button; with ButtonStyle Check a click toggles Down before ItemClick.</summary>
    public partial class BarButtonItem : BarItem
    {
        BarButtonStyle buttonStyle;
        bool down;

        public BarButtonItem() { }

        public BarButtonStyle ButtonStyle { get => buttonStyle; set { buttonStyle = value; UpdateViews(); } }
        public bool ActAsDropDown { get; set; }
        public string? ShortcutKeyDisplayString { get; set; }

        object? dropDownControl;

        /// <summary>A PopupMenu or PopupControlContainer opened by the button's arrow.</summary>
        public object? DropDownControl { get => dropDownControl; set { dropDownControl = value; Manager?.Rebuild(); } }

        public bool Down
        {
            get => down;
            set
            {
                if (down == value) return;
                down = value;
                UpdateViews();
                DownChanged?.Invoke(this, new ItemClickEventArgs(this, null));
            }
        }

        public event ItemClickEventHandler? DownChanged;

        bool IsCheck => buttonStyle is BarButtonStyle.Check or BarButtonStyle.CheckDropDown;
        bool HasDropDown => buttonStyle is BarButtonStyle.DropDown or BarButtonStyle.CheckDropDown && DropDownControl != null;

        internal override void OnClick(BarItemLink? link)
        {
            if (IsCheck) Down = !Down;
            base.OnClick(link);
        }

        internal override ToolStripItem CreateView(LinkContext context, LinkPersistInfo? info)
        {
            ToolStripItem view;
            if (context is LinkContext.ToolBar or LinkContext.StatusBar)
            {
                if (HasDropDown)
                {
                    var dd = ActAsDropDown ? (ToolStripDropDownItem)new ToolStripDropDownButton() : new ToolStripSplitButton();
                    AttachDropDown(dd);
                    if (dd is ToolStripSplitButton split) split.ButtonClick += (s, e) => OnClick(LinkOf(dd));
                    view = dd;
                }
                else
                {
                    view = new ToolStripButton();
                    view.Click += (s, e) => OnClick(LinkOf(view));
                }
            }
            else
            {
                var mi = new ToolStripMenuItem();
                if (HasDropDown) AttachDropDown(mi);
                else mi.Click += (s, e) => OnClick(LinkOf(mi));
                view = mi;
            }
            return view;
        }

        void AttachDropDown(ToolStripDropDownItem dd)
        {
            switch (DropDownControl)
            {
                case PopupMenu pm:
                    pm.Attach(dd);
                    break;
                case PopupControlContainer pc:
                    pc.Attach(dd);
                    break;
            }
        }

        internal override void UpdateView(ToolStripItem view, LinkPersistInfo? info)
        {
            base.UpdateView(view, info);
            switch (view)
            {
                case ToolStripButton b: b.Checked = IsCheck && down; break;
                case ToolStripMenuItem m: m.Checked = IsCheck && down; m.ShortcutKeyDisplayString = ShortcutKeyDisplayString; break;
            }
        }
    }

    /// <summary>A submenu: its links show in a drop-down; Popup is raised each time it opens.</summary>
    public partial class BarSubItem : BarItem
    {
        public BarSubItem() { LinksPersistInfo.Changed += (s, e) => UpdateViews(); }

        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();

        public event EventHandler? Popup;

        internal virtual void OnPopup() => Popup?.Invoke(this, EventArgs.Empty);

        internal override ToolStripItem CreateView(LinkContext context, LinkPersistInfo? info)
        {
            ToolStripDropDownItem view = context is LinkContext.ToolBar or LinkContext.StatusBar ? new ToolStripDropDownButton() : new ToolStripMenuItem();
            Fill(view);
            view.DropDownOpening += (s, e) =>
            {
                OnPopup();
                Fill(view);
            };
            return view;
        }

        internal virtual void Fill(ToolStripDropDownItem view)
        {
            ClearItems(view.DropDownItems);
            FillItems(view.DropDownItems, LinksPersistInfo, LinkContext.DropDown);
        }
    }

    /// <summary>A text in a bar; AutoSize Spring makes it take the free width of a status bar.</summary>
    public partial class BarStaticItem : BarItem
    {
        public BarStaticItemSize AutoSize { get; set; } = BarStaticItemSize.Content;

        internal override ToolStripItem CreateView(LinkContext context, LinkPersistInfo? info)
            => context switch
            {
                LinkContext.StatusBar => new ToolStripStatusLabel { Spring = AutoSize == BarStaticItemSize.Spring, TextAlign = ContentAlignment.MiddleLeft },
                LinkContext.ToolBar => new ToolStripLabel(),
                _ => new ToolStripMenuItem { Enabled = false },
            };
    }

    /// <summary>An on/off switch; Checked changes on click and raises CheckedChanged.</summary>
    public partial class BarToggleSwitchItem : BarItem
    {
        bool isChecked;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                UpdateViews();
                CheckedChanged?.Invoke(this, new ItemClickEventArgs(this, null));
            }
        }

        public bool BindableChecked { get => Checked; set => Checked = value; }

        public event ItemClickEventHandler? CheckedChanged;

        internal override void OnClick(BarItemLink? link)
        {
            Checked = !Checked;
            base.OnClick(link);
        }

        internal override ToolStripItem CreateView(LinkContext context, LinkPersistInfo? info)
        {
            ToolStripItem view = context is LinkContext.ToolBar or LinkContext.StatusBar ? new ToolStripButton() : new ToolStripMenuItem();
            view.Click += (s, e) => OnClick(LinkOf(view));
            return view;
        }

        internal override void UpdateView(ToolStripItem view, LinkPersistInfo? info)
        {
            base.UpdateView(view, info);
            view.Text = (Caption ?? string.Empty) + (view is ToolStripButton ? (isChecked ? ": On" : ": Off") : string.Empty);
            if (view is ToolStripButton b) b.Checked = isChecked;
            if (view is ToolStripMenuItem m) m.Checked = isChecked;
        }
    }

    /// <summary>A menu of links opened from a button's arrow (or shown at a point).</summary>
    public partial class PopupMenu : Component, ISupportInitialize
    {
        public PopupMenu(IContainer container) { container.Add(this); }

        public BarManager? Manager { get; set; }
        public string? Name { get; set; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();

        public event EventHandler? Popup;

        public void BeginInit() { }
        public void EndInit() { }

        internal void Attach(ToolStripDropDownItem owner)
        {
            BarItem.FillItems(owner.DropDownItems, LinksPersistInfo, LinkContext.DropDown);
            owner.DropDownOpening += (s, e) =>
            {
                Popup?.Invoke(this, EventArgs.Empty);
                BarItem.ClearItems(owner.DropDownItems);
                BarItem.FillItems(owner.DropDownItems, LinksPersistInfo, LinkContext.DropDown);
            };
        }
    }

    /// <summary>A panel of controls shown as the drop-down of a bar button.</summary>
    public partial class PopupControlContainer : UserControl
    {
        public PopupControlContainer() { BorderStyle = BorderStyle.FixedSingle; }

        public BarManager? Manager { get; set; }

        /// <summary>Hosts the container without disposing it with the host (bars are rebuilt, the container lives on).</summary>
        sealed class Host : ToolStripControlHost
        {
            public Host(Control c) : base(c) { }
            // Mono's host disposes its control even from the finalizer, when the display may be gone: nothing is done then.
            protected override void Dispose(bool disposing) { }
        }

        internal void Attach(ToolStripDropDownItem owner)
        {
            var host = new Host(this) { AutoSize = false, Size = Size, Margin = Padding.Empty, Padding = Padding.Empty };
            var dropDown = new ToolStripDropDown { Padding = Padding.Empty, AutoSize = true };
            dropDown.Items.Add(host);
            owner.DropDown = dropDown;
            owner.DropDownOpening += (s, e) => { Visible = true; host.Size = Size; };
        }
    }
}
