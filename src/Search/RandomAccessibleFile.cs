namespace Search
{
    /// <summary>
    /// A pin ng a random accessible file (preferably a binary one),
    /// providing the read-only list interface.
    /// </summary>
    /// <typeparam name="T">The type of the records that are being parsed
    /// from the file.</typeparam>
    /// <typeparam name="P">The type of the prefix parsed from the start of th
    /// file and then passed to all the other delegates for re-use - recurring
    /// logic optimisation.</typeparam>
    /// <remarks>Don't use for files that are written to, unless you are sure that
    /// there won't be any attempts to read the data right after writing.</remarks>
    /// <exception cref="EndOfStreamException" />
    public class RandomAccessibleFile<T, P> : ReadOnlyList<T>
    {
        /// <summary>
        /// Stream to read data from.
        /// </summary>
        private readonly Stream s;
        /// <summary>
        /// Single line length in bytes, calculated from the prefix data.
        /// </summary>
        private readonly int recordLength;
        /// <summary>
        /// Length of the prefix at the start of the file in bytes.
        /// </summary>
        private readonly int prefixLength;
        /// <summary>
        /// The buffer for reading a single record.
        /// </summary>
        private readonly byte[] recordBuffer;
        /// <summary>
        /// Data stored in memory for quicker access.
        /// </summary>
        private byte[]? preloadFileData;
        /// <summary>
        /// Converter function for parsing a record from the binary file,
        /// using the prefix data.
        /// </summary>
        private readonly Func<byte[], P, T> parseFunc;
        /// <summary>
        /// Data parsed from the prefix of the file.
        /// </summary>
        private readonly P prefixData;

        /// <summary>
        /// A pin ng a random accessible file (preferably a binary one),
        /// providing the read-only list interface.
        /// </summary>
        /// <param name="fileName">The name of the file to read from.</param>
        /// <param name="prefixLength">Length of the prefix at the start of the file in bytes.</param>
        /// <param name="recordLengthCalc">Calculates the record length from the prefix data.</param>
        /// <param name="parseFunc">Converter function for parsing a record from the binary file.</param>
        /// <param name="prefixReaderFunc">Converter function for parsing the prefix data.</param>
        /// <param name="forceInMemory">Forces reading the entire file at creation into memory as a
        /// byte array; files up to <see cref="MaxAutoInMemoryFileFize"/> bytes are read into memory anyway.</param>
        public RandomAccessibleFile(string fileName, int prefixLength, Func<P, int> recordLengthCalc,
            Func<byte[], P, T> parseFunc, Func<byte[], P> prefixReaderFunc, bool forceInMemory = false)
            : this(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read), prefixLength,
                recordLengthCalc, parseFunc, prefixReaderFunc, forceInMemory)
        { }

        // index of the last read record, for sequential reads
        private int lastRead = int.MinValue;

        /// <summary>
        /// A pin ng a random accessible file (preferably a binary one),
        /// providing the read-only list interface.
        /// </summary>
        /// <param name="s">The stream to read from.</param>
        /// <param name="prefixLength">Length of the prefix at the start of the file in bytes.</param>
        /// <param name="recordLengthCalc">Calculates the record length from the prefix data.</param>
        /// <param name="parseFunc">Converter function for parsing a record from the binary file.</param>
        /// <param name="prefixReaderFunc">Converter function for parsing the prefix data.</param>
        /// <param name="forceInMemory">Forces reading the entire file at creation into memory as a
        /// byte array; files up to <see cref="MaxAutoInMemoryFileFize"/> bytes are read into memory anyway.</param>
        public RandomAccessibleFile(Stream s, int prefixLength, Func<P, int> recordLengthCalc,
            Func<byte[], P, T> parseFunc, Func<byte[], P> prefixReaderFunc, bool forceInMemory = false)
        {
            // The in-memory decision uses the whole stream length, prefix included. Arrays are
            // limited to about 2 GB, so forceInMemory on larger streams fails here.
            if (forceInMemory || s.Length <= RandomAccessibleFile<T, P>.MaxAutoInMemoryFileFize)
            {
                this.preloadFileData = new byte[s.Length];
                s.CopyTo(new MemoryStream(this.preloadFileData));
            }
            this.s = s;
            this.prefixLength = prefixLength;
            // With data preloaded, the prefix reader receives the whole file buffer rather than
            // exactly prefixLength bytes, so it must only look at the leading bytes.
            this.prefixData = prefixReaderFunc(this.preloadFileData ?? this.ReadPrefixData());
            // The record length depends on the parsed prefix, so the prefix must be read before
            // the buffer and Count below can be sized.
            this.recordLength = recordLengthCalc(this.prefixData);
            this.parseFunc = parseFunc;
            this.recordBuffer = new byte[this.recordLength];
            // Trailing bytes that do not fill a whole record are ignored. For example, prefix 16,
            // record 10 and length 1036 give 102 records.
            this.Count = (int)((s.Length - prefixLength) / this.recordLength);
        }

        private byte[] ReadPrefixData()
        {
            this.s.Seek(0, SeekOrigin.Begin);
            var prefix = new byte[this.prefixLength];
            if (this.s.Read(prefix, 0, this.prefixLength) != this.prefixLength)
                throw new EndOfStreamException();
            return prefix;
        }

        public override T this[int index]
        {
            get
            {
                // The lock serialises access because the shared stream position, recordBuffer and
                // lastRead are all mutated per read.
                lock (this)
                {
                    // The long cast keeps the offset from overflowing int for files over 2 GB.
                    long offset = this.prefixLength + (long)index * this.recordLength;
                    if (preloadFileData != null)
                        Array.Copy(preloadFileData, offset, recordBuffer, 0, recordLength);
                    else if ((lastRead != index - 1
                        && this.s.Seek(offset, SeekOrigin.Begin) != offset)
                        || this.s.Read(recordBuffer, 0, recordLength) != recordLength)
                        throw new EndOfStreamException();
                    // Remembering the last index lets the next consecutive index skip the Seek,
                    // since the stream is already positioned right after that record.
                    lastRead = index;
                    // parseFunc receives the shared buffer, which is overwritten on the next read,
                    // so it must copy anything it keeps.
                    return parseFunc(recordBuffer, prefixData);
                }
            }
        }

        public override int Count { get; }

        /// <summary>
        /// The finalizer path (disposing false) does nothing; the stream is released only through
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.preloadFileData = null;
                this.s?.Dispose();
            }
        }

        /// <summary>
        /// Data parsed from the prefix of the file.
        /// </summary>
        public P Prefix => this.prefixData;

        /// <summary>
        /// Files up to this size in bytes are read entirely into memory at creation.
        /// </summary>
        public static int MaxAutoInMemoryFileFize { get; set; } = 314572800; // 300 MB
    }

    /// <summary>
    /// A pin of a random accessible file (preferably a binary one),
    /// providing the read-only list interface. This particular class
    /// is suitable for files, that have a fixed-length records and no prefix data,
    /// that is necessary for determining the records' length.
    /// </summary>
    /// <typeparam name="T">The type of the records that are being parsed
    /// from the file.</typeparam>
    /// <remarks>Don't use for files that are written to, unless you are sure that
    /// there won't be any attempts to read the data right after writing.</remarks>
    public class RandomAccessibleFile<T> : ReadOnlyList<T>
    {
        /// <summary>
        /// Stream to read data from.
        /// </summary>
        private readonly Stream s;
        /// <summary>
        /// Single line length in bytes for faster data location and
        /// fixed length buffer. Remains constant throughout the life of the file.
        /// </summary>
        private readonly int recordLength;
        /// <summary>
        /// The buffer for reading a single index in the <see cref="ReadOnlyList"/>.
        /// </summary>
        private readonly byte[] buffer;
        /// <summary>
        /// Data stored in memory for quicker access.
        /// </summary>
        private byte[]? data;
        /// <summary>
        /// Converter function for parsing an entire record array from the
        /// binary file for records.
        /// </summary>
        private readonly Func<byte[], T> parseFunc;

        /// <summary>
        /// A pin ng a random accessible file (preferably a binary one),
        /// providing the read-only list interface. This particular class
        /// is suitable for files, that have a fixed-length records and no prefix data,
        /// that is necessary for determining the records' length.
        /// </summary>
        /// <param name="fileName">The name of the file to read from.</param>
        /// <param name="recordLength">Single line length in bytes for faster data location and
        /// fixed length buffer. Remains constant throughout the life of the file.</param>
        /// <param name="parseFunc">Converter function for parsing an entire record array from the
        /// binary file for records.</param>
        /// <param name="forceInMemory">Forces reading the entire file at creation into memory as a
        /// byte array; files up to 300 MB are read into memory anyway.</param>
        public RandomAccessibleFile(string fileName, int recordLength, Func<byte[], T> parseFunc,
            bool forceInMemory = false) : this(new FileStream(fileName, FileMode.Open,
                FileAccess.Read, FileShare.Read), recordLength, parseFunc, forceInMemory)
        { }
        /// <summary>
        /// Starts at int.MinValue so that no index, including 0, counts as following the previous
        /// read; the first read always seeks.
        /// </summary>
        private int lastRead = int.MinValue;

        /// <summary>
        /// A pin ng a random accessible file (preferably a binary one),
        /// providing the read-only list interface. This particular class
        /// is suitable for files, that have a fixed-length records and no prefix data,
        /// that is necessary for determining the records' length.
        /// </summary>
        /// <param name="s">The stream to read from.</param>
        /// <param name="recordLength">Single line length in bytes for faster data location and
        /// fixed length buffer. Remains constant throughout the life of the file.</param>
        /// <param name="parseFunc">Converter function for parsing an entire record array from the
        /// binary file for records.</param>
        /// <param name="forceInMemory">Forces reading the entire file at creation into memory as a
        /// byte array; files up to 300 MB are read into memory anyway.</param>
        public RandomAccessibleFile(Stream s, int recordLength, Func<byte[], T> parseFunc, bool forceInMemory = false)
        {
            // Same size rule as the prefixed variant, but the limit here is a private constant
            // that MaxAutoInMemoryFileFize does not affect.
            if (forceInMemory || s.Length <= RandomAccessibleFile<T>.MAX_MEMORY)
            {
                this.data = new byte[s.Length];
                s.CopyTo(new MemoryStream(this.data));
            }
            this.s = s;
            this.recordLength = recordLength;
            this.parseFunc = parseFunc;
            this.buffer = new byte[recordLength];
            // There is no prefix, so a partial last record is dropped. For example, 1005 bytes
            // with 10-byte records gives 100.
            this.Count = (int)(s.Length / recordLength);
        }

        private const int MAX_MEMORY = 314572800; // 300 MB

        public override T this[int index]
        {
            get
            {
                lock (this)
                {
                    // The long cast prevents overflow of index * recordLength on large files.
                    long offset = (long)index * this.recordLength;
                    if (data != null)
                        Array.Copy(data, offset, buffer, 0, recordLength);
                    else if ((lastRead != index - 1
                        && this.s.Seek(offset, SeekOrigin.Begin) != offset) 
                        || this.s.Read(buffer, 0, recordLength) != recordLength)
                        throw new EndOfStreamException();
                    lastRead = index;
                    // The buffer is reused by every read, so parsed results must not keep a
                    // reference to it.
                    return parseFunc(buffer);
                }
            }
        }

        public override int Count { get; }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                this.data = null;
                this.s?.Dispose();
            }
        }
    }
}
