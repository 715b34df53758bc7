namespace DataContainers;

/// <summary>
/// Keeps up to capacity byte blocks by block number and drops the least recently used one when
/// a new block would exceed that. Blocks are stored and returned by reference, not copied.
/// Not thread-safe: callers lock around GetRef/PutRef.
/// </summary>
public sealed class Cache : IDisposable
{
	private readonly int capacity;
	private readonly Dictionary<int, LinkedListNode<(int key, byte[] block)>> map = new();
	// Most recently used first.
	private readonly LinkedList<(int key, byte[] block)> order = new();

	/// <param name="capacity">The most blocks kept at once.</param>
	/// <param name="blockSize">The size in bytes of the blocks the caller stores; blocks are kept as given.</param>
	public Cache(int capacity, int blockSize)
	{
		this.capacity = capacity;
	}

	/// <summary>Returns the block stored under key and marks it as recently used.</summary>
	public bool GetRef(int key, out byte[] block)
	{
		if (map.TryGetValue(key, out var node))
		{
			order.Remove(node);
			order.AddFirst(node);
			block = node.Value.block;
			return true;
		}
		block = null;
		return false;
	}

	/// <summary>Stores block under key, replacing an earlier block with the same key.</summary>
	public void PutRef(int key, byte[] block)
	{
		if (map.TryGetValue(key, out var node))
			order.Remove(node);
		else if (map.Count >= capacity && order.Last != null)
		{
			map.Remove(order.Last.Value.key);
			order.RemoveLast();
		}
		map[key] = order.AddFirst((key, block));
	}

	public void Dispose()
	{
		map.Clear();
		order.Clear();
	}
}
