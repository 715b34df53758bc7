// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
using System.ComponentModel;
using System.Drawing.Drawing2D;
using DevExpress.Map;
using DevExpress.Utils;

namespace DevExpress.XtraMap
{
    /// <summary>
    /// A map on a spherical Mercator projection (256 pixel tiles, the world is 256·2^zoom pixels
    /// wide). Image layers draw their tile source (or a plain background with a graticule when the
    /// tiles would come from the network), vector layers draw their items in the colours the
    /// DrawMapItem handlers give. Dragging pans, the wheel zooms about the mouse, a click on an
    /// item raises MapItemClick, the item under the mouse is drawn highlighted.
    /// </summary>
    public class MapControl : Control, ISupportInitialize
    {
        const double TileSize = 256;
        static readonly Color Background = Color.FromArgb(242, 239, 233);

        double centerLat, centerLon;
        double zoomLevel = 1;
        int renderSuspended;
        bool loaded;
        Point? dragStart;
        Point lastDrag;
        bool dragged;
        MapItem? highlighted;
        ToolTipController? toolTipController;

        public MapControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            BackColor = Background;
            Layers = new LayerCollection(this);
            Overlays = new MapOverlayCollection(this);
        }

        public LayerCollection Layers { get; }
        public MapOverlayCollection Overlays { get; }
        public MapCoordinateSystem CoordinateSystem { get; } = new GeoMapCoordinateSystem();
        public NavigationPanelOptions NavigationPanelOptions { get; } = new NavigationPanelOptions();
        public SearchPanelOptions SearchPanelOptions { get; } = new SearchPanelOptions();
        public ElementSelectionMode SelectionMode { get; set; } = ElementSelectionMode.Single;
        public bool EnableRotation { get; set; }
        internal double MinZoomLevel { get; set; } = 1;
        public double MaxZoomLevel { get; set; } = 20;
        public bool IsDesignMode => DesignMode;

        public CoordPoint CenterPoint
        {
            get => new GeoPoint(centerLat, centerLon);
            set => SetCenterPoint(value, false);
        }

        public double ZoomLevel
        {
            get => zoomLevel;
            set
            {
                double z = Math.Max(MinZoomLevel, Math.Min(MaxZoomLevel, value));
                if (z == zoomLevel) return;
                zoomLevel = z;
                OnViewportChanged();
            }
        }

        public ToolTipController? ToolTipController
        {
            get => toolTipController;
            set
            {
                toolTipController?.Detach(this);
                toolTipController = value;
                value?.Attach(this, p => HitItem(p));
            }
        }

        public event EventHandler<DrawMapItemEventArgs>? DrawMapItem;
        public event EventHandler<MapItemClickEventArgs>? MapItemClick;

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() => Invalidate();

        /// <summary>Runs once the map is ready (its handle is created).</summary>
        protected virtual void OnLoadComplete() { }

        /// <summary>
        /// The animated argument is ignored here: the centre jumps at once and only one viewport
        /// change is raised, whereas DevExpress animates the move when it is true.
        /// </summary>
        public void SetCenterPoint(CoordPoint point, bool animated)
        {
            centerLat = ClampLat(point.GetY());
            centerLon = point.GetX();
            OnViewportChanged();
        }

        /// <summary>
        /// The animated argument is ignored in this stub, unlike DevExpress, which animates the
        /// zoom when it is true.
        /// </summary>
        public void Zoom(double zoomLevel, bool animated) => ZoomLevel = zoomLevel;

