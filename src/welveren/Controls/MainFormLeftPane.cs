/*
 * Shows product versions as a two-level tree of group rows and version rows, and turns
 * double-clicks, context-menu choices and shortcut check toggles into internal events that carry
 * the selected ProductVersion. FillProductList rebuilds every row from Program.Groups and restores
 * the scroll position and focus by key, while UpdateProductList rewrites only the Status cells of
 * existing rows. The suppressEvents flag is shared by several handlers: it silences
 * SelectedProductChanged and the shortcut CheckedChanged handlers while the control rebuilds rows
 * or sets menu checkmarks itself. Row visibility is decided in OnCustomRowFilter from the
 * ViewInstalledOnly setting, and NotifySelectedViewChanged reapplies that filter.
 */
namespace welveren.Controls {
    using Lanvedor.Reports.Core;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Grid;
    using DevExpress.XtraTreeList;
    using DevExpress.XtraTreeList.Columns;
    using DevExpress.XtraTreeList.Menu;
    using DevExpress.XtraTreeList.Nodes;
    using MiscUtils;
    using Utils.Hierarchy;
    using System;
    using System.Linq;
    using System.IO;
    using System.Windows.Forms;

    public partial class MainFormLeftPane : DevExpress.XtraEditors.XtraUserControl {
        /// <summary>
        /// True while FillProductList rebuilds nodes and while ContextMenu_BeforePopup sets
        /// checkmarks, so that focus changes and CheckedChanged caused by the code itself raise no
        /// events to listeners.
        /// </summary>
        private bool suppressEvents = false;
        TreeListMenu contextMenu;
        DevExpress.Utils.Menu.DXMenuItem menuInstall;
        DevExpress.Utils.Menu.DXMenuItem menuUninstall;
        DevExpress.Utils.Menu.DXMenuItem menuChange;
        DevExpress.Utils.Menu.DXMenuItem menuUpdate;
        DevExpress.Utils.Menu.DXMenuItem menuRun;
        DevExpress.Utils.Menu.DXMenuCheckItem menuShortcutDesktop;
        DevExpress.Utils.Menu.DXMenuCheckItem menuShortcutStartMenu;
        DevExpress.Utils.Menu.DXSubMenuItem submenuShortcuts;

        /// <summary>
        /// Menu Commands.
        /// </summary>
        internal enum Commands {
            /// <summary>
            /// These values are stored in the context menu items' Tag. OnMenuItemClick maps
            /// Install, Uninstall, Change, Update and Run to events and yields null for any other
            /// value, so the shortcut items act only through their CheckedChanged handlers.
            /// </summary>
            Install,
            Uninstall,
            Change,
            Update,
            ShortcutDesktop,
            ShortcutStartMenu,
            ViewAll,
            ViewInstalled,
            Run,
        }

        /// <summary>
        /// Selected product changed event.
        /// </summary>
        public event EventHandler<ProductVersion> SelectedProductChanged;

        /// <summary>
        /// Install product event - raised when user double-clicks on a non-installed product
        /// or selects it from the context menu.
        /// </summary>
        internal event EventHandler<ProductVersion> Install;

        /// <summary>
        /// Uninstall product event - raised when user selects it from the context menu.
        /// </summary>
        internal event EventHandler<ProductVersion> Uninstall;

        /// <summary>
        /// Update installed product to latest version event - raised when user double-clicks
        /// on an installed but out-of-date product or selects it from the context menu.
        /// </summary>
        internal event EventHandler<ProductVersion> UpdateLatest;

        /// <summary>
        /// Run the installed product that is current - raised when user double-clicks
        /// on an installed and up-to-date product or selects it from the context menu.
        /// </summary>
        internal event EventHandler<ProductVersion> Run;

        /// <summary>
        /// Run the installation procedure allowing it to be configured.
        /// </summary>
        internal event EventHandler<ProductVersion> Change;

        /// <summary>
        /// Create/remove shortcut on the desktop.
        /// </summary>
        internal event EventHandler<ProductVersion> ShortcutDesktop;

