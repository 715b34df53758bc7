// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Linq;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars.Docking2010.Views;
using Microsoft.Win32;

namespace DevExpress.XtraBars.Docking2010
{
    /// <summary>Shows its view's documents in the container control (filling what the docked panels leave).</summary>
    public class DocumentManager : Component, ISupportInitialize
    {
        ContainerControl? containerControl;
        BaseView? view;
        int initCount;

        public DocumentManager() { }
        public DocumentManager(IContainer container) : this() { container.Add(this); }

        public ContainerControl? ContainerControl
        {
            get => containerControl;
            set { containerControl = value; Attach(); }
        }

        public BaseView? View
        {
            get => view;
            set
            {
                if (view != null && !ReferenceEquals(view, value)) view.Detach();
                view = value;
                if (view != null) view.Manager = this;
                Attach();
            }
        }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();
        public IDXMenuManager? MenuManager { get; set; }
        public ToolTipController? ToolTipController { get; set; }
        public DocumentActivationScope DocumentActivationScope { get; set; }

        public void BeginUpdate() => view?.BeginUpdate();
        public void EndUpdate() => view?.EndUpdate();

        void ISupportInitialize.BeginInit() => initCount++;

        void ISupportInitialize.EndInit()
        {
            if (initCount > 0) initCount--;
            Attach();
        }

