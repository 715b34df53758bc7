/*
 * Reads cell values from a fixed-width binary data file stored as an archive entry. The
 * constructor lays out every count as a column with its byte offset within a row. GetRawValue
 * turns a (row, column) pair into a file position, fetches 64 KiB blocks through a cache, and
 * joins two blocks when a value straddles them. GetValue and GetValues split that raw text into
 * per-period values under a lock on the adapter.
 */
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using System.Buffers;
using System.IO.Compression;

namespace welveren;

public sealed class LanvedorAdapter : IDataAdapter {
	private readonly Stream stream;
	private readonly DataContainers.Cache cache;
	private readonly int totalRowCount;
	private readonly (int Width, bool IsMultivalued, int Moffset, int Length, string Key, System.Text.Encoding Encoding)[] columns;
	private readonly Dictionary<string, int> columnMap;
	private int rowSize;
	private int timeSeriesSize;
	private ThreadLocal<string[]> tempValues;
	private const int BLOCK_SIZE = 65536;

	public LanvedorAdapter(RequestHost host)
	{
		Host = host;
		tempValues = new(() => new string[host.TimeSeries?.Length ?? 1]);
		timeSeriesSize = Math.Max(1, host.GetDataset().timeSeries?.Length ?? 0);

		var fileName = FileNamingConvention.GetDataFileName(host.DatasetName, host.TableSource.sl, host.TableSource.gc, host.TableSource.ci);

		stream = host.Archive.Entries[fileName].Open();

		// A column's byte length is the number of periods (for multivalued counts) times its
		// width, times 2 for UTF-16 strings. rowSize accumulates these lengths, so Moffset is the
		// running start. For example, a 4-wide ASCII column followed by a 3-wide multivalued
		// string column with 2 periods gives lengths 4 and 12, offsets 0 and 4, and a rowSize of
		// 16.
		columns = Host.Counts.Select(c => MiscUtils.Util.Transform((c.isMultivalued ? timeSeriesSize : 1) * c.width * (c.dataType == DataFileTools.DataType.String ? 2 : 1), w => ( Width: c.width, IsMultivalued: c.isMultivalued, Moffset: (rowSize += w) - w, Length: w, Key: c.key, Encoding: c.dataType == DataFileTools.DataType.String ? unicode : System.Text.Encoding.ASCII )))
							 .ToArray();

		columnMap = columns.Select(( col, n ) => ( col, n )).ToDictionary(t => t.col.Key, t => t.n);

		cache = new(1000, BLOCK_SIZE);
		totalRowCount = (int)(stream.Length / rowSize);
	}

	public RequestHost Host { get; init; }
	public int RowCount => totalRowCount;

	public void Dispose()
	{
		stream .Dispose();
		cache  .Dispose();
	}

	private string GetRawValue(int row, int column)
	{
		string ReadCrossBoundaryValue(byte[] buf1, byte[] buf2, int offset, int width, System.Text.Encoding enc)
		{
			Buffer.BlockCopy(buf1, offset, crossBnd, 0, BLOCK_SIZE - offset);
			// For example, an offset of 65530 and a width of 12 take 6 bytes from the end of the
			// first block and 6 from the start of the next.
			Buffer.BlockCopy(buf2, 0, crossBnd, BLOCK_SIZE - offset, width - BLOCK_SIZE + offset);
			return enc.GetString(crossBnd, 0, width);
		}

		static byte[] ReadBlock(int block, Stream stream, DataContainers.Cache cache)
		{
			lock (cache) {
				if (!cache.GetRef(block, out var buffer))
				{
					buffer = new byte[BLOCK_SIZE];
					stream.Seek((long)BLOCK_SIZE * block, SeekOrigin.Begin);
					int read = 0, n;
					// Loops because Read may return fewer bytes than asked for. At end of stream
					// the rest of the buffer stays zero.
					while (read < BLOCK_SIZE && (n = stream.Read(buffer, read, BLOCK_SIZE - read)) > 0)
						read += n;
					cache.PutRef(block, buffer);
				}

				return buffer;
			}
		}

		// Repeated reads of the same cell reuse the decoded string. This state and crossBnd are
		// guarded by the callers' lock.
		if (row == lastReadRow && column == lastReadColumn)
			return lastReadRawValue;

		var ( _, _, moffset, width, _, enc ) = columns[column];
		var moffsetI64 = moffset + (long)row * rowSize;
		var block = (int)(moffsetI64 / BLOCK_SIZE);
		var offset = (int)(moffsetI64 % BLOCK_SIZE);
		var crossBoundary = offset + width > BLOCK_SIZE;

		var buf1 = ReadBlock(block, stream, cache);
		lastReadRow = row;
		lastReadColumn = column;
		return lastReadRawValue = crossBoundary ? ReadCrossBoundaryValue(buf1, ReadBlock(block + 1, stream, cache), offset, width, enc) : enc.GetString(buf1, offset, width);
	}

	public string GetValue(int row, int column, int seriesNo)
	{
		lock (this)
		{
			if (row < 0)
				return string.Empty;

			var ( width, isMultivalued, _, _, _, _ ) = columns[column];
			if (!isMultivalued)
				seriesNo = 0;

			if (timeSeriesSize == 1)
				return GetRawValue(row, column).TrimEnd();
			if (seriesNo >= timeSeriesSize)
				throw new Exception("Invalid number of period.");

			// Width counts characters, so after decoding the slice is the same for ASCII and
			// UTF-16 columns.
			return GetRawValue(row, column).Substring(width * seriesNo, width).TrimEnd();
		}
	}

	public string[] GetValues(int row, int column)
	{
		lock (this)
		{
			var ( width, isMultivalued, _, _, _, _ ) = columns[column];
			if (!isMultivalued || timeSeriesSize == 1)
				throw new InvalidOperationException();

			// A per-thread array reused on every call, so callers must copy it before the next
			// call on the same thread.
			var result = tempValues.Value;
			if (row < 0)
			{
				Array.Clear(result, 0, result.Length);
				return result;
			}

			var rawValue = GetRawValue(row, column);
			for (int i = 0; i < timeSeriesSize; i++)
				result[i] = rawValue.Substring(width * i, width).TrimEnd();

			return result;
		}
	}
	private static readonly System.Text.Encoding unicode = new System.Text.UnicodeEncoding(false, false);
	private readonly byte[] crossBnd = new byte[BLOCK_SIZE];

	public int GetAbsoluteRowIndex(int rowIndex)
	{
		return rowIndex;
	}

	#region last read
	private int lastReadRow = -1, lastReadColumn = -1;
	private string lastReadRawValue = string.Empty;
	#endregion
}
