using MiscUtils;
using System.Text;
using Search;

namespace Spatial {

    /// <summary>
    /// Static geometry helpers; coordinates are treated as x = longitude and y = latitude in
    /// degrees unless a method works in local meters.
    /// </summary>
    public static class SpatialUtils {

        const int TILE_SIZE = 256;

        /// <summary>
        /// Représentation en GeoJSON de la géographie
        /// </summary>
        /// <param name="geo">Géographie à représenter</param>
        /// <param name="asLine">S'il faut la représenter en tant que lignes</param>
        /// <param name="props">Liste de propriété à intégrer à la représentation</param>
        public static string ToGeoJSON(this IGeography geo, bool asLine=true, params object[] props) {            
            string GeoJsonProps() {
                return props.AsPairs()
                        .Aggregate(new StringBuilder("{"), (sb, pair) => sb.Append(sb.Length>1 ? "," : string.Empty)
                            .Append('"').Append(pair.Item1).Append("\":").Append(ToJsonValue(pair.Item2)), sb => sb.Append('}').ToString());
            }

            if (asLine) {

                var pointsSeq = geo.Areas.SelectMany(a => a.All);

                // Properties come in name/value pairs from props; numbers are written bare,
                // anything else is quoted through ToString with no escaping, and null becomes
                // null.
                var res = "{\"type\":\"Feature\",\"properties\":" + GeoJsonProps() + ",\"geometry\":{\"type\":\"MultiLineString\",\"coordinates\":["
                + pointsSeq.Aggregate(new StringBuilder(), (sb, p) => {

                    sb.Append(sb.Length > 0 ? "," : string.Empty).Append('[');

                    int n = 0;
                    // Each ring is written as its own line string; areas and holes are not kept
                    // apart in line mode.
                    p.Points(true).ForEach(pt => sb.Append(n++ > 0 ? "," : string.Empty).Append(FormattableString.Invariant($"[{pt.x:F6},{pt.y:F6}]")));

                    return sb.Append(']');

                }) + "]}}";
                return res;
            }

            else {

                int areaNum = 0;
                StringBuilder sb = new StringBuilder(@"{""type"":""Feature"",""properties"":" + GeoJsonProps() + @",""geometry"":{""type"":""MultiPolygon"",""coordinates"":[");
                foreach (var area in geo.Areas) {

                    sb.Append(areaNum++ > 0 ? "," : string.Empty).Append('[');

                    int polygonNum = 0; 
                    foreach (var polygon in area.All) {

                        sb.Append(polygonNum++ > 0 ? "," : string.Empty).Append('[');

                        int pointNum = 0;
                        var points = polygon.Points(true);
                        var sequence = points as IEnumerable<Point>;

                        // On inverse le sens d'enroulement pour l'aire extérieure (le GeoJSON veut que le contour soit dans le sens trigonométrique
                        if (geo.OuterClockwise) {
                            int c = points.Count;
                            sequence = Enumerable.Range(0, points.Count).Select(n => points[c - 1 - n]);
                        }
                        foreach (var pt in sequence) {
                            sb.Append(pointNum++ > 0 ? "," : string.Empty).Append(FormattableString.Invariant($"[{pt.x:F6},{pt.y:F6}]"));
                        }
                        sb.Append(']');
                    }
                    sb.Append(']');
                }
                var res = sb.Append("]}}").ToString();
                return res;
            }

        }

        /// <summary>
        /// Determines the relation between a shape and a rectangle
        /// </summary>
        /// <param name="g">Geography for which to determine the relation with the rectangle</param>
        /// <param name="r">Rectangle for which to determine the relation with the geography</param>
        public static ShapeRectRelation FindRelation(Geography g, Rectangle r) {

            if (g == null) throw new ArgumentNullException(nameof(g));

            bool mbrInRect (Rectangle rMBR) {
                return r.Contains(rMBR);
            }

            // Cheapest tests first: MBR overlap, MBR containment, then edge crossings; only when
            // no edge crosses can the rectangle be wholly inside, which its corners then decide.
            if (g.MBR.IntersectsWith(r)) {
                if (mbrInRect(g.MBR)) return ShapeRectRelation.ShapeInsideRect;
                else {
                    if (g.FindIntersections(r)) return ShapeRectRelation.Intersect;
                    else {
                        // All four corners must be inside the shape; corners alone are enough here
                        // because no shape edge crosses the rectangle.
                        if (r.Points(false).All(g.Contains)) return ShapeRectRelation.RectInsideShape;
                        else {
                            return ShapeRectRelation.None;
                        }
                    }
                }
            } 
            else return ShapeRectRelation.None;
            
        }

        public static ILine LineFromPointsArray(Point[] points) => new LineImpl(points);

        private class LineImpl : ILine {
            private readonly Point[] points;

            public LineImpl(Point[] points) {
                this.points = points ?? throw new ArgumentNullException(nameof(points));
            }

            public IReadOnlyList<Point> Points => points;
        }

        /// <summary>
        /// Swaps the byte order of a 32-bit value. Example: 0x11223344 becomes 0x44332211.
        /// </summary>
        internal static int Reverse(this int i) {

            var u = (uint) i;
            var b4 = u >> 24;
            var b3 = (u & 0xFF0000) >> 8;
            var b2 = (u & 0xFF00) << 8;
            var b1 = (u & 0xFF) << 24;
            return (int) (b1 | b2 | b3 | b4);

        }

        internal static uint Reverse(this uint ui) {

            var b4 = ui >> 24;
            var b3 = (ui & 0xFF0000) >> 8;
            var b2 = (ui & 0xFF00) << 8;
            var b1 = (ui & 0xFF) << 24;
            return b1 | b2 | b3 | b4;

        }

        /// <summary>
        /// Signed area by the shoelace formula over the closed ring from offset to offset + count;
        /// the sign gives the winding. Example: (0,0),(1,0),(1,1),(0,1) gives +1.
        /// </summary>
        public static double Square(this IReadOnlyList<Point> points, int offset=0, int count=-1) {

            // A negative count means up to the end of the list.
            if (count < 0) count = points.Count - offset;
            double s = 0;
            int low = offset, high = offset + count, j = high - 1;
            for (int i = low; i < high; j = i++) {
                s += points[j].x * points[i].y - points[j].y * points[i].x;
            }
            return (s / 2);

        }

