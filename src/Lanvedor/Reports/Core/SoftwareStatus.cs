/*
 * Immutable status snapshot grouping the current version, news items, product editions, summary
 * levels and purchased products.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lanvedor.Reports.Core
{
    public sealed record SoftwareStatus(string currentVersion, PieceOfNews[] news, ProductEdition[] productEditions, SummaryLevelInformation[] summaryLevels, string[] purchasedProducts);
}
