/*
 * Tests the Spatial library on small hand-built polygons: areas and holes, containment, centroid
 * and winding, union and intersection through the clipper, GeoJSON output, shapefile round trips
 * and the closest-point index. Geo flattens its rings into one point array and passes the offset
 * where each ring starts; two five-point rings give offsets 0 and 5. Holed, a 10 by 10 square with
 * a 2 by 2 hole, serves as the shared fixture for area, centroid, GeoJSON and shapefile checks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using DBase;
using Spatial;
using Xunit;

namespace welveren.Tests.Libraries;

public class SpatialTests
{
    static Point P(double x, double y) => new(x, y);

    /// <summary>
    /// Ring appends a copy of the first point so that each ring is closed; a four-corner square
    /// therefore holds five points.
    /// </summary>
    static Point[] Ring(params (double x, double y)[] pts) => pts.Select(p => P(p.x, p.y)).Append(P(pts[0].x, pts[0].y)).ToArray();

    /// <summary>
    /// The corners run counter-clockwise when y grows upward.
    /// </summary>
    static Point[] Square(double x0, double y0, double size) => Ring((x0, y0), (x0 + size, y0), (x0 + size, y0 + size), (x0, y0 + size));

    // Rings as Geography stores them: each closed by repeating its first point.
    static Geography Geo(string key, params Point[][] rings) =>
        new Geography(key, key + " name", null, rings.Select((r, i) => rings.Take(i).Sum(p => p.Length)).ToArray(), rings.SelectMany(r => r).ToArray());

    // 10 x 10 counter-clockwise square with a clockwise 2 x 2 hole at (2,2).
    static Geography Holed() => Geo("H", Square(0, 0, 10), Ring((2, 2), (2, 4), (4, 4), (4, 2)));

    [Fact]
    public void GeographyAreasHolesAndContainment()
    {
        var g = Holed();
        // The 100 of the square less the 4 of the hole gives 96.
        Assert.Equal(96, g.Square, 9);
        var area = Assert.Single(g.Areas);
        Assert.Single(area.Exclude);
        Assert.True(g.Contains(P(1, 1)));
        Assert.False(g.Contains(P(3, 3)));                  // in the hole
        Assert.False(g.Contains(P(11, 1)));
        Assert.Equal(new Rectangle(0, 0, 10, 10), g.MBR);
        // The x centroid is the area-weighted mean: 100 × 5 for the square minus 4 × 3 for the
        // hole, over the net area 96.
        Assert.Equal((500 - 4 * 3) / 96.0, g.Centroid.x, 9);        // hole weighs negatively
        Assert.False(g.OuterClockwise);
        // After OuterClockwise is switched to true the point tests must still give the same
        // answers.
        g.OuterClockwise = true;
        Assert.True(g.Contains(P(1, 1)) && !g.Contains(P(3, 3)));
        // One degree of longitude along the equator comes to about 111,319 metres with the Earth
        // radius the method uses.
        Assert.Equal(111319.49, SpatialUtils.HaversineDistance(P(0, 0), P(1, 0)), 1);   // meters
        // ToMeters measures the offset from the second point and ToLatLon turns it back, so the
        // round trip must land on the starting point to four decimals.
        var southWest = P(2.30, 48.80).ToMeters(P(2.35, 48.85)).ToLatLon(P(2.35, 48.85));  // negative meters go west and south
        Assert.Equal((2.30, 48.80), (Math.Round(southWest.x, 4), Math.Round(southWest.y, 4)));
    }

    [Fact]
    public void PointOperatorsCompareWithinMarginAndEqualsPointExactly()
    {
        // Half a margin apart, == and != treat the points as equal while Equals compares exactly
        // and reports them different; a full margin apart they are already unequal.
        var near = P(1 + Point.MARGIN / 2, 1);
        Assert.True(P(1, 1) == near);
        Assert.False(P(1, 1) != near);
        Assert.False(P(1, 1).Equals(near));
        Assert.True(P(1, 1) != P(1 + Point.MARGIN, 1));
    }

    [Fact]
    public void UnionAndIntersectionGoThroughTheClipper()
    {
        var a = Geo("A", Square(0, 0, 2));
        var b = Geo("B", Square(1, 1, 2));
        // Two 2 by 2 squares overlapping in a 1 by 1 square give 4 + 4 - 1 = 7.
        var u = SpatialUtils.Union(new IGeography[] { a, b });
        Assert.Equal(7, u.Square, 6);
        Assert.True(u.Contains(P(2.5, 2.5)) && !u.Contains(P(2.5, 0.5)));
        Assert.Equal(("A", "A name"), (u.Key, u.Name));            // attributes of the first geography
        Assert.Equal(new Rectangle(0, 0, 3, 3), u.MBR);

        // Disjoint inputs stay as two areas totalling 4 + 1 = 5, and the key and name passed in
        // replace those of the first geography.
        var apart = SpatialUtils.Union(new IGeography[] { a, Geo("C", Square(5, 5, 1)) }, "K", "Kname");
        Assert.Equal((2, 5.0, "K"), (apart.Areas.Count, apart.Square, apart.Key));

        var filled = SpatialUtils.Union(new IGeography[] { Holed(), Geo("P", Square(2, 2, 2)) });
        Assert.Equal(100, filled.Square, 6);                        // the patch closes the hole
        Assert.Empty(filled.Areas.Single().Exclude);
        var ringInHole = SpatialUtils.Union(new IGeography[] { Holed(), Geo("I", Square(2.5, 2.5, 1)) });
        // The 1 by 1 island sits inside the hole, so it adds to the 96 of the holed square as a
        // second area: 97.
        Assert.Equal((2, 97.0), (ringInHole.Areas.Count, Math.Round(ringInHole.Square, 6)));   // island inside the hole

        // The same overlap as the union case has area 1; squares that do not touch intersect to
        // area 0.
        Assert.Equal(1, GPC.Intersect(Square(0, 0, 2).ToList(), Square(1, 1, 2).ToList(), null, null, null).Square, 6);
        Assert.Equal(0, GPC.Intersect(Square(0, 0, 1).ToList(), Square(5, 5, 1).ToList(), null, null, null).Square);
        // An empty input returns the shared Geography.Empty instance.
        Assert.Same(Geography.Empty, SpatialUtils.Union(new IGeography[0]));
    }

    [Fact]
    public void GeoJsonWritesPolygonsCounterClockwiseAndLines()
    {
        var g = Holed();
        g.OuterClockwise = true;
        string json = "";
        // The arguments after the flag are property name and value pairs. The call runs on a
        // thread with a comma-decimal culture, and share reads back as 0.5, so numbers are written
        // without the current culture.
        var thread = new Thread(() => json = g.ToGeoJSON(false, "name", "x", "pop", 5, "share", 0.5)) { CurrentCulture = new CultureInfo("de-DE") };   // a comma decimal separator
        thread.Start();
        thread.Join();
        using var doc = JsonDocument.Parse(json);
        Assert.Equal(0.5, doc.RootElement.GetProperty("properties").GetProperty("share").GetDouble());
        Assert.Equal("x", doc.RootElement.GetProperty("properties").GetProperty("name").GetString());
        Assert.Equal(5, doc.RootElement.GetProperty("properties").GetProperty("pop").GetInt32());
        var geometry = doc.RootElement.GetProperty("geometry");
        Assert.Equal("MultiPolygon", geometry.GetProperty("type").GetString());
        var outer = geometry.GetProperty("coordinates")[0][0].EnumerateArray().Select(p => P(p[0].GetDouble(), p[1].GetDouble())).ToArray();
        Assert.True(outer.Square() > 0);                            // counter-clockwise whatever the stored winding
        // Four corners plus the closing point.
        Assert.Equal(5, outer.Length);

        using var lines = JsonDocument.Parse(g.ToGeoJSON());          // valid JSON: as many closing braces as opening ones
        Assert.Equal("MultiLineString", lines.RootElement.GetProperty("geometry").GetProperty("type").GetString());
        // With no arguments the rings are written as line strings, one per ring: two here.
        Assert.Equal(2, lines.RootElement.GetProperty("geometry").GetProperty("coordinates").GetArrayLength());
    }

    [Fact]
    public void ShapefileWritesAndReadsBack()
    {
        var shp = new MemoryStream();
        var shx = new MemoryStream();
        var dbf = new MemoryStream();
        // The empty geography in the middle checks that a null record keeps its place between two
        // real shapes in the shape, index and DBF streams.
        var geos = new[] { Holed(), Geography.Empty, Geo("S", Square(20, 5, 1)) };
        using (var dbfOut = new DbfOut(dbf, true))
        using (var w = new ShapeWriter(shp, shx, ShapeTypes.Polygon, true))
        {
            dbfOut.AddColumn("KEY", false, 10);
            foreach (var g in geos)
            {
                dbfOut.Write(new[] { g.Key == "" ? "E" : g.Key });
                w.WriteShape(g);
            }
        }

        // File bounds cover the real shapes only; the empty geography is a null record.
        var header = new BinaryReader(new MemoryStream(shp.ToArray()));
        // Offset 36 of a shapefile header starts the bounding box as four doubles: Xmin, Ymin,
        // Xmax, Ymax. Here 0, 0 come from the holed square and 21, 10 from the square at (20, 5)
        // and the holed square's top.
        header.BaseStream.Position = 36;
        Assert.Equal(new double[] { 0, 0, 21, 10 }, Enumerable.Range(0, 4).Select(_ => header.ReadDouble()));

        shp.Position = shx.Position = dbf.Position = 0;
        // Each record's key is its first DBF field, trimmed of the padding that fills the
        // fixed-width field.
        using var reader = Shape.ReadShapes(shp, shx, dbf, d => d.Field(0).Trim(), null);
        Assert.Equal(3, reader.Count);
        var back = reader.Select(r => r.Shape as Geography).ToArray();
        Assert.Null(reader[1].Shape);
        Assert.Equal(("H", 96.0, "S", 1.0), (back[0].Key, Math.Round(back[0].Square, 9), back[2].Key, Math.Round(back[2].Square, 9)));
        Assert.True(back[0].OuterClockwise);                        // written clockwise, as the format asks
        Assert.False(back[0].Contains(P(3, 3)));
        Assert.Equal(new Rectangle(20, 5, 21, 6), reader[2].Shape.MBR);
    }

    [Fact]
    public void PointsIndexFindsTheClosestPoint()
    {
        // FindClosest returns the stored point nearest the one asked for; an empty index returns
        // null.
        var index = new PointsIndex(new[] { P(2.35, 48.85), P(4.83, 45.76), P(-1.55, 47.22) });
        Assert.Equal(P(4.83, 45.76), index.FindClosest(P(5.0, 45.0)));
        Assert.Equal(P(-1.55, 47.22), index.FindClosest(P(-2, 47)));
        Assert.Null(new PointsIndex().FindClosest(P(0, 0)));
        // The two points differ by 0.0000001 in each coordinate; Remove returns true and must take
        // out the exact point given.
        var sameNode = new PointsIndex(new[] { P(2.35, 48.85), P(2.3500001, 48.8500001) });
        Assert.True(sameNode.Remove(P(2.3500001, 48.8500001)));
        Assert.Equal(P(2.35, 48.85), sameNode.FindClosest(P(2.35, 48.85)));   // the point asked for goes, not its neighbour
        var node = NodeID.FromPoint(P(4.83, 45.76));
        // The extra true argument gives the same id, and CalcNodeRect turns that id back into a
        // rectangle that contains the point.
        Assert.Equal(NodeID.FromPoint(P(4.83, 45.76), true).id, node.id);
        Assert.True(NodeID.CalcNodeRect(node.id).Contains(P(4.83, 45.76)));
    }
}
