namespace Utils.Hierarchy;

/// <summary>
/// Performs a level-by-level comparison and reconciliation between a current tree structure and a source data model.
/// The comparer is type-agnostic, relying on delegates to perform operations on the specific node types.
/// </summary>
/// <typeparam name="TCurrent">The type of the node in the current, mutable tree.</typeparam>
/// <typeparam name="TSource">The type of the item in the source (read-only) data model.</typeparam>
/// <typeparam name="TKey">The type of the unique key used to match nodes between the two trees.</typeparam>
public sealed class HierarchyComparer<TCurrent, TSource, TKey>
    where TCurrent : class
    where TSource : class
{
    /// <summary>
    /// May return null; null is treated as no children during reconciliation.
    /// </summary>
    private readonly Func<TCurrent, IEnumerable<TCurrent>> _getCurrentChildren;
    private readonly Func<TSource, IEnumerable<TSource>> _getSourceChildren;
    private readonly Func<TCurrent, TKey> _getCurrentKey;
    private readonly Func<TSource, TKey> _getSourceKey;

    private readonly IEqualityComparer<TKey> _keyComparer;

    // Delegates for tree operations
    private readonly Func<TCurrent?, TCurrent?, TSource, TCurrent> _addNode; // (parent, insertionPoint, sourceItem)
    private readonly Action<TCurrent> _removeNode;
    private readonly Action<TCurrent, TSource> _updateNode; // For updating properties of matched nodes


    /// <summary>
    /// Initializes a new instance of the <see cref="HierarchyComparer{TCurrent, TSource, TKey}"/> class.
    /// </summary>
    /// <param name="getCurrentChildren">A function that returns the children of a node in the current tree.</param>
    /// <param name="getSourceChildren">A function that returns the children of a node in the source data.</param>
    /// <param name="getCurrentKey">A function that returns the unique key of a node in the current tree.</param>
    /// <param name="getSourceKey">A function that returns the unique key of an item in the source data.</param>
    /// <param name="addNode">A function that creates and inserts a new node into the current tree. Arguments are (parent, insertionPoint, sourceItemToAdd).</param>
    /// <param name="removeNode">An action that removes a node from the current tree.</param>
    /// <param name="updateNode">An action that updates properties of an existing matched node.</param>
    /// <param name="keyComparer">An optional equality comparer for the keys. If null, the default comparer for the key type is used.</param>
    public HierarchyComparer(
        Func<TCurrent, IEnumerable<TCurrent>> getCurrentChildren,
        Func<TSource, IEnumerable<TSource>> getSourceChildren,
        Func<TCurrent, TKey> getCurrentKey,
        Func<TSource, TKey> getSourceKey,
        Func<TCurrent?, TCurrent?, TSource, TCurrent> addNode,
        Action<TCurrent> removeNode,
        Action<TCurrent, TSource> updateNode,
        IEqualityComparer<TKey>? keyComparer = null)
    {
        _getCurrentChildren = getCurrentChildren;
        _getSourceChildren = getSourceChildren;
        _getCurrentKey = getCurrentKey;
        _getSourceKey = getSourceKey;

        _addNode = addNode;
        _removeNode = removeNode;
        _updateNode = updateNode;

        // The same comparer is used for the lookup and the seen-key set, so the two always agree
        // on what matches.
        _keyComparer = keyComparer ?? EqualityComparer<TKey>.Default;
    }

    /// <summary>
    /// Executes the comparison and reconciliation process.
    /// </summary>
    /// <param name="currentItems">The root items of the current, mutable tree.</param>
    /// <param name="sourceItems">The root items of the source data model.</param>
    public void Reconcile(IEnumerable<TCurrent> currentItems, IEnumerable<TSource> sourceItems)
    {
        ReconcileLevel(currentItems, sourceItems, default);
    }

    /// <summary>
    /// Adds and updates happen in source order before any removal, so stale nodes are still present
    /// while new siblings are positioned.
    /// </summary>
    private void ReconcileLevel(IEnumerable<TCurrent> currentItems, IEnumerable<TSource> sourceItems, TCurrent? parent)
    {
        // Ensure that sourceItems is evaluated only once
        var sourceList = sourceItems.ToList();

        // 1. Create dictionaries for fast lookup within the current level
        var currentLookup = new Dictionary<TKey, TCurrent>(_keyComparer);
        foreach (var current in currentItems)
        {
            // If current siblings share a key, the later one replaces the earlier one in the
            // lookup. The earlier one is then neither updated nor removed.
            currentLookup[_getCurrentKey(current)] = current;
        }

        var sourceKeys = new HashSet<TKey>(_keyComparer);
        // Existing nodes are not moved. A matched node only becomes the anchor for the next
        // addition, so reordered source items do not reorder current nodes.
        TCurrent? insertionPoint = default; // Start with the beginning as the insertion point

        // 2. Iterate through source items to determine additions and updates
        foreach (var sourceItem in sourceList)
        {
            // With duplicate source keys at one level, both match the same current node, which is
            // updated twice.
            var key = _getSourceKey(sourceItem);
            sourceKeys.Add(key);

            if (currentLookup.TryGetValue(key, out var matchedNode))
            {
                // Match Found: Update the node if desired
                _updateNode(matchedNode, sourceItem);
            }
            else
            {
                // No Match Found: This is a new addition. The node creation delegate will handle positioning
                // relative to the insertionPoint. The returned node becomes the new insertionPoint for the next iteration.
                matchedNode = _addNode(parent, insertionPoint, sourceItem);
            }

            // 3. Recursively reconcile the children of the (new or matched) node
            ReconcileLevel(
                _getCurrentChildren(matchedNode) ?? [],
                _getSourceChildren(sourceItem) ?? [],
                matchedNode
            );

            // Set the insertion point for the next sibling node
            insertionPoint = matchedNode;
        }

        // 4. Identify deletions 
        var keysToRemove = new List<TKey>();
        // Removal is collected first and performed afterwards, so the lookup is not changed while
        // it is being iterated.
        foreach (var currentKey in currentLookup.Keys)
        {
            if (!sourceKeys.Contains(currentKey))
            {
                keysToRemove.Add(currentKey);
            }
        }

        foreach (var keyToRemove in keysToRemove)
        {
            var nodeToRemove = currentLookup[keyToRemove];
            // Removing a node does not recurse here; its subtree goes with it only if removeNode
            // handles that.
            _removeNode(nodeToRemove);
        }

    }
}
