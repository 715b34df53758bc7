using System;
using static System.Math;

namespace Spatial
{
    /// <summary>
    /// Вершина геометрии
    /// </summary>
    public struct Point : IEquatable<Point>, IComparable<Point>
    {
        /// <summary>
        /// Погрешность, до которой координаты вершин считаются равными.
        /// При сравнении двух вершин, координаты которых отличаются менее, чем на эту величину, они считаются эквивалентными.
        /// </summary>
        public const double MARGIN = 1e-7;

        /// <summary>
        /// Начало координат {0, 0}
        /// </summary>
        public static Point Zero { get; } = new Point(0.0, 0.0);

        /// <summary>
        /// Абсцисса вершины.
        /// </summary>
        public readonly double x;
        
        /// <summary>
        /// Ордината вершины.
        /// </summary>
        public readonly double y;
        
        /// <summary>
        /// Конструктор <see cref="Point"/> 
        /// </summary>
        /// <param name="x">Абсцисса</param>
        /// <param name="y">Ордината</param>
        public Point(double x, double y)
        { this.x = x; this.y = y; }

        /// <summary>
        /// Конструктор <see cref="Point"/> 
        /// </summary>
        /// <param name="x">Абсцисса</param>
        /// <param name="y">Ордината</param>
        public Point(decimal x, decimal y) { this.x = (double)x; this.y = (double)y; }

        /// <summary>
        /// Конструктор <see cref="Point"/> 
        /// </summary>
        /// <param name="t">Кортеж, состоящий из пары координат вершины</param>
        public Point((double x, double y) t) { this.x = t.x; this.y = t.y; }

        /// <summary>
        /// Конструктор <see cref="Point"/> 
        /// </summary>
        /// <param name="t">Кортеж, состоящий из пары координат вершины</param>
        public Point((decimal x, decimal y) t) { this.x = (double)t.x; this.y = (double)t.y; }

        /// <summary>
        /// Переопределение метода проверки эквивалентности двух вершин.
        /// </summary>
        /// <param name="obj">Объект, сравниваемый с текущей вершиной.</param>
        /// <returns><c>true</c> - если <paramref name="obj"/> обозначает эквивалентную вершину.<para/>
        /// <c>false</c> - в противном случае.
        /// <para/>Перегруженные версии метода также определяют эквивалентность.
        /// </returns>
        /// <remarks>
        /// Макрос <see cref="MARGIN"/> задает погрешность, до которой координаты вершин считаются равными.
        /// <para/>При сравнении двух вершин, координаты которых отличаются менее, чем на эту величину, они считаются эквивалентными.
        /// </remarks>
        public override bool Equals(object obj)
        {
            // Tolerance equality is not transitive: with MARGIN 1e-7, x=0 equals 0.6e-7 and 0.6e-7
            // equals 1.2e-7, but 0 does not equal 1.2e-7.
            if (!(obj is Point pt)) return false;
            // Strict "<" means coordinates differing by exactly MARGIN count as different; a NaN
            // coordinate never compares equal.
            return Abs(x - pt.x) < MARGIN && Abs(y - pt.y) < MARGIN;
        }

        /// <summary>
        /// Переопределение метода для получения хэш-кода объекта.
        /// </summary>
        /// <returns>32-битное целое, вычисленное на основе текущих значений x и y.</returns>
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode();

        /// <summary>
        /// Переопределение оператора для проверки эквивалентности двух вершин.
        /// </summary>
        /// <param name="left">Первая вершина для проверки.</param>
        /// <param name="right">Вторая вершина для проверки.</param>
        /// <returns><c>true</c> - если <paramref name="left"/> и <paramref name="right"/> обозначают эквивалентные вершины.<para/>
        /// <c>false</c> - в противном случае.
        /// <para/>Перегруженные версии метода также определяют эквивалентность.
        /// </returns>
        public static bool operator ==(Point left, Point right)
        {
            // The operators use the tolerant Equals(object), so == may be true where the exact
            // IEquatable Equals is false.
            return left.Equals((object)right);
        }

        /// <summary>
        /// Переопределение оператора для проверки неэквивалентности двух вершин.
        /// </summary>
        /// <param name="left">Первая вершина для проверки.</param>
        /// <param name="right">Вторая вершина для проверки.</param>
        /// <returns><c>true</c> - если <paramref name="left"/> и <paramref name="right"/> НЕ обозначают эквивалентные вершины.<para/>
        /// <c>false</c> - в противном случае.
        /// </returns>
        public static bool operator !=(Point left, Point right)
        {
            // Defined through == so that both operators always agree on the tolerance rule.
            return !(left == right);
        }

        public static implicit operator Point((double x, double y) pt) => new Point(pt);

        public static implicit operator Point((decimal x, decimal y) pt) => new Point(pt);

        public static Point operator +(Point left, Point right) => new Point(left.x + right.x, left.y + right.y);

        public static Point operator -(Point left, Point right) => new Point(left.x - right.x, left.y - right.y);

        /// <summary>
        /// This is the dot product and returns a scalar; (1,2)*(3,4) gives 11.
        /// </summary>
        public static double operator *(Point a, Point b) => a.x * b.x + a.y * b.y;

        public static Point operator *(Point a, double mult) => new Point(a.x * mult, a.y * mult);

        public static Point operator *(double mult, Point a) => new Point(a.x * mult, a.y * mult);

        /// <summary>
        /// Dividing by zero gives infinities or NaN coordinates rather than throwing.
        /// </summary>
        public static Point operator /(Point p, double n) => new Point(p.x / n, p.y / n);

        /// <summary>
        /// Six decimals round away differences below 1e-6, so two points that are not equal can
        /// print the same.
        /// </summary>
        public override string ToString() => $"{x:F6},{y:F6}";

        /// <summary>
        /// Exact comparison with no MARGIN, unlike Equals(object) and ==; generic collections use
        /// this one.
        /// </summary>
        public bool Equals(Point other) => x.Equals(other.x) && y.Equals(other.y);

        public static bool Equals(Point? a, Point? b)
        {
            // Comparing a nullable with null checks HasValue; two nulls count as equal.
            bool n1 = a == null;
            bool n2 = b == null;
            if (n1 && n2) return true;
            if (n1 || n2) return false;
            // Exact comparison here too, with no MARGIN.
            return a.Value.x.Equals(b.Value.x) && a.Value.y.Equals(b.Value.y);
        }

        /// <summary>
        /// Orders by x first, then y; (1,5) sorts before (2,0). The comparison is exact, so 0 can
        /// disagree with the tolerant ==.
        /// </summary>
        public int CompareTo(Point other)
        {
            if (x < other.x) return -1;
            if (x > other.x) return 1;
            if (y < other.y) return -1;
            if (y > other.y) return 1;
            return 0;
        }
    }
}
