using System.Collections.Generic;

namespace Utils.Hierarchy;

/// <summary>
/// Contract-lite for a polyadic tree, suited for general tree traversal algorithms.
/// <para />
/// NOTES
/// ======
/// 1. This is a standard way to design such a hierarchy.
/// Note that the node type is a descendant (of the root node). 
/// This way, we can add new functionality to the tree easily without changing the core hierarchy logic.
/// 
/// 2. The "Parent" property was added for situations when the client code needs to climb up the hierarchy.
/// </summary>
public interface IHierarchyItem<out T>
{
    /// <summary>
    /// Payload of this node; the tree structure lives in Parent and Children.
    /// </summary>
    T Item { get; }
    /// <summary>
    /// Null only on the root node.
    /// </summary>
    IHierarchyItem<T>? Parent { get; }
    /// <summary>
    /// An empty list marks a leaf.
    /// </summary>
    IReadOnlyList<IHierarchyItem<T>> Children { get; }
}
