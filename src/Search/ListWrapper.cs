/*
 * Presents a read-only list as a list of another element type by calling the converter on each
 * indexed read or enumerated item, so nothing is cached and repeated reads convert again.
 */
using System.Collections;

namespace Search
{
    internal sealed class ListWrapper<T1, T2>(IReadOnlyList<T1> list, Func<T1, T2> converter) : IReadOnlyList<T2>, IDisposable
    {
        private readonly IReadOnlyList<T1> _list = list;
        private readonly Func<T1, T2> _converter = converter;

        public T2 this[int index] => _converter(_list[index]);

        public int Count => _list.Count;

        public IEnumerator<T2> GetEnumerator()
        {
            foreach (var item in _list)
                yield return _converter(item);
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        /// <summary>
        /// Disposes the wrapped list only when it implements IDisposable; otherwise does nothing.
        /// </summary>
        public void Dispose() => (_list as IDisposable)?.Dispose();
    }
}