        /// <summary>Centres the map on the region and picks the largest zoom that shows it with <paramref name="paddingFactor"/> of room.</summary>
        public void ZoomToRegion(CoordPoint pointA, CoordPoint pointB, double paddingFactor, bool animated)
        {
            // As in SetCenterPoint and Zoom, the animated argument has no effect here, unlike
            // DevExpress, where the change can be animated.
            var a = Project(pointA.GetY(), pointA.GetX(), 0);
            var b = Project(pointB.GetY(), pointB.GetX(), 0);
            double w = Math.Abs(a.X - b.X) * (1 + paddingFactor), h = Math.Abs(a.Y - b.Y) * (1 + paddingFactor);
            var size = ClientSize;
            double z = MaxZoomLevel;
            if (w > 0 || h > 0)
            {
                double fit = Math.Min(w > 0 ? Math.Max(1, size.Width) / w : double.MaxValue, h > 0 ? Math.Max(1, size.Height) / h : double.MaxValue);
                z = Math.Log(fit, 2);
            }
            zoomLevel = Math.Max(MinZoomLevel, Math.Min(MaxZoomLevel, z));
            var center = Unproject((a.X + b.X) / 2, (a.Y + b.Y) / 2, 0);
            centerLat = center.Latitude;
            centerLon = center.Longitude;
            OnViewportChanged();
        }

        /// <summary>The geographic point shown at <paramref name="point"/> (client coordinates).</summary>
        public CoordPoint ScreenPointToCoordPoint(Point point)
        {
            var (cx, cy) = Project(centerLat, centerLon, zoomLevel);
            var size = ClientSize;
            return Unproject(cx + point.X - size.Width / 2.0, cy + point.Y - size.Height / 2.0, zoomLevel);
        }

        internal PointF CoordPointToScreenPoint(double lat, double lon)
        {
            var (cx, cy) = Project(centerLat, centerLon, zoomLevel);
            var (x, y) = Project(lat, lon, zoomLevel);
            var size = ClientSize;
            return new PointF((float)(x - cx + size.Width / 2.0), (float)(y - cy + size.Height / 2.0));
        }

        public MapHitInfo CalcHitInfo(Point point) => new MapHitInfo(HitItem(point));

        public void SuspendRender() => renderSuspended++;

        public void ResumeRender()
        {
            if (renderSuspended > 0) renderSuspended--;
            if (renderSuspended == 0) Invalidate();
        }

        #region projection

        static double ClampLat(double lat) => Math.Max(-85.05112878, Math.Min(85.05112878, lat));

