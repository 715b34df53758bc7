using System.Collections.Generic;

namespace Spatial
{
    /// <summary>
    /// Сегмент геометрии
    /// </summary>
    public struct Segment : ISegment
    {
        public Point begin;
        public Point end;

        /// <summary>
        /// Backing field for Key; the constructor sets it to null.
        /// </summary>
        private string key;

        public Segment(Point begin, Point end)
        {
            this.key = null;
            this.begin = begin;
            this.end = end;
        }

        public Segment Reverse => new Segment(end, begin);

        public override bool Equals(object obj)
        {
            if (!(obj is Segment s)) return false;
            // Direction-independent and exact, with no tolerance; A to B equals B to A.
            return this.begin.Equals(s.begin) && this.end.Equals(s.end)
                || this.begin.Equals(s.end) && this.end.Equals(s.begin);
        }

        /// <summary>
        /// XOR is symmetric, so reversed segments get the same hash, which matches Equals.
        /// </summary>
        public override int GetHashCode() => begin.GetHashCode() ^ end.GetHashCode();

        public override string ToString() => $"({begin}), ({end})";

        /// <summary>
        /// Перечисление координат сегмента. Включает, как минимум, вершины: "начало" и "конец" сегмента.  
        /// </summary>
        public IEnumerable<Point> Points { get { yield return begin; yield return end; } }

        /// <summary>
        /// Центр сегмента
        /// </summary>
        public Point Center => (begin + end) / 2.0;

        /// <summary>
        /// Начало сегмента
        /// </summary>
        public Point Begin { get => begin; internal set => begin = value; }

        /// <summary>
        /// Конец сегмента
        /// </summary>
        public Point End { get => end; internal set => end = value; }

    #region IShape

        /// <summary>
        /// Минимальный охватывающий прямугольник (MBR) текущего сегмента
        /// </summary>
        Rectangle IShape.MBR => new Rectangle(begin, end);

        /// <summary>
        /// Тип геометрии (сегмент линии)
        /// </summary>
        ShapeTypes IShape.ShapeType => ShapeTypes.Polyline;

        /// <summary>
        /// Используемый источником атрибут, по которому ведется дедубликация
        /// <para/>расширяет интерфейс ISegment (сегмент линии)
        /// </summary>
        public string Key { readonly get => key; set => key = value; }

        /// <summary>
        /// Атрибуты сегмента линии (здесь не определены, служат "заглушкой", чтобы избежать компилятор-варнингов типа "CS0108")
        /// </summary>
        /// <returns></returns>
        byte[] IShape.Data() => null;

        /// <summary>
        /// Direction-independent, unlike CompareTo, which is directional.
        /// </summary>
        public static bool operator ==(Segment left, Segment right) => left.Equals((object)right);

        public static bool operator !=(Segment left, Segment right) => !(left == right);

        /// <summary>
        /// Проверка пересечения с другим сегментом
        /// </summary>
        /// <param name="other">Сегменте для проверки</param>
        /// <returns>True - сегменты пересекаются. 
        /// <para/>False - в противном случае.
        /// </returns>
        public bool Intersects(ISegment other) => SpatialUtils.Intersect(this, other);

        /// <summary>
        /// Проверка эквивалентности с заданным сегментом
        /// </summary>
        /// <param name="other">Сегментом для проверки</param>
        /// <returns>True - сегменты эквивалентны. 
        /// <para/>False - в противном случае.
        /// </returns>
        public bool Equals(IShape other) => CompareTo(other) == 0;

        /// <summary>
        /// Проверка порядкового расположения с заданным сегментом
        /// </summary>
        /// <param name="other">Сегментом для проверки</param>
        /// <returns>Отрицательное приславнении числа - данный сегмент стоит "перед" заданным
        /// <para/>0 - сегменты стоят на одном уровне
        /// <para/>Положительное приславнении числа - данный сегмент стоит "за" заданным
        /// </returns>
        public int CompareTo(IShape other)
        {
            if (other == null) return 1;
            // Another segment compares by its end points; keys are ignored.
            if (other is ISegment pl) return CompareTo(pl);
            // Against other shape types only keys are compared; a null own key gives 0.
            if (Key != other.Key) return Key?.CompareTo(other.Key) ?? 0;
            return 0;
        }

        /// <summary>
        /// Проверка порядкового расположения с заданным сегментом
        /// </summary>
        /// <param name="other">Сегментом для проверки</param>
        /// <returns>Отрицательное приславнении числа - данный сегмент стоит "перед" заданным
        /// <para/>0 - сегменты стоят на одном уровне
        /// <para/>Положительное приславнении числа - данный сегмент стоит "за" заданным
        /// </returns>
        public int CompareTo(ISegment other)
        {
            if (other == null) return 1;
            // Directional ordering: A to B and B to A are not 0 here even though Equals treats
            // them as equal.
            var ret = begin.CompareTo(other.Begin);
            if (ret == 0) ret = end.CompareTo(other.End);
            return ret;
        }

        /// <summary>
        /// Сегмент нулевой длины? (начало совпадает с концом)
        /// </summary>
        public bool IsZeroLength => begin == end;
    #endregion IShape
    }
}
