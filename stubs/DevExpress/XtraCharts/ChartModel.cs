// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Utils;

namespace DevExpress.XtraCharts
{
    public enum CrosshairLabelMode { Default, ShowForEachSeries, ShowCommonForAllSeries, ShowForNearestSeries }
    public enum FillMode { Empty, Solid, Gradient, Hatch }
    public enum LegendAlignmentHorizontal { LeftOutside, Left, Center, Right, RightOutside }
    public enum LegendAlignmentVertical { TopOutside, Top, Center, Bottom, BottomOutside }
    public enum LegendDirection { TopToBottom, BottomToTop, LeftToRight, RightToLeft }
    public enum LegendMarkerMode { Marker, CheckBox, CheckBoxAndMarker, None }
    public enum ScaleType { Auto, Qualitative, Numerical, DateTime }
    /// <summary>
    /// Only three view types exist in this stub; the DevExpress ViewType also has pie, area,
    /// stacked and many other kinds.
    /// </summary>
    public enum ViewType { Bar, Point, Line }

    /// <summary>
    /// A part of a chart's settings. A change of any part repaints the chart that owns it.
    /// </summary>
    public abstract class ChartElement
    {
        internal ChartElement? Owner { get; set; }
        internal ChartControl? Chart { get; set; }

        internal ChartControl? RootChart
        {
            get
            {
                var e = this;
                while (e.Chart == null && e.Owner != null) e = e.Owner;
                return e.Chart;
            }
        }

        internal void Changed() => RootChart?.Invalidate();

        private protected T Own<T>(T element) where T : ChartElement
        {
            element.Owner = this;
            return element;
        }
    }

    /// <summary>Begin/EndInit pair of the designer code; changes made between them repaint once at EndInit.</summary>
    public abstract class InitializableChartElement : ChartElement, ISupportInitialize
    {
        /// <summary>
        /// BeginInit does nothing in this stub, so each change made before EndInit still
        /// invalidates the chart at once; DevExpress holds off updates until EndInit.
        /// </summary>
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() => Changed();
    }

    public class CrosshairOptions : ChartElement
    {
        public Color ArgumentLineColor { get; set; }
        public Color ValueLineColor { get; set; }
        public CrosshairLabelMode CrosshairLabelMode { get; set; }
    }

    public class LegendBorder : ChartElement
    {
        DefaultBoolean visibility = DefaultBoolean.Default;
        public DefaultBoolean Visibility { get => visibility; set { visibility = value; Changed(); } }
    }

    public class Legend : ChartElement
    {
        LegendAlignmentHorizontal alignmentHorizontal = LegendAlignmentHorizontal.RightOutside;
        LegendAlignmentVertical alignmentVertical = LegendAlignmentVertical.Top;
        LegendDirection direction = LegendDirection.TopToBottom;
        DefaultBoolean visibility = DefaultBoolean.Default;

        public Legend() { Border = Own(new LegendBorder()); }

        public LegendAlignmentHorizontal AlignmentHorizontal { get => alignmentHorizontal; set { alignmentHorizontal = value; Changed(); } }
        public LegendAlignmentVertical AlignmentVertical { get => alignmentVertical; set { alignmentVertical = value; Changed(); } }
        public LegendDirection Direction { get => direction; set { direction = value; Changed(); } }
        /// <summary>
        /// Setting MarkerMode only stores the value in this stub and repaints nothing, unlike the
        /// other legend setters here; DevExpress updates the legend when it changes.
        /// </summary>
        public LegendMarkerMode MarkerMode { get; set; }
        public DefaultBoolean Visibility { get => visibility; set { visibility = value; Changed(); } }
        public LegendBorder Border { get; }
    }

    public class AxisTitle : ChartElement
    {
        string? text;
        DefaultBoolean visibility = DefaultBoolean.Default;
        public int MaxLineCount { get; set; }
        public string? Text { get => text; set { text = value; Changed(); } }
        public DefaultBoolean Visibility { get => visibility; set { visibility = value; Changed(); } }
    }

    public class Tickmarks : ChartElement
    {
        bool minorVisible = true;
        public bool MinorVisible { get => minorVisible; set { minorVisible = value; Changed(); } }
    }

    public class WholeAxisRange : ChartElement
    {
        bool alwaysShowZeroLevel = true;
        public bool AlwaysShowZeroLevel { get => alwaysShowZeroLevel; set { alwaysShowZeroLevel = value; Changed(); } }
    }

    public class Axis : ChartElement
    {
        DefaultBoolean visibility = DefaultBoolean.Default;
        bool logarithmic;
        int minorCount = 2;

        internal Axis(bool isX)
        {
            IsX = isX;
            Title = Own(new AxisTitle());
            Tickmarks = Own(new Tickmarks());
            WholeRange = Own(new WholeAxisRange { AlwaysShowZeroLevel = !isX });
        }

        internal bool IsX { get; }
        public AxisTitle Title { get; }
        public Tickmarks Tickmarks { get; }
        public WholeAxisRange WholeRange { get; }
        public string? VisibleInPanesSerializable { get; set; }
        public int MinorCount { get => minorCount; set { minorCount = value; Changed(); } }
        public DefaultBoolean Visibility { get => visibility; set { visibility = value; Changed(); } }
        public bool Logarithmic { get => logarithmic; set { logarithmic = value; Changed(); } }
    }

