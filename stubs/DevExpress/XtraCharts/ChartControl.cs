// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Globalization;
using System.Text.RegularExpressions;
using DevExpress.Utils;
using DevExpress.Utils.Extensions;

namespace DevExpress.XtraCharts
{
    /// <summary>
    /// An XY chart drawn plainly: axes with ticks, point, line and bar series, a regression line, a
    /// legend, and the label of the point under the mouse. Hit tests find points and bars.
    /// </summary>
    public class ChartControl : Control, ISupportInitialize
    {
        internal static readonly Color[] Palette =
        {
            Color.FromArgb(84, 141, 212), Color.FromArgb(231, 129, 59), Color.FromArgb(112, 173, 71),
            Color.FromArgb(190, 75, 72), Color.FromArgb(128, 100, 162), Color.FromArgb(75, 172, 198),
            Color.FromArgb(247, 150, 70), Color.FromArgb(155, 187, 89), Color.FromArgb(128, 128, 128),
            Color.FromArgb(196, 164, 132)
        };

        Diagram? diagram;
        ToolTipController? toolTipController;
        Point? mouse;
        int initCount;

        public ChartControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Color.White;
            Series = new SeriesCollection(this);
            Legend = new Legend { Chart = this };
            CrosshairOptions = new CrosshairOptions { Chart = this };
            Diagram = new XYDiagram();
        }

        public DefaultBoolean CrosshairEnabled { get; set; } = DefaultBoolean.Default;
        public CrosshairOptions CrosshairOptions { get; }
        public Legend Legend { get; }
        /// <summary>
        /// RuntimeHitTesting is stored but never read here. CalcHitInfo hit-tests points and bars
        /// whatever its value, whereas in DevExpress it must be true before CalcHitInfo reports
        /// chart elements.
        /// </summary>
        public bool RuntimeHitTesting { get; set; }
        public SeriesCollection Series { get; }

        public Diagram? Diagram
        {
            get => diagram;
            set
            {
                if (diagram != null) diagram.Chart = null;
                diagram = value;
                if (diagram != null) diagram.Chart = this;
                Invalidate();
            }
        }

        /// <summary>The designer's list of series: replaces <see cref="Series"/>.</summary>
        public Series[] SeriesSerializable
        {
            get => Series.ToArray();
            set
            {
                Series.Clear();
                foreach (var s in value ?? Array.Empty<Series>()) Series.Add(s);
            }
        }

        public ToolTipController? ToolTipController
        {
            get => toolTipController;
            set
            {
                toolTipController?.Detach(this);
                toolTipController = value;
                value?.Attach(this, p => CalcHitInfo(p, false).SeriesPoint);
            }
        }

        /// <summary>The plot area of the last layout, in client coordinates.</summary>
        internal Rectangle PlotBounds { get; private set; }

        void ISupportInitialize.BeginInit() => initCount++;

        void ISupportInitialize.EndInit()
        {
            if (initCount > 0) initCount--;
            Invalidate();
        }

        public ChartHitInfo CalcHitInfo(int x, int y) => CalcHitInfo(new Point(x, y), false);

        /// <summary>The series point (or bar) at <paramref name="pt"/>; <paramref name="useCache"/> is accepted and the layout is always current.</summary>
        public ChartHitInfo CalcHitInfo(Point pt, bool useCache)
        {
            using var bmp = new Bitmap(1, 1);
            using var g = Graphics.FromImage(bmp);
            var layout = ComputeLayout(g, ClientRectangle);
            // Bars are tested by their rectangle; points and markers by distance, nearest first.
            ChartShape? best = null;
            double bestDistance = double.MaxValue;
            foreach (var shape in layout.Shapes)
            {
                if (shape.IsBar)
                {
                    if (shape.Bounds.Contains(pt)) return new ChartHitInfo(shape.Series, shape.Point);
                    continue;
                }
                var c = new PointF(shape.Bounds.X + shape.Bounds.Width / 2, shape.Bounds.Y + shape.Bounds.Height / 2);
                double d = Math.Sqrt((c.X - pt.X) * (c.X - pt.X) + (c.Y - pt.Y) * (c.Y - pt.Y));
                if (d <= 6 && d < bestDistance) { bestDistance = d; best = shape; }
            }
            return new ChartHitInfo(best?.Series, best?.Point);
        }

