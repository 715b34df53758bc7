/*
 * Keeps two dictionaries for lookup in both directions: Add stores each pair in Forward and,
 * swapped, in Reverse, while code outside the assembly can only read or overwrite entries through
 * the indexers.
 */
using System.Collections.Generic;

namespace MiscUtils;

public class BidirectionalDictionary<T1, T2> {
	public class Indexer<T3, T4> {
		public T4 this[T3 index] {
			get => _dictionary [index];
			set => _dictionary [index] = value;
		}

		internal void Add (T3 key, T4 value) => _dictionary.Add (key, value);

		public bool ContainsKey (T3 key) => _dictionary.ContainsKey (key);

		readonly Dictionary<T3, T4> _dictionary = [];
	}

	public Indexer<T1, T2> Forward { get; } = new ();
	public Indexer<T2, T1> Reverse { get; } = new ();

	public void Add (T1 t1, T2 t2) {
		Forward.Add (t1, t2);
		Reverse.Add (t2, t1);
	}
}
