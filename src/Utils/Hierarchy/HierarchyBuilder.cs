namespace Utils.Hierarchy;

/// <summary>
/// Builds a hierarchical structure from a flat list of items, based on a parent-child relationship.
/// This class creates a full hierarchy, including parent items that may not be in the original list.
/// </summary>
/// <typeparam name="TItem">The type of the items being processed.</typeparam>
/// <typeparam name="TKey">The type of the unique key used to identify each item.</typeparam>
public sealed class HierarchyBuilder<TItem, TKey>
{
    /// <summary>
    /// Must return null for a top item; a cycle in the parent chain is stopped only because a key
    /// already in the map ends the walk.
    /// </summary>
    private readonly Func<TItem, TItem?> _getParent;
    private readonly Func<TItem, TKey> _getKey;

    /// <summary>
    /// Computed lazily on the first Roots access and reset by each Build.
    /// </summary>
    private List<TItem>? _roots;
    private bool _isBuilt;

    /// <summary>
    /// Gets the list of root items in the hierarchy, sorted by the order in which they were first discovered.
    /// </summary>
    public IReadOnlyList<TItem> Roots
    {
        get
        {
            if (!_isBuilt)
                throw new InvalidOperationException("Build() must be called before accessing Roots.");

            if (_roots == null)
                _roots = CalculateRoots();

            return _roots;
        }
    }

    /// <summary>
    /// Internal node representing an item within the hierarchy with its children.
    /// </summary>
    private sealed class InternalNode(TItem originalItem)
    {
        public TItem OriginalItem { get; } = originalItem;
        public List<InternalNode> Children { get; } = [];
    }

    /// <summary>
    /// The insertion order of this map sets the order of Roots, which CalculateRoots enumerates.
    /// </summary>
    private readonly Dictionary<TKey, InternalNode> _nodeMap = [];

    /// <summary>
    /// Initializes a new instance of the <see cref="HierarchyBuilder{TItem, TKey}"/> class.
    /// </summary>
    /// <param name="getParent">A function that returns the parent of a given item. Should return <see langword="null"/> if the item has no parent.</param>
    /// <param name="getKey">A function that returns a unique key for a given item.</param>
    public HierarchyBuilder(Func<TItem, TItem?> getParent, Func<TItem, TKey> getKey)
    {
        _getParent = getParent ?? throw new ArgumentNullException(nameof(getParent));
        _getKey = getKey ?? throw new ArgumentNullException(nameof(getKey));
    }

    /// <summary>
    /// Processes the items to build the full hierarchy.
    /// </summary>
    /// <param name="items">The flat collection of items to process. Calling this again replaces the previously built hierarchy.</param>
    public void Build(IEnumerable<TItem> items)
    {
        // A rebuild discards all earlier nodes, so items from the previous call do not carry over.
        if (_isBuilt) // Allow rebuilding
        {
            _nodeMap.Clear();
            _roots = default;
        }

        foreach (var item in items)
        {
            AddPathToRoot(item);
        }

        _isBuilt = true;
    }

    /// <summary>
    /// Gets the children of a specific parent item from the built hierarchy.
    /// </summary>
    /// <param name="parent">The parent item to get the children for.</param>
    /// <returns>A collection of child items, or an empty collection if none are found.</returns>
    public IEnumerable<TItem> GetChildren(TItem parent)
    {
        if (!_isBuilt)
            throw new InvalidOperationException("Build() must be called before getting children.");

        // Lookup is by key only, so any item with the same key as a built node returns that node's
        // children.
        var key = _getKey(parent);
        if (_nodeMap.TryGetValue(key, out var node))
        {
            return node.Children.Select(c => c.OriginalItem);
        }

        // Unknown items give an empty sequence rather than an exception.
        return [];
    }

