// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Utils;

namespace DevExpress.XtraBars.Docking
{
    public enum DockingStyle { Float, Top, Bottom, Left, Right, Fill }
    public enum DockVisibility { Visible, Hidden, AutoHide }
    public enum HitTest { None, Client, Caption, Border, TabPanel }

    public class VisibilityChangedEventArgs : EventArgs
    {
        internal VisibilityChangedEventArgs(DockPanel panel, DockVisibility visibility, DockVisibility oldVisibility)
        {
            Panel = panel; Visibility = visibility; OldVisibility = oldVisibility;
        }

        internal DockPanel Panel { get; }
        internal DockVisibility Visibility { get; }
        internal DockVisibility OldVisibility { get; }
    }

    public class DockPanelHitInfo
    {
        internal DockPanelHitInfo(HitTest hitTest) { HitTest = hitTest; }
        public HitTest HitTest { get; }
    }

    public class DockPanelOptions
    {
        /// <summary>
        /// Only ShowCloseButton is read in this stub; the other options are stored and ignored,
        /// unlike DevExpress, where they add caption buttons and allow floating.
        /// </summary>
        public bool AllowDockAsTabbedDocument { get; set; } = true;
        public bool AllowFloating { get; set; } = true;
        public bool FloatOnDblClick { get; set; } = true;
        public bool ShowAutoHideButton { get; set; } = true;
        public bool ShowCloseButton { get; set; } = true;
        public bool ShowMaximizeButton { get; set; } = true;
        public bool ShowMinimizeButton { get; set; } = true;
    }

    /// <summary>The client area of a dock panel; it fills the panel below the caption.</summary>
    public class ControlContainer : Panel
    {
        public ControlContainer()
        {
            base.Dock = DockStyle.Fill;
        }
    }

    /// <summary>
    /// A dockable pane. A panel with a ControlContainer shows a caption (with a close button) above
    /// its content; a panel holding other dock panels either shows them as tabs (Tabbed, the
    /// active child's caption on top and a tab per visible child below) or splits its area among
    /// them in proportion to their sizes. A panel is hidden (and its container with it once no
    /// child is left) when its Visibility is Hidden.
    /// </summary>
    public class DockPanel : Panel
    {
        internal const int CaptionHeight = 21;
        internal const int TabHeight = 22;

        DockingStyle dock = DockingStyle.Fill;
        DockVisibility visibility = DockVisibility.Visible;
        DockPanel? activeChild;
        bool tabbed;
        readonly Dictionary<DockPanel, double> weights = new Dictionary<DockPanel, double>();

        public DockPanel()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            UpdatePadding();
        }

        internal DockManager? Manager { get; set; }
        internal Splitter? Splitter { get; set; }

        public Guid ID { get; set; }
        public DockPanelOptions Options { get; } = new DockPanelOptions();
        public Size OriginalSize { get; set; }
        public DockingStyle SavedDock { get; set; }
        public int SavedIndex { get; set; }
        public DockPanel? SavedParent { get; set; }
        public bool SavedMdiDocument { get; set; }
        public int SavedMdiDocumentIndex { get; set; }
        public Point FloatLocation { get; set; }
        public Size FloatSize { get; set; }
        public bool FloatVertical { get; set; }
        public bool DockedAsTabbedDocument { get; set; }

        public new DockingStyle Dock
        {
            get => dock;
            set
            {
                dock = value;
                if (ParentPanel == null && !DockedAsTabbedDocument) ApplyDock();
                ParentPanel?.PerformLayout();
            }
        }

        public bool Tabbed
        {
            get => tabbed;
            set { tabbed = value; UpdatePadding(); PerformLayout(); Invalidate(); }
        }

        public DockPanel? ActiveChild
        {
            get => activeChild != null && ChildPanels.Contains(activeChild) && activeChild.visibility != DockVisibility.Hidden ? activeChild : ChildPanels.FirstOrDefault(p => p.visibility != DockVisibility.Hidden);
            set
            {
                activeChild = value;
                PerformLayout();
                Invalidate();
            }
        }

