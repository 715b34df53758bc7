/*
 * Immutable result of one geocoding request: error text, coordinates and matched address.
 */
namespace Lanvedor.Reports.Core {
    public sealed record GeocodingResult(string error, double lat, double lon, string matchedAddress) {
    }
}
