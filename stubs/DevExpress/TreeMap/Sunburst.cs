// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Globalization;
using System.Text.RegularExpressions;
using DevExpress.Utils;
using DevExpress.Utils.Extensions;

namespace DevExpress.TreeMap
{
    // The program imports this namespace; it holds nothing the program uses.
    internal static class NamespaceMarker { }
}

namespace DevExpress.XtraTreeMap
{
    /// <summary>An ordered list of colours.</summary>
    public class Palette
    {
        readonly Color[] colors;

        Palette(params Color[] colors) { this.colors = colors; }

        /// <summary>Blues through to warm oranges and reds.</summary>
        public static Palette BlueWarmPalette { get; } = new Palette(
            Color.FromArgb(49, 130, 189), Color.FromArgb(107, 174, 214), Color.FromArgb(158, 202, 225),
            Color.FromArgb(253, 174, 107), Color.FromArgb(253, 141, 60), Color.FromArgb(230, 85, 13),
            Color.FromArgb(166, 54, 3), Color.FromArgb(8, 81, 156));

        public Color this[int index] => colors[((index % colors.Length) + colors.Length) % colors.Length];

        internal int Count => colors.Length;
    }

    public enum SunburstHighlightMode { Default, None, Items, ItemsAndChildren }

    /// <summary>Colours the top ring from the palette and each child a lighter shade of its parent.</summary>
    public class SunburstGradientColorizer
    {
        public Palette Palette { get; set; } = Palette.BlueWarmPalette;
        public string? LegendItemPattern { get; set; }

        internal Color ColorOf(int topIndex, int level) =>
            Blend(Palette[topIndex], Color.White, Math.Min(0.7, level * 0.22));

        static Color Blend(Color a, Color b, double t) =>
            Color.FromArgb((int)(a.R + (b.R - a.R) * t), (int)(a.G + (b.G - a.G) * t), (int)(a.B + (b.B - a.B) * t));
    }

    public class SunburstItemCollection : Collection<SunburstItem> { }

    /// <summary>A segment: its label, value and child segments (drawn in the next ring).</summary>
    public class SunburstItem
    {
        public string? Label { get; set; }
        public double Value { get; set; }
        public object? Tag { get; set; }
        public SunburstItemCollection Children { get; } = new SunburstItemCollection();
    }

    /// <summary>The items a sunburst shows.</summary>
    public class SunburstItemStorage
    {
        public SunburstItemCollection Items { get; } = new SunburstItemCollection();
    }

    public class SunburstCenterLabel
    {
        internal SunburstControl? Owner { get; set; }
        string? textPattern;

        /// <summary>The centre text; {TV} or {TV:format} is the total value.</summary>
        public string? TextPattern { get => textPattern; set { textPattern = value; Owner?.Invalidate(); } }
    }

    public class SunburstItemLabel
    {
        public bool AutoLayout { get; set; } = true;
        public bool Visible { get; set; } = true;
    }

    /// <summary>What lies at a point of a sunburst.</summary>
    public class SunburstHitInfo
    {
        internal SunburstHitInfo(bool inCenterLabel, SunburstItem? item) { InCenterLabel = inCenterLabel; SunburstItem = item; }
        public bool InCenterLabel { get; }
        public bool InSunburstItem => SunburstItem != null;
        public SunburstItem? SunburstItem { get; }
    }

    /// <summary>
    /// Rings of segments: the data adapter's items in the inner ring, each item's children in the
    /// ring outside it within the item's angle (shares of the larger of the item's value and its
    /// children's sum). The centre shows the total value.
    /// </summary>
    public class SunburstControl : Control, ISupportInitialize
    {
        SunburstItemStorage? dataAdapter;
        ToolTipController? toolTipController;

        public SunburstControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Color.White;
            CenterLabel = new SunburstCenterLabel { Owner = this };
        }

        public SunburstGradientColorizer? Colorizer { get; set; } = new SunburstGradientColorizer();
        /// <summary>
        /// This stub stores the mode but never reads it, so segments are never highlighted, unlike
        /// DevExpress, where this mode chooses what lights up under the mouse.
        /// </summary>
        public SunburstHighlightMode HighlightMode { get; set; }
        public SunburstItemLabel Label { get; } = new SunburstItemLabel();
        public SunburstCenterLabel CenterLabel { get; }

        /// <summary>
        /// Only an item storage can be given here, unlike DevExpress, where DataAdapter takes any
        /// sunburst data adapter, including ones that build items from bound data.
        /// </summary>
        public SunburstItemStorage? DataAdapter
        {
            get => dataAdapter;
            set { dataAdapter = value; Invalidate(); }
        }

