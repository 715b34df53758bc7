// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.Sparkline
{
    /// <summary>
    /// How a sparkline draws its values. Plain: a small line, area or bar series scaled into the
    /// bounds, NaN values left out.
    /// </summary>
    public abstract class SparklineViewBase
    {
        /// <summary>
        /// Internal here, whereas DevExpress sparkline views let callers set Color publicly; in
        /// this stub the colour stays a fixed blue unless code in this assembly changes it.
        /// </summary>
        internal Color Color { get; set; } = Color.FromArgb(84, 141, 212);

        /// <summary>Draws <paramref name="values"/> into <paramref name="bounds"/>.</summary>
        internal void Draw(Graphics g, Rectangle bounds, IReadOnlyList<double>? values)
        {
            if (values == null || values.Count == 0 || bounds.Width <= 2 || bounds.Height <= 2) return;
            var finite = values.Where(v => !double.IsNaN(v) && !double.IsInfinity(v)).ToArray();
            if (finite.Length == 0) return;
            double min = Math.Min(0, finite.Min()), max = Math.Max(0, finite.Max());
            if (max == min) max = min + 1;
            var r = Rectangle.Inflate(bounds, -1, -1);
            float X(int i) => values.Count == 1 ? r.Left + r.Width / 2f : r.Left + i * (r.Width - 1f) / (values.Count - 1);
            float Y(double v) => (float)(r.Bottom - 1 - (v - min) / (max - min) * (r.Height - 1));
            DrawValues(g, r, values, X, Y, Y(0));
        }

        internal abstract void DrawValues(Graphics g, Rectangle r, IReadOnlyList<double> values, Func<int, float> x, Func<double, float> y, float zeroY);

        private protected static IEnumerable<List<PointF>> Runs(IReadOnlyList<double> values, Func<int, float> x, Func<double, float> y)
        {
            var run = new List<PointF>();
            for (int i = 0; i < values.Count; i++)
            {
                if (double.IsNaN(values[i]) || double.IsInfinity(values[i])) { if (run.Count > 0) yield return run; run = new List<PointF>(); continue; }
                run.Add(new PointF(x(i), y(values[i])));
            }
            if (run.Count > 0) yield return run;
        }
    }

    public class LineSparklineView : SparklineViewBase
    {
        internal override void DrawValues(Graphics g, Rectangle r, IReadOnlyList<double> values, Func<int, float> x, Func<double, float> y, float zeroY)
        {
            using var pen = new Pen(Color);
            foreach (var run in Runs(values, x, y))
                if (run.Count > 1) g.DrawLines(pen, run.ToArray());
                else g.FillRectangle(Brushes.Black, run[0].X - 1, run[0].Y - 1, 2, 2);
        }
    }

    public class AreaSparklineView : LineSparklineView
    {
        internal override void DrawValues(Graphics g, Rectangle r, IReadOnlyList<double> values, Func<int, float> x, Func<double, float> y, float zeroY)
        {
            using var brush = new SolidBrush(Color.FromArgb(96, Color));
            foreach (var run in Runs(values, x, y))
                if (run.Count > 1)
                    g.FillPolygon(brush, run.Prepend(new PointF(run[0].X, zeroY)).Append(new PointF(run[run.Count - 1].X, zeroY)).ToArray());
            base.DrawValues(g, r, values, x, y, zeroY);
        }
    }

    public class BarSparklineView : SparklineViewBase
    {
        internal override void DrawValues(Graphics g, Rectangle r, IReadOnlyList<double> values, Func<int, float> x, Func<double, float> y, float zeroY)
        {
            float w = Math.Max(1f, r.Width / (float)values.Count - 1);
            using var brush = new SolidBrush(Color);
            for (int i = 0; i < values.Count; i++)
            {
                if (double.IsNaN(values[i]) || double.IsInfinity(values[i])) continue;
                float top = Math.Min(y(values[i]), zeroY), h = Math.Max(1f, Math.Abs(y(values[i]) - zeroY));
                g.FillRectangle(brush, r.Left + i * r.Width / (float)values.Count, top, w, h);
            }
        }
    }
}
