/*
 * Connects the toolbar to the request host so that the controls and the host's table source stay
 * in step. It saves and restores variable and geography selections as a two-line text file. When
 * the host reports a new dataset, summary level, geographic component or characteristic iteration,
 * it refills the dependent combos in that order, because each fill reads the selection made by the
 * one before. The shared suppressEvents flag is raised while the form writes host state into the
 * combos, so the EditValueChanged handlers do not send those values back to the host. OnLoad gives
 * every pane the host, restores saved layouts and only then initializes the host.
 */
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Customization;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using static Lanvedor.Reports.RequestHost;
using Utils.Hierarchy;
using TabbedDocument = DevExpress.XtraBars.Docking2010.Views.Tabbed.Document;

namespace welveren;

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using welveren.DataManagement;
using MiscUtils;

public partial class DefaultForm : DevExpress.XtraBars.ToolbarForm.ToolbarForm, Lanvedor.Reports.IProductForm
{
    /// <summary>
    /// The returned delegate flips Down before calling the shared click handler, so
    /// OnUIElemButtonClick sees the toggled state just as it would after a real click on btn.
    /// </summary>
    private Action CreateActivationToggleButtonAction(BarButtonItem btn)
    {
        return () =>
                   {
                       btn.Down = !btn.Down;
                       OnUIElemButtonClick(
                                           this,
                                           new ItemClickEventArgs(
                                                                  btn,
                                                                  null));
                   };
    }

    /// <summary>
    /// Wraps any click handler so it can be run without a click, passing btn in synthetic event
    /// args with no link.
    /// </summary>
    private Action CreateActivationButtonAction(Action<object, ItemClickEventArgs> handler, BarButtonItem btn)
    {
        return () =>
                   {
                       handler(this, new ItemClickEventArgs(btn, null));
                   };
    }

    /// <summary>
    /// Writes two lines, each a key, '=' and a comma list: first the variables, then the
    /// geographies. Special variables are skipped and calculated ones are written as
    /// name=expression, so a plain POP and a calculated R with expression A/B give POP,R=A/B after
    /// the key.
    /// </summary>
    private void OnSaveSelection(object sender, ItemClickEventArgs e)
    {
        saveDialog.Filter = FILTER_SEL;
        saveDialog.FileName = "Noname.sel";
        if (saveDialog.ShowDialog() == DialogResult.OK)
        {
            DefaultRequestHost host = Host;
            // The last entry of the summary level's hierarchy selects the area list that geography
            // indices are looked up in; with no summary level the save aborts before any file is
            // written.
            SummaryLevelHierarchyNode sl = Host.GetSummaryLevel();
            string lastSlKey =
                sl?.hierarchy[^1];
            if (lastSlKey == null)
            {
                throw new Exception();
            }
            var areas = host.GetAreaList(lastSlKey);
            string counts = KEY_COUNTS + "=" + string.Join(
                ",",
                Host.SelectedVariables.Select(key => Host.GetVariable(key))
                    .Where(var => var.Kind != VariableKind.Special)
                    .Select(
                        var =>
                            var.Kind != VariableKind.Calculated
                                ? var.PropertyName
                                : var.PropertyName + "="
                                                   + ((var as CalculatedVariable)?.Expression)));

            // Each selected geography is an index into the area list and is stored as that area's
            // key.
            string geos = KEY_GEOS + "=" + string.Join(",", Host.SelectedGeographies.Select(n => areas[n].key));
            System.IO.File.WriteAllLines(saveDialog.FileName, new[] { counts, geos });
        }
    }

