/*
 * Value-equal positional record describing a count's table, key, display layout and data type;
 * source and normBase default to null.
 */
#nullable enable
namespace Lanvedor.Reports.Core
{
    public record CountInformation(int id, string table, string key, int indent, string name, int width, int prec, DataFileTools.DataType dataType, bool isMultivalued, string toolTipText, string? source = null, string? normBase = null);
}
