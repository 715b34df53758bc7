using System.Text;
using Utils;
using Utils.Parsing;
using DBase.New;

namespace DataFileTools.New;

/// <summary>
/// Provides configuration options for analyzing data files.
/// This class allows customization of file analysis parameters to accommodate different file formats and content structures.
/// </summary>
public sealed class AnalysisOptions
{
	/// <summary>
	/// Number of rows to analyze for each file
	/// </summary>
	public int     SampleRowCount { get; set; } = 100;

	/// <summary>
	/// Known values that will be considered a Null DataFileType when unambiguous.
	/// </summary>
	public string[]? NullValues { get; set; }

	/// <summary>
	/// Known encoding. Overrides Detect encoking if Valid.
	/// </summary>
	public Encoding? Encoding { get; set; }

	/// <summary>
	/// IF you already know the file type please set it here.
	/// </summary>
	public DataFileType FileType { get; set; } = DataFileType.Unknown;

	/// <summary>
	/// If HasHeader is true the first row will be converted to column names.
	/// When null HasHeader will be guessed.
	/// </summary>
	public bool?     HasHeader { get; set; }
}

/// <summary>
/// Provides methods for analyzing data files to determine their format and structure.
/// This class handles detection of file types (DBF, CSV, TAB) and analyzes their schema
/// including field types, encodings, and structure.
/// </summary>
public static class DataFileAnalyzer
{
	/// <summary>
	/// Analyzes a data file and determines its file type, schema, and structure.
	/// </summary>
	/// <param name="stream">The input stream containing the data to analyze. Must be readable.</param>
	/// <param name="fileName">The name of the file being analyzed.</param>
	/// <param name="options">Configuration options for the file analysis process.</param>
	/// <returns>A DataFileSchema object containing the detected file type and its schema definition,
	/// or null if the file could not be analyzed (empty file or unrecognized format).</returns>
	/// <exception cref="ArgumentException">Thrown when the stream is not readable.</exception>
	/// <exception cref="FormatException">Thrown when the stream is not readable or data format inconsistencies are detected.</exception>
	/// <exception cref="IOException">Thrown when there are issues reading from the stream.</exception>
	public static DataFileSchema? Analyze(Stream stream, string fileName, AnalysisOptions options)
	{
		if (!stream.CanRead) { throw new ArgumentException("Stream must be readable.", nameof(stream)); }

		var result = null as DataFileSchema;

		var isb              = new BufferedStream(stream);
		// The reader detects a byte order mark, so the encoding captured below may differ from the
		// one passed in; leaveOpen keeps the caller's stream alive after disposal.
		using var isr        = new StreamReader(isb,options.Encoding ?? Encoding.UTF8, true, 1024, leaveOpen: true);

		// Detect file type
		var encoding         = isr.CurrentEncoding;
		var type             = options.FileType;

		if (type == DataFileType.Unknown)
		{
			// Detection reads from both the buffered stream and the reader, so their positions can
			// drift; later reads rewind where the stream allows it.
			type = DetectFileType(isb, isr);

			// An unrecognised format yields null rather than an exception.
			if (type == DataFileType.Unknown) return null;
		}

		if (type == DataFileType.DBF)
		{
			// Reset stream position to beginning
			if (isb.CanSeek) { isb.Position = 0; }


			// DBF keeps the declared field length as both minimum and maximum width, since no rows
			// are sampled.
			var dbfFields = DbfSchema
							.Read(isb, encoding)
							.Fields
							.Select((f, i) => new DataField(
								f.Name,
								MapDbfType(f.Type),
								f.Length,
								f.Length,
								f.Precision,
								i))
							.ToList();

			// DBF files always carry field names in their header, so hasHeader is fixed to true.
			result = new DataFileSchema(
				DataFileType.DBF,
				false,
				fileName,
				hasHeader: true,
				dbfFields,
				encoding);
		}
		else
		{
			// Read sample lines for text files
			var sampleLines = ReadFirstLines(isr, options.SampleRowCount + 1);
			// An empty text file gives null, matching the unrecognised case.
			if (sampleLines.Count == 0) return null;

			var separator = type == DataFileType.CSV ? ',' : '\t';

			// Get column count from first line as per current implementation
			var parts         = separator == ',' ? sampleLines[0].CsvSplit(separator).ToArray() : sampleLines[0].Split(separator);
			// The column count comes only from the first line; later rows with more columns have
			// the extras ignored.
			if (parts.Length == 0) return null;

			var fieldCount     = parts.Length;

			// Analyze data types
			var allFieldDescs  = AnalyzeDataTypes(sampleLines.Skip(1).ToList(), fieldCount, separator, options);

			// Determine header
			var hasHeader      = options.HasHeader ?? DetectHeader(parts, allFieldDescs, options.NullValues);

			// Re-analyze without header if needed
			if (!hasHeader)
			{
				// Without a header the first line is real data, so its types and widths are merged
				// into the sampled rows.
				var rowFieldDescs = AnalyzeDataTypes([sampleLines[0]], fieldCount, separator, options);
				for (var i = 0; i < fieldCount; i++) { allFieldDescs[i].Merge(rowFieldDescs[i]); }
			}

			// Create fields
			var fields = new List<DataField>();
			for (var i = 0; i < fieldCount; i++)
			{
				var desc       = allFieldDescs[i];
				// Generated names are 1-based, for example the third column becomes Column_3.
				var name       = hasHeader ? parts[i].Trim() : $"Column_{i + 1}";

				fields.Add(new DataField(
					name,
					desc.DataType,
					desc.MinWidth,
					desc.MaxWidth,
					desc.MaxPrecision,
					i));
			}

			result = new DataFileSchema(
				type,
				false,
				fileName,
				hasHeader,
				fields,
				encoding);
		}

		return result;
	}

