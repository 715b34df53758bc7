/*
 * Runs a cluster analysis over a set of variables for a list of geographies as a background task.
 * Values are read for the host's selected time series and wrapped in a DataNormalizer. They are
 * then clustered either with a fixed K or with K chosen by the elbow, gap statistic or silhouette
 * method. Finally the result is mapped back: each geography id is paired with its cluster
 * assignment, and every centroid is converted back to the variables' original scale.
 */
using BackgroundTasks;
using BackgroundTasks.Abstractions;
using Lanvedor.Reports;
using welveren.DataManagement;
using ClusterAnalysis;
using static ClusterAnalysis.Clustering;

namespace welveren.Tasks;

internal sealed class ClusteringAnalysisTask : BackgroundTaskBase<ClusteringInformation> {
    public static readonly Guid TYPE_GUID = new("10AEB452-FEF2-48BD-927D-A693EE5D7EC6");
    private readonly RequestHost host;
    private readonly ClusteringAlgorithm algorithm;
    private readonly NumberOfClusters numberOfClusters;
    private readonly IReadOnlyList<int> geos;
    private IReadOnlyList<IVariable> variables;

    public ClusteringAnalysisTask(RequestHost host, IReadOnlyList<IVariable> variables, IReadOnlyList<int> geos, ClusteringAlgorithm algorithm, NumberOfClusters numberOfClusters) {

        this.host = host ?? throw new ArgumentNullException(nameof(host));
        this.variables = variables ?? throw new ArgumentNullException(nameof(variables));
        this.geos = geos ?? throw new ArgumentNullException(nameof(geos));
        this.algorithm = algorithm ?? throw new ArgumentNullException(nameof(algorithm));
        this.numberOfClusters = numberOfClusters ?? throw new ArgumentNullException(nameof(numberOfClusters));

    }

    public override Guid TypeId => TYPE_GUID;

    public override Task<ClusteringInformation> ExecuteAsync(IProgress<BackgroundTasks.Models.TaskProgressReport> progress, CancellationToken cancellationToken) {
        return Task.Run<ClusteringInformation>(() => {
            using var adapter = host.CreateUnfilteredAdapter();
            var data = new DataNormalizer(adapter: adapter, geos: geos, vars: variables, 
                timeSeries: host.SelectedTimeSeries, ct: cancellationToken, percentChangeCallback: null);

            ClusteringResult result;

            // Compared with ==, the three Auto members select an automatic search for K; any other
            // value falls through to a fixed K taken from numberOfClusters.value.
            if (numberOfClusters == NumberOfClusters.AutoElbow) {

                // The search tries K up to 10 but never more than data.Count, so 6 entries cap it
                // at 6. algorithm.type is passed as the centroid update strategy.
                result = Clustering.ClusterByElbowMethod(data, maxK: Math.Min(10, data.Count), strategy: algorithm.type,
                    cancellationToken: cancellationToken);
            }
            else if (numberOfClusters == NumberOfClusters.AutoGS) {

                result = Clustering.ClusterByGapStatistic(data, maxK: Math.Min(10, data.Count), strategy: algorithm.type,
                    cancellationToken: cancellationToken);
            }
            else if (numberOfClusters == NumberOfClusters.AutoSilhouette) {

                result = Clustering.ClusterBySilhouetteMethod(data, maxK: Math.Min(10, data.Count), strategy: algorithm.type,
                    cancellationToken: cancellationToken);
            }
            else {

                // With a fixed K only the Mean and Median strategies are handled; any other
                // strategy throws ArgumentOutOfRangeException.
                if (algorithm.type == UpdateStrategy.Mean)
                    result = Clustering.ClusterKMeans(data: data, k: numberOfClusters.value, 
                        cancellationToken: cancellationToken);
                
                else if (algorithm.type == UpdateStrategy.Median)
                    result = Clustering.ClusterKMedians(data: data, k: numberOfClusters.value,
                        cancellationToken: cancellationToken);
                 
                else
                    throw new ArgumentOutOfRangeException();
            }

            // Assignments are paired with geos by position, so result.Assignments must follow the
            // order of geos. Zip stops at the shorter sequence, and ToDictionary throws if a
            // geography id repeats.
            var assignments = geos.Zip(result.Assignments, (First, Second) => (First, Second)).ToDictionary(t => t.First, t => t.Second);

            var centroidMatrix = new double?[result.Centroids.Length, variables.Count];

            for (int i = 0; i < result.Centroids.Length; i++) {
                var centroid = result.Centroids[i];
                for (int n = 0; n < variables.Count; n++) {
                    // Centroid coordinates are in normalized space, and Denormalize gets the
                    // variable index n to convert each one back. This gives one row per cluster
                    // and one column per variable.
                    centroidMatrix[i, n] = data.Denormalize(centroid[n], n);
                }
            }

            return new ClusteringInformation(
                variables.Select(v => v.PropertyName).ToArray(),
                assignments,
                centroidMatrix,
                data.GetRawValues(),
                geos.ToArray()
            );
        });
    }

}
