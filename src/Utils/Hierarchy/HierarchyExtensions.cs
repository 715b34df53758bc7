namespace Utils.Hierarchy;

/// <summary>
/// These helpers walk parent chains, flatten trees and build trees from flat lists. Traversals stop
/// on null parents or children.
/// </summary>
public static class HierarchyExtensions
{
    /// <summary>
    /// Represents a single item within a hierarchical data structure built from a flat input.
    /// </summary>
    /// <typeparam name="T">The type of the item stored in the node.</typeparam>
    private sealed class HierarchyItem<T>(T item) : IHierarchyItem<T>
    {
        /// <summary>
        /// Created on first AddChild, so leaf nodes do not allocate a list.
        /// </summary>
        private List<IHierarchyItem<T>>? _children;

        /// <inheritdoc/>
        public T Item { get; } = item;

        /// <inheritdoc/>
        public IHierarchyItem<T>? Parent { get; private set; }

        /// <inheritdoc/>
        public IReadOnlyList<IHierarchyItem<T>> Children => _children ?? (IReadOnlyList<IHierarchyItem<T>>)[];

        internal void AddChild(HierarchyItem<T> child)
        {
            _children ??= [];
            _children.Add(child);
            // Parent is set here only, so a node added to two parents reports the last one.
            child.Parent = this;
        }
    }

    /// <summary>
    /// Traverses a linked-list structure from a starting node up to the root (for reference types).
    /// </summary>
    /// <typeparam name="T">The type of the nodes.</typeparam>
    /// <param name="startNode">The node to start the traversal from.</param>
    /// <param name="parentSelector">A function that returns the parent of a given node.</param>
    /// <param name="order">The order of traversal. Defaults to BottomUp.</param>
    /// <returns>An enumerable of nodes representing the path.</returns>
    public static IEnumerable<T> AncestorsAndSelf<T>(this T startNode, Func<T, T?> parentSelector, TraversalOrder order = TraversalOrder.BottomUp)
        where T : class
    {
        // The choice between bottom-up and top-down is made eagerly, but bottom-up is lazy while
        // top-down walks the whole chain at call time.
        if (order == TraversalOrder.BottomUp) return AncestorsAndSelfBottomUp(startNode, parentSelector);
        else return AncestorsAndSelfTopDown(startNode, parentSelector);
    }

    /// <summary>
    /// Traverses a linked-list structure from a starting node up to the root.
    /// Overload for value types, such as integers representing IDs.
    /// </summary>
    /// <typeparam name="T">The type of the nodes.</typeparam>
    /// <param name="startNode">The node to start the traversal from.</param>
    /// <param name="parentSelector">A function that returns the parent of a given node.</param>
    /// <param name="order">The order of traversal. Defaults to BottomUp.</param>
    /// <returns>An enumerable of nodes representing the path.</returns>
    public static IEnumerable<T> AncestorsAndSelf<T>(this T startNode, Func<T, T?> parentSelector, TraversalOrder order = TraversalOrder.BottomUp)
        where T : struct
    {
        if (order == TraversalOrder.BottomUp) return AncestorsAndSelfBottomUp(startNode, parentSelector);
        else return AncestorsAndSelfTopDown(startNode, parentSelector);
    }

    /// <summary>
    /// Traverses a linked-list structure from a starting node up to the root, 
    /// excluding the starting node itself.
    /// </summary>
    /// <typeparam name="T">The type of the nodes.</typeparam>
    /// <param name="startNode">The node to start the traversal from.</param>
    /// <param name="parentSelector">A function that returns the parent of a given node.</param>
    /// <param name="order">The order of traversal. Defaults to BottomUp.</param>
    /// <returns>An enumerable of ancestor nodes.</returns>
    public static IEnumerable<T> Ancestors<T>(this T startNode, Func<T, T?> parentSelector, TraversalOrder order = TraversalOrder.BottomUp)
        where T : class
    {
        var parent = parentSelector(startNode);
        // Starts from the parent, so the start node is excluded. A node with no parent gives an
        // empty sequence.
        return parent != null ? parent.AncestorsAndSelf(parentSelector, order) : [];
    }

