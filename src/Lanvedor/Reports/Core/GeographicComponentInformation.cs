/*
 * Immutable key-and-name pair describing one geographic component.
 */
namespace Lanvedor.Reports.Core
{
    public sealed record GeographicComponentInformation (string key, string name);
}