    /// <summary>The plotting area of a diagram.</summary>
    public class XYDiagramPane : ChartElement
    {
        /// <summary>The pane's bounds in the chart's client coordinates, as of the last paint.</summary>
        public Rectangle GetBounds() => RootChart?.PlotBounds ?? Rectangle.Empty;
    }

    public abstract class Diagram : InitializableChartElement { }

    public class XYDiagram : Diagram
    {
        public XYDiagram()
        {
            AxisX = Own(new Axis(true));
            AxisY = Own(new Axis(false));
            DefaultPane = Own(new XYDiagramPane());
        }

        public Axis AxisX { get; }
        public Axis AxisY { get; }
        public XYDiagramPane DefaultPane { get; }
    }

    public class FillStyle : ChartElement
    {
        public FillMode FillMode { get; set; }
    }

    public abstract class Indicator : InitializableChartElement
    {
        public string? Name { get; set; }
        public Color Color { get; set; }
    }

    /// <summary>The least-squares line through a series' points.</summary>
    public class RegressionLine : Indicator { }

    public class IndicatorCollection : Collection<Indicator>
    {
        public void AddRange(Indicator[] indicators) { foreach (var i in indicators) Add(i); }
    }

    public abstract class SeriesViewBase : InitializableChartElement { }

    public class PointSeriesView : SeriesViewBase
    {
        public IndicatorCollection Indicators { get; } = new IndicatorCollection();
    }

    public class LineSeriesView : SeriesViewBase { }

    public class SideBySideBarSeriesView : SeriesViewBase
    {
        public SideBySideBarSeriesView() { FillStyle = Own(new FillStyle()); }

        public double BarWidth { get; set; } = 0.6;
        public bool ColorEach { get; set; }
        public FillStyle FillStyle { get; }
    }

    /// <summary>One point: a numeric or text argument and its values.</summary>
    public class SeriesPoint
    {
        public SeriesPoint(double argument, double[] values)
        {
            NumericalArgument = argument;
            Values = values;
        }

        public SeriesPoint(string argument, params double[] values)
        {
            Argument = argument;
            Values = values;
        }

        /// <summary>The text argument (null when the argument is numeric).</summary>
        internal string? Argument { get; }
        public double NumericalArgument { get; }
        public double[] Values { get; }
        public object? Tag { get; set; }
        public Color Color { get; set; }

        internal bool IsQualitative => Argument != null;
        internal string ArgumentText => Argument ?? NumericalArgument.ToString();
    }

    public class SeriesPointCollection : Collection<SeriesPoint>
    {
        readonly Series series;
        int updates;

        internal SeriesPointCollection(Series series) { this.series = series; }

        public void BeginUpdate() => updates++;

        public void EndUpdate()
        {
            if (updates > 0) updates--;
            if (updates == 0) series.Changed();
        }

        public void AddRange(SeriesPoint[] points)
        {
            BeginUpdate();
            foreach (var p in points) Add(p);
            EndUpdate();
        }

        /// <summary>Adds a point with a text argument and a single value.</summary>
        public void AddPoint(string argument, double value) => Add(new SeriesPoint(argument, value));

        protected override void InsertItem(int index, SeriesPoint item) { base.InsertItem(index, item); if (updates == 0) series.Changed(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); if (updates == 0) series.Changed(); }
        protected override void ClearItems() { base.ClearItems(); if (updates == 0) series.Changed(); }
        protected override void SetItem(int index, SeriesPoint item) { base.SetItem(index, item); if (updates == 0) series.Changed(); }
    }

    public class Series : InitializableChartElement
    {
        SeriesViewBase view;
        string? name;

        public Series()
        {
            Points = new SeriesPointCollection(this);
            view = Own(new PointSeriesView());
        }

        public Series(string name, ViewType viewType) : this()
        {
            Name = name;
            View = viewType switch
            {
                ViewType.Line => new LineSeriesView(),
                ViewType.Bar => new SideBySideBarSeriesView(),
                _ => new PointSeriesView()
            };
        }

        public string? Name { get => name; set { name = value; Changed(); } }

        public SeriesViewBase View
        {
            get => view;
            set { view = Own(value ?? throw new ArgumentNullException(nameof(value))); Changed(); }
        }

        public SeriesPointCollection Points { get; }
        public ScaleType ArgumentScaleType { get; set; }

        /// <summary>The text shown for the point under the mouse: {A} argument, {V} or {V:format} value, {S} series name.</summary>
        public string? CrosshairLabelPattern { get; set; }
    }

    public class SeriesCollection : Collection<Series>
    {
        readonly ChartControl chart;

        internal SeriesCollection(ChartControl chart) { this.chart = chart; }

        protected override void InsertItem(int index, Series item) { item.Chart = chart; base.InsertItem(index, item); chart.Invalidate(); }
        protected override void SetItem(int index, Series item) { item.Chart = chart; base.SetItem(index, item); chart.Invalidate(); }
        protected override void RemoveItem(int index) { this[index].Chart = null; base.RemoveItem(index); chart.Invalidate(); }
        protected override void ClearItems() { foreach (var s in this) s.Chart = null; base.ClearItems(); chart.Invalidate(); }
    }

    /// <summary>What lies at a point of a chart.</summary>
    public class ChartHitInfo
    {
        internal ChartHitInfo(Series? series, SeriesPoint? point) { Series = series; SeriesPoint = point; }

        public bool InSeriesPoint => SeriesPoint != null;
        public SeriesPoint? SeriesPoint { get; }
        internal Series? Series { get; }
    }
}
