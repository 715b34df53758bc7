// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.Collections.ObjectModel;
using DevExpress.Map;
using DevExpress.Utils;

namespace DevExpress.Map
{
    /// <summary>A point of a map's coordinate space: X is the longitude, Y the latitude.</summary>
    public abstract class CoordPoint
    {
        public abstract double GetX();
        public abstract double GetY();
    }

    /// <summary>A coordinate rectangle: Left/Right are longitudes, Top/Bottom latitudes (Top is north).</summary>
    public class MapBounds
    {
        public MapBounds(double left, double top, double right, double bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
    }
}

namespace DevExpress.XtraMap
{
    /// <summary>A geographic point; the constructor takes the latitude first.</summary>
    public class GeoPoint : CoordPoint
    {
        public GeoPoint(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Latitude and Longitude are internal in this stub, while DevExpress's GeoPoint exposes
        /// them as public read-write properties, so code outside this stub can read a point here
        /// only through GetY and GetX.
        /// </summary>
        internal double Latitude { get; }
        internal double Longitude { get; }
        public override double GetX() => Longitude;
        public override double GetY() => Latitude;
        public override string ToString() => $"({Latitude}, {Longitude})";
    }

    public abstract class MapCoordinateSystem { }

    /// <summary>Latitude/longitude on a spherical Mercator projection.</summary>
    public class GeoMapCoordinateSystem : MapCoordinateSystem
    {
        internal const double KmPerDegree = 111.32;

        /// <summary>The longitude span of <paramref name="km"/> at latitude <paramref name="lat"/>.</summary>
        internal static double LonDegrees(double km, double lat) => km / (KmPerDegree * Math.Max(1e-6, Math.Cos(lat * Math.PI / 180)));
        internal static double LatDegrees(double km) => km / KmPerDegree;
        internal static double LonKm(double degrees, double lat) => degrees * KmPerDegree * Math.Max(1e-6, Math.Cos(lat * Math.PI / 180));
        internal static double LatKm(double degrees) => degrees * KmPerDegree;
    }

    public enum ElementSelectionMode { None, Single, Multiple, Extended }

    #region map items

    public abstract class MapItem
    {
        bool visible = true;
        internal VectorItemsLayer? Layer { get; set; }
        public object? Tag { get; set; }
        public bool Visible { get => visible; set { visible = value; Changed(); } }
        internal void Changed() => Layer?.Map?.Invalidate();
    }

    /// <summary>An item with fill and outline colours; DrawMapItem may change them per draw.</summary>
    public abstract class MapShape : MapItem
    {
        public Color Fill { get; set; }
        public Color HighlightedFill { get; set; }
        public Color SelectedFill { get; set; }
        public Color Stroke { get; set; }
        public Color HighlightedStroke { get; set; }
        public Color SelectedStroke { get; set; }
        public int StrokeWidth { get; set; } = 1;
    }

    public class InnerBoundary
    {
        public List<GeoPoint> Points { get; } = new List<GeoPoint>();
    }

    public class MapPathSegment
    {
        public List<GeoPoint> Points { get; } = new List<GeoPoint>();
        public List<InnerBoundary> InnerBoundaries { get; } = new List<InnerBoundary>();
    }

    /// <summary>A polygon item: one or more outer rings, each with holes.</summary>
    public class MapPath : MapShape
    {
        (double minLat, double maxLat, double minLon, double maxLon)? geoBounds;

        public List<MapPathSegment> Segments { get; } = new List<MapPathSegment>();

        /// <summary>The outer rings' extent, worked out once (a path's points are set before it is shown).</summary>
        internal (double minLat, double maxLat, double minLon, double maxLon)? GeoBounds
        {
            get
            {
                if (geoBounds == null)
                {
                    double minLat = double.MaxValue, maxLat = double.MinValue, minLon = double.MaxValue, maxLon = double.MinValue;
                    foreach (var seg in Segments)
                        foreach (var p in seg.Points)
                        {
                            if (p.Latitude < minLat) minLat = p.Latitude;
                            if (p.Latitude > maxLat) maxLat = p.Latitude;
                            if (p.Longitude < minLon) minLon = p.Longitude;
                            if (p.Longitude > maxLon) maxLon = p.Longitude;
                        }
                    if (minLat > maxLat) return null;
                    geoBounds = (minLat, maxLat, minLon, maxLon);
                }
                return geoBounds;
            }
        }
    }

