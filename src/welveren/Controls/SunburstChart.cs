/*
 * Wraps a DevExpress sunburst control that draws a tree of ChartItem entries, each tied to a
 * variable whose value is read for one data row. The ChartInformation constructor builds a storage
 * of LanvedorSunburstItem nodes, and Update(rowIndex) refreshes every node's value and binds the
 * control again. Clicking a segment with subitems shows only its children, tracked in
 * detailedView. Clicking the center label climbs one level, or back to the full tree. Tooltips
 * show the value, its share of the bound items and click hints, and HitTest is handed to
 * DragDropHelper for the inner control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.TreeMap;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeMap;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using welveren.DataManagement;
using MiscUtils;
using Utils.Hierarchy;

namespace welveren.Controls;

public class SunburstChart : XtraUserControl
{
    private readonly SunburstItemStorage dataSource;
    private readonly ChartInformation chart;
    /// <summary>
    /// The item whose children are currently bound to the control; null while the full tree in
    /// dataSource is shown.
    /// </summary>
    private SunburstItem detailedView;
    private IContainer components;
    private SunburstControl sunburstControl;
    private ContextMenuStrip contextMenuStrip1;
    private ToolStripMenuItem printPreviewToolStripMenuItem;

    public SunburstChart()
    {
        InitializeComponent();
        DragDropHelper.Attach(sunburstControl, HitTest, DragDropEffects.All);
    }

    /// <summary>
    /// Items start with Value 0, so the chart stays empty until Update is called with a row index.
    /// </summary>
    public SunburstChart(ChartInformation chart)
        : this()
    {
        dataSource = new SunburstItemStorage();
        this.chart = chart;
        foreach (var item in chart.chartItems)
            dataSource.Items.Add(new LanvedorSunburstItem(item));
        sunburstControl.DataAdapter = dataSource;
        sunburstControl.CenterLabel.TextPattern = chart.textPattern ?? "Total: {TV:#,#}";
        sunburstControl.ToolTipController = new ToolTipController();
        sunburstControl.ToolTipController.AllowHtmlText = true;
        sunburstControl.ToolTipController.GetActiveObjectInfo += OnToolTipControllerGetActiveObjectInfo;
        sunburstControl.MouseUp += OnSunburstControlMouseUp;

        AllowDrop = true;
        // The user control itself rejects every drop, because DragOver always sets the effect to
        // None.
        DragOver += (_, e) => e.Effect = DragDropEffects.None;
    }
    
    private void OnSunburstControlMouseUp(object sender, MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            SunburstHitInfo hti = sunburstControl.CalcHitInfo(e.Location);
            // Expanding wins over collapsing, so a click on a segment with subitems always drills
            // into it.
            if (CanExpand(hti))
                Expand(hti.SunburstItem!);
            else 
                if (CanCollapse(hti))
                {
                    // Searches the whole tree for the item that contains detailedView. For A > B >
                    // C while viewing C, this finds B and shows B's children. If detailedView is a
                    // top-level item, there is no parent and the full tree comes back.
                    SunburstItem? parent = dataSource.Items.Cast<SunburstItem>().Flatten(i => i.Children)
                        .Where(i => i.Children.IndexOf(detailedView) >= 0)
                        .FirstOrDefault();
                    if (parent != null)
                        Expand(parent);
                    else
                    {
                        detailedView = null;
                        sunburstControl.DataAdapter = dataSource;
                        sunburstControl.CenterLabel.TextPattern = chart.textPattern ?? "Total: {TV:#,#}";
                    }
                }
        }
    }

    /// <summary>
    /// Yields a CountInformation only for a segment tagged with a ChartItem whose countKey maps to
    /// a multivalued CountMap entry. Any other case, including a null RequestHost.Instance, returns
    /// null.
    /// </summary>
    private CountInformation HitTest(Point pt)
    {
        SunburstHitInfo hti = sunburstControl.CalcHitInfo(pt);
        if (hti.InSunburstItem && hti.SunburstItem != null)
            if (hti.SunburstItem.Tag is ChartItem citem && citem.countKey != null)
                if (RequestHost.Instance?.CountMap.TryGetValue(citem.countKey, out CountInformation ci) ?? false)
                    if (ci.isMultivalued)
                        return ci;
        return null;
    }

    private bool CanCollapse(SunburstHitInfo hti)
    {
        // The center label acts as a back button only while a detail view is bound.
        return hti.InCenterLabel && detailedView != null;
    }

    private static bool CanExpand(SunburstHitInfo hti)
    {
        if (hti.InSunburstItem)
            if (hti.SunburstItem?.Tag is ChartItem citem)
                return (citem.subitems?.Length ?? 0) != 0;
        return false;
    }

    public void Update(int rowIndex)
    {
        // The adapter is detached first. A negative rowIndex leaves the control unbound.
        sunburstControl.DataAdapter = null;
        if (rowIndex >= 0)
        {
            IEnumerable<LanvedorSunburstItem> flattenedItems 
                = dataSource.Items.Cast<LanvedorSunburstItem>()
                .Flatten(i => i.Children.Cast<LanvedorSunburstItem>());
            foreach (LanvedorSunburstItem item in flattenedItems)
                item.Update(rowIndex);
            // Expand builds a new storage from the updated child items, so a drilled-in view
            // survives the refresh.
            if (detailedView != null)
                Expand(detailedView);
            else
                sunburstControl.DataAdapter = dataSource;
        }
    }

    private void OnToolTipControllerGetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
    {
        if (e.SelectedControl is SunburstControl sunburstControl)
        {
            SunburstHitInfo hti = sunburstControl.CalcHitInfo(e.ControlMousePosition);
            if (hti.InSunburstItem)
            {
                if (hti.SunburstItem.Tag is ChartItem item)
                    e.Info = new ToolTipControlInfo(item.countKey,
                    $"{item.fullName}: {hti.SunburstItem.Value:#,#}{GetPercentString(hti.SunburstItem)}{(CanExpand(hti) ? "<br>Click to expand" : string.Empty)}");
            }
            else if (CanCollapse(hti))
            {
                // Hovering the center label shows the current detail item, with its value
                // unformatted.
                ChartItem item = (ChartItem)detailedView.Tag;
                e.Info = new ToolTipControlInfo(item.countKey, $"{item.fullName}: {detailedView.Value}<br>Click to return");
            }
        }
    }


    private object GetPercentString(SunburstItem sunburstItem)
    {
        // The sum covers only the top-level items of the bound adapter. With bound values 30 and
        // 70, hovering the 30 segment gives " (30.00%)". A deeper segment is measured against that
        // same top-level total.
        double sum = sunburstControl?.DataAdapter?.Items.Select(i => i.Value).Sum() ?? 0.0;
        if (sum != 0.0)
            return $" ({sunburstItem.Value * 100.0 / sum:F2}%)";
        return string.Empty;
    }

    private void printPreviewToolStripMenuItem_Click(object sender, EventArgs e)
    {
        sunburstControl.ShowPrintPreview();
    }

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            this.components = new Container();
            var sunburstGradientColorizer1 = new SunburstGradientColorizer();
            this.sunburstControl = new DevExpress.XtraTreeMap.SunburstControl();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.printPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((ISupportInitialize) (this.sunburstControl)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // sunburstControl
            // 
            sunburstGradientColorizer1.LegendItemPattern = null;
            sunburstGradientColorizer1.Palette = Palette.BlueWarmPalette;
            this.sunburstControl.Colorizer = sunburstGradientColorizer1;
            this.sunburstControl.ContextMenuStrip = this.contextMenuStrip1;
            this.sunburstControl.Dock = DockStyle.Fill;
            this.sunburstControl.HighlightMode = SunburstHighlightMode.None;
            this.sunburstControl.Label.AutoLayout = false;
            this.sunburstControl.Label.Visible = true;
            this.sunburstControl.Location = new System.Drawing.Point(0, 0);
            this.sunburstControl.Name = "sunburstControl";
            this.sunburstControl.Padding = new Padding(2);
            this.sunburstControl.Size = new System.Drawing.Size(246, 175);
            this.sunburstControl.TabIndex = 0;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            this.printPreviewToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(145, 26);
            // 
            // printPreviewToolStripMenuItem
            // 
            this.printPreviewToolStripMenuItem.Name = "printPreviewToolStripMenuItem";
            this.printPreviewToolStripMenuItem.Size = new System.Drawing.Size(144, 22);
            this.printPreviewToolStripMenuItem.Text = "Print / Export";
            this.printPreviewToolStripMenuItem.Click += new System.EventHandler(this.printPreviewToolStripMenuItem_Click);
            // 
            // SunburstChart
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.sunburstControl);
            this.Name = "SunburstChart";
            this.Size = new System.Drawing.Size(246, 175);
            ((ISupportInitialize) (this.sunburstControl)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

    }

    #endregion

    private void Expand(SunburstItem item)
    {
        detailedView = item;
        // The storage holds the same child objects, not copies, so later Update calls change what
        // this view shows.
        SunburstItemStorage detailStorage = new SunburstItemStorage();
        foreach (var subitem in detailedView.Children)
            detailStorage.Items.Add(subitem);
        ChartItem detailedItem = (ChartItem)detailedView.Tag;
        // A shortName of "Costs:" becomes "Costs: {TV:#,#}". TrimEnd stops the colon from
        // appearing twice.
        sunburstControl.CenterLabel.TextPattern = (detailedItem.shortName ?? detailedItem.fullName)?.TrimEnd(':') + ": {TV:#,#}";
        sunburstControl.DataAdapter = detailStorage;
    }

    internal class LanvedorSunburstItem : SunburstItem
    {
        private IVariable variable;

        public LanvedorSunburstItem(ChartItem item)
        {
            Label = item.shortName ?? item.fullName;           
            Tag = item;
            Value = 0;                                 
            // Construction throws when no RequestHost exists. The variable is looked up once here
            // and reused by each Update.
            variable = (RequestHost.Instance ?? throw new InvalidOperationException()).GetVariable(item.countKey);
            var children = item.subitems?
                .Select(subitem => new LanvedorSunburstItem(subitem));
            foreach (var child in children ?? Enumerable.Empty<LanvedorSunburstItem>())
                Children.Add(child);
        }

        internal void Update(int rowIndex)
        {
            // A raw value that does not parse as a double is shown as 0.
            Value = double.TryParse(variable.GetRawValue(RequestHost.Instance.UnfilteredAdapter, rowIndex, RequestHost.Instance?.SelectedTimeSeries ?? 0), out var value) ? value : 0;
        }

        /// <summary>
        /// Splits a formula at every '+' and '-', pairing each trimmed term with whether a '-' came
        /// before it. For "a - b + c" this gives (a,false), (b,true), (c,false). An empty term, as
        /// in "-a", "a--b" or "a+", throws. Because the method is lazy, the throw happens during
        /// enumeration.
        /// </summary>
        internal IEnumerable<(string item, bool negated)> SplitBySign(string formula)
        {
            int start = 0;
            bool negated = false;
            for (int i = 0; i <= formula.Length; ++i)
            {
                if (i == formula.Length || formula[i].IsOneOf('+', '-'))
                {
                    string item = formula[start..i].Trim();
                    if (item.Length == 0)
                        throw new Exception();
                    yield return (item, negated);
                    negated = i < formula.Length && formula[i] == '-';
                    start = i + 1;
                }
            }
        }
    }
}