        public DockVisibility Visibility
        {
            get => visibility;
            set
            {
                if (visibility == value) return;
                var old = visibility;
                visibility = value;
                // AutoHide counts as shown here, the same as Visible; DevExpress collapses such a
                // panel to a tab at the form's edge.
                if (value != DockVisibility.Hidden)
                {
                    if (Parent == null && !DockedAsTabbedDocument) Manager?.AttachToForm(this);
                    // A document's tab group may have been hidden with it; it shows again with the panel.
                    if (DockedAsTabbedDocument)
                        for (var p = Parent; p != null && p is not Form; p = p.Parent)
                            if (!p.Visible) p.Visible = true;
                    if (ParentPanel is DockPanel parent)
                    {
                        if (parent.Tabbed) parent.activeChild = this;
                        if (parent.visibility == DockVisibility.Hidden) parent.Visibility = DockVisibility.Visible;
                    }
                }
                UpdateShown();
                ParentPanel?.UpdateShown();
                ParentPanel?.PerformLayout();
                ParentPanel?.Invalidate();
                VisibilityChanged?.Invoke(this, new VisibilityChangedEventArgs(this, value, old));
            }
        }

        public event EventHandler<VisibilityChangedEventArgs>? VisibilityChanged;

        public void Show() => Visibility = DockVisibility.Visible;
        public void Hide() => Visibility = DockVisibility.Hidden;

        public DockPanelHitInfo GetHitInfo(Point point)
        {
            if (!ClientRectangle.Contains(point)) return new DockPanelHitInfo(HitTest.None);
            if (ShowsCaption && point.Y < CaptionHeight) return new DockPanelHitInfo(HitTest.Caption);
            if (IsContainer && Tabbed && point.Y >= ClientSize.Height - TabHeight) return new DockPanelHitInfo(HitTest.TabPanel);
            return new DockPanelHitInfo(HitTest.Client);
        }

        internal DockPanel? ParentPanel => Parent as DockPanel;
        internal IEnumerable<DockPanel> ChildPanels => Controls.OfType<DockPanel>();
        internal bool IsContainer => Controls.OfType<DockPanel>().Any();

        /// <summary>Panels inside a tabbed container or hosted as a document draw no caption of their own.</summary>
        bool ShowsCaption => !(ParentPanel?.Tabbed ?? false) && !DockedAsTabbedDocument && !(IsContainer && !Tabbed);

        /// <summary>The panel whose caption and close button this panel shows.</summary>
        DockPanel CaptionPanel => IsContainer && Tabbed ? ActiveChild ?? this : this;

        Rectangle CloseButtonBounds => new Rectangle(ClientSize.Width - CaptionHeight + 3, 3, CaptionHeight - 6, CaptionHeight - 6);

        internal void ApplyDock()
        {
            // Float maps to Fill in this stub, so the panel stays on the form; DevExpress shows a
            // floating panel in its own window.
            base.Dock = dock switch
            {
                DockingStyle.Left => DockStyle.Left,
                DockingStyle.Right => DockStyle.Right,
                DockingStyle.Top => DockStyle.Top,
                DockingStyle.Bottom => DockStyle.Bottom,
                _ => DockStyle.Fill
            };
            if (Splitter != null) Splitter.Dock = base.Dock is DockStyle.Fill ? DockStyle.None : base.Dock;
        }

        internal void UpdateShown()
        {
            bool shown = visibility != DockVisibility.Hidden && (!IsContainer || ChildPanels.Any(p => p.visibility != DockVisibility.Hidden))
                && (ParentPanel is not { Tabbed: true } parent || ReferenceEquals(parent.ActiveChild, this));
            Visible = shown;
            if (Splitter != null) Splitter.Visible = shown && base.Dock != DockStyle.Fill;
        }