        public ToolTipController? ToolTipController
        {
            get => toolTipController;
            set
            {
                toolTipController?.Detach(this);
                toolTipController = value;
                value?.Attach(this, p => CalcHitInfo(p).SunburstItem);
            }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() => Invalidate();

        sealed class Segment
        {
            public SunburstItem Item = null!;
            public int Level, TopIndex;
            public double Start, Sweep;
        }

        (PointF center, float hole, float ring, List<Segment> segments) Layout(Rectangle client)
        {
            var area = Rectangle.FromLTRB(client.Left + Padding.Left, client.Top + Padding.Top, client.Right - Padding.Right, client.Bottom - Padding.Bottom);
            float radius = Math.Max(1, Math.Min(area.Width, area.Height) / 2f - 2);
            var center = new PointF(area.Left + area.Width / 2f, area.Top + area.Height / 2f);
            var segments = new List<Segment>();
            var items = dataAdapter?.Items.ToList() ?? new List<SunburstItem>();
            int depth = 0;
            void Place(IList<SunburstItem> list, double start, double sweep, double total, int level, int top)
            {
                if (total <= 0) return;
                depth = Math.Max(depth, level + 1);
                double a = start;
                for (int i = 0; i < list.Count; i++)
                {
                    var item = list[i];
                    double s = sweep * Math.Max(0, item.Value) / total;
                    int topIndex = level == 0 ? i : top;
                    segments.Add(new Segment { Item = item, Level = level, TopIndex = topIndex, Start = a, Sweep = s });
                    double childSum = item.Children.Sum(c => Math.Max(0, c.Value));
                    if (item.Children.Count > 0) Place(item.Children, a, s, Math.Max(childSum, item.Value), level + 1, topIndex);
                    a += s;
                }
            }
            Place(items, -90, 360, items.Sum(i => Math.Max(0, i.Value)), 0, 0);
            float hole = radius * 0.3f;
            float ring = depth == 0 ? 0 : (radius - hole) / depth;
            return (center, hole, ring, segments);
        }

        public SunburstHitInfo CalcHitInfo(Point point)
        {
            var (center, hole, ring, segments) = Layout(ClientRectangle);
            double dx = point.X - center.X, dy = point.Y - center.Y, r = Math.Sqrt(dx * dx + dy * dy);
            if (r <= hole) return new SunburstHitInfo(true, null);
            if (ring <= 0) return new SunburstHitInfo(false, null);
            int level = (int)((r - hole) / ring);
            double angle = Math.Atan2(dy, dx) * 180 / Math.PI;
            foreach (var s in segments.Where(s => s.Level == level))
            {
                double a = angle;
                while (a < s.Start) a += 360;
                while (a >= s.Start + 360) a -= 360;
                if (a < s.Start + s.Sweep) return new SunburstHitInfo(false, s.Item);
            }
            return new SunburstHitInfo(false, null);
        }

        /// <summary>Shows the chart in a print preview window.</summary>
        public void ShowPrintPreview()
        {
            // This stub previews a single page through a WinForms PrintDocument, with the chart
            // drawn as a square in the page margins, unlike DevExpress, which previews through its
            // own printing library.
            using var document = new PrintDocument();
            document.PrintPage += (s, e) =>
            {
                var b = e.MarginBounds;
                int side = Math.Min(b.Width, b.Height);
                Render(e.Graphics, new Rectangle(b.Left, b.Top, side, side));
            };
            PrintPreview.Show(this, document);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.Clear(BackColor);
            Render(e.Graphics, ClientRectangle);
        }

        void Render(Graphics g, Rectangle client)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            var (center, hole, ring, segments) = Layout(client);
            var colorizer = Colorizer ?? new SunburstGradientColorizer();
            foreach (var s in segments)
            {
                if (s.Sweep <= 0) continue;
                float inner = hole + s.Level * ring, outer = inner + ring;
                using var path = new GraphicsPath();
                path.AddArc(center.X - outer, center.Y - outer, 2 * outer, 2 * outer, (float)s.Start, (float)s.Sweep);
                path.AddArc(center.X - inner, center.Y - inner, 2 * inner, 2 * inner, (float)(s.Start + s.Sweep), (float)-s.Sweep);
                path.CloseFigure();
                using var brush = new SolidBrush(colorizer.ColorOf(s.TopIndex, s.Level));
                g.FillPath(brush, path);
                g.DrawPath(Pens.White, path);
                if (Label.Visible && !string.IsNullOrEmpty(s.Item.Label))
                {
                    double mid = (s.Start + s.Sweep / 2) * Math.PI / 180;
                    float rm = (inner + outer) / 2;
                    var size = g.MeasureString(s.Item.Label, Font);
                    double arc = s.Sweep * Math.PI / 180 * rm;
                    if (size.Width < Math.Max(arc, ring) && size.Height < Math.Min(arc, ring) + 4)
                        g.DrawString(s.Item.Label, Font, Brushes.Black, (float)(center.X + rm * Math.Cos(mid) - size.Width / 2), (float)(center.Y + rm * Math.Sin(mid) - size.Height / 2));
                }
            }
            string text = CenterText();
            if (text.Length > 0)
            {
                using var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
                using var brush = new SolidBrush(ForeColor);
                g.DrawString(text, Font, brush, new RectangleF(center.X - hole, center.Y - hole, 2 * hole, 2 * hole), format);
            }
        }

        string CenterText()
        {
            double total = dataAdapter?.Items.Sum(i => i.Value) ?? 0;
            return Regex.Replace(CenterLabel.TextPattern ?? string.Empty, @"\{TV(?::([^}]*))?\}",
                m => total.ToString(m.Groups[1].Success ? m.Groups[1].Value : "#,0.##", CultureInfo.CurrentCulture));
        }
    }
}