    /// <summary>
    /// Reads back a file written by OnSaveSelection; with both lines in it, the user chooses the
    /// variables, the geographies or both.
    /// </summary>
    private void OnRestoreSelection(object sender, ItemClickEventArgs e)
    {
        openDialog.Filter = FILTER_SEL;
        openDialog.FileName = string.Empty;
        if (openDialog.ShowDialog() != DialogResult.OK)
            return;
        var lines = System.IO.File.ReadAllLines(openDialog.FileName);
        // Only the first line with each prefix counts, and the key and its '=' are cut off; a
        // missing line leaves that part null.
        string? counts = lines.FirstOrDefault(l => l.StartsWith(KEY_COUNTS + "="))?.Substring(KEY_COUNTS.Length + 1);
        string? geos = lines.FirstOrDefault(l => l.StartsWith(KEY_GEOS + "="))?.Substring(KEY_GEOS.Length + 1);
        // The question is asked only when the file holds both parts, and the answers map to Yes
        // for both, No for geographies only and Cancel for variables only.
        if (counts != null && geos != null)
        {
            switch (DevExpress.XtraEditors.XtraMessageBox.Show(this, "Restore the variables too?\r\nYes: variables and geographies. No: geographies only. Cancel: variables only.",
                "Restore Selection", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case DialogResult.No: counts = null; break;
                case DialogResult.Cancel: geos = null; break;
            }
        }
        if (counts != null)
            Host.ApplyCountSelection(SplitSelectionList(counts));
        if (geos != null)
            Host.ApplyGeoSelection(geos.Split(','));
    }

    /// <summary>
    /// Splits a COUNTS list at the commas that are not inside a calculated column's brackets or quotes.
    /// </summary>
    private static string[] SplitSelectionList(string list)
    {
        // Keeps a bracket depth and the quote character currently open, and splits only at commas
        // outside both. For A,R=f(B,C),S='x,y' the result is A, R=f(B,C) and S='x,y'.
        var items = new List<string>();
        int depth = 0, start = 0;
        char quote = '\0';
        for (int i = 0; i < list.Length; i++)
        {
            char c = list[i];
            // Inside a quote, every character except the matching closing quote is ignored,
            // brackets included.
            if (quote != '\0') { if (c == quote) quote = '\0'; }
            else if (c == '"' || c == '\'') quote = c;
            else if (c == '(') depth++;
            else if (c == ')') depth--;
            else if (c == ',' && depth == 0) { items.Add(list.Substring(start, i - start)); start = i + 1; }
        }
        // The text after the last split comma is the final item. Empty items are then dropped, so
        // A,,B gives A and B, and an empty list gives an empty array.
        items.Add(list.Substring(start));
        return items.Where(s => s.Length > 0).ToArray();
    }

    private void OnRemoveMarkers(object sender, ItemClickEventArgs e)
    {
        Host.RemoveAllAddresses();
    }

    /// <summary>
    /// Brings the correlation matrix into view once variables were added to it.
    /// </summary>
    public void NotifyCorrelationMatrixChanged()
    {
        dockPanelCorrelations.Show();
    }

    private void OnBarComboTimeSeriesEditValueChanged(object sender, EventArgs e)
    {
        // The combo holds one of the dataset's time-series objects, and the host stores its index
        // in that array.
        var dataset = Host?.GetDataset();
        var tss = dataset?.timeSeries;
        if (tss != null)
        {
            try
            {
                // Raised while the host is updated, so a change notification arriving during the
                // assignment does not write the combo back; finally clears it even if the setter
                // throws.
                suppressEvents = true;
                Host.SelectedTimeSeries = Util.IndexOf<object>(tss, barComboTimeSeries.EditValue);
            }
            finally
            {
                suppressEvents = false;
            }
        }
    }

    /// <summary>
    /// Carries the host's time-series index back into the combo, unless the change came from the
    /// combo itself.
    /// </summary>
    private void OnHostSelectedTimeSeriesChanged(object sender, EventArgs e)
    {
        if (!suppressEvents)
        {
            var dataset = Host.GetDataset();
            var tss = dataset?.timeSeries;
            if (tss != null)
            {
                barComboTimeSeries.EditValue = tss[Host.SelectedTimeSeries];
            }
        }
    }

    /// <summary>
    /// The request host that all panes and toolbar handlers share; only this class sets it.
    /// </summary>
    protected virtual DefaultRequestHost Host { get; private set; }

    private void OnBarComboGeoCompEditValueChanged(object sender, System.EventArgs e)
    {
        if (!suppressEvents)
        {
            // Each table-source combo passes only its own value, and the three other positions are
            // left null.
            Host.SetTableSource(
                                null,
                                null,
                                ((GeographicComponentListItem)barComboGeoComp.EditValue).geoComp.key,
                                null);
        }
    }

    private void OnBarComboCharIterEditValueChanged(object sender, EventArgs e)
    {
        if (!suppressEvents)
        {
            Host.SetTableSource(
                                null,
                                null,
                                null,
                                ((CharacteristicIterationListItem)barComboCharIter.EditValue).charIter.key);
        }
    }

    /// <summary>
    /// Before the combo accepts a new summary level, resolves the table source it would lead to and
    /// cancels the change if CheckIfPartInstalled rejects that dataset part, so the old value
    /// stays.
    /// </summary>
    private void OnRepComboSumLevelEditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
    {
        var item = (SummaryLevelListItem)e.NewValue;
        var ts = Host.ResolveNewTableSource(null, item.node.summaryLevelId, null, null, false, out var ds);
        e.Cancel = !CheckIfPartInstalled(ds.name, ts.sl);
    }

    private void OnRepComboSumLevel_DrawItem(object sender, DevExpress.XtraEditors.ListBoxDrawItemEventArgs e)
    {
        // Uses the same resolution as the changing handler, but asks the host directly and only
        // greys out the text of uninstalled parts.
        var item = (SummaryLevelListItem)e.Item;
        var ts = Host.ResolveNewTableSource(null, item.node.summaryLevelId, null, null, false, out var ds);
        if (!Host.IsDatasetPartInstalled(ds.name, ts.sl))
        {
            e.Appearance.ForeColor = System.Drawing.SystemColors.GrayText;
        }
    }

    private void OnBarComboSumLevelEditValueChanged(object sender, System.EventArgs e)
    {
        if (!suppressEvents)
        {
            Host.SetTableSource(null, ((SummaryLevelListItem)barComboSumLevel.EditValue).node.summaryLevelId, null, null);
        }
    }

    private void OnBarCheckViewEditValueChanged(object sender, EventArgs e)
    {
        // The view checkbox switches between the simple and the full summary-level hierarchy, so
        // the list is rebuilt.
        if (!suppressEvents)
        {
            FillSummaryLevelList();
        }
    }

    private void OnRepComboDatasetDrawItem(object sender, DevExpress.XtraEditors.ListBoxDrawItemEventArgs e)
    {
        string dataset = (string)e.Item;
        // Unlike the summary-level handlers, the dataset resolution passes true as its fifth
        // argument.
        var ts = Host.ResolveNewTableSource(dataset, null, null, null, true, out var ds);
        if (!Host.IsDatasetPartInstalled(ds.name, ts.sl))
        {
            e.Appearance.ForeColor = System.Drawing.SystemColors.GrayText;
        }
    }

    private void OnRepComboDatasetEditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
    {
        string dataset = (string)e.NewValue;
        var ts = Host.ResolveNewTableSource(dataset, null, null, null, true, out var ds);
        e.Cancel = !CheckIfPartInstalled(ds.name, ts.sl);
    }

    private void OnBarComboDatasetEditValueChanged(object sender, System.EventArgs e)
    {
        if (!suppressEvents)
        {
            Host.SetTableSource((string)barComboDataset.EditValue, null, null, null);
        }
    }

    private void OnHostTableSourceChanged(object sender, TableSourceChangedEventArgs e)
    {
        // Held for the whole update, since the combo writes below would otherwise call
        // SetTableSource again.
        suppressEvents = true; // no OnXxxxChanged handlers
        if (e.datasetChanged)
        {
            barComboDataset.EditValue = Host.DatasetName;
            var ds = Host.GetDataset();

            // Summary view checkbox
            bool hasSimpleView = ds.summaryLevelHierarchies.simpleView != null;
            barCheckView.Enabled = hasSimpleView;
            barCheckView.Visibility = hasSimpleView ? BarItemVisibility.Always : BarItemVisibility.OnlyInCustomizing;
            // The checkbox starts checked only when the current summary level occurs somewhere in
            // the simple view, so FillSummaryLevelList then picks a hierarchy that contains it.
            barCheckView.EditValue = hasSimpleView && ds.summaryLevelHierarchies.simpleView.Flatten(h => h.subnodes)
                                                       .Any(h => h.summaryLevelId == Host.TableSource.sl);

            // GeographyComponent toolbar item visibility
            bool hasManyGeoComps =
                ds.tableSources.Select(ts => ts.gc).Distinct().Take(2).Count() > 1;
            barComboGeoComp.Visibility = hasManyGeoComps ? BarItemVisibility.Always : BarItemVisibility.OnlyInCustomizing;

            // CharacteristicIteration toolbar item visibility
            bool hasManyCharIters =
                ds.tableSources.Select(ts => ts.ci).Distinct().Take(2).Count() > 1;
            barComboCharIter.Visibility = hasManyCharIters ? BarItemVisibility.Always : BarItemVisibility.OnlyInCustomizing;

            // Summary level list
            FillSummaryLevelList();

            // A dataset with time series fills the combo and selects the host's current index;
            // otherwise the combo is hidden.
            if (ds.timeSeries is { Length: > 0 })
            {
                barComboTimeSeries.Visibility = BarItemVisibility.Always;
                repComboTimeSeries.Items.Clear();
                repComboTimeSeries.Items.AddRange(ds.timeSeries);
                barComboTimeSeries.EditValue = ds.timeSeries[Host.SelectedTimeSeries];
            }
            else
            {
                barComboTimeSeries.Visibility = BarItemVisibility.Never;
            }
        }

        // The summary-level combo must be set before the two fills below, because both read its
        // EditValue.
        if (e.summaryLevelChanged)
        {
            // summary level
            barComboSumLevel.EditValue = repComboSumLevel.Items.Cast<SummaryLevelListItem>()
                .Where(li => li.node.summaryLevelId == Host.TableSource.sl).FirstOrDefault();

            // geographic component list
            FillGeographicComponentList();

            // characteristic iteration list
            FillCharacteristicIterationList();

            // The component combo is enabled only when the current summary level has at least two
            // distinct components.
            barComboGeoComp.Enabled =
                Host.GetDataset().tableSources.Where(ts => ts.sl == Host.TableSource.sl)
                    .Select(ts => ts.gc).Distinct().Take(2).Count() > 1;

            // Iterations are counted within the current summary level and component together.
            barComboCharIter.Enabled =
                Host.GetDataset().tableSources.Where(ts => ts.sl == Host.TableSource.sl && ts.gc == Host.TableSource.gc)
                    .Select(ts => ts.ci).Distinct().Take(2).Count() > 1;
        }

        if (e.geographyComponentChanged)
        {
            barComboGeoComp.EditValue = repComboGeoComp.Items.Cast<GeographicComponentListItem>()
                .Where(li => li.geoComp.key == Host.TableSource.gc).FirstOrDefault();

            // A new component changes which iterations exist, so only that list is refilled.
            FillCharacteristicIterationList();

            barComboCharIter.Enabled =
                Host.GetDataset().tableSources.Where(ts => ts.sl == Host.TableSource.sl && ts.gc == Host.TableSource.gc)
                    .Select(ts => ts.ci).Distinct().Take(2).Count() > 1;
        }

        if (e.characteristicIterationChanged)
        {
            barComboCharIter.EditValue = repComboCharIter.Items.Cast<CharacteristicIterationListItem>()
                .Where(li => li.charIter.key == Host.TableSource.ci).FirstOrDefault();
        }

        // The charts panel is hidden for datasets without charts; nothing here shows it again for
        // a dataset that has them.
        if (Host.GetDataset().charts.Length == 0)
        {
            dockPanelCharts.Hide();
        }
        // The chained assignment sets Find to the pane's mode and Filter to its opposite.
        barButtonFindPanelModeFilter.Down = !(barButtonFindPanelModeFind.Down = dataPane.FindPanelModeFind);
        barButtonSetSelection.Enabled = dataPane.HasActiveFilter;
        suppressEvents = false; // with OnXxxxChanged handlers
    }

    private void FillSummaryLevelList()
    {
        // Items come from the hierarchy the view checkbox selects, flattened depth-first with each
        // node's level.
        repComboSumLevel.Items.Clear();

        var ds = Host.GetDataset();
        var hierarchy = (bool)barCheckView.EditValue ? ds.summaryLevelHierarchies.simpleView : ds.summaryLevelHierarchies.fullView;
        foreach (var item in
                 hierarchy.FlattenWithLevel(node => node.subnodes)
                     .Select(hnode => new SummaryLevelListItem(
                                         Program.schema.SummaryLevels[hnode.Item2.summaryLevelId],
                                         hnode.Item2,
                                         hnode.Item1)
                     ))
        {
            repComboSumLevel.Items.Add(item);
        }

        // Picks the current summary level, else the dataset default, else null. If the current
        // level is missing from the simple view, the default is selected.
        barComboSumLevel.EditValue = repComboSumLevel.Items.Cast<SummaryLevelListItem>()
            .Where(li => li.node.summaryLevelId == Host.TableSource.sl)
            .Concat(repComboSumLevel.Items.Cast<SummaryLevelListItem>().Where(li => li.node.summaryLevelId == ds.defaultSummaryLevel))
            .FirstOrDefault();
    }

    /// <summary>
    /// Lists, in the dataset's own order, only the components that have a table source at the
    /// selected summary level, then selects the host's current component or nothing.
    /// </summary>
    private void FillGeographicComponentList()
    {
        var sl = ((SummaryLevelListItem)barComboSumLevel.EditValue).node.summaryLevelId;
        var ds = Host.GetDataset();

        var existingGeoComps = ds.tableSources.Where(ts => ts.sl == sl).Select(ts => ts.gc).ToHashSet();
        var gcs = ds.geographicComponents.Where(gc => existingGeoComps.Contains(gc.key)).Select(gc => new GeographicComponentListItem(gc))
            .ToArray();
        repComboGeoComp.Items.Clear();
        foreach (var item in gcs)
        {
            repComboGeoComp.Items.Add(item);
        }

        barComboGeoComp.EditValue = gcs.Where(item => item.geoComp.key == Host.TableSource.gc).FirstOrDefault();
    }

    private void FillCharacteristicIterationList()
    {
        // The summary level comes from the combo, but the component comes from the host's table
        // source.
        var sl = ((SummaryLevelListItem)barComboSumLevel.EditValue).node.summaryLevelId;
        var gc = Host.TableSource.gc;
        var ds = Host.GetDataset();

        var existingCharIters =
            ds.tableSources.Where(ts => ts.sl == sl && ts.gc == gc).Select(ts => ts.ci).ToHashSet();
        // The iteration tree is flattened with each item's level and kept only where a table
        // source exists for this level and component.
        var cis = ds.characteristicIterations.FlattenWithLevel(ci => ci.subitems).Where(ci => existingCharIters.Contains(ci.Item2.key)).Select(
            t => new CharacteristicIterationListItem(
                t.Item2,
                t.Item1)).ToArray();
        repComboCharIter.Items.Clear();
        foreach (var item in cis)
        {
            repComboCharIter.Items.Add(item);
        }

        barComboCharIter.EditValue = cis.Where(item => item.charIter.key == Host.TableSource.ci).FirstOrDefault();
    }

    protected override void OnLoad(EventArgs e)
    {
        // Every pane gets the same host before anything else runs; the optional panes below may be
        // absent from this form.
        geoPane.Host = Host;
        countsPane.Host = Host;
        dataPane.Host = Host;
        chartPane.Host = Host;
        geoDetailsPane.Host = Host;
        if (mapPane != null)
        {
            mapPane.Host = Host;
        }
        if (summaryPane != null)
        {
            summaryPane.Host = Host;
        }
        if (correlationsPane1 != null)
        {
            correlationsPane1.Host = Host;
        }
        if (clusteringPane1 != null)
        {
            clusteringPane1.Host = Host;
        }
        if (keyDriversPane1 != null)
        {
            keyDriversPane1.Host = Host;
        }

        UpdateToolbar();
        Activate();
        WindowState = FormWindowState.Maximized;

        // Closes any open splash form and shows a wait form while the layouts are restored.
        DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm(false);
        DevExpress.XtraSplashScreen.SplashScreenManager.ShowDefaultWaitForm(
                                                                            this,
                                                                            true,
                                                                            true,
                                                                            "Initializing",
                                                                            "Please wait...");
        // Both managers are initialized before their layouts are restored.
        barManager1.ForceInitialize();
        dockManager1.ForceInitialize();
        // Each saved layout lives under a registry key per host short name and is restored only
        // when its Ver value is "1".
        if ("1" == Program.registrySettings.GetStringValue($@"{LAYOUT_REGISTRY_PATH}\{Host.ShortName}\Bars", "Ver", string.Empty))
        {
            barManager1.RestoreLayoutFromRegistry($@"{LAYOUT_REGISTRY_PATH}\{Host.ShortName}\Bars");
        }

        if ("1" == Program.registrySettings.GetStringValue($@"{LAYOUT_REGISTRY_PATH}\{Host.ShortName}\Docking", "Ver", string.Empty))
        {
            dockManager1.RestoreLayoutFromRegistry($@"{LAYOUT_REGISTRY_PATH}\{Host.ShortName}\Docking");
        }

        if ("1" == Program.registrySettings.GetStringValue($@"{LAYOUT_REGISTRY_PATH}\{Host.ShortName}\Documents", "Ver", string.Empty))
        {
            documentManager1.View.RestoreLayoutFromRegistry($@"{LAYOUT_REGISTRY_PATH}\{Host.ShortName}\Documents");
        }

        // The host is initialized only after all three layouts have been restored.
        Host.Initialize();

        foreach (var d in documentManager1.View.Documents.Cast<TabbedDocument>())
        {
            d.Tooltip = FindTooltip(d.Control);
        }
        // Some bug in Devexpress clears Tooltip after layout restore

        // More Devexpress bugs:
        // Without the following line, a context menu appears on an empty document that cannot be closed.
        tabbedView1.PopupMenuShowing += (_, h) => h.Cancel = true;

        // Without mapping, the map document, panel and bar are removed, and the map and summary
        // buttons are disabled and hidden.
        if (!Host.IsMappingSupported)
        {
            documentManager1.View.RemoveDocument(dockPanelMap);
            dockManager1.RemovePanel(dockPanelMap);
            barManager1.Bars.Remove(barMap);
            this.btnMap.Enabled = this.btnSummary.Enabled = false;
            btnMap.Visibility = btnSummary.Visibility = BarItemVisibility.Never;
            menuMap.Visibility = BarItemVisibility.Never;
        }

        // The sparkline menu items and button are shown only when the host has at least one time
        // series.
        menuSparklineStyles.Visibility
            = menuToggleSparklines.Visibility
                = btnToggleSparklines.Visibility =
                    Host.TimeSeries is { Length: > 0 }
                        ? BarItemVisibility.Always : BarItemVisibility.Never;

        // Closes the wait form before the optional quick tour appears.
        DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm(false);
        if (!Program.registrySettings.SuppressGettingStarted)
        {
            ShowQuickTourForm();
        }
    }

    // Defensive programming
    protected override void WndProc(ref Message msg)
    {
        // Any exception raised while a window message is processed is logged and shown to the
        // user, so the message loop keeps running.
        try
        {
            base.WndProc(ref msg);
        }
        catch (Exception error)
        {
            Program.LogError(error);
            Program.ShowErrorMessage(this, error.Message);
        }
    }

    /// <summary>
    /// Reads and writes the caption of the status-bar item.
    /// </summary>
    internal string StatusText
    {
        get { return statusText.Caption; }
        set { statusText.Caption = value; }
    }
}