        static (double X, double Y) Project(double lat, double lon, double zoom)
        {
            double world = TileSize * Math.Pow(2, zoom);
            double sin = Math.Sin(ClampLat(lat) * Math.PI / 180);
            return ((lon + 180) / 360 * world, (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * world);
        }

        static GeoPoint Unproject(double x, double y, double zoom)
        {
            double world = TileSize * Math.Pow(2, zoom);
            double lon = x / world * 360 - 180;
            double n = Math.PI - 2 * Math.PI * y / world;
            double lat = 180 / Math.PI * Math.Atan(Math.Sinh(n));
            return new GeoPoint(lat, lon);
        }

        #endregion

        #region mouse

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!loaded)
            {
                loaded = true;
                OnLoadComplete();
            }
            OnViewportChanged();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (IsHandleCreated) OnViewportChanged();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            dragStart = e.Location;
            lastDrag = e.Location;
            dragged = false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragStart is Point start && e.Button == MouseButtons.Left)
            {
                if (!dragged && Math.Abs(e.X - start.X) + Math.Abs(e.Y - start.Y) > 3) dragged = true;
                if (dragged)
                {
                    var (cx, cy) = Project(centerLat, centerLon, zoomLevel);
                    var c = Unproject(cx - (e.X - lastDrag.X), cy - (e.Y - lastDrag.Y), zoomLevel);
                    centerLat = ClampLat(c.Latitude);
                    centerLon = c.Longitude;
                    lastDrag = e.Location;
                    OnViewportChanged();
                }
                return;
            }
            var item = HitItem(e.Location);
            if (!ReferenceEquals(item, highlighted)) { highlighted = item; Invalidate(); }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            bool click = dragStart != null && !dragged;
            dragStart = null;
            dragged = false;
            if (click && HitItem(e.Location) is MapItem item)
                MapItemClick?.Invoke(this, new MapItemClickEventArgs(item, e));
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (highlighted != null) { highlighted = null; Invalidate(); }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // The point under the mouse stays where it is.
            var anchor = ScreenPointToCoordPoint(e.Location);
            double z = Math.Max(MinZoomLevel, Math.Min(MaxZoomLevel, Math.Round(zoomLevel) + Math.Sign(e.Delta)));
            if (z == zoomLevel) return;
            zoomLevel = z;
            var (ax, ay) = Project(anchor.GetY(), anchor.GetX(), zoomLevel);
            var size = ClientSize;
            var c = Unproject(ax - (e.X - size.Width / 2.0), ay - (e.Y - size.Height / 2.0), zoomLevel);
            centerLat = ClampLat(c.Latitude);
            centerLon = c.Longitude;
            OnViewportChanged();
        }

        void OnViewportChanged()
        {
            Invalidate();
            var size = ClientSize;
            var args = new ViewportChangedEventArgs(ScreenPointToCoordPoint(Point.Empty), ScreenPointToCoordPoint(new Point(size.Width, size.Height)), zoomLevel);
            foreach (var layer in Layers.ToList()) layer.RaiseViewportChanged(args);
        }

        /// <summary>The topmost visible item at <paramref name="pt"/>: pushpins first, then shapes from the top layer down.</summary>
        MapItem? HitItem(Point pt)
        {
            var layers = Layers.OfType<VectorItemsLayer>().Where(l => l.Visible && l.Data != null).Reverse().ToList();
            foreach (var layer in layers)
                foreach (var pin in layer.Data!.Items.OfType<MapPushpin>().Reverse())
                    if (pin.Visible && PinBounds(pin).Contains(pt)) return pin;
            foreach (var layer in layers)
                foreach (var item in layer.Data!.Items.Reverse())
                {
                    if (!item.Visible || item is MapPushpin) continue;
                    if (item is MapPath mp && !ScreenBounds(mp).Contains(pt)) continue;
                    using var path = BuildPath(item);
                    if (path != null && path.IsVisible(pt)) return item;
                }
            return null;
        }

        #endregion

        #region drawing

        RectangleF PinBounds(MapPushpin pin)
        {
            var p = CoordPointToScreenPoint(pin.Location.GetY(), pin.Location.GetX());
            return new RectangleF(p.X - 7, p.Y - 18, 14, 20);
        }

        GraphicsPath? BuildPath(MapItem item)
        {
            switch (item)
            {
                case MapPath mp:
                {
                    if (!IsInView(mp)) return null;
                    var path = new GraphicsPath(FillMode.Alternate);
                    foreach (var seg in mp.Segments)
                    {
                        AddRing(path, seg.Points);
                        foreach (var hole in seg.InnerBoundaries) AddRing(path, hole.Points);
                    }
                    return path;
                }
                case MapSizedShape shape:
                {
                    var b = shape.GetBounds();
                    var lt = CoordPointToScreenPoint(b.Top, b.Left);
                    var rb = CoordPointToScreenPoint(b.Bottom, b.Right);
                    var r = RectangleF.FromLTRB(Math.Min(lt.X, rb.X), Math.Min(lt.Y, rb.Y), Math.Max(lt.X, rb.X), Math.Max(lt.Y, rb.Y));
                    var path = new GraphicsPath();
                    if (r.Width < 0.5f && r.Height < 0.5f) return path;
                    if (shape is MapEllipse) path.AddEllipse(r); else path.AddRectangle(r);
                    return path;
                }
                default:
                    return null;
            }
        }

        void AddRing(GraphicsPath path, List<GeoPoint> ring)
        {
            if (ring.Count < 2) return;
            var pts = new PointF[ring.Count];
            for (int i = 0; i < ring.Count; i++) pts[i] = CoordPointToScreenPoint(ring[i].Latitude, ring[i].Longitude);
            path.AddPolygon(pts);
        }

        /// <summary>The path's extent on screen, or empty when it has no points.</summary>
        RectangleF ScreenBounds(MapPath mp)
        {
            if (mp.GeoBounds is not { } bounds) return RectangleF.Empty;
            var (minLat, maxLat, minLon, maxLon) = bounds;
            var a = CoordPointToScreenPoint(maxLat, minLon);
            var b = CoordPointToScreenPoint(minLat, maxLon);
            return RectangleF.FromLTRB(a.X, a.Y, b.X + 1, b.Y + 1);
        }

        bool IsInView(MapPath mp) => ScreenBounds(mp).IntersectsWith(ClientRectangle);

        /// <summary>
        /// Only layers and overlays are painted here. The navigation panel is never drawn, whatever
        /// NavigationPanelOptions holds, whereas DevExpress shows it by default.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            g.Clear(Background);
            if (renderSuspended > 0) return;
            foreach (var layer in Layers.ToList())
            {
                if (!layer.Visible) continue;
                if (layer is ImageLayer image) DrawImageLayer(g, image);
                else if (layer is VectorItemsLayer vector) DrawVectorLayer(g, vector);
            }
            foreach (var overlay in Overlays.ToList()) if (overlay.Visible) DrawOverlay(g, overlay);
            base.OnPaint(e);
        }

        void DrawImageLayer(Graphics g, ImageLayer layer)
        {
            if (layer.DataProvider is ImageTileDataProvider { TileSource: IImageTileSource source })
            {
                int level = (int)Math.Floor(zoomLevel);
                double scale = Math.Pow(2, zoomLevel - level), tile = TileSize * scale;
                var (cx, cy) = Project(centerLat, centerLon, zoomLevel);
                var size = ClientSize;
                double originX = cx - size.Width / 2.0, originY = cy - size.Height / 2.0;
                int count = 1 << Math.Max(0, level);
                for (int ty = (int)Math.Floor(originY / tile); ty * tile < originY + size.Height; ty++)
                {
                    if (ty < 0 || ty >= count) continue;
                    for (int tx = (int)Math.Floor(originX / tile); tx * tile < originX + size.Width; tx++)
                    {
                        var img = source.GetImage(((tx % count) + count) % count, ty, level, new Size(256, 256));
                        if (img != null) g.DrawImage(img, (float)(tx * tile - originX), (float)(ty * tile - originY), (float)tile + 1, (float)tile + 1);
                        if (img != null && source.CanDisposeSourceImage) img.Dispose();
                    }
                }
                return;
            }
            // Online tiles are not fetched: plain background and a graticule.
            using var pen = new Pen(Color.FromArgb(60, 170, 170, 170));
            double step = zoomLevel < 3 ? 30 : zoomLevel < 5 ? 10 : zoomLevel < 7 ? 5 : zoomLevel < 9 ? 1 : zoomLevel < 12 ? 0.25 : 0.05;
            var tl = ScreenPointToCoordPoint(Point.Empty);
            var br = ScreenPointToCoordPoint(new Point(ClientSize.Width, ClientSize.Height));
            for (double lon = Math.Floor(tl.GetX() / step) * step; lon <= br.GetX(); lon += step)
            {
                var p = CoordPointToScreenPoint(0, lon);
                g.DrawLine(pen, p.X, 0, p.X, ClientSize.Height);
            }
            for (double lat = Math.Floor(br.GetY() / step) * step; lat <= tl.GetY(); lat += step)
            {
                var p = CoordPointToScreenPoint(lat, 0);
                g.DrawLine(pen, 0, p.Y, ClientSize.Width, p.Y);
            }
        }

        void DrawVectorLayer(Graphics g, VectorItemsLayer layer)
        {
            var items = layer.Data?.Items.ToList();
            if (items == null) return;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            foreach (var item in items)
            {
                if (!item.Visible) continue;
                bool hot = ReferenceEquals(item, highlighted);
                var shape = item as MapShape;
                Color fill = shape == null ? Color.Empty : hot && !shape.HighlightedFill.IsEmpty ? shape.HighlightedFill : shape.Fill;
                Color stroke = shape == null ? Color.Empty : hot && !shape.HighlightedStroke.IsEmpty ? shape.HighlightedStroke : shape.Stroke;
                if (item is MapPushpin)
                {
                    if (fill.IsEmpty) fill = Color.FromArgb(220, 231, 76, 60);
                    if (stroke.IsEmpty) stroke = Color.White;
                }
                else if (item is MapSizedShape && stroke.IsEmpty) stroke = Color.Black;
                var args = new DrawMapItemEventArgs(item, hot, fill, stroke, shape?.StrokeWidth ?? 1);
                DrawMapItem?.Invoke(this, args);

                if (item is MapPushpin pin)
                {
                    var r = PinBounds(pin);
                    using var brush = new SolidBrush(args.Fill);
                    using var pen = new Pen(args.Stroke, 1.5f);
                    var head = new RectangleF(r.X, r.Y, r.Width, r.Width);
                    g.FillPolygon(brush, new[] { new PointF(r.X + 1, r.Y + r.Width / 2 + 2), new PointF(r.X + r.Width - 1, r.Y + r.Width / 2 + 2), new PointF(r.X + r.Width / 2, r.Bottom) });
                    g.FillEllipse(brush, head);
                    g.DrawEllipse(pen, head);
                    if (!string.IsNullOrEmpty(pin.Text))
                        g.DrawString(pin.Text, Font, Brushes.Black, r.Right + 2, r.Y);
                    continue;
                }
                using var path = BuildPath(item);
                if (path == null) continue;
                if (args.Fill.A > 0) { using var brush = new SolidBrush(args.Fill); g.FillPath(brush, path); }
                if (args.Stroke.A > 0 && args.StrokeWidth > 0) { using var pen = new Pen(args.Stroke, args.StrokeWidth); g.DrawPath(pen, path); }
            }
        }

        void DrawOverlay(Graphics g, MapOverlay overlay)
        {
            var texts = overlay.Items.OfType<MapOverlayTextItem>().Where(t => !string.IsNullOrEmpty(t.Text)).ToList();
            if (texts.Count == 0) return;
            var sizes = texts.Select(t => g.MeasureString(t.Text, t.TextStyle.Font ?? Font)).ToList();
            float w = sizes.Max(s => s.Width) + overlay.Padding.Horizontal, h = sizes.Sum(s => s.Height) + overlay.Padding.Vertical;
            var client = ClientRectangle;
            float x = overlay.Alignment switch
            {
                ContentAlignment.TopRight or ContentAlignment.MiddleRight or ContentAlignment.BottomRight => client.Right - overlay.Margin.Right - w,
                ContentAlignment.TopCenter or ContentAlignment.MiddleCenter or ContentAlignment.BottomCenter => client.Left + (client.Width - w) / 2,
                _ => client.Left + overlay.Margin.Left
            };
            float y = overlay.Alignment switch
            {
                ContentAlignment.BottomLeft or ContentAlignment.BottomCenter or ContentAlignment.BottomRight => client.Bottom - overlay.Margin.Bottom - h,
                ContentAlignment.MiddleLeft or ContentAlignment.MiddleCenter or ContentAlignment.MiddleRight => client.Top + (client.Height - h) / 2,
                _ => client.Top + overlay.Margin.Top
            };
            if (overlay.BackgroundStyle.Fill.A > 0) { using var b = new SolidBrush(overlay.BackgroundStyle.Fill); g.FillRectangle(b, x, y, w, h); }
            float ty = y + overlay.Padding.Top;
            for (int i = 0; i < texts.Count; i++)
            {
                var t = texts[i];
                if (t.BackgroundStyle.Fill.A > 0) { using var b = new SolidBrush(t.BackgroundStyle.Fill); g.FillRectangle(b, x, ty, w, sizes[i].Height); }
                using var brush = new SolidBrush(t.TextStyle.TextColor.IsEmpty ? Color.Black : t.TextStyle.TextColor);
                g.DrawString(t.Text, t.TextStyle.Font ?? Font, brush, x + overlay.Padding.Left, ty);
                ty += sizes[i].Height;
            }
        }

        #endregion
    }
}
