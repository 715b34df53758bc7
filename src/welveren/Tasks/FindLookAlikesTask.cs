/*
 * Ranks geographies by how close their normalized variable values are to those of one target
 * geography. A DataNormalizer collects the data and reports progress while doing so. Each
 * geography then scores one minus its Euclidean distance to the target, divided by the square root
 * of the variable count. The highest scores are returned, keyed by geography.
 */
using BackgroundTasks.Models;
using welveren.DataManagement;
using Lanvedor.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BackgroundTasks.Abstractions;

namespace welveren.Tasks
{
    internal sealed class FindLookAlikesTask : BackgroundTaskBase<Dictionary<int, double>>
    {
        internal static readonly Guid TYPE_GUID = new Guid("5C594C20-60BB-4424-9568-A45622B1C738");

        private readonly RequestHost host;
        private readonly IReadOnlyList<int> geos;
        private int geoIndex;
        private int numberOfResults;
        private readonly IReadOnlyList<IVariable> variables;

        public FindLookAlikesTask(RequestHost host, IReadOnlyList<int> geos, int geoIndex, IReadOnlyList<IVariable> variables, int numberOfResults)
        {
            this.host = host ?? throw new ArgumentNullException(nameof(host));
            this.geos = geos ?? throw new ArgumentNullException(nameof(geos));
            this.geoIndex = geoIndex;
            this.variables = variables ?? throw new ArgumentNullException(nameof(variables));
            this.numberOfResults = numberOfResults;
        }

        public override Guid TypeId => TYPE_GUID;

        public override Task<Dictionary<int, double>> ExecuteAsync(IProgress<TaskProgressReport> progress, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                using (var adapter = host.CreateUnfilteredAdapter())
                {
                    var normalizer = new DataNormalizer(adapter, geos, variables, host.SelectedTimeSeries, cancellationToken, pct => progress.Report(new TaskProgressReport(pct, "Collecting Data...")));
                    var scale = Math.Sqrt(variables.Count);
                    var distances = new double[geos.Count];
                    // geoIndex is looked up as a value in geos, and the position found selects the
                    // target's normalized item.
                    var that_geoitem = normalizer[MiscUtils.Util.IndexOf(geos, geoIndex)];
                    for (int g = 0; g < geos.Count; g++)
                    {
                        if (g % 100 == 0)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            progress.Report(new TaskProgressReport((int)(g * 100.0 / geos.Count), "Calculating Similarity Scores..."));
                        }
                        var this_geoitem = normalizer[g];
                        var distance = ClusterAnalysis.Clustering.Point.EuclideanDistance(that_geoitem, this_geoitem);
                        // E.g. with 4 variables the scale is 2, so a distance of 1 scores 0.5; the
                        // target has distance 0 to itself and scores 1.
                        distances[g] = 1.0 - distance / scale;
                    }

                    // One extra result is taken because the target, scoring 1, normally ranks
                    // among the top; ToDictionary throws if geos holds a duplicate.
                    return geos.Zip(distances, (First, Second) => (First, Second)).OrderByDescending(t => t.Item2).Take(numberOfResults + 1).ToDictionary(t => t.Item1, t => t.Item2);
                }
            });
        }
    }
}
