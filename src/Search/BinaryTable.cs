using System.Collections.Generic;

namespace Search
{
    /// <summary>
    /// Extends the RandomAccessibleFile class by including a binary search method.
    /// </summary>
    /// <typeparam name="T">The type of the value records read from the binary file.</typeparam>
    /// <typeparam name="K">The type of the key to compare to the binary file records.</typeparam>
    public sealed class BinaryTable<T, K> : RandomAccessibleFile<T> where T : struct
    {
        /// <summary>
        /// Comparer of the searched key to a parsed record: negative when the key sorts before the
        /// record, zero on a match, positive when it sorts after. The file's records must be
        /// ordered so that this comparer is monotonic across them.
        /// </summary>
        private readonly System.Func<K, T, int> compareFunc;

        /// <summary>
        /// Creates a new instance of the BinaryTable class.
        /// </summary>
        /// <param name="fileName">Binary file address.</param>
        /// <param name="recordLength">Byte-length of the records in the binary file.</param>
        /// <param name="parseFunc">Converter for converting records from the binary file to instances of the
        /// <typeparamref name="T"/> type.</param>
        /// <param name="compareFunc">The comparer between <typeparamref name="K"/> and <typeparamref name="T"/> types.
        /// Should return an equavelancy of comparing the <typeparamref name="K"/> type key instance with the
        /// key instance in the unparsed binary file that was read.</param>
        /// <param name="forceInMemory">Flag for loading the whole binary file content into memory.</param>
        public BinaryTable(string fileName, int recordLength, System.Func<byte[], T> parseFunc,
            System.Func<K, T, int> compareFunc, bool forceInMemory = false) : base(
            fileName, recordLength, parseFunc, forceInMemory)
        {
            // The comparer is kept as given; every lookup method wraps it in a closure over the
            // key, so it is invoked once per probed record.
            this.compareFunc = compareFunc;
        }

        /// <summary>
        /// Tries to retrieves an instance of the <typeparamref name="T"/> type from the binary file by
        /// making a binary search for the <paramref name="key"/>, using the <see cref="compareFunc"/> as comparer
        /// function. The method doesn't throw an exception if the value is not found, instead it returns -1-index
        /// of the first element that is larger than <paramref name="key"/>.
        /// </summary>
        /// <param name="key">Key to search for.</param>
        /// <param name="isMultiple">Use <paramref name="true"/> to get the first element from the consuqtive 
        /// elements with the same key.</param>
        /// <returns>The index of the found value, or -1-index of the first element that is larger than <paramref name="key"/>.</returns>
        public int BinarySearch(K key, bool isMultiple = false) =>
            this.BinarySearch(item => this.compareFunc(key, item), isMultiple);

        /// <summary>
        /// Tries to retrieves a collection of instances of the <typeparamref name="T"/> type from the binary file by
        /// making a binary search for the <paramref name="key"/>, using the <see cref="compareFunc"/> as comparer
        /// function.
        /// </summary>
        /// <param name="key">Key to search for.</param>
        /// <returns>Found values.</returns>
        public IEnumerable<T> BinarySearchMany(K key) => this.BinarySearchMany(item => this.compareFunc(key, item));

        /// <summary>
        /// Tries to retrieves an instance of the <typeparamref name="T"/> type from the binary file by
        /// making a binary search for the <paramref name="key"/>, using the <see cref="compareFunc"/> as comparer
        /// function. The method returns a result that indicates if any value is found for the <paramref name="key"/>.
        /// </summary>
        /// <param name="key">Key to search for.</param>
        /// <param name="val">Instance of the <typeparamref name="T"/> type retrieved from the binary file.</param>
        /// <returns><paramref name="true"/> if a matching <paramref name="val"/> was found, and <paramref name="false"/>
        /// otherwise.</returns>
        public bool TryFind(K key, out T val) => this.TryFind(key, out val, this.compareFunc);

        /// <summary>
        /// Tries to retrieves an instance of the <typeparamref name="T"/> type from the binary file by
        /// making a binary search for the <paramref name="key"/>, using the <see cref="compareFunc"/> as comparer
        /// function. Instead of throwing an exception if the value is not found, the method simply returns
        /// <paramref name="null"/>.
        /// </summary>
        /// <param name="key">Key to search for.</param>
        /// <returns>Instance of the <typeparamref name="T"/> type with a matching key retrieved from the
        /// binary file.</returns>
        public T? Find(K key) => this.Find(item => this.compareFunc(key, item));

        /// <summary>
        /// Indicates if a record with the specified <param name="key"/>
        /// is contained in the binary file. The comparison is done
        /// using the <see cref="compareFunc"/> as comparer function.
        /// </summary>
        /// <param name="key">Key to search for.</param>
        /// <returns><paramref name="true"/> if the binary file contains a record with maching key,
        /// and <paramref name="false"/> otherwise.</returns>
        public bool ContainsKey(K key) => this.ContainsKey(item => this.compareFunc(key, item));

        /// <summary>
        /// Searches for a record with the specified <param name="key"/>
        /// and returns it. If the record with such key is not
        /// found, throws <see cref="KeyNotFoundException"/>.
        /// The comparison is done using the <see cref="compareFunc"/> as comparer function.
        /// </summary>
        /// <param name="key">Key to search for.</param>
        /// <returns>Instance of the <typeparamref name="T"/> type with a matching key retrieved from the binary file.</returns>
        public T Get(K key) => this.Get(item => this.compareFunc(key, item));
    }
}