	#region Helper methods

	/// <summary>
	/// Detects the data file.
	/// </summary>
	private static DataFileType DetectFileType(BufferedStream stream, StreamReader reader)
	{
		// Save current position once
		var originalPosition = stream.CanSeek ? stream.Position : -1;

		// Read first bytes for binary check
		if (originalPosition != -1)
		{
			stream.Position = 0;
		}

		var buffer    = new byte[32];
		var bytesRead = stream.Read(buffer, 0, buffer.Length);

		// Any control byte other than tab, line feed or carriage return in the first 32 bytes
		// marks the file as binary and sends it to the DBF check.
		if (bytesRead > 0 && buffer.Take(bytesRead).Any(b => b < 0x20 && b != 0x09 && b != 0x0A && b != 0x0D)) // Quick binary check
		{
			// Restore position for DBF check
			if (originalPosition != -1)
			{
				stream.Position = originalPosition;
			}

			// A seekable stream is handed to the DBF reader whole, since the field descriptors follow
			// the 32 sampled bytes; otherwise only that prefix is.
			using var ms = new MemoryStream(buffer);

			try
			{
				DbfSchema.Read(originalPosition != -1 ? stream : ms);
				return DataFileType.DBF;
			}
			catch
			{
				// Any failure while reading the DBF header means the binary file is treated as
				// unrecognised.
				return DataFileType.Unknown;
			}
		}

		if (originalPosition != -1)
		{
			stream.Position = 0;
		}
		else if (stream.CanSeek)
		{
			stream.Position = 0;
			reader.DiscardBufferedData();
		}
		else
		{
			// A non-seekable stream cannot be rewound to reread text lines, so it is reported as
			// unrecognised.
			return DataFileType.Unknown;
		}

		var line1 = reader.ReadLine();
		var line2 = reader.ReadLine();

		// Restore position after we're done
		if (originalPosition != -1)
		{
			stream.Position = originalPosition;
		}

		// At least two lines are needed, because the type is decided by comparing their column
		// counts.
		if (line1 == null || line2 == null) return DataFileType.Unknown;

		var csvSplit1 = line1.CsvSplit();
		var csvSplit2 = line2.CsvSplit();
		// CSV is tried before tab, so a line that splits into more than one column on commas wins
		// even if it also holds tabs.
		if (csvSplit1 != null && csvSplit2 != null && csvSplit1.Count > 1 && csvSplit1.Count == csvSplit2.Count) return DataFileType.CSV;

		var tabSplit1 = line1.Split('\t');
		var tabSplit2 = line2.Split('\t');
		if (tabSplit1.Length > 1 && tabSplit1.Length == tabSplit2.Length) return DataFileType.TAB;

		return DataFileType.Unknown;
	}

