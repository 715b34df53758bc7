/*
 * A side panel of thematic-map settings (variable, classification method, range count, base
 * colour, zero exclusion) above a bar chart with one bar per range. Editor changes are relayed as
 * ThematicMapOptionsChanged or ThematicMapColorsChanged, and the close button raises
 * CloseButtonClicked. Callers read the settings through ThematicMapOptions and supply bars through
 * SetRanges. Hovering over the chart reports the bar's range index through HighlitedRangeChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using Lanvedor.Reports;
using welveren.DataManagement;
using MiscUtils;

namespace welveren.Controls;

public partial class ThematicMapPane : DevExpress.XtraEditors.XtraUserControl {
  /// <summary>
  /// Position of "Mean +/- SD" in cbAlgo's item list; while it is selected, the range trackbar is
  /// disabled.
  /// </summary>
  private const int INDEX_MEAN_STD = 2;

  public event EventHandler CloseButtonClicked;
  public event EventHandler ThematicMapOptionsChanged;
  public event EventHandler ThematicMapColorsChanged;
  public event EventHandler HighlitedRangeChanged;

  /// <summary>
  /// Record value equality lets SelectedCount's setter find an item with IndexOf by matching both
  /// key and name.
  /// </summary>
  private sealed record CountDescriptor(string key, string name) {
    public override string ToString() => $"{key}: {name}";
  }

  /// <summary>
  /// -1 means no range is highlighted.
  /// </summary>
  private int highlitedRange = -1;

  public ThematicMapPane() {
    this.InitializeComponent();

    closeButton.Click += (object sender, EventArgs args) => Event.Fire(this, CloseButtonClicked);

    cbCounts.SelectedIndexChanged += (object sender, EventArgs args) => Event.Fire(this, ThematicMapOptionsChanged);
    cbAlgo.SelectedIndexChanged += OnCbAlgoSelectedIndexChanged;

    cbColor.EditValueChanged += (object sender, EventArgs args) => Event.Fire(this, ThematicMapColorsChanged);
    tbRanges.EditValueChanged += (object sender, EventArgs args) => Event.Fire(this, ThematicMapOptionsChanged);
    chkIgnoreNulls.CheckedChanged += (object sender, EventArgs args) => Event.Fire(this, ThematicMapOptionsChanged);

    // The handler is already attached, so this initial colour also raises
    // ThematicMapColorsChanged.
    cbColor.EditValue = DevExpress.XtraTreeMap.Palette.BlueWarmPalette[0];

    chartControl.MouseLeave += (object sender, EventArgs args) => this.HighlitedRange = -1;
    chartControl.Series[0].CrosshairLabelPattern = "{A}\r\nAreas in range: {V:##,0}";
  }

  public int HighlitedRange {
    get => highlitedRange;
    // Raises the event only on a real change, so repeated mouse moves over the same bar stay
    // quiet.
    private set {
      if (highlitedRange != value) {
        highlitedRange = value;
        Event.Fire(this, HighlitedRangeChanged);
      }
    }
  }

  private void OnCbAlgoSelectedIndexChanged(object sender, EventArgs e) {
    tbRanges.Enabled = cbAlgo.SelectedIndex != INDEX_MEAN_STD;
    Event.Fire(this, ThematicMapOptionsChanged);
  }

  public void SetCounts(string[] counts) {
    if (RequestHost.Instance == null) return;

    var previous = (cbCounts.SelectedItem as CountDescriptor)?.key;

    cbCounts.Properties.Items.Clear();
    cbCounts.Properties.Items.AddRange(
        counts.Select(c => RequestHost.Instance.GetVariable(c)?.Transform(v => new CountDescriptor(v.PropertyName, v.Name))).ToList()
    );

    // A previous key found at index 3 is reselected there; if it is not found, Max turns the index
    // into 0. With no counts, Min gives -1 and clears the selection.
    cbCounts.SelectedIndex = Math.Min(counts.Length - 1,
        Math.Max(0, counts.IndexOf(previous))
    );

    // Refreshing the list with the same variable still selected raises nothing here.
    if (previous != (cbCounts.SelectedItem as CountDescriptor)?.key)
      Event.Fire(this, ThematicMapOptionsChanged);
  }

  /// <summary>
  /// Order: count key, algorithm index, colour, range count, ignore-zeroes flag.
  /// </summary>
  public (string, int, Color, int, bool) ThematicMapOptions => (
      ((CountDescriptor)cbCounts.SelectedItem)?.key,
      cbAlgo.SelectedIndex,
      (Color)cbColor.EditValue,
      tbRanges.Value,
      chkIgnoreNulls.Checked);

  public string SelectedCount {
    get => ((CountDescriptor)cbCounts.SelectedItem)?.key;
    internal set {
      if (value == null) {
        cbCounts.SelectedIndex = -1;
      }
      else if (RequestHost.Instance != null) {
        // The name must match the one SetCounts stored; otherwise IndexOf yields -1 and the
        // selection is cleared.
        cbCounts.SelectedIndex = cbCounts.Properties.Items.IndexOf(
            new CountDescriptor(value, RequestHost.Instance.GetVariable(value).Name)
        );
      }
    }
  }

  private void ThematicMapPane_Resize(object sender, EventArgs e) {
    // With the chart top at 159 and the client bottom at 668, 500 is clamped to the maximum of
    // 400.
    chartControl.Height = Math.Max(chartControl.MinimumSize.Height,
        Math.Min(chartControl.MaximumSize.Height,
            ClientRectangle.Bottom - 9 - chartControl.Top
        )
    );
  }

  public void SetRanges(SeriesPoint[] points) {
    (chartControl.Series[0].Points as IList).Clear();
    if (points != null) chartControl.Series[0].Points.AddRange(points);
  }

  private void OnChartControlMouseMove(object sender, MouseEventArgs e) {
    var bounds = ((XYDiagram)chartControl.Diagram).DefaultPane.GetBounds();
    // Probes the pane's bottom row at the mouse X, so hovering anywhere in a bar's column, even
    // above it, hits that bar.
    var hitInfo = chartControl.CalcHitInfo(new Point(e.Location.X, bounds.Top+bounds.Height-1), true);

    // The point's Tag is cast to an int range index; empty space yields -1.
    HighlitedRange = (int)(hitInfo.SeriesPoint?.Tag ?? -1);
  }
}