        /// <summary>Shows the chart in a print preview window.</summary>
        public void ShowPrintPreview()
        {
            // The preview here is a plain WinForms PrintDocument with the chart scaled to fit the
            // page margins (a control with no client size prints at 600 by 400). DevExpress
            // instead shows the chart through its own printing system's preview.
            using var document = new PrintDocument();
            document.PrintPage += (s, e) =>
            {
                var b = e.MarginBounds;
                var size = ClientSize.Width > 0 && ClientSize.Height > 0 ? ClientSize : new Size(600, 400);
                float scale = Math.Min(b.Width / (float)size.Width, b.Height / (float)size.Height);
                e.Graphics.TranslateTransform(b.Left, b.Top);
                e.Graphics.ScaleTransform(scale, scale);
                Render(e.Graphics, new Rectangle(Point.Empty, size), null);
            };
            PrintPreview.Show(this, document);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The crosshair here is only a label box that Render draws for the shape under the
            // mouse. No crosshair lines or axis value labels are drawn, and there is no snapping
            // to the nearest argument, unlike the DevExpress crosshair cursor.
            Render(e.Graphics, ClientRectangle, CrosshairEnabled == DefaultBoolean.False ? null : mouse);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (CrosshairEnabled != DefaultBoolean.False) { mouse = e.Location; Invalidate(); }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (mouse != null) { mouse = null; Invalidate(); }
        }

        #region layout and drawing

        sealed class ChartShape
        {
            public Series Series = null!;
            public SeriesPoint Point = null!;
            public RectangleF Bounds;
            public bool IsBar;
            public Color Color;
        }

        sealed class ChartLayout
        {
            public Rectangle Plot;
            public readonly List<ChartShape> Shapes = new List<ChartShape>();
            public readonly List<(Series series, PointF[] points, Color color)> Lines = new List<(Series, PointF[], Color)>();
            public readonly List<(PointF from, PointF to, Color color)> Regressions = new List<(PointF, PointF, Color)>();
            public readonly List<(string text, float pos)> XTicks = new List<(string, float)>();
            public readonly List<(string text, float pos)> YTicks = new List<(string, float)>();
            public readonly List<(string text, Color color)> LegendItems = new List<(string, Color)>();
            public Rectangle LegendBounds;
            public bool ShowXAxis, ShowYAxis;
        }

        XYDiagram? XY => diagram as XYDiagram;

        internal Color SeriesColor(int index) => Palette[index % Palette.Length];

        bool LegendVisible(int seriesCount) => Legend.Visibility == DefaultBoolean.True || (Legend.Visibility == DefaultBoolean.Default && seriesCount > 1);

