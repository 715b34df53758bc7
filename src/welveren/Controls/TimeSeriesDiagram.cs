/*
 * Shows a line chart with one series for each of up to ten variables, plotted across the dataset's
 * time-series columns for a single row. Variables come from the list constructor and from
 * drag-and-drop, and each change rebuilds every series through Update. Update reads the dataset,
 * the focused geography and the unfiltered adapter from RequestHost.Instance. Context-menu items
 * change the legend placement, the series label style, the Y-axis log scale and the zero level,
 * and the Opening handler sets the check marks from the chart's current state. Update, the drag
 * handlers and Title read _vars, which only the list constructor assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using welveren.DataManagement;
using Lanvedor.Reports;
using MiscUtils;

namespace welveren.Controls;

public partial class TimeSeriesDiagram : XtraUserControl
{
    public TimeSeriesDiagram()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Sorts by Ordinal and keeps the first ten, so with twelve variables the two with the highest
    /// ordinals are dropped.
    /// </summary>
    public TimeSeriesDiagram(IReadOnlyList<IVariable> vars) : this()
    {
        _vars = vars.OrderBy(c=>c.Ordinal).Take(10).ToArray();
    }

    /// <summary>
    /// Setting this redraws the chart at once. When there is no host, the row index is -1, which
    /// leaves the chart empty.
    /// </summary>
    private TitleKind SeriesTitle
    {
        get => _title;
        set
        {
            _title = value;
            Update(RequestHost.Instance?.FocusedGeography ?? -1);
        }
    }

    private IVariable[] _vars;
    private TitleKind _title = TitleKind.Name;

    /// <summary>
    /// Clears the chart first, so a missing dataset or a negative rowIndex leaves no series.
    /// Otherwise each variable becomes one series with one point per time-series column, in column
    /// order. The qualitative scale treats the column names as plain categories.
    /// </summary>
    internal void Update(int rowIndex)
    {
        var timeSeriesVariables = RequestHost.Instance?.GetDataset()?.timeSeries;
        chartControl1.Series.Clear();
        if (timeSeriesVariables is not null && rowIndex >= 0)
            foreach (var v in _vars)
            {
                Series row = new(GetLabel(v), ViewType.Line) {ArgumentScaleType = ScaleType.Qualitative};
                for (int i = 0; i < timeSeriesVariables.Length; ++i)
                {
                    string timeSeriesVarName = timeSeriesVariables[i];
                    // Reads the raw value for this row and column i. A value that double.TryParse
                    // rejects, including an empty one, gets no point, so that column is skipped
                    // for this series.
                    double? val = double.TryParse(v.GetRawValue(RequestHost.Instance.UnfilteredAdapter, rowIndex, i),
                        out var value)
                        ? value
                        : null;
                    if (val is not null)
                        row.Points.AddPoint(timeSeriesVarName, val.Value);
                }

                chartControl1.Series.Add(row);
            }
    }

    private string GetLabel(IVariable v)
    {
        // Names lose trailing colons, so key "POP" with name "Population:" gives "POP -
        // Population" under KeyAndName.
        return SeriesTitle switch
        {
            TitleKind.Key => v.PropertyName,
            TitleKind.Name => v.Name.TrimEnd(':'),
            TitleKind.KeyAndName => v.PropertyName + " - " + (v.Name.TrimEnd(':')),
            _ => throw new Exception()
        };
    }

    /// <summary>
    /// Effect is left untouched unless there are fewer than ten variables and the drag offers a
    /// multivalued variable whose PropertyName is not already charted. That variable can arrive
    /// alone or inside the helper's list.
    /// </summary>
    private void OnDragOver(object sender, DragEventArgs e)
    {
        IVariable vr = (IVariable) e.Data?.GetData(typeof(IVariable));
        IVariable[] vars = DragDropHelper.GetVariables(e.Data);
        if (_vars.Length < 10)
            if ((vr is not null && vr.IsMultivalued && _vars.All(v=>v.PropertyName != vr.PropertyName)) ||
                (vars is not null && vars.ExceptBy(_vars.Select(v=>v.PropertyName), v=>v.PropertyName).Any(v=>v.IsMultivalued)))
                e.Effect = DragDropEffects.Copy;
    }

    private void OnDragDrop(object sender, DragEventArgs e)
    {
        IVariable vr = (IVariable) e.Data?.GetData(typeof(IVariable));
        IVariable[] vars = DragDropHelper.GetVariables(e.Data);
        // A single dropped variable is added only while there are fewer than ten. Re-sorting by
        // Ordinal before Take(10) can push out an existing variable that has a higher ordinal.
        if (vr is not null && vr.IsMultivalued && _vars.All(v=>v.PropertyName != vr.PropertyName))
        {
            if (_vars.Length < 10)
            {
                _vars = _vars.Append(vr).DistinctBy(v=>v.PropertyName).OrderBy(v=>v.Ordinal).Take(10).ToArray();
                Update(RequestHost.Instance?.FocusedGeography ?? -1);
                RequestHost.Instance?.NotifyTimeSeriesDiagramChanged(this);
            }
        }
        else if (vars is not null && vars.Any(v=>v.IsMultivalued && _vars.All(_v=>_v.PropertyName != v.PropertyName)))
        {
            // Once the list holds at least one new multivalued variable, the whole list is merged.
            // DistinctBy keeps the existing entry for a repeated PropertyName because _vars comes
            // first, and Take(10) caps the result.
            _vars = _vars.Concat(vars).DistinctBy(v=>v.PropertyName).OrderBy(v=>v.Ordinal).Take(10).ToArray();
            Update(RequestHost.Instance?.FocusedGeography ?? -1);
            // The host is notified only after the chart has been redrawn.
            RequestHost.Instance?.NotifyTimeSeriesDiagramChanged(this);
        }
    }

    /// <summary>
    /// These pairs both place the legend and let the Opening handler recognise which placement is
    /// active.
    /// </summary>
    private static readonly (LegendAlignmentHorizontal, LegendAlignmentVertical) alignTop = new(LegendAlignmentHorizontal.Left, LegendAlignmentVertical.TopOutside);
    private static readonly (LegendAlignmentHorizontal, LegendAlignmentVertical) alignBottom = new(LegendAlignmentHorizontal.Left, LegendAlignmentVertical.BottomOutside);
    private static readonly (LegendAlignmentHorizontal, LegendAlignmentVertical) alignLeft = new(LegendAlignmentHorizontal.LeftOutside, LegendAlignmentVertical.Top);
    private static readonly (LegendAlignmentHorizontal, LegendAlignmentVertical) alignRight = new(LegendAlignmentHorizontal.RightOutside, LegendAlignmentVertical.Top);

    /// <summary>
    /// Recomputed on every opening, so the check marks follow changes made elsewhere. While the
    /// legend is hidden, no position item is checked.
    /// </summary>
    private void OnContextMenuStripOpening(object sender, System.ComponentModel.CancelEventArgs e)
    {
        logarithmicScaleToolStripMenuItem.Checked = (chartControl1.Diagram as XYDiagram)?.AxisY.Logarithmic ?? false;
        alwaysShowZeroLevelToolStripMenuItem.Checked = (chartControl1.Diagram as XYDiagram)?.AxisY.WholeRange.AlwaysShowZeroLevel ?? false;
        var legend = chartControl1.Legend;
        var alignment = (legend.AlignmentHorizontal, legend.AlignmentVertical);
        bool hidden = legend.Visibility == DevExpress.Utils.DefaultBoolean.False;
        topToolStripMenuItem.Checked = !hidden && alignment == alignTop;
        bottomToolStripMenuItem.Checked = !hidden && alignment == alignBottom;
        leftToolStripMenuItem.Checked = !hidden && alignment == alignLeft;
        rightToolStripMenuItem.Checked = !hidden && alignment == alignRight;
        hideToolStripMenuItem.Checked = hidden;
        keyToolStripMenuItem.Checked = SeriesTitle == TitleKind.Key;
        nameToolStripMenuItem.Checked = SeriesTitle == TitleKind.Name;
        bothToolStripMenuItem.Checked = SeriesTitle == TitleKind.KeyAndName;
    }

    private void topToolStripMenuItem_Click(object sender, EventArgs e)
    {
        (chartControl1.Legend.AlignmentHorizontal, chartControl1.Legend.AlignmentVertical) = alignTop;
        chartControl1.Legend.Direction = LegendDirection.TopToBottom;
        chartControl1.Legend.Visibility = DevExpress.Utils.DefaultBoolean.True;
    }

    private void bottomToolStripMenuItem_Click(object sender, EventArgs e)
    {
        (chartControl1.Legend.AlignmentHorizontal, chartControl1.Legend.AlignmentVertical) = alignBottom;
        chartControl1.Legend.Direction = LegendDirection.TopToBottom;
        chartControl1.Legend.Visibility = DevExpress.Utils.DefaultBoolean.True;
    }

    private void leftToolStripMenuItem_Click(object sender, EventArgs e)
    {
        (chartControl1.Legend.AlignmentHorizontal, chartControl1.Legend.AlignmentVertical) = alignLeft;
        // Side placements lay the legend out left to right, while top and bottom lay it out top to
        // bottom.
        chartControl1.Legend.Direction = LegendDirection.LeftToRight;
        chartControl1.Legend.Visibility = DevExpress.Utils.DefaultBoolean.True;
    }

    private void rightToolStripMenuItem_Click(object sender, EventArgs e)
    {
        (chartControl1.Legend.AlignmentHorizontal, chartControl1.Legend.AlignmentVertical) = alignRight;
        chartControl1.Legend.Direction = LegendDirection.LeftToRight;
        chartControl1.Legend.Visibility = DevExpress.Utils.DefaultBoolean.True;
    }

    private void hideToolStripMenuItem_Click(object sender, EventArgs e)
    {
        chartControl1.Legend.Visibility = DevExpress.Utils.DefaultBoolean.False;
    }

    private void logarithmicScaleToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Does nothing when the diagram is not an XY diagram. Otherwise it flips the current log
        // setting.
        if (chartControl1.Diagram is not XYDiagram xy)
            return;
        xy.AxisY.Callback(y =>
        {
            y.Logarithmic = !y.Logarithmic;
        });
    }

    private void alwaysShowZeroLevelToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (chartControl1.Diagram is not XYDiagram xy)
            return;
        xy.AxisY.Callback(y =>
        {
            y.WholeRange.AlwaysShowZeroLevel = !y.WholeRange.AlwaysShowZeroLevel;
        });
    }

    private void keyToolStripMenuItem_Click(object sender, EventArgs e)
    {
        SeriesTitle = TitleKind.Key;
    }

    private void nameToolStripMenuItem_Click(object sender, EventArgs e)
    {
        SeriesTitle = TitleKind.Name;
    }

    private void bothToolStripMenuItem_Click(object sender, EventArgs e)
    {
        SeriesTitle = TitleKind.KeyAndName;
    }

    private void printPreviewToolStripMenuItem_Click(object sender, EventArgs e)
    {
        chartControl1.ShowPrintPreview();
    }

    private enum TitleKind
    {
        Key, Name, KeyAndName
    }

    /// <summary>
    /// With several variables this joins their keys with commas, and with none it is an empty
    /// string. With exactly one it gives "key: name" with trailing colons trimmed.
    /// </summary>
    internal string Title => _vars.Length != 1
        ? string.Join(", ", _vars.Select(c => c.PropertyName))
        : _vars[0].PropertyName + ": " + _vars[0].Name.TrimEnd(':');
}
