/*
 * Holds the state shared by the DBF reader and writer: the parsed header, the column list, the
 * text encoding and one reusable record buffer.
 */
using System.Collections.Generic;
using System.Text;

namespace DBase
{
    public abstract partial class DbfBase
    {
        public uint ColumnCount => (uint)columns.Count;
        protected readonly List<Column> columns = new List<Column>();

        public Encoding Encoding { get; set; } = Encoding.UTF8;
        protected readonly byte[] buffer = new byte[1 << 16];
        protected Header hdr;
    }
}
