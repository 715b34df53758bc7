/*
 * Immutable record pairing per-key display choices for geographies and for tables and counts with
 * a fallback default for each.
 */
using System.Collections.Generic;

namespace Lanvedor.Reports.Core
{
    public sealed record DisplayOptions(Dictionary<string, EntityDisplayWay> geoDisplay, EntityDisplayWay defaultGeoDisplay, Dictionary<string, EntityDisplayWay> tableAndCountDisplay, EntityDisplayWay defaultTableDisplay, EntityDisplayWay defaultCountDisplay);
}