    /// <summary>
    /// Traverses a linked-list structure from a starting node up to the root, 
    /// excluding the starting node itself.
    /// Overload for value types, such as integers representing IDs.
    /// </summary>
    /// <typeparam name="T">The type of the nodes.</typeparam>
    /// <param name="startNode">The node to start the traversal from.</param>
    /// <param name="parentSelector">A function that returns the parent of a given node.</param>
    /// <param name="order">The order of traversal. Defaults to BottomUp.</param>
    /// <returns>An enumerable of ancestor nodes.</returns>
    public static IEnumerable<T> Ancestors<T>(this T startNode, Func<T, T?> parentSelector, TraversalOrder order = TraversalOrder.BottomUp)
        where T : struct
    {
        var parent = parentSelector(startNode);
        return parent.HasValue ? parent.Value.AncestorsAndSelf(parentSelector, order) : [];
    }

    /// <summary>
    /// Traverses a linked-list structure from a starting node up to the root (for reference types).
    /// </summary>
    /// <typeparam name="T">The type of the nodes.</typeparam>
    private static IEnumerable<T> AncestorsAndSelfBottomUp<T>(T startNode, Func<T, T?> parentSelector) where T : class
    {
        // The parent chain must end in null; a cycle makes this loop endless.
        T? currentNode = startNode;
        while (currentNode != null)
        {
            yield return currentNode;
            currentNode = parentSelector(currentNode);
        }
    }

    /// <summary>
    /// Traverses a linked-list structure from a starting node up to the root (for value types).
    /// </summary>
    /// <typeparam name="T">The type of the nodes.</typeparam>
    private static IEnumerable<T> AncestorsAndSelfBottomUp<T>(T startNode, Func<T, T?> parentSelector) where T : struct
    {
        // The nullable wrapper lets a value type mark the top of the chain with null. For example,
        // IDs 5 to 3 to null yield 5 and then 3.
        T? currentNode = startNode;
        while (currentNode != null)
        {
            yield return currentNode.Value;
            currentNode = parentSelector(currentNode.Value);
        }
    }

    /// <summary>
    /// Traverses a linked-list structure from the root down to a starting node (for reference types).
    /// </summary>
    /// <typeparam name="T">The type of the nodes.</typeparam>
    private static IEnumerable<T> AncestorsAndSelfTopDown<T>(T startNode, Func<T, T?> parentSelector) where T : class
    {
        // The stack reverses the bottom-up walk, so enumeration starts at the top and ends at
        // startNode. For example, the chain C to B to A yields A, B, C.
        var stack = new Stack<T>();
        for (T? currentNode = startNode; currentNode != null; currentNode = parentSelector(currentNode))
        {
            stack.Push(currentNode);
        }
        // The whole chain is read before returning, so parentSelector runs at call time rather
        // than during enumeration.
        return stack;
    }

    /// <summary>
    /// Traverses a linked-list structure from the root down to a starting node (for value types).
    /// </summary>
    /// <typeparam name="T">The type of the nodes.</typeparam>
    private static IEnumerable<T> AncestorsAndSelfTopDown<T>(T startNode, Func<T, T?> parentSelector) where T : struct
    {
        var stack = new Stack<T>();
        T? currentNode = startNode;
        while (currentNode != null)
        {
            stack.Push(currentNode.Value);
            currentNode = parentSelector(currentNode.Value);
        }
        return stack;
    }