        ChartLayout ComputeLayout(Graphics g, Rectangle client)
        {
            var layout = new ChartLayout();
            var font = Font;
            var axisX = XY?.AxisX;
            var axisY = XY?.AxisY;
            layout.ShowXAxis = axisX?.Visibility != DefaultBoolean.False;
            layout.ShowYAxis = axisY?.Visibility != DefaultBoolean.False;
            var series = Series.Where(s => s.Points.Count > 0 || s.Name != null).ToList();

            // Legend items and their block.
            if (LegendVisible(series.Count))
                for (int i = 0; i < Series.Count; i++)
                    layout.LegendItems.Add((Series[i].Name ?? string.Empty, SeriesColor(i)));
            var area = Rectangle.Inflate(client, -6, -6);
            Size legendSize = Size.Empty;
            if (layout.LegendItems.Count > 0)
            {
                bool row = Legend.Direction == LegendDirection.LeftToRight || Legend.Direction == LegendDirection.RightToLeft;
                var sizes = layout.LegendItems.Select(item => g.MeasureString(item.text, font).ToSize() + new Size(18, 2)).ToList();
                legendSize = row ? new Size(Math.Min(area.Width, sizes.Sum(s => s.Width) + 8), sizes.Max(s => s.Height) + 8)
                                 : new Size(sizes.Max(s => s.Width) + 8, sizes.Sum(s => s.Height) + 8);
                switch (Legend.AlignmentVertical)
                {
                    case LegendAlignmentVertical.TopOutside:
                        layout.LegendBounds = new Rectangle(LegendX(area, legendSize), area.Top, legendSize.Width, legendSize.Height);
                        area = Rectangle.FromLTRB(area.Left, area.Top + legendSize.Height + 4, area.Right, area.Bottom);
                        break;
                    case LegendAlignmentVertical.BottomOutside:
                        layout.LegendBounds = new Rectangle(LegendX(area, legendSize), area.Bottom - legendSize.Height, legendSize.Width, legendSize.Height);
                        area = Rectangle.FromLTRB(area.Left, area.Top, area.Right, area.Bottom - legendSize.Height - 4);
                        break;
                    default:
                        if (Legend.AlignmentHorizontal == LegendAlignmentHorizontal.LeftOutside)
                        {
                            layout.LegendBounds = new Rectangle(area.Left, LegendY(area, legendSize), legendSize.Width, legendSize.Height);
                            area = Rectangle.FromLTRB(area.Left + legendSize.Width + 4, area.Top, area.Right, area.Bottom);
                        }
                        else if (Legend.AlignmentHorizontal == LegendAlignmentHorizontal.RightOutside)
                        {
                            layout.LegendBounds = new Rectangle(area.Right - legendSize.Width, LegendY(area, legendSize), legendSize.Width, legendSize.Height);
                            area = Rectangle.FromLTRB(area.Left, area.Top, area.Right - legendSize.Width - 4, area.Bottom);
                        }
                        break;
                }
            }

            // Axis titles and labels.
            int lineHeight = (int)Math.Ceiling(g.MeasureString("Ag", font).Height);
            string? xTitle = axisX?.Title.Visibility != DefaultBoolean.False ? axisX?.Title.Text : null;
            string? yTitle = axisY?.Title.Visibility != DefaultBoolean.False ? axisY?.Title.Text : null;
            int bottom = (layout.ShowXAxis ? lineHeight + 4 : 0) + (string.IsNullOrEmpty(xTitle) ? 0 : lineHeight + 2);
            int left = string.IsNullOrEmpty(yTitle) ? 0 : lineHeight + 2;

            // Value range.
            bool log = axisY?.Logarithmic == true;
            var values = series.SelectMany(s => s.Points).Where(p => p.Values.Length > 0).Select(p => p.Values[0])
                               .Where(v => !double.IsNaN(v) && !double.IsInfinity(v) && (!log || v > 0)).ToList();
            double yMin = values.Count > 0 ? values.Min() : 0, yMax = values.Count > 0 ? values.Max() : 1;
            if (log) { yMin = Math.Log10(values.Count > 0 ? yMin : 1); yMax = Math.Log10(values.Count > 0 ? yMax : 10); }
            else if (axisY?.WholeRange.AlwaysShowZeroLevel != false) { yMin = Math.Min(0, yMin); yMax = Math.Max(0, yMax); }
            if (yMax <= yMin) { yMax = yMin + 1; }
            var yTicks = NiceTicks(yMin, yMax, log, out yMin, out yMax);
            if (layout.ShowYAxis)
                left += yTicks.Select(t => (int)Math.Ceiling(g.MeasureString(FormatTick(t, log), font).Width)).DefaultIfEmpty(0).Max() + 6;

            var plot = Rectangle.FromLTRB(area.Left + left, area.Top + lineHeight / 2, area.Right - 8, area.Bottom - bottom);
            if (plot.Width < 10 || plot.Height < 10) plot = new Rectangle(area.Location, new Size(Math.Max(10, area.Width), Math.Max(10, area.Height)));
            layout.Plot = plot;
            if (legendSize != Size.Empty && layout.LegendBounds == Rectangle.Empty)
                layout.LegendBounds = new Rectangle(
                    Legend.AlignmentHorizontal switch { LegendAlignmentHorizontal.Left => plot.Left + 4, LegendAlignmentHorizontal.Center => plot.Left + (plot.Width - legendSize.Width) / 2, _ => plot.Right - legendSize.Width - 4 },
                    Legend.AlignmentVertical switch { LegendAlignmentVertical.Top => plot.Top + 4, LegendAlignmentVertical.Center => plot.Top + (plot.Height - legendSize.Height) / 2, _ => plot.Bottom - legendSize.Height - 4 },
                    legendSize.Width, legendSize.Height);

            float Y(double v)
            {
                double t = log ? Math.Log10(Math.Max(v, double.Epsilon)) : v;
                return (float)(plot.Bottom - (t - yMin) / (yMax - yMin) * plot.Height);
            }
            foreach (var t in yTicks) layout.YTicks.Add((FormatTick(t, log), (float)(plot.Bottom - ((log ? Math.Log10(t) : t) - yMin) / (yMax - yMin) * plot.Height)));

            // Argument axis: categories when any series is qualitative, numbers otherwise.
            bool qualitative = series.Any(s => s.ArgumentScaleType == ScaleType.Qualitative || s.Points.Any(p => p.IsQualitative));
            Func<SeriesPoint, float> X;
            float band = 0;
            if (qualitative)
            {
                var categories = new List<string>();
                var index = new Dictionary<string, int>();
                foreach (var p in series.SelectMany(s => s.Points))
                    if (!index.ContainsKey(p.ArgumentText)) { index[p.ArgumentText] = categories.Count; categories.Add(p.ArgumentText); }
                band = categories.Count == 0 ? plot.Width : plot.Width / (float)categories.Count;
                X = p => plot.Left + (index[p.ArgumentText] + 0.5f) * band;
                int every = Math.Max(1, (int)Math.Ceiling(categories.Select(c => g.MeasureString(c, font).Width + 6).DefaultIfEmpty(0).Max() / Math.Max(1, band)));
                for (int i = 0; i < categories.Count; i += every) layout.XTicks.Add((categories[i], plot.Left + (i + 0.5f) * band));
            }
            else
            {
                var args = series.SelectMany(s => s.Points).Select(p => p.NumericalArgument).Where(v => !double.IsNaN(v) && !double.IsInfinity(v)).ToList();
                double xMin = args.Count > 0 ? args.Min() : 0, xMax = args.Count > 0 ? args.Max() : 1;
                if (xMax <= xMin) { xMin -= 0.5; xMax += 0.5; }
                var xTicks = NiceTicks(xMin, xMax, false, out xMin, out xMax);
                double x0 = xMin, x1 = xMax;
                X = p => (float)(plot.Left + (p.NumericalArgument - x0) / (x1 - x0) * plot.Width);
                foreach (var t in xTicks) layout.XTicks.Add((FormatTick(t, false), (float)(plot.Left + (t - x0) / (x1 - x0) * plot.Width)));
            }

            // Series shapes.
            var barSeries = series.Where(s => s.View is SideBySideBarSeriesView).ToList();
            for (int si = 0; si < Series.Count; si++)
            {
                var s = Series[si];
                var color = SeriesColor(si);
                var pts = s.Points.Where(p => p.Values.Length > 0 && !double.IsNaN(p.Values[0]) && !double.IsInfinity(p.Values[0]) && (!log || p.Values[0] > 0)).ToList();
                switch (s.View)
                {
                    case SideBySideBarSeriesView bar:
                    {
                        float width = (float)((band > 0 ? band : plot.Width / Math.Max(1f, pts.Count)) * Math.Max(0.05, Math.Min(1, bar.BarWidth)));
                        int slot = barSeries.IndexOf(s), slots = Math.Max(1, barSeries.Count);
                        float w = width / slots;
                        float zero = Y(log ? Math.Pow(10, yMin) : Math.Max(yMin, Math.Min(yMax, 0)));
                        for (int pi = 0; pi < pts.Count; pi++)
                        {
                            var p = pts[pi];
                            float x = X(p) - width / 2 + slot * w, y = Y(p.Values[0]);
                            var c = !p.Color.IsEmpty ? p.Color : bar.ColorEach ? SeriesColor(pi) : color;
                            layout.Shapes.Add(new ChartShape { Series = s, Point = p, IsBar = true, Color = c, Bounds = RectangleF.FromLTRB(x, Math.Min(y, zero), x + w, Math.Max(y, zero) + (y == zero ? 1 : 0)) });
                        }
                        break;
                    }
                    case LineSeriesView:
                    {
                        var line = pts.Select(p => new PointF(X(p), Y(p.Values[0]))).ToArray();
                        layout.Lines.Add((s, line, color));
                        for (int pi = 0; pi < pts.Count; pi++)
                            layout.Shapes.Add(new ChartShape { Series = s, Point = pts[pi], Color = color, Bounds = new RectangleF(line[pi].X - 3, line[pi].Y - 3, 6, 6) });
                        break;
                    }
                    default:
                    {
                        foreach (var p in pts)
                            layout.Shapes.Add(new ChartShape { Series = s, Point = p, Color = p.Color.IsEmpty ? color : p.Color, Bounds = new RectangleF(X(p) - 4, Y(p.Values[0]) - 4, 8, 8) });
                        if (s.View is PointSeriesView pv && !qualitative && pts.Count > 1)
                            foreach (var regression in pv.Indicators.OfType<RegressionLine>())
                            {
                                // Least squares over the drawn points, in data space.
                                double mx = pts.Average(p => p.NumericalArgument), my = pts.Average(p => p.Values[0]);
                                double sxx = pts.Sum(p => (p.NumericalArgument - mx) * (p.NumericalArgument - mx));
                                if (sxx == 0) continue;
                                double slope = pts.Sum(p => (p.NumericalArgument - mx) * (p.Values[0] - my)) / sxx;
                                double a0 = pts.Min(p => p.NumericalArgument), a1 = pts.Max(p => p.NumericalArgument);
                                var p0 = new SeriesPoint(a0, new[] { my + slope * (a0 - mx) });
                                var p1 = new SeriesPoint(a1, new[] { my + slope * (a1 - mx) });
                                layout.Regressions.Add((new PointF(X(p0), Y(p0.Values[0])), new PointF(X(p1), Y(p1.Values[0])), regression.Color.IsEmpty ? Color.Gray : regression.Color));
                            }
                        break;
                    }
                }
            }
            return layout;
        }

