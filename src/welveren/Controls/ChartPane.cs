/*
 * Shows a dashboard of chart widgets in a widget view and keeps it in step with a checklist
 * dropped down from the Chart Library button. When the host's table source changes,
 * OnHostTableSourceChanged filters the dataset's charts into `charts`, rebuilds every document and
 * the checklist, and records which charts are shown in `flags`. The checklist, the Show All /
 * Close All buttons and document closing all add or remove sunburst documents. They share
 * `suppressEvents` so that changes made in code are not echoed back by the other handlers. Host
 * events refresh the focused geography and add time series diagrams. `lastWidgetSize` sets the
 * size of new or equalized widgets.
 */
using System.Collections;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Svg;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Widget;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using welveren.DataManagement;
using welveren.Forms;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using MiscUtils;
using Utils.Hierarchy;

#nullable enable

namespace welveren.Controls;

public partial class ChartPane : XtraUserControl
{
    internal const int MAX_CHARTS_DISPLAYED = 50;
    internal const int MAX_COUNTS_PER_TS_DIAGRAM = 10;
    
    private const int DEFAULT_CHART_SIZE = 400;
    private RequestHost? host;

    private ChartInformation2 []? charts;
    private readonly CheckedListBoxControl clb;

    /// <summary>
    /// Indexed by chartIdx. It is sized to the unfiltered dataset chart count, which is never
    /// smaller than the filtered `charts`, so every chartIdx fits.
    /// </summary>
    private BitArray flags = new(0);

    /// <summary>
    /// Set while this class changes the checklist or documents itself, so OnItemCheck,
    /// OnItemChecking, OnDocumentClosed and OnDocumentSizeChanged ignore the events those changes
    /// raise.
    /// </summary>
    private bool suppressEvents;
    
    /// <summary>
    /// Updated by the user resizing the active widget. New widgets and the Equalize button use it.
    /// </summary>
    private (int width, int height) lastWidgetSize = (DEFAULT_CHART_SIZE, DEFAULT_CHART_SIZE);
    
    public ChartPane()
    {
        InitializeComponent();
        widgetView1.CustomResizeZoneThickness = 8;
        widgetView1.DocumentClosed += OnDocumentClosed;
        // The popup hosting the chart checklist becomes the Chart Library button's drop-down, so
        // checking an item adds that chart and unchecking removes it.
        var container = new PopupControlContainer
        {
            Visible = false, Manager = barManager1,
            Size = new(240, 120)
        };
        clb = new CheckedListBoxControl
        {
            Dock = DockStyle.Fill,
            CheckOnClick = true
        };
        clb.ItemCheck += OnItemCheck;
        clb.ItemChecking += OnItemChecking;

        container.Controls.Add(clb);
        btnFilter.DropDownControl = container;
    }

    private void OnItemChecking(object? sender, ItemCheckingEventArgs e)
    {
        // The document count includes time series diagrams as well as sunburst charts, so either
        // kind counts toward the limit of 50.
        if (!suppressEvents && e.NewValue == CheckState.Checked && widgetView1.Documents.Count >= MAX_CHARTS_DISPLAYED)
        {
            e.Cancel = true;
            ShowChartLimitMessage();
        }
    }

    private void OnDocumentClosed(object? sender, DocumentEventArgs e)
    {
        if (suppressEvents)
            return;
    
        // Time series diagrams have no Tag, so closing one leaves the checklist alone.
        if (e.Document.Tag is ChartInformation2 chart)
        {
            // The flag is cleared and the item unchecked under suppression, so OnItemCheck does
            // not try to close the document that is already closing.
            suppressEvents = true;
            clb.SetItemChecked(chart.chartIdx, flags[chart.chartIdx] = false);
            suppressEvents = false;
        }
    }

