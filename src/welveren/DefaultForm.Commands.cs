/*
 * Command and event handlers for the main product window, which keep toolbar buttons, dock panels,
 * tabbed documents and the data grid in step with each other and with Host. UpdateToolbar
 * recomputes every button's pressed and enabled state from panel visibility, the map pane mode and
 * Host flags, and ChangeDocumentVisibility calls it after each batched visibility change. Export
 * picks a writer delegate from the chosen file's extension or, failing that, from the dialog's
 * filter index, all while holding a lock on Host. The grid toggle handlers share the
 * suppressEvents flag so that setting a button's state in code does not feed back into the data
 * pane. Closing saves bar, dock and document layouts to the registry, and the last window to close
 * ends the application.
 */
using DevExpress.Skins;
using DevExpress.Utils.Extensions;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraBars.ToolbarForm;
using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Native;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Lanvedor.Reports;
using Lanvedor.Reports.Forms;
using welveren.Forms;
using MiscUtils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using static welveren.Controls.WelveRenMapControl;

namespace welveren
{
    public partial class DefaultForm : ToolbarForm, IProductForm
    {
        private void UpdateToolbar()
        {
            // A panel counts as shown unless it is Hidden, so an auto-hidden panel still leaves
            // its button pressed; pairs without a button are skipped.
            foreach (var (menuButton, dockPanel) in uiElems)
            {
                if (menuButton != null)
                    menuButton.Down = dockPanel.Visibility != DockVisibility.Hidden;
            }
            // Map mode and selection buttons are usable only when the map dock panel is shown and
            // Host reports a map is available.
            var mapAvailable = IsMapVisible && Host.IsMapAvailable;

            foreach (var (button, mode) in buttonModePairs)
            {
                if (button != null)
                {
                    // A mode button appears pressed when the map pane's current mode equals the
                    // mode paired with it.
                    button.Down = mapPane.Mode == mode;
                    button.Enabled = mapAvailable;
                }
            }

            // Update state of the selection tools and "Map Images" control
            if (Host.IsMappingSupported)
            {
                // The selection tool buttons are shown pressed only while map tools are usable,
                // even if the matching pane flag is set.
                barSelectionToolRadius.Down = mapAvailable && mapPane.IsGeoSelectRadiusPaneVisible;
                barSelectionToolRadius.Enabled = mapAvailable;
                barSelectionToolBounds.Down = mapAvailable && mapPane.IsGeoSelectRectPaneVisible;
                barSelectionToolBounds.Enabled = mapAvailable;
                // The Map Images button follows the pressed state of the map button, not
                // mapAvailable.
                btnMapImages.Enabled = btnMap.Down;
                btnMapImages.Down = Host.DisplayMapImages;
            }
        }

        /// <summary>
        /// Runs doChange inside nested BeginUpdate calls on the manager, the view and each group,
        /// then ends them in reverse order, so the layout is redrawn once rather than once per
        /// change.
        /// </summary>
        private void ChangeDocumentVisibility(Action doChange)
        {

            // Suppress updates - optimize
            documentManager1.BeginUpdate();
            tabbedView1.BeginUpdate();
            foreach (var group in tabbedView1.DocumentGroups)
                group.BeginUpdate();

            // Apply the change
            doChange();

            // Enable updates, and hide groups that are empty
            foreach (var group in tabbedView1.DocumentGroups)
            {
                group.EndUpdate();
                // A group stays visible only if at least one of its documents has a visible
                // control; a group with no items gives Any false and is hidden.
                group.Visible = group.Items.Cast<BaseDocument>().Any(doc => doc.Control.Visible);
            }
            tabbedView1.EndUpdate();
            documentManager1.EndUpdate();

            // Refresh UI
            UpdateToolbar();
        }

