/*
 * Presents a CSV file as rows of strings while a background task is still indexing it. The scanner
 * reads through its own stream and adds the byte offset after each line feed to lineOffsets. The
 * row indexer reads under that list's lock, seeks its own stream to one line's span and splits it.
 * A timer raises ReadRowCountChanged during the scan, and a continuation then releases the scan
 * stream and timer, sets ScanComplete and raises the event once more.
 */
using DataFileTools;
using Utils.Parsing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Timer = System.Threading.Timer;
using System.Threading.Tasks;

namespace DataView
{
    /// <summary>
    /// Adapter that wraps a CSV file in <see cref="IFileAdapter"/> interface.
    /// </summary>
    public class CsvFileAdapter : IFileAdapter
    {
        /// <summary>
        /// Description of the CSV file: its file name, whether the first line is a header, and its
        /// fields, which give the column count, names and types.
        /// </summary>
        private readonly DataFile dataFile;
        private readonly Stream fileStream;
        private readonly Stream scanStream;
        /// <summary>
        /// Holds the offset where each line starts, beginning at 0 and ending with the end-of-data
        /// offset, so it has one entry more than the lines it bounds.
        /// </summary>
        private readonly List<long> lineOffsets = new List<long>();
        /// <summary>
        /// Grows to the longest row read so far and is reused.
        /// </summary>
        private byte[] buffer = new byte[64 << 10];
        private byte[] scanBuffer = new byte[4 << 16];
        private Task scanTask;
        private readonly Timer updateTimer;
        private CancellationTokenSource cts = new CancellationTokenSource();
        private readonly IDictionary<string, string> countNames;

        public CsvFileAdapter(DataFile dataFile, IDictionary<string, string> countNames)
        {
            this.countNames = countNames;
            this.dataFile = dataFile ?? throw new ArgumentNullException(nameof(dataFile));
            fileStream = File.OpenRead(dataFile.FileName);
            scanStream = File.OpenRead(dataFile.FileName);             // Can't use BufferedStream here - it's read-ahead cache makes semi-random file reads impossible
            scanTask = Task.Run(ScanFileProc, cts.Token);
            // Starts after 300 ms and repeats every 500 ms, so views can refresh RowCount during
            // the scan.
            updateTimer = new Timer(_ =>
            {
                if (cts?.IsCancellationRequested == false)
                    ReadRowCountChanged?.Invoke(this, EventArgs.Empty);
            },
                null, dueTime: 300, period: 500);
            scanTask.ContinueWith(_ =>
            {
                scanStream?.Dispose();
                updateTimer?.Dispose();
                scanTask = null;
                ScanComplete = true;
                ReadRowCountChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        public string GetValue(int row, int column)
        {
            // Caches the last row, so reading a row cell by cell splits its line only once.
            if (lastRow != row)
                lastValues = this[lastRow = row];
            return lastValues == null || column < 0 || column >= lastValues.Length ? null : lastValues[column];
        }

        public string[] this[int index]
        {
            get
            {
                // Reads lineOffsets under its lock while the scanner appends to it, so a row can
                // only be served after the scanner has recorded the offset of the next line.
                lock (fileStream)
                lock (lineOffsets)
                {
                    // With a header line, row 0 is the second line.
                    if (dataFile.Header)
                        index++;
                    if (index < lineOffsets.Count - 1)
                    {
                        var start = lineOffsets[index];
                        // The span runs to the next line's start, so it includes the line feed,
                        // which Trim removes along with any carriage return.
                        var length = (int)(lineOffsets[index + 1] - start);
                        fileStream.Seek(start, SeekOrigin.Begin);
                        if (length > buffer.Length)
                            buffer = new byte[length];
                        fileStream.Read(buffer, 0, length);
                        var text = Encoding.UTF8.GetString(buffer, 0, length);
                        return (string[])Csv.CsvSplit(text.Trim(), ',', '"', int.MaxValue, CsvThreadSafetyMode.None);
                    }
                    else
                        return null;
                }
            }
        }

        public int ColumnCount => dataFile.Fields.Length;
        /// <summary>
        /// One less than the offsets for the closing entry, and one fewer again for a header:
        /// offsets 0, 4, 8, 12 give 3 rows, or 2 with a header.
        /// </summary>
        public int RowCount { get { lock (lineOffsets) return lineOffsets.Count - (dataFile.Header ? 2 : 1); } }
        public bool ScanComplete { get; private set; }
        public event EventHandler ReadRowCountChanged;

        public void Dispose()
        {
            fileStream?.Dispose();
            // Cancelling stops the scanner at its next chunk, since the token is checked once per
            // read.
            cts?.Cancel();
            cts?.Dispose();
        }

        #region implementation

        void ScanFileProc()
        {
            int totalRead = 0, n, bytesRemaining = 0;
            var position = 0L;
            lock (lineOffsets)
                lineOffsets.Add(0);
            while ((n = scanStream.Read(scanBuffer, 0, scanBuffer.Length)) != 0)
            {
                cts.Token.ThrowIfCancellationRequested();
                for (int i = 0; i < n; i++)
                {
                    // After a UTF-8 lead byte of 0xC0, 0xE0, or 0xF0 and above, the next 1, 2 or 3
                    // bytes are skipped unchecked. The count carries over into the next chunk.
                    if (bytesRemaining > 0)
                    {
                        bytesRemaining--;
                        continue;
                    }
                    byte b = scanBuffer[i];
                    // position + i + 1 is the file offset just after the line feed, where the next
                    // line starts.
                    if (b == 0x0a)
                        lock (lineOffsets)
                            lineOffsets.Add(position + (i + 1));
                    else if (b >= 0x80)
                    {
                        if (b >= 0xf0)
                            bytesRemaining = 3;
                        else if (b >= 0xe0)
                            bytesRemaining = 2;
                        else if (b >= 0xc0)
                            bytesRemaining = 1;
                    }
                }
                position += n;
            }
            // The final entry is added when no line feed was found or more than two bytes follow
            // the last one. A tail of one or two bytes gets no entry of its own.
            if (lineOffsets.Count < 2 || position - lineOffsets[^1] > 2)          // last line not ended with 0x0a?
                lock (lineOffsets)
                    lineOffsets.Add(position);                                    // Add EOF as last entry.
        }

        public bool GetColumn(int index, out string key, out string name, out DataType type)
        {
            if (index < dataFile.Fields.Length)
            {
                var f = dataFile.Fields[index];
                // Unnamed fields get a one-based key such as Column 3. name is looked up by key in
                // countNames and stays null if it is missing.
                key = f.name ?? $"Column {index + 1}";
                name = null;
                countNames?.TryGetValue(key, out name);
                type = f.dataType;
                return true;
            }
            key = null;
            name = null;
            type = DataType.Null;
            return false;
        }

        private string[] lastValues;
        /// <summary>
        /// -1 means no row is cached yet.
        /// </summary>
        private int lastRow = -1;

        #endregion
    }
}
