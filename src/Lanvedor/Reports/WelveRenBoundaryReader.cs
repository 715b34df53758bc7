namespace Lanvedor.Reports {
    /// <summary>
    /// Reads the boundaries of a summary level from the open product's boundary archive.
    /// </summary>
    internal sealed class WelveRenBoundaryReader(string summaryLevelId, int zoom)
        : BoundaryReader(RequestHost.Instance.GetBoundaryArchive(summaryLevelId)!, summaryLevelId, zoom) {
    }
}