        /// <summary>
        /// Toggles the dock panel paired with the clicked item: Visible or AutoHide becomes Hidden,
        /// and Hidden becomes Visible. First throws if no pair holds the clicked item.
        /// </summary>
        private void OnUIElemButtonClick(object sender, ItemClickEventArgs e)
        {
            ChangeDocumentVisibility(() =>
            {
                var (_, dockPanel) = uiElems.First(elem => elem.Item1 == e.Item);
                dockPanel.Visibility = dockPanel.Visibility != DockVisibility.Hidden
                    ? DockVisibility.Hidden
                    : DockVisibility.Visible;
            });
        }

        private void OnTabbedViewDocumentClosing(object sender, DocumentCancelEventArgs e)
        {
            // Prevent the document from being closed. We do not want panels to be
            // docked/floating to closed since theres no way of restoring them again.
            e.Cancel = true;
            // The close is cancelled before the change, so the document stays in the view and only
            // its control and dock panel are hidden, which a toolbar button can later reverse.
            ChangeDocumentVisibility(() => {
                e.Document.Control.Visible = false;
                if (e.Document.Control is DockPanel dockPanel)
                    MiscUtils.Util.Transform(dockPanel, dp => dp.Visibility = DockVisibility.Hidden);
            });
        }

        /// <summary>
        /// Every added document gets a tooltip looked up from the type of its control or of the
        /// first descendant that has one.
        /// </summary>
        private void OnTabbedViewDocumentAdded(object sender, DocumentEventArgs e)
        {
            ((Document)e.Document).Tooltip = FindTooltip(e.Document.Control);
        }

        /// <summary>
        /// Depth-first search: the control's own type is checked first, then each child subtree in
        /// order; the first match wins, and null means nothing in the subtree has a tooltip.
        /// </summary>
        private string FindTooltip(Control control)
        {
            if (toolTips.TryGetValue(control.GetType(), out string result))
                return result;
            foreach (Control child in control.Controls)
                if ((result = FindTooltip(child)) != null)
                    return result;
            return null;
        }

        private void OnDockPanelVisibilityChanged(object sender, VisibilityChangedEventArgs e)
        {
            UpdateToolbar();
        }

        private void OnButtonExportCancel(object sender, ItemClickEventArgs e)
        {
            Host.TaskManager.CancelCurrentGlobalTask();
        }