        /// <summary>
        /// Create/remove shortcut in the Start Menu.
        /// </summary>
        internal event EventHandler<ProductVersion> ShortcutStartMenu;

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainFormLeftPane() {
            // Must run first, because treeList is created there and the handlers below attach to
            // it.
            InitializeComponent();

            this.treeList.CustomRowFilter += new CustomRowFilterEventHandler(this.OnCustomRowFilter);
            this.treeList.NodeCellStyle += new GetCustomNodeCellStyleEventHandler(this.OnNodeCellStyle);
            this.treeList.FocusedNodeChanged += new FocusedNodeChangedEventHandler(this.OnFocusedNodeChanged);
            // Fires when focused node changes which causes update of the right pane.
            this.treeList.MouseDoubleClick += new MouseEventHandler(this.OnTreeListDoubleClick);
            // Raises Install, UpdateLatest or Run depending on the product status.
            this.treeList.MouseDown += new MouseEventHandler(this.OnTreeListMouseDown);
            // Goes through OnMenuItemClick handler then raises:
            //		Install, Uninstall, UpdateLatest, Run, Change, ShortcutDesktop, ShortcutStartMenu
            Program.CustomerInformationChanged += (_, _) => this.FillProductList();

            // Initialize the product context menu.
            this.contextMenu = new TreeListMenu(this.treeList);
            // Starts from an empty item list, so the popup holds only the items added below.
            this.contextMenu.Items.Clear();
            this.contextMenu.Items.Add(this.menuInstall = new DevExpress.Utils.Menu.DXMenuItem("&Install") { Tag = Commands.Install });
            this.contextMenu.Items.Add(this.menuUninstall = new DevExpress.Utils.Menu.DXMenuItem("U&ninstall") { Tag = Commands.Uninstall });
            this.contextMenu.Items.Add(this.menuChange = new DevExpress.Utils.Menu.DXMenuItem("&Change") { Tag = Commands.Change });
            this.contextMenu.Items.Add(this.menuUpdate = new DevExpress.Utils.Menu.DXMenuItem("&Update") { Tag = Commands.Update });
            this.contextMenu.Items.Add(this.submenuShortcuts = new DevExpress.Utils.Menu.DXSubMenuItem("&Shortcuts"));
            this.submenuShortcuts.Items.Add(this.menuShortcutDesktop = new DevExpress.Utils.Menu.DXMenuCheckItem("&Desktop") { Tag = Commands.ShortcutDesktop });
            this.submenuShortcuts.Items.Add(this.menuShortcutStartMenu = new DevExpress.Utils.Menu.DXMenuCheckItem("&Start Menu") { Tag = Commands.ShortcutStartMenu });
            // BeginGroup draws a separator between Run and the install-related items above it.
            this.contextMenu.Items.Add(this.menuRun = new DevExpress.Utils.Menu.DXMenuItem("&Run") { Tag = Commands.Run, BeginGroup = true });
            // Visibility, enabled state and checkmarks are recomputed on every popup from the
            // currently focused row.
            this.contextMenu.BeforePopup += this.ContextMenu_BeforePopup;
            // CheckedChanged also fires when BeforePopup sets Checked, so the suppressEvents test
            // keeps an opened menu from toggling the shortcut.
            this.menuShortcutDesktop.CheckedChanged += (_, _) => {
                if (!suppressEvents) {
                    // Get selected product.
                    var ver = this.GetSelectedProduct();
                    // Nothing happens when no product row is focused or visible.
                    if (ver == null) return;
                    // Change shortcut state.
                    ver.Callback(ver => this.ShortcutDesktop?.Invoke(this, ver));
                }
            };
            this.menuShortcutStartMenu.CheckedChanged += (_, _) => {
                if (!suppressEvents) {
                    // Get selected product.
                    var ver = this.GetSelectedProduct();
                    if (ver == null) return;
                    // Change shortcut state.
                    ver.Callback(ver => this.ShortcutStartMenu?.Invoke(this, ver));
                }
            };
            // Handles the plain command items; the target event is chosen from the item's Commands
            // tag.
            this.contextMenu.ItemClick += this.OnMenuItemClick;
        }