        public static Rectangle CalcMBR(IEnumerable<Point> points) {

            double xMin=double.MaxValue, yMin=double.MaxValue, xMax=double.MinValue, yMax=double.MinValue;

            foreach (var p in points) {
                xMin = Math.Min(p.x, xMin);
                yMin = Math.Min(p.y, yMin);
                xMax = Math.Max(p.x, xMax);
                yMax = Math.Max(p.y, yMax);
            }

            return new Rectangle(xMin, yMin, xMax, yMax);

        }

        public static Rectangle CalcMBR(IEnumerable<Point> points, int offset, int count) => CalcMBR(points.Skip(offset).Take(count));
        public static Rectangle CalcMBR(IList<Point> points) => CalcMBR(points, 0, points.Count);

        public static Rectangle CalcMBR(IList<Point> points, int offset, int count) {

            double xMin = double.MaxValue, yMin = double.MaxValue, xMax = double.MinValue, yMax = double.MinValue;

            for (int n = offset, high = offset+count; n < high; n++) {
                var p = points[n];
                xMin = Math.Min(p.x, xMin);
                yMin = Math.Min(p.y, yMin);
                xMax = Math.Max(p.x, xMax);
                yMax = Math.Max(p.y, yMax);
            }

            return new Rectangle(xMin, yMin, xMax, yMax);

        }

        public static Point Centroid(IReadOnlyList<Point> points, int offset, int count) => Centroid(points, offset, count, out _);

        /// <summary>
        /// Area-weighted centroid of the ring; a zero area divides by zero and gives non-finite
        /// coordinates.
        /// </summary>
        public static Point Centroid(IReadOnlyList<Point> points, int offset, int count, out double square) {

            double cx = 0, cy = 0;

            square = Square(points, offset, count);
            int low = offset, high = offset +count, j = high-1;
            for (int i = low; i < high; j = i++) {
                double temp = (points[j].x * points[i].y - points[j].y * points[i].x);
                cx += (points[j].x + points[i].x) * temp;
                cy += (points[j].y + points[i].y) * temp;
            }

            return new Point(cx,cy) / (6 * square);

        }

        /// <summary>
        /// Indique si le point est dans le polygone fourni en argument
        /// </summary>
        /// <param name="polygon">Liste des points qui constituent le polygone</param>
        /// <param name="x">Longitude (x) du point</param>
        /// <param name="y">Latitude (y) du point</param>
        public static bool IsPointInPolygon(IReadOnlyList<Point> polygon, double x, double y) {

            return IsPointInPolygon(polygon, 0, polygon.Count, x, y);

        }

        /// <summary>
        /// Even-odd ray casting: counts how many edges a ray toward +x crosses. The y test makes
        /// sure the divisor is never zero, since it only passes when the two ends have different y.
        /// </summary>
        public static bool IsPointInPolygon(IReadOnlyList<Point> polygon, int offset, int count, double x, double y) {

            bool oddNodes = false;

            int len = offset + count;
            int low = offset, high = len, j = high-1;
            for (int i = low; i < high; j = i++) {

                if ((polygon[i].y > y) != (polygon[j].y > y) && (x < (polygon[j].x - polygon[i].x) * (y - polygon[i].y) / (polygon[j].y - polygon[i].y) + polygon[i].x)) {
                    oddNodes = !oddNodes;
                }

            }

            return oddNodes;

        }

