/*
 * Writes dBASE tables into memory streams and reads them back through two APIs: DbfOut and DbfIn,
 * which work with column names and string records, and DbfWriter, DbfSchema, DbfTable and
 * DbfReadWriteTable, which work from a field schema. Besides the decoded values, the tests check
 * raw bytes such as the version byte, the first record's flag byte and the end-of-file marker, and
 * the exact file length.
 */
using DBase;
using DBase.New;
using Xunit;

namespace welveren.Tests.Libraries;

public class DBaseTests
{
	/// <summary>
	/// The callback adds columns and records, disposing the DbfOut finishes the file, and the
	/// stream is rewound for reading; since the stream is read after the writer is disposed, the
	/// true argument must leave it open.
	/// </summary>
	static MemoryStream WriteDbf(Action<DbfOut> fill)
	{
		var ms = new MemoryStream();
		using (var dbf = new DbfOut(ms, true))
			fill(dbf);
		ms.Position = 0;
		return ms;
	}

	[Fact]
	public void DbfOut_WrittenRecordsReadBackWithDbfIn()
	{
		using var ms = WriteDbf(dbf =>
		{
			dbf.AddColumn("NAME", false, 10);
			dbf.AddColumn("POP", true, 8);
			dbf.Write(new[] { "Alpha", "120" });
			// A null value is written as an empty field and reads back as "", which is why the
			// joined row is "Beta|".
			dbf.Write(new[] { "Beta", null });
		});
		using var dbf = new DbfIn("t.dbf", ms, true);
		Assert.Equal(new[] { "NAME", "POP" }, dbf.Columns());
		Assert.Equal(2u, dbf.RecordCount);
		Assert.Equal(new[] { "Alpha|120", "Beta|" }, dbf.Records().Select(r => string.Join("|", r)).ToArray());
		// "pop" finds POP at index 1, so the column lookup ignores case.
		Assert.Equal(1, dbf.FindColumn("pop"));
	}

	[Fact]
	public void DbfOut_CloseWithoutRecordsWritesValidHeader()
	{
		using var ms = WriteDbf(dbf => dbf.AddColumn("NAME", false, 10));
		var bytes = ms.ToArray();
		// 0x03 is the version byte of a dBASE III file without memo.
		Assert.Equal(0x03, bytes[0]);
		Assert.Equal(32 + 32 + 1 + 1, bytes.Length);   // header, one field, terminator, end marker
		using var dbf = new DbfIn("t.dbf", ms, true);
		Assert.Equal(new[] { "NAME" }, dbf.Columns());
		Assert.Empty(dbf.Records());
		// Closing and then disposing must give the same bytes as disposing alone, so the second
		// close writes nothing more.
		Assert.Equal(bytes, WriteDbf(d => { d.AddColumn("NAME", false, 10); d.Close(); }).ToArray());   // Close, then Dispose
	}

	[Fact]
	public void DbfOut_CutFieldNamesStayUnique()
	{
		using var ms = WriteDbf(dbf =>
		{
			dbf.AddColumn("POPULATION_2020", true, 8);
			dbf.AddColumn("POPULATION_2021", true, 8);
			dbf.Write(new[] { "1", "2" });
		});
		using var dbf = new DbfIn("t.dbf", ms, true);
		// Field names hold at most ten characters: the first name is cut to POPULATION, and the
		// second, which would cut to the same name, becomes POPULATI_2 so the names stay distinct.
		Assert.Equal(new[] { "POPULATION", "POPULATI_2" }, dbf.Columns());
	}

	/// <summary>
	/// A six-character text field and a numeric field five wide with one decimal place.
	/// </summary>
	static DbfSchema Schema() => new(new[] { new DbfField("NAME", 'C', 6), new DbfField("VAL", 'N', 5, 1) });

	[Fact]
	public void DbfWriter_DbfSchema_DbfTable_RoundTrip()
	{
		using var ms = new MemoryStream();
		using (var w = new DbfWriter(ms, Schema(), leaveOpen: true))
		{
			w.Write("ab", "1.5");
			w.Write("cd", "22.0");
			w.Close();   // then Dispose closes again: the file stays as the first Close left it
		}
		ms.Position = 0;
		var schema = DbfSchema.Read(ms);
		Assert.Equal(new[] { "NAME", "VAL" }, schema.Fields.Select(f => f.Name));
		Assert.Equal(1, schema.GetFieldIndex("val"));
		using var table = new DbfTable(ms, schema, leaveOpen: true);
		Assert.Equal(2, table.Count);
		Assert.Equal(new[] { "ab", "1.5" }, table[0]);
		Assert.Equal(new[] { "cd", "22.0" }, table[1]);
		Assert.Throws<ArgumentOutOfRangeException>(() => table[2]);
		var bytes = ms.ToArray();
		Assert.Equal(new byte[] { 0x20, 0x1A }, new[] { bytes[schema.HeaderSize], bytes.Last() });   // record 0 valid, one end marker
		// Header, two records and a single end marker make up the whole file, so the second close
		// did not append another marker.
		Assert.Equal(schema.HeaderSize + 2 * schema.RecordSize + 1, bytes.Length);
	}

	[Fact]
	public void DbfReadWriteTable_UpdatesAndAppendsInPlace()
	{
		using var ms = new MemoryStream();
		using (var w = new DbfWriter(ms, Schema(), leaveOpen: true))
			w.Write("ab", "1.5");
		ms.Position = 0;
		using (var rw = new DbfReadWriteTable(ms, DbfSchema.Read(ms), leaveOpen: true))
		{
			// Assigning rw[0] overwrites the first record in place and Append adds a record after
			// it; the file must still end with the 0x1A marker afterwards.
			rw[0] = new[] { "xy", "2" };
			rw.Append(new[] { "zz", "3" });
			// A record with fewer values than the schema has fields is refused with
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => rw.Append(new[] { "too few" }));
		}
		ms.Position = 0;
		using var table = new DbfTable(ms, DbfSchema.Read(ms), leaveOpen: true);
		Assert.Equal(new[] { "xy|2", "zz|3" }, table.Select(r => string.Join("|", r)).ToArray());
		Assert.Equal(0x1A, ms.ToArray().Last());
	}

	[Fact]
	public void DbfSchema_ReadsHeaderWithMonthZero()
	{
		using var ms = new MemoryStream();
		using (var w = new DbfWriter(ms, Schema(), leaveOpen: true))
			w.Write("ab", "1");
		var bytes = ms.ToArray();
		bytes[2] = 0;   // month
		bytes[3] = 0;   // day
		// A header with month and day set to zero still reads: LastUpdate comes back with month 1
		// and the record count is unchanged.
		var schema = DbfSchema.Read(new MemoryStream(bytes));
		Assert.Equal(1, schema.LastUpdate.Month);
		Assert.Equal(1u, schema.RecordCount);
	}
}