        /// <summary>
        /// An outside legend always sits at the area's left edge (top and bottom outside) or top
        /// edge (left and right outside). Its alignment along the other axis, such as Center or
        /// Right for a TopOutside legend, is ignored here, while DevExpress honours it.
        /// </summary>
        static int LegendX(Rectangle area, Size size) => area.Left;
        static int LegendY(Rectangle area, Size size) => area.Top;

        static string FormatTick(double v, bool log) => Math.Abs(v) >= 1e6 || (Math.Abs(v) < 1e-3 && v != 0)
            ? v.ToString("0.##E+0", CultureInfo.CurrentCulture)
            : v.ToString("#,0.###", CultureInfo.CurrentCulture);

        /// <summary>Tick values over [min, max], widening the range to whole steps (powers of ten on a log axis).</summary>
        static List<double> NiceTicks(double min, double max, bool log, out double niceMin, out double niceMax)
        {
            var ticks = new List<double>();
            if (log)
            {
                niceMin = Math.Floor(min);
                niceMax = Math.Max(niceMin + 1, Math.Ceiling(max));
                for (double e = niceMin; e <= niceMax + 1e-9; e++) ticks.Add(Math.Pow(10, e));
                return ticks;
            }
            double range = max - min, rough = range / 5, mag = Math.Pow(10, Math.Floor(Math.Log10(rough))), norm = rough / mag;
            double step = (norm < 1.5 ? 1 : norm < 3 ? 2 : norm < 7 ? 5 : 10) * mag;
            niceMin = Math.Floor(min / step) * step;
            niceMax = Math.Ceiling(max / step) * step;
            if (niceMax <= niceMin) niceMax = niceMin + step;
            for (double v = niceMin; v <= niceMax + step / 1e6; v += step) ticks.Add(Math.Round(v / step) * step);
            return ticks;
        }

