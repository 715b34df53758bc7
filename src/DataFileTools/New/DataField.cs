using System.Text.Json.Serialization;

namespace DataFileTools.New;

/// <summary>
/// Represents metadata for a single field within a data file.
/// This immutable structure captures essential field properties including
/// name, data type, width constraints, and positional information.
/// </summary>
public readonly struct DataField
{
	/// <summary>
	/// JsonInclude lets the serializer handle these get-only properties, filled back through the
	/// JsonConstructor.
	/// </summary>
	[JsonInclude] public string Name { get; }

	[JsonInclude] public DataType DataType { get; }

	[JsonInclude] public int MinWidth { get; }

	[JsonInclude] public int MaxWidth { get; }

	[JsonInclude] public int MaxPrecision { get; }

	/// <summary>
	/// Zero-based column position, used as the value in the schema's name lookup.
	/// </summary>
	[JsonInclude] public int Index { get; }

	[JsonConstructor] public DataField(string name,DataType dataType, int minWidth, int maxWidth, int maxPrecision, int index)
	{
		Name          = name;
		DataType      = dataType;
		MinWidth      = minWidth;
		MaxWidth      = maxWidth;
		MaxPrecision  = maxPrecision;
		Index         = index;
	}
}