        private void OnExport(object sender, ItemClickEventArgs e)
        {
            // Holding the lock on Host for the whole dialog and export keeps other code that locks
            // Host from running against it meanwhile.
            lock (Host)
            {
                if (Host.IsDemoMode)
                {
                    Program.ShowWarningMessage(this, "Export is not allowed in the Demo mode.");
                    return;
                }
                // The shapefile choice is offered only when a map is available, so the filter
                // string and the valid index range change with it.
                exportDialog.Filter = Host.IsMapAvailable ? EXPORT_FILTER : EXPORT_FILTER_NO_SHP;
                // Clamps the remembered index into range: with a map 1 to 4, so 5 becomes 4 and 0
                // becomes 1; without a map 1 to 3.
                exportDialog.FilterIndex = Math.Max(1, Math.Min(exportDialog.FilterIndex, Host.IsMapAvailable ? 4 : 3));
                // The default name follows the clamped index: 2 gives .dbf, 3 gives .zip only when
                // a map is available, and every other index gives .csv.
                exportDialog.FileName = Host.IsMapAvailable
                    ? ("Noname."
                        + (exportDialog.FilterIndex == 2 ? "dbf"
                        : exportDialog.FilterIndex == 3 ? "zip" : "csv"))
                    : ("Noname."
                        + (exportDialog.FilterIndex == 2 ? "dbf" : "csv"));
                if (exportDialog.ShowDialog() == DialogResult.OK)
                {
                    // Rows and variables are read only after the user confirms; with no selected
                    // variables a warning is shown and nothing is written.
                    var visIndices = dataPane.GetExportRows();
                    var variables = Host.GetSelectedVariables();
                    if (variables.Count == 0)
                    {
                        Program.ShowWarningMessage(this, "No counts selected.");
                        return;
                    }
                    // The extension decides the writer, and the filter index is used only for
                    // other or missing extensions; for example "data.xlsx" with index 2 goes to
                    // ExportDBF. Without a map, ".zip" is not matched and falls back to the index.
                    var save
                        = Host.IsMapAvailable
                            ? (Path.GetExtension(exportDialog.FileName).ToLowerInvariant() switch
                            {
                                ".csv" => (Action<IReadOnlyList<welveren.DataManagement.IVariable>, int[], string>)Host.ExportCSV,
                                ".txt" => (Action<IReadOnlyList<welveren.DataManagement.IVariable>, int[], string>)Host.ExportCSV,
                                ".dbf" => (Action<IReadOnlyList<welveren.DataManagement.IVariable>, int[], string>)Host.ExportDBF,
                                ".zip" => (Action<IReadOnlyList<welveren.DataManagement.IVariable>, int[], string>)Host.ExportSHP,
                                _ =>
                                    exportDialog.FilterIndex == 1 ? (Action<IReadOnlyList<welveren.DataManagement.IVariable>, int[], string>)Host.ExportCSV
                                  : exportDialog.FilterIndex == 2 ? (Action<IReadOnlyList<welveren.DataManagement.IVariable>, int[], string>)Host.ExportDBF
                                  : exportDialog.FilterIndex == 3 ? (Action<IReadOnlyList<welveren.DataManagement.IVariable>, int[], string>)Host.ExportSHP
                                  : (Action<IReadOnlyList<welveren.DataManagement.IVariable>, int[], string>)Host.ExportCSV,
                            })
                            : (Path.GetExtension(exportDialog.FileName).ToLowerInvariant() switch
                            {
                                ".csv" => (Action<IReadOnlyList<welveren.DataManagement.IVariable>, int[], string>)Host.ExportCSV,
                                ".txt" => (Action<IReadOnlyList<welveren.DataManagement.IVariable>, int[], string>)Host.ExportCSV,
                                ".dbf" => (Action<IReadOnlyList<welveren.DataManagement.IVariable>, int[], string>)Host.ExportDBF,
                                _ =>
                                    exportDialog.FilterIndex == 1 ? (Action<IReadOnlyList<welveren.DataManagement.IVariable>, int[], string>)Host.ExportCSV
                                  : exportDialog.FilterIndex == 2 ? (Action<IReadOnlyList<welveren.DataManagement.IVariable>, int[], string>)Host.ExportDBF
                                  : (Action<IReadOnlyList<welveren.DataManagement.IVariable>, int[], string>)Host.ExportCSV,
                            });
                    save(variables, visIndices, exportDialog.FileName);
                }
            }
        }

        private void ShowTaskInProgressHint()
        {
            // The hint's beak points at the centre of the first progress link, converted to screen
            // coordinates, so barProgress must have at least one link.
            var hintPos = DevExpress.Drawing.Native.RectangleExtensions.Center(barProgress.Links[0].Bounds);
            hintPos = barProgress.Links[0].LinkPointToScreen(hintPos);
            notificationPanel.Text = Constants.MSG_ANOTHER_TASK_IN_PROGRESS;
            notificationPanel.ShowBeakForm(hintPos);
        }

        private void OnFileExit(object sender, ItemClickEventArgs e)
        {
            Close();
        }

        private void OnSelectAllGeos(object sender, ItemClickEventArgs e)
        {
            Host.SelectAllGeographies();
        }

        private void OnDeselectAllGeos(object sender, ItemClickEventArgs e)
        {
            Host.DeselectAllGeographies();
        }

        private void OnInvertGeoSelection(object sender, ItemClickEventArgs e)
        {
            Host.InvertGeoSelection();
        }

        private void OnSelectAllCounts(object sender, ItemClickEventArgs e)
        {
            Host.SelectAllCounts();
        }

