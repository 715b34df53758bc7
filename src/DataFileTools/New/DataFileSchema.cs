using System.Text;
using System.Text.Json.Serialization;

namespace DataFileTools.New;


/// <summary>
/// Represents the complete schema of a data file including its type, structure, and field definitions.
/// This immutable class encapsulates all metadata required to understand and process data files,
/// whether they are CSV, TAB delimited, or DBF format.
/// </summary>
public sealed class DataFileSchema
{
	[JsonInclude] public DataFileType             FileType   { get; }
	[JsonInclude] public string                  FileName   { get; }
	[JsonInclude] public bool                    HasHeader  { get; }
	[JsonInclude] public bool                    IsCompressed { get; }
	[JsonInclude] public IReadOnlyList<DataField> Fields     { get; }
	[JsonInclude] public string                  EncodingName { get; }

	/// <summary>
	/// Resolved from the stored web name on each access; a name the runtime cannot resolve throws
	/// here.
	/// </summary>
	[JsonIgnore] public Encoding Encoding => Encoding.GetEncoding(EncodingName);

		/// <summary>
	/// Creates a new DataFileSchema instance with the specified parameters.
	/// </summary>
	/// <param name="fileType">The type of data file (CSV, TAB, DBF, etc.).</param>
	/// <param name="isCompressed">Indicates whether the file is compressed.</param>
	/// <param name="fileName">The name of the file that this schema represents.</param>
	/// <param name="hasHeader">Whether the data file contains a header row.</param>
	/// <param name="fields">The list of data fields that make up the file structure.</param>
	/// <param name="encodingName">The encoding for the file.</param>
	[JsonConstructor]
	public DataFileSchema(DataFileType fileType, bool isCompressed, string fileName, bool hasHeader,
		IReadOnlyList<DataField> fields,string encodingName)
	{
		FileType               = fileType;
		IsCompressed           = isCompressed;
		FileName               = fileName ?? throw new ArgumentNullException(nameof(fileName));
		HasHeader              = hasHeader;
		Fields                 = fields ?? throw new ArgumentNullException(nameof(fields));
		EncodingName           = encodingName;

		if (HasHeader)
		{
		// The lookup ignores case; with duplicate names the first field wins, and empty names are
		// left out.
		var fieldMap = new Dictionary<string, int>(capacity: Fields.Count, comparer: StringComparer.OrdinalIgnoreCase);
		foreach (var f in Fields)
		{
			if (!string.IsNullOrEmpty(f.Name) && !fieldMap.ContainsKey(f.Name))
				fieldMap.Add(f.Name, f.Index);
		}
		// Without a header the map stays null, so GetFieldIndex always returns -1.
		_fieldMap = fieldMap;
		}
	}

	/// <summary>
	/// Stores the encoding's web name so the schema can round-trip through JSON.
	/// </summary>
	internal DataFileSchema(DataFileType fileType, bool isCompressed, string fileName, bool hasHeader,
		IReadOnlyList<DataField> fields,Encoding encoding) : this(fileType,isCompressed,fileName,hasHeader,fields,encoding.WebName)
		{}

	[JsonIgnore]
	private readonly IReadOnlyDictionary<string, int>? _fieldMap;

	public int GetFieldIndex(string fieldName)
	{
		// Returns -1 for an unknown name or a file without a header.
		if (_fieldMap == null || !_fieldMap.TryGetValue(fieldName, out var i)) return -1;
		return i;
	}
}
