/*
 * Base for read-only lists whose subclasses supply only the indexer, Count and Dispose(bool);
 * enumeration and the dispose-finalizer pattern are built on those.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Search
{
    public abstract class ReadOnlyList<T> : IReadOnlyList<T>, IDisposable
    {
        public abstract T this[int index] { get; }

        public abstract int Count { get; }

        ~ReadOnlyList() { this.Dispose(false); }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing) { }

        public IEnumerator<T> GetEnumerator()
        {
            // Count is read once, when enumeration starts, and every item comes through the
            // indexer in index order.
            for(int i = 0, c = this.Count; i < c; i++)
                yield return this[i];
        }
        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