    /// <summary>
    /// Converts the built hierarchy structure into a new tree structure, where each node is created by the specified delegate.
    /// This allows transforming the generic hierarchy into a domain-specific tree that supports lazy-loading of children.
    /// </summary>
    /// <typeparam name="TNode">The type of the nodes in the target tree structure.</typeparam>
    /// <param name="createNode">A function that creates a new tree node given an original item and a collection of already created child nodes.</param>
    /// <returns>An enumerable of root nodes for the target tree structure.</returns>
    public IEnumerable<TNode> Convert<TNode>(Func<TItem, IEnumerable<TNode>, TNode> createNode)
    {
        if (!_isBuilt)
            throw new InvalidOperationException("Build() must be called before converting the hierarchy.");

        // The cache is shared across all roots in one Convert call, so a node reached twice is
        // created once and the same TNode instance is reused.
        var conversionCache = new Dictionary<TKey, TNode>();
        // Lazy: nodes are created only as the result is enumerated, and each enumeration starts
        // over from the same cache.
        return Roots.Select(rootItem => this.ConvertNode(rootItem, createNode, conversionCache));
    }

    /// <summary>
    /// Recursively converts a node from the internal hierarchy model to the target model.
    /// </summary>
    /// <typeparam name="TNode">The type of the node in the target model.</typeparam>
    /// <param name="item">The original item to convert.</param>
    /// <param name="createNode">The node creation function.</param>
    /// <param name="cache">A dictionary to cache converted nodes to avoid infinite loops.</param>
    /// <returns>The converted node.</returns>
    private TNode ConvertNode<TNode>(TItem item, Func<TItem, IEnumerable<TNode>, TNode> createNode, Dictionary<TKey, TNode> cache)
    {
        var key = _getKey(item);
        if (cache.TryGetValue(key, out var cachedNode))
            return cachedNode;

        // ToList forces child creation before the parent, so createNode always receives fully
        // built children.
        var childrenNodes = GetChildren(item).Select(child => this.ConvertNode(child, createNode, cache)).ToList();

        var newNode = createNode(item, childrenNodes);

        cache[key] = newNode;
        return newNode;
    }

    /// <summary>
    /// Walks from the item up through its parents, creating missing nodes and linking each to the
    /// one below, until it reaches the top or a node that already exists.
    /// </summary>
    private void AddPathToRoot(TItem leafItem)
    {
        InternalNode? childNode = null;
        TItem? currentItemInPath = leafItem;

        while (currentItemInPath != null)
        {
            // The first item seen for a key is stored; later items with the same key reuse that
            // node and keep its OriginalItem.
            var currentKey = _getKey(currentItemInPath);
            if (!_nodeMap.TryGetValue(currentKey, out var currentNode))
            {
                currentNode = new InternalNode(currentItemInPath);
                _nodeMap[currentKey] = currentNode;
            }
            else
            {
                // Joins the new branch to the existing path. Contains prevents a duplicate child
                // when the same item is built twice.
                if (childNode != null && !currentNode.Children.Contains(childNode))
                {
                    currentNode.Children.Add(childNode);
                }
                // The ancestors above an existing node are already linked, so the walk stops here.
                return; // Path already exists, no need to go further
            }

            if (childNode != null)
            {
                currentNode.Children.Add(childNode);
            }

            childNode = currentNode;
            currentItemInPath = _getParent(currentItemInPath);
        }
    }

    /// <summary>
    /// A root is any node that no other node lists as a child. Membership is checked by item
    /// equality, not by key.
    /// </summary>
    private List<TItem> CalculateRoots()
    {
        var allChildren = new HashSet<TItem>();
        foreach (var node in _nodeMap.Values)
        {
            foreach (var child in node.Children)
            {
                allChildren.Add(child.OriginalItem);
            }
        }

        var roots = new List<TItem>();
        // The first added nodes that are not children of anyone are the roots.
        foreach (var node in _nodeMap.Values)
        {
            if (!allChildren.Contains(node.OriginalItem))
            {
                roots.Add(node.OriginalItem);
            }
        }
        return roots;
    }
}