        /// <summary>
        /// Find the distance between a point and a segment
        /// </summary>
        /// <param name="pt">Point for which to find the distance</param>
        /// <param name="p1">Beginning of the segment that might contain the point</param>
        /// <param name="p2">End of the segment that might contain the point</param>
        /// <param name="closest">The closest point on the segment for the point in argument</param>
        public static double FindDistanceToSegment(Point pt, Point p1, Point p2, out Point closest) {

            double dx = p2.x - p1.x;
            double dy = p2.y - p1.y;

            if ((dx == 0) && (dy == 0)) {
                closest = p1;

                dx = pt.x - p1.x;
                dy = pt.y - p1.y;

                return Math.Sqrt(dx * dx + dy * dy);
            }

            // Calculate the t that minimizes the distance.
            double t = ((pt.x - p1.x) * dx + (pt.y - p1.y) * dy) / (dx * dx + dy * dy);

            // See if this represents one of the segment's
            // end points or a point in the middle.
            if (t < 0) {
                closest = new Point(p1.x, p1.y);
                dx = pt.x - p1.x;
                dy = pt.y - p1.y;
            }
            else if (t > 1) {
                closest = new Point(p2.x, p2.y);
                dx = pt.x - p2.x;
                dy = pt.y - p2.y;
            }
            else {
                closest = new Point(p1.x + t * dx, p1.y + t * dy);
                dx = pt.x - closest.x;
                dy = pt.y - closest.y;
            }

            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Try to find an geography at certain point. If none are found at the exact point, try neighbouring points
        /// up to `count` steps removed
        /// </summary>
        /// <typeparam name="T">Type of geography to find</typeparam>
        /// <param name="getter">How to get a object without an absolute match</param>
        /// <param name="p">Point at which to try to find the geography</param>
        /// <param name="step">Step used to find neighbouring points</param>
        /// <param name="count">Number of steps to try before giving up</param>
        public static T FindGeography<T>(Func<Point,T> getter, Point p, double step=0.0001, int count=20) where T: class {

            T geo = getter(p);

            // Rings widen by step each round and try the four sides, then the four diagonals, in
            // that order; the first non-null result wins. With the defaults the search goes out to
            // 0.002 in each direction.
            for (int n = 0; geo == null && n < count; n++) {

                double loc = step * (n + 1);

                geo = getter(new Point(p.x, p.y + loc)) ??
                      getter(new Point(p.x, p.y - loc)) ??
                      getter(new Point(p.x + loc, p.y)) ??
                      getter(new Point(p.x - loc, p.y)) ??
                      getter(new Point(p.x - loc, p.y - loc)) ??
                      getter(new Point(p.x - loc, p.y + loc)) ??
                      getter(new Point(p.x + loc, p.y - loc)) ??
                      getter(new Point(p.x + loc, p.y + loc));

            }

            return geo;

        }

        /// <summary>
        /// Distance p1 to p2 in meters
        /// </summary>
        public static double HaversineDistance(Segment s) => HaversineDistance(s.begin.x, s.begin.y, s.end.x, s.end.y);

        /// <summary>
        /// Distance between p1 and p2 in meters 
        /// </summary>
        /// <param name="a">First point</param>
        /// <param name="b">Second point</param>
        public static double HaversineDistance(Point a, Point b) => HaversineDistance(a.x, a.y, b.x, b.y);

        const double R = 6378137;   // Rayon de la terre en mètres (WGS84)

        /// <summary>
        /// Return the distance in meters between two points identified by their longitude and latitude
        /// </summary>
        /// <returns>Distance in meters</returns>
        public static double HaversineDistance(double x0, double y0, double x1, double y1) {
            const double f = Math.PI / 180;

            var dLat = (y1 - y0) * f;
            var dLon = (x1 - x0) * f;

            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(y0 * f) * Math.Cos(y1 * f) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            // Min(1, ...) keeps rounding from pushing Asin past its domain for points almost
            // opposite each other.
            var c = 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
            return R * c;

        }

        /// <summary>
        /// Retourne un point à une certaine distance d'un autre et selon un angle
        /// </summary>
        /// <param name="p">Point de référence</param>
        /// <param name="distance">Distance du nouveau point par rapport au point de référence</param>
        /// <param name="bearing">Angle de l'azimuth dans le référentiel cartésien</param>
        public static Point ReverseHaversine(Point p, double distance, double bearing) {

            ReverseHaversine(p.x, p.y, distance, bearing, out var x, out var y);
            return (x,y);

        }

        const double PIDEG = (Math.PI / 180);

        /// <summary>
        /// Retourne un point à une certaine distance d'un autre et selon un angle
        /// </summary>
        /// <param name="x">Longitude du point</param>
        /// <param name="y">Latitude du point</param>
        /// <param name="distance">Distance du nouveau point par rapport au point de référence</param>
        /// <param name="bearing">Angle de l'azimuth dans le référentiel cartésien</param>
        /// <param name="x1">Longitude du point à distance de la référence</param>
        /// <param name="y1">Latitude du point à distance de la référence</param>
        public static void ReverseHaversine(double x, double y, double distance, double bearing, out double x1, out double y1) {

            // Destination point on the sphere; the bearing is in degrees measured clockwise from
            // north, so 90 points east.
            y1 = Math.Asin(Math.Sin(y * PIDEG) * Math.Cos(distance / R) + Math.Cos(y * PIDEG) * Math.Sin(distance / R) * Math.Cos(bearing * PIDEG)) / PIDEG;
            x1 = ((x * PIDEG) + Math.Atan2(Math.Sin(bearing * PIDEG) * Math.Sin(distance / R) * Math.Cos(y * PIDEG), Math.Cos(distance / R) - Math.Sin(y * PIDEG) * Math.Sin(y1 * PIDEG))) / PIDEG;

        }

        /// <summary>
        /// Calcule la rectangle à des coordonnées spécifiées, centré et contenant un cercle d'un certain rayon,
        /// à l'extérieur d'un cercle du même rayon
        /// </summary>
        /// <param name="p">Point central</param>
        /// <param name="radius">Rayon du cercle contenu par le rectangle</param>
        public static Rectangle CalcContainingRectangle(Point p, double radius) {

            // North, east, south and west points at radius meters give the box around the circle.
            var cpoints = new Point[] {
                ReverseHaversine(p, radius, 0),
                ReverseHaversine(p, radius, 90),
                ReverseHaversine(p, radius, 180),
                ReverseHaversine(p, radius, 270)
            };

            double xMin = double.MaxValue, yMin = double.MaxValue, xMax = double.MinValue, yMax = double.MinValue;

            foreach (var cp in cpoints) {

                xMin = Math.Min(xMin, cp.x);
                yMin = Math.Min(yMin, cp.y);
                xMax = Math.Max(xMax, cp.x);
                yMax = Math.Max(yMax, cp.y);

            }

            return new Rectangle(xMin, yMin, xMax, yMax);
        }

        public static Point Rotate(Point ptRotate, Point ptPivot, double angle) {

            angle *= PIDEG;
            var x = (Math.Cos(angle) * (ptRotate.x - ptPivot.x)) - (Math.Sin(angle) * (ptRotate.y - ptPivot.y)) + ptPivot.x;
            var y = (Math.Sin(angle) * (ptRotate.x - ptPivot.x)) + (Math.Cos(angle) * (ptRotate.y - ptPivot.y)) + ptPivot.y;
            return new Point(x, y);

        }

        public static Point Rotate(Segment seg, double angle) => Rotate(seg.end, seg.begin, angle);

        /// <summary>
        /// Solves for t on each segment in turn using a perpendicular vector; both must fall within
        /// 0..1. Parallel segments (d = 0) never count as crossing, even when they overlap.
        /// </summary>
        public static bool Intersect(ISegment a, ISegment b) {

            Point av = a.End - a.Begin;
            Point bv = b.End - b.Begin;
            Point cv = (-av.y, av.x);

            var d = bv * cv;
            if (!d.Equals(0)) {

                var t = (a.Begin - b.Begin) * cv / d;
                if (t >= 0 && t <= 1) {

                    // On vérifie que l'intersection en t se produit sur a
                    av = b.End - b.Begin;
                    bv = a.End - a.Begin;
                    cv = (-av.y, av.x);
                    t = (b.Begin - a.Begin) * cv / (bv * cv);
                    return t >= 0 && t <= 1;

                }
            }

            return false;

        }

        public static Point? FindIntersection(ISegment a, ISegment b, out bool intersectionFlag) {

            var p1 = a.Begin;
            var p2 = a.End;
            var p3 = b.Begin;
            var p4 = b.End;

            // Store the values for fast access and easy
            // equations-to-code conversion

            var x1 = p1.x;
            var x2 = p2.x;
            var x3 = p3.x;
            var x4 = p4.x;

            var y1 = p1.y;
            var y2 = p2.y;
            var y3 = p3.y;
            var y4 = p4.y;
            return FindIntersection(x1, y1, x2, y2, x3, y3, x4, y4, out intersectionFlag);
        }

        public static Point? FindIntersection(ISegment a, ISegment b) {
            var res = FindIntersection(a, b, out var intersects);
            return intersects ? res : null;
        }

        /// <summary>
        /// ua and ub are positions along each segment; the flag is set only when both fall within
        /// 0..1, but the point on the infinite lines is still returned.
        /// </summary>
        public static Point? FindIntersection(
            double x1, double y1, double x2, double y2,
            double x3, double y3, double x4, double y4, out bool intersectionFlag) {

            intersectionFlag = false;

            // Denominator for ua and ub are the same, so store this calculation            

            double ud = (x4 - x3) * (y1 - y3) - (y4 - y3) * (x1 - x3);
            double ubd = (x2 - x1) * (y1 - y3) - (x1 - x3) * (y2 - y1);
            double d = (y4 - y3) * (x2 - x1) - (x4 - x3) * (y2 - y1);

            // check if they are parallel
            if (d.Equals(0)) {
                // can be null, but must concern coincident lines
                return null;
            }

            var ua = ud / d;
            var ub = ubd / d;

            intersectionFlag = !(ua < 0) && !(ua > 1) && !(ub < 0) && !(ub > 1);

            // Calculate the point of intersection            
            return new Point(x1 + ua * (x2 - x1), y1 + ua * (y2 - y1));

        }

        public static bool Intersect(double ax0, double ay0, double ax1, double ay1, double bx0, double by0, double bx1, double by1) {

            var av = (ax1 - ax0, ay1 - ay0);
            var bv = (bx1 - bx0, by1 - by0);
            var cv = (-av.Item2, av.Item1);

            var d = bv.Item1 * cv.Item1 + bv.Item2 * cv.Item2;
            if (!d.Equals(0)) {

                var t = ((ax0 - bx0) * cv.Item1 + (ay0 - by0) * cv.Item2) / d;
                if (t >= 0 && t <= 1) {

                    // On vérifie que l'intersection en t se produit sur a
                    av = (bx1 - bx0, by1 - by0);
                    bv = (ax1 - ax0, ay1 - ay0);
                    cv = (-av.Item2, av.Item1);
                    t = ((bx0 - ax0) * cv.Item1 + (by0 - ay0) * cv.Item2) / (bv.Item1 * cv.Item1 + bv.Item2 * cv.Item2);
                    return t >= 0 && t <= 1;

                }
            }

            return false;

        }

        /// <summary>
        /// Creates a segment parallel to the first from a specified offset in meters
        /// </summary>
        public static Segment CreateParallelSegment(Segment seg, bool isRight, double offset) => CreateParallelSegment(seg.begin, seg.end, isRight, offset);

        /// <summary>
        /// Creates a segment parallel to the one between a and b, at a specified offset in meters
        /// </summary>
        public static Segment CreateParallelSegment(Point a, Point b, bool isRight, double offset) {

            double xLen = b.x - a.x;
            double yLen = b.y - a.y;

            // Rotating the segment vector by 90 degrees gives a perpendicular of the same length
            // in degrees; its Haversine length turns the meter offset into a scale.
            double xTmp = a.x + (isRight ? yLen : -yLen);
            double yTmp = a.y + (isRight ? -xLen : xLen);

            double distance = HaversineDistance(a, new Point(xTmp, yTmp));

            double dx = xTmp - a.x;
            double dy = yTmp - a.y;
            double dLen = offset / distance;
            double xOffset = dx * dLen;
            double yOffset = dy * dLen;
            double x = a.x + xOffset;
            double y = a.y + yOffset;

            // A zero-length segment gives distance 0 and 0/0 = NaN; the input segment is then
            // returned unchanged.
            if (double.IsNaN(x) || double.IsNaN(y))
                return new Segment(a, b);
            else
                return new Segment((x, y), (x + xLen, y + yLen));

        }

        /// <summary>
        /// Returns the segments contained in this polyline
        /// </summary>
        public static IEnumerable<Segment> Segments(this IReadOnlyList<Point> pts) => Enumerable.Range(0, pts.Count - 1).Select(n => new Segment(pts[n], pts[n + 1]));

        /// <summary>
        /// Sign tests with barycentric-like terms; a is twice the signed area, so the test works
        /// for either winding. Points on an edge count as inside.
        /// </summary>
        public static bool PointInTriangle(Point p, Point p0, Point p1, Point p2) {

            var s = p0.y * p2.x - p0.x * p2.y + (p2.y - p0.y) * p.x + (p0.x - p2.x) * p.y;
            var t = p0.x * p1.y - p0.y * p1.x + (p0.y - p1.y) * p.x + (p1.x - p0.x) * p.y;

            if ((s < 0) != (t < 0))
                return false;

            var a = -p1.y * p2.x + p0.y * (p2.x - p1.x) + p0.x * (p1.y - p2.y) + p1.x * p2.y;
            return a < 0 ? (s <= 0 && s + t >= a) : (s >= 0 && s + t <= a);

        }

        /// <summary>
        /// Drops a point when, in pixel space at this zoom, it lies on the segment from the last
        /// kept point to the next point, including when it shares a pixel with either end; the
        /// first and last points are always kept.
        /// </summary>
        public static IReadOnlyList<Point> Simplify(IReadOnlyList<Point> points, int offset, int count, int zoomLevel) {

            var res = new List<Point>();
            int prevPixX=0, prevPixY=0;

            int high = offset + count;
            for (int n = offset; n < high; n++) {

                var pt = points[n];

                // The first point is recognised by n == 0, not n == offset, so with a non-zero
                // offset prevPixX and prevPixY start at 0,0.
                if (n == 0) {
                    res.Add(pt);
                    CalcPixelCoords(zoomLevel, pt.x, pt.y, out prevPixX, out prevPixY);
                }
                else if (n == high - 1) {
                    res.Add(pt);
                }
                else {
                    CalcPixelCoords(zoomLevel, pt.x, pt.y, out var pixX, out var pixY);
                    var nextPt = points[n + 1];
                    CalcPixelCoords(zoomLevel, nextPt.x, nextPt.y, out var pixXN, out var pixYN);
                    var ptRel = IsPointBetween(prevPixX, prevPixY, pixXN, pixYN, pixX, pixY);           // considère les points avant et après
                    if (ptRel != PointPosition.Between && ptRel != PointPosition.Origin && ptRel != PointPosition.Destination) {
                        res.Add(pt);
                        prevPixX= pixX; prevPixY = pixY;
                    }
                }
            }

            // Returns null unless more than 3 points remain, so a ring needs at least 4 points,
            // its closing point included, to be kept.
            return res.Count > 3 ? res : null;

        }

        /// <summary>
        /// Indique la position de p par rapport au segment s
        /// </summary>
        public static PointPosition IsPointBetween(ISegment s, Point p) => IsPointBetween(s.Begin.x, s.Begin.y, s.End.x, s.End.y, p.x, p.y);

        /// <summary>
        /// Determine if a point is between two others
        /// </summary>
        /// <param name="x0">start point x</param>
        /// <param name="y0">start point y</param>
        /// <param name="x1">end point x</param>
        /// <param name="y1">end point y</param>
        /// <param name="x">point x</param>
        /// <param name="y">point y</param>
        /// <returns>point position relative to the others</returns>
        public static PointPosition IsPointBetween(double x0, double y0, double x1, double y1, double x, double y) {

            double dxc = x1 - x0;
            double dyc = y1 - y0;
            double dx2 = x - x0;
            double dy2 = y - y0;

            // A positive cross product puts the point left of the segment from 0 to 1, a negative
            // one right; zero means collinear, sorted further below.
            double cross = dxc * dy2 - dx2 * dyc;
            if (cross > 0) return PointPosition.Left;
            else if (cross < 0) return PointPosition.Right;
            else {
                if (dxc * dx2 < 0 || dyc * dy2 < 0) return PointPosition.Behind;
                else if (Math.Sqrt(dxc * dxc + dyc * dyc) >= Math.Sqrt(dx2 * dx2 + dy2 * dy2)) {
                    if (x == x0 && y == y0) return PointPosition.Origin;
                    else if (x == x1 && y == y1) return PointPosition.Destination;
                    else return PointPosition.Between;
                }
                else return PointPosition.Beyond;
            }

        }

        /// <summary>
        /// Web Mercator pixel coordinates: the world is TILE_SIZE &lt;&lt; zoom pixels wide.
        /// Example: zoom 1, lon 0, lat 0 gives 256, 256, the middle of a 512-pixel map.
        /// </summary>
        public static void CalcPixelCoords(int zoom, double lon, double lat, out int x, out int y) {

            var mapSize = 1 << zoom;
            double sinLatitude = Math.Sin(lat * Math.PI / 180);
            // Clamping keeps the log finite near the poles, where sin(lat) = ±1 would divide by
            // zero.
            sinLatitude = Math.Min(Math.Max(sinLatitude, -0.9999), 0.9999);

            double pixelX = TILE_SIZE * (0.5 + lon / 360);
            double pixelY = TILE_SIZE * (0.5 - Math.Log((1 + sinLatitude) / (1 - sinLatitude)) / (4 * Math.PI));
            x = (int) Math.Floor(pixelX * mapSize);
            y = (int) Math.Floor(pixelY * mapSize);

        }

        public static IGeography Simplify(this IGeography geo, int zoomLevel, int minMbrSquare=0) {

            var aggPoints = new List<Point>();
            var subRng = new List<(int Start, int LastIndex)>();
            var aggAreas = new List<(int Start, int HandleCount, int HandleCountPos)>();

            foreach (var area in geo.Areas) {

                // Only the outer ring gates an area: if it simplifies to null, the whole area and
                // its holes are dropped.
                var simplifiedPoints = Simplify(area.Outer.Points(true), 0, area.Outer.Points(true).Count, zoomLevel);
                // Peut retourner nothing si le nombre de points serait insufisant après simplification
                if (simplifiedPoints != null) {
                    // The tuple holds the area's ring index in subRng, the index of its first hole
                    // and the number of holes kept; Item2 stays 0 when no hole survives.
                    var startArea = (Start: subRng.Count, 0, 0);
                    // Each range stores its start in aggPoints and the index of its last point
                    // relative to that start, that is count - 1.
                    subRng.Add((aggPoints.Count, simplifiedPoints.Count - 1));
                    aggPoints.AddRange(simplifiedPoints);
                    foreach (var hole in area.Exclude) {
                        var simplifiedHole = Simplify(hole.Points(true), 0, hole.Points(true).Count, zoomLevel);
                        if (simplifiedHole != null) {
                            if (startArea.Item3 == 0) startArea.Item2 = subRng.Count;
                            startArea.Item3++;
                            subRng.Add((aggPoints.Count, simplifiedHole.Count - 1));
                            aggPoints.AddRange(simplifiedHole);
                        }
                    }
                    aggAreas.Add(startArea);
                }
            }

            // Returns null when nothing survives or when the MBR covers fewer pixels than
            // minMbrSquare at this zoom.
            return aggPoints.Count == 0 || CalcMbrPixelSquare(zoomLevel, geo) < minMbrSquare ? null : new Geography(geo.Key, geo.Name, geo.Data(), geo.MBR, subRng.ToArray(), aggPoints.ToArray(), aggAreas.ToArray(), null);

            int CalcMbrPixelSquare(int zoom, IGeography geography) {

                CalcPixelCoords(zoom, geography.MBR.NW.x, geography.MBR.NW.y, out var xmin, out var ymin);
                CalcPixelCoords(zoom, geography.MBR.SE.x, geography.MBR.SE.y, out var xmax, out var ymax);
                return (xmax - xmin + 1) * (ymax - ymin + 1);

            }

        }

        /// <summary>
        /// Gets the distance of this line in meters
        /// </summary>
        /// <param name="line">Line for which to calculate the distance</param>
        public static double HaversineDistance(this ILine line) => Enumerable.Range(0, line.Points.Count-1).Sum(n => HaversineDistance(line.Points[n], line.Points[n + 1]));

        /// <summary>
        /// Gets the center of the line
        /// </summary>
        /// <param name="line">Line for which to find the center</param>
        public static Point Center(this ILine line) => FromBegin(line, line.HaversineDistance() / 2, out _);

        /// <summary>
        /// Gets the nth point of a line starting from the beginning
        /// </summary>
        /// <param name="line">Line from which to extract the point</param>
        /// <param name="distance">Distance in meters from the beginning of the line</param>
        /// <param name="seg">Segment of the line that contains the point (zero based) or number of segments if the line ends before the distance (one based)</param>
        public static Point FromBegin(this ILine line, double distance, out int seg) {
            // Walks the segments, taking off each length until the remaining distance falls inside
            // one; zero-length segments are skipped. If the line is too short, the last point is
            // returned with seg set to the point count.
            Point prevPt = line.Points[0];
            for (int n = 0, high = line.Points.Count - 1; n < high; ++n) {

                Point p1 = line.Points[n], p2 = line.Points[n + 1];
                var dist = HaversineDistance(p1, p2);
                if (dist > 0.0) {
                    int sign = Math.Sign(dist.CompareTo(distance));
                    if (sign == -1 || sign == 0) {
                        distance -= dist;
                    } else if (sign == 1) {
                        seg = n;
                        return p1 + ((p2 - p1) * (distance / dist));
                    }
                }
                prevPt = p2;
            }

            seg = line.Points.Count;

            return prevPt;

        }

        /// <summary>
        /// Returns the point located at `distance` meters from the end
        /// </summary>
        /// <param name="line">Line from which to get the point</param>
        /// <param name="distance">Distance in meters from the end of the line</param>
        /// <param name="seg">Segment of the line that contains the point (zero based) or -1 if the line ends before the distance is reached</param>
        public static Point FromEnd(this ILine line, double distance, out int seg) {

            Point prevPt = line.Points[0];
            for (int n = 0, high = line.Points.Count - 1; n < high; ++n) {

                // Same as FromBegin but from the last point back; seg is the index of the
                // segment's end nearer the line end.
                Point p1 = line.Points[high - n], p2 = line.Points[high - n - 1];
                var dist = HaversineDistance(p1, p2);
                if (dist > 0.0) {
                    int sign = Math.Sign(dist.CompareTo(distance));
                    if (sign == -1 || sign == 0) {
                        distance -= dist;
                    }
                    else if (sign == 1) {
                        seg = high - n;
                        return p1 + ((p2 - p1) * (distance / dist));
                    }

                }
                prevPt = p2;
            }

            seg = -1;
            return prevPt;

        }

        /// <summary>
        /// Strips the end and beginning of the line by `amount` meters to produce a new one
        /// </summary>
        public static ILine Shorten(this ILine line, double amount) {

            var length = line.HaversineDistance();
            // When both trims would meet or overlap, a degenerate line made of the midpoint twice
            // is returned.
            if (length <= amount*2) {
                var pt = line.FromBegin(length / 2, out _);
                return new LineImpl(new Point[] { pt, pt });
            }

            var first = line.FromBegin(amount, out var begin);
            var last = line.FromEnd(amount, out var end);

            // Keeps the points from the segment where the start trim falls up to the one where the
            // end trim falls, then replaces both ends with the exact trim points.
            var newPoints = line.Points.Skip(begin).Take(end-begin+1).ToArray() ;

            newPoints[0] = first;
            newPoints[newPoints.Length - 1] = last;

            return new LineImpl(newPoints);

        }

        /// <summary>
        /// Gets a random point in the geography using Monte-Carlo rejection method to determine if a point lies in the Geography.
        /// This is experimental for now.
        /// </summary>
        /// <param name="geo">Geography from which to gets a random point</param>
        /// <param name="point">The new point in the geography</param>
        /// <param name="r">The random object to use</param>
        /// <param name="attempts">Number of attempts to try before giving up</param>
        public static bool GetSamplePoint(IGeography geo, out Point point, Random r = null, int attempts = 1000) {
            double minLon = geo.MBR.xMin,
                   minLat = geo.MBR.yMin,
                   diffLon = geo.MBR.xMax - minLon,
                   diffLat = geo.MBR.yMax - minLat;
            if (r == null) r = new Random();

            // Rejection sampling within the MBR; on failure point is (0, 0) and false is returned.
            for (int n = 0; n < attempts; ++n) {
                point = (minLon + diffLon * r.NextDouble(),
                               minLat + diffLat * r.NextDouble());
                if (geo.Contains(point)) return true;
            }
            point = (0d, 0);
            return false;
        }

        /// <summary>
        /// Merge los diferentes boundaries dans an seul.
        /// </summary>
        public static Geography MergeBoundaries(IEnumerable<Geography> geos, string key, string name = null, byte[] data = null) {

            // Cas simple (un seul boundary à désagréger) = on le renvoi tel quel
            if (geos.Take(2).Count() == 1) {
                var f = geos.First();
                return key != f.Key ? f.Clone(key, name, data) : f;
            }

            var edges = geos.SelectMany(g => g.Areas).SelectMany(a => a.Exclude.Prepend(a.Outer)).SelectMany(p =>

                p.Segments.Where(seg => !seg.IsZeroLength).Select(seg => (seg, 0))

            ).ToArray();

            int compareEdges((Segment, int) s1, (Segment, int) s2) => CompareSegments(s1.Item1.begin, s1.Item1.end, s2.Item1.begin, s2.Item1.end);

            // Sorting by start point then end point lets the binary searches below find an edge
            // from its endpoints in O(log N).
            Array.Sort(edges, compareEdges);
            if (edges.Length == 0) return Geography.Empty;

            // Pairs every edge with a later edge running the opposite way; such a pair is a border
            // shared by two inputs, so both are marked -1 and dropped, leaving only the outline of
            // the merged area.
            for (int n = 0, high = edges.Length; n < high; n++) {
                var edge = edges[n];
                var seg = edge.seg;
                if (edge.Item2 == 0) {

                    // Binary search for opposite pair and mark
                    int ms = edges.BinarySearch(item => FirstNonZero(CompareSegments(seg.Reverse.begin, seg.Reverse.end, item.seg.begin, item.seg.end), 0 - item.Item2), true, n + 1); // O(log N)
                    if (ms >= 0) {
                        edges[n].Item2 = edges[ms].Item2 = -1;
                    }

                }
            }

            // Only unmatched edges survive; each remaining edge is used by exactly one ring of the
            // merged result.
            edges = edges.Where(e => e.Item2 == 0).ToArray();

            List<Point[]> res = new();
            // Walks edges end to start until the ring closes on its first point; each used edge is
            // marked 1 and removed after the ring is built, so the loop ends once every edge
            // belongs to a ring.
            while (edges.Length != 0) {

                var current = edges[0].seg;
                edges[0].Item2 = 1;
                var last = current;
                var points = new List<Point> { current.begin, current.end };

                do {

                    // Edges are sorted by start point, so all edges leaving last.end form one
                    // contiguous run; when none remain this yields an empty array and the
                    // selection below throws.
                    var options = edges.BinarySearchPositions(edge => ComparePoints(last.end, edge.seg.begin)).Where(n => edges[n].Item2 == 0).ToArray(); // O(log N) - marked edges were removed
                    // When several edges leave the same point, the one with the largest signed
                    // angle from the previous edge is taken, which picks a consistent turn at
                    // touching corners.
                    var optimal = options.Length == 1 ? options[0] : options.Select(n => (n, Angle.Calc(last, edges[n].seg).SignedDegrees)).ToArray().Sort((a, b) => Math.Sign(a.Item2 - b.Item2) * -1).First().Item1; // Angle between edges

                    edges[optimal].Item2 = 1;
                    last = edges[optimal].seg;
                    points.Add(last.end);

                } while (!last.end.Equals(current.begin));

                res.Add(points.ToArray());

                edges = edges.Where(e => e.Item2 == 0).ToArray();

            }

            return CreateGeography(res, key, name, data);

        }

        public static Geography CreateGeography(IEnumerable<Point[]> polygons, string key, string name = null, byte[] data = null) {

            // cw starts as false, not null, so HasValue is already true and orientation stays 1:
            // rings with positive area go to holes and the rest to exterior.
            bool? cw = false;
            int orientation = 1;

            List<Point[]> holes = new();
            List<(Point[], List<Point[]>)> exterior = new();   // Outer sort

            // Determine the outer orientation and save inner polygons
            foreach (var arr in polygons) {

                var sign = Square(arr);
                if (!cw.HasValue) { cw = sign < 0; orientation = cw.Value ? 1 : -1; }
                if (sign * orientation > 0) holes.Add(arr);
                else exterior.Add((arr, new()));

            }

            // Sort inner polygons in outer polygons determined above
            foreach (Point[] pts in holes) {

                // Outer geography containing the current point
                var cont = exterior.Find(item => IsPointInPolygon(item.Item1, pts[0].x, pts[0].y));
                if (cont.Item2 == null) {
                    cont = exterior.Find(item => IsPointInPolygon(item.Item1, pts[1].x, pts[1].y)); // In case the first point is on a boundary
                }
                // If neither point falls inside an exterior ring, cont is the default tuple and
                // its null list throws here.
                cont.Item2.Add(pts);

            }

            // create resulting geography
            var subRng = exterior.SelectMany(area => area.Item2.Select(h => h.Length).Prepend(area.Item1.Length)).ToArray();
            var points = exterior.SelectMany(area => area.Item1.Concat(area.Item2.SelectMany(h => h))).ToArray();
            var startIndex = 0;
            for (int n = 0, high = subRng.Length; n < high; n++) {
                var length = subRng[n];
                subRng[n] = startIndex;
                startIndex += length;
            }

            return new Geography(key, name, data, subRng, points);

        }

        internal static Point FindInternalPoint(IGeography geography) {

            // The centroid is used when inside; otherwise random MBR points are tried with no
            // limit, so a geography that contains no point never returns.
            if (geography.Contains(geography.Centroid)) return geography.Centroid;

            var mbr = geography.MBR;
            Point p;
            do {
                p = (mbr.xMin + mbr.Width * rnd.NextDouble(), mbr.yMin + mbr.Height * rnd.NextDouble());
            } while (!geography.Contains(p));

            return p;

        }

        private static Random rnd = new Random();

        /// <summary>
        /// Calcule les points de croisements de deux cercles
        /// </summary>
        /// <param name="p1">Centre du cercle #1</param>
        /// <param name="r1">Rayon du cercle #1</param>
        /// <param name="p2">Centre du cercle #2</param>
        /// <param name="r2">Rayon du cercle #2</param>
        /// <param name="cr1">Premier croisement</param>
        /// <param name="cr2">Second croisement</param>
        internal static bool FindCirclesCrossPoints(Point p1, double r1, Point p2, double r2, out Point cr1, out Point cr2) {

            cr1 = cr2 = Point.Zero;
            var d = GetLocalDistance(p1, p2);
            // No crossing when the circles are too far apart or one lies inside the other; equal
            // to the limit gives one point, returned twice.
            if (r1 + r2 < d || Math.Abs(r1 - r2) > d) return false;

            // Uses planar distances, so the centers and radii must share units, such as meters
            // from ToMeters.
            var a = (r2 * r2 - r1 * r1 + d * d) / (2 * d);
            var ct = d - a;
            var h = Math.Sqrt(r1 * r1 - ct * ct);
            var p = p1 + ((ct / d) * (p2 - p1));

            cr1 = new Point(p.x + (p2.y - p1.y) * (h / d), p.y - (p2.x - p1.x) * (h / d));
            cr2 = new Point(p.x - (p2.y - p1.y) * (h / d), p.y + (p2.x - p1.x) * (h / d));
            return true;

        }

        private static double GetLocalDistance(Point p1, Point p2) => Math.Sqrt(((p2.x - p1.x) * (p2.x - p1.x)) + ((p2.y - p1.y) * (p2.y - p1.y)));

        /// <summary>
        /// Calcule le point qui correspond à l'intersection des trois cercles si elle existe
        /// </summary>
        internal static bool FindCirclesCrossPoints(Point p1, double r1, Point p2, double r2, Point p3, double r3, out Point cr, double threshold = double.MaxValue) {

            cr = Point.Zero;
            if (!FindCirclesCrossPoints(p1, r1, p2, r2, out Point i1, out Point i2) ||
                !FindCirclesCrossPoints(p1, r1, p3, r3, out Point i3, out Point i4) ||
                !FindCirclesCrossPoints(p3, r3, p2, r2, out Point i5, out Point i6)) return false;


            // Takes one crossing from each pair of circles and keeps the triple whose points lie
            // closest together; their mean is the answer when that spread is under threshold.
            var results = new (Point, Point, Point)[] {
                (i1, i3, i5),
                (i1, i3, i6),
                (i1, i4, i5),
                (i1, i4, i6),
                (i2, i3, i5),
                (i2, i3, i6),
                (i2, i4, i5),
                (i2, i4, i6)
            }.ToList().Select(t => (pt:(t.Item1 + t.Item2 + t.Item3) / 3, d:(GetLocalDistance(t.Item1, t.Item2) + GetLocalDistance(t.Item1, t.Item3) + GetLocalDistance(t.Item2, t.Item3)) / 3)).OrderBy(t => t.d).First();

            if (results.d < threshold) {
                cr = results.pt;
                return true;
            }
            return false;
        }

        internal static Point TranslateLatLonToMeters(Point pt, Point ptOrigin) {
            // Each axis is measured apart along the origin's meridian or parallel, with its sign
            // from the side of the origin.
            var xm = HaversineDistance(ptOrigin, (pt.x, ptOrigin.y)) * (pt.x >= ptOrigin.x ? 1 : -1);
            var ym = HaversineDistance(ptOrigin, (ptOrigin.x, pt.y)) * (pt.y >= ptOrigin.y ? 1 : -1);
            return new Point(xm, ym);
        }

        internal static Point TranslateMetersToLatLon(Point pt, Point ptOrigin) {
            // Meters back to degrees: x moves east or west and y north or south, each from the
            // origin alone.
            var inter = ReverseHaversine(ptOrigin, Math.Abs(pt.x), pt.x > 0 ? 90 : 270);
            var res = ReverseHaversine(ptOrigin, Math.Abs(pt.y), pt.y > 0 ? 0 : 180);
            return new Point(inter.x, res.y);
        }

        internal static Point ToMeters(this Point pt, Point ptOrigin) => TranslateLatLonToMeters(pt, ptOrigin);
        internal static Point ToLatLon(this Point pt, Point ptOrigin) => TranslateMetersToLatLon(pt, ptOrigin);

        internal static GPC.gpc_polygon Union(IEnumerable<GPC.gpc_polygon> geos) {

            GPC.gpc_polygon union = null;
            foreach (var geo in geos) { 
                // The first polygon becomes the start of the union; an empty input gives null.
                if (union == null) union = geo;
                else {
                    GPC.gpc_polygon_clip(GPC.gpc_op.GPC_UNION, union, geo, out var x);
                    union = x;
                }
            }
            return union;

        }

        public static IGeography Union(IEnumerable<IGeography> geos, string key = null, string name = null, byte[] data = null) {

            IGeography union = null;
            foreach (var geo in geos) {
                if (union == null) {
                    // Override key, name and data attributes
                    if (key != null && geo is Geography g) {
                        g.Key = key;
                        g.Name = name ?? g.Name;
                        if (data != null) g.SetData(data);
                    }
                    union = geo;
                }
                else union = GPC.Union(union, geo, key, name, data);
            }
            return union ?? Geography.Empty;

        }

        private static readonly HashSet<Type> numericTypes = new HashSet<Type> {
            typeof(byte), typeof(sbyte),
            typeof(short), typeof(ushort),
            typeof(int), typeof(uint),
            typeof(long), typeof(ulong),
            typeof(float), typeof(double), typeof(decimal)
        };

        #region Support methods

        internal static int MbrPixelSquare(int zoomLevel, IGeography geo) {

            CalcPixelCoords(zoomLevel, geo.MBR.NW.x, geo.MBR.NW.y, out var xmin, out var ymin);
            CalcPixelCoords(zoomLevel, geo.MBR.SE.x, geo.MBR.SE.y, out var xmax, out var ymax);
            return (xmax - xmin + 1) * (ymax - ymin + 1);

        }

        internal static int ComparePoints(Point a, Point b) {
            var res = a.x.CompareTo(b.x);
            if (res == 0) res = a.y.CompareTo(b.y);
            return res;
        }

        /// <summary>
        /// Orders by start point, then end point; this order is the one edges are sorted and
        /// searched by in MergeBoundaries.
        /// </summary>
        internal static int CompareSegments(Point a1, Point a2, Point b1, Point b2) {

            var r = a1.x.CompareTo(b1.x);
            if (r == 0) r = a1.y.CompareTo(b1.y);
            if (r == 0) r = a2.x.CompareTo(b2.x);
            if (r == 0) r = a2.y.CompareTo(b2.y);
            return r;

        }

        internal static int FirstNonZero(int a, int b) => a == 0 ? b : a;

        internal static string ToJsonValue(object v) => v != null ? (numericTypes.Contains(v.GetType()) ? Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) : $"\"{v}\"") : "null";

        #endregion

    }

}
