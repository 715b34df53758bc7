using System;
using System.IO;
using System.Windows.Forms;
using Lanvedor.Reports;
using DevExpress.Utils.Internal;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors;
using Microsoft.Win32;

namespace welveren;

public partial class DefaultForm : DevExpress.XtraBars.ToolbarForm.ToolbarForm,IProductForm
{
    /// <summary>
    /// Click handler that returns the window to the built-in default layout. It first removes this
    /// user's saved docking and document layouts, then applies the fixed dock layout and the fixed
    /// document layout held in Layout. Only the current Windows user's settings are touched. The
    /// key path includes Host.ShortName, so each product sharing this form has its own layout keys
    /// and only the running product's keys are removed.
    /// </summary>
    private void OnResetLayout(object sender, ItemClickEventArgs e)
    {
        // Removes the saved dock panel layout for this product and its whole subtree. Passing
        // throwOnMissingSubKey: false makes the call a no-op when the key does not exist, for
        // example when no layout was ever saved or it was already reset. Without that flag,
        // resetting twice in a row would throw.
        Registry.CurrentUser.DeleteSubKeyTree(
            LAYOUT_REGISTRY_PATH + "\\" + Host.ShortName + "\\Docking", throwOnMissingSubKey: false);

        // Same removal for the saved document layout, kept under a sibling "Documents" key. It
        // must use the same product-specific path prefix as the Docking key above, or a stale
        // document layout could stay behind while the dock layout is reset.
        Registry.CurrentUser.DeleteSubKeyTree(
            LAYOUT_REGISTRY_PATH + "\\" + Host.ShortName + "\\Documents", throwOnMissingSubKey: false);

        dockManager1.RestoreLayoutFromStream(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(welveren.Layout.LAYOUT_DOCKMANAGER), false));

        // Applies the default document layout, Layout.LAYOUT_DOCMANAGER. It refers to the panels by name:
        // dockPanelTable goes in DocumentGroup0 and dockPanelMap in DocumentGroup1, with
        // dockPanelMap as the active document. These must be the same panels that the dock layout
        // above marks as tabbed documents, so renaming either panel requires changing the Name
        // entries there. The two groups sit side by side in a horizontal DockingContainer0. Their
        // star lengths follow the pixel lengths 1118 and 1117: 1118 / 1117.5 ≈ 1.000447 and 1117 /
        // 1117.5 ≈ 0.999553. The star lengths sum to 2, which gives a near even split.
        documentManager1.View.RestoreLayoutFromStream(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(welveren.Layout.LAYOUT_DOCMANAGER), false));
    }
}
