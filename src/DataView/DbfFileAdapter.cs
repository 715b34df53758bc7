/*
 * Exposes a DbfIn reader through IFileAdapter. The whole table is known once the header is read,
 * so the row-count event is never raised and ScanComplete is always true.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DataFileTools;
using DBase;

namespace DataView
{
    /// <summary>
    /// Adapter that wraps a DBF file in <see cref="IFileAdapter"/> interface.
    /// </summary>
    public sealed class DbfFileAdapter : IFileAdapter
    {
        private readonly DbfIn dbf;
        private readonly IDictionary<string, string> countNames;

        public DbfFileAdapter(string fileName, IDictionary<string, string> countNames, Encoding encoding = null)
        {
            this.countNames = countNames;
            // Encoding defaults to UTF-8 here.
            dbf = new DbfIn(fileName) { Encoding = encoding ?? Encoding.UTF8 };
        }
        event EventHandler IFileAdapter.ReadRowCountChanged { add { } remove { } }

        public int ColumnCount => (int)dbf.ColumnCount;
        public int RowCount => (int)dbf.RecordCount;
        public bool ScanComplete => true;

        public bool GetColumn(int index, out string key, out string name, out DataType type)
        {
            var res = dbf.GetColumn(index, out key, out var t, out _, out _, out _);
            // Only type C counts as text; every other DBF type, dates and logicals included, is
            // reported as Float.
            type = t == 'C' ? DataType.String : DataType.Float;
            name = null;
            countNames?.TryGetValue(key, out name);
            return res;
        }

        public string GetValue(int row, int column)
        {
            // Locked because MoveTo and Field share the reader's single record buffer; without the
            // lock another thread could move the reader between the two calls.
            lock (dbf)
            {
                dbf.MoveTo((uint)row);
                return dbf.Field(column);
            }
        }

        public string[] this[int index] { 
            get { 
                lock (dbf) 
                { 
                    dbf.MoveTo((uint)index); 
                    return dbf.Fields(); 
                } 
            } 
        }

        public void Dispose() => dbf.Dispose();
    }
}
