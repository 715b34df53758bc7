/*
 * Fills the launcher's right pane when OnSelectedProductChanged gets a ProductVersion. It stores
 * that version, takes the texts from the matching edition in Program.schema, and shows only the
 * buttons that fit the install status and the user's admin rights. Each button raises its event
 * with the stored product, so the pane's owner does the install, update or run work.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Lanvedor.Reports.Core;

namespace welveren.Controls
{
    /// <summary>
    /// Shows the product selected in the launcher's list: edition name and description, version,
    /// release date, purchase link, and the buttons that install, update or run it.
    /// </summary>
    public class MainFormRightPane : XtraUserControl
    {
        /// <summary>
        /// UseMnemonic is off so that an ampersand in an edition name or description shows as
        /// written instead of underlining the next letter.
        /// </summary>
        private readonly Label lbName = new() { UseMnemonic = false, Dock = DockStyle.Top, Height = 40, Font = new Font(SystemFonts.DefaultFont.FontFamily, 14f, FontStyle.Bold), Padding = new Padding(10, 10, 10, 4) };
        private readonly Label lbVersion = new() { Dock = DockStyle.Top, Height = 28, Padding = new Padding(10, 0, 10, 8) };
        private readonly Label lbDescription = new() { UseMnemonic = false, Dock = DockStyle.Top, Height = 120, Padding = new Padding(10, 0, 10, 8) };
        private readonly LinkLabel lnkPurchase = new() { Dock = DockStyle.Top, Text = "Purchase", Padding = new Padding(0, 0, 10, 8) };
        private readonly FlowLayoutPanel buttons = new() { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(8) };
        private readonly SimpleButton btnInstall = new() { Text = "Install", Width = 90 };
        private readonly SimpleButton btnUpdate = new() { Text = "Update", Width = 90 };
        private readonly SimpleButton btnRun = new() { Text = "Run", Width = 90 };
        private ProductVersion? product;

        internal event EventHandler<ProductVersion>? Install;
        internal event EventHandler<ProductVersion>? UpdateLatest;
        internal event EventHandler<ProductVersion>? Run;

        public MainFormRightPane()
        {
            buttons.Controls.AddRange(new Control[] { btnInstall, btnUpdate, btnRun });
            // Docked to the top in reverse order of appearance.
            Controls.AddRange(new Control[] { buttons, lnkPurchase, lbDescription, lbVersion, lbName });
            btnInstall.Click += (_, _) => Raise(Install);
            btnUpdate.Click += (_, _) => Raise(UpdateLatest);
            btnRun.Click += (_, _) => Raise(Run);
            // Tag holds the edition's purchase link, and the link is hidden when that is empty.
            // Shell execute hands the address to the system's default handler.
            lnkPurchase.LinkClicked += (_, _) => Process.Start(new ProcessStartInfo((string)lnkPurchase.Tag) { UseShellExecute = true });
        }

        /// <summary>
        /// Nothing is raised while no product is selected.
        /// </summary>
        private void Raise(EventHandler<ProductVersion>? handler)
        {
            if (product != null)
                handler?.Invoke(this, product);
        }

        internal void OnSelectedProductChanged(object? sender, ProductVersion? ver)
        {
            product = ver;
            // A null selection hides the whole pane and leaves the labels as they were.
            Visible = ver != null;
            if (ver == null)
                return;
            // The edition is null when the schema is not loaded or lacks the key. The name then
            // shows the version's key and the description stays empty.
            var edition = Program.schema?.ProductEditions.TryGetValue(ver.editionKey, out var pe) == true ? pe : null;
            lbName.Text = edition?.name ?? ver.key;
            lbVersion.Text = $"Version: {(ver.flags.HasFlag(ProductVersionFlags.Free) ? "Free" : ver.tag)}    Released: {ver.releaseDate}";
            lbDescription.Text = edition?.description ?? string.Empty;
            lnkPurchase.Tag = edition?.purchaseLink;
            lnkPurchase.Visible = !string.IsNullOrEmpty(edition?.purchaseLink);
            var status = Program.GetStatus(ver);
            // A version counts as installed when either status bit is set. For example, Obsolete
            // alone hides Install, shows Update to admins and shows Run.
            bool installed = (status & (ProductHelper.ProductVersionStatus.UpToDate | ProductHelper.ProductVersionStatus.Obsolete)) != 0;
            btnInstall.Visible = Program.IsAdmin && !installed;
            btnUpdate.Visible = Program.IsAdmin && status == ProductHelper.ProductVersionStatus.Obsolete;
            btnRun.Visible = installed;
        }
    }
}
