using System;
using System.Collections;
using System.Collections.Generic;

using MiscUtils;

using static MathNet.Numerics.Constants;

namespace Spatial
{
	/// <summary>
	/// Represents multiple Points.
	/// </summary>
	public sealed class MultiPoint : ShapeBase, IMultiPoint
	{
		internal sealed class PointsArrayAdapter : IReadOnlyList<Point>
		{
			private readonly Point[] points;
			private readonly int offset;

			public PointsArrayAdapter(Point[] points, int offset, int count)
			{
				this.points = points ?? throw new ArgumentNullException(nameof(points));
				this.offset = offset;
				Count = count;
			}

			public int Count { get; }

			/// <summary>
			/// Indexes are not range checked against Count, only against the underlying array.
			/// </summary>
			public Point this[int index] => points[offset + index];

			public IEnumerator<Point> GetEnumerator()
			{
				for (int i = 0; i < Count; ++i)
					yield return this[i];
			}

			IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		}

		/// <summary>
		/// Creates instance of MultiPoint.
		/// </summary>
		/// <param name="key">Entity's key.</param>
		/// <param name="data">Entity data.</param>
		/// <param name="points">Array of Point values.</param>
		public MultiPoint(string key, byte[] data, Point[] points) : base(key, data)
		{
			// The whole array is exposed: 10 points give Count 10.
			Points = new PointsArrayAdapter(points, 0, points.Length);
			MBR = SpatialUtils.CalcMBR(Points);
		}

		public IReadOnlyList<Point> Points { get; }

		public override ShapeTypes ShapeType => ShapeTypes.MultiPoint;

		/// <summary>
		/// Minimal bound rectangle that contains all Points in the array.
		/// </summary>
		public override Rectangle MBR { get; protected set; }

		#region IEquatable<IShape> Members

		public override bool Equals(IShape other) => CompareTo(other) == 0;

		/// <summary>
		/// Compares this instance to the other.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <returns>1 if other is null; otherwise, lexicographical order of points for MultiPoint, or of keys for other shapes.</returns>
		public override int CompareTo(IShape other)
		{
			if (other == null)
				return 1;

			if (other is MultiPoint mp)
				return Points.CompareArrays(mp.Points);

			// Non-MultiPoint shapes compare by key; a null Key compares equal to anything.
			return Key == other.Key ? 0 : Key?.CompareTo(other.Key) ?? 0;
		}

		#endregion
	}
}
