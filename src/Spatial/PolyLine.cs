using System;
using System.Collections.Generic;
using System.Linq;

namespace Spatial
{
    /// <summary>
    /// Ломаная геометрия (полиния)
    /// </summary>
    public sealed class PolyLine : ShapeBase, IPolyLine, IEquatable<IShape>, IComparable<IShape>
    {
        private sealed class Line : ILine
        {
            /// <summary>
            /// Each line is a view over its slice of the shared points array.
            /// </summary>
            internal Line(MultiPoint.PointsArrayAdapter adapter) => Points = adapter;

            public IReadOnlyList<Point> Points { get; }
        }

        private sealed class LineArrayAdapter : IReadOnlyList<ILine>
        {
            private readonly ILine[] lines;

            /// <summary>
            /// parts holds the starting index of each part in points, in increasing order; each
            /// part runs to the next start or to the end of the array. parts {0,3} with 5 points
            /// gives lines of 3 and 2 points.
            /// </summary>
            internal LineArrayAdapter(int[] parts, Point[] points)
            {
                var arr = parts.Select((n, i) => {
                    var mlt = new MultiPoint.PointsArrayAdapter(points, n, (i < parts.Length - 1 ? parts[i + 1] : points.Length) - n);
                    return new Line(mlt);
                }).ToArray();

                this.lines = arr;
            }
            public ILine this[int index] => lines[index];

            public int Count => lines.Length;

            public IEnumerator<ILine> GetEnumerator()
            {
                foreach (var i in lines) yield return i;
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        }

        internal readonly int[] parts;
        internal readonly Point[] points;

        /// <summary>
        /// Конструктор <see cref="PolyLine"/> 
        /// </summary>
        /// <param name="key">Ключевое значение, по которому ведется дедубликация</param>
        /// <param name="data">Данные, привязанные к геометрии</param>
        /// <param name="mbr">Минимальный охватывающий прямугольник (MBR) геометрической линии</param>
        /// <param name="parts">Чести ломаной</param>
        /// <param name="points">Координаты линии</param>
        public PolyLine(string key, byte[] data, Rectangle mbr, int[] parts, Point[] points)
            : base(key, data)
        {
            this.MBR = mbr;
            // Keeps references to the caller's arrays and copies nothing; the stored mbr is taken
            // as given and not checked against the points.
            this.Lines = new LineArrayAdapter(this.parts = parts, this.points = points) ;
        }

        /// <summary>
        /// Координаты линии, где каждая линия представляет одиночный сегмент/линии ломаной геометрии
        /// </summary>
        public IReadOnlyList<ILine> Lines { get; }

        /// <summary>
        /// Минимальный охватывающий прямугольник (MBR) геометрической линии
        /// </summary>
        public override Rectangle MBR { get; protected set; }

        /// <summary>
        /// Тип геометрии (ломаная линия)
        /// </summary>
        public override ShapeTypes ShapeType => ShapeTypes.Polyline;

        public override bool Equals(IShape other) => CompareTo(other) == 0;

        public override int CompareTo(IShape other)
        {
            if (other == null) return 1;
            if (other is PolyLine pl)
            {
                // Polylines compare by points first and then by part layout; keys are ignored.
                var res = MiscUtils.Util.CompareArrays(this.points, pl.points);
                if (res == 0) res = MiscUtils.Util.CompareArrays(this.parts, pl.parts);
                return res;
            }
            // Against other shape types only keys are compared; a null own key counts as equal.
            if (Key != other.Key) return Key?.CompareTo(other.Key) ?? 0;
            return 0;
        }
    }
}
