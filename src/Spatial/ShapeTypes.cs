namespace Spatial;

/// <summary>
/// A ShapeType is a property that defines geometric data in a layer.
/// A shape consists of an ordered collection of vertices; each vertex is an X, Y coordinates.
/// These structures allow fast access to geometries without having to read the entire collection of features.
/// </summary>
public enum ShapeTypes
{
    /// <summary>"No geometry" or "Null Shape" value - marker which can be used when shape is not detected.</summary>
    NullShape = 0,

    /// <summary>
    /// Represents a single coordinate (usually, an XY pair).
    /// Requires 16 bytes to store the single XY coordinate.
    /// </summary>
    Point = 1,

    /// <summary>
    /// Represents a set of one or more line segments
    /// (usually defined by a sequence of [X,Y] pairs of points) forming a "V" shaped feature.
    /// </summary>
    Polyline = 3,

    /// <summary>
    /// Represents a set of one or more rings and surface areas (usually defined by a sequence of [X,Y] pairs of points).
    /// </summary>
    Polygon = 5,

    /// <summary>
    /// A point or collection of point, arranged in "V" shape, forming a feature of multiple points.
    /// </summary>
    MultiPoint = 8
}
