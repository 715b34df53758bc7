/*
 * Writes the same two rows through the CSV, dBase and shapefile exporters into memory streams,
 * then checks what was written. CSV is checked as text, dBase is read back with DbfIn, and the
 * shapefile is checked through its dBase part, the byte lengths of its main and index files, and
 * fields at fixed offsets.
 */
using System.Text;
using DataExport;
using DBase;
using Spatial;
using Xunit;

namespace welveren.Tests.Libraries;

public class DataExportTests
{
	/// <summary>
	/// Each column is (name, numeric, width, decimals). The rows hold a comma and embedded quotes
	/// to exercise CSV quoting.
	/// </summary>
	static readonly (string name, bool isNumeric, int width, int decCount)[] Columns = [("NAME", false, 12, 0), ("POP", true, 6, 0)];
	static readonly string[][] Rows = [["Alpha, AK", "10"], ["Say \"hi\"", "2"]];

	[Fact]
	public void Csv_QuotesCellsAndReportsProgress()
	{
		var ms = new MemoryStream();
		var progress = new List<int>();
		using (var csv = new DataExportCsv(ms, ["NAME", "POP"]))
			csv.Export(Rows, Rows.Length, progress.Add);
		// Cells holding a comma or a quote are wrapped in quotes, with inner quotes doubled, and
		// lines end with Environment.NewLine. Two rows give three progress reports: 0, 50 and 100.
		Assert.Equal("NAME,POP\r\n\"Alpha, AK\",10\r\n\"Say \"\"hi\"\"\",2\r\n".Replace("\r\n", Environment.NewLine), Encoding.UTF8.GetString(ms.ToArray()));
		Assert.Equal(new[] { 0, 50, 100 }, progress);
	}

	[Fact]
	public void Dbf_WritesTheRowsAsRecords()
	{
		var ms = new MemoryStream();
		using (var dbf = new DataExportDbf(ms, Columns))
			dbf.Export(Rows);
		using var read = new DbfIn("t.dbf", new MemoryStream(ms.ToArray()));
		Assert.Equal(new[] { "NAME", "POP" }, read.Columns());
		read.GetColumn(1, out _, out var type, out _, out var width, out _);
		Assert.Equal(((byte)'N', 6), (type, width));
		Assert.Equal(new[] { "Alpha, AK|10", "Say \"hi\"|2" }, read.Records().Select(r => string.Join("|", r)).ToArray());
	}

	[Fact]
	public void Shapefile_WritesMatchingDbfShpAndShx()
	{
		MemoryStream dbf = new(), shp = new(), shx = new();
		using (var export = new DataExportShapefile(dbf, shp, shx, ShapeTypes.Point, Columns))
			export.Export(Rows.Select((r, n) => (r, (IShape)new PointShape(r[0], null, n, 10 + n))));
		using var read = new DbfIn("t.dbf", new MemoryStream(dbf.ToArray()));
		Assert.Equal(2u, read.RecordCount);
		var shpBytes = shp.ToArray();
		// A shapefile has a 100-byte header. Each point record takes 28 bytes (an 8-byte record
		// header, a 4-byte type and two 8-byte doubles), and each index record takes 8. The second
		// point's x therefore sits at 100 + 28 + 8 + 4.
		Assert.Equal(100 + 2 * 28, shpBytes.Length);
		Assert.Equal(100 + 2 * 8, shx.ToArray().Length);
		Assert.Equal(new byte[] { 0, 0, 0x27, 0x0A }, shpBytes.Take(4));
		Assert.Equal(1, BitConverter.ToInt32(shpBytes, 32));                 // shape type Point
		Assert.Equal(1.0, BitConverter.ToDouble(shpBytes, 100 + 28 + 12));    // second point x
	}
}
