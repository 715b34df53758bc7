/*
 * Reads tab-separated lines from a TextReader as records for a supplied schema, skipping the first
 * line when the schema has a header. Enumeration yields the same Record instance every time, with
 * its values and raw line replaced for each line, so callers that keep records past the next step
 * must copy them with ToArray. Dispose closes the reader unless leaveOpen was set.
 */
using DataFileTools.New;

namespace TextProcessing;

/// <summary>
/// IDataFileReader の TAB ファイル用の実装です。
/// </summary>
public sealed class TabReader : DataFileTools.New.IDataFileReader
{
	private readonly TextReader _reader;
	private readonly bool _leaveOpen;
	private readonly Record _reusableRecord;

	public DataFileTools.New.DataFileSchema Schema { get; }

	public TabReader(TextReader reader, DataFileTools.New.DataFileSchema schema, bool leaveOpen = false)
	{
		_reader = reader ?? throw new ArgumentNullException(nameof(reader));
		Schema = schema ?? throw new ArgumentNullException(nameof(schema));
		_leaveOpen = leaveOpen;

		// ループの中での生成とメモリ割り当てを防ぐためループの外で作る
		_reusableRecord = new Record(this);
	}

	/// <summary>
	/// Each call continues from the reader's current position, so a second enumeration does not
	/// restart the file and, with a header, drops another line.
	/// </summary>
	public IEnumerator<DataFileTools.New.IDataFileRecord> GetEnumerator()
	{
		// ヘッダーがある場合は、1行目をスキップする
		if (Schema.HasHeader)
		{
			_reader.ReadLine();
		}

		string line;
		while ((line = _reader.ReadLine()) != null)
		{
			var partitions = line.Split('\t');

			// 同じインスタンスを使いまわしているので値だけ差し替える
			_reusableRecord.CurrentValues = partitions;
			_reusableRecord.Line = line;

			// リターンインスタンスは同じものなので必要なら ToArray で呼び出し側でコピーすべし
			yield return _reusableRecord;
		}
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		=> GetEnumerator();

	public void Dispose()
	{
		if (!_leaveOpen)
			_reader.Dispose();
	}

	/// <summary>
	/// 内部で使われるレコード用クラスです。
	/// 返り値が IEnumerable の場合はこのクラスを返すのはよくないので、
	/// ToArray メソッドでコピーをつくってから yield return してください。
	/// </summary>
	public sealed class Record : DataFileTools.New.IDataFileRecord
	{
		private readonly TabReader _owner;

		internal string[] CurrentValues { get; set; } = System.Array.Empty<string>();
		public string Line { get; internal set; } = string.Empty;

		internal Record(TabReader owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// This indexes the split values of the current line rather than the schema, so a line with
		/// fewer tabs than fields throws for the missing positions.
		/// </summary>
		public string this[int index] => this.CurrentValues[index];

		public string this[string fieldName] => this[_owner.Schema.GetFieldIndex(fieldName)];

		public string[] ToArray() => (string[])this.CurrentValues.Clone();

		public int Count => this.CurrentValues.Length;
	}
}
