/*
 * Opens tab-separated files as readers that carry a schema. OpenReader reads the first line
 * through ReadHeader to build one String field per tab-separated column, named from the header or
 * Column_N, then wraps a read-only, read-shared FileStream in a TabReader. EnumerateRecords and
 * EnumerateValues drive that reader and copy each record, because the reader hands back one reused
 * record.
 */
using System.Runtime.CompilerServices;
using System.Text;
using DataFileTools.New;

namespace TextProcessing;

public static class TabFile
{
	public static DataFileTools.New.IDataFileReader OpenReader(string path, bool hasHeader, Encoding encoding)
	{
		encoding ??= Encoding.UTF8;

		// Without a header the first line still fixes the column count, so "a\tb\tc" gives
		// Column_1 through Column_3.
		List<DataFileTools.New.DataField>
			fields = ReadHeader(path, encoding)
				     .Select((name, i) => new DataFileTools.New.DataField(
					     hasHeader ? name.Trim() : $"Column_{i + 1}", // ヘッダーがない場合は Column_N が付与されます。
					     DataFileTools.New.DataType.String,
					     0, // メタデータの使用を諦めるため 0 を指定します
					     0, // メタデータの使用を諦めるため 0 を指定します
					     0, // メタデータの使用を諦めるため 0 を指定します
					     i)) // 0-based のインデックスを指定します（メタデータの列番号とは独立していますが、順序通りに並べています）
				     .ToList();

		DataFileSchema
			schema = new DataFileSchema(
				DataFileTools.New.DataFileType.TAB,
				false, // IsConnector
				path,
				hasHeader,
				fields,
				encoding);

		return new TabReader(new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read), encoding), schema);
	}

	public static IEnumerable<DataFileTools.New.IDataFileRecord> EnumerateRecords(string path, bool hasHeader = true, Encoding encoding = null)
	{
		using var reader = TabFile.OpenReader(path, hasHeader, encoding);
		foreach (var rec in reader)
		{
			// 安全のためにディープコピーしたレコードを渡します。
			yield return new DataFileTools.New.CopiedDataRecord(rec, reader.Schema);
		}
	}

	public static IEnumerable<string[]> EnumerateValues(string path, bool hasHeader = true, Encoding encoding = null)
	{
		using var reader = TabFile.OpenReader(path, hasHeader, encoding);
		foreach (var rec in reader)
		{
			// 安全のためにコピーした値の配列を渡します。
			yield return rec.ToArray();
		}
	}

	public static string[] ReadHeader(string path, Encoding encoding = null)
	{
		encoding ??= Encoding.UTF8;
		var fields = File.ReadLines(path, encoding)
						 .FirstOrDefault()?
						 .Split('\t');

		// An empty file yields an empty array, so OpenReader then builds a schema with no fields.
		return fields ?? Array.Empty<string>();
	}
}