        /// <summary>
        /// Computes which commands apply to the focused product from its status flags and from
        /// whether the user is an administrator.
        /// </summary>
        private void ContextMenu_BeforePopup(object sender, EventArgs e) {
            // Get selected product.
            this.suppressEvents = true;
            var ver = this.GetSelectedProduct();
            // With no selection the status is the zero value, so isInstalled, isDamaged and
            // hasUpdate all end up false and only non-admin-independent items stay hidden.
            var selectedStatus = ver != null ? Program.GetStatus(ver) : default(ProductHelper.ProductVersionStatus);
            bool isInstalled = (selectedStatus & (ProductHelper.ProductVersionStatus.UpToDate | ProductHelper.ProductVersionStatus.Obsolete)) != 0;
            bool isDamaged = (selectedStatus & (ProductHelper.ProductVersionStatus.Missing | ProductHelper.ProductVersionStatus.BadFile)) != 0;
            var hasUpdate = ver != null && InstallHelper.HasUpdates(ver);

            // Show/enable menu items.
            this.menuInstall.Visible = Program.IsAdmin && ver != null && !isInstalled && !isDamaged;
            // Damaged installs (Missing or BadFile) can still be uninstalled, changed or updated;
            // for example a Missing product with updates shows Uninstall, Change and Update to an
            // administrator, but not Install or Run.
            this.menuUninstall.Visible = Program.IsAdmin && (isInstalled || isDamaged);
            this.menuChange.Visible = Program.IsAdmin && (isInstalled || isDamaged);
            this.menuUpdate.Visible = Program.IsAdmin && (isInstalled || isDamaged) && hasUpdate;
            // Run needs an UpToDate or Obsolete install and does not depend on administrator
            // rights.
            this.menuRun.Visible = isInstalled;
            this.submenuShortcuts.Visible = this.menuShortcutDesktop.Visible = this.menuShortcutStartMenu.Visible = isInstalled || isDamaged;
            // Non-administrators still see the shortcut items and their state, but cannot toggle
            // them.
            this.menuShortcutDesktop.Enabled = this.menuShortcutStartMenu.Enabled = Program.IsAdmin;
            // Set checkmarks.
            this.menuShortcutDesktop.Checked = (ver != null && File.Exists(Program.GetDesktopShortcutName(ver)));
            // Checkmarks reflect whether the shortcut files exist on disk right now.
            this.menuShortcutStartMenu.Checked = (ver != null && File.Exists(Program.GetStartMenuShortcutName(ver)));
            // Reset only after the checkmarks are set, so their CheckedChanged handlers see the
            // flag and do nothing.
            this.suppressEvents = false;
        }

        /// <summary>
        /// Moving focus, by keyboard, mouse or code, refreshes whatever listens to
        /// SelectedProductChanged.
        /// </summary>
        private void OnFocusedNodeChanged(object sender, EventArgs e) {
            this.FireSelectedProductChangedEvent();
        }

        /// <summary>
        /// Chooses the default action from the clicked row's status.
        /// </summary>
        private void OnTreeListDoubleClick(object sender, MouseEventArgs e) {
            // If double clicked on a product row then perform the default action: Install, UpdateLatest, Run.
            var hitInfo = this.treeList.CalcHitInfo(e.Location);
            // Clicks on headers or empty space do nothing.
            if (hitInfo.InRow) {
                // Group rows carry a string tag, so they yield null and no action is taken.
                var ver = hitInfo.Node?.Tag as ProductVersion;
                if (ver != null) {
                    // Perform default action.
                    var selectedStatus = ver != null ? Program.GetStatus(ver) : default(ProductHelper.ProductVersionStatus);
                    bool isInstalled = (selectedStatus & (ProductHelper.ProductVersionStatus.UpToDate | ProductHelper.ProductVersionStatus.Obsolete)) != 0;
                    bool isObsolete = (selectedStatus & ProductHelper.ProductVersionStatus.Obsolete) != 0;
                    // Obsolete is included in isInstalled, so it must be tested inside this branch:
                    // an obsolete install updates, a current one runs, anything else installs.
                    if (isInstalled) {
                        if (isObsolete)
                            this.UpdateLatest?.Invoke(this, ver);
                        else
                            this.Run?.Invoke(this, ver);
                    }
                    else
                        this.Install?.Invoke(this, ver);
                }
            }
        }

