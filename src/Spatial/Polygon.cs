/*
 * Polygon describes one polygon as a window of count vertices starting at offset inside a Point
 * array, which it stores by reference and shares with its nested views. The bounding rectangle is
 * computed on its first read and cached. Points and Segments return new adapters on each call;
 * they read vertices straight from that array rather than copying them. Area is delegated to
 * SpatialUtils.Square with the same array, offset and count.
 */
using System;
using System.Collections.Generic;

namespace Spatial
{
    /// <summary>
    /// Полигон (многоугольник)
    /// </summary>
    public class Polygon : IPolygon
    {
        private readonly Point[] points;
        private readonly int offset;
        private readonly int count;

        /// <summary>
        /// Null until MBR is first read; afterwards it holds the rectangle, which is reused on
        /// later reads.
        /// </summary>
        private Rectangle? mbr; //MBR (minimal bounding Rectangle)

        private (double xMin, double yMin, double xMax, double yMax) CalcMBR()
        {
            (double xMin, double yMin, double xMax, double yMax) val = (double.MaxValue, double.MaxValue, double.MinValue, double.MinValue);
            // Only the polygon's own slice is scanned. The seed extremes are replaced by the first
            // vertex, so (1,5),(3,2) gives (1,2,3,5).
            for (int i = offset, iEnd = offset + count; i < iEnd; i++)
            {
                var x = points[i].x;
                var y = points[i].y;
                val.xMin = val.xMin < x ? val.xMin : x;
                val.yMin = val.yMin < y ? val.yMin : y;
                val.xMax = val.xMax > x ? val.xMax : x;
                val.yMax = val.yMax > y ? val.yMax : y;
            }
            return val;
        }

        /// <summary>
        /// Конструктор полигона
        /// </summary>
        /// <param name="points">Массив координат, в которых сохранены все вершины полигона</param>
        /// <param name="offset">Индекс первой вершины</param>
        /// <param name="count">Количество вершин в данном полигоне</param>
        public Polygon(Point[] points, int offset, int count)
        {
            this.points = points;
            this.offset = offset;
            this.count = count;
        }

        /// <summary>
        /// Охватывающий прямоугольник (MBR) полигона
        /// </summary>
        public Rectangle MBR
        {
            get
            {
                if (!mbr.HasValue) mbr = new Rectangle(CalcMBR());
                return mbr.Value;
            }
        }

        /// <summary>
        /// Перечисление вершин полигона. Может содержать замыкающую точку сегмента, повторяющую первую вершину.
        /// </summary>
        public IReadOnlyList<Point> Points(bool loop = false) => new PolygonPoints(this, loop);

        /// <summary>
        /// Перечисление сегментов полигона.
        /// </summary>
        public IReadOnlyList<Segment> Segments => new PolygonSegments(this);

        /// <summary>
        /// Площадь полигона 
        /// </summary>
        public double Square => SpatialUtils.Square(points, offset, count);

        #region Nested types

        private sealed class PolygonPoints : IReadOnlyList<Point>
        {
            private readonly Polygon p;
            private readonly bool loop;

            internal PolygonPoints(Polygon p, bool loop)
            {
                this.p = p;
                this.loop = loop;
            }

            /// <summary>
            /// The modulo applies before the offset is added, so index count wraps to the first
            /// vertex. For example, with count 4, index 4 maps to offset + 0; this gives the
            /// closing point when loop is set.
            /// </summary>
            public Point this[int index] => p.points[p.offset + index % p.count];

            /// <summary>
            /// A polygon with no vertices reports 0 even when loop is set, so enumeration never
            /// reaches the modulo by zero.
            /// </summary>
            public int Count => p.count <= 0 ? 0 : p.count + (loop ? 1 : 0);

            public IEnumerator<Point> GetEnumerator()
            {
                for (var i = 0; i < Count; i++) yield return this[i];
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        }

        private sealed class PolygonSegments : IReadOnlyList<Segment>
        {
            private readonly Polygon p;

            internal PolygonSegments(Polygon p) => this.p = p;

            /// <summary>
            /// The last segment wraps back to the first vertex. For example, with count 3, index 2
            /// joins offset+2 to offset+0, so there are as many segments as vertices.
            /// </summary>
            public Segment this[int index] => index >= 0 && index < Count ? new Segment(p.points[p.offset + index], p.points[p.offset + (index + 1) % p.count]) 
                : throw new IndexOutOfRangeException();

            public int Count => p.count;

            public IEnumerator<Segment> GetEnumerator()
            {
                for (var i = 0; i < Count; i++) yield return this[i];
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        }

        #endregion
    }
}  //namespace Spatial
