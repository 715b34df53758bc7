using System;
using System.Linq;
using System.Collections.Generic;

namespace Spatial
{
    /// <summary>
    /// Прямоугольник геометрии
    /// </summary>
    public struct Rectangle
    {
        /// <summary>
        /// Абсцисса (X) левой кромки прямоугольника
        /// </summary>
        public readonly double xMin;

        /// <summary>
        /// Ордината(Y) нижней кромки прямоугольника
        /// </summary>
        public readonly double yMin;

        /// <summary>
        /// Абсцисса (X) правой кромки прямоугольника
        /// </summary>
        public readonly double xMax;

        /// <summary>
        /// Ордината(Y) верхней кромки прямоугольника
        /// </summary>
        public readonly double yMax;

        /// <summary>
        /// Конструктор прямоугольника
        /// </summary>
        /// <param name="xMin">Координата X левой кромки</param>
        /// <param name="yMin">Координата Y нижней кромки</param>
        /// <param name="xMax">Координата X правой кромки</param>
        /// <param name="yMax">Координата Y верхней кромки</param>
        public Rectangle(double xMin, double yMin, double xMax, double yMax)
        {            
            // Corners are normalized so that xMin <= xMax and yMin <= yMax whatever order they are
            // passed in.
            this.xMin = Math.Min(xMin, xMax);
            this.yMin = Math.Min(yMin, yMax);
            this.xMax = Math.Max(xMin, xMax);
            this.yMax = Math.Max(yMin, yMax);
        }

        /// <summary>
        /// Конструктор прямоугольника
        /// </summary>
        /// <param name="rect">Кортеж из 4-х координат прямоугольника</param>
        public Rectangle((double xMin, double yMin, double xMax, double yMax) rect)
        {
            // Same normalization as the four-value constructor, so implicit tuple conversions also
            // produce normalized rectangles.
            xMin = Math.Min(rect.xMin, rect.xMax);
            yMin = Math.Min(rect.yMin, rect.yMax);
            xMax = Math.Max(rect.xMin, rect.xMax);
            yMax = Math.Max(rect.yMin, rect.yMax);
        }

        /// <summary>
        /// Конструктор прямоугольника
        /// </summary>
        /// <param name="points">Массив вершин геометрии</param>
        /// <param name="index">Индекс MBR (minimal bounding Rectangle) прямоугольника геометрии</param>
        public Rectangle(double[] points, int index)
        {
            // Reads xMin, yMin, xMax, yMax from four consecutive slots without normalizing them,
            // so Empty and Contains rely on that order being already correct.
            xMin = points[index++];
            yMin = points[index++];
            xMax = points[index++];
            yMax = points[index];
        }

        /// <summary>
        /// Конструктор прямоугольника
        /// </summary>
        /// <param name="pt0">Координаты первой вершины прямоугольника</param>
        /// <param name="pt1">Координаты второй вершины прямоугольника</param>
        public Rectangle(Point pt0, Point pt1)
        {
            xMin = Math.Min(pt0.x, pt1.x);
            yMin = Math.Min(pt0.y, pt1.y);
            xMax = Math.Max(pt0.x, pt1.x);
            yMax = Math.Max(pt0.y, pt1.y);
        }

        /// <summary>
        /// Проверяет, содержит ли текущий прямоугольник заданную точку
        /// </summary>
        /// <param name="pt">Проверяемая точка</param>
        /// <returns>True - если точка содержится внутри границ текущего прямоугольника, или на его кромке. 
        /// <para/>False - в противном случае.
        /// </returns>
        public bool Contains(Point pt) => pt.x >= xMin && pt.x <= xMax && pt.y >= yMin && pt.y <= yMax;

        /// <summary>
        /// Проверяет, содержит ли текущий прямоугольник заданную точку
        /// </summary>
        /// <param name="x">Абсцисса (X) проверяемой точки</param>
        /// <param name="y">Ордината (Y) проверяемой точки</param>
        /// <returns>True - если точка содержится внутри границ текущего прямоугольника, или на его кромке. 
        /// <para/>False - в противном случае.
        /// </returns>
        public bool Contains(double x, double y) => x >= xMin && x <= xMax && y >= yMin && y <= yMax;

        /// <summary>
        /// Проверяет, содержится ли заданый сегмент внутри прямоугольника
        /// </summary>
        /// <param name="s">Сегмент линии</param>
        /// <returns>True - если все вершины сегмента содержатся внутри границ текущего прямоугольника. 
        /// <para/>False - в противном случае.
        /// </returns>
        public bool Contains(Segment s) => Contains(s.begin) && Contains(s.end);

        /// <summary>
        /// Проверяет, содержится ли заданная точка внутри прямоугольника 
        /// в ограниченной области - исключая левую и нижнюю кромку.
        /// </summary>
        /// <param name="pt">Проверяемая точка</param>
        /// <returns>True - если точка содержится в текущем прямоугольнике - исключая левую и нижнюю кромку. 
        /// <para/>False - в противном случае.
        /// </returns>
        public bool StrictlyContains(Point pt) => pt.x >= xMin && pt.x < xMax && pt.y >= yMin && pt.y < yMax;

        /// <summary>
        /// Проверяет, содержится ли заданный прямоугольник внутри текущего прямоугольника
        /// </summary>
        /// <param name="rc">Проверяемый прямоугольник</param>
        /// <returns>True - если заданный прямоугольник содержится в границах текущего прямоугольника 
        /// <para/>False - в противном случае.
        /// </returns>
        public bool Contains(Rectangle rc) => Contains(rc.NW) && Contains(rc.SE);

