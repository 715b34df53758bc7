using System.Collections.Generic;
using System.Linq;

using Clipper2Lib;

namespace Spatial {

    /// <summary>
    /// Stand-in written for this project: the GPC polygon clipper the code calls is not among the
    /// sources. It holds only the members the callers use and hands the clipping to the Clipper2
    /// package (rings are read with the even-odd rule, so holes need no particular winding).
    /// </summary>
    internal static class GPC {

        // Clipper2 works on integers; 8 decimals (the most it takes) keeps 1e-7 degree offsets.
        const int Precision = 8;

        internal enum gpc_op { GPC_UNION = ClipType.Union }

        internal sealed class gpc_polygon {
            internal PathsD contours = new PathsD();
        }

        internal static void gpc_polygon_clip(gpc_op op, gpc_polygon subject, gpc_polygon clip, out gpc_polygon result) =>
            result = new gpc_polygon { contours = Clipper.BooleanOp((ClipType)op, subject.contours, clip.contours, FillRule.EvenOdd, Precision) };

        internal static IGeography Intersect(IEnumerable<Point> a, IEnumerable<Point> b, string key, string name, byte[] data) =>
            Clip(ClipType.Intersection, new PathsD { ToPath(a) }, new PathsD { ToPath(b) }, key, name, data);

        /// <summary>
        /// Key, name and data left null are taken from the first geography.
        /// </summary>
        internal static IGeography Union(IGeography a, IGeography b, string key, string name, byte[] data) =>
            Clip(ClipType.Union, ToPaths(a), ToPaths(b), key ?? a.Key, name ?? a.Name, data ?? a.Data());

        static PathD ToPath(IEnumerable<Point> points) => new PathD(points.Select(p => new PointD(p.x, p.y)));

        static PathsD ToPaths(IGeography geo) => new PathsD(geo.Areas.SelectMany(a => a.All).Select(p => ToPath(p.Points())));

        static Geography Clip(ClipType op, PathsD a, PathsD b, string key, string name, byte[] data) {

            var tree = new PolyTreeD();
            Clipper.BooleanOp(op, a, b, tree, FillRule.EvenOdd, Precision);

            var rings = new List<PathD>();
            AddRings(tree, rings);

            // Geography rings repeat their first point at the end.
            var parts = new int[rings.Count];
            var points = new List<Point>();
            for (int i = 0; i < rings.Count; i++) {
                parts[i] = points.Count;
                points.AddRange(rings[i].Select(p => new Point(p.x, p.y)));
                points.Add(points[parts[i]]);
            }
            return new Geography(key, name, data, parts, points.ToArray());

        }

        // Each outer ring is followed by its holes, as Geography expects; islands inside a hole
        // follow as outer rings of their own.
        static void AddRings(PolyPathD parent, List<PathD> rings) {
            foreach (PolyPathD outer in parent) {
                rings.Add(outer.Polygon);
                foreach (PolyPathD hole in outer) rings.Add(hole.Polygon);
                foreach (PolyPathD hole in outer) AddRings(hole, rings);
            }
        }

    }
}