    /// <summary>A marker at a point with a caption.</summary>
    public class MapPushpin : MapShape
    {
        CoordPoint location = new GeoPoint(0, 0);
        string? text;
        public CoordPoint Location { get => location; set { location = value; Changed(); } }
        public string? Text { get => text; set { text = value; Changed(); } }
    }

    /// <summary>A shape placed by its north-west corner and sized in kilometres.</summary>
    public abstract class MapSizedShape : MapShape
    {
        CoordPoint location = new GeoPoint(0, 0);
        double width, height;
        public CoordPoint Location { get => location; set { location = value; Changed(); } }
        public double Width { get => width; set { width = value; Changed(); } }
        public double Height { get => height; set { height = value; Changed(); } }

        /// <summary>The shape's extent: Location is its top-left; the width is measured at its middle latitude.</summary>
        public MapBounds GetBounds()
        {
            double top = Location.GetY(), bottom = top - GeoMapCoordinateSystem.LatDegrees(Height);
            double left = Location.GetX(), right = left + GeoMapCoordinateSystem.LonDegrees(Width, (top + bottom) / 2);
            return new MapBounds(left, top, right, bottom);
        }

        internal void SetFromCorners(CoordPoint leftTop, CoordPoint rightBottom)
        {
            location = new GeoPoint(leftTop.GetY(), leftTop.GetX());
            height = GeoMapCoordinateSystem.LatKm(leftTop.GetY() - rightBottom.GetY());
            width = GeoMapCoordinateSystem.LonKm(rightBottom.GetX() - leftTop.GetX(), (leftTop.GetY() + rightBottom.GetY()) / 2);
        }
    }

    public class MapEllipse : MapSizedShape
    {
        /// <summary>An ellipse of <paramref name="width"/> by <paramref name="height"/> km centred at <paramref name="center"/>.</summary>
        public static MapEllipse CreateByCenter(MapCoordinateSystem coordinateSystem, CoordPoint center, double width, double height)
        {
            double dLat = GeoMapCoordinateSystem.LatDegrees(height) / 2, dLon = GeoMapCoordinateSystem.LonDegrees(width, center.GetY()) / 2;
            var e = new MapEllipse();
            e.SetFromCorners(new GeoPoint(center.GetY() + dLat, center.GetX() - dLon), new GeoPoint(center.GetY() - dLat, center.GetX() + dLon));
            return e;
        }
    }

    public class MapRectangle : MapSizedShape
    {
        public static MapRectangle FromLeftTopRightBottom(MapCoordinateSystem coordinateSystem, CoordPoint leftTop, CoordPoint rightBottom)
        {
            var r = new MapRectangle();
            r.SetFromCorners(leftTop, rightBottom);
            return r;
        }
    }

    public class MapItemCollection : Collection<MapItem>
    {
        readonly MapItemStorage storage;
        int updates;

        internal MapItemCollection(MapItemStorage storage) { this.storage = storage; }

        public void BeginUpdate() => updates++;

        public void EndUpdate()
        {
            if (updates > 0) updates--;
            if (updates == 0) storage.Changed();
        }

        public void AddRange(IEnumerable<MapItem> items)
        {
            BeginUpdate();
            foreach (var item in items) Add(item);
            EndUpdate();
        }

        /// <summary>Removes every item that <paramref name="match"/> accepts.</summary>
        public int Remove(Predicate<MapItem> match)
        {
            BeginUpdate();
            int removed = 0;
            for (int i = Count - 1; i >= 0; i--)
                if (match(this[i])) { RemoveAt(i); removed++; }
            EndUpdate();
            return removed;
        }