	/// <summary>
	/// Reads the specified number of lines from the current position of the StreamReader
	/// </summary>
	/// <param name="reader">StreamReader to read lines from</param>
	/// <param name="count">Number of lines to read</param>
	/// <returns>List of lines read</returns>
	private static List<string> ReadFirstLines(StreamReader reader, int count)
	{
		// Save current position
		var originalPosition = reader.BaseStream.CanSeek ? reader.BaseStream.Position : -1;

		// Always rewind: detection may have left lines in the reader even at position 0
		if (reader.BaseStream.CanSeek)
		{
			// Rewinding the base stream requires discarding the reader's buffer, otherwise stale
			// decoded text is returned.
			reader.BaseStream.Position = 0;
			reader.DiscardBufferedData();
		}

		var lines = new List<string>();

		// The caller asks for one more line than SampleRowCount to cover a possible header row.
		for (var i = 0; i < count; i++)
		{
			var line = reader.ReadLine();
			if (line == null) break;
			lines.Add(line);
		}

		// Restore original position if we had one
		if (originalPosition != -1)
		{
			reader.BaseStream.Position = originalPosition;
			reader.DiscardBufferedData(); // Clear the buffer since we've changed position
		}

		return lines;
	}

	/// <summary>
	/// Analyzes data types of fields in sample lines
	/// </summary>
	private static DataTypeDesc[] AnalyzeDataTypes(List<string> sampleLines, int fieldCount, char separator, AnalysisOptions options)
	{
		var dataFileFields = Enumerable.Range(0, fieldCount).Select(_ => new DataTypeDesc()).ToArray();

		foreach (var line in sampleLines)
		{
			IReadOnlyList<string> parts = separator != ',' ? line.Split('\t') : line.CsvSplit(separator);

			for (var k = 0; k < fieldCount; k++)
			{
				// Short rows leave missing columns untouched instead of counting them as empty.
				if (k >= parts.Count) continue;

				dataFileFields[k].ApplySample(parts[k].Trim(), options.NullValues);
			}
		}

		return dataFileFields;
	}

	/// <summary>
	/// Detects if first row is header based on data types analysis and null value detection
	/// </summary>
	private static bool DetectHeader(string[] headerParts, DataTypeDesc[] dataTypes, string[]? nullValues)
	{
		// If no sample row gives any column a type, for example a file with one line, the first
		// row is assumed to be a header.
		if (dataTypes.All(d => d.DataType == DataType.Null)) return true;

		for (var i = 0; i < headerParts.Length; i++)
		{
			var desc = new DataTypeDesc(headerParts[i], nullValues);
			// A header is assumed once a first-row cell reads as text while that column's data is
			// non-null and not String.
			if (desc.DataType == DataType.String && i<dataTypes.Length && dataTypes[i].DataType != DataType.Null &&
				dataTypes[i].DataType                                                  != DataType.String) return true;
		}

		return false;
	}

		/// <summary>
	/// Maps DBF field types to corresponding DataFileFieldType.
	/// </summary>
	/// <param name="dbfType">DBF field type character</param>
	/// <returns>Corresponding DataFileFieldType</returns>
	private static DataType MapDbfType(char dbfType)
	{
		return dbfType switch
		{
			// Primary string type
			'C' => DataType.String,        // Character field

			// Numeric types
			'N' => DataType.Double,        // Numeric field (default to double for safety)
			'F' => DataType.Float,         // Float field

			// Integer types
			'I' => DataType.Int,           // Integer field

			// Boolean types
			'L' => DataType.Boolean,       // Logical field

			// DateTime types
			'D' => DataType.DateTime,      // Date field

			// Default fallback
			_ => DataType.String,
		};
	}

	#endregion
}