        /// <summary>
        /// Listeners may receive null when no visible row is focused.
        /// </summary>
        internal void FireSelectedProductChangedEvent() {
            if (!this.suppressEvents)
                this.SelectedProductChanged?.Invoke(this, this.GetSelectedProduct());
        }

        /// <summary>
        /// Returns the focused version, or for a focused group row the first visible version under
        /// it, so a group selection still maps to a product.
        /// </summary>
        internal ProductVersion GetSelectedProduct() {
            ProductVersion ret = null;
            // A focused row hidden by the filter counts as no selection and yields null.
            if (this.treeList.FocusedNode != null && this.treeList.FocusedNode.Visible) {
                var ver = this.treeList.FocusedNode.Tag as ProductVersion;
                // Example: with Installed-only view, focusing a group whose first version is
                // hidden returns its first installed version instead.
                if (ver == null) ver = this.treeList.FocusedNode.Nodes.Where(n => n.Visible).FirstOrDefault()?.Tag as ProductVersion;
                ret = ver;
            }
            return ret;
        }

        /// <summary>
        /// Only group rows carry a string tag; version rows carry a ProductVersion.
        /// </summary>
        private void OnNodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e) {
            if (e.Node.Tag is string)
                // Group node - show in bold.
                e.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
        }

        /// <summary>
        /// In Installed-only view a version row is shown when it has a local path, and a group row
        /// is shown when any version of any of its editions has one; rows with any other tag are
        /// hidden. In the other view every row is shown.
        /// </summary>
        private void OnCustomRowFilter(object sender, CustomRowFilterEventArgs e) {
            e.Visible = Program.registrySettings.ViewInstalledOnly
                ? e.Node.Tag is ProductVersion ver
                    ? ProductHelper.GetLocalPath(ver) != null
                    : e.Node.Tag is string g
                        ? Program.Groups[g].SelectMany(edition => edition.versions).Any(ver => ProductHelper.GetLocalPath(ver) != null)
                        : false
                : true;
            // Marks the row as handled so the tree list uses e.Visible instead of its own
            // filtering.
            e.Handled = true;
        }