        protected override void InsertItem(int index, MapItem item) { item.Layer = storage.Layer; base.InsertItem(index, item); if (updates == 0) storage.Changed(); }
        protected override void SetItem(int index, MapItem item) { item.Layer = storage.Layer; base.SetItem(index, item); if (updates == 0) storage.Changed(); }
        protected override void RemoveItem(int index) { this[index].Layer = null; base.RemoveItem(index); if (updates == 0) storage.Changed(); }
        protected override void ClearItems() { foreach (var i in this) i.Layer = null; base.ClearItems(); if (updates == 0) storage.Changed(); }
    }

    /// <summary>The items a vector layer shows.</summary>
    public class MapItemStorage
    {
        VectorItemsLayer? layer;

        public MapItemStorage() { Items = new MapItemCollection(this); }

        public MapItemCollection Items { get; }

        internal VectorItemsLayer? Layer
        {
            get => layer;
            set { layer = value; foreach (var item in Items) item.Layer = value; }
        }

        internal void Changed() => layer?.Map?.Invalidate();
    }

    #endregion

    #region colorizer

    /// <summary>An item a colorizer colours.</summary>
    public interface IColorizerElement { }

    /// <summary>Colours a vector layer's items; OnColorizerChanged repaints the layer.</summary>
    public abstract class MapColorizer
    {
        internal VectorItemsLayer? Layer { get; set; }

        public abstract void ColorizeElement(IColorizerElement element);

        protected void OnColorizerChanged() => Layer?.Map?.Invalidate();
    }

    #endregion

    #region layers and providers

    public class ViewportChangedEventArgs : EventArgs
    {
        internal ViewportChangedEventArgs(CoordPoint topLeft, CoordPoint bottomRight, double zoomLevel)
        {
            TopLeft = topLeft; BottomRight = bottomRight; ZoomLevel = zoomLevel;
        }

        /// <summary>
        /// TopLeft, BottomRight and ZoomLevel are internal in this stub, while DevExpress exposes
        /// them as public properties of the viewport event arguments, so a ViewportChanged handler
        /// outside this stub cannot read them here.
        /// </summary>
        internal CoordPoint TopLeft { get; }
        internal CoordPoint BottomRight { get; }
        internal double ZoomLevel { get; }
    }

    public abstract class LayerBase
    {
        bool visible = true;
        internal MapControl? Map { get; set; }
        public string? Name { get; set; }
        public bool Visible { get => visible; set { visible = value; Map?.Invalidate(); } }

        public event EventHandler<ViewportChangedEventArgs>? ViewportChanged;

        internal void RaiseViewportChanged(ViewportChangedEventArgs e) => ViewportChanged?.Invoke(this, e);
    }

    public abstract class MapDataProviderBase { }

    /// <summary>Online tiles; nothing is fetched here, so the layer draws a plain background with a graticule.</summary>
    public class OpenStreetMapDataProvider : MapDataProviderBase
    {
        public string? TileUriTemplate { get; set; }
    }

    /// <summary>Source of tile images for an ImageTileDataProvider.</summary>
    public interface IImageTileSource
    {
        string Name { get; }
        bool CanDisposeSourceImage { get; }
        Image GetImage(int x, int y, int level, Size size);
    }

    public class ImageTileDataProvider : MapDataProviderBase
    {
        public IImageTileSource? TileSource { get; set; }
    }

    public class ImageLayer : LayerBase
    {
        public MapDataProviderBase? DataProvider { get; set; }
        public DefaultBoolean EnableAntialiasing { get; set; } = DefaultBoolean.Default;
    }

    public class VectorItemsLayer : LayerBase
    {
        MapItemStorage? data;
        MapColorizer? colorizer;

        public MapItemStorage? Data
        {
            get => data;
            set
            {
                if (data != null) data.Layer = null;
                data = value;
                if (data != null) data.Layer = this;
                Map?.Invalidate();
            }
        }

        public MapColorizer? Colorizer
        {
            get => colorizer;
            set
            {
                if (colorizer != null) colorizer.Layer = null;
                colorizer = value;
                if (colorizer != null) colorizer.Layer = this;
                Map?.Invalidate();
            }
        }
    }

