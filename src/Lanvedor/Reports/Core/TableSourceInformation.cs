/*
 * Positional record whose three RangeList<int> members go through RangeListJsonConverter when
 * serialized with System.Text.Json.
 */
using System.Text.Json.Serialization;
using DataContainers;
using static DataContainers.RangeList<int>;

#nullable enable
namespace Lanvedor.Reports.Core
{
    /// <summary>
    /// The property: target puts each JsonConverter attribute on the generated property rather than
    /// the constructor parameter, which is where System.Text.Json looks for it.
    /// </summary>
    public sealed record TableSourceInformation( string sl, string gc, string ci, int cnum, int rnum, [property: JsonConverter(typeof(RangeListJsonConverter))] RangeList<int> defcnt, [property: JsonConverter(typeof(RangeListJsonConverter))] RangeList<int> defgeos, [property: JsonConverter(typeof(RangeListJsonConverter))] RangeList<int> geos);
}
