/*
 * Positional record pairing a column name with its array of dictionary items.
 */
#nullable enable
namespace Lanvedor.Reports.Core
{
    public sealed record DataDictionary( string columnName, DataDictionaryItem[] items);
}
