/*
 * Ways a search text can match a field: any part, from the beginning, or the entire field.
 */
namespace DataView;

public enum MatchType
{
    AnyPart,
    FromBeginning,
    EntireField
}
