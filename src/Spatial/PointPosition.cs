namespace Spatial;

/// <summary>
/// Position of the point in the coordinate system when 0,0 is the origin of <see cref="Segment"/>.
/// Values are common to 2D and 2.5D models - default for point position in 3D space is below to the origin.
/// </summary>
public enum PointPosition
{
    /// <summary>
    /// Arrangement of Vector((0,0),(a,b)) and Point(x,y) is Counterclockwise.
    /// </summary>
    Left = 0,

    /// <summary>
    /// Arrangement of Vector((0,0),(a,b)) and Point(x,y) is Clockwise.
    /// </summary>
    Right = 1,

    /// <summary>
    /// Arrangement of Vector((0,0),(a,b)) and Point(x,y) is on the same line but don't intersect.
    /// </summary>
    Behind = 2,

    /// <summary>
    /// Arrangement of Vector((0,0),(a,b)) and Point(x,y) is on the same line but don't intersect.
    /// </summary>
    Beyond = 3,

    /// <summary>
    /// Point(x,y)=(0,0)
    /// </summary>
    Origin = 4,

    /// <summary>
    /// Point(x,y)=(a,b)
    /// </summary>
    Destination = 5,

    /// <summary>
    /// Point(x,y) is on the Vector((0,0),(a,b)).
    /// </summary>
    Between=6
}
