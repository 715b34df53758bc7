// A stand-in written for this project: the maker's product server can't be had. This file builds the
// entries of a summary level's boundary (map) archive, read by Lanvedor.Reports.BoundaryReader
// (zoom 0 only: the reader falls back to it for every zoom). Coordinates are lon/lat degrees stored as
// int32 x 1e6, little-endian. Record i of the geos file is geography i, i.e. row i of every table
// source of that summary level (the same order the product archive uses).

using System.Text;
using Spatial;

namespace ProductServer;

public static class BoundaryBuilder
{
    private static readonly Encoding utf16 = new UnicodeEncoding(false, false);

    /// <summary>
    /// The five bnd_{kind}_{sl}_0.bin entries, or none when no area of the level has a shape. Revision N splits
    /// every edge into N + 1 (the same shapes with more points, so the archive's size changes).
    /// </summary>
    public static List<(string name, byte[] data)> Build(Level level, int revision)
    {
        string sl = level.Source.id;
        if (level.Areas.All(a => a.Rings.Count == 0))
            return [];
        var shapes = level.Areas.Select(a => a.Rings.Select(r => Ring(r, revision)).ToList()).ToList();

        using var geos = new MemoryStream();
        using var points = new MemoryStream();
        using var parts = new MemoryStream();
        using var areas = new MemoryStream();
        using var wg = new BinaryWriter(geos);
        using var wpt = new BinaryWriter(points);
        using var wpr = new BinaryWriter(parts);
        using var war = new BinaryWriter(areas);
        var index = new List<(ulong nodeId, int[] box, int cx, int cy, int geo)>();

        // bnd_geos: prefix int32 keyLen, nameLen, count; per geography keyLen + nameLen UTF-16 chars (key, name),
        // then 13 int32: centerX, centerY, xMin, yMin, xMax, yMax, geoId, firstPoint, pointCount, firstPart,
        // partCount, firstArea, areaCount (first* are global record indices in the points/parts/areas files).
        int keyLen = Math.Max(1, level.Areas.Max(a => a.Key.Length));
        int nameLen = Math.Max(1, level.Areas.Max(a => a.Name.Length));
        wg.Write(keyLen);
        wg.Write(nameLen);
        wg.Write(level.Areas.Count);
        int pointCount = 0, partCount = 0, areaCount = 0;
        for (int g = 0; g < level.Areas.Count; g++)
        {
            var area = level.Areas[g];
            var rings = shapes[g];
            int firstPoint = pointCount, firstPart = partCount, firstArea = areaCount, localPoint = 0;
            foreach (var ring in rings)
            {
                // bnd_parts: per ring int32 first point (local to the geography) and point count - 1 (the closing
                // point, equal to the first, is stored). bnd_areas: per area int32 outer part (local), first hole
                // part (-1: none), hole count. Every ring is an area of its own.
                wpr.Write(localPoint);
                wpr.Write(ring.Length - 1);
                war.Write(partCount - firstPart);
                war.Write(-1);
                war.Write(0);
                partCount++;
                areaCount++;
                // bnd_points: per point int32 x, y.
                foreach (var (x, y) in ring)
                {
                    wpt.Write(x);
                    wpt.Write(y);
                }
                localPoint += ring.Length;
                pointCount += ring.Length;
            }
            var all = rings.SelectMany(r => r).ToList();
            int[] box = all.Count == 0 ? [0, 0, 0, 0] : [all.Min(p => p.x), all.Min(p => p.y), all.Max(p => p.x), all.Max(p => p.y)];
            var (cx, cy) = Centroid(rings, box);
            wg.Write(utf16.GetBytes(area.Key.PadRight(keyLen)));
            wg.Write(utf16.GetBytes(area.Name.PadRight(nameLen)));
            foreach (int v in new[] { cx, cy, box[0], box[1], box[2], box[3], g, firstPoint, pointCount - firstPoint,
                firstPart, partCount - firstPart, firstArea, areaCount - firstArea })
                wg.Write(v);
            if (all.Count > 0)
                index.Add((NodeID.FindContainingNode(new Rectangle(box[0] / 1e6, box[1] / 1e6, box[2] / 1e6, box[3] / 1e6)).id, box, cx, cy, g));
        }

        // bnd_index: 36-byte records sorted by node id (FindGeosByNode binary-searches a node's id range): uint64
        // id of the quadtree node holding the geography's box (Spatial.NodeID.FindContainingNode), int32 xMin,
        // yMin, xMax, yMax, int32 centerX, centerY, int32 geography index.
        using var idx = new MemoryStream();
        using var wi = new BinaryWriter(idx);
        foreach (var (nodeId, box, cx, cy, geo) in index.OrderBy(t => t.nodeId).ThenBy(t => t.geo))
        {
            wi.Write(nodeId);
            foreach (int v in box)
                wi.Write(v);
            wi.Write(cx);
            wi.Write(cy);
            wi.Write(geo);
        }
        foreach (var w in new[] { wg, wpt, wpr, war, wi })
            w.Flush();
        return
        [
            ($"bnd_areas_{sl}_0.bin", areas.ToArray()),
            ($"bnd_geos_{sl}_0.bin", geos.ToArray()),
            ($"bnd_index_{sl}_0.bin", idx.ToArray()),
            ($"bnd_parts_{sl}_0.bin", parts.ToArray()),
            ($"bnd_points_{sl}_0.bin", points.ToArray())
        ];
    }