    /// <summary>
    /// Flattens a collection of hierarchical items into a single, one-dimensional collection.
    /// This version is used when the source collection's type is the same as the children's type.
    /// Example: input is IEnumerable<Parent>, children property is IEnumerable<Parent>
    /// </summary>
    /// <typeparam name="T">The type of the items in the collection and their children.</typeparam>
    /// <param name="source">The collection of items to flatten.</param>
    /// <param name="childrenSelector">A function that returns the children of an item of the same type.</param>
    /// <returns>A flat enumerable of all items in the hierarchy.</returns>
    public static IEnumerable<T> Flatten<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> childrenSelector)
    {
        // Each root is flattened separately with its own visited set, so a node reachable from two
        // roots appears once under each.
        return source.SelectMany(item => item.Flatten(childrenSelector));
    }

    /// <summary>
    /// Flattens a single hierarchical item and its descendants into a one-dimensional collection.
    /// </summary>
    /// <typeparam name="T">The type of the item and its children.</typeparam>
    /// <param name="root">The root item to start flattening from.</param>
    /// <param name="childrenSelector">A function that returns the children of the root item.</param>
    /// <returns>A flat enumerable of all items in the subtree, including the root.</returns>
    public static IEnumerable<T> Flatten<T>(this T root, Func<T, IEnumerable<T>> childrenSelector)
    {
        // Delegates to FlattenWithLevel, so the order and duplicate handling are the same, with
        // the level dropped.
        foreach (var (_, item) in root.FlattenWithLevel(childrenSelector))
        {
            yield return item;
        }
    }

    /// <summary>
    /// Flattens a hierarchical collection and maps each item to a new form using the provided <paramref name="resultSelector"/>.
    /// This version is used when the source collection's type is different from the children's type.
    /// Example: input is IEnumerable<Parent>, children property is IEnumerable<Child>.
    /// </summary>
    /// <typeparam name="TSource">The type of the source items in the collection and their children.</typeparam>
    /// <typeparam name="TResult">The type of the results.</typeparam>
    /// <param name="source">The collection of items to flatten.</param>
    /// <param name="childrenSelector">A function that returns the children of a source item (of the same type).</param>
    /// <param name="resultSelector">A function that maps a source item to a result.</param>
    /// <returns>A flat enumerable of the mapped results.</returns>
    public static IEnumerable<TResult> Flatten<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, IEnumerable<TSource>> childrenSelector, Func<TSource, TResult> resultSelector)
    {
        return source.SelectMany(item => item.Flatten(childrenSelector, resultSelector));
    }

    /// <summary>
    /// Flattens a single hierarchical item and its descendants, mapping each to a new form with a <paramref name="resultSelector"/>.
    /// </summary>
    /// <typeparam name="TSource">The type of the source item and its children.</typeparam>
    /// <typeparam name="TResult">The type of the results.</typeparam>
    /// <param name="root">The root source item.</param>
    /// <param name="childrenSelector">A function that returns the children of a source item (of the same type).</param>
    /// <param name="resultSelector">A function that maps a source item to a result.</param>
    /// <returns>A flat enumerable of the mapped results.</returns>
    public static IEnumerable<TResult> Flatten<TSource, TResult>(this TSource root, Func<TSource, IEnumerable<TSource>> childrenSelector, Func<TSource, TResult> resultSelector)
    {
        // resultSelector is applied in pre-order as each item is reached.
        foreach (var (_, item) in root.FlattenWithLevel(childrenSelector))
        {
            yield return resultSelector(item);
        }
    }

    /// <summary>
    /// Flattens a hierarchical collection, including the hierarchical level of each item.
    /// This version is used when the source collection's type is the same as the children's type.
    /// Example: input is IEnumerable<Parent>, children property is IEnumerable<Parent>
    /// </summary>
    /// <typeparam name="T">The type of the items in the collection and their children.</typeparam>
    /// <param name="source">The collection of items to flatten.</param>
    /// <param name="childrenSelector">A function that returns the children of an item of the same type.</param>
    /// <returns>A flat enumerable of tuples, where each tuple contains the level and the item itself.</returns>
    public static IEnumerable<(int Level, T Item)> FlattenWithLevel<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> childrenSelector)
    {
        return source.SelectMany(item => item.FlattenWithLevel(childrenSelector));
    }

    /// <summary>
    /// Perform a iterative pre-order traversal (!). i.e. parent will be returned first then its children from the first until the last.
    /// Flattens a single hierarchical item and its descendants, including the hierarchical level of each item.
    /// </summary>
    /// <typeparam name="T">The type of the item and its children.</typeparam>
    /// <param name="root">The root item to start flattening from.</param>
    /// <param name="childrenSelector">A function that returns the children of the root item.</param>
    /// <returns>A flat enumerable of tuples, where each tuple contains the level and the item itself.</returns>
    public static IEnumerable<(int Level, T Item)> FlattenWithLevel<T>(this T root, Func<T, IEnumerable<T>> childrenSelector)
    {
        // The visited set drops repeated items by equality, which also stops cycles. A node shared
        // by two parents is yielded once, at the level where it is first reached.
        var visited = new HashSet<T>();
        var stack = new Stack<(int Level, T Item)>();

        stack.Push((0, root));

        while (stack.Count > 0)
        {
            var (level, current) = stack.Pop();

            // Checked on pop, not on push, so a repeated item may sit on the stack but is yielded
            // only once.
            if (visited.Add(current))
            {
                yield return (level, current);

                // A null child collection is treated as a leaf.
                var children = childrenSelector(current);

                if (children != null)
                {
                    // Children are pushed in reverse so the first child is popped first, giving
                    // pre-order. For example, children A and B are pushed as B then A, so A is
                    // yielded first.
                    foreach (var child in children.Reverse())
                    {
                        stack.Push((level + 1, child));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Flattens a hierarchical collection, yielding each item along with its direct parent.
    /// This version is used when the source collection's type is the same as the children's type.
    /// The parent of a top-level item will be <see langword="null"/>.
    /// Example: input is IEnumerable<Parent>, children property is IEnumerable<Parent>
    /// </summary>
    /// <typeparam name="T">The type of the items in the collection and their children. Must be a reference type.</typeparam>
    /// <param name="source">The collection of items to flatten.</param>
    /// <param name="childrenSelector">A function that returns the children of an item of the same type.</param>
    /// <returns>A flat enumerable of tuples, where each tuple contains the parent and the current item.</returns>
    public static IEnumerable<(T? Parent, T Item)> FlattenWithParent<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> childrenSelector)
        where T : class
    {
        return source.SelectMany(item => item.FlattenWithParent(childrenSelector));
    }

    /// <summary>
    /// Perform a iterative pre-order traversal (!). i.e. parent will be returned first then its children from the first until the last.
    /// Flattens a single hierarchical item and its descendants, yielding each item along with its direct parent.
    /// The parent of the root item will be <see langword="null"/>.
    /// </summary>
    /// <typeparam name="T">The type of the item and its children. Must be a reference type.</typeparam>
    /// <param name="root">The root item to start flattening from.</param>
    /// <param name="childrenSelector">A function that returns the children of the root item.</param>
    /// <returns>A flat enumerable of tuples, where each tuple contains the parent and the current item.</returns>
    public static IEnumerable<(T? Parent, T Item)> FlattenWithParent<T>(this T root, Func<T, IEnumerable<T>> childrenSelector)
        where T : class
    {
        // An item reachable from several parents is reported once, with the parent from the path
        // that reached it first.
        var visited = new HashSet<T>();
        var stack = new Stack<(T? Parent, T Item)>();

        // The root has no parent, so we push null as the first parent.
        stack.Push((null, root));

        while (stack.Count > 0)
        {
            var (parent, current) = stack.Pop();

            if (visited.Add(current))
            {
                // We yield the parent that we stored along with the current item.
                yield return (parent, current);

                var children = childrenSelector(current);
                if (children != null)
                {
                    // Pushed in reverse so siblings come out in their original order.
                    foreach (var child in children.Reverse())
                    {
                        // When pushing the children onto the stack, the current item becomes their parent.
                        stack.Push((current, child));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a hierarchical tree from a flat collection of items based on a key and a parent key.
    /// </summary>
    /// <typeparam name="TSource">The type of the source items.</typeparam>
    /// <typeparam name="TKey">The type of the key (e.g., int, Guid).</typeparam>
    /// <param name="source">The flat collection of items.</param>
    /// <param name="keySelector">A function to extract the unique key from an item.</param>
    /// <param name="parentKeySelector">A function to extract the parent key from an item. Returns null for root items.</param>
    /// <returns>A read-only list of root <see cref="IHierarchyItem{TSource}"/>.</returns>
    public static IReadOnlyList<IHierarchyItem<TSource>> BuildHierarchy<TSource, TKey>(
        this IEnumerable<TSource> source,
        Func<TSource, TKey> keySelector,
        Func<TSource, TKey?> parentKeySelector)
        where TKey : struct
    {
        return source.BuildHierarchy(keySelector, parentKeySelector, item => item);
    }

    /// <summary>
    /// Builds a hierarchical tree from a flat collection of items, transforming each item using a resultSelector.
    /// </summary>
    /// <typeparam name="TSource">The type of the source items.</typeparam>
    /// <typeparam name="TKey">The type of the key (e.g., int, Guid).</typeparam>
    /// <typeparam name="TResult">The type of the resulting item stored in the hierarchy.</typeparam>
    /// <param name="source">The flat collection of items.</param>
    /// <param name="keySelector">A function to extract the unique key from an item.</param>
    /// <param name="parentKeySelector">A function to extract the parent key from an item. Returns null for root items.</param>
    /// <param name="resultSelector">A function to transform the source item into the desired result type.</param>
    /// <returns>A read-only list of root <see cref="IHierarchyItem{TResult}"/>.</returns>
    public static IReadOnlyList<IHierarchyItem<TResult>> BuildHierarchy<TSource, TKey, TResult>(
        this IEnumerable<TSource> source,
        Func<TSource, TKey> keySelector,
        Func<TSource, TKey?> parentKeySelector,
        Func<TSource, TResult> resultSelector)
        where TKey : struct
    {
        // Keys must be unique; with duplicates the last item owns the key, and lookup[key] below
        // returns that node for every duplicate.
        var lookup = new Dictionary<TKey, HierarchyItem<TResult>>();
        var roots = new List<HierarchyItem<TResult>>();
        // The source is materialized because it is enumerated twice, once for each pass.
        var items = source as IReadOnlyList<TSource> ?? source.ToList();

        // Create all nodes and populate the lookup dictionary
        foreach (var item in items)
        {
            // All nodes are created first so that a child listed before its parent still finds it
            // in the second pass.
            var key = keySelector(item);
            var hierarchyItem = new HierarchyItem<TResult>(resultSelector(item));
            lookup[key] = hierarchyItem;
        }

        // Connect parents and children
        foreach (var item in items)
        {
            var key = keySelector(item);
            var parentKey = parentKeySelector(item);
            var hierarchyItem = lookup[key];

            // An item whose parent key is missing from the list becomes a root instead of being
            // dropped. A self-referencing item becomes its own child.
            if (parentKey != null && lookup.TryGetValue(parentKey.Value, out var parent))
            {
                parent.AddChild(hierarchyItem);
            }
            else
            {
                // This is a root item
                roots.Add(hierarchyItem);
            }
        }

        return roots;
    }

    /// <summary>
    /// Builds a hierarchical tree from a flat collection of items where hierarchy is defined by an integer level.
    /// This method assumes the items are sorted in a pre-order traversal manner.
    /// </summary>
    /// <typeparam name="TSource">The type of the source items.</typeparam>
    /// <param name="source">The flat, sorted collection of items.</param>
    /// <param name="levelSelector">A function to get the hierarchical level of an item (0 for root).</param>
    /// <returns>A read-only list of root <see cref="IHierarchyItem{TSource}"/>.</returns>
    public static IReadOnlyList<IHierarchyItem<TSource>> BuildHierarchy<TSource>(
        this IEnumerable<TSource> source,
        Func<TSource, int> levelSelector)
    {
        return source.BuildHierarchy(levelSelector, item => item);
    }

    /// <summary>
    /// Builds a hierarchical tree from a flat collection of items, transforming each item using a resultSelector,
    /// where hierarchy is defined by an integer level.
    /// This method assumes the items are sorted in a pre-order traversal manner.
    /// </summary>
    /// <typeparam name="TSource">The type of the source items.</typeparam>
    /// <typeparam name="TResult">The type of the resulting item stored in the hierarchy.</typeparam>
    /// <param name="source">The flat, sorted collection of items.</param>
    /// <param name="levelSelector">A function to get the hierarchical level of an item (0 for root).</param>
    /// <param name="resultSelector">A function to transform the source item into the desired result type.</param>
    /// <returns>A read-only list of root <see cref="IHierarchyItem{TResult}"/>.</returns>
    public static IReadOnlyList<IHierarchyItem<TResult>> BuildHierarchy<TSource, TResult>(
        this IEnumerable<TSource> source,
        Func<TSource, int> levelSelector,
        Func<TSource, TResult> resultSelector)
    {
        // The stack holds the current path from root to the last item, with the depth equal to the
        // stack count.
        var roots = new List<HierarchyItem<TResult>>();
        var levelStack = new Stack<HierarchyItem<TResult>>();

        foreach (var item in source)
        {
            var currentLevel = levelSelector(item);
            // Level 0 is a root. Each item must be at most one level deeper than the previous
            // item.
            if (currentLevel < 0)
                throw new ArgumentException("Level cannot be negative.", nameof(levelSelector));

            var hierarchyItem = new HierarchyItem<TResult>(resultSelector(item));

            // Unwind the stack until we find the correct parent for the current level.
            while (levelStack.Count > currentLevel)
            {
                levelStack.Pop();
            }

            // Check for invalid hierarchy jumps (e.g., from level 1 to 3)
            if (currentLevel > levelStack.Count)
                throw new InvalidOperationException($"Invalid level '{currentLevel}'. The hierarchy has a gap. The previous level was '{levelStack.Count - 1}'.");

            // Add the current item as a child of the parent at the top of the stack.
            if (levelStack.Count > 0)
            {
                levelStack.Peek().AddChild(hierarchyItem);
            }
            else
            {
                // If the stack is empty, it must be a root item (level 0).
                roots.Add(hierarchyItem);
            }

            // Push the current item onto the stack, making it a potential parent for subsequent items.
            levelStack.Push(hierarchyItem);
        }

        return roots;
    }

    /// <summary>
    /// Builds a hierarchical tree from a flat collection of structure items and transforms each key's value
    /// using the provided result selector function.
    /// </summary>
    /// <typeparam name="TStructure">The type of the source structure items.</typeparam>
    /// <typeparam name="TKey">The type of the unique key.</typeparam>
    /// <typeparam name="TResult">The type of the value returned by the result selector function.</typeparam>
    /// <param name="structureSource">The flat collection of items defining the tree structure.</param>
    /// <param name="keySelector">A function to extract the unique key from an item.</param>
    /// <param name="parentKeySelector">A function to extract the parent key from an item. Returns null for root items.</param>
    /// <param name="resultSelector">A function that takes the original key and returns the desired value.
    /// This function is called exactly once for each unique key to build the tree of hierarchy items.</param>
    /// <returns>A read-only list of root <see cref="IHierarchyItem{TResult}"/> containing the values returned by the resultSelector.</returns>
    public static IReadOnlyList<IHierarchyItem<TResult>> BuildHierarchyFromStructure<TStructure, TKey, TResult>(
        this IEnumerable<TStructure> structureSource,
        Func<TStructure, TKey> keySelector,
        Func<TStructure, TKey> parentKeySelector,
        Func<TKey, TResult> resultSelector)
    {
        // Materialized because the structure is enumerated twice.
        var structureList = structureSource as IReadOnlyList<TStructure> ?? structureSource.ToList();

        var lookup = new Dictionary<TKey, HierarchyItem<TResult>>();
        var roots = new List<HierarchyItem<TResult>>();

        // 1. Creates a HierarchyItem for each unique key by calling the resultSelector.
        foreach (var structure in structureList)
        {
            var key = keySelector(structure);

            // The key is checked first so resultSelector runs once per distinct key even when keys
            // repeat.
            if (!lookup.ContainsKey(key))
            {
                var finalValue = resultSelector(key);
                var hierarchyItem = new HierarchyItem<TResult>(finalValue);
                lookup[key] = hierarchyItem;
            }
        }

        // 2. Connects parents and children.
        foreach (var structure in structureList)
        {
            var key = keySelector(structure);
            var parentKey = parentKeySelector(structure);
            // Duplicate key entries each run this pass, so the same node can be added to a parent
            // or to roots more than once.
            var hierarchyItem = lookup[key];

            // For reference keys, null means root. For value-type keys, the null check never
            // fires, so a default key becomes a root only when no item has that key.
            if (parentKey != null && lookup.TryGetValue(parentKey, out var parent))
            {
                parent.AddChild(hierarchyItem);
            }
            else
            {
                // This is a root item.
                roots.Add(hierarchyItem);
            }
        }

        return roots;
    }
}
