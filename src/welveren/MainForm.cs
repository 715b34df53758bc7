namespace welveren
{
    using DevExpress.Utils.Extensions;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using DevExpress.XtraSplashScreen;
    using Lanvedor.Reports.Core;
    using Lanvedor.Reports.Forms;
    using Microsoft.Win32;
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    /// <summary>
    /// The main application form.
    /// </summary>
    public partial class MainForm : XtraForm
    {
        private Intent? intent;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainForm"/> class.
        /// </summary>
        public MainForm()
            : base()
        {
            this.InitializeComponent();
            this.Text = Constants.TITLE;
            this.leftPane.SelectedProductChanged += this.rightPane.OnSelectedProductChanged;
            this.rightPane.Install += (object? _, ProductVersion ver) => this.DoInstall(ver);
            this.rightPane.UpdateLatest += (object? _, ProductVersion ver) => this.DoUpdate(ver);
            this.rightPane.Run += this.OnRun;
            this.leftPane.Install += (object? _, ProductVersion ver) => this.DoInstall(ver);
            this.leftPane.Uninstall += (object? _, ProductVersion ver) => this.DoUninstall(ver);
            this.leftPane.Change += (object? _, ProductVersion ver) => this.DoInstall(ver);
            this.leftPane.UpdateLatest += (object? _, ProductVersion ver) => this.DoUpdate(ver);
            this.leftPane.Run += this.OnRun;
            this.leftPane.ShortcutDesktop += (object? _, ProductVersion ver) => ToggleShortcut(ver, true);
            this.leftPane.ShortcutStartMenu += (object? _, ProductVersion ver) => ToggleShortcut(ver, false);
            Program.Login += (object? _, string? s) => this.SetLoginName(s);
            this.menuLogin.ItemClick += this.OnMenuLogin;
            // Chained assignment: "Installed Only" is down when the stored setting is true, and
            // "All" is always the opposite.
            this.menuViewAll.Down = !(this.menuViewInstalled.Down = Program.registrySettings.ViewInstalledOnly);
            // Counts open main forms. OnClosed exits the application when the count drops back to
            // zero.
            Interlocked.Increment(ref Program.openForms);
        }

        /// <summary>
        /// Sets the login name in the menu.
        /// </summary>
        /// <param name="s">The login name.</param>
        private void SetLoginName(string? s)
        {
            // A single ampersand would be read as a mnemonic marker, so it is doubled to show
            // literally. A null name restores the "Log In" caption.
            this.menuLogin.Caption = s?.Replace("&", "&&") ?? "Log In";
        }

        /// <summary>
        /// Performs the update to the specified product.
        /// </summary>
        /// <param name="ver">The product version.</param>
        private void DoUpdate(ProductVersion ver)
        {
            var batch = InstallHelper.CreateUpdateBatch(ver);
            this.DoInstall(ver, batch, false, false, false);
        }

        /// <summary>
        /// Handles the Run event triggered by the right pane control.
        /// </summary>
        /// <param name="sender">The control that raised the event.</param>
        /// <param name="ver">The version to run.</param>
        private void OnRun(object? sender, ProductVersion ver)
        {
            // The product is launched before this form closes, as Product > Run does. A queued
            // close would run inside the viewer's Quick Tour, while this form is disabled, and be
            // ignored (Mono).
            Program.LaunchProduct(ver.key);
            this.Close();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MainForm"/> class with the specified intent.
        /// </summary>
        /// <param name="intent">The intent of the form.</param>
        public MainForm(Intent intent)
            : this()
        {
            // With an intent, OnShown opens the requested product instead of running the update
            // and news checks.
            this.intent = intent;
        }

        /// <summary>
        /// Intents of the form.
        /// </summary>
        public sealed class Intent
        {
            internal string productKey;
            internal string? datasetName;
            internal string? summaryLevel;

            /// <summary>
            /// Initializes a new intent instance.
            /// </summary>
            /// <param name="productKey">Required product key.</param>
            /// <param name="datasetName">Dataset name, may be <see langword="null"/>.</param>
            /// <param name="summaryLevel">Summary level, may be <see langword="null"/>.</param>
            public Intent(string productKey, string? datasetName, string? summaryLevel)
            {
                // The product key is required, because OnShown looks it up in the schema. The
                // dataset and summary level may each be null.
                this.productKey = productKey ?? throw new ArgumentNullException(nameof(productKey));
                this.datasetName = datasetName;
                this.summaryLevel = summaryLevel;
            }
        }

        /// <summary>
        /// Performs the uninstall of the specified product.
        /// </summary>
        /// <param name="ver">The product version.</param>
        private void DoUninstall(ProductVersion ver)
        {
            int errors = 0;
            // A set is used so the membership test inside the query below is a lookup rather than
            // a scan.
            var levels = ProductHelper.GetSummaryLevels(ver).ToHashSet();
            // Builds the list of files to remove. A summary level is removed only if it is one of
            // this product's levels, it has a registered path, and exactly one installed product
            // version uses it. For example, if level A is used by this product and one other
            // installed product, its count is 2 and it is kept. If level B is used only by this
            // product, its count is 1 and it is removed. The product's own key is appended last,
            // so its own registered file is always removed too.
            string[] exclusiveSummaryLevels = Program.schema.ProductVersions.Values
                .Where(v => Program.registrySettings.GetPath(v.key) != null)
                .SelectMany(v => ProductHelper.GetSummaryLevels(v))
                .Where(l => levels.Contains(l) && Program.registrySettings.GetPath(l) != null)
                .GroupBy(key => key)
                .ToArray()
                .Select(g => (key: g.Key, count: g.Count()))
                .ToArray()
                .Where(t => t.count == 1)
                .Select(t => t.key)
                .Append(ver.key)
                .ToArray();
            foreach (var key in exclusiveSummaryLevels)
            {
                // Each deletion and registry reset is wrapped on its own. A failure only adds to
                // the error count, and the loop goes on with the remaining keys.
                NoExceptions(() => System.IO.File.Delete(Program.registrySettings.GetPath(key)));
                // The registered path is cleared even if deleting the file failed, so the level no
                // longer counts as installed.
                NoExceptions(() => Program.registrySettings.SetPath(key, null));
            }
            // File.Delete throws when the shortcut's folder is missing, so only existing shortcuts
            // are deleted and a product without shortcuts uninstalls normally.
            if (System.IO.File.Exists(Program.GetDesktopShortcutName(ver))) System.IO.File.Delete(Program.GetDesktopShortcutName(ver));
            if (System.IO.File.Exists(Program.GetStartMenuShortcutName(ver))) System.IO.File.Delete(Program.GetStartMenuShortcutName(ver));
            if (errors > 0)
            {
                Program.ShowWarningMessage(this, Constants.MSG_PRODUCT_UNINSTALLED_WITH_ERRORS);
            }
            else
            {
                Program.ShowInformationMessage(this, Constants.MSG_PRODUCT_UNINSTALLED);
            }
            this.leftPane.UpdateProductList();

            // This local function captures the errors counter, so every failed step shows up in
            // the final message.
            void NoExceptions(Action a)
            {
                try
                {
                    a();
                }
                catch
                {
                    ++errors;
                }
            }
        }

        /// <summary>
        /// Performs the installation of the specified product, including all its summary levels.
        /// </summary>
        /// <param name="ver">The product version.</param>
        /// <param name="batch">Download and unpack instructions.</param>
        /// <param name="createStartMenuShortcut">Whether to create start menu shortcut.</param>
        /// <param name="createDesktopShortcut">Whether to create desktop shortcut.</param>
        private void DoInstall(ProductVersion ver, InstallHelper.InstallBatch batch, bool createStartMenuShortcut, bool createDesktopShortcut, bool revertOnError)
        {
            // A batch with no data or map tasks returns at once, so no progress dialog opens when
            // there is nothing to do.
            if (batch.dataTasks.Length == 0 && batch.mapTasks.Length == 0)
            {
                return;
            }
            var progressForm = new InstallationProgressForm();
            // InstallHelper raises its events from the worker thread. Each handler marshals to the
            // progress form, closes it, and then posts the message to this form. The message
            // therefore appears after the modal dialog has gone.
            EventHandler onSuccess = (_, _) => progressForm.BeginInvoke(
                () =>
                {
                    progressForm.Close();
                    this.BeginInvoke(() =>
                    {
                        Program.ShowInformationMessage(this, Constants.MSG_INSTALLATION_COMPLETE);
                    });
                });
            EventHandler onCancel = (_, _) => progressForm.BeginInvoke(
                () =>
                {
                    progressForm.Close();
                    this.BeginInvoke(() =>
                    {
                        Program.ShowWarningMessage(this, Constants.MSG_INSTALLATION_CANCELED);
                    });
                });
            EventHandler<Exception> onFailure = (_, e) => progressForm.BeginInvoke(
                () =>
                {
                    progressForm.Close();
                    this.BeginInvoke(() =>
                    {
                        // Task failures may arrive wrapped in an AggregateException. Only the
                        // first inner message is shown.
                        Program.ShowErrorMessage(this, e is AggregateException ex ? ex.InnerExceptions[0].Message : e.Message);
                    });
                });
            // The events are static, so the handlers are attached before the worker starts so that
            // an early event is not missed.
            InstallHelper.InstallationFinished += onSuccess;
            InstallHelper.InstallationCancelled += onCancel;
            InstallHelper.InstallationFailed += onFailure;
            // The handlers post to the dialog, so its handle must exist before the worker starts.
            _ = progressForm.Handle;
            Task.Run(() =>
            {
                InstallHelper.Install(ver, batch, createStartMenuShortcut, createDesktopShortcut, revertOnError);
            })
            .ContinueWith(_ =>
            {
                // This continuation runs whether the install succeeded, was cancelled or threw.
                // Detaching here keeps these handlers from firing for a later install on a dialog
                // that is already closed.
                InstallHelper.InstallationFinished -= onSuccess;
                InstallHelper.InstallationCancelled -= onCancel;
                InstallHelper.InstallationFailed -= onFailure;
                // The product list belongs to the UI thread, so it is refreshed through Invoke.
                // The dialog is also closed here in case no handler closed it.
                this.Invoke(() =>
                {
                    this.leftPane.UpdateProductList();
                    if (progressForm.Visible)
                    {
                        progressForm.Close();
                    }
                });
            });
            // This blocks until one of the handlers above or the continuation closes the dialog.
            progressForm.ShowDialog();
        }

        /// <summary>
        /// Raises the <see cref="Form.Load" /> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SplashScreenManager.CloseForm(false);
            SetLoginName(Program.registrySettings.UserName);
            this.Activate();
        }

        /// <summary>
        /// Raises the <see cref="Control.Shown" /> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (Program.DeferredLogInFlag)
            {
                Program.DeferredLogInFlag = false;
                // A login deferred during startup is done once here, after the form is visible,
                // and the flag is cleared so it does not repeat.
                this.Invoke(() => Program.ActualizeVersionInfo());
            }
            if (this.intent != null)
            {
                this.leftPane.ActivateProduct(this.intent.productKey);
                // Only when both the dataset and the summary level are given does the details
                // dialog open directly. Otherwise the product is just selected.
                if (this.intent.datasetName != null && this.intent.summaryLevel != null)
                {
                    // The indexer throws if the intent's key is not in the schema.
                    var ver = Program.schema.ProductVersions[this.intent.productKey];
                    var detailsForm = new InstallationDetailsForm(ver, !Program.IsVersionInstalled(ver), this.intent.datasetName, this.intent.summaryLevel);
                    if (detailsForm.ShowDialog() == DialogResult.OK)
                    {
                        this.DoInstall(ver, detailsForm.CreateInstallBatch(),
                            detailsForm.CreateStartMenuShortcut, detailsForm.CreateDesktopShortcut, true);
                    }
                }
            }
            else
            {
                this.CheckSoftwareVersion();
                int latestNews = Program.registrySettings.LatestNews;
                // With no news items this is null. A lifted comparison with null is false, so no
                // dialog opens.
                int? newestNewsDate = Program.News.FirstOrDefault()?.Date;
                // News is shown only when the newest item's date is later than the one last
                // recorded in settings.
                if (latestNews < newestNewsDate)
                {
                    this.ShowNews();
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="Form.Closed" /> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs" /> that contains the event data.</param>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // The application exits only when the last main form closes, so a second window can
            // outlive the first.
            if (Interlocked.Decrement(ref Program.openForms) == 0)
            {
                Application.Exit();
            }
        }

        /// <summary>
        /// Processes Windows messages.
        /// </summary>
        /// <param name="msg">The Windows <see cref="Message" /> to process.</param>
        protected override void WndProc(ref Message msg)
        {
            // Exceptions escaping message handling are logged and shown, so a failing menu action
            // does not end the process.
            try
            {
                base.WndProc(ref msg);
            }
            catch (Exception ex)
            {
                Program.LogError(ex);
                Program.ShowErrorMessage(this, ex.Message);
            }
        }

        #region UI

        private void OnFileOptions(object? sender, ItemClickEventArgs e)
        {
            var dlg = new ProgramOptionsForm();
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                Program.registrySettings.DataFilesLocation = dlg.DataPath;
                Program.registrySettings.MapFilesLocation = dlg.MapPath;
                Program.registrySettings.AutoCheckForUpdates = dlg.AutoCheckForUpdates;
            }
        }

        /// <summary>
        /// Handles menu item File-Exit.
        /// </summary>
        /// <param name="sender">The control that raised the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnFileExit(object? sender, ItemClickEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Handles menu item View-All.
        /// </summary>
        /// <param name="sender">The control that raised the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnViewAll(object? sender, ItemClickEventArgs e)
        {
            this.ChangeView(true);
        }

        /// <summary>
        /// Handles menu item View-Installed.
        /// </summary>
        /// <param name="sender">The control that raised the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnViewInstalled(object? sender, ItemClickEventArgs e)
        {
            this.ChangeView(false);
        }

        /// <summary>
        /// Updates the left pane's product list and the buttons synchronously.
        /// </summary>
        /// <param name="isViewAll">Whether to show all products or just the installed products.</param>
        private void ChangeView(bool isViewAll)
        {
            this.menuViewAll.Down = !(this.menuViewInstalled.Down = Program.registrySettings.ViewInstalledOnly = !isViewAll);
            this.leftPane.NotifySelectedViewChanged();
        }

        /// <summary>
        /// Checks for updates explicitly and inform the user about the result.
        /// </summary>
        /// <param name="sender">The control that raised the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnMenuUpdatesCheck(object? sender, ItemClickEventArgs e)
        {
            this.CheckForUpdatesUI();
        }

        private void CheckForUpdatesUI()
        {
            SplashScreenManager.ShowDefaultWaitForm(this, true, true, "Checking for Updates", "Please wait...");
            try
            {
                Program.ActualizeVersionInfo();
                // The wait form is closed before CheckSoftwareVersion, so it cannot cover the
                // update question. The finally block closes it again in case ActualizeVersionInfo
                // throws.
                SplashScreenManager.CloseForm(false);
                this.CheckSoftwareVersion();
            }
            finally
            {
                SplashScreenManager.CloseForm(false);
            }
        }

        /// <summary>
        /// Updates all outdated installed products (requires admin rights).
        /// </summary>
        /// <param name="sender">The control that raised the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnMenuUpdateAll(object? sender, ItemClickEventArgs e)
        {
            if (!Program.IsAdmin)
            {
                return;
            }
            var batch = InstallHelper.CreateUpdateBatch();
            // No single version applies here. The batch built above covers the outdated installed
            // products.
            this.DoInstall(null!, batch, false, false, false);
        }

        /// <summary>
        /// Handles the "Log In" menu click.
        /// </summary>
        /// <param name="sender">The control that raised the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnMenuLogin(object? sender, ItemClickEventArgs e)
        {
            // The previous credentials and status are kept so a cancelled login can restore them.
            QueryCredentialsForm.ErrorMessage = string.Empty;
            var currentLoginName = Program.registrySettings.UserName;
            var currentLoginNameHash = Program.registrySettings.Hash;
            var currentLoginReply = Program.ReadStatus();
            Program.LogOut();
            bool succeeded = false;
            // The loop ends only on success or on cancellation. Rejected credentials prompt again.
            // Any other error is logged and its message is shown on the next prompt.
            while (!succeeded)
            {
                try
                {
                    Program.ReloadVersionInfo();
                    this.CheckSoftwareVersion();
                    succeeded = true;
                }
                catch (OperationCanceledException)
                {
                    if (currentLoginName != null && currentLoginNameHash != null)
                    {
                        // The previous session is restored only if both the name and the hash were
                        // stored.
                        Program.RevertTo(currentLoginName, currentLoginNameHash, currentLoginReply);
                    }
                    succeeded = true;
                }
                catch (UnauthorizedAccessException)
                {
                    succeeded = false;
                }
                catch (Exception ex)
                {
                    Program.LogError(ex);
                    QueryCredentialsForm.ErrorMessage = string.IsNullOrEmpty(ex.Message) ? "Unexpected Error" : ex.Message;
                    succeeded = false;
                }
            }
        }

        /// <summary>
        /// Sets the status of the sub-items of the product menu.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnBarSubItemProductPopup(object? sender, EventArgs e)
        {
            var selectedProduct = this.leftPane.GetSelectedProduct();
            var status = selectedProduct == null ? default : Program.GetStatus(selectedProduct);
            // An up-to-date or obsolete product counts as installed. A missing or bad-file product
            // counts as inconsistent. Without a selection the status is default, so both flags are
            // false.
            bool isInstalled = (status & (ProductHelper.ProductVersionStatus.UpToDate | ProductHelper.ProductVersionStatus.Obsolete)) != 0;
            bool isInconsistent = (status & (ProductHelper.ProductVersionStatus.Missing | ProductHelper.ProductVersionStatus.BadFile)) != 0;
            bool hasUpdates = selectedProduct != null && InstallHelper.HasUpdates(selectedProduct);
            // Install, uninstall, change and update require admin rights. An inconsistent product
            // is offered uninstall and change rather than install.
            this.barButtonInstall.Visibility = Program.IsAdmin && !isInstalled && !isInconsistent ? BarItemVisibility.Always : BarItemVisibility.Never;
            this.barButtonUninstall.Visibility = Program.IsAdmin && (isInstalled || isInconsistent) ? BarItemVisibility.Always : BarItemVisibility.Never;
            this.barButtonChange.Visibility = Program.IsAdmin && (isInstalled || isInconsistent) ? BarItemVisibility.Always : BarItemVisibility.Never;
            this.barButtonUpdate.Visibility = Program.IsAdmin && (isInstalled || isInconsistent) && hasUpdates ? BarItemVisibility.Always : BarItemVisibility.Never;
            // Run is offered only for a fully installed product, never for an inconsistent one.
            this.barButtonRun.Visibility = isInstalled ? BarItemVisibility.Always : BarItemVisibility.Never;
            this.barSubItemShortcuts.Visibility = this.barButtonLinkDesktop.Visibility = this.barButtonlinkStartMenu.Visibility = isInstalled || isInconsistent ? BarItemVisibility.Always : BarItemVisibility.Never;
            // Shortcut items stay visible to non-admins but are disabled for them.
            this.barButtonLinkDesktop.Enabled = this.barButtonlinkStartMenu.Enabled = Program.IsAdmin;
            // The check state comes from the shortcut file on disk, not from a stored setting.
            this.barButtonLinkDesktop.Down = selectedProduct != null && System.IO.File.Exists(Program.GetDesktopShortcutName(selectedProduct));
            this.barButtonlinkStartMenu.Down = selectedProduct != null && System.IO.File.Exists(Program.GetStartMenuShortcutName(selectedProduct));
        }

        /// <summary>
        /// Handles product|install menu.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnBarButtonInstall(object? sender, ItemClickEventArgs e)
        {
            var selectedProduct = this.leftPane.GetSelectedProduct();
            if (selectedProduct == null)
            {
                return;
            }
            this.DoInstall(selectedProduct);
        }

        /// <summary>
        /// Installs the specified product.
        /// </summary>
        /// <param name="ver">The product version.</param>
        private void DoInstall(ProductVersion ver)
        {
            var detailsForm = new InstallationDetailsForm(ver, !Program.IsVersionInstalled(ver), null, null);
            if (detailsForm.ShowDialog() == DialogResult.OK)
            {
                this.DoInstall(ver, detailsForm.CreateInstallBatch(),
                    detailsForm.CreateStartMenuShortcut, detailsForm.CreateDesktopShortcut, true);
            }
        }

        /// <summary>
        /// Handles product|uninstall menu.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnBarButtonUninstall(object? sender, ItemClickEventArgs e)
        {
            var selectedProduct = this.leftPane.GetSelectedProduct();
            if (selectedProduct != null && XtraMessageBox.Show(this.LookAndFeel, this, $"Are you sure you want to uninstall '{selectedProduct.Title()}'?", Constants.TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                this.DoUninstall(selectedProduct);
            }
        }

        /// <summary>
        /// Handles product|change menu.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnBarButtonChange(object? sender, ItemClickEventArgs e)
        {
            var selectedProduct = this.leftPane.GetSelectedProduct();
            if (selectedProduct == null)
            {
                return;
            }
            this.DoInstall(selectedProduct);
        }

        /// <summary>
        /// Handles product|update menu.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnBarButtonUpdate(object? sender, ItemClickEventArgs e)
        {
            var selectedProduct = this.leftPane.GetSelectedProduct();
            if (selectedProduct == null)
            {
                return;
            }
            this.DoUpdate(selectedProduct);
        }

        /// <summary>
        /// Handles product|run menu.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnBarButtonRun(object? sender, ItemClickEventArgs e)
        {
            // The product is launched before this form closes. Closing the last main form exits
            // the application.
            var selectedProduct = this.leftPane.GetSelectedProduct();
            if (selectedProduct != null)
            {
                Program.LaunchProduct(selectedProduct.key);
                this.Close();
            }
        }

        /// <summary>
        /// Handles product|link-desktop menu.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnBarButtonLinkDesktop(object? sender, ItemClickEventArgs e)
        {
            var selectedProduct = this.leftPane.GetSelectedProduct();
            // isDown is null only when the clicked item is not a BarButtonItem. The toggle itself
            // depends on file existence, not on this state.
            bool? isDown = (e.Item as BarButtonItem)?.Down;
            if (selectedProduct != null && isDown != null)
            {
                ToggleShortcut(selectedProduct, true);
            }
        }

        /// <summary>
        /// Toggles the shortcut for the specified product.
        /// </summary>
        /// <param name="ver">The product version.</param>
        /// <param name="isDesktopShortcut">If <see langword="true"/>, toggles the desktop shortcut; otherwise the start menu shortcut.</param>
        private static void ToggleShortcut(ProductVersion ver, bool isDesktopShortcut)
        {
            string shortcutPath = isDesktopShortcut ? Program.GetDesktopShortcutName(ver) : Program.GetStartMenuShortcutName(ver);
            // The shortcut file's existence decides the direction: an existing file is removed, a
            // missing one is created.
            if (System.IO.File.Exists(shortcutPath))
            {
                System.IO.File.Delete(shortcutPath);
            }
            else
            {
                InstallHelper.CreateShortcut(ver, shortcutPath);
            }
        }

        /// <summary>
        /// Handles product|link-start-menu menu.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnBarButtonlinkStartMenu(object? sender, ItemClickEventArgs e)
        {
            var selectedProduct = this.leftPane.GetSelectedProduct();
            bool? isDown = (e.Item as BarButtonItem)?.Down;
            if (selectedProduct != null && isDown != null)
            {
                ToggleShortcut(selectedProduct, false);
            }
        }

        /// <summary>
        /// Handles help|help menu.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnBarButtonHelp(object? sender, ItemClickEventArgs e)
        {
            Program.ShowHelp();
        }

        /// <summary>
        /// Handles help|news menu.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnBarButtonNews(object? sender, ItemClickEventArgs e)
        {
            this.ShowNews();
        }

        /// <summary>
        /// Show the news form in modal dialog mode.
        /// </summary>
        private void ShowNews()
        {
            var dlg = new NewsForm();
            if (dlg.ShowDialog(this) == DialogResult.OK && dlg.SelectedProductKey != null)
            {
                this.leftPane.ActivateProduct(dlg.SelectedProductKey);
            }
        }

        /// <summary>
        /// Handles product|attach menu.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnBarButtonAttach(object? sender, ItemClickEventArgs e)
        {
            // The previous selection is cleared so the dialog opens empty. Several archives may be
            // picked at once.
            this.openDialog.FileName = string.Empty;
            if (this.openDialog.ShowDialog(this) == DialogResult.OK)
            {
                foreach (var filename in this.openDialog.FileNames)
                {
                    Program.AttachFile(filename);
                }
                // The list is rebuilt rather than updated, so attached archives appear as
                // products.
                this.leftPane.FillProductList();
            }
        }

        #endregion

        /// <summary>
        /// Handles help keyboard shortcut (F1).
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void MainForm_KeyDown(object? sender, KeyEventArgs e)
        {
            // KeyPreview is set on the form, so F1 reaches this handler even when a child control
            // has focus.
            if (Keys.F1 == e.KeyData)
            {
                e.Handled = true;
                Program.ShowHelp();
            }
        }

        /// <summary>
        /// Checks whether the current version has expired and updates the software if necessary.
        /// </summary>
        private void CheckSoftwareVersion()
        {
            // These checks short-circuit, so the update question is asked only of admins whose
            // version has expired.
            if (!Program.IsAdmin || !Program.IsVersionExpired() || !AskForSoftwareUpdate())
            {
                return;
            }
            var progressForm = new InstallationProgressForm();
            EventHandler onCancel = (_, _) => progressForm.BeginInvoke(
                () =>
                {
                    progressForm.Close();
                    this.BeginInvoke(() =>
                    {
                        XtraMessageBox.Show(Constants.MSG_INSTALLATION_CANCELED, Constants.TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    });
                });
            EventHandler<Exception> onFailure = (_, e) => progressForm.BeginInvoke(
                () =>
                {
                    progressForm.Close();
                    this.BeginInvoke(() =>
                    {
                        Program.ShowErrorMessage(this, e is AggregateException ex ? ex.InnerExceptions[0].Message : e.Message);
                    });
                });
            InstallHelper.InstallationCancelled += onCancel;
            InstallHelper.InstallationFailed += onFailure;
            _ = progressForm.Handle;
            Task.Run(() =>
            {
                if (InstallHelper.DownloadAndRunUpdater())
                {
                    // Once the updater has been started, the application exits so that the
                    // updater can replace it.
                    this.Invoke(() => Application.Exit());
                }
            })
            .ContinueWith(_ =>
            {
                // This handler is detached in the continuation, like in DoInstall. There is no
                // success handler here because a successful update exits; an updater that did not
                // start closes the dialog here.
                InstallHelper.InstallationCancelled -= onCancel;
                InstallHelper.InstallationFailed -= onFailure;
                this.Invoke(() => { progressForm.Close(); this.leftPane.UpdateProductList(); });
            });
            progressForm.ShowDialog();
        }

        /// <summary>
        /// Asks the user if they want to update the software version.
        /// </summary>
        /// <returns>Whether the user wants to update the software version.</returns>
        private static bool AskForSoftwareUpdate()
        {
            return XtraMessageBox.Show(Constants.MSG_SOFTWARE_UPDATE_PROMPT, Constants.TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}
