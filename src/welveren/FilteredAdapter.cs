/*
 * Presents a subset of another adapter's rows, in the order given by a list of absolute row
 * indexes, and forwards each read after translating the row.
 */
using Lanvedor.Reports;

namespace welveren;
public sealed class FilteredAdapter : IDataAdapter
{
	private readonly IReadOnlyList<int> filter;
	private readonly IDataAdapter coreAdapter;

	public FilteredAdapter(IDataAdapter coreAdapter, IReadOnlyList<int> filter)
	{
		this.coreAdapter = coreAdapter;
		this.filter = filter;
	}

	public int RowCount => filter.Count;
	public RequestHost Host => coreAdapter.Host;

	public void Dispose() => coreAdapter.Dispose();
	public string GetValue(int row, int column, int seriesNo = 0) => coreAdapter.GetValue(GetAbsoluteRowIndex(row), column, seriesNo);
	public string[] GetValues(int row, int column) => coreAdapter.GetValues(GetAbsoluteRowIndex(row), column);
	public int GetAbsoluteRowIndex(int rowNum)
	{
		lock (filter)
			try
			{
				// Negative rows pass through unchanged, and an index outside the list yields -1.
				return rowNum >= 0 ? filter[rowNum] : rowNum;
			}
			catch
			{
				return -1;
			}
	}
}