        void Attach()
        {
            if (initCount == 0 && containerControl != null) view?.AttachTo(containerControl);
        }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views
{
    public enum DocumentActivationScope { Default, AllGroups, DocumentGroup, Cross }

    public class DocumentEventArgs : EventArgs
    {
        internal DocumentEventArgs(BaseDocument document) { Document = document; }
        public BaseDocument Document { get; }
    }

    public class DocumentCancelEventArgs : CancelEventArgs
    {
        internal DocumentCancelEventArgs(BaseDocument document) { Document = document; }
        public BaseDocument Document { get; }
    }

    /// <summary>
    /// This stub's arguments carry only Cancel, with no menu to change. In DevExpress, the handler
    /// also gets the menu that is about to be shown, so it can add or remove items.
    /// </summary>
    public class ViewPopupMenuShowingEventArgs : CancelEventArgs { }

    public class DocumentProperties
    {
        /// <summary>
        /// AllowClose, AllowFloat and AllowFloatOnDoubleClick are only stored in this stub. The
        /// close paths (the tabbed view's middle click, the widget tile's × and the widget
        /// controller) close a document whatever AllowClose says, and nothing floats. In
        /// DevExpress, AllowClose set to False keeps the user from closing the document, and the
        /// float options control whether it can be floated.
        /// </summary>
        public DefaultBoolean AllowClose { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean AllowFloat { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean AllowFloatOnDoubleClick { get; set; } = DefaultBoolean.Default;
    }

    /// <summary>A document of a view: its control (given, or found by ControlName among the form's dock panels) and caption.</summary>
    public abstract class BaseDocument : Component, ISupportInitialize
    {
        Control? control;
        string? caption;

        protected BaseDocument() { }
        protected BaseDocument(IContainer container) { container.Add(this); }

        internal BaseView? View { get; set; }

        public string? ControlName { get; set; }
        /// <summary>
        /// FloatLocation and FloatSize are only stored, because no document is ever shown floating
        /// in this stub. In DevExpress they set the position and size of a document's floating
        /// window.
        /// </summary>
        public Point FloatLocation { get; set; }
        public Size FloatSize { get; set; }
        public DocumentProperties Properties { get; } = new DocumentProperties();
        public object? Tag { get; set; }
        public bool IsMaximized { get; internal set; }

        public string? Caption
        {
            get => caption ?? control?.Text;
            set { caption = value; View?.OnDocumentChanged(this); }
        }

        public Control Control
        {
            get
            {
                if (control == null && ControlName != null)
                    control = DevExpress.XtraBars.Docking.DockManager.FindPanel(View?.Manager?.ContainerControl, ControlName);
                return control!;
            }
            internal set => control = value;
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class DocumentCollection : Collection<BaseDocument>
    {
        readonly BaseView view;
        internal DocumentCollection(BaseView view) { this.view = view; }

        public void AddRange(BaseDocument[] documents) { foreach (var d in documents) Add(d); }

        protected override void InsertItem(int index, BaseDocument item)
        {
            item.View = view;
            base.InsertItem(index, item);
            view.OnDocumentsChanged();
            view.RaiseDocumentAdded(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            view.OnDocumentRemoved(item);
            view.OnDocumentsChanged();
        }

        protected override void ClearItems()
        {
            var items = this.ToList();
            base.ClearItems();
            foreach (var item in items) view.OnDocumentRemoved(item);
            view.OnDocumentsChanged();
        }
    }

    /// <summary>How a document manager shows its documents: a host control filling the container.</summary>
    public abstract class BaseView : Component, ISupportInitialize
    {
        int updates;
        Control? host;

        protected BaseView() { Documents = new DocumentCollection(this); }
        protected BaseView(IContainer container) : this() { container.Add(this); }

        internal DocumentManager? Manager { get; set; }

        public DocumentCollection Documents { get; }

        public event EventHandler<DocumentEventArgs>? DocumentAdded;
        public event EventHandler<DocumentCancelEventArgs>? DocumentClosing;
        public event EventHandler<DocumentEventArgs>? DocumentClosed;
        public event EventHandler<ViewPopupMenuShowingEventArgs>? PopupMenuShowing;

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() => OnDocumentsChanged();

        public void BeginUpdate() { updates++; host?.SuspendLayout(); }

        public void EndUpdate()
        {
            if (updates == 0) return;
            updates--;
            host?.ResumeLayout(true);
            if (updates == 0) OnDocumentsChanged();
        }

        /// <summary>Adds a document showing <paramref name="control"/>.</summary>
        public BaseDocument AddDocument(Control control, string caption)
        {
            var document = CreateDocument();
            document.Control = control;
            document.Caption = caption;
            Documents.Add(document);
            OnDocumentActivated(document);
            return document;
        }

        /// <summary>Removes the document whose control is <paramref name="control"/>; nothing happens when there is none.</summary>
        public void RemoveDocument(Control control)
        {
            var document = Documents.FirstOrDefault(d => ReferenceEquals(d.Control, control));
            if (document != null) Documents.Remove(document);
        }

        internal abstract BaseDocument CreateDocument();

        internal void RaiseDocumentAdded(BaseDocument document) => DocumentAdded?.Invoke(this, new DocumentEventArgs(document));

        /// <summary>Closes a document as the user would: DocumentClosing may cancel; the control is disposed.</summary>
        internal bool CloseDocument(BaseDocument document)
        {
            var args = new DocumentCancelEventArgs(document);
            DocumentClosing?.Invoke(this, args);
            if (args.Cancel) return false;
            var control = document.Control;
            Documents.Remove(document);
            DocumentClosed?.Invoke(this, new DocumentEventArgs(document));
            control?.Dispose();
            return true;
        }

        internal bool RaisePopupMenuShowing()
        {
            var args = new ViewPopupMenuShowingEventArgs();
            PopupMenuShowing?.Invoke(this, args);
            return !args.Cancel;
        }

        internal Control? Host => host;

        internal void AttachTo(ContainerControl container)
        {
            host ??= CreateHost();
            if (!ReferenceEquals(host.Parent, container))
            {
                host.Dock = DockStyle.Fill;
                container.Controls.Add(host);
                // Docked controls are laid out from the last to the first, so the filling host goes
                // before every other docked control (controls that are not docked stay on top).
                var controls = container.Controls;
                int first = controls.Cast<Control>().Where(c => !ReferenceEquals(c, host) && c.Dock != DockStyle.None)
                    .Select(c => controls.GetChildIndex(c)).DefaultIfEmpty(controls.Count - 1).Min();
                controls.SetChildIndex(host, first);
            }
            OnDocumentsChanged();
        }

        internal void Detach()
        {
            host?.Parent?.Controls.Remove(host);
        }

        internal abstract Control CreateHost();

        /// <summary>Brings the host in line with the documents.</summary>
        internal void OnDocumentsChanged()
        {
            if (updates == 0 && host != null) SyncHost();
        }

        internal abstract void SyncHost();
        internal virtual void OnDocumentRemoved(BaseDocument document) { }
        internal virtual void OnDocumentChanged(BaseDocument document) => OnDocumentsChanged();
        internal virtual void OnDocumentActivated(BaseDocument document) { }

        #region layout

        const string RegistryValueName = "Layout";

        public void SaveLayoutToRegistry(string path)
        {
            using var key = Registry.CurrentUser.CreateSubKey(path);
            key.SetValue(RegistryValueName, SaveLayout().ToString());
        }

        public void RestoreLayoutFromRegistry(string path)
        {
            using var key = Registry.CurrentUser.OpenSubKey(path);
            if (key?.GetValue(RegistryValueName) is string xml) RestoreLayout(XDocument.Parse(xml));
        }

        public void RestoreLayoutFromStream(Stream stream) => RestoreLayout(XDocument.Load(stream));

        internal static XElement Property(string name, object? value) => new XElement("property", new XAttribute("name", name), value?.ToString() ?? string.Empty);

        internal static string? Value(XElement item, string name) => item.Elements("property").FirstOrDefault(e => (string?)e.Attribute("name") == name)?.Value;

        internal abstract XDocument SaveLayout();
        internal abstract void RestoreLayout(XDocument doc);

        #endregion
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
    public class Document : BaseDocument
    {
        string? tooltip;

        public Document() { }
        public Document(IContainer container) : base(container) { }

        public string? Tooltip { get => tooltip; set { tooltip = value; View?.OnDocumentChanged(this); } }
    }

    public class DocumentGroupItemCollection : Collection<Document>
    {
        readonly DocumentGroup group;
        internal DocumentGroupItemCollection(DocumentGroup group) { this.group = group; }

        public void AddRange(Document[] documents) { foreach (var d in documents) Add(d); }

        protected override void InsertItem(int index, Document item) { base.InsertItem(index, item); group.Changed(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); group.Changed(); }
        protected override void ClearItems() { base.ClearItems(); group.Changed(); }
    }

    /// <summary>Documents shown as the tabs of one tab control.</summary>
    public class DocumentGroup : Component, ISupportInitialize
    {
        bool visible = true;
        int updates;

        public DocumentGroup() { Items = new DocumentGroupItemCollection(this); }
        public DocumentGroup(IContainer container) : this() { container.Add(this); }

        internal TabbedView? View { get; set; }
        public DocumentGroupItemCollection Items { get; }

        public bool Visible
        {
            get => visible;
            set { visible = value; Changed(); }
        }

        public void BeginUpdate() => updates++;

        public void EndUpdate()
        {
            if (updates > 0) updates--;
            Changed();
        }

        internal void Changed() { if (updates == 0) View?.OnDocumentsChanged(); }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class DocumentGroupCollection : Collection<DocumentGroup>
    {
        readonly TabbedView view;
        internal DocumentGroupCollection(TabbedView view) { this.view = view; }

        public void AddRange(DocumentGroup[] groups) { foreach (var g in groups) Add(g); }

        protected override void InsertItem(int index, DocumentGroup item) { item.View = view; base.InsertItem(index, item); view.OnDocumentsChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); view.OnDocumentsChanged(); }
    }

    public class Length
    {
        public double UnitValue { get; set; } = 1;
    }

    /// <summary>A slot of the view's root container holding one document group; its share is Length.UnitValue.</summary>
    public class DockingContainer
    {
        public DocumentGroup? Element { get; set; }
        public Length Length { get; } = new Length();
    }

    public class DockingContainerNodes : Collection<DockingContainer>
    {
        public void AddRange(DockingContainer[] nodes) { foreach (var n in nodes) Add(n); }
    }

    public class RootContainer
    {
        public Orientation Orientation { get; set; } = Orientation.Horizontal;
        public DockingContainerNodes Nodes { get; } = new DockingContainerNodes();
    }

    public class DocumentGroupProperties
    {
        public bool ShowDocumentSelectorButton { get; set; } = true;
    }

    /// <summary>
    /// Document groups side by side (shares from the root container's nodes), each a tab control
    /// with a page per document. A middle click on a tab asks to close it (DocumentClosing).
    /// </summary>
    public class TabbedView : BaseView
    {
        public TabbedView() { DocumentGroups = new DocumentGroupCollection(this); }
        public TabbedView(IContainer container) : this() { container.Add(this); }

        public DocumentGroupCollection DocumentGroups { get; }
        /// <summary>
        /// ShowDocumentSelectorButton is only stored, and the tab controls built here never show
        /// such a button. In DevExpress it shows a button on the group that lists the group's
        /// documents.
        /// </summary>
        public DocumentGroupProperties DocumentGroupProperties { get; } = new DocumentGroupProperties();
        public RootContainer RootContainer { get; } = new RootContainer();

        readonly Dictionary<DocumentGroup, TabControl> tabs = new Dictionary<DocumentGroup, TabControl>();

        internal override BaseDocument CreateDocument() => new Document();

        internal override Control CreateHost()
        {
            var host = new Panel();
            host.Layout += (s, e) => LayoutGroups();
            return host;
        }

        internal override void OnDocumentActivated(BaseDocument document)
        {
            if (document is Document d && !DocumentGroups.Any(g => g.Items.Contains(d)))
            {
                if (DocumentGroups.Count == 0) DocumentGroups.Add(new DocumentGroup());
                DocumentGroups[0].Items.Add(d);
            }
        }

        internal override void OnDocumentRemoved(BaseDocument document)
        {
            foreach (var g in DocumentGroups)
                if (document is Document d) g.Items.Remove(d);
            var control = document.Control;
            if (control != null && control.Parent is TabPage page) page.Controls.Remove(control);
        }

        TabControl TabsOf(DocumentGroup group)
        {
            if (tabs.TryGetValue(group, out var tc)) return tc;
            tc = new TabControl { ShowToolTips = true };
            tc.MouseUp += (s, e) =>
            {
                if (e.Button == MouseButtons.Middle)
                {
                    for (int i = 0; i < tc.TabCount; i++)
                        if (tc.GetTabRect(i).Contains(e.Location) && tc.TabPages[i].Tag is BaseDocument doc) { CloseDocument(doc); return; }
                }
                else if (e.Button == MouseButtons.Right) RaisePopupMenuShowing();
            };
            return tabs[group] = tc;
        }

        internal override void SyncHost()
        {
            var host = Host;
            if (host == null) return;
            host.SuspendLayout();
            foreach (var group in DocumentGroups)
            {
                var tc = TabsOf(group);
                if (!ReferenceEquals(tc.Parent, host)) host.Controls.Add(tc);
                var docs = group.Items.Where(d => Documents.Contains(d) && d.Control != null).ToList();
                // Pages for the group's documents, in order; a page per document, its control filling it.
                foreach (TabPage page in tc.TabPages.Cast<TabPage>().ToList())
                    if (page.Tag is not Document d || !docs.Contains(d)) { tc.TabPages.Remove(page); page.Dispose(); }
                for (int i = 0; i < docs.Count; i++)
                {
                    var doc = docs[i];
                    var page = tc.TabPages.Cast<TabPage>().FirstOrDefault(p => ReferenceEquals(p.Tag, doc));
                    if (page == null) { page = new TabPage { Tag = doc }; tc.TabPages.Insert(i, page); }
                    page.Text = doc.Caption ?? doc.Control.Text;
                    page.ToolTipText = doc.Tooltip ?? string.Empty;
                    var control = doc.Control;
                    if (!ReferenceEquals(control.Parent, page))
                    {
                        control.Parent?.Controls.Remove(control);
                        page.Controls.Add(control);
                    }
                    control.Dock = DockStyle.Fill;
                }
                tc.Visible = group.Visible && docs.Count > 0;
            }
            foreach (var stale in tabs.Keys.Where(g => !DocumentGroups.Contains(g)).ToList()) { tabs[stale].Dispose(); tabs.Remove(stale); }
            host.ResumeLayout(false);
            LayoutGroups();
        }

        void LayoutGroups()
        {
            var host = Host;
            if (host == null) return;
            var shown = DocumentGroups.Where(g => tabs.TryGetValue(g, out var tc) && tc.Visible).ToList();
            if (shown.Count == 0) return;
            double Share(DocumentGroup g) => RootContainer.Nodes.FirstOrDefault(n => ReferenceEquals(n.Element, g))?.Length.UnitValue ?? 1;
            double total = shown.Sum(Share);
            bool horizontal = RootContainer.Orientation == Orientation.Horizontal;
            var area = host.ClientRectangle;
            double pos = horizontal ? area.Left : area.Top;
            for (int i = 0; i < shown.Count; i++)
            {
                double size = i == shown.Count - 1 ? (horizontal ? area.Right : area.Bottom) - pos : (horizontal ? area.Width : area.Height) * Share(shown[i]) / total;
                tabs[shown[i]].Bounds = horizontal
                    ? new Rectangle((int)pos, area.Top, (int)Math.Round(size) - (i < shown.Count - 1 ? 2 : 0), area.Height)
                    : new Rectangle(area.Left, (int)pos, area.Width, (int)Math.Round(size) - (i < shown.Count - 1 ? 2 : 0));
                pos += Math.Round(size);
            }
        }

        internal override XDocument SaveLayout()
        {
            var items = new List<XElement>();
            foreach (var (group, gi) in DocumentGroups.Select((g, i) => (g, i)))
                foreach (var (doc, di) in group.Items.Select((d, i) => (d, i)))
                    items.Add(new XElement("property", new XAttribute("name", "Item"),
                        Property("ParentName", "DocumentGroup" + gi), Property("Index", di),
                        Property("IsSelected", tabs.TryGetValue(group, out var tc) && ReferenceEquals(tc.SelectedTab?.Tag, doc) ? "true" : "false"),
                        Property("Name", doc.Control?.Name ?? doc.ControlName), Property("TypeName", "Document")));
            foreach (var (group, gi) in DocumentGroups.Select((g, i) => (g, i)))
            {
                var node = RootContainer.Nodes.FirstOrDefault(n => ReferenceEquals(n.Element, group));
                items.Add(new XElement("property", new XAttribute("name", "Item"),
                    Property("Parent", "DockingContainer0"), Property("Element", "DocumentGroup" + gi), Property("Index", gi),
                    new XElement("property", new XAttribute("name", "Length"), new XAttribute("isnull", "true"), new XAttribute("iskey", "true"),
                        Property("UnitValue", (node?.Length.UnitValue ?? 1).ToString(System.Globalization.CultureInfo.InvariantCulture))),
                    Property("TypeName", "DockingContainer")));
                items.Add(new XElement("property", new XAttribute("name", "Item"), Property("Index", gi), Property("Name", "DocumentGroup" + gi), Property("TypeName", "DocumentGroup")));
            }
            for (int i = 0; i < items.Count; i++) items[i].Attribute("name")!.Value = "Item" + (i + 1);
            return new XDocument(new XElement("XtraSerializer", new XAttribute("version", "1.0"), new XAttribute("application", "TabbedView"),
                new XElement("property", new XAttribute("name", "Items"), new XAttribute("iskey", "true"), new XAttribute("value", items.Count), items)));
        }

        /// <summary>Puts each listed document (by control name) in the group named by its ParentName, in Index order, and applies the groups' shares.</summary>
        internal override void RestoreLayout(XDocument doc)
        {
            var list = doc.Root?.Elements("property").FirstOrDefault(e => (string?)e.Attribute("name") == "Items");
            if (list == null) return;
            var items = list.Elements("property").ToList();
            int GroupIndex(string? name) => name != null && name.StartsWith("DocumentGroup", StringComparison.Ordinal) && int.TryParse(name.Substring("DocumentGroup".Length), out int n) ? n : -1;
            var placements = items.Where(i => Value(i, "TypeName") == "Document")
                .Select(i => (name: Value(i, "Name"), group: GroupIndex(Value(i, "ParentName")), index: int.TryParse(Value(i, "Index"), out int x) ? x : 0))
                .Where(p => p.group >= 0).ToList();
            if (placements.Count == 0) return;
            BeginUpdate();
            while (DocumentGroups.Count <= placements.Max(p => p.group)) DocumentGroups.Add(new DocumentGroup());
            foreach (var (name, group, _) in placements.OrderBy(p => p.group).ThenBy(p => p.index))
            {
                var d = Documents.OfType<Document>().FirstOrDefault(x => (x.Control?.Name ?? x.ControlName) == name);
                if (d == null) continue;
                foreach (var g in DocumentGroups) g.Items.Remove(d);
                DocumentGroups[group].Items.Add(d);
            }
            foreach (var item in items.Where(i => Value(i, "TypeName") == "DockingContainer"))
            {
                int g = GroupIndex(Value(item, "Element"));
                var length = item.Elements("property").FirstOrDefault(e => (string?)e.Attribute("name") == "Length");
                if (g < 0 || g >= DocumentGroups.Count || length == null) continue;
                if (!double.TryParse(Value(length, "UnitValue"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double unit)) continue;
                var node = RootContainer.Nodes.FirstOrDefault(n => ReferenceEquals(n.Element, DocumentGroups[g]));
                if (node == null) RootContainer.Nodes.Add(node = new DockingContainer { Element = DocumentGroups[g] });
                node.Length.UnitValue = unit;
            }
            EndUpdate();
        }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.Widget
{
    public enum LayoutMode { FlowLayout, Table }

    public class Document : BaseDocument
    {
        int width = 400, height = 400;

        public Document() { }
        public Document(IContainer container) : base(container) { }

        public int Width { get => width; set { width = value; View?.OnDocumentChanged(this); } }
        public int Height { get => height; set { height = value; View?.OnDocumentChanged(this); } }
    }

    public class WidgetRootContainer
    {
        public Orientation Orientation { get; set; } = Orientation.Horizontal;
    }

    public class FlowLayoutItemCollection
    {
        readonly WidgetView view;
        int updates;
        internal FlowLayoutItemCollection(WidgetView view) { this.view = view; }

        /// <summary>
        /// Clear removes nothing in this stub, since the collection holds no items; it only
        /// refreshes the host. In DevExpress, Clear empties the flow layout's item collection.
        /// </summary>
        public void Clear() => view.OnDocumentsChanged();
        public void BeginUpdate() => updates++;
        public void EndUpdate() { if (updates > 0) updates--; if (updates == 0) view.OnDocumentsChanged(); }
    }

    public class FlowLayoutProperties
    {
        internal FlowLayoutProperties(WidgetView view) { FlowLayoutItems = new FlowLayoutItemCollection(view); }
        public FlowLayoutItemCollection FlowLayoutItems { get; }
    }

    /// <summary>Restores, closes and closes all documents of a widget view as the user would.</summary>
    public class WidgetViewController
    {
        readonly WidgetView view;
        internal WidgetViewController(WidgetView view) { this.view = view; }

        public bool Close(BaseDocument document) => view.CloseDocument(document);

        public void CloseAll()
        {
            foreach (var d in view.Documents.ToList()) view.CloseDocument(d);
        }

        public void Restore(Document document)
        {
            document.IsMaximized = false;
            view.OnDocumentsChanged();
        }
    }

    /// <summary>
    /// Documents as tiles of their Width×Height flowing across a scrolling panel, each with a
    /// caption bar (double click maximizes/restores, × closes).
    /// </summary>
    public class WidgetView : BaseView
    {
        readonly Dictionary<BaseDocument, Panel> tiles = new Dictionary<BaseDocument, Panel>();
        BaseDocument? activeDocument;

        public WidgetView()
        {
            Controller = new WidgetViewController(this);
            FlowLayoutProperties = new FlowLayoutProperties(this);
            // FloatDocuments is a second collection bound to this view, so adding to it sets the
            // document's View and raises DocumentAdded. SyncHost and SaveLayout read only
            // Documents, so these documents are never shown or saved. In DevExpress, floating
            // documents are shown in their own floating windows.
            FloatDocuments = new DocumentCollection(this);
        }

        public WidgetView(IContainer container) : this() { container.Add(this); }

        /// <summary>
        /// LayoutMode is only stored, and the host is always a flow layout panel. In DevExpress,
        /// Table mode arranges the documents in rows and columns instead of flowing them.
        /// </summary>
        public LayoutMode LayoutMode { get; set; }
        public WidgetRootContainer RootContainer { get; } = new WidgetRootContainer();
        public int CustomResizeZoneThickness { get; set; }
        public DocumentCollection FloatDocuments { get; }
        public WidgetViewController Controller { get; }
        public FlowLayoutProperties FlowLayoutProperties { get; }
        public BaseDocument? ActiveDocument => activeDocument != null && Documents.Contains(activeDocument) ? activeDocument : null;

        public void ScrollToActiveDocument(Document document)
        {
            activeDocument = document;
            if (tiles.TryGetValue(document, out var tile) && Host is ScrollableControl host) host.ScrollControlIntoView(tile);
        }

        internal override BaseDocument CreateDocument() => new Document();
        internal override void OnDocumentActivated(BaseDocument document) => activeDocument = document;

        internal override Control CreateHost() => new FlowLayoutPanel { AutoScroll = true, WrapContents = true, FlowDirection = FlowDirection.LeftToRight, BackColor = SystemColors.ControlLight };

        internal override void OnDocumentRemoved(BaseDocument document)
        {
            if (tiles.TryGetValue(document, out var tile))
            {
                var control = document.Control;
                if (control != null && ReferenceEquals(control.Parent, tile)) tile.Controls.Remove(control);
                tile.Parent?.Controls.Remove(tile);
                tile.Dispose();
                tiles.Remove(document);
            }
            if (ReferenceEquals(activeDocument, document)) activeDocument = null;
        }

        Panel TileOf(Document doc)
        {
            if (tiles.TryGetValue(doc, out var tile)) return tile;
            tile = new Panel { Margin = new Padding(4), Padding = new Padding(1, DockingCaption, 1, 1), BackColor = SystemColors.Window, BorderStyle = BorderStyle.FixedSingle };
            tile.Paint += (s, e) =>
            {
                e.Graphics.FillRectangle(SystemBrushes.ControlLight, 0, 0, tile.ClientSize.Width, DockingCaption);
                TextRenderer.DrawText(e.Graphics, doc.Caption, tile.Font, new Rectangle(4, 0, tile.ClientSize.Width - 24, DockingCaption), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                TextRenderer.DrawText(e.Graphics, "×", tile.Font, new Rectangle(tile.ClientSize.Width - 20, 0, 18, DockingCaption), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            };
            tile.MouseClick += (s, e) =>
            {
                activeDocument = doc;
                if (e.Y < DockingCaption && e.X >= tile.ClientSize.Width - 20) CloseDocument(doc);
            };
            tile.MouseDoubleClick += (s, e) =>
            {
                if (e.Y >= DockingCaption) return;
                activeDocument = doc;
                bool maximize = !doc.IsMaximized;
                foreach (var d in Documents) d.IsMaximized = false;
                doc.IsMaximized = maximize;
                SyncHost();
            };
            return tiles[doc] = tile;
        }

        const int DockingCaption = 20;

        internal override void SyncHost()
        {
            var host = Host;
            if (host == null) return;
            host.SuspendLayout();
            var maximized = Documents.FirstOrDefault(d => d.IsMaximized);
            var docs = Documents.OfType<Document>().Where(d => d.Control != null).ToList();
            for (int i = 0; i < docs.Count; i++)
            {
                var doc = docs[i];
                var tile = TileOf(doc);
                if (!ReferenceEquals(tile.Parent, host)) host.Controls.Add(tile);
                host.Controls.SetChildIndex(tile, i);
                var control = doc.Control;
                if (!ReferenceEquals(control.Parent, tile)) { control.Parent?.Controls.Remove(control); tile.Controls.Add(control); }
                control.Dock = DockStyle.Fill;
                tile.Visible = maximized == null || ReferenceEquals(maximized, doc);
                tile.Size = ReferenceEquals(maximized, doc)
                    ? new Size(Math.Max(50, host.ClientSize.Width - 10), Math.Max(50, host.ClientSize.Height - 10))
                    : new Size(doc.Width, doc.Height + DockingCaption);
                tile.Invalidate();
            }
            host.ResumeLayout(true);
        }

        internal override XDocument SaveLayout() =>
            new XDocument(new XElement("XtraSerializer", new XAttribute("version", "1.0"), new XAttribute("application", "WidgetView"),
                new XElement("property", new XAttribute("name", "Items"), new XAttribute("iskey", "true"), new XAttribute("value", Documents.Count),
                    Documents.OfType<Document>().Select((d, i) => new XElement("property", new XAttribute("name", "Item" + (i + 1)),
                        Property("Name", d.Caption), Property("Width", d.Width), Property("Height", d.Height), Property("TypeName", "Document"))))));

        internal override void RestoreLayout(XDocument doc)
        {
            var list = doc.Root?.Elements("property").FirstOrDefault(e => (string?)e.Attribute("name") == "Items");
            if (list == null) return;
            foreach (var item in list.Elements("property"))
            {
                var d = Documents.OfType<Document>().FirstOrDefault(x => x.Caption == Value(item, "Name"));
                if (d == null) continue;
                if (int.TryParse(Value(item, "Width"), out int w)) d.Width = w;
                if (int.TryParse(Value(item, "Height"), out int h)) d.Height = h;
            }
        }
    }
}
