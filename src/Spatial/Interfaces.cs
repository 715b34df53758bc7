using System;
using System.Collections.Generic;

namespace Spatial;

/// <summary>
/// Represents an atomic shape (the minimum element of any shape object) in the hierarchy of objects
/// that together define the geometry and topology of a feature. 
/// The shape object is a complete, self-contained definition of the geometry
/// of one instance of a feature using a coordinate system that is specific to the feature class's spatial reference (projection and datum).
/// Even though GISs store spatial data and their attributes separately, <see cref="IShape"/> object can be created from data in the spatial data repository 
/// so that it represents the effective properties of a feature.
/// </summary>
public interface IShape : IComparable<IShape>, IEquatable<IShape>
{
    /// <summary>
    /// The minimum rectangle which this shape fits in.
    /// </summary>
    Rectangle MBR { get; }

    /// <summary>
    /// Kind of geometry; it should agree with the sub-interface the shape implements, for instance
    /// Point for IPoint.
    /// </summary>
    ShapeTypes ShapeType { get; }

    /// <summary>
    /// The second parameter which will be used when comparing shapes. While <see cref="MBR"/>
    /// is a required but not enough for comparison because the points of different shapes might have the same envelope. 
    /// This parameter can be used when two shapes have the equal MBR's but we need to compare points as well.
    /// </summary>
    string Key { get; }

    /// <summary>
    /// Raw binary form of the geometry; its layout depends on ShapeType.
    /// </summary>
    byte[] Data();
}

/// <summary>
/// A segment (a directed straight line) lying in a plane that forms a bounded side in a polygon 
/// or connects two nodes of a polyline feature.
/// Note: we use the term "segment" from a mathematical point of view rather than cartographic point of view.
/// </summary>
public interface ISegment : IShape
{
    /// <summary>
    /// Order matters: the segment is directed from Begin to End.
    /// </summary>
    Point Begin { get; }
    Point End { get; }
}

/// <summary>
/// A set of one or more line <see cref="ISegment"/>s forming a "V" shaped feature.
/// </summary>
public interface ILine
{
    /// <summary>
    /// Vertices in drawing order, so consecutive points form the segments of the line.
    /// </summary>
    IReadOnlyList<Point> Points { get; }
}

/// <summary>
/// Points are independent locations and are not joined into segments.
/// </summary>
public interface IMultiPoint : IShape
{
    IReadOnlyList<Point> Points { get; }
}

public interface IPoint : IShape
{
    /// <summary>
    /// Carries a single coordinate pair, the only geometry of this shape.
    /// </summary>
    Point Point { get; }
}

/// <summary>
/// A feature that represents a linear object. It is characterized by being single part or multipart. 
/// Being a graphical representation of a drawing point, it includes such information as its position, color, etc.
/// </summary>
public interface IPolyLine : IShape
{
    /// <summary>
    /// One entry per part, so a single-part polyline has exactly one line.
    /// </summary>
    IReadOnlyList<ILine> Lines { get; }
}

/// <summary>
/// A place on the face of the earth and a piece of the world's surface, bounded by rings.
/// The bounding ring vertices are defining the center. Appropriate autoinflating is being used to define the real shape of polygon.
/// It can contain several internal holes.
/// There is no such entity so far in Manifold tables, so don't look for an extra move to implement it.
/// Polygon is necessary to represent spatial data which are limited by actual borders like geographical regions or any other areas.
/// *Manifold folded basic geometries into <see cref="IShape"/> to simplify operating them so since now we always consider polygon with holes, never just polygon,
/// which for example could be extracted from <see cref="IArea.Outer"/> field.
/// </summary>
public interface IPolygon 
{
    /// <summary>
    /// The minimum rectangle which this shape fits in.
    /// </summary>
    Rectangle MBR { get; }

    /// <summary>
    /// With loop set to true the sequence presumably repeats the first point at the end, closing
    /// the ring; with false that closing point is left out.
    /// </summary>
    IReadOnlyList<Point> Points(bool loop = false);

    /// <summary>
    /// Edges of the ring, each going from one vertex to the next.
    /// </summary>
    IReadOnlyList<Segment> Segments { get; }

    /// <summary>
    /// Area enclosed by this single ring; holes are handled at the IArea level.
    /// </summary>
    double Square { get; }
}

public interface IGeography : IShape
{
    string Name { get; }

    /// <summary>
    /// <para>`false` defines a CCW external boundary that encloses a hole. Following known to be fastest method of calculating the Square of area:</para>
    /// <para>S= -1/2 * Σ(Xi+1 - Xi)(Yi+1 + Yi)</para> (if the result is less than zero polygon is CW oriented).
    /// <para>`true` defines CW external boundary that is solid.</para>
    /// </summary>
    bool OuterClockwise { get; set; }
    /// <summary>
    /// Each area is an outer ring together with its holes; Square adds up over all of them.
    /// </summary>
    IReadOnlyList<IArea> Areas { get; }

    /// <summary>
    /// Checks if the polygon contains a specified point.
    /// </summary>
    bool Contains(Point p);

    /// <summary>
    /// Centroid is the area-weighted mean of all subareas.
    /// </summary>
    Point Centroid { get; }

    /// <summary>
    /// Total Square of all the areas (outers, excludes and nested outers) of the polygon.
    /// </summary>
    double Square { get; }
}

/// <summary>
/// Defined by polygon area that can be whether external or a hole and MBR.
/// </summary>
public interface IArea
{
    /// <summary>
    /// Envelope of the entire area, including .Outer and all .Interiors
    /// </summary>
    Rectangle MBR { get; }
    
    /// <summary>
    /// Main (external) polygon contour. Should be counter-clockwise oriented.
    /// </summary>
    IPolygon Outer { get; }

    /// All hole contours in this area. Should be clockwise oriented, but some tools create clockwise oriented excludes as well.
    IReadOnlyList<IPolygon> Exclude { get; }

    /// <summary>
    /// Contains .Outer contour followed by all .Interiors.
    /// </summary>
    IEnumerable<IPolygon> All { get; }
}