    public class LayerCollection : Collection<LayerBase>
    {
        readonly MapControl map;
        internal LayerCollection(MapControl map) { this.map = map; }
        protected override void InsertItem(int index, LayerBase item) { item.Map = map; base.InsertItem(index, item); map.Invalidate(); }
        protected override void SetItem(int index, LayerBase item) { item.Map = map; base.SetItem(index, item); map.Invalidate(); }
        protected override void RemoveItem(int index) { this[index].Map = null; base.RemoveItem(index); map.Invalidate(); }
        protected override void ClearItems() { foreach (var l in this) l.Map = null; base.ClearItems(); map.Invalidate(); }
    }

    #endregion

    #region overlays

    public class BackgroundStyle
    {
        public Color Fill { get; set; }
    }

    public class TextStyle
    {
        public Font? Font { get; set; }
        public Color TextColor { get; set; }
    }

    public abstract class MapOverlayItemBase
    {
        public ContentAlignment Alignment { get; set; } = ContentAlignment.TopLeft;
        public BackgroundStyle BackgroundStyle { get; } = new BackgroundStyle();
        public BackgroundStyle HotTrackedStyle { get; } = new BackgroundStyle();
    }

    public class MapOverlayTextItem : MapOverlayItemBase
    {
        public string? Text { get; set; }
        public ContentAlignment TextAlignment { get; set; } = ContentAlignment.MiddleLeft;
        public TextStyle TextStyle { get; } = new TextStyle();
    }

    /// <summary>A box of text items drawn over the map at one of its corners.</summary>
    public class MapOverlay
    {
        bool visible = true;
        internal MapControl? Map { get; set; }
        public ContentAlignment Alignment { get; set; } = ContentAlignment.TopLeft;
        public BackgroundStyle BackgroundStyle { get; } = new BackgroundStyle { Fill = Color.FromArgb(220, Color.White) };
        public List<MapOverlayItemBase> Items { get; } = new List<MapOverlayItemBase>();
        public Padding Margin { get; set; } = new Padding(4);
        public Padding Padding { get; set; } = new Padding(4);
        public bool Visible { get => visible; set { visible = value; Map?.Invalidate(); } }
    }

    public class MapOverlayCollection : Collection<MapOverlay>
    {
        readonly MapControl map;
        internal MapOverlayCollection(MapControl map) { this.map = map; }
        protected override void InsertItem(int index, MapOverlay item) { item.Map = map; base.InsertItem(index, item); map.Invalidate(); }
        protected override void RemoveItem(int index) { this[index].Map = null; base.RemoveItem(index); map.Invalidate(); }
    }

    #endregion

    #region events and hit info

    public class DrawMapItemEventArgs : EventArgs
    {
        internal DrawMapItemEventArgs(MapItem item, bool isHighlighted, Color fill, Color stroke, int strokeWidth)
        {
            Item = item; IsHighlighted = isHighlighted; Fill = fill; Stroke = stroke; StrokeWidth = strokeWidth;
        }

        public MapItem Item { get; }
        public bool IsHighlighted { get; }
        public Color Fill { get; set; }
        public Color Stroke { get; set; }
        public int StrokeWidth { get; set; }
    }

    public class MapItemClickEventArgs : EventArgs
    {
        internal MapItemClickEventArgs(MapItem item, MouseEventArgs mouseArgs) { Item = item; MouseArgs = mouseArgs; }
        public MapItem Item { get; }
        public MouseEventArgs MouseArgs { get; }
    }

    /// <summary>What lies under a point of the map.</summary>
    public class MapHitInfo
    {
        internal MapHitInfo(MapItem? item) { Item = item; }
        internal MapItem? Item { get; }
        public bool InMapPushpin => Item is MapPushpin;
        public MapPushpin? MapPushpin => Item as MapPushpin;
        public MapPath? MapPath => Item as MapPath;
    }

    public class NavigationPanelOptions { public bool Visible { get; set; } = true; }
    public class SearchPanelOptions { public bool Visible { get; set; } = true; }

    #endregion
}
