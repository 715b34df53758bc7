/*
 * Tests two schema readers on the same two-row table, stored as CSV, as dBase and as dBase inside
 * a zip. The DataFileTools reader works from paths and stores a JSON description beside the file,
 * while the New analyzer works from streams. The last case checks how New.DataTypeDesc widens a
 * column's type as samples arrive.
 */
using System.IO.Compression;
using System.Text;
using DataFileTools;
using DataFileTools.New;
using DBase;
using Xunit;
using NewType = DataFileTools.New.DataType;

namespace welveren.Tests.Libraries;

public class DataFileToolsTests : IDisposable
{
	/// <summary>
	/// Each test instance gets its own unique temp folder, which Dispose deletes.
	/// </summary>
	readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dft" + Guid.NewGuid().ToString("N"))).FullName;
	public void Dispose() => Directory.Delete(dir, true);

	const string Csv = "NAME,POP\nAlpha,10\nBeta,300\n";

	/// <summary>
	/// Builds in memory a dBase table with a 10-wide text column and a 6-wide numeric column,
	/// holding the same two rows as Csv.
	/// </summary>
	static byte[] Dbf()
	{
		var ms = new MemoryStream();
		using (var dbf = new DbfOut(ms, true))
		{
			dbf.AddColumn("NAME", false, 10);
			dbf.AddColumn("POP", true, 6);
			dbf.Write(new[] { "Alpha", "10" });
			dbf.Write(new[] { "Beta", "300" });
		}
		return ms.ToArray();
	}

	string Make(string kind)
	{
		var path = Path.Combine(dir, "t." + kind);
		if (kind == "csv")
			File.WriteAllText(path, Csv);
		else if (kind == "dbf")
			File.WriteAllBytes(path, Dbf());
		else
			using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
			using (var s = zip.CreateEntry("t.dbf").Open())
				s.Write(Dbf(), 0, Dbf().Length);
		return path;
	}

	/// <summary>
	/// From CSV text POP becomes Short, since 300 is too large for a byte, but from a dBase numeric
	/// column it becomes Double. The zip is reported as DBF with IsCompressed set.
	/// </summary>
	[Theory]
	[InlineData("csv", DataFileTools.DataFileType.CSV, false, DataFileTools.DataType.Short)]
	[InlineData("dbf", DataFileTools.DataFileType.DBF, false, DataFileTools.DataType.Double)]
	[InlineData("zip", DataFileTools.DataFileType.DBF, true, DataFileTools.DataType.Double)]
	public void DataFile_DetectsFormatAndReadsRecords(string kind, DataFileTools.DataFileType type, bool compressed, DataFileTools.DataType popType)
	{
		var file = DataFile.Analyze(Make(kind));
		Assert.Equal(type, file.FileType);
		Assert.Equal(compressed, file.IsCompressed);
		Assert.True(file.Header);
		Assert.Equal(new[] { "NAME", "POP" }, file.Fields.Select(f => f.name));
		Assert.Equal(popType, file.Fields[1].dataType);
		Assert.Equal(new[] { "Alpha|10", "Beta|300" }, file.EnumerateValues().Select(r => string.Join("|", r)).ToArray());
	}

	[Fact]
	public void DataFile_ReusesItsJsonDescription()
	{
		var path = Make("csv");
		DataFile.Analyze(path);
		// Analyze writes a .json description beside the data file, and Load rebuilds the field
		// names and file type from it.
		Assert.True(File.Exists(Path.ChangeExtension(path, ".json")));
		var loaded = DataFile.Load(Path.ChangeExtension(path, ".json"));
		Assert.Equal(new[] { "NAME", "POP" }, loaded.Fields.Select(f => f.name));
		Assert.Equal(DataFileTools.DataFileType.CSV, loaded.FileType);
	}

	[Fact]
	public void DataFileAnalyzer_InfersCsvSchemaAndLeavesStreamOpen()
	{
		using var ms = new MemoryStream(Encoding.UTF8.GetBytes("NAME,POP,RATE,FLAG\nAlpha,10,1.5,1\nBeta,300,0.25,0\n"));
		// The types come from the samples: 10 and 300 give Short, 1.5 and 0.25 give Float, and 1
		// and 0 give Boolean. GetFieldIndex finds "RATE" from "rate" regardless of case, and the
		// stream stays open for the caller.
		var schema = DataFileAnalyzer.Analyze(ms, "t.csv", new AnalysisOptions());
		Assert.Equal(DataFileTools.New.DataFileType.CSV, schema.FileType);
		Assert.True(schema.HasHeader);
		Assert.Equal("String,Short,Float,Boolean", string.Join(",", schema.Fields.Select(f => f.DataType)));
		Assert.Equal(2, schema.GetFieldIndex("rate"));
		Assert.True(ms.CanRead);
	}

	[Fact]
	public void DataFileAnalyzer_DetectsDbf()
	{
		using var ms = new MemoryStream(Dbf());
		var schema = DataFileAnalyzer.Analyze(ms, "t.dbf", new AnalysisOptions());
		Assert.Equal(DataFileTools.New.DataFileType.DBF, schema.FileType);
		Assert.Equal(new[] { "NAME", "POP" }, schema.Fields.Select(f => f.Name));
		Assert.Equal("String,Double", string.Join(",", schema.Fields.Select(f => f.DataType)));
	}

	/// <summary>
	/// Samples are applied in turn and the type widens as needed: 0 and 1 fit Boolean, while adding
	/// 2 needs Byte. A date alone stays DateTime, but a value like "abc" that fits no narrower type
	/// ends in String, even after numbers or a date.
	/// </summary>
	[Theory]
	[InlineData(NewType.Boolean, "0", "1")]
	[InlineData(NewType.Byte, "0", "1", "2")]
	[InlineData(NewType.Float, "1.5", "0.5")]
	[InlineData(NewType.DateTime, "2024-01-05")]
	[InlineData(NewType.String, "1", "abc")]
	[InlineData(NewType.String, "2024-01-05", "abc", "1.5")]
	public void DataTypeDesc_StringTopsThePromotionLadder(NewType expected, params string[] values)
	{
		var desc = new DataFileTools.New.DataTypeDesc();
		foreach (var v in values)
			desc.ApplySample(v);
		Assert.Equal(expected, desc.DataType);
	}
}
