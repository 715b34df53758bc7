/*
 * Record for one coded description; codeEnd may be null, unlike codeStart.
 */
#nullable enable
namespace Lanvedor.Reports.Core
{
    public sealed record DataDictionaryItem( string codeStart, string? codeEnd, string description );
}
