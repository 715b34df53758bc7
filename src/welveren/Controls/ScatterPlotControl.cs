/*
 * Shows one scatter point per geography for two columns of a matrix of nullable doubles, or
 * painted help text when no usable pair is given. SetData checks and stores the columns, the
 * per-column data arrays and the parallel geography ids, fills both combo boxes with the column
 * names and picks the mode. PopulateDiagram rebuilds the single series from the two selected combo
 * indices and tags each point with its geography id. The click, double-click, tooltip and
 * context-menu handlers read that tag back and pass it to RequestHost. suppressEvents keeps
 * OnAxisColumnChanged from adjusting selections while the code changes them itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors.Controls;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using Search;
using MathNet.Numerics.LinearAlgebra.Double;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using MiscUtils;
using Utils.Hierarchy;

namespace welveren.Controls {
    public partial class ScatterPlotControl : DevExpress.XtraEditors.XtraUserControl {
        /// <summary>
        /// NoSelection and SelfCorrelation hide the chart and paint a caption and text; only
        /// NormalSelection shows the chart.
        /// </summary>
        private enum ControlMode {
            NoSelection,
            SelfCorrelation,
            NormalSelection
        }

        private const string CAPTION1 = "Visualize Your Correlation";
        private const string CAPTION2 = "Self-Correlation";
        private const string TEXT1 = "This area will display a scatter plot to visualize the relationship between two variables. Each point on the plot will represent one of your selected geographies.\r\n\r\nTo begin, click any cell in the correlation matrix.";
        private const string TEXT2 = "A scatter plot requires two different variables to compare.\r\n\r\nThe diagonal of the matrix shows the correlation of a variable with itself, which is always a perfect 1.0. This relationship is represented by a straight line, not a scatter plot.\r\n\r\nTo visualize a relationship, please select a cell where two different variables intersect.";

        /// <summary>
        /// Backing field for Mode; assign through Mode so chart visibility and repainting follow.
        /// </summary>
        private ControlMode controlMode;
        /// <summary>
        /// Parallel to each data array: geos[i] is the geography id for element i and becomes the
        /// point's Tag.
        /// </summary>
        private int[] geos = [];
        /// <summary>
        /// One array per column, in the same order as columns; null entries produce no point.
        /// </summary>
        private Nullable<double>[][]? data;
        /// <summary>
        /// While true, OnAxisColumnChanged skips its duplicate-column adjustment, but it still
        /// calls PopulateDiagram.
        /// </summary>
        private bool suppressEvents;
        /// <summary>
        /// Item1 is the name shown in the combo boxes and axis titles; Item2 is the format string
        /// passed to double.ToString in the tooltip.
        /// </summary>
        private IReadOnlyList<(string, string)>? columns;
        /// <summary>
        /// These four are cached by PopulateDiagram so the tooltip uses the current axis selection.
        /// </summary>
        private string? fmtArg;
        private string? fmtVal;
        private string? argColName;
        private string? valueColName;

        public ScatterPlotControl() {
            InitializeComponent();
            // Applied once so the first background matches the current skin; the Disposed handler
            // removes the subscription from the static Default object, which would otherwise keep
            // this control referenced.
            Default_StyleChanged(null, EventArgs.Empty);
            DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged += Default_StyleChanged;
            Disposed += (_, _) => DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged -= Default_StyleChanged;
        }

        void Default_StyleChanged(object? sender, EventArgs e) {
            var skin = DevExpress.Skins.CommonSkins.GetSkin(LookAndFeel.ActiveLookAndFeel);
            Appearance.BackColor = skin.Colors[DevExpress.Skins.CommonColors.Window];
            Appearance.Options.UseBackColor = true;
        }

        /// <summary>
        /// In NormalSelection nothing is painted here because the docked chart covers the area.
        /// </summary>
        private void ScatterPlotControl_Paint(object sender, PaintEventArgs e) {
            if(controlMode == ControlMode.NoSelection) {
                DrawHelper.DrawEmptyText(e.Graphics, Appearance, ClientRectangle, CAPTION1, TEXT1);
            } else if(controlMode == ControlMode.SelfCorrelation) {
                DrawHelper.DrawEmptyText(e.Graphics, Appearance, ClientRectangle, CAPTION2, TEXT2);
            }
        }

        private ControlMode Mode {
            get => controlMode;
            set {
                controlMode = value;
                chartControl1.Visible = controlMode == ControlMode.NormalSelection;
                // With null data this compares null and yields false, so the panel shows only when
                // there are at least three columns to choose from.
                optionsPanel.Visible = data?.Length > 2;
                Invalidate();
            }
        }

        internal void SetData(IReadOnlyList<(string, string)>? columns, Nullable<double>[][]? data, int[] geos)
        {
            // Earlier state is cleared first so rejected input leaves nothing from a previous
            // call.
            this.columns = null;
            this.data = null;
            this.geos = [];

            suppressEvents = true;
            cbXAxisColumn.Properties.Items.Clear();
            cbYAxisColumn.Properties.Items.Clear();

            var argName = columns?[0].Item1;
            // Only the first two columns set the initial pair; valueName stays null with fewer
            // than two columns.
            var valueName = columns?.Count > 1 ? columns?[1].Item1 : null;
            var argData = data?[0];
            var valueData = (data?.Length ?? 0) > 1 ? data?[1] : null;

            // Throws when the first two arrays differ in length.
            if(argData != null && valueData != null && argData.Length != valueData.Length) {
                throw new Exception("Incompatible arguments and values.");
            }

            ((XYDiagram)chartControl1.Diagram).AxisX.Title.Text = ((XYDiagram)chartControl1.Diagram).AxisY.Title.Text = string.Empty;

            // Example: columns ("A","N0") and ("B","P1") with two arrays of equal length give
            // NormalSelection; ("A", …) and ("a", …) give SelfCorrelation, as the comparison
            // ignores case.
            if(columns != null && argData != null && valueData != null && argName != null && valueName != null && !argName.Equals(valueName, StringComparison.OrdinalIgnoreCase)) {
                this.columns = columns;
                this.data = data;
                this.geos = geos;

                cbXAxisColumn.Properties.Items.AddRange([.. columns.Select(col => col.Item1)]);
                // Setting SelectedItem raises SelectedIndexChanged, so suppressEvents stops the
                // duplicate check from moving the other box mid-setup.
                cbXAxisColumn.SelectedItem = argName;

                cbYAxisColumn.Properties.Items.AddRange([.. columns.Select(col => col.Item1)]);
                cbYAxisColumn.SelectedItem = valueName;

                Mode = ControlMode.NormalSelection;
                
            } else if(argName != null && argName.Equals(valueName, StringComparison.OrdinalIgnoreCase)) {
                // Reached from names alone, even with null data, since this branch does not look
                // at the arrays.
                Mode = ControlMode.SelfCorrelation;

            } else {
                Mode = ControlMode.NoSelection;
            }

            suppressEvents = false;
            // In the other modes both combo boxes are empty, their SelectedIndex is -1 and the
            // series ends up cleared.
            PopulateDiagram();
        }

        /// <summary>
        /// Works only on combo indices: the items were added in columns order, so an index selects
        /// both the data array and its format.
        /// </summary>
        private void PopulateDiagram() {
            chartControl1.Series[0].Points.BeginUpdate();
            chartControl1.Series[0].Points.Clear();
            argColName = (string?)cbXAxisColumn.SelectedItem;
            valueColName = (string?)cbYAxisColumn.SelectedItem;
            var argData = cbXAxisColumn.SelectedIndex >= 0 ? data?[cbXAxisColumn.SelectedIndex] : null;
            var valueData = cbYAxisColumn.SelectedIndex >= 0 ? data?[cbYAxisColumn.SelectedIndex] : null;
            fmtArg = cbXAxisColumn.SelectedIndex >= 0 ? columns?[cbXAxisColumn.SelectedIndex].Item2 : null;
            fmtVal = cbYAxisColumn.SelectedIndex >= 0 ? columns?[cbYAxisColumn.SelectedIndex].Item2 : null;

            if (argData != null && valueData != null) {
                // Example: arg [1, null, 3] and value [2, 5, null] give one point (1, 2), because
                // a point needs both values.
                for(int i = 0; i < argData.Length; ++i) {
                    if(argData[i].HasValue && valueData[i].HasValue) {
                        chartControl1.Series[0].Points.Add(new SeriesPoint(argData[i]!.Value, [valueData[i]!.Value]).Callback(p => {
                            p.Tag = geos[i];
                            // Points whose geography has a cluster label get that cluster's
                            // palette color; the rest keep the series default.
                            if (RequestHost.Instance?.ClusteringData?.labels.TryGetValue(geos[i], out int clusterIdx) ?? false) {
                                p.Color = DrawHelper.clusteringPalette[clusterIdx];
                            }
                        }));
                    }
                }
            }
            ((XYDiagram)chartControl1.Diagram).AxisX.Title.Text = argColName;
            ((XYDiagram)chartControl1.Diagram).AxisY.Title.Text = valueColName;
            // Matches BeginUpdate above so the chart redraws once for the whole batch.
            chartControl1.Series[0].Points.EndUpdate();
        }

        /// <summary>
        /// Left click makes the hit point's geography the focused one; right click builds a context
        /// menu for the hit geography, or for an empty list off any point.
        /// </summary>
        private void OnChartMouseClick(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                var hi = chartControl1.CalcHitInfo(e.X, e.Y);
                if (hi.InSeriesPoint) {
                    RequestHost.Instance.FocusedGeography = (int)hi.SeriesPoint.Tag;
                }
            } else if(e.Button == MouseButtons.Right) {
                var objects = new List<object>();

                var hi = chartControl1.CalcHitInfo(e.X, e.Y);
                if (hi != null && hi.SeriesPoint != null && hi.SeriesPoint.Tag is int) {
                    objects.Add((int)hi.SeriesPoint.Tag);
                }

                var menu = new DXPopupMenu(chartControl1);
                ContextMenuHelper.PopulateMenu(menu, objects, typeof(ScatterPlotControl));
                // The popup appears only when PopulateMenu added at least one item.
                if (menu.Items != null && menu.Items.Count> 0) {
                    menu.ShowPopup(chartControl1, e.Location);
                }
            }
        }

        /// <summary>
        /// Builds the display name via the current summary level's last hierarchy level and its
        /// area list, falling back to the default geo display options when that level has none.
        /// </summary>
        private void toolTipController1_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e) {
            var hi = chartControl1.CalcHitInfo(e.ControlMousePosition.X, e.ControlMousePosition.Y);
            if(hi.InSeriesPoint) {
                var geoIdx = (int)hi.SeriesPoint.Tag;
                var sliId = RequestHost.Instance.GetSummaryLevelInformation().id;
                var dataset = RequestHost.Instance.GetDataset();
                // First throws InvalidOperationException when no node has the current summary
                // level id.
                var sli = dataset.summaryLevelHierarchies.fullView.Flatten(n => n.subnodes).First(item => item.summaryLevelId == sliId);
                var geoHierarchyName = sli.hierarchy.Last();
                var areaList = RequestHost.Instance.GetAreaList(geoHierarchyName);
                var gdw = dataset.displayOptions.geoDisplay.TryGetValue(geoHierarchyName, out var dw) ? dw : dataset.displayOptions.defaultGeoDisplay;
                var itemName = GeoPane.GetEntityDisplayName(areaList[geoIdx], gdw);
                // The <b> tags render because AllowHtmlText is enabled on the controller.
                e.Info = new ToolTipControlInfo(geoIdx, $"<b>{itemName}</b>\r\n\r\n<b>{argColName}</b>: {hi.SeriesPoint.NumericalArgument.ToString(fmtArg)}\r\n<b>{valueColName}</b>: {hi.SeriesPoint.Values[0].ToString(fmtVal)}");
            }
        }

        /// <summary>
        /// Keeps both axes on different columns by moving the other box one step. Example with four
        /// items: picking X = 3 while Y = 3 moves Y to 2 (it is last); picking X = 1 while Y = 1
        /// moves Y to 2.
        /// </summary>
        private void OnAxisColumnChanged(object sender, EventArgs e) {
            var (axis, other) = sender == cbXAxisColumn ? (cbXAxisColumn, cbYAxisColumn) : (cbYAxisColumn, cbXAxisColumn);

            if(suppressEvents == false && axis.SelectedIndex >= 0 && other.SelectedIndex >= 0 && axis.SelectedIndex == other.SelectedIndex) {
                var newValue = other.SelectedIndex;
                if(newValue == other.Properties.Items.Count - 1) { --newValue; }
                else { ++newValue; }

                // The nested SelectedIndexChanged skips this check but repopulates the chart, then
                // the outer call repopulates it again.
                suppressEvents = true;
                other.SelectedIndex = newValue;
                suppressEvents = false;
            }

            PopulateDiagram();
        }

        /// <summary>
        /// A left double-click on a point asks the host to zoom to that geography.
        /// </summary>
        private void OnChartMouseDoubleClick(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                var hi = chartControl1.CalcHitInfo(e.X, e.Y);
                if (hi.InSeriesPoint) {
                    RequestHost.Instance.RequestZoomToGeography((int)hi.SeriesPoint.Tag);
                }
            }
        }
    }
}