        private void OnDeselectAllCounts(object sender, ItemClickEventArgs e)
        {
            Host.DeselectAllCounts();
        }

        private void OnInvertCountSelection(object sender, ItemClickEventArgs e)
        {
            Host.InvertCountSelection();
        }

        private void OnDefaultCountSelection(object sender, ItemClickEventArgs e)
        {
            Host.SelectDefaultCounts(false);
        }

        private void OnCusomize(object sender, ItemClickEventArgs e)
        {
            barManager1.ShowCustomizationForm();
        }

        private void OnStartCustomization(object sender, System.EventArgs e)
        {
            // Items whose category index is negative are moved to the "__hidden" category and kept
            // out of the customization form.
            foreach (BarItem barItem in barManager1.Items.Cast<BarItem>().Where(item => item.Category.Index < 0))
            {
                barItem.ShowInCustomizationForm = false;
                barItem.Category = barManager1.Categories["__hidden"];
            }
        }

        private void OnHelpAbout(object sender, ItemClickEventArgs e)
        {
            new AboutForm(Host).ShowDialog(this);
        }

        private void OnButtonMapImagesClick(object sender, ItemClickEventArgs e)
        {
            // Copies the button's pressed state into Host; with no Host the click is ignored.
            if (Host != null)
                Host.DisplayMapImages = btnMapImages.Down;
        }

        private void OnHighlightedLinkChanged(object sender, HighlightedLinkChangedEventArgs e)
        {
            // The status bar shows the hovered item's hint, or the default text when no link is
            // highlighted or the hint is null.
            StatusText = e.Link?.Item.Hint ?? DEFAULT_STATUSBAR_TEXT;
        }

        internal bool IsMapVisible => dockPanelMap.Visibility != DockVisibility.Hidden;

        protected override void OnClosed(EventArgs e)
        {
            // Host is disposed only after the base close, and the shared open-window counter is
            // decremented atomically; the application exits when it reaches zero.
            base.OnClosed(e);

            Host?.Dispose();
            if (Interlocked.Decrement(ref Program.openForms) == 0)
                Application.Exit();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Each of the three layouts is saved under a per-product key built from Host.ShortName
            // and tagged with a Ver value of "1"; this runs before base.OnClosing raises Closing,
            // so it runs even if a handler later cancels the close.
            barManager1.SaveLayoutToRegistry(@$"{LAYOUT_REGISTRY_PATH}\{Host.ShortName}\Bars");
            Program.registrySettings.SetStringValue(@$"{LAYOUT_REGISTRY_PATH}\{Host.ShortName}\Bars", "Ver", "1");
            dockManager1.SaveLayoutToRegistry(@$"{LAYOUT_REGISTRY_PATH}\{Host.ShortName}\Docking");
            Program.registrySettings.SetStringValue(@$"{LAYOUT_REGISTRY_PATH}\{Host.ShortName}\Docking", "Ver", "1");
            documentManager1.View.SaveLayoutToRegistry(@$"{LAYOUT_REGISTRY_PATH}\{Host.ShortName}\Documents");
            Program.registrySettings.SetStringValue(@$"{LAYOUT_REGISTRY_PATH}\{Host.ShortName}\Documents", "Ver", "1");
            base.OnClosing(e);
        }

        private void OnMenuInstaller(object sender, ItemClickEventArgs e)
        {
            new MainForm().Show();
            this.Close();
        }

        private void OnMenuToolsPopup(object sender, System.EventArgs e)
        {
            // Options and Installer are enabled only for administrators, re-checked each time the
            // menu opens.
            btnOptions.Enabled = btnInstaller.Enabled = Program.IsAdmin;
        }