    /// <summary>
    /// A closed ring in int32 x 1e6: edges split into revision + 1, turned clockwise (negative signed area, as
    /// Spatial.Geography takes outer rings), closing point repeated.
    /// </summary>
    private static (int x, int y)[] Ring((double x, double y)[] source, int revision)
    {
        var pts = source.ToList();
        if (pts.Count > 1 && pts[0] == pts[^1])
            pts.RemoveAt(pts.Count - 1);
        if (pts.Count < 3)
            throw new InvalidDataException("A ring needs three points.");
        var dense = new List<(double x, double y)>();
        for (int i = 0; i < pts.Count; i++)
        {
            var (a, b) = (pts[i], pts[(i + 1) % pts.Count]);
            for (int k = 0; k <= revision; k++)
                dense.Add((a.x + (b.x - a.x) * k / (revision + 1), a.y + (b.y - a.y) * k / (revision + 1)));
        }
        if (SignedArea(dense) > 0)
            dense.Reverse();
        dense.Add(dense[0]);
        return dense.Select(p => ((int)Math.Round(p.x * 1e6), (int)Math.Round(p.y * 1e6))).ToArray();
    }

    private static double SignedArea(IReadOnlyList<(double x, double y)> p)
    {
        double s = 0;
        for (int i = 0; i < p.Count; i++)
        {
            var (a, b) = (p[i], p[(i + 1) % p.Count]);
            s += a.x * b.y - b.x * a.y;
        }
        return s / 2;
    }

    /// <summary>
    /// The area-weighted centroid of all rings, or the box centre when they have no area.
    /// </summary>
    private static (int x, int y) Centroid(List<(int x, int y)[]> rings, int[] box)
    {
        double a = 0, cx = 0, cy = 0;
        foreach (var ring in rings)
            for (int i = 0; i + 1 < ring.Length; i++)
            {
                double x0 = ring[i].x / 1e6, y0 = ring[i].y / 1e6, x1 = ring[i + 1].x / 1e6, y1 = ring[i + 1].y / 1e6;
                double f = x0 * y1 - x1 * y0;
                a += f;
                cx += (x0 + x1) * f;
                cy += (y0 + y1) * f;
            }
        if (Math.Abs(a) < 1e-12)
            return ((box[0] + box[2]) / 2, (box[1] + box[3]) / 2);
        return ((int)Math.Round(cx / (3 * a) * 1e6), (int)Math.Round(cy / (3 * a) * 1e6));
    }
}
