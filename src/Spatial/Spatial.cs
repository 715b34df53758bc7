/*
 * Provides shape types, a shapefile writer and spatial indexes that file shapes under
 * quadtree-style node IDs. ShapeWriter writes placeholder headers first and appends one record per
 * shape to the main stream and one offset/length entry to the index stream. Close then seeks back
 * to patch the lengths and bounding box, so Close or Dispose must run after the last shape.
 * SpatialIndexBase keeps (node ID, shape) pairs in a list that it sorts only when needed, and each
 * lookup calls EnsureSorted first because its binary searches depend on that order. Angle keeps
 * radians normalized to [0, 2π).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Spatial;

namespace Spatial {
	using MiscUtils;
	using Search;

	/// <summary>
	/// Holds the key and raw bytes for concrete shapes; after Clear both are null, so Data returns
	/// null from then on.
	/// </summary>
	public abstract class ShapeBase( string key, byte[] data ) : IShape {
		protected byte[] data = data;

		public string Key { get; set; } = key;

		public abstract ShapeTypes ShapeType { get; }
		public abstract Rectangle MBR { get; protected set; }

		public byte[]? Data() => data;
		public void Clear() {
			data = null;
			Key = null;
		}

		public abstract bool Equals( IShape? other );
		public abstract int CompareTo( IShape? other );
	}

	public sealed class Triangle {
		/// <summary>
		/// Three compare-and-swap steps sort the vertices: a and b give p ≤ q, p and c give the
		/// minimum t1, and q and t2 split into middle and maximum. Example with y values a=3, b=1,
		/// c=2: p=b, q=a; t1=b, t2=c; t3=c, t4=a, so A, B and C have y values 1, 2 and 3.
		/// </summary>
		public Triangle( Point a, Point b, Point c ) {
			OrderPair( a, b, out var p, out var q );
			OrderPair( p, c, out var t1, out var t2 );
			OrderPair( q, t2, out var t3, out var t4 );
			A = t1;
			B = t3;
			C = t4;
		}

		public bool Contains( Point pt ) => SpatialUtils.PointInTriangle( pt, A, B, C );
		/// <summary>
		/// A is less than B, B is less than C
		/// </summary>
		public Point A { get; private set; }
		public Point B { get; private set; }
		public Point C { get; private set; }

		public Segment AB => new( A, B );
		public Segment BC => new( B, C );
		public Segment AC => new( A, C );

		/// <summary>
		/// Orders mainly by y; when y ties, the point with the smaller x ends up as pmin in
		/// OrderPair.
		/// </summary>
		private static int CompareFunc( Point a, Point b )
			=> a.y < b.y ? -1
			 : a.y > b.y ? 1
			 : a.x < b.x ? -1
			 : a.y > b.y ? 1
			 : 0;

		/// <summary>
		/// When the comparison is not negative, pb becomes pmin, so equal points keep a fixed
		/// placement.
		/// </summary>
		internal static void OrderPair( Point pa, Point pb, out Point pmin, out Point pmax ) {
			if ( CompareFunc( pa, pb ) < 0 ) {
				pmin = pa;
				pmax = pb;
			} else {
				pmin = pb;
				pmax = pa;
			}
		}
	}

	public sealed class ShapeWriter : IDisposable {
		// https://en.wikipedia.org/wiki/Shapefile

		private readonly System.IO.BinaryWriter? wShp, wShx;

		/// <summary>
		/// Both streams must support seeking because Close rewrites header fields at fixed offsets.
		/// The shape type picks the save delegate once; any type other than point, polygon or
		/// polyline throws before the header is written.
		/// </summary>
		public ShapeWriter( System.IO.Stream shp, System.IO.Stream shx, ShapeTypes shapeType, bool leaveOpen = false ) {
			if ( !(shp ?? throw new ArgumentNullException( nameof( shp ) )).CanSeek || !(shx ?? throw new ArgumentNullException( nameof( shx ) )).CanSeek )
				throw new InvalidOperationException( "Stream MUST support seeks." );
			wShp = new System.IO.BinaryWriter( shp, System.Text.Encoding.UTF8, leaveOpen );
			wShx = new System.IO.BinaryWriter( shx, System.Text.Encoding.UTF8, leaveOpen );
			save = ( this.shapeType = shapeType ) switch {
				ShapeTypes.Point => SavePoint,
				ShapeTypes.Polygon => SavePolygon,
				ShapeTypes.Polyline => SavePolyline,
				_ => throw new NotSupportedException()
			};

			WriteHeader();
		}

		/// <summary>
		/// Each header is 100 bytes: 4 for the code, 20 unused, 4 for the length, 4 for the
		/// version, 4 for the type, then 8 doubles. The length 50 is in 16-bit words. Close
		/// overwrites the length at offset 24 and xmin..ymax at offset 36, while z and m stay zero.
		/// </summary>
		private void WriteHeader() {
			foreach ( var w in new[] { wShp, wShx }.Where( w => w is not null ) ) {
				// File code; Big
				w.Write( SpatialUtils.Reverse( 9994 ) );
				// Unused 20 bytes
				for ( var i = 0; i < 5; ++i )
					w.Write( (int)0 );
				// File length; Big
				w.Write( SpatialUtils.Reverse( 50 ) );

				// Version; Little
				w.Write( (int)1000 );
				// shape type; Little
				w.Write( (int)shapeType );

				// min & max
				w.Write( (double)0 );// xmin
				w.Write( (double)0 );// ymin
				w.Write( (double)0 );// zmin
				w.Write( (double)0 );// mmin

				w.Write( (double)0 );// xmax
				w.Write( (double)0 );// ymax
				w.Write( (double)0 );// zmax
				w.Write( (double)0 );// mmax
			}
		}

		/// <summary>
		/// Content length is in 16-bit words: 44 fixed bytes (type 4, box 32, part count 4, point
		/// count 4), plus 4 per part index and 16 per point. Example: 1 part and 3 points give
		/// (44+4+48)/2 = 48 words, and contLen adds 4 words for the 8-byte record header.
		/// </summary>
		private void SavePolyline( IShape shape ) {
			if ( shape is not PolyLine geo )
				throw new InvalidOperationException();

			// 2+22(44byte)+parts*4+points*16
			var len = (44 + geo.parts.Length * 4 + geo.points.Length * 16) / 2;

			var contLen = 4 + len;
			if ( wShx is not null ) {
				// The index entry stores this record's offset, which is totalWrittenShp before
				// this record is added, so it must be written before the update at the end of the
				// method.
				wShx.Write( SpatialUtils.Reverse( totalWrittenShp ) );
				wShx.Write( SpatialUtils.Reverse( len ) );
				totalWrittenShx += 4;
			}

			// Record numbers start at 1 because recordNumber starts at 0 and is pre-incremented.
			wShp.Write( SpatialUtils.Reverse( ++recordNumber ) );
			wShp.Write( SpatialUtils.Reverse( len ) );

			wShp.Write( (int)3 );           // polyline
			wShp.Write( geo.MBR.xMin );
			wShp.Write( geo.MBR.yMin );
			wShp.Write( geo.MBR.xMax );
			wShp.Write( geo.MBR.yMax );

			wShp.Write( geo.parts.Length );
			wShp.Write( geo.points.Length );
			foreach ( var part in geo.parts )
				wShp.Write( part );
			foreach ( var pt in geo.points ) {
				wShp.Write( pt.x );
				wShp.Write( pt.y );
			}

			totalWrittenShp += contLen;
			// Widens the file bounding box that Close writes into both headers.
			xMin = Math.Min( xMin, geo.MBR.xMin );
			yMin = Math.Min( yMin, geo.MBR.yMin );
			xMax = Math.Max( xMax, geo.MBR.xMax );
			yMax = Math.Max( yMax, geo.MBR.yMax );
		}
		/// <summary>
		/// Parts are (first index, count) pairs. Each part writes points off..off+cnt, which is
		/// cnt+1 points. They go in stored order when OuterClockwise is true and in reverse
		/// otherwise: with off 0 and cnt 3 that is 0,1,2,3 or 3,2,1,0.
		/// </summary>
		private void SavePolygon( IShape shape ) {
			if ( shape is not Geography geo )
				throw new InvalidOperationException();
			// A geography without parts, such as Geography.Empty with its whole-plane MBR, goes out
			// as a null shape, so that box reaches neither the record nor the file bounds.
			if ( geo.parts.Length == 0 ) { WriteNullShape(); return; }

			// 2+22(44byte)+parts*4+points*16
			var len = (44 + geo.parts.Length * 4 + geo.points.Length * 16) / 2;

			var contLen = 4 + len;
			if ( wShx is not null ) {
				wShx.Write( SpatialUtils.Reverse( totalWrittenShp ) );
				wShx.Write( SpatialUtils.Reverse( len ) );
				totalWrittenShx += 4;
			}

			wShp.Write( SpatialUtils.Reverse( ++recordNumber ) );
			wShp.Write( SpatialUtils.Reverse( len ) );

			wShp.Write( (int)5 );           // polygon
			wShp.Write( geo.MBR.xMin );
			wShp.Write( geo.MBR.yMin );
			wShp.Write( geo.MBR.xMax );
			wShp.Write( geo.MBR.yMax );

			wShp.Write( geo.parts.Length );
			wShp.Write( geo.points.Length );
			foreach ( var part in geo.parts )
				wShp.Write( part.firstPtidx );
			var isClosewise = geo.OuterClockwise;
			foreach ( var (off, cnt) in geo.parts )
				for ( int i = 0; i <= cnt; ++i ) {
					var pt = isClosewise ? geo.points[off + i] : geo.points[off + cnt - i];
					wShp.Write( pt.x );
					wShp.Write( pt.y );
				}

			totalWrittenShp += contLen;
			xMin = Math.Min( xMin, geo.MBR.xMin );
			yMin = Math.Min( yMin, geo.MBR.yMin );
			xMax = Math.Max( xMax, geo.MBR.xMax );
			yMax = Math.Max( yMax, geo.MBR.yMax );
		}
		/// <summary>
		/// A point record has a fixed content of 10 words: a 4-byte type plus two 8-byte doubles.
		/// Adding the 4-word record header gives 14 words per point.
		/// </summary>
		private void SavePoint( IShape shape ) {
			if ( wShx is not null ) {
				wShx.Write( SpatialUtils.Reverse( totalWrittenShp ) );
				wShx.Write( SpatialUtils.Reverse( 10 ) );
				totalWrittenShx += 4;
			}

			if ( shape is not IPoint geo )
				throw new InvalidOperationException();

			wShp.Write( SpatialUtils.Reverse( ++recordNumber ) );
			wShp.Write( SpatialUtils.Reverse( 10 ) );

			wShp.Write( (int)1 );           // point
			wShp.Write( geo.Point.x );
			wShp.Write( geo.Point.y );

			totalWrittenShp += 4 + 10;
			xMin = Math.Min( xMin, geo.Point.x );
			yMin = Math.Min( yMin, geo.Point.y );
			xMax = Math.Max( xMax, geo.Point.x );
			yMax = Math.Max( yMax, geo.Point.y );
		}

		public void WriteShape( IShape shape ) => save( shape );
		/// <summary>
		/// A null record's content is only the 4-byte type 0, which is 2 words. The bounding box is
		/// left untouched.
		/// </summary>
		public void WriteNullShape() {
			if ( wShx is not null ) {
				wShx.Write( SpatialUtils.Reverse( totalWrittenShp ) );
				wShx.Write( SpatialUtils.Reverse( 2 ) );
				totalWrittenShx += 4;
			}

			wShp.Write( SpatialUtils.Reverse( ++recordNumber ) );
			wShp.Write( SpatialUtils.Reverse( 2 ) ); // null shape: length = 2 words

			wShp.Write( 0 );         // NullShape

			totalWrittenShp += 4 + 2;
		}

		/// <summary>
		/// The closed flag makes repeated Close or Dispose calls do nothing. If no record widened
		/// the bounds, xMin is still double.MaxValue, which exceeds 180, so the header box is
		/// zeroed.
		/// </summary>
		public void Close() {
			if ( closed )
				return;
			closed = true;
			if ( xMin > 180 )
				xMin = yMin = xMax = yMax = 0;

			// rewrite header

			// file length; Big
			wShp.BaseStream.Seek( 24, System.IO.SeekOrigin.Begin );
			wShp.Write( SpatialUtils.Reverse( totalWrittenShp ) );
			wShp.BaseStream.Seek( 36, System.IO.SeekOrigin.Begin );
			wShp.Write( xMin );
			wShp.Write( yMin );
			wShp.Write( xMax );
			wShp.Write( yMax );

			// close file
			wShp.Close();

			if ( wShx is not null ) {
				// file length; Big
				wShx.BaseStream.Seek( 24, System.IO.SeekOrigin.Begin );
				wShx.Write( SpatialUtils.Reverse( totalWrittenShx ) );
				wShx.BaseStream.Seek( 36, System.IO.SeekOrigin.Begin );
				wShx.Write( xMin );
				wShx.Write( yMin );
				wShx.Write( xMax );
				wShx.Write( yMax );

				// close file
				wShx.Close();
			}
		}

		#region IDisposable interface
		public void Dispose() {
			Close();
		}
		#endregion

		/// <summary>
		/// Bound in the constructor to SavePoint, SavePolygon or SavePolyline, so WriteShape needs
		/// no type test.
		/// </summary>
		private readonly Action<IShape> save;
		private readonly ShapeTypes shapeType;
		private int recordNumber = 0;
		private bool closed = false;

		/// <summary>
		/// Bounds start at opposite extremes, so the first Min and Max calls take the first shape's
		/// values.
		/// </summary>
		public double xMin = double.MaxValue;
		public double yMin = double.MaxValue;
		public double xMax = double.MinValue;
		public double yMax = double.MinValue;

		/// <summary>
		/// Both counters are in 16-bit words and start at 50, the 100-byte header.
		/// </summary>
		private int totalWrittenShp = 100 / 2;// initial file length; shape file header
		private int totalWrittenShx = 100 / 2;// initial file length; index file header
	}

	/// <summary>
	/// The shapes list is ordered by node ID, then by Compare, whenever dirtyFlag is false.
	/// Additions set the flag, and removals keep it because deleting an element keeps the rest in
	/// order.
	/// </summary>
	public abstract class SpatialIndexBase<T> : IReadOnlyCollection<T> {
		protected readonly List<(ulong nodeID, T geo)> shapes = [];
		protected bool dirtyFlag = false;

		#region ctor
		public SpatialIndexBase() { }
		public SpatialIndexBase( IEnumerable<T> geos ) {
			AddRange( geos );
			EnsureSorted();
		}
		#endregion

		#region public
		public virtual void Clear() {
			shapes.Clear();

			dirtyFlag = false;
		}

		/// <summary>
		/// Shapes that IsEmptyGeo rejects never enter the list. The node ID is computed once here
		/// and stored with the shape.
		/// </summary>
		public virtual void Add( T geo ) {
			if ( IsEmptyGeo( geo ) )
				return;
			shapes.Add( (ResolveNodeID( geo ), geo) );

			dirtyFlag = true;
		}

		/// <summary>
		/// Binary-searches on the same two keys EnsureSorted sorts by. Only one matching entry is
		/// removed per call, and false means no entry matched both the node ID and Compare.
		/// </summary>
		public virtual bool Remove( T geo ) {
			EnsureSorted();

			var key = ResolveNodeID( geo );
			var idx = shapes.BinarySearch( (key, geo), Comparer<(ulong nodeID, T geo)>.Create( MiscUtils.Util.MultiCompare<(ulong, T)>(
				( a, b ) => a.Item1.CompareTo( b.Item1 ),
				( a, b ) => Compare( a.Item2, b.Item2 )
			) ) );
			if ( idx >= 0 ) {
				shapes.RemoveAt( idx );
				return true;
			}
			return false;
		}
		public void Remove( IEnumerable<T> geos ) {
			foreach ( var geo in geos )
				Remove( geo );
		}

		public virtual void AddRange( IEnumerable<T> range ) {
			foreach ( var geo in range.Where( geo => !IsEmptyGeo( geo ) ) )
				shapes.Add( (ResolveNodeID( geo ), geo) );

			dirtyFlag = true;
		}

		protected virtual bool IsEmptyGeo( T? geo ) => false;

		/// <summary>
		/// A shape is filed under a node that may be larger than the query cells. So the query
		/// takes the grid cells with all their descendants, plus every ancestor of those cells
		/// without descendants. The HashSet removes ancestors shared by several cells. The results
		/// are candidates and are not tested against rect.
		/// </summary>
		public IEnumerable<T> EnumShapes( Rectangle rect ) {
			EnsureSorted();

			// node IDs which is provided by 'rect'
			var grids = NodeID.FindNodeGrid( rect ).ToArray();

			// set of all parents of each leaf node
			var parentNodes = new HashSet<ulong>( grids.SelectMany( n => NodeID.EnumParentNodes( (ulong)n ) ) );

			// The shape SHOULD be in the 'rect' node or its child nodes.
			// But we don't need to include the child node of the 'parent node'.
			return grids.SelectMany( n => EnumNodeGeos( n.id, true ) )
				.Concat( parentNodes.SelectMany( n => EnumNodeGeos( n, false ) ) )
			;
		}

		#endregion
		protected abstract ulong ResolveNodeID( T geo );
		/// <summary>
		/// Selects the ID range from node to GetDeepestChild(node); includeChildNodes therefore
		/// assumes a node's descendants have IDs inside that range. The comparator returns 0 for
		/// records inside the range, 1 below it and -1 above it.
		/// </summary>
		protected IEnumerable<T> EnumNodeGeos( ulong node, bool includeChildNodes ) {
			var first = node;
			var last = includeChildNodes ? NodeID.GetDeepestChild( node ) : node;
			return shapes.BinarySearchMany( rec => rec.nodeID < first ? 1 : rec.nodeID > last ? -1 : 0 )
				.Select( rec => rec.geo )
			;
		}

		/// <summary>
		/// Looks only at the exact nodes NodeID.EnumHelix gives for the point, without descendants,
		/// in that order.
		/// </summary>
		public IEnumerable<T> EnumHelix( Point pt ) {
			return NodeID.EnumHelix( pt )
				.SelectMany( n => EnumNodeGeos( (ulong)n, false ) )
			;
		}

		protected abstract int Compare( T? a, T? b );
		#region IReadOnlyCollection<T> interface
		int IReadOnlyCollection<T>.Count => shapes.Count;
		IEnumerator<T> IEnumerable<T>.GetEnumerator() => shapes.Select( t => t.geo ).GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((IEnumerable<T>)this).GetEnumerator();
		#endregion
		public void EnsureSorted() {
			if ( !dirtyFlag )
				return;

			// Sorts by node ID, then by Compare, matching the order Remove binary-searches on. The
			// subtraction is done in decimal because ulong minus ulong would wrap instead of going
			// negative.
			shapes.Sort( ( a, b ) => a.nodeID != b.nodeID ? Math.Sign( (decimal)a.nodeID - b.nodeID ) : Compare( a.geo, b.geo ) );

			dirtyFlag = false;
		}
	}

	public class PointsIndex : SpatialIndexBase<Point> {
		#region ctor
		public PointsIndex() { }
		public PointsIndex( IEnumerable<Point> geos ) : base( geos ) { }
		#endregion
		/// <summary>
		/// Each point is filed under the node NodeID.FromPoint gives for it.
		/// </summary>
		protected override ulong ResolveNodeID( Point geo ) => (ulong)NodeID.FromPoint( geo );
		/// <summary>
		/// Points of one node are ordered by x, then y, so Remove finds the point asked for.
		/// </summary>
		protected override int Compare( Point a, Point b ) => a.CompareTo( b );
		/// <summary>
		/// Writes the list in sorted order as "nodeId,x,y" with six invariant decimals, so
		/// coordinates are rounded on disk.
		/// </summary>
		public void Save( string fileName ) {
			EnsureSorted();

			using var wr = new StreamWriter( fileName );
			foreach ( var (nodeId, pt) in shapes ) {
				wr.WriteLine( FormattableString.Invariant( $"{nodeId},{pt.x:F6},{pt.y:F6}" ) );
			}
		}
		/// <summary>
		/// Lines are appended straight into shapes without setting dirtyFlag, so lookups rely on
		/// the file already being in the sorted order Save writes.
		/// </summary>
		public static PointsIndex Load( string fileName ) {
			var index = new PointsIndex();
			index.shapes.AddRange( File.ReadLines( fileName )
				.Select( line => line.Split( ',' ).Transform( parts => (ulong.Parse( parts[0], CultureInfo.InvariantCulture ), new Point( double.Parse( parts[1], CultureInfo.InvariantCulture ), double.Parse( parts[2], CultureInfo.InvariantCulture ) ))) )
			);
			return index;
		}

		/// <summary>
		/// Climbs from the point's node to its parents until a node (with its descendants) holds
		/// any point, returning null once the root is reached with nothing found. The closest point
		/// may lie just across that node's border, so the three same-depth neighbours around the
		/// corner nearest pt are searched as well.
		/// </summary>
		public Point? FindClosest( Point pt ) {
			var node = NodeID.FromPoint( pt );
			EnsureSorted();
			while ( true ) {
				if ( EnumNodeGeos( (ulong)node, true ).Any() )
					break;
				if ( node.depth <= 0 )
					return null;
				node = node.GetParent();
			}

			var nodes = Enumerable.Empty<NodeID>();
			if ( node.depth == 0 )
				nodes = [node];
			else {
				// Picks the corner with the smallest haversine distance to pt. For example, NW
				// (case 0) adds the nodes at X-1 and/or Y-1.
				switch ( new[] {
					(node.rect.NW, 0),	// 0
					(node.rect.SW, 1),	// 1
					(node.rect.SE, 2),	// 2
					(node.rect.NE, 3),	// 3
				}.OrderBy( t => SpatialUtils.HaversineDistance( t.Item1, pt ) ).First().Item2 ) {
					case 0:
						nodes = [
							node,
							new NodeID( true, node.X - 1, node.Y - 1, node.depth ),
							new NodeID( true, node.X, node.Y - 1, node.depth ),
							new NodeID( true, node.X - 1, node.Y, node.depth ),
						];
						break;
					case 1:
						nodes = [
							node,
							new NodeID( true, node.X - 1, node.Y, node.depth ),
							new NodeID( true, node.X - 1, node.Y + 1, node.depth ),
							new NodeID( true, node.X, node.Y + 1, node.depth ),
						];
						break;
					case 2:
						nodes = [
							node,
							new NodeID( true, node.X + 1, node.Y, node.depth ),
							new NodeID( true, node.X, node.Y + 1, node.depth ),
							new NodeID( true, node.X + 1, node.Y + 1, node.depth ),
						];
						break;
					case 3:
						nodes = [
							node,
							new NodeID( true, node.X, node.Y - 1, node.depth ),
							new NodeID( true, node.X + 1, node.Y - 1, node.depth ),
							new NodeID( true, node.X + 1, node.Y, node.depth ),
						];
						break;
				}
			}

			// The list is never empty because the first entry is the node found above, which holds
			// at least one point.
			return nodes.SelectMany( n => EnumNodeGeos( n.id, true ) ).OrderBy( p => SpatialUtils.HaversineDistance( p, pt ) ).First();
		}
	}
	/// <summary>
	/// Each shape is filed under the node FindContainingNode returns for its MBR. key2shape maps
	/// each non-empty key to the last shape added with it.
	/// </summary>
	public class SpatialIndex<T>( IEnumerable<T> geos ) : SpatialIndexBase<T>( geos ) where T : IShape {
		#region ctor
		public SpatialIndex() : this( [] ) { }
		#endregion
		protected override ulong ResolveNodeID( T geo ) => (ulong)NodeID.FindContainingNode( geo.MBR );
		protected override int Compare( T? a, T? b ) => a.CompareTo( b );

		protected Dictionary<string, T> key2shape = [];

		#region public
		public override void Add( T geo ) {
			base.Add( geo );
			if ( !string.IsNullOrEmpty( geo.Key ) )
				key2shape[geo.Key] = geo;
		}
		public override void AddRange( IEnumerable<T> range ) {
			base.AddRange( range );
			foreach ( var geo in range.Where( geo => !IsEmptyGeo( geo ) && !string.IsNullOrEmpty( geo.Key ) ) )
				key2shape[geo.Key] = geo;
		}
		/// <summary>
		/// The key entry is dropped whenever the key is present, whatever the base removal
		/// returned.
		/// </summary>
		public override bool Remove( T geo ) {
			var ret = base.Remove( geo );
			if ( !string.IsNullOrEmpty( geo.Key ) && key2shape.ContainsKey( geo.Key ) )
				key2shape.Remove( geo.Key );
			return ret;
		}
		public override void Clear() {
			base.Clear();

			key2shape.Clear();
		}
		/// <summary>
		/// Returns default for a key that was never added or has been removed.
		/// </summary>
		public T this[string key] => key2shape.TryGetValue( key, out var geo ) ? geo : default;
		#endregion
	}

	public class SpatialIndex : SpatialIndex<IGeography> {
		#region ctor
		public SpatialIndex() : this( [] ) { }

		public SpatialIndex( IEnumerable<IGeography> geos ) : base( geos ) { }
		#endregion
		#region public
		/// <summary>
		/// Returns the first indexed geography whose Contains accepts pt, or null if there is none.
		/// </summary>
		public IGeography Find( Point pt ) => EnumShapes( pt ).FirstOrDefault();
		/// <summary>
		/// Each node for the point is matched exactly by ID. The decimal subtraction avoids ulong
		/// wraparound, as in EnsureSorted. Candidates are then filtered with Contains.
		/// </summary>
		public IEnumerable<IGeography> EnumShapes( Point pt ) {
			EnsureSorted();

			return NodeID.EnumerateNodes( pt )
				.SelectMany( nodeId => shapes.BinarySearchMany( item => Math.Sign( (decimal)nodeId - item.nodeID ) ) )
				.Select( item => item.geo )
				.Where( geo => geo.Contains( pt ) )
			;
		}

		/// <summary>
		/// Geographies without areas are kept out of the index and out of the key map.
		/// </summary>
		protected override bool IsEmptyGeo( IGeography geo ) => geo.Areas.Count == 0;
		#endregion
	}

	/// <summary>
	/// M converts degrees to radians. Every stored value passes through Normalize.
	/// </summary>
	public struct Angle {
		internal const double M = Math.PI / 180.0;
		private double _rad;

		public Angle( double rad ) => _rad = Normalize( rad );
		public double Radians {
			readonly get => _rad;
			set => _rad = Normalize( value );
		}
		public double Degrees {
			readonly get => Radians / M;
			set => Radians = value * M;
		}

		/// <summary>
		/// Maps angles above π to negatives: 3π/2 gives -π/2.
		/// </summary>
		public readonly double SignedRadians => _rad <= Math.PI ? _rad : -Math.PI * 2 + _rad;
		public readonly double SignedDegrees => SignedRadians / M;

		/// <summary>
		/// The % operator keeps the sign of r, so negative results get 2π added: -π/2 becomes 3π/2.
		/// </summary>
		private static double Normalize( double r ) {
			r %= Math.PI * 2;
			if ( r < 0 )
				r += Math.PI * 2;
			return r;
		}

		public static Angle operator +( Angle a, Angle b ) => new( a.Radians + b.Radians );
		public static Angle operator -( Angle a, Angle b ) => new( a.Radians - b.Radians );

		/// <summary>
		/// Acos gives the unsigned angle in [0, π] from the x-axis, and the sign of dy picks the
		/// half-plane. Example: (0,0) to (0,-1) gives -π/2, stored as 3π/2. Coincident points
		/// divide zero by zero and yield NaN.
		/// </summary>
		public static Angle Calc( double x1, double y1, double x2, double y2 ) {
			var a = x2 - x1;
			var b = y2 - y1;
			return new( Math.Acos( a / Math.Sqrt( a * a + b * b ) ) * (b >= 0 ? 1 : -1) );
		}
		public static Angle Calc( Point a, Point b ) => Calc( a.x, a.y, b.x, b.y );
		public static Angle Calc( Segment seg ) => Calc( seg.begin.x, seg.begin.y, seg.end.x, seg.end.y );

		/// <summary>
		/// Returns the direction of the second segment minus the direction of the first, normalized
		/// to [0, 2π).
		/// </summary>
		public static Angle Calc( Point a, Point b, Point c, Point d ) => Calc( c, d ) - Calc( a, b );
		public static Angle Calc( Segment a, Segment b ) => Calc( b.begin.x, b.begin.y, b.end.x, b.end.y ) - Calc( a.begin.x, a.begin.y, a.end.x, a.end.y );

	}
}
