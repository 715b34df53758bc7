/*
 * Stores a polygon shape as one flat point array, a list of rings (first point index and segment
 * count) and a list of areas, each grouping an exterior ring with the hole rings that follow it.
 * The main constructor builds rings from part start offsets. It then sorts each ring into exterior
 * or hole by comparing its signed Square with that of the first ring. The other constructors take
 * these arrays already built, in the form Save writes or Clone shares. Centroid, square and
 * per-area MBR are computed lazily from the shared arrays, and FixLoopsWorkaround rebuilds all
 * three arrays after cutting repeated-vertex loops out of rings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using MiscUtils;

using static MathNet.Numerics.Constants;
using System.IO;
using System.Diagnostics.CodeAnalysis;

namespace Spatial
{
	public sealed class Geography : ShapeBase, IGeography
	{
		/// <summary>
		/// Shared instance with no rings, no points and null data, so Save on it throws.
		/// </summary>
		public static readonly Geography Empty = new Geography(string.Empty, string.Empty, null, Array.Empty<int>(), Array.Empty<Point>());

		internal Point[] points;
		/// <summary>
		/// Each ring is (index of its first point, number of points minus one); the segment loops
		/// read points up to firstPtidx + count.
		/// </summary>
		internal (int firstPtidx, int count)[] parts;

		/// <summary>
		/// Areas refer to rings only by index into parts; see AreaRecord.
		/// </summary>
		internal AreaRecord[] areas;

		/// <summary>
		/// Null until Centroid is first read, unless a value is passed to a constructor;
		/// FixLoopsWorkaround resets it.
		/// </summary>
		internal Point? centroid;

		public IReadOnlyList<IArea> Areas => areas;

		public override Rectangle MBR { get; protected set; }

		public override ShapeTypes ShapeType => ShapeTypes.Polygon;

		public string Name { get; set; }

		public Point Centroid => centroid ?? (centroid = CalcCentroid()).Value;

		public Geography(string key, string name, byte[] data, int[] parts, Point[] points) :
			this(key, name, data, SpatialUtils.CalcMBR(points), parts, points)
		{ }

		private bool outerClockwise = true;        //  Set during initialization.

		public bool OuterClockwise
		{
			get { return outerClockwise; }

			set
			{
				// Points are reversed only on an actual change, so setting the same value again
				// leaves them untouched.
				if (outerClockwise != value)
				{
					//	Reverse the points of each ring.

					for (int i = 0, n = parts.Length; i < n; ++i)
					{
						var pidx = parts[i].firstPtidx;
						// The span runs to the next ring's start or the array end, so unlike
						// parts[i].count it includes the closing point.
						var psz = (i == n - 1 ? points.Length : parts[i + 1].firstPtidx) - pidx;
						points.ReverseOrder(pidx, psz);
					}

					//	And save the new state.

					outerClockwise = value;
				}
			}
		}

		public IEnumerable<Segment> Segments => Areas.SelectMany(a => a.All).SelectMany(p => p.Segments);

		/// <summary>
		/// Example: part offsets [0, 5] with 9 points give rings (0, 4) and (5, 3). The first
		/// ring's signed Square fixes the orientation. A later ring whose Square has the opposite
		/// sign becomes a hole of the most recent exterior, and any other ring, including one with
		/// zero Square, opens a new area.
		/// </summary>
		public Geography(string key, string name, byte[] data, Rectangle mbr, int[] parts, Point[] points) : base(key, data)
		{
			//	Calculate ring parts.

			this.parts = Enumerable.Range(0, parts.Length).Select(i => (parts[i], (i == parts.Length - 1 ? points.Length : parts[i + 1]) - parts[i] - 1)).ToArray();

			this.points = points;
			MBR = mbr;
			Name = name;

			//	Find out interior\exterior ring arrangement's orientation.

			var firstRingSquare = parts.Length == 0 ? 0 : this.points.Square(this.parts[0].firstPtidx, this.parts[0].count);

			// A negative first-ring Square means clockwise exteriors; with no parts the square is
			// 0, so this is false.
			outerClockwise = firstRingSquare < 0;

			//	Calculate area arrangement.

			var areas = new List<AreaRecord>();
			AreaRecord area = null;

			var exteriorDir = outerClockwise ? 1 : -1;

			for (int i = 0; i < parts.Length; ++i)      //  Parts - rings composing areas.
			{
				var ringSquare = i == 0 ? firstRingSquare : this.points.Square(this.parts[i].firstPtidx, this.parts[i].count);

				// exteriorDir makes this product positive only when the ring's sign is opposite to
				// the first ring's.
				if (ringSquare * exteriorDir > 0)
				{
					if (area == null)
						throw new Exception("Hole without exterior polygon.");

					// Holes of one area are contiguous because each hole joins the most recently
					// opened area, so a first index plus a count describe them.
					if (area.firstHoleIdx < 0)
						area.firstHoleIdx = i;

					++area.holeCount;       //  Hole.
				}
				else
					areas.Add(area = new AreaRecord(this, i, -1, 0));       //  Circle.
			}

			this.areas = areas.ToArray();
		}

		/// <summary>
		/// Takes rings and area triples as Save stores them, with no orientation check;
		/// outerClockwise keeps its default of true.
		/// </summary>
		public Geography(string key, string name, byte[] data, Rectangle mbr, (int firstPtidx, int count)[] parts, Point[] points, (int circleIdx, int firstHoleIdx, int holeCount)[] areas, Point? centroid) : base(key, data)
		{
			this.parts = parts;
			this.points = points;
			this.areas = areas.Select(a => new AreaRecord(this, a.circleIdx, a.firstHoleIdx, a.holeCount)).ToArray();
			this.centroid = centroid;
			MBR = mbr;
			Name = name;
		}

		private Geography(string key, string name, byte[] data, Rectangle mbr, (int firstPtidx, int count)[] parts, Point[] points, AreaRecord[] areas, Point? centroid) : base(key, data)
		{
			this.parts = parts;
			this.points = points;
			this.areas = areas;
			this.centroid = centroid;
			MBR = mbr;
			Name = name;
		}

		/// <summary>
		/// The copy shares the points, parts and area record arrays with this instance instead of
		/// copying them; a null name or data keeps the current one.
		/// </summary>
		public Geography Clone(string newKey, string newName, byte[] newData) => new Geography(newKey, newName ?? Name, newData ?? data, MBR, parts, points, areas, centroid);

		/// <summary>
		/// Each call appends one geography. Its data block, which must match the length of every
		/// earlier call (-1 means adopt this one), the optional centroid, the MBR, and a start
		/// index and count for each of the point, part and area streams go to wg. The ref counters
		/// carry those running starts, so a first geography with 9 points writes start 0 and leaves
		/// geoPointCount at 9. Part and area indices are local to this geography.
		/// </summary>
		public void Save(BinaryWriter wg, BinaryWriter wps, BinaryWriter wprs, BinaryWriter wars, bool writeCentroid, ref int dataLength, ref int geoPointCount, ref int geoPartCount, ref int geoAreaCount)
		{
			if (data == null)
				throw new InvalidOperationException();

			if (dataLength == -1)
				dataLength = data.Length;
			else if (data.Length != dataLength)
				throw new InvalidDataException("Variable data size was detected.");

			//	Write main data.

			wg.Write(data, 0, dataLength);

			//	Write cached values.

			if (writeCentroid)
			{
				wg.WritePackedDouble(Centroid.x);
				wg.WritePackedDouble(Centroid.y);
			}

			wg.WritePackedDouble(MBR.xMin);
			wg.WritePackedDouble(MBR.yMin);
			wg.WritePackedDouble(MBR.xMax);
			wg.WritePackedDouble(MBR.yMax);

			//	Write geometry data.

			wg.Write(geoPointCount);    //  Store First point idx.
			wg.Write(points.Length);    //  Store N points.

			geoPointCount += points.Length;

			wg.Write(geoPartCount);     //  Store First part idx.
			wg.Write(parts.Length);      //  Store N parts.

			geoPartCount += parts.Length;

			wg.Write(geoAreaCount);     //  Store First area idx.
			wg.Write(areas.Length);     //  Store N areas.

			geoAreaCount += areas.Length;

			points.ForEach(d => { wps.WritePackedDouble(d.x); wps.WritePackedDouble(d.y); });
			parts.ForEach(p => { wprs.Write(p.firstPtidx); wprs.Write(p.count); });
			areas.ForEach(a => { wars.Write(a.circleIdx); wars.Write(a.firstHoleIdx); wars.Write(a.holeCount); });
		}

		public void SetData(byte[] data) => this.data = data;

		/// <summary>
		/// The outer MBR test rejects far points cheaply; an area then counts only if the point is
		/// inside its exterior ring and outside all its holes, and the first such area returns
		/// true.
		/// </summary>
		public bool Contains(Point p)
		{
			if (MBR.Contains(p))
				foreach (var area in areas)
				{
					var (pidx, count) = parts[area.circleIdx];

					if (area.MBR.Contains(p) && SpatialUtils.IsPointInPolygon(points, pidx, count, p.x, p.y))
					{
						//	Check if this point is inside a hole.

						var inHole = false;

						for (int i = 0, n = area.holeCount; !inHole && i < n; ++i)
						{
							var (pidx2, count2) = parts[area.firstHoleIdx + i];
							inHole = SpatialUtils.IsPointInPolygon(points, pidx2, count2, p.x, p.y);
						}

						if (!inHole)
							return true;
					}
				}

			return false;
		}

		/// <summary>
		/// Tests every ring segment against the rectangle's top, right, bottom and left edges. Only
		/// edge crossings are reported, so a rectangle wholly inside a ring, or a ring wholly
		/// inside it, gives false.
		/// </summary>
		public bool FindIntersections(Rectangle rect)
		{
			var rs = new[] { rect.xMin, rect.yMax, rect.xMax, rect.yMax, rect.xMax, rect.yMin, rect.xMin, rect.yMin };

			for (int i = 0; i < parts.Length; ++i)
			{
				// l stops before firstPtidx + count because each segment also reads points[l + 1].
				for (int l = parts[i].firstPtidx, r = parts[i].firstPtidx + parts[i].count; l < r; ++l)
				{
					var x0 = points[l].x;
					var y0 = points[l].y;
					var x1 = points[l + 1].x;
					var y1 = points[l + 1].y;

					for (int j = 0; j < 4; ++j)
					{
						var k = (j + 1) % 4;

						var x2 = rs[j * 2];
						var y2 = rs[j * 2 + 1];
						var x3 = rs[k * 2];
						var y3 = rs[k * 2 + 1];

						if (SpatialUtils.Intersect(x0, y0, x1, y1, x2, y2, x3, y3))
							return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Averages each ring's centroid weighted by the square SpatialUtils.Centroid reports,
		/// leaving out rings whose centroid has a NaN coordinate.
		/// </summary>
		private Point CalcCentroid()
		{
			//	Area weighted average of the centroids of all parts.
			//	See https://en.wikipedia.org/wiki/Centroid#Of_a_polygon

			var center = Point.Zero;
			var denum = 0.0;

			foreach (var (pidx, count) in parts)
			{
				var c = SpatialUtils.Centroid(points, pidx, count, out var square);

				if (!(double.IsNaN(c.x) || double.IsNaN(c.y)))
				{
					center += c * square;
					denum += square;
				}
			}

			return center / denum;
		}

		#region IEquatable implementation

		public override bool Equals(IShape other) => CompareTo(other) == 0;

		/// <summary>
		/// Two geographies compare by points, then by rings, ignoring key, name and data; any other
		/// shape compares by key, and a null key counts as equal.
		/// </summary>
		public override int CompareTo(IShape other)
		{
			if (other == null)
				return 1;

			if (other is Geography g)
			{
				var res = points.CompareArrays(g.points);
				if (res == 0)
					res = parts.CompareArrays(g.parts);
				return res;
			}
			else
				return Key == other.Key ? 0 : Key?.CompareTo(other.Key) ?? 0;
		}

		#endregion

		#region Square

		//	Lazy initialized.

		private double? _square;

		/// <summary>
		/// Sums, per area, the absolute exterior square minus the absolute squares of its holes, so
		/// winding direction does not matter; the value is cached after the first read.
		/// </summary>
		public double Square => _square ?? (_square = Areas.Sum(area => Math.Abs(area.Outer.Square) - area.Exclude.Sum(p => Math.Abs(p.Square)))).Value;

		#endregion

		#region Loading from zip archive

		/// <summary>
		/// Keeps the non-null shapes from Shape.EnumShapes and casts each one, so any non-Geography
		/// shape makes the cast throw.
		/// </summary>
		[SuppressMessage("Style", "IDE0057:Use range operator", Justification = "<Pending>")]
		static public IEnumerable<Geography> EnumGeographies(string zipFileNameOrDir, string keyFieldName, string nameFieldName = null) =>
			Shape.EnumShapes(zipFileNameOrDir, keyFieldName, nameFieldName, null).Where(t => t.Item1 != null).Select(t => (Geography)t.Item1);

		#endregion

		#region Deserialization workarounds

		//	Workaround for shapes with self-intersecting loop contours that are rendered in a mirrored manner.

		//	Assuming no holes with the same or smaller (absolute) area.

		internal void FixLoopsWorkaround()
		{
			//	Nothing to do if there are no loops.

			if (!CheckLoops())
				return;

			//	switch to antiholes\holes

			var ah_h = new List<(List<Point>, List<List<Point>>)>();       //  Antiholes - sources of possible parasitic "Black Hole" contours created by loop self-intersections.

			List<Point> cpts;

			// Per area, hole rings and the exterior ring are each split into loops. A loop that
			// overlaps its source ring with positive area is reversed, nudged and moved to the
			// opposite list. A loop that does not overlap stays with its source ring's kind, so
			// exteriors gather as antiholes and holes as holes.
			foreach (var area in areas)
			{
				var holes = new List<List<Point>>();
				var antiholes = new List<List<Point>>();

				foreach (var poly in area.Exclude)
				{
					// ExtractLoops cuts loop points out of cpts in place, so the ring stored here
					// is what remains once the loops are removed.
					cpts = poly.Points(true).SkipDuplicates().ToList();
					var loops = ExtractLoops(cpts);
					holes.Add(cpts);

					// Loops of two points or fewer are dropped.
					foreach (var s in loops.Where(l => l.Count > 2))       //  Extract loops.
					{
						//	Check every separated loop if it is a part of the original polygon and in this case treat it as antihole
						//	(revert the loop and offset it a bit).

						if (GPC.Intersect(cpts, s, null, null, null).Square > 0)
						{
							s.Reverse();
							// Both ends get the same shifted point, so the reversed loop stays
							// closed.
							s[0] = s[^1] = s[0] + new Point(1e-7, 1e-7);
							antiholes.Add(s);
						}
						else
							holes.Add(s);
					}
				}

				cpts = area.Outer.Points(true).SkipDuplicates().ToList();
				var loops2 = ExtractLoops(cpts);
				antiholes.Add(cpts);

				foreach (var s in loops2.Where(l => l.Count > 2))
				{
					if (GPC.Intersect(cpts, s, null, null, null).Square > 0)
					{
						s.Reverse();
						s[0] = s[^1] = s[0] + new Point(1e-7, 1e-7);
						holes.Add(s);
					}
					else
						antiholes.Add(s);
				}

				// Pairs this area's antiholes with its holes; pairs from all areas are collected
				// into one list.
				foreach (var pair in CreateContourPairs(antiholes, holes))
					ah_h.Add(pair);
			}

			//	Save results.
			//	switch back to points
			centroid = null;

			//	Allocate all points in a single array and link arrays to it.

			int offset = 0;
			// Rings are laid out pair by pair, each antihole followed by its holes, matching the
			// area layout built below.
			points = ah_h.SelectMany(a => a.Item2.Prepend(a.Item1)).SelectMany(p => p).ToArray();
			// offset advances by each ring's length; the stored count is length minus one, as in
			// the main constructor.
			parts = ah_h.SelectMany(a => a.Item2.Prepend(a.Item1)).Select(ring => ((offset += ring.Count) - ring.Count, ring.Count - 1)).ToArray();

            offset = 0;
            // Example: pairs with 2 holes and with none give areas (0, 1, 2) and (3, -1, 0), as
            // offset steps past each antihole and its holes.
            areas = ah_h.Select(a => Util.Callback(new AreaRecord(this, offset, a.Item2.Count > 0 ? offset + 1 : -1, a.Item2.Count), _ => offset += a.Item2.Count + 1)).ToArray();
		}

		/// <summary>
		/// Each hole goes to the antihole it overlaps with the largest area, the earlier one on
		/// ties. Antiholes are matched by reference, and one with no holes gets an empty list.
		/// </summary>
		private IEnumerable<(List<Point>, List<List<Point>>)> CreateContourPairs(List<List<Point>> antiholes, List<List<Point>> holes)
		{
			//	Assign each hole to antihole.

			var matches = holes.Select(h => (antiholes.OrderByDescending(a => GPC.Intersect(a, h, null, null, null).Square).First(), h)).ToList();

			return antiholes.Select(a => (a, matches.Where(m => m.Item1 == a).Select(m => m.Item2).ToList()));
		}

		/// <summary>
		/// Example: A B C B D A yields loop B C B and leaves A B D A. The scan restarts at index 1,
		/// where A is not seen again, so it stops. A repeat first seen at index 0 ends the search,
		/// so the ring's own closing point is never cut out.
		/// </summary>
		List<List<Point>> ExtractLoops(List<Point> pts)
		{
			var loops = new List<List<Point>>();
			int start = 0;

			do
			{
				FindLoop(pts, start, out var idx, out var sz);

				if (idx <= 0)
					break;

				loops.Add(new List<Point>(pts.Skip(idx).Take(sz)));
				pts.RemoveRange(idx, sz - 1);
				start = idx;
			}
			while (true);

			return loops;
		}

		/// <summary>
		/// Finds, from start on, the first point equal to one seen earlier in the scan: idx is the
		/// earlier index and count spans both copies, while idx stays -1 if there is none.
		/// </summary>
		void FindLoop(IReadOnlyList<Point> pts, int start, out int idx, out int count)
		{
			idx = -1;
			count = 0;

			var forward = new Dictionary<Point, int>();

			for (int i = start, n = pts.Count; i < n; ++i)
			{
				var p = pts[i];
				if (forward.TryGetValue(p, out var first))
				{
					idx = first;
					count = i - first + 1;
					return;
				}
				forward[p] = i;
			}
		}

		/// <summary>
		/// True if any ring, holes included, repeats a point in Points(false); the set is cleared
		/// per ring, so repeats across rings do not count.
		/// </summary>
		bool CheckLoops()
		{
			var visited = new HashSet<Point>();
			foreach (IPolygon poly in Areas.SelectMany(a => a.All))
			{
				visited.Clear();
				foreach (Point p in poly.Points(false))
				{
					if (visited.Contains(p))
						return true;
					visited.Add(p);
				}
			}
			return false;
		}

		#endregion

		#region AreaRecord

		/// <summary>
		/// View over the host's arrays: circleIdx is the exterior ring's index in parts, and the
		/// holes take holeCount indices from firstHoleIdx (-1 when none). As a list it holds only
		/// the holes, and each access builds a new Polygon over the shared points.
		/// </summary>
		internal sealed class AreaRecord : IArea, IReadOnlyList<IPolygon>
		{
			private readonly Geography host;
			private Rectangle? mbr;

			internal int circleIdx, firstHoleIdx, holeCount;

			internal AreaRecord(Geography host, int circleIdx, int firstHoleIdx, int holeCount)
			{
				this.host = host;
				this.circleIdx = circleIdx;
				this.firstHoleIdx = firstHoleIdx;
				this.holeCount = holeCount;
			}

			public IPolygon this[int index] => index >= 0 && index < holeCount ? new Polygon(host.points, host.parts[firstHoleIdx + index].firstPtidx, host.parts[firstHoleIdx + index].count) : throw new IndexOutOfRangeException();

			/// <summary>
			/// Cached from the exterior ring alone.
			/// </summary>
			public Rectangle MBR => mbr ?? (mbr = CalcMBR()).Value;

			private Rectangle CalcMBR() => SpatialUtils.CalcMBR(host.points, host.parts[circleIdx].firstPtidx, host.parts[circleIdx].count);

			public IPolygon Outer => new Polygon(host.points, host.parts[circleIdx].firstPtidx, host.parts[circleIdx].count);

			public IReadOnlyList<IPolygon> Exclude => this;

			public int Count => holeCount;

			public IEnumerable<IPolygon> All => Exclude.Prepend(Outer);

			public IEnumerator<IPolygon> GetEnumerator()
			{
				for (int i = 0; i < holeCount; ++i)
					yield return new Polygon(host.points, host.parts[i + firstHoleIdx].firstPtidx, host.parts[i + firstHoleIdx].count);
			}

			IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		}

		#endregion
	}
}
