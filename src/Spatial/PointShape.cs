using System;

namespace Spatial
{
    /// <summary>
    /// Геометрическая точка
    /// </summary>
    public sealed class PointShape : ShapeBase, IPoint, IEquatable<IShape>, IComparable<IShape>
    {
        private readonly double x, y;

        /// <summary>
        /// Конструктор <see cref="PointShape"/> 
        /// </summary>
        /// <param name="key">Ключевое значение, по которому ведется дедубликация</param>
        /// <param name="data">Данные, привязанные к геометрии</param>
        /// <param name="x">Абсцисса</param>
        /// <param name="y">Ордината</param>
        public PointShape(string key, byte[] data, double x, double y): base(key, data)
        {
            this.x = x;
            this.y = y;
            // A point's bounding rectangle has zero width and height, so its Empty is true and
            // IntersectsWith always rejects it.
            MBR = new Rectangle(x, y, x, y);
        }

        public Point Point => (x, y);

        /// <summary>
        /// Тип геометрии (точка)
        /// </summary>
        public override ShapeTypes ShapeType => ShapeTypes.Point;

        /// <summary>
        /// Минимальный охватывающий прямугольник (MBR) геометрической точки
        /// </summary>
        public override Rectangle MBR { get; protected set; }

        public override int CompareTo(IShape other)
        {
            // Any instance sorts after null.
            if (other == null) return 1;
            // Two points compare by coordinates only, so different keys at the same location come
            // out equal.
            if (other is PointShape pt) return Point.CompareTo(pt.Point);
            // Against other shape types only the keys are compared; a null own key gives 0, which
            // counts as equal.
            if (Key != other.Key) return Key?.CompareTo(other.Key) ?? 0;
            return 0;
        }

        /// <summary>
        /// Equality means CompareTo returns 0, so it follows the same coordinate and key rules.
        /// </summary>
        public override bool Equals(IShape other) => CompareTo(other) == 0;
    }
}
