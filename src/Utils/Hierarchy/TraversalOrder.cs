/*
 * Direction of a tree traversal: BottomUp, the zero default, or TopDown.
 */
namespace Utils.Hierarchy;

public enum TraversalOrder
{
    BottomUp = 0,
    TopDown
}
