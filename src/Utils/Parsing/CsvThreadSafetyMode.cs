namespace Utils.Parsing
{
    /// <summary>
    /// Specifies the thread-safety behavior for CSV/tab-delimited file reading operations.
    /// </summary>
    /// <remarks>
    /// <para>
    /// These settings apply to the <see cref="CsvParser"/> class when performing concurrent reads
    /// on the same file or stream.
    /// </para>
    /// <para>
    /// <b>Choosing the right mode:</b>
    /// - **Cached Read & <see cref="CsvThreadSafetyMode.Full"/>**: For read-only usage, thread safety implemented by caching lines with their offsets.
    /// In such scenario you will use most probably <see cref="CsvParser"/>.Count and <see cref="CsvParser"/>.GetRow() or scanning with <see cref="CsvRowReader"/>.
    /// This mode provides the best performance for concurrent random access but has higher memory usage.
    /// - **No Cached Read & <see cref="CsvThreadSafetyMode.None"/>**: For writing or sequential access.
    /// Use only when you need to write to the file or when reading the file sequentially  and need to store the lines via their offsets to parse them later.
    /// </para>
    /// </remarks>
    public enum CsvThreadSafetyMode
    {
        /// <summary>
        /// No thread safety; <see cref="CsvParser"/> will not synchronize access or cache lines.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Use this mode for writing operations to a CSV file.
        /// </para>
        /// <para>
        /// Reading and writing a file implies managing these resources with the reading and writing streams, which can lead to locking errors.
        /// One way to solve this is to guarantee exclusion of the operation.
        /// When using <see cref="CsvThreadSafetyMode.None"/> the <see cref="CsvParser"/> instance doesn't interfere in any way to force any thread-safety measures
        /// on the streams opened by the user before using it.
        /// </para>
        /// <para>
        /// For example, you create an instance of <see cref="CsvParser"/> and <see cref="WriteableCsvFileStreamResource"/>
        /// classes to write a set of lines to file. The operation result ends with a disposal of the resource, causing the file stream to be closed.
        /// This operation releases the resource that the parser internally uses (the file stream in Read) without giving the instance 
        /// the chance to read the lines from the file in order to store them in memory and allow subsequent read operation.
        /// So the instance will try to read the file when the read operation will happen probably causing an exception or getting corrupted state.
        /// When using <see cref="CsvThreadSafetyMode.None"/> the user must take care of releasing the resources in the correct order when required.
        /// </para>
        /// </remarks>
        None,

        /// <summary>
        /// Provides full thread safety and maximum performance for parallel read operations (GetRow, ParseLine).
        /// </summary>
        /// <remarks>
        /// <para>
        /// Use this mode to gain thread-safety for reading operations when using <see cref="CsvParser"/> instance from multiple threads.
        /// </para>
        /// <para>
        /// This is the recommended setting for any scenario where multiple threads need to read
        /// the same file concurrently.
        /// </para>
        /// <para>
        /// Uses an internal lock for file reading and a thread-safe (concurrent) cache to minimize I/O and parsing overhead.
        /// </para>
        /// </remarks>
        Full
    }
}