    private void OnItemCheck(object? sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
    {
        if (charts is not null && !suppressEvents)
        {
            // The Host getter throws when no host has been set, so the null-conditional fallback
            // of -1 is only reached if the host returns null.
            var focusedGeography = Host?.FocusedGeography ?? -1;

            widgetView1.BeginUpdate();
            var chart = charts[e.Index];

            if (e.State == CheckState.Checked)
            {
                SunburstChart sbc;
                
                var doc = (Document)widgetView1.AddDocument(sbc = CreateDocumentControl(chart), chart.shortName);
                doc.Tag = chart;
                
                doc.Width = lastWidgetSize.width;
                doc.Height = lastWidgetSize.height;

                sbc.Update(focusedGeography);

                widgetView1.ScrollToActiveDocument(doc);
            }
            else
            {
                // Floating documents are searched too. Single throws if no document, or more than
                // one, carries this chart index.
                var document = widgetView1.Documents.Concat(widgetView1.FloatDocuments)
                    .Where(doc => (doc.Tag as ChartInformation2)?.chartIdx == e.Index)
                    .Single();

                // A maximized widget is restored, and pending messages are processed, before it is
                // closed.
                if (document.IsMaximized)
                {
                    widgetView1.Controller.Restore((Document)document);
                    Application.DoEvents();
                }

                widgetView1.Controller.Close(document);
            }
            
            flags[chart.chartIdx] = e.State == CheckState.Checked;

            widgetView1.EndUpdate();
        }
    }

    public RequestHost Host
    {
        // Throws until a host is assigned. Every handler that reads Host depends on this.
        get => host ?? throw new InvalidOperationException();
        set
        {
            host = value;
            if (host is not null)
            {
                host.TableSourceChanged += OnHostTableSourceChanged;
                host.SelectedTimeSeriesChanged += (_, _) => UpdateCharts();
                host.FocusedGeographyChanged += (_, _) => UpdateCharts();
                host.CreateTimeSeriesDiagramRequested +=
                    (_, vars) => CreateTimeSeriesDiagram(vars);
                host.TimeSeriesDiagramChanged += (_, tsd) =>
                {
                    // Only docked documents are searched. The caption follows the diagram's new
                    // title.
                    if (widgetView1.Documents.FirstOrDefault(doc => ReferenceEquals(doc.Control, tsd))
                        is { } doc)
                    {
                        doc.Transform(d => d.Caption = tsd.Title);
                    }
                };
            }
        }
    }

    private void OnHostTableSourceChanged(object? sender, RequestHost.TableSourceChangedEventArgs e)
    {
        // Only the keys of the host's counts are kept, for the membership test below.
        var counts = Host.Counts.Select(c => c.key).ToHashSet();
        var dataset = Host.GetDataset();

        // A chart is kept if it applies to every table ("*") or to the current table source, and
        // if every count key in its flattened item tree exists. A key such as "A + B - C" splits
        // into A, B and C, and all three must be counts. chartIdx is the chart's position after
        // filtering, so it matches the checklist item index.
        charts = dataset.charts
            .Where(
                chart => chart.appliesTo.Any(sl => sl is "*" || sl == Host.TableSource.sl)
                    && chart.chartItems.Flatten(ci => ci.subitems)
                        .SelectMany(ci => ci.countKey.Split(['+', '-']).Select(s => s.Trim())).All(counts.Contains)
            )
            .Select(
                (chart, n) => new ChartInformation2(
                    chart.appliesTo, chart.shortName, chart.fullName, chart.textPattern, chart.chartItems, n
                )
            )
            .ToArray();

        // On a new dataset all flags are reset and the first ten filtered charts
        // (MAX_COUNTS_PER_TS_DIAGRAM) start visible. Otherwise the previous flags are reused by
        // index.
        if (e.datasetChanged)
        {
            flags = new(dataset.charts.Length, false);
            foreach (var chart in charts.Take(MAX_COUNTS_PER_TS_DIAGRAM))
            {
                flags[chart.chartIdx] = true;
            }
        }

        // The checklist and every document are rebuilt under suppression, so clearing and
        // re-checking items does not add or close documents again.
        suppressEvents = true;
        clb.Items.Clear();
        widgetView1.BeginUpdate();
        widgetView1.Controller.CloseAll();
        
        var focusedGeography = Host?.FocusedGeography ?? -1;
        foreach (var chart in charts.Where(chart => flags[chart.chartIdx]))
        {
            SunburstChart sbc;
            var doc = (Document)widgetView1.AddDocument(sbc = CreateDocumentControl(chart), chart.shortName);
            doc.Tag = chart;
            doc.Width = lastWidgetSize.width;
            doc.Height = lastWidgetSize.height;
            sbc.Update(focusedGeography);
        }
        widgetView1.EndUpdate();

        foreach (var chart in charts)
        {
            // Items are added in `charts` order, so the index returned by Add equals chartIdx.
            clb.SetItemChecked(clb.Items.Add(chart), flags[chart.chartIdx]);
        }
        
        // The time series builder button shows only when the dataset has time series.
        btnAddTsDiagram.Visibility = dataset.timeSeries is { Length: > 0 }
            ? BarItemVisibility.Always
            : BarItemVisibility.Never;
        suppressEvents = false;
    }

    private void UpdateCharts()
    {
        var focusedGeography = Host?.FocusedGeography ?? -1;
        // A negative geography (none focused) leaves every chart unchanged.
        if (focusedGeography >= 0)
        {
            widgetView1.BeginUpdate();
            // Docked and floating widgets both receive the new geography. Only the two known
            // control types are updated.
            foreach (BaseDocument document in widgetView1.Documents.Concat(widgetView1.FloatDocuments))
            {
                switch (document.Control)
                {
                    case SunburstChart sbc:
                        sbc.Update(focusedGeography);
                        break;
                    case TimeSeriesDiagram tsd:
                        tsd.Update(focusedGeography);
                        break;
                }
            }
            widgetView1.EndUpdate();
        }
    }

    private void OnShowAll(object? sender, ItemClickEventArgs e)
    {
        if (charts is not null)
        {
            widgetView1.BeginUpdate();
            suppressEvents = true;
            var focusedGeography = Host?.FocusedGeography ?? -1;
            // Stops adding once 50 documents are open, so some charts may stay unflagged.
            for (var i = 0; i < charts.Length && widgetView1.Documents.Count < MAX_CHARTS_DISPLAYED; i++)
            {
                if (!flags[charts[i].chartIdx])
                {
                    flags[charts[i].chartIdx] = true;
                    // The loop index i stands for chartIdx here, because the two are equal in
                    // `charts`.
                    if (widgetView1.Documents.FirstOrDefault(doc => (doc.Tag as ChartInformation2)?.chartIdx == i)
                        is null)
                    {
                        var chart = charts[i];
                        SunburstChart sbc;
                        var doc = (Document)widgetView1.AddDocument(sbc = CreateDocumentControl(chart), chart.shortName);
                        doc.Tag = chart;
                        doc.Width = lastWidgetSize.width;
                        doc.Height = lastWidgetSize.height;
                    
                        sbc.Update(focusedGeography);
                    }
                    
                    clb.SetItemChecked(i, true);
                }
            }

            suppressEvents = false;
            widgetView1.EndUpdate();

            // Reports the limit after the loop if it was reached, even when every chart fitted.
            if (widgetView1.Documents.Count >= MAX_CHARTS_DISPLAYED)
            {
                ShowChartLimitMessage();
            } 
        }
    }

    private void ShowChartLimitMessage()
    {
        XtraMessageBox.Show(LookAndFeel, Host.Form,
            $"The limit of {MAX_CHARTS_DISPLAYED} simultaneously displayed charts has been reached.",
            "TorneRen Data & Maps", MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    private void OnHideAll(object? sender, ItemClickEventArgs e)
    {
        if (charts is not null)
        {
            widgetView1.BeginUpdate();
            suppressEvents = true;

            // if there is a maximized chart, restore the layout back to normal before closing anything
            if (widgetView1.Documents.Where(doc => doc.IsMaximized)
                    .FirstOrDefault() is Document { IsMaximized: true } doc)
            {
                widgetView1.Controller.Restore(doc);
                Application.DoEvents();
            }

            // The layout items and the document list are cleared directly rather than closed one
            // by one. Suppression keeps the checklist updates below from reacting.
            widgetView1.FlowLayoutProperties.FlowLayoutItems.Clear();
            widgetView1.Documents.Clear();

            for (int i = 0, len = charts.Length; i < len; i++)
            {
                flags[charts[i].chartIdx] = false;
                clb.SetItemChecked(i, false);
            }

            suppressEvents = false;
            widgetView1.EndUpdate();
        } 
    }

    private SunburstChart CreateDocumentControl(ChartInformation2 chart)
    {
        // A new control starts at the last recorded widget size. Its Resize event feeds
        // OnDocumentSizeChanged.
        SunburstChart sbc = new(chart)
        {
            Width = lastWidgetSize.width,
            Height = lastWidgetSize.height
        };
        sbc.Resize += (_, _) => OnDocumentSizeChanged(sbc);
        return sbc;
    }

    /// <summary>
    /// Same sizing and resize tracking as the sunburst overload, for a time series diagram.
    /// </summary>
    private TimeSeriesDiagram CreateDocumentControl(IReadOnlyList<IVariable> vars)
    {
        TimeSeriesDiagram tsd = new(vars)
        {
            Width = lastWidgetSize.width,
            Height = lastWidgetSize.height
        };
        tsd.Resize += (_, _) => OnDocumentSizeChanged(tsd);
        return tsd;
    }

    private void OnMakeSameSize(object? sender, ItemClickEventArgs e)
    {
        documentManager1.BeginUpdate();
        widgetView1.BeginUpdate();
        widgetView1.FlowLayoutProperties.FlowLayoutItems.BeginUpdate();
        // Suppression stops the resizes below from replacing lastWidgetSize while every docked
        // document is set to it.
        suppressEvents = true;
        foreach (var doc in widgetView1.Documents.Cast<Document>())
        {
            doc.Width = lastWidgetSize.width;
            doc.Height = lastWidgetSize.height;
        }

        suppressEvents = false;
        widgetView1.FlowLayoutProperties.FlowLayoutItems.EndUpdate();
        widgetView1.EndUpdate();
        documentManager1.EndUpdate();
    }

    private void OnDocumentSizeChanged(Control c)
    {
        // Only a resize of the active, non-maximized widget's own control is recorded. This keeps
        // maximizing or resizes made in code from changing the size used for new widgets.
        if (!suppressEvents
            && widgetView1.ActiveDocument is Document doc
            && doc.Control == c
            && !doc.IsMaximized)
        {
            lastWidgetSize = (doc.Width, doc.Height);
        }
    }

    private void CreateTimeSeriesDiagram(IReadOnlyList<IVariable> vars)
    {
        // When the limit is reached, this adds nothing and shows no message. Callers that want a
        // message check the limit themselves.
        if (widgetView1.Documents.Count < MAX_CHARTS_DISPLAYED)
        {
            var diagram = CreateDocumentControl(vars);
            var doc = (Document)widgetView1.AddDocument(diagram, diagram.Title);
            doc.Width = lastWidgetSize.width;
            doc.Height = lastWidgetSize.height;
        
            // Title is also used as the document caption. The host's TimeSeriesDiagramChanged
            // handler keeps the caption in step with it afterwards.
            diagram.Update(Host.FocusedGeography);

            widgetView1.ScrollToActiveDocument(doc);
        }
    }
    private void OnAddTsDiagram(object? sender, ItemClickEventArgs e)
    {
        if (widgetView1.Documents.Count >= MAX_CHARTS_DISPLAYED)
        {
            ShowChartLimitMessage();
            return;
        }

        var csf = new CountSelector();
        // Nothing happens if the dialog is cancelled or no counts are chosen. At most ten counts
        // are charted, in selection order.
        if (csf.ShowDialog() == DialogResult.OK && csf.SelectedCounts.Count > 0)
        {
            var selectedVars = csf.SelectedCounts.Take(MAX_COUNTS_PER_TS_DIAGRAM)
                .Select(n => Host.GetLibraryVariable(n)).ToArray();
            CreateTimeSeriesDiagram(selectedVars);
        }
    }

    private void ChartPane_DragOver(object? sender, System.Windows.Forms.DragEventArgs e)
    {
        // Dragged data may hold a single variable or a list of variables. Copy is offered only if
        // at least one variable is multivalued.
        var data1 = (IVariable?)e.Data?.GetData(typeof(IVariable));
        var data2 = DragDropHelper.GetVariables(e.Data);
        if ((data1 != null && data1.IsMultivalued)
            || (data2 != null && data2.Any(c => c.IsMultivalued)))
        {
            e.Effect = DragDropEffects.Copy;
        }
    }
    
    private void ChartPane_DragDrop(object? sender, System.Windows.Forms.DragEventArgs e)
    {
        var data1 = (IVariable?)e.Data?.GetData(typeof(IVariable));
        var data2 = DragDropHelper.GetVariables(e.Data);
        // A single multivalued variable takes precedence. Otherwise the whole list is passed when
        // any item in it is multivalued.
        if (data1 != null && data1.IsMultivalued)
        {
            CreateTimeSeriesDiagram([data1]);
        }
        else if (data2 != null)
        {
            if (data2.Any(c => c.IsMultivalued))
            {
                CreateTimeSeriesDiagram(data2);
            }
        }
        
    }

    /// <summary>
    /// Adds the chart's index in the filtered `charts` array. This index links checklist items,
    /// flags and document Tags.
    /// </summary>
    private sealed record ChartInformation2(
        string[] appliesTo,
        string shortName,
        string fullName,
        string textPattern,
        ChartItem[] chartItems,
        int chartIdx)
        : ChartInformation(appliesTo, shortName, fullName, textPattern, chartItems)
    {
        /// <summary>
        /// The checklist displays items by their ToString, so items show the full chart name.
        /// </summary>
        public override string ToString() => fullName;
    }
}
