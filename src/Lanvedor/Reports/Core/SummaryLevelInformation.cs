/*
 * Immutable record for one summary level, including its boundaries file information.
 */
using System.Security.AccessControl;

namespace Lanvedor.Reports.Core
{
    public sealed record SummaryLevelInformation (string id, string key, string name, string year, FileInformation boundariesFile);
}