        /// <summary>
        /// Проверяет, является ли текущая область пустой 
        /// <para/>Область является пустой, если она является прямой линией или точкой
        /// </summary>
        public bool Empty => xMin >= xMax || yMin >= yMax;

        /// <summary>
        /// Верхняя левая вершина прямоугольничка
        /// </summary>
        public Point NW => new Point(xMin, yMax);

        /// <summary>
        /// Верхняя правая вершина прямоугольника
        /// </summary>
        public Point NE => new Point(xMax, yMax);

        /// <summary>
        /// Нижняя левая вершина прямоугольника
        /// </summary>
        public Point SW => new Point(xMin, yMin);

        /// <summary>
        /// Нижняя правая вершина прямоугольника
        /// </summary>
        public Point SE => new Point(xMax, yMin);

        /// <summary>
        /// Центр прямоугольника
        /// </summary>
        public Point Center => new Point((xMin + xMax) / 2, (yMin + yMax) / 2);

        /// <summary>
        /// Ширина прямоугольника
        /// </summary>
        public double Width => Math.Abs(xMax - xMin);

        /// <summary>
        /// Высота прямоугольника
        /// </summary>
        public double Height => Math.Abs(yMax - yMin);

        /// <summary>
        /// Перечисление углов прямогуольника. Может содержать замыкающую точку, повторяющую первую вершину.
        /// </summary>
        public IEnumerable<Point> Points(bool loop = false)
        {
            // Corners go clockwise starting from top-left when y points up.
            yield return this.NW;
            yield return this.NE;
            yield return this.SE;
            yield return this.SW;

            if (loop) yield return this.NW;
        }

        /// <summary>
        /// Перечисление сегментов границ прямогуольника.
        /// </summary>
        public IEnumerable<Segment> Segments
        {
            get
            {
                yield return new Segment(this.NW, this.NE);
                yield return new Segment(this.NE, this.SE);
                yield return new Segment(this.SE, this.SW);
                yield return new Segment(this.SW, this.NW);
            }
        }

        /// <summary>
        /// Проверка, пересекается ли текущий прямоугольник с заданным
        /// </summary>
        /// <param name="r">Прямоугольник для проверки пересечения</param>
        /// <returns>True - прямоугольники пересекаются. 
        /// <para/>False - в противном случае.
        /// </returns>
        public bool IntersectsWith(Rectangle  r)
        {
            // An empty rectangle never intersects anything, even one that contains it. Touching
            // edges do count as intersecting.
            return !Empty
                && !r.Empty
                && !(xMin > r.xMax)
                && !(r.xMin > xMax)
                && !(yMin > r.yMax)
                && !(r.yMin > yMax);
        }

        /// <summary>
        /// Проверка, пересекается ли текущий прямоугольник с заданным сегментом
        /// </summary>
        /// <param name="s">Сегмент для проверки пересечения</param>
        /// <returns>True - прямоугольник пересекается с сегментом. 
        /// <para/>False - в противном случае.
        /// </returns>
        public bool IntersectsWith(Segment s) => this.Segments.Any(seg => SpatialUtils.Intersect(seg, s));

        /// <summary>
        /// Проверка, пересекается ли текущий прямоугольник с заданной линией
        /// либо содержится ли внутри прямоугольника хоть одна точка линии
        /// </summary>
        /// <param name="line">Линия для проверки</param>
        /// <returns>True - прямоугольник пересекается с линией или содержит хотя бы одну точку линии 
        /// <para/>False - в противном случае.
        /// </returns>
        public bool IntersectsOrContains(ILine line)
        {
            // A struct's this cannot be captured by a lambda, so a copy is captured instead.
            var that = this;
            // Point containment is checked first and is cheaper. A line with 0 points gives
            // Range(0, -1), which throws.
            return line.Points.Any(p => that.Contains(p)) 
                || Enumerable.Range(0, line.Points.Count-1)
                             .Select(i => new Segment(line.Points[i], line.Points[i+1]))
                             .Any(seg => that.IntersectsWith(seg));
        }

        /// <summary>
        /// Проверка, пересекается ли текущий прямоугольник с заданной линией задханных точек
        /// либо содержится ли внутри прямоугольника хоть одна точка линии
        /// </summary>
        /// <param name="linePoints">Координаты линии для проверки</param>
        /// <returns>True - прямоугольник пересекается с линией или содержит хотя бы одну точку линии 
        /// <para/>False - в противном случае.
        /// </returns>
        public bool IntersectsOrContains(Point[] linePoints)
        {
            var that = this;
            // Catches segments lying fully inside as well as ones that cross the border.
            return linePoints.Any(p => that.Contains(p)) 
                || SpatialUtils.Segments(linePoints).Any(seg => that.IntersectsWith(seg));
        }      

        public override string ToString() => $"({xMin:F6}, {yMin:F6}, {xMax:F6}, {yMax:F6})";

        #region operators

        public static implicit operator System.Tuple<double, double, double, double>(Rectangle rect) => 
            new System.Tuple<double, double, double, double>(rect.xMin, rect.yMin, rect.xMax, rect.yMax);
        
        public static implicit operator (double xMin, double yMin, double xMax, double yMax)(Rectangle rect) => 
            (rect.xMin, rect.yMin, rect.xMax, rect.yMax);

        public static implicit operator Rectangle((double xMin, double yMin, double xMax, double yMax) rect) => new Rectangle(rect);

        #endregion
    }
}