        void Render(Graphics g, Rectangle client, Point? hover)
        {
            g.Clear(BackColor);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            var layout = ComputeLayout(g, client);
            PlotBounds = layout.Plot;
            var plot = layout.Plot;
            var font = Font;
            using var gridPen = new Pen(Color.FromArgb(225, 225, 225));
            using var axisPen = new Pen(Color.FromArgb(160, 160, 160));
            using var textBrush = new SolidBrush(ForeColor);

            if (layout.ShowYAxis)
                foreach (var (text, pos) in layout.YTicks)
                {
                    g.DrawLine(gridPen, plot.Left, pos, plot.Right, pos);
                    var size = g.MeasureString(text, font);
                    g.DrawString(text, font, textBrush, plot.Left - size.Width - 3, pos - size.Height / 2);
                }
            if (layout.ShowXAxis)
                foreach (var (text, pos) in layout.XTicks)
                {
                    g.DrawLine(axisPen, pos, plot.Bottom, pos, plot.Bottom + 3);
                    var size = g.MeasureString(text, font);
                    g.DrawString(text, font, textBrush, pos - size.Width / 2, plot.Bottom + 3);
                }
            if (layout.ShowXAxis) g.DrawLine(axisPen, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
            if (layout.ShowYAxis) g.DrawLine(axisPen, plot.Left, plot.Top, plot.Left, plot.Bottom);

            var xy = XY;
            if (xy != null)
            {
                using var titleFont = new Font(font, FontStyle.Bold);
                if (xy.AxisX.Title.Visibility != DefaultBoolean.False && !string.IsNullOrEmpty(xy.AxisX.Title.Text))
                {
                    var size = g.MeasureString(xy.AxisX.Title.Text, titleFont);
                    g.DrawString(xy.AxisX.Title.Text, titleFont, textBrush, plot.Left + (plot.Width - size.Width) / 2, client.Bottom - 6 - size.Height);
                }
                if (xy.AxisY.Title.Visibility != DefaultBoolean.False && !string.IsNullOrEmpty(xy.AxisY.Title.Text))
                {
                    var size = g.MeasureString(xy.AxisY.Title.Text, titleFont);
                    var state = g.Save();
                    g.TranslateTransform(client.Left + 6, plot.Top + (plot.Height + size.Width) / 2);
                    g.RotateTransform(-90);
                    g.DrawString(xy.AxisY.Title.Text, titleFont, textBrush, 0, 0);
                    g.Restore(state);
                }
            }

            var clip = g.Clip;
            g.SetClip(Rectangle.Inflate(plot, 5, 5));
            foreach (var (_, points, color) in layout.Lines)
                if (points.Length > 1) { using var pen = new Pen(color, 2); g.DrawLines(pen, points); }
            foreach (var shape in layout.Shapes)
            {
                using var brush = new SolidBrush(shape.Color);
                if (shape.IsBar) g.FillRectangle(brush, shape.Bounds);
                else g.FillEllipse(brush, shape.Bounds);
            }
            foreach (var (from, to, color) in layout.Regressions) { using var pen = new Pen(color, 2); g.DrawLine(pen, from, to); }
            g.Clip = clip;

            if (layout.LegendItems.Count > 0)
            {
                var b = layout.LegendBounds;
                if (Legend.Border.Visibility != DefaultBoolean.False) g.DrawRectangle(axisPen, b);
                // Direction only chooses between a row and a column here, and items are always
                // placed from the top-left in series order. RightToLeft therefore lays items out
                // like LeftToRight, whereas DevExpress reverses their order.
                bool row = Legend.Direction == LegendDirection.LeftToRight || Legend.Direction == LegendDirection.RightToLeft;
                float x = b.Left + 4, y = b.Top + 4;
                foreach (var (text, color) in layout.LegendItems)
                {
                    var size = g.MeasureString(text, font);
                    using (var brush = new SolidBrush(color)) g.FillRectangle(brush, x, y + (size.Height - 10) / 2, 10, 10);
                    g.DrawString(text, font, textBrush, x + 14, y);
                    if (row) x += size.Width + 18; else y += size.Height + 2;
                }
            }

            // The label of the point under the mouse.
            if (hover is Point h)
            {
                var hit = layout.Shapes.FirstOrDefault(s => s.IsBar ? s.Bounds.Contains(h) : Math.Abs(s.Bounds.X + 4 - h.X) <= 6 && Math.Abs(s.Bounds.Y + 4 - h.Y) <= 6);
                if (hit != null)
                {
                    string text = FormatLabel(hit.Series.CrosshairLabelPattern ?? (Series.Count > 1 ? "{S}: {V}" : "{A}: {V}"), hit.Series, hit.Point);
                    var size = g.MeasureString(text, font);
                    var r = new RectangleF(Math.Min(h.X + 12, client.Right - size.Width - 6), Math.Max(client.Top + 2, h.Y - size.Height - 8), size.Width + 4, size.Height + 4);
                    g.FillRectangle(Brushes.LightYellow, r);
                    g.DrawRectangle(Pens.Gray, r.X, r.Y, r.Width, r.Height);
                    g.DrawString(text, font, Brushes.Black, r.X + 2, r.Y + 2);
                }
            }
        }

        /// <summary>
        /// Only the {A}, {V} and {S} placeholders, each with an optional ":format" part, are
        /// replaced. Any other placeholder DevExpress supports, such as {VP}, stays in the label
        /// text as written.
        /// </summary>
        static string FormatLabel(string pattern, Series series, SeriesPoint point) =>
            Regex.Replace(pattern, @"\{(A|V|S)(?::([^}]*))?\}", m =>
            {
                string? format = m.Groups[2].Success ? m.Groups[2].Value : null;
                return m.Groups[1].Value switch
                {
                    "A" => point.Argument ?? point.NumericalArgument.ToString(format, CultureInfo.CurrentCulture),
                    "V" => point.Values.Length > 0 ? point.Values[0].ToString(format ?? "#,0.##", CultureInfo.CurrentCulture) : string.Empty,
                    _ => series.Name ?? string.Empty
                };
            });

        #endregion
    }
}