        private void OnMenuToolsOptions(object sender, ItemClickEventArgs e)
        {
            var form = new ProgramOptionsForm();
            // Settings are written to the registry only when the dialog ends with OK.
            if (form.ShowDialog(this) == DialogResult.OK)
            {
                Program.registrySettings.DataFilesLocation = form.DataPath;
                Program.registrySettings.MapFilesLocation = form.MapPath;
                Program.registrySettings.AutoCheckForUpdates = form.AutoCheckForUpdates;
            }
        }
        private void OnQuickTourClick(object sender, ItemClickEventArgs e)
        {
            ShowQuickTourForm();

        }
        private void ShowQuickTourForm()
        {
            new QuickTourForm().ShowDialog(this);
        }

        /// <summary>
        /// The docking manager doesn't allow to controls return proper tooltips.
        /// Hence we do tooltips ourselves. We get a description for a controller from the
        /// global dictionary of tooltips by its type.
        /// </summary>
        private void OnToolTipControllerGetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            // A tooltip is set only while the mouse is over a dock panel's caption; the text is
            // looked up for the panel first, then for the active child of the selected control
            // when that control is a DockPanel.
            if (e.Info == null) return;
            if (e.SelectedObject is DockPanel dockPanel
                && dockPanel.GetHitInfo(e.ControlMousePosition).HitTest == DevExpress.XtraBars.Docking.HitTest.Caption 
                && (toolTips.TryGetValue(dockPanel, out var description)
                    || ((e.SelectedControl is DockPanel dockedPanel)
                        &&(dockedPanel.ActiveChild != null)
                        && toolTips.TryGetValue(dockedPanel.ActiveChild, out description))))
            {
                e.Info.Text = description;
            }
        }

        private void RegisterShortcut(Shortcut shortcut, Action action)
        {
            // Registering the same shortcut again replaces the earlier action.
            shortcuts[shortcut] = action;
        }

