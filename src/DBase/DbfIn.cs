/*
 * Reads DBF tables one record at a time from a file, any stream, or the .dbf entries of a zip
 * archive. The constructor parses the header and columns, then loads record 0 into the shared
 * buffer. MoveTo refills that buffer, and Field, Fields and RawData read from it, so values hold
 * only until the next move. On streams that can't seek, Seek moves only forward, by reading and
 * discarding bytes, using the pos count that Read keeps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Linq;
using System.IO.Compression;

namespace DBase
{
    public sealed partial class DbfIn : DbfBase, IDisposable
    {
        private readonly Stream s;
        private long pos;
        private bool leaveOpen;

        private const string ZIP_EXT = ".zip";
        private const string DBF_EXT = ".dbf";

        /// <summary>
        /// Opens the file for shared reading and owns the stream, so Dispose closes it.
        /// </summary>
        public DbfIn(string fileName) : this(fileName, new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read), false) { }
        /// <summary>
        /// Starts at uint.MaxValue so that MoveTo(0) in the constructor differs from it and reads
        /// the record.
        /// </summary>
        public uint CurrentRecord { get; private set; } = uint.MaxValue;

        public DbfIn(string fileName, Stream s, bool leaveOpen = false)
        {
            this.s = s;
            this.leaveOpen = leaveOpen;
            FileName = fileName;
            ReadHeader();
            MoveTo(0);
        }

        public void Dispose()
        {
            // Close file if we created it
            if (!leaveOpen)
                s?.Dispose();
        }

        public string FileName { get; }

        public int FindColumn(string columnName)
        {
            if (!String.IsNullOrEmpty(columnName))
                for (int i = 0, e = columns.Count; i < e; i++)
                    if (string.Compare(columns[i].name, columnName, StringComparison.OrdinalIgnoreCase) == 0)
                        return i;
            return -1;
        }

        /// <summary>
        /// Out of range, returns false with an empty name and zero numbers. start is the offset
        /// inside the record, and the first column starts at 1.
        /// </summary>
        public bool GetColumn(int index, out string name, out byte type, out int start, out int length, out int prec)
        {
            if (index < 0 || index >= columns.Count)
            {
                name = string.Empty;
                type = 0;
                start = length = prec = 0;
                return false;
            }
            var col = columns[index];
            name = col.name;
            type = col.fieldType;
            start = col.fieldStart;
            length = col.fieldWidth;
            prec = col.fieldPrecision;
            return true;
        }

        public string Field(int index)
        {
            if (index < 0 || index >= columns.Count)
                return null;
            // Decodes the column's bytes from the current record with Encoding and trims the
            // padding, so a blank field gives an empty string while a bad index gives null.
            return Encoding.GetString(buffer, columns[index].fieldStart, columns[index].fieldWidth).Trim();
        }

        public string[] Columns() => columns.Select(col => col.name).ToArray();
        public string[] Fields()
        {
            var r = new string[columns.Count];
            for (int i = 0, e = r.Length; i < e; i++)
                r[i] = Encoding.GetString(buffer, columns[i].fieldStart, columns[i].fieldWidth).Trim();
            return r;
        }

        public void MoveTo(uint rowNum)
        {
            // Skips the read when the record is already loaded, so repeated calls for the same row
            // cost nothing.
            if (CurrentRecord != rowNum)
            {
                // Records are fixed-size and follow the header: with headerSize 97 and recordSize
                // 20, record 3 starts at 97 + 3 * 20 = 157. The long cast keeps the product from
                // wrapping.
                Seek(hdr.headerSize + (long)rowNum * hdr.recordSize);
                Read(buffer, 0, hdr.recordSize);
                CurrentRecord = rowNum;
            }
        }

        /// <summary>
        /// Returns the shared buffer itself: only its first RecordSize bytes are the current
        /// record, and they change on the next move.
        /// </summary>
        public byte[] RawData() => buffer;

        #region private / protected members

        public uint RecordCount => hdr.recordCount;
        public ushort RecordSize => hdr.recordSize;

        /// <summary>
        /// Names are mapped to indexes up front, so an unknown name throws before any record is
        /// read. A null list selects every column in order.
        /// </summary>
        public IEnumerable<string[]> Records(string[] columnNames = null)
        {
            var cols = columnNames?.Select(s =>
            {
                var idx = this.FindColumn(s);
                if (idx < 0)
                    throw new Exception("Column '" + s + "' was not found");
                return idx;
            }).ToArray();
            if (cols == null)
                cols = Enumerable.Range(0, columns.Count).ToArray();
            return this.Records(cols);
        }

        public IEnumerable<string[]> Records(int[] columns)
        {
            // One array is filled and yielded for every record, so each step overwrites the array
            // yielded before it; callers that keep rows must copy them.
            string[] values = new string[columns.Length];
            // Walks the records in order from 0, which keeps Seek moving forward on streams that
            // can't seek.
            for (uint i = 0, c = RecordCount; i < c; i++)
            {
                MoveTo(i);
                for (int j = 0, e = columns.Length; j < e; j++)
                    values[j] = Field(columns[j]) ?? string.Empty;
                yield return values;
            }
        }


        /// <summary>
        /// Yields each record of every DBF found at path together with the DbfIn it came from. path
        /// is either one file or a directory searched with filter.
        /// </summary>
        public static IEnumerable<(DbfIn dbf, string[] values)> Records(string path, string[] columns = null, string filter = "*.*", Action<string> newFileHandler = null)
            => new DbfReader(path, columns, filter, newFileHandler);

        private sealed class DbfReader : IEnumerable<(DbfIn dbf, string[] values)>
        {
            private readonly string path;
            private readonly string filter;
            private readonly string[] columns;
            private readonly Action<string> newFileHandler;
            public DbfReader(string path, string[] columns, string filter, Action<string> newFileHandler)
            { this.path = path; this.columns = columns; this.filter = filter; this.newFileHandler = newFileHandler; }

            /// <summary>
            /// Lazy: each file or zip entry is opened only when reached and disposed once its
            /// records are done. The DbfIn in a tuple is therefore usable only during that step,
            /// and the values array is reused.
            /// </summary>
            public IEnumerator<(DbfIn, string[])> GetEnumerator()
            {
                var paths = File.Exists(path) ? new[] { path } : Directory.EnumerateFiles(path, filter ?? "*.*");
                foreach (var fn in paths)
                {
                    // Called once per file path, before a zip is opened, not once per entry inside
                    // it.
                    newFileHandler?.Invoke(fn);
                    if (System.IO.Path.GetExtension(fn).ToLowerInvariant() == ZIP_EXT)
                    {
                        using var z = System.IO.Compression.ZipFile.Open(fn, ZipArchiveMode.Read);
                        // Entries are matched by a .dbf extension in any case, and each entry
                        // stream is owned and closed by its DbfIn.
                        foreach (var zentry in z.Entries.Where(en => Path.GetExtension(en.Name).ToLowerInvariant() == DBF_EXT)) // find all DBF files
                            using (var dbf = new DbfIn(zentry.FullName, zentry.Open()))
                                foreach (var r in dbf.Records(columns))
                                    yield return(dbf, r);
                    }
                    else
                        using (var dbf = new DbfIn(fn))
                            foreach (var r in dbf.Records(columns))
                                yield return(dbf, r);
                }
            }
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        }

        /// <summary>
        /// On a seekable stream the position is set directly. Otherwise the distance from pos is
        /// skipped by reading into buffer, which overwrites the current record.
        /// </summary>
        private void Seek(long position)
        {
            if (s.CanSeek)
                s.Seek(position, SeekOrigin.Begin);
            else
            {
                long toRead = position - pos;
                if (toRead < 0)
                    throw new InvalidOperationException();  // Backward seek on non-seekable stream
                while (toRead > 0)                          // Forward seek - skip data
                {
                    var r = Read(buffer, 0, (int)Math.Min(toRead, buffer.Length));
                    if (r == 0)
                        throw new EndOfStreamException();
                    toRead -= r;
                }
            }
        }

        private void ReadHeader()
        {
            if (s.CanSeek)
                s.Seek(0, SeekOrigin.Begin);
            Read(buffer, 0, 32);
            hdr.Read(buffer);
            // The header is 32 bytes, then one 32-byte descriptor per column, then a terminator
            // byte. So headerSize 97 gives (96 / 32) - 1 = 2 columns, and a 0x0d met earlier stops
            // the loop.
            int columnCount = (hdr.headerSize - 1) / 32 - 1;
            ushort fieldStart = 1;
            for (int i = 0; i < columnCount; i++)
            {
                Read(buffer, 0, 32);
                if (buffer[0] == 0x0d)  // End of header?
                    break;
                var col = new Column();
                col.Read(buffer, ref fieldStart);
                columns.Add(col);
            }

            // Some files don't store proper record count - calculate it from file size if possible
            if (hdr.recordCount == 0 && s.CanSeek)
                hdr.recordCount = hdr.recordSize == 0 ? 0 : (uint)((s.Length - hdr.headerSize) / hdr.recordSize);
        }

        /// <summary>
        /// Loops because a stream may return fewer bytes than asked. It stops at count or at the
        /// end of the stream, and adds the bytes it got to pos, which Seek needs on streams that
        /// can't seek.
        /// </summary>
        private int Read(byte[] buffer, int offset, int count)
        {
            int position = 0;
            int n;
            do
            {
                n = s.Read(buffer, offset + position, count - position);
                position += n;
            } while (position < count && n > 0);
            pos += position;
            return position;
        }
        #endregion

        /// <summary>
        /// Opens the file only to check its 32-byte header: version 3, a month below 13, a day
        /// below 32, and a length that can hold the header and every record. Any exception gives
        /// false.
        /// </summary>
        public static bool IsDbf(string fileName)
        {
            try
            {
                Header hdr = new();
                var buffer = new byte[32];

                var fi = new FileInfo(fileName);
                if (fi.Length < 32)
                    return false;
                
                using (var s = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    s.Read(buffer, 0, 32);
                hdr.Read(buffer);
                return hdr.version == 3 
                    && hdr.month < 13 && hdr.day < 32 
                    && fi.Length >= (hdr.headerSize + hdr.recordSize * hdr.recordCount);
            }
            catch
            {
                return false;
            }
        }

        public static int[] FindColumns(string fileName, params string[] colNames) => FindColumns(fileName, true, colNames);

        /// <summary>
        /// colNames are looked up in the given order. With throwIfNotFound false, a missing name
        /// stays -1 in the result instead of throwing.
        /// </summary>
        public static int[] FindColumns(string fileName, bool throwIfNotFound, params string[] colNames)
        {
            int[] DoFindColumns(DbfIn dbf)
            {
                var result = colNames.Select(s => dbf.FindColumn(s)).ToArray();
                if (throwIfNotFound)
                    if (result.Any(idx => idx < 0))
                        throw new Exception("Column not found.");
                return result;
            }
            // For a zip, only the first .dbf entry is read, and First throws if there is none.
            if (Path.GetExtension(fileName).ToLowerInvariant() == ZIP_EXT)
            {
                using var z = System.IO.Compression.ZipFile.OpenRead(fileName);
                using (var stream = z.Entries.Where(e => Path.GetExtension(e.Name).ToLowerInvariant() == DBF_EXT).First().Open()) // find all DBF files
                using (var dbf = new DbfIn(fileName, stream))
                    return DoFindColumns(dbf);
            }
            else
                using (var dbf = new DbfIn(fileName))
                    return DoFindColumns(dbf);
        }

        public static string[] Columns(string fileName) => ColumnDefinitions(fileName).Select(col => col.name).ToArray();

        /// <summary>
        /// Uses the same zip rule as FindColumns. Each tuple holds the position, name, type byte,
        /// record offset, width and precision, taken while the file is open.
        /// </summary>
        public static (int index, string name, byte type, int start, int length, int prec)[] ColumnDefinitions(string fileName)
        {
            if (Path.GetExtension(fileName).ToLowerInvariant() == ZIP_EXT)
            {
                using var z = ZipFile.OpenRead(fileName);
                using (var stream = z.Entries.Where(e => Path.GetExtension(e.Name).ToLowerInvariant() == DBF_EXT).First().Open()) // find all DBF files
                using (var dbf = new DbfIn(fileName, stream))
                    return dbf.columns.Select((col, n) => (n, col.name, col.fieldType, (int)col.fieldStart, (int)col.fieldWidth, (int)col.fieldPrecision)).ToArray();
            }
            else
                using (var dbf = new DbfIn(fileName))
                    return dbf.columns.Select((col, n) => (n, col.name, col.fieldType, (int)col.fieldStart, (int)col.fieldWidth, (int)col.fieldPrecision)).ToArray();
        }
    }
}
