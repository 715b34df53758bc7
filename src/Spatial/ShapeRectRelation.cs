namespace Spatial;

/// <summary>
/// Result of testing a shape against a rectangle, used after an MBR-based first pass.
/// </summary>
public enum ShapeRectRelation
{
    /// <summary>
    /// Relationship through allows envelopes intersect
    /// because even if they intersect according to MBRs not all shapes necessarily intersect.
    /// </summary>
    None,
    /// <summary>
    /// The whole shape lies within the rectangle.
    /// </summary>
    ShapeInsideRect,
    /// <summary>
    /// The rectangle lies entirely within the shape.
    /// </summary>
    RectInsideShape,

    /// <summary>
    /// Point is part of an edge but not its endpoints; multi-ring intersects when any ring does.
    /// </summary>
    Intersect
}
