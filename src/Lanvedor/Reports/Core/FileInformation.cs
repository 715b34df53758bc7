/*
 * Value-equal positional record pairing a file name with its size as a long.
 */
#nullable enable
namespace Lanvedor.Reports.Core
{
    public sealed record FileInformation( string fileName, long fileSize);
}
