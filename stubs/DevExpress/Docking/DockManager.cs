// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Linq;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using Microsoft.Win32;

namespace DevExpress.XtraBars.Docking
{
    public class DockPanelCollection : Collection<DockPanel>
    {
        readonly DockManager manager;
        internal DockPanelCollection(DockManager manager) { this.manager = manager; }

        public void AddRange(DockPanel[] panels) { foreach (var p in panels) Add(p); }

        protected override void InsertItem(int index, DockPanel item)
        {
            base.InsertItem(index, item);
            manager.Register(item);
        }
    }

    /// <summary>
    /// Puts its root panels on the form (docked at their edge, with a splitter to resize them;
    /// panels docked as tabbed documents are left to the document manager), and saves and
    /// restores the panels' visibility and dock sides as XML (in the registry or a stream).
    /// </summary>
    public class DockManager : Component, ISupportInitialize
    {
        const string RegistryValueName = "Layout";
        static readonly List<WeakReference<DockManager>> managers = new List<WeakReference<DockManager>>();

        ContainerControl? form;
        ToolTipController? toolTipController;
        int initCount;
        bool initialized;

        public DockManager()
        {
            RootPanels = new DockPanelCollection(this);
            HiddenPanels = new DockPanelCollection(this);
            lock (managers) managers.Add(new WeakReference<DockManager>(this));
        }

        public DockManager(IContainer container) : this() { container.Add(this); }

        public ContainerControl? Form
        {
            get => form;
            set
            {
                form = value;
                if (form != null && initCount == 0) Initialize();
            }
        }

        public DockPanelCollection RootPanels { get; }
        public DockPanelCollection HiddenPanels { get; }
        public IDXMenuManager? MenuManager { get; set; }
        public List<string> TopZIndexControls { get; } = new List<string>();
        public bool IsInitialized => initialized;

        public ToolTipController? ToolTipController
        {
            get => toolTipController;
            set
            {
                toolTipController = value;
                foreach (var p in Panels) AttachToolTip(p);
            }
        }

        /// <summary>Every panel of this manager: the roots, their descendants and the hidden ones.</summary>
        internal IEnumerable<DockPanel> Panels
        {
            get
            {
                var seen = new HashSet<DockPanel>();
                IEnumerable<DockPanel> Walk(DockPanel p)
                {
                    if (!seen.Add(p)) yield break;
                    yield return p;
                    foreach (var c in p.ChildPanels.ToList()) foreach (var d in Walk(c)) yield return d;
                }
                return RootPanels.Concat(HiddenPanels).SelectMany(Walk).ToList();
            }
        }

        void ISupportInitialize.BeginInit() => initCount++;

        void ISupportInitialize.EndInit()
        {
            if (initCount > 0) initCount--;
            if (initCount == 0) Initialize();
        }

        public void ForceInitialize() => Initialize();

        internal void Register(DockPanel panel)
        {
            panel.Manager = this;
            foreach (var c in panel.ChildPanels) c.Manager = this;
            AttachToolTip(panel);
        }

        void AttachToolTip(DockPanel panel) =>
            toolTipController?.Attach(panel, p => panel,
                p => panel.GetHitInfo(p).HitTest == HitTest.Caption ? new ToolTipControlInfo(panel, panel.Text) : null);

        void Initialize()
        {
            if (form == null) return;
            initialized = true;
            foreach (var panel in RootPanels.ToList())
            {
                if (panel.DockedAsTabbedDocument) continue;
                if (panel.Visibility != DockVisibility.Hidden) AttachToForm(panel);
                panel.UpdateShown();
            }
            foreach (var panel in Panels)
            {
                panel.Manager = this;
                AttachToolTip(panel);
                panel.UpdateShown();
                panel.PerformLayout();
            }
        }

        /// <summary>Docks a root panel on the form inside the controls named in TopZIndexControls (bars and the like).</summary>
        internal void AttachToForm(DockPanel panel)
        {
            if (form == null || panel.ParentPanel != null || panel.DockedAsTabbedDocument) return;
            if (panel.Parent == null) form.Controls.Add(panel);
            panel.ApplyDock();
            var controls = form.Controls;
            // Docked controls are laid out from the last to the first, so the panel must come before
            // every top z-order control (bars and the like) to sit inside them.
            int top = controls.Cast<Control>().Where(c => !ReferenceEquals(c, panel) && IsTopZIndex(c)).Select(c => controls.GetChildIndex(c)).DefaultIfEmpty(-1).Min();
            if (top >= 0 && controls.GetChildIndex(panel) > top) controls.SetChildIndex(panel, top);
            if (panel.Splitter == null && ((Control)panel).Dock != DockStyle.Fill)
            {
                panel.Splitter = new Splitter { Dock = ((Control)panel).Dock, MinSize = 40, BackColor = SystemColors.ControlDark, Width = 4, Height = 4 };
                // Just before the panel, so it is laid out right inside it.
                controls.Add(panel.Splitter);
                controls.SetChildIndex(panel.Splitter, controls.GetChildIndex(panel));
            }
            panel.UpdateShown();
        }