        private void DefaultForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyData holds the key together with its modifier flags, so it matches a Shortcut
            // value such as Ctrl plus a letter; a matched key is marked handled before its action
            // runs.
            if (shortcuts.TryGetValue((Shortcut)e.KeyData, out Action action))
            {
                e.Handled = true;
                action();
            }
        }

        private void OnViewHelp(object sender, ItemClickEventArgs e)
        {
            Program.ShowHelp();
        }

        private void OnAddCalculatedColumn(object sender, ItemClickEventArgs e)
        {
            Host.AddCalculatedVariable(null);
        }

        private void OnDataPaneFilterChanged(object sender, EventArgs e)
        {
            // Set Selection is available only while the grid has an active filter.
            barButtonSetSelection.Enabled = dataPane.HasActiveFilter;
        }

        private void OnDataPaneGridLayoutChanged(object sender, (bool, bool) e)
        {
            // Setting Down in code can raise the buttons' click handlers; the flag makes those
            // handlers skip, so the grid is not changed again by its own report.
            if (!suppressEvents)
            {
                suppressEvents = true;
                barButtonAutoFilterRow.Down = e.Item1;
                barButtonShowFindPanel.Down = e.Item2;
                suppressEvents = false;
            }
            // Find and Filter mode buttons are enabled whenever the find panel is shown, whether
            // or not events are suppressed.
            barButtonFindPanelModeFilter.Enabled = barButtonFindPanelModeFind.Enabled = e.Item2;
        }

        private void OnShowFindPanel(object sender, ItemClickEventArgs e)
        {
            if (!suppressEvents)
            {
                suppressEvents = true;
                dataPane.ShowFindPanel(barButtonShowFindPanel.Down);
                suppressEvents = false;
            }
        }

        private void OnAutoFilterRow(object sender, ItemClickEventArgs e)
        {
            if (!suppressEvents)
            {
                suppressEvents = true;
                dataPane.ShowAutoFilterRow(barButtonAutoFilterRow.Down);
                suppressEvents = false;
            }
        }

        private void OnFindPanelModeFind(object sender, ItemClickEventArgs e)
        {
            if (!suppressEvents)
            {
                suppressEvents = true;
                // Keeps the two mode buttons opposite: pressing Find sets FindPanelModeFind true
                // and releases Filter.
                barButtonFindPanelModeFilter.Down = !(dataPane.FindPanelModeFind = barButtonFindPanelModeFind.Down);
                suppressEvents = false;
            }
        }

        private void OnFindPanelModeFilter(object sender, ItemClickEventArgs e)
        {
            if (!suppressEvents)
            {
                suppressEvents = true;
                // The reverse of the Find handler: a pressed Filter sets FindPanelModeFind false
                // and releases Find.
                barButtonFindPanelModeFind.Down = dataPane.FindPanelModeFind = !barButtonFindPanelModeFilter.Down;
                suppressEvents = false;
            }
        }

        private void OnSnapshot(object sender, ItemClickEventArgs e)
        {
            dataPane.Snapshot();
        }

        private bool CheckIfPartInstalled(string name, string sl)
        {
            // Returns false at once when the part is missing; the question is posted to run later,
            // so the caller never waits on it.
            if (!Host.IsDatasetPartInstalled(name, sl))
            {
                this.SafeBeginInvoke((self) =>
                {
                    if (DevExpress.XtraEditors.XtraMessageBox.Show(Constants.MSG_PRODUCT_PART_ISNT_INSTALLED, Constants.TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // On Yes, the installer window opens with an intent naming this product's
                        // version key, the part and sl, and this window closes.
                        var mainForm = new MainForm(new MainForm.Intent(Host.Manifest.versionKey, name, sl));
                        mainForm.Show();
                        this.Close();
                    }
                });
                return false;
            }
            else
                return true;
        }

        private void OnSparklineStyleMenuPopup(object sender, System.EventArgs e)
        {
            var style = Program.registrySettings.SparklineStyle;
            // Stored styles 0, 1 and 2 press Area, Line and Bars; any other value leaves all three
            // released.
            btnSparklineStyleArea.Down = style == 0;
            btnSparklineStyleLine.Down = style == 1;
            btnSparklineStyleBars.Down = style == 2;
        }

        private void OnSparklineStyleItemClick(object sender, ItemClickEventArgs e)
        {
            if (!suppressEvents)
            {
                suppressEvents = true;
                // The clicked item's Tag holds the style number; it is stored in the registry
                // first and Host is notified after.
                var newStyle = Convert.ToInt32(e.Item.Tag);
                Program.registrySettings.SparklineStyle = newStyle;
                Host.FireSparklineStyleChanged();
                suppressEvents = false;
            }
        }

        private void OnToggleSparklinesItemClick(object sender, ItemClickEventArgs e)
        {
            // A click from the menu item flips the toolbar button by hand, so
            // btnToggleSparklines.Down is the one state both controls share.
            if (e.Item == menuToggleSparklines)
                btnToggleSparklines.Down = !btnToggleSparklines.Down;
            Host.FireToggleSparklines(btnToggleSparklines.Down);
        }

        private void OnFindAddressItemClick(object sender, ItemClickEventArgs e)
        {
            // The property pattern matches only a non-null result, so a cancelled prompt does
            // nothing.
            if (AskAddress() is { } address)
                Host.FindAddress(address, null);
        }

        internal static string AskAddress()
        {
            var args = new XtraInputBoxArgs();
            args.Caption = "Find Address";
            args.Prompt = "Enter address to find:";
            // Validation rejects empty or whitespace-only text and shows an error, so the box
            // cannot be confirmed blank.
            args.Editor.Validating += (object obj, CancelEventArgs e) =>
            {
                if (obj is BaseEdit edit
                    && string.IsNullOrWhiteSpace(edit.Text))
                {
                    e.Cancel = true;
                    if (e is BaseEditValidatingEventArgs ev)
                        ev.ErrorText = "Address cannot be empty.";
                }
            };
            // Returns null when the box does not produce a string result.
            return XtraInputBox.Show(args) as string;
        }
    }
}