        /// <summary>
        /// The first fill happens on load, not in the constructor.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            // Program.CustomerInformationChanged also triggers a full refill through this method.
            this.FillProductList();
        }

        /// <summary>
        /// Rebuilds all rows while keeping the scroll position and re-focusing the row that had
        /// focus before.
        /// </summary>
        internal void FillProductList() {
            // Runs before rows are built, since each row's Status cell is read through
            // Program.GetStatus.
            Program.ClearProductStatuses();
            this.suppressEvents = true;
            // Taken before Nodes.Clear, which would otherwise lose the position.
            var topVisibleNodeIndex = this.treeList.TopVisibleNodeIndex;
            // Focus is remembered by key, the version key for a product row or the group name for
            // a group row, because the node objects are recreated.
            var focusedNodeKey = this.treeList.FocusedNode?.Tag?.Transform(tag => (tag as ProductVersion)?.key ?? tag as string);
            this.treeList.Nodes.Clear();
            foreach (var g in Program.Groups.OrderBy(g => g.Key)) {
                // Groups in which no edition has any version get no group row.
                if (g.Value.Any(edition => edition.versions.Any())) {
                    // Add a group node.
                    var group = this.treeList.Nodes.Add(new object[] { g.Key });
                    group.Tag = g.Key;
                    group.Visible = true;
                    // Add the productEditions and their versions.
                    foreach (var pe in g.Value) {
                        foreach (var ver in pe.versions) {
                            // Cells follow the column order Name, Version, Status; the Version
                            // cell shows "Free" for free versions and the version tag otherwise.
                            var node = group.Nodes.Add(new object[] { pe.name ?? "", ver.flags.HasFlag(ProductVersionFlags.Free) ? "Free" : ver.tag, ProductHelper.GetDisplayName(Program.GetStatus(ver)) });
                            node.Tag = ver;
                            node.Visible = true;
                        }
                    }
                }
            }
            // Expanding all keeps every version row visible, since nothing here restores
            // individual expansion states.
            this.treeList.ExpandAll();
            // Cleared before refocusing, so the focus assignment below does raise
            // SelectedProductChanged for the restored row.
            this.suppressEvents = false;
            // Applies OnCustomRowFilter to the newly built rows.
            this.treeList.FilterNodes();
            this.treeList.TopVisibleNodeIndex = topVisibleNodeIndex;
            // With no earlier focus the first visible product row is chosen; otherwise the row
            // with the same key is focused even if it is now hidden, and focus becomes null if the
            // key no longer exists.
            if (focusedNodeKey == null)
                this.treeList.FocusedNode = this.treeList.Nodes.Flatten(n => n.Nodes).Where(n => n.Visible && n.Tag is ProductVersion).FirstOrDefault();
            else
                this.treeList.FocusedNode = this.treeList.Nodes.Flatten(n => n.Nodes).FirstOrDefault(n => focusedNodeKey == n.Tag.Transform(tag => (tag as ProductVersion)?.key ?? tag as string));
        }

        /// <summary>
        /// OnCustomRowFilter reads the ViewInstalledOnly setting each time, so refiltering is
        /// enough to switch views.
        /// </summary>
        internal void NotifySelectedViewChanged() {
            this.treeList.FilterNodes();
        }

        /// <summary>
        /// Refreshes only the Status cells without rebuilding nodes, so focus, scroll position and
        /// expansion stay as they are.
        /// </summary>
        internal void UpdateProductList() {
            // Runs before the loop below reads Program.GetStatus for each version.
            Program.ClearProductStatuses();
            // If Status column changed then update it.
            foreach (var node in this.treeList.Nodes.Flatten(n => n.Nodes)) {
                var ver = node.Tag as ProductVersion;
                // Group rows have no status and are skipped.
                if (ver != null)
                    node.SetValue(this.colStatus, ProductHelper.GetDisplayName(Program.GetStatus(ver)));
            }
            // Load right pane.
            this.FireSelectedProductChangedEvent();
        }

        /// <summary>
        /// Opens the product menu on right click.
        /// </summary>
        private void OnTreeListMouseDown(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Right) {
                var hitInfo = this.treeList.CalcHitInfo(e.Location);
                // Focuses the row under the pointer first, so BeforePopup and ItemClick act on
                // that row; a click off any row leaves the previous focus.
                if (hitInfo.Node != null) this.treeList.SetFocusedNode(hitInfo.Node);
                this.contextMenu.Show(e.Location);
            }
        }

        /// <summary>
        /// Raises the event that matches the clicked item's Commands tag, passing the currently
        /// selected product.
        /// </summary>
        private void OnMenuItemClick(object sender, DevExpress.Utils.Menu.DXMenuItemEventArgs e) {
            var ver = GetSelectedProduct();
            // Tags other than the five mapped commands give null, so no event is raised for them.
            if (ver != null)
                e.Item.Tag.Transform(tag => tag is Commands c ? c switch {
                    Commands.Install => this.Install,
                    Commands.Uninstall => this.Uninstall,
                    Commands.Change => this.Change,
                    Commands.Update => this.UpdateLatest,
                    Commands.Run => this.Run,
                    _ => null,
                } : null)?.Invoke(this, ver);
        }

        /// <summary>
        /// Focuses the first row, in tree order, whose version key starts with the given text.
        /// </summary>
        internal void ActivateProduct(string selectedProductKey) {
            var node = this.treeList.Nodes.Flatten(n => n.Nodes).Where(n => n.Tag is ProductVersion p && p.key.StartsWith(selectedProductKey)).FirstOrDefault();
            if (node != null)
                this.treeList.FocusedNode = node;
            else {
                // One fallback for demo keys: "ABC_DEMO" is not found, so the last four characters
                // are cut and "ABC_" is tried; that text no longer ends in "_DEMO", so the retry
                // happens at most once, and focus stays unchanged if it also fails.
                if (selectedProductKey.EndsWith("_DEMO"))
                    this.ActivateProduct(selectedProductKey[0..^4]);
            }
        }
    }
}