        bool IsTopZIndex(Control c)
        {
            for (var t = c.GetType(); t != null; t = t.BaseType)
                if (TopZIndexControls.Contains(t.FullName!)) return true;
            return false;
        }

        public void RemovePanel(DockPanel panel)
        {
            var parent = panel.ParentPanel;
            panel.Parent?.Controls.Remove(panel);
            if (panel.Splitter != null) { panel.Splitter.Parent?.Controls.Remove(panel.Splitter); panel.Splitter.Dispose(); panel.Splitter = null; }
            RootPanels.Remove(panel);
            HiddenPanels.Remove(panel);
            parent?.UpdateShown();
            parent?.PerformLayout();
        }

        /// <summary>The panel named <paramref name="name"/> among the managers of <paramref name="form"/>.</summary>
        internal static DockPanel? FindPanel(Control? form, string name)
        {
            List<DockManager> list;
            lock (managers) list = managers.Select(w => w.TryGetTarget(out var m) ? m : null).Where(m => m != null).ToList()!;
            return list.Where(m => form == null || ReferenceEquals(m.form, form)).SelectMany(m => m.Panels).FirstOrDefault(p => p.Name == name);
        }

        #region layout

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

        XDocument SaveLayout()
        {
            var panels = Panels.ToList();
            static XElement P(string name, object? value) => new XElement("property", new XAttribute("name", name), value?.ToString() ?? string.Empty);
            var items = panels.Select((p, i) => new XElement("property", new XAttribute("name", "Item" + (i + 1)), new XAttribute("isnull", "true"), new XAttribute("iskey", "true"),
                P("ID", p.ID), P("Name", p.Name), P("Text", p.Text), P("Dock", p.Dock), P("DockedAsTabbedDocument", p.DockedAsTabbedDocument.ToString().ToLowerInvariant()),
                P("Tabbed", p.Tabbed.ToString().ToLowerInvariant()), P("Visibility", p.Visibility),
                P("XtraActiveChildID", p.IsContainer && p.ActiveChild != null ? panels.IndexOf(p.ActiveChild) : -1),
                P("OriginalSize", $"@{p.Width.ToString().Length},Width={p.Width}@{p.Height.ToString().Length},Height={p.Height}")));
            return new XDocument(new XElement("XtraSerializer", new XAttribute("version", "1.0"), new XAttribute("application", "DockManager"),
                new XElement("property", new XAttribute("name", "Panels"), new XAttribute("iskey", "true"), new XAttribute("value", panels.Count), items)));
        }

        /// <summary>Applies each listed panel's Visibility (and its dock side, unless Float) by ID.</summary>
        void RestoreLayout(XDocument doc)
        {
            var list = doc.Root?.Elements("property").FirstOrDefault(e => (string?)e.Attribute("name") == "Panels");
            if (list == null) return;
            var panels = Panels.ToList();
            foreach (var item in list.Elements("property"))
            {
                string? Value(string name) => item.Elements("property").FirstOrDefault(e => (string?)e.Attribute("name") == name)?.Value;
                if (!Guid.TryParse(Value("ID"), out var id)) continue;
                var panel = panels.FirstOrDefault(p => p.ID == id);
                if (panel == null) continue;
                // A saved Float dock is ignored in this stub, unlike DevExpress, which restores
                // the panel as floating.
                if (Enum.TryParse(Value("Dock"), out DockingStyle dock) && dock != DockingStyle.Float && panel.ParentPanel == null && !panel.DockedAsTabbedDocument && panel.Dock != dock)
                    panel.Dock = dock;
                // AutoHide is skipped in this stub, while DevExpress restores auto-hidden panels.
                if (Enum.TryParse(Value("Visibility"), out DockVisibility visibility) && visibility != DockVisibility.AutoHide)
                    panel.Visibility = visibility;
            }
            // Saved sizes (OriginalSize) are never read back in this stub, unlike DevExpress,
            // which restores panel sizes.
            foreach (var p in panels) p.UpdateShown();
        }

        #endregion
    }
}