        void UpdatePadding()
        {
            int top = ShowsCaption || (IsContainer && Tabbed) ? CaptionHeight : 0;
            int bottom = IsContainer && Tabbed ? TabHeight : 0;
            var p = new Padding(0, top, 0, bottom);
            if (Padding != p) Padding = p;
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is DockPanel child)
            {
                child.Manager ??= Manager;
                ((Control)child).Dock = DockStyle.None;
                UpdatePadding();
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            if (e.Control is DockPanel child) weights.Remove(child);
            UpdatePadding();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            UpdatePadding();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            UpdatePadding();
            base.OnLayout(levent);
            if (!IsContainer) return;
            var area = DisplayRectangle;
            var children = ChildPanels.Where(p => p.visibility != DockVisibility.Hidden).ToList();
            if (Tabbed)
            {
                var active = ActiveChild;
                foreach (var child in ChildPanels)
                {
                    child.Visible = ReferenceEquals(child, active);
                    if (ReferenceEquals(child, active)) child.Bounds = area;
                }
                return;
            }
            foreach (var child in ChildPanels) child.UpdateShown();
            if (children.Count == 0) return;
            // Children stack top to bottom in a left/right-docked container, side by side otherwise.
            bool vertical = dock is DockingStyle.Left or DockingStyle.Right || (dock is DockingStyle.Fill or DockingStyle.Float && area.Height > area.Width);
            foreach (var child in children)
                if (!weights.ContainsKey(child)) weights[child] = Math.Max(1, vertical ? child.Height : child.Width);
            double total = children.Sum(c => weights[c]);
            double pos = vertical ? area.Top : area.Left;
            int length = vertical ? area.Height : area.Width;
            for (int i = 0; i < children.Count; i++)
            {
                double size = i == children.Count - 1 ? (vertical ? area.Bottom : area.Right) - pos : length * weights[children[i]] / total;
                children[i].Bounds = vertical
                    ? new Rectangle(area.Left, (int)pos, area.Width, (int)Math.Round(size))
                    : new Rectangle((int)pos, area.Top, (int)Math.Round(size), area.Height);
                pos += Math.Round(size);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            if (ShowsCaption || (IsContainer && Tabbed))
            {
                var caption = new Rectangle(0, 0, ClientSize.Width, CaptionHeight);
                using (var back = new SolidBrush(SystemColors.ControlLight)) g.FillRectangle(back, caption);
                g.DrawLine(SystemPens.ControlDark, 0, CaptionHeight - 1, ClientSize.Width, CaptionHeight - 1);
                using var bold = new Font(Font, FontStyle.Bold);
                TextRenderer.DrawText(g, CaptionPanel.Text, bold, new Rectangle(6, 0, ClientSize.Width - CaptionHeight - 6, CaptionHeight), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                if (CaptionPanel.Options.ShowCloseButton)
                {
                    var b = CloseButtonBounds;
                    g.DrawLine(SystemPens.ControlText, b.Left + 3, b.Top + 3, b.Right - 3, b.Bottom - 3);
                    g.DrawLine(SystemPens.ControlText, b.Right - 3, b.Top + 3, b.Left + 3, b.Bottom - 3);
                }
            }
            if (IsContainer && Tabbed)
            {
                g.FillRectangle(SystemBrushes.Control, 0, ClientSize.Height - TabHeight, ClientSize.Width, TabHeight);
                foreach (var (child, bounds) in TabBounds(g))
                {
                    bool active = ReferenceEquals(child, ActiveChild);
                    g.FillRectangle(active ? SystemBrushes.Window : SystemBrushes.ControlLight, bounds);
                    g.DrawRectangle(SystemPens.ControlDark, bounds);
                    TextRenderer.DrawText(g, child.Text, Font, bounds, SystemColors.ControlText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
                }
            }
        }

        IEnumerable<(DockPanel child, Rectangle bounds)> TabBounds(Graphics g)
        {
            int x = 2, y = ClientSize.Height - TabHeight;
            foreach (var child in ChildPanels.Where(p => p.visibility != DockVisibility.Hidden))
            {
                int w = TextRenderer.MeasureText(g, child.Text, Font).Width + 16;
                yield return (child, new Rectangle(x, y + 1, w, TabHeight - 4));
                x += w + 1;
            }
        }

        /// <summary>
        /// Dragging a caption does nothing in this stub, while DevExpress lets the user drag panels
        /// to dock or float them.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left) return;
            if ((ShowsCaption || (IsContainer && Tabbed)) && CaptionPanel.Options.ShowCloseButton && CloseButtonBounds.Contains(e.Location))
            {
                // The close button only hides the panel here; DevExpress also raises the dock
                // manager's ClosingPanel event, which can cancel the close.
                CaptionPanel.Hide();
                return;
            }
            if (IsContainer && Tabbed)
            {
                using var g = CreateGraphics();
                foreach (var (child, bounds) in TabBounds(g).ToList())
                    if (bounds.Contains(e.Location)) { ActiveChild = child; return; }
            }
        }
    }
}
