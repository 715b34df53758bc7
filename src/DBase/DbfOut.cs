/*
 * Writes a DBF table to a stream. Columns are added first; the first Write or Close then fixes
 * names and offsets and writes the header, and each Write appends one fixed-size record. Close
 * adds the end marker and, when the stream can seek, rewrites the first 32 bytes with the final
 * record count. Otherwise the count stays 0, which DbfIn replaces with one computed from the file
 * length when it can seek.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DBase
{
    public sealed partial class DbfOut : DbfBase, IDisposable
    {
        /// <summary>
        /// Text defaults to ASCII, and the same encoding is given to the BinaryWriter and used for
        /// field bytes.
        /// </summary>
        public DbfOut(Stream stream, bool leaveOpen = false, Encoding enc = null)
        {
            Encoding = enc ?? Encoding.ASCII;
            this.w = new BinaryWriter(stream, Encoding, leaveOpen);
        }

        public void AddColumn(string name, bool isNumeric, byte width, byte prec = 0)
        {
            // Columns are fixed once the header has been written, so adding one afterwards throws.
            if (writeFlag)
                throw new InvalidOperationException();
            columns.Add(new Column
            {
                name = name,
                fieldType = (byte)(isNumeric ? 'N' : 'C'),
                fieldWidth = width,
                fieldPrecision = prec
            });
        }

        public void AddColumn(string name, byte type, byte width, byte prec = 0)
        {
            if (writeFlag)
                throw new InvalidOperationException();
            columns.Add(new Column
            {
                name = name,
                fieldType = type,
                fieldWidth = width,
                fieldPrecision = prec
            });
        }

        public void AddColumn(string name, bool isNumeric, int width, int prec = 0)
        {
            // Checks the int arguments so the byte casts below can't wrap, for example 256
            // becoming 0.
            if (width < 0 || width > 255)
                throw new ArgumentOutOfRangeException(nameof(width));
            if (prec < 0 || prec > 255)
                throw new ArgumentOutOfRangeException(nameof(prec));
            AddColumn(name, isNumeric, (byte)width, (byte)prec);
        }

        public void AddColumn(string name, int type, int width, int prec = 0)
        {
            if (width < 0 || width > 255)
                throw new ArgumentOutOfRangeException(nameof(width));
            if (prec < 0 || prec > 255)
                throw new ArgumentOutOfRangeException(nameof(prec));
            AddColumn(name, (byte)type, (byte)width, (byte)prec);
        }

        private void WriteHeader()
        {
            if (!writeFlag)
            {
                ushort fieldStart = 1;
                var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0, e = columns.Count; i < e; i++)
                {
                    var col = columns[i];
                    // Names are cut to 10 characters; a cut name that repeats an earlier one ends
                    // in a number instead, for example POPULATION_2020 and _2021 give POPULATION
                    // and POPULATI_2.
                    var name = col.name.Length > 10 ? col.name.Substring(0, 10) : col.name;
                    // The prefix shortens as n grows: 9 - 1 = 8 characters for _2 to _9, and 7
                    // characters from _10 on, so names stay at 10 characters at most.
                    for (int n = 2; !names.Add(name); n++)
                        name = col.name.Substring(0, Math.Min(col.name.Length, 9 - n.ToString().Length)) + "_" + n;
                    col.name = name;
                    col.fieldStart = fieldStart;
                    // recordSize ends as 1 plus the sum of the widths: widths 10 and 8 give starts
                    // 1 and 11 and a recordSize of 19.
                    hdr.recordSize = fieldStart = (ushort)(fieldStart + col.fieldWidth);
                    columns[i] = col;
                }

                var now = DateTime.Now;
                hdr.version = 0x03;
                hdr.year = (byte)(now.Year - 1900);
                hdr.month = (byte)now.Month;
                hdr.day = (byte)now.Day;
                // 32 header bytes, 32 per column and one terminator: two columns give 97, and the
                // terminator lands at (2 + 1) * 32 = 96.
                hdr.headerSize = (ushort)(columns.Count * 32 + 33);

                hdr.Write(buffer, 0);
                for (int i = 0, e = columns.Count; i < e; i++)
                    columns[i].Write(buffer, 32 + 32 * i);
                buffer[(columns.Count + 1) * 32] = 0x0d; // Terminator
                w.Write(buffer, 0, hdr.headerSize);
                writeFlag = true;
            }
        }

        public void Write(string[] values)
        {
            if (values?.Length != columns.Count)
                throw new InvalidOperationException();
            WriteHeader();

            // Fills the record with spaces, which pads short values and sets byte 0, before the
            // first column.
            for (int i = 0, e = hdr.recordSize; i < e; i++)
                buffer[i] = 0x20;
            for (int i = 0, e = columns.Count; i < e; i++)
            {
                var bytes = Encoding.GetBytes(values[i] ?? string.Empty);
                var col = columns[i];
                // Copies at most the column width in bytes, so longer values are cut.
                Array.Copy(bytes, 0, buffer, col.fieldStart, Math.Min(bytes.Length, col.fieldWidth));
            }
            w.Write(buffer, 0, hdr.recordSize);
            recordCount++;
        }

        public void Close()
        {
            if (closed)
                return; // Dispose after an explicit Close
            closed = true;
            WriteHeader(); // A table with no records still needs its header.
            w.Write((byte)0x1a); // End of DBF
            // The count is known only now, so the 32-byte header is rebuilt in buffer with it.
            hdr.recordCount = recordCount;
            hdr.Write(buffer, 0);
            if (w?.BaseStream.CanSeek ?? false)
            {
                w?.BaseStream.Seek(0, SeekOrigin.Begin);
                w?.Write(buffer, 0, 32);
            }
            // Closes the stream too, unless leaveOpen was given to the constructor.
            w?.Close();
        }

        public void Dispose() => Close();

        #region private
        private readonly BinaryWriter w;
        private bool writeFlag;
        private bool closed;
        private uint recordCount;
        #endregion
    }
}
