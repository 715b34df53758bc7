/*
 * Encodes quadtree cells over the (-180,-90,180,90) rectangle as 64-bit ids. It converts between
 * ids, grid coordinates, rectangles and points. There are two grids: the split-equal one halves
 * each cell at its center, while the other moves the split point by 5% of the cell size, in
 * opposite directions on odd and even levels; bit 63 tells them apart. Callers build ids from
 * points or coordinates, then walk parents, children and siblings, or enumerate cells near a point
 * or covering a rectangle, usually in both grids at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spatial
{
	/// <summary>
	/// Bit layout: bit 63 is 0 for the split-equal grid. Level i (1 to 21) owns three bits at shift
	/// 3*(21-i): bit value 4 marks the level as present, and the low two bits are the cell code (0
	/// NW, 1 NE, 2 SE, 3 SW). Present levels run contiguously from level 1, so 21 levels plus the
	/// flag fill all 64 bits.
	/// </summary>
	public struct NodeID
	{
		internal const int MAX_DEPTH = 21;

		internal int depth;

		public ulong id;

		/// <summary>
		/// Bounds of the cell; GetChild and FindContainingNode read it rather than recomputing it
		/// from the id.
		/// </summary>
		internal Rectangle rect;

		// cached
		int? x = null, y = null;

		public NodeID(ulong id)
			: this(id, CalcDepth(id), CalcNodeRect(id))
		{
		}

		/// <summary>
		/// Depth and rect must agree with id, since every other member trusts these fields.
		/// </summary>
		NodeID(ulong id, int depth, Rectangle rect)
		{
			this.id = id;
			this.depth = depth;
			this.rect = rect;
		}

		public NodeID(bool isSplitEqual, int x, int y, int depth)
			: this(CalcNodeId(isSplitEqual, x, y, depth))
		{ }

		/// <summary>
		/// Compute ID for node at specified (x, y) coordinates within a grid of (2**depth x 2**depth).
		/// </summary>
		public static ulong CalcNodeId(bool isSplitEqual, int x, int y, int depth)
		{
			// The grid at depth d is 2^d cells per side, and y counts down from the north edge.
			if (depth > MAX_DEPTH || x < 0 || x >= (1 << depth) || y < 0 || y >= (1 << depth))
			{
				throw new ArgumentException();
			}
			ulong node = (ulong)(isSplitEqual ? 0 : (1L << 63));
			for (int i = 1; i <= depth; i++)
			{
				// at each level, we're choosing one of 4 cells
				int index = 1 << (depth - i);
				// Example: x bit set and y bit clear gives index 3, which maps to code 1 (NE), so
				// row 0 is the northern row.
				int cellCodeIndex = ((x & index) != 0 ? 1 : 0) | ((y & index) == 0 ? 2 : 0);
				// Writes the presence flag plus the cell code for level i; level 1 lands in the
				// top triple.
				node |= (ulong)(4 | cellCodeToCellCode[cellCodeIndex].cellCode) << 3 * (MAX_DEPTH - i);
			}
			return node;
		}

		public int X
		{
			get
			{
				// The cache lives in this copy of the struct; a copy taken before the first read
				// computes it again.
				if (x == null)
				{
					int someX = CalcCoord(id, cellCodeToXcoord);
					x = someX;
					return someX;
				}
				return (int)x;
			}
		}

		public int Y
		{
			get
			{
				if (y == null)
				{
					int someY = CalcCoord(id, cellCodeToYcoord);
					y = someY;
					return someY;
				}
				return (int)y;
			}
		}

		public bool IsSplitEqual => GetSplitEqual(id);

		static bool GetSplitEqual(ulong id) => (id & (1UL << 63)) == 0;

		int CalcCoord(ulong id, int[] cellCodeMap)
		{
			int x = 0;
			for (int i = 1; i <= MAX_DEPTH; i++)
			{
				int shiftMag = 3 * (MAX_DEPTH - i);
				if (((1L << shiftMag + 2) & (long)id) == 0)
				{
					return x;
				}
				// Each present level appends one bit. Example: level 1 code 1 (NE) then level 2
				// code 3 (SW) gives X = 2*1+0 = 2 and Y = 2*0+1 = 1 in a 4x4 grid.
				x = 2 * x + cellCodeMap[(id >> shiftMag) & 0x3];
			}
			return x;
		}

		public static NodeID FromPoint(Point pt, bool splitEqual = true, int depth = MAX_DEPTH)
			=> new NodeID(GetNodeIdFromPoint(pt, splitEqual, depth));

		public NodeID GetChild(int n)
		{
			// child must be 0-3
			// can't get child from ID at or below MAX_DEPTH
			if (n < 0 || n > 3)
			{
				throw new ArgumentException("n");
			}
			if (depth < 0 || depth >= MAX_DEPTH)
			{
				throw new InvalidOperationException();
			}
			// The chosen corner matches cell code n, so the child's id bits and its rectangle
			// describe the same quadrant.
			Point childPt = n switch
			{
				0 => this.rect.NW,
				1 => this.rect.NE,
				2 => this.rect.SE,
				3 => this.rect.SW,
				_ => throw new ArgumentException("n")
			};
			// The split point is shifted exactly as CalcNodeRect does for level depth+1, so the
			// rectangle equals what recomputing from the new id would give.
			return new NodeID(this.id | ((ulong)n + 4) << 3 * (MAX_DEPTH - (depth + 1)),
				depth + 1,
				new Rectangle(GetSplitEqual(this.id) ? this.rect.Center : this.rect.Center + (this.rect.Width * .05 * (1 - (depth + 1) % 2 * 2), this.rect.Height * .05 * (1 - (depth + 1) % 2 * 2)), childPt));
		}

		public NodeID GetParent()
		{
			if (depth < 1) throw new Exception("No parent node");
			// The mask keeps bit 63 and the top depth-1 triples; for example, at depth 2 it keeps
			// the top 4 bits, dropping level 2.
			ulong id = this.id & MakeMask(1 + (depth - 1) * 3);
			return new NodeID(id, depth - 1, CalcNodeRect(id));
		}

		public NodeID GetSibling(int n)
		{
			if (n < 0 || n > 3)
			{
				throw new ArgumentException("n");
			}
			// Replaces this node's own level triple with n+4, keeping the grid flag and the
			// shallower levels.
			ulong sibling = this.id & MakeMask(1 + (this.depth - 1) * 3) | ((ulong)n + 4) << 3 * (MAX_DEPTH - this.depth);
			return new NodeID(sibling, this.depth, CalcNodeRect(sibling));
		}

		public IEnumerable<NodeID> ChildNodes()
		{
			for (int i = 0; i < 4; i++)
			{
				yield return this.GetChild(i);
			}
		}

		public int GetCell() => (int)((id >> 3 * (MAX_DEPTH - this.depth)) & 0x3);

		public static implicit operator ulong(NodeID n) => n.id;

		public static implicit operator NodeID(ulong id) => new NodeID(id);

		/// <summary>
		/// Is "BB" a parent of "BBC" or "BBCD"?
		/// </summary>
		public static bool IsParent(ulong parent, ulong child)
		{
			int parentDepth = CalcDepth(parent);
			int childDepth = CalcDepth(child);
			if (parentDepth >= childDepth)
			{
				return false;
			}
			ulong mask = MakeMask(1 + parentDepth * 3);
			ulong notMask = ~mask;
			// The mask includes bit 63, so ids from different grids never match. The parent must
			// have no bits below its depth, and the child must have at least one.
			return (parent & mask) == (child & mask) && (parent & notMask) == 0 && (child & notMask) != 0;
		}

		public static NodeID FindContainingNode(Rectangle rect)
		{
			var NW = FindContainingNode(rect, true);
			var SE = FindContainingNode(rect, false);
			// return the deeper
			return NW.depth < SE.depth ? SE : NW;
		}

		internal static NodeID FindContainingNode(Rectangle rect, bool splitEqual)
		{
			// start with NW corner
			var nodeId = FromPoint(rect.NW, splitEqual, MAX_DEPTH);
			// go up until finding node containing SE corner
			while (!nodeId.rect.Contains(rect.SE))
			{
				nodeId = nodeId.GetParent();
			}
			return nodeId;
		}

		public static IEnumerable<NodeID> EnumHelix(Point pt)
		{
			// center nodeId
			NodeID nodeId = FromPoint(pt, true, MAX_DEPTH), nodeId2 = FromPoint(pt, false, MAX_DEPTH);
			int x1 = nodeId.X, y1 = nodeId.Y, x2 = nodeId2.X, y2 = nodeId2.Y;
			yield return nodeId;
			yield return nodeId2;

			// Ring m is the border of a (2m+1)-wide square around each center: four sides of 2m
			// cells, 8m in all. Ring 0 yields nothing because both centers were already returned.
			for (int offset = 0; offset <= 1 << MAX_DEPTH; offset++)
			{
				// N, E, S, W
				for (int j = 0; j < 4; j++)
				{
					for (int i = 0, c = offset * 2; i < c; i++)
					{
						// Example for ring 1: N gives (-1,-1),(0,-1); E (1,-1),(1,0); S
						// (1,1),(0,1); W (-1,1),(-1,0).
						var (xoffset, yoffset) = offsetFuncs[j](i, offset);
						int x, y;
						x = x1 + xoffset;
						y = y1 + yoffset;
						// Cells outside the 2^21 grid are skipped, so rings near an edge yield
						// fewer nodes.
						if (x >= 0 && x < 1 << MAX_DEPTH && y >= 0 && y < 1 << MAX_DEPTH)
						{
							yield return new NodeID(true, x, y, MAX_DEPTH);
						}

						x = x2 + xoffset;
						y = y2 + yoffset;
						if (x >= 0 && x < 1 << MAX_DEPTH && y >= 0 && y < 1 << MAX_DEPTH)
						{
							yield return new NodeID(false, x, y, MAX_DEPTH);
						}
					}
				}
			}
		}

		static ulong MakeMask(int length)
		{
			System.Diagnostics.Debug.Assert(length > 0);
			// Sets the top length bits; a length of 64 gives all ones.
			return ulong.MaxValue << (64 - length);
		}

		
		public static int CalcDepth(ulong id)
		{
			// Searches from the deepest level up, relying on present levels being contiguous from
			// level 1. No presence bit means depth 0, the root.
			for (int i = MAX_DEPTH; i >= 1; i--)
			{
				if (((long)id & (4L << 3 * (MAX_DEPTH - i))) != 0)
				{
					return i;
				}
			}
			return 0;
		}

		public static Rectangle CalcNodeRect(ulong id)
		{
			Rectangle rc = (-180, -90, 180, 90);
			for (int i = 1; i <= MAX_DEPTH; i++)
			{
				ulong part = id >> (MAX_DEPTH - i) * 3;
				if ((part & 0x4) == 0)
				{
					return rc;
				}
				// In the non-split-equal grid, odd levels shift the center by -5% of width and
				// height, and even levels by +5%.
				Point center = GetSplitEqual(id) ? rc.Center : rc.Center + (rc.Width * .05 * (1 - i % 2 * 2), rc.Height * .05 * (1 - i % 2 * 2));
				switch (part & 0x3)
				{
					case 0:
						rc = new Rectangle(center, rc.NW);
						break;
					case 1:
						rc = new Rectangle(center, rc.NE);
						break;
					case 2:
						rc = new Rectangle(center, rc.SE);
						break;
					case 3:
						rc = new Rectangle(center, rc.SW);
						break;
				}
			}
			return rc;
		}

		public static ulong GetNodeIdFromPoint(Point pt, bool splitEqual = true, int depth = MAX_DEPTH)
		{
			ulong node = (ulong)(splitEqual ? 0 : (1L << 63));
			Rectangle rc = (-180, -90, 180, 90);
			for (int i = 1; i <= depth; i++)
			{
				Point center = splitEqual ? rc.Center : rc.Center + (rc.Width * .05 * (1 - i % 2 * 2), rc.Height * .05 * (1 - i % 2 * 2));
				// Bit 0 of cc means the east half and bit 1 the north half; the table turns this
				// into a cell code and the quadrant's outer corner.
				var cc = (pt.x < center.x ? 0 : 1) | (pt.y < center.y ? 0 : 2);
				var (code, f) = cellCodeToCellCode[cc];
				// Addition binds tighter than the shift, so 4+code lands in level i's triple.
				node |= 0x4 + (ulong)code << (MAX_DEPTH - i) * 3;
				rc = new Rectangle(center, f(rc));
			}
			return node;
		}

		static readonly (int cellCode, Func<Rectangle, Point> corner)[] cellCodeToCellCode = {
			(3, (rc)=>rc.SW),
			(2, (rc)=>rc.SE),
			(0, (rc)=>rc.NW),
			(1, (rc)=>rc.NE)
		};

		/// <summary>
		/// Both tables are indexed by cell code: east codes 1 and 2 give x bit 1, and south codes 2
		/// and 3 give y bit 1.
		/// </summary>
		static readonly int[] cellCodeToXcoord = { 0, 1, 1, 0 };

		static readonly int[] cellCodeToYcoord = { 0, 0, 1, 1 };

		/// <summary>
		/// Return the deepest child of a node, by OR'ing with deepest part. 
		/// </summary>
		public static ulong GetDeepestChild(ulong node) => node | ~MakeMask(CalcDepth(node) * 3 + 1);

		/// <summary>
		/// For a given nodeId, enumerate all its parents
		/// </summary>
		public static IEnumerable<ulong> EnumParentNodes(ulong nodeId)
		{
			// The first value is the root of the node's grid, with only bit 63 kept.
			yield return (nodeId & (1UL << 63));
			for (int i = 1; i <= MAX_DEPTH; i++)
			{
				if (((4L << ((MAX_DEPTH - i) * 3)) & (long)nodeId) == 0) break;
				ulong result = nodeId & MakeMask(1 + i * 3);
				// Stops before the node itself, so only ancestors follow the root.
				if (result == nodeId)
				{
					break;
				}
				yield return result;
			}
		}

		/// <summary>
		/// Given a rectangle, find all the distinct nodes with same width and height, sufficient to cover the rect.
		/// </summary>
		public static IEnumerable<NodeID> FindNodeGrid(Rectangle rect)
		{
			// start at depth 21 
			var nodeId = FromPoint(rect.NW, true, MAX_DEPTH);
			// The depth found in the split-equal grid is reused for both grids so all corner nodes
			// share one cell size.
			var scaledUp = ScaleUp(nodeId, rect);
			var nodeId2 = FromPoint(rect.NW, false, scaledUp.depth);
			var nodeId3 = FromPoint(rect.SE, true, scaledUp.depth);
			var nodeId4 = FromPoint(rect.SE, false, scaledUp.depth);
			foreach (var (topLeft, bottomRight) in new[] { (scaledUp, nodeId3), (nodeId2, nodeId4) })
			{
				// The NW corner has the smaller Y because Y counts from the north, so both ranges
				// run upward.
				for (int x = topLeft.X; x <= bottomRight.X; x++)
				{
					for (int y = topLeft.Y; y <= bottomRight.Y; y++)
					{
						yield return new NodeID(topLeft.IsSplitEqual, x, y, topLeft.depth);
					}
				}
			}
		}

		static NodeID ScaleUp(ulong nodeId, Rectangle rect)
		{
			NodeID nodeId2 = nodeId;
			// go up while the node is smaller than a quarter of the rect in both directions
			while (nodeId2.rect.Width < rect.Width / 4 && nodeId2.rect.Height < rect.Height / 4)
			{
				nodeId2 = nodeId2.GetParent();
			}
			return nodeId2;
		}

		public static IEnumerable<ulong> EnumerateNodes(Point pt)
		{
			NodeID nodeId1 = FromPoint(pt, true, MAX_DEPTH), nodeId2 = FromPoint(pt, false, MAX_DEPTH);
			// Yields 22 pairs, from depth 21 up to the root, split-equal id first: 44 ids in all.
			while (nodeId1.depth >= 0)
			{
				yield return nodeId1.id;
				yield return nodeId2.id;
				if (nodeId1.depth == 0)
				{
					yield break;
				}
				nodeId1 = nodeId1.GetParent();
				nodeId2 = nodeId2.GetParent();
			}
		}

		/// <summary>
		/// The sides of ring m in order N, E, S, W; as n runs from 0 to 2m-1, each side is walked
		/// clockwise, with negative y toward the north.
		/// </summary>
		static readonly Func<int, int, (int xoffset, int yoffset)>[] offsetFuncs = {
			(n,m) => (-m + n, -m),
			(n,m) => (m, -m + n),
			(n,m) => (m - n, m),
			(n,m) => (-m, m - n)
		};
	}
}
