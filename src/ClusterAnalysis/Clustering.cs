using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ClusterAnalysis;

public static class Clustering
{
    private static readonly Random _random = new Random();
    private const int CancellationCheckInterval = 10000;
    private const int DEFAULT_MAX_ITERATIONS = 100;
    private const double DEFAULT_TOLERANCE = 0.001;
    public sealed record ClusteringAlgorithm(UpdateStrategy type)
    {
        public static ClusteringAlgorithm KMeans => new ClusteringAlgorithm(UpdateStrategy.Mean);
        public static ClusteringAlgorithm KMedians => new ClusteringAlgorithm(UpdateStrategy.Median);

        public override string ToString()
        {
            return type switch
            {
                UpdateStrategy.Mean => "K-Means",
                UpdateStrategy.Median => "K-Medians",
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
            };
        }
        public static readonly ClusteringAlgorithm[] All =
        {
            KMeans,
            KMedians
        };
    }
    public sealed record NumberOfClusters(int value)
    {
        /// <summary>
        /// Negative values are markers for the auto methods rather than real cluster counts. Any
        /// value of 0 or more is shown as a plain number.
        /// </summary>
        public static NumberOfClusters AutoElbow => new NumberOfClusters(-1);
        public static NumberOfClusters AutoGS => new NumberOfClusters(-2);
        public static NumberOfClusters AutoSilhouette => new NumberOfClusters(-3);

        public override string ToString()
        {
            return value switch
            {
                < 0 => value switch
                {
                    -1 => "Auto (Elbow Method)",
                    -2 => "Auto (Gap Statistics)",
                    -3 => "Auto (Silhouette Method)",
                    _ => throw new ArgumentOutOfRangeException(nameof(value), value, null)
                },
                _ => value.ToString()
            };
        }
        /// <summary>
        /// This list holds only the auto choices. Fixed counts are created as needed with new
        /// NumberOfClusters(n).
        /// </summary>
        public static readonly NumberOfClusters[] All =
        {
            AutoElbow,
            AutoGS,
            AutoSilhouette,
        };
    }
    public enum UpdateStrategy
    {
        Mean,
        Median
    }

    public record ClusteringResult(Point[] Centroids, int[] Assignments);
    
    public struct Point
    {
        public double[] Coordinates { get; }

        public double this[int index] => Coordinates[index];
        public Point(params double[] coordinates)
        {
            Coordinates = coordinates ?? throw new ArgumentNullException(nameof(coordinates));
        }

        public static double EuclideanDistance(Point p1, Point p2)
        {
            // Both distance functions require points of equal dimension and throw otherwise.
            if (p1.Coordinates.Length != p2.Coordinates.Length)
                throw new ArgumentException("Points must have the same number of dimensions.");

            double sum = 0.0;
            for (int i = 0; i < p1.Coordinates.Length; i++)
            {
                sum += Math.Pow(p1.Coordinates[i] - p2.Coordinates[i], 2);
            }
            return Math.Sqrt(sum);
        }
        public static double ManhattanDistance(Point p1, Point p2)
        {
            if (p1.Coordinates.Length != p2.Coordinates.Length)
                throw new ArgumentException("Points must have the same number of dimensions.");

            double sum = 0.0;
            for (int i = 0; i < p1.Coordinates.Length; i++)
            {
                sum += Math.Abs(p1.Coordinates[i] - p2.Coordinates[i]);
            }
            return sum;
        }

        public override string ToString()
        {
            // Shown with two decimals in the current culture's number format, so the text is for
            // display only.
            return $"({string.Join(", ", Coordinates.Select(c => c.ToString("F2")))})";
        }
    }

    #region Main Public Methods

    /// <summary>
    /// Performs K-Means clustering on a set of data points.
    /// </summary>
    /// <param name="data">The collection of data points to cluster.</param>
    /// <param name="k">The number of clusters to form.</param>
    /// <param name="maxIterations">The maximum number of iterations to run the algorithm. Default is 100.</param>
    /// <param name="tolerance">The tolerance level to determine convergence. Default is 0.001.</param>
    /// <param name="useKMeansPlusPlus">Whether to use K-Means++ initialization. Default is true.</param>
    /// <param name="cancellationToken">Token to monitor for cancellation requests.</param>
    /// <returns>The result of the clustering, containing centroids and assignments.</returns>
    public static ClusteringResult ClusterKMeans(IReadOnlyList<Point> data, int k, 
        int maxIterations = DEFAULT_MAX_ITERATIONS, double tolerance = DEFAULT_TOLERANCE, 
        bool useKMeansPlusPlus = true, CancellationToken cancellationToken = default)
    {
        // Each public call starts its own counter, so cancellation is checked on that call's own
        // operations.
        long operationCounter = 0;
        return Cluster(data, k, Point.EuclideanDistance, UpdateStrategy.Mean, 
            maxIterations, tolerance, useKMeansPlusPlus, ref operationCounter, cancellationToken);
    }

    /// <summary>
    /// Performs K-Medians clustering on a set of data points.
    /// </summary>
    /// <param name="data">The collection of data points to cluster.</param>
    /// <param name="k">The number of clusters to form.</param>
    /// <param name="maxIterations">The maximum number of iterations to run the algorithm. Default is 100.</param>
    /// <param name="tolerance">The tolerance level to determine convergence. Default is 0.001.</param>
    /// <param name="useKMeansPlusPlus">Whether to use K-Means++ initialization. Default is true.</param>
    /// <param name="cancellationToken">Token to monitor for cancellation requests.</param>
    /// <returns>The result of the clustering, containing centroids and assignments.</returns>
    public static ClusteringResult ClusterKMedians(IReadOnlyList<Point> data, int k, 
        int maxIterations = DEFAULT_MAX_ITERATIONS, double tolerance = DEFAULT_TOLERANCE, 
        bool useKMeansPlusPlus = true, CancellationToken cancellationToken = default)
    {
        long operationCounter = 0;
        return Cluster(data, k, Point.ManhattanDistance, UpdateStrategy.Median, 
            maxIterations, tolerance, useKMeansPlusPlus, ref operationCounter, cancellationToken);
    }

    /// <summary>
    /// Finds the optimal number of clusters using the Elbow Method.
    /// </summary>
    public static ClusteringResult ClusterByElbowMethod(IReadOnlyList<Point> data, int maxK, int minK = 2, 
        UpdateStrategy strategy = UpdateStrategy.Mean, CancellationToken cancellationToken = default)
    {
        // Empty data is rejected with ArgumentNullException as well as null data.
        if (data == null || data.Count == 0)
            throw new ArgumentNullException(nameof(data));
        // At least two candidate k values are needed, so maxK must be strictly greater than minK.
        // Cluster also rejects k above data.Count.
        if (maxK <= minK)
            throw new ArgumentException("maxK must be greater than minK.");

        long operationCounter = 0;
        var results = new List<ClusteringResult>();
        var distortions = new List<double>();
        Func<Point, Point, double> distFunc = strategy == UpdateStrategy.Median ? Point.ManhattanDistance : Point.EuclideanDistance;

        // Calculate distortions for each k
        for (int k = minK; k <= maxK; k++)
        {
            CheckForCancellation(cancellationToken, ref operationCounter);
            
            var result = Cluster(data, k, distFunc, strategy, DEFAULT_MAX_ITERATIONS, DEFAULT_TOLERANCE, 
                true, ref operationCounter, cancellationToken);
                
            results.Add(result);
            distortions.Add(CalculateDistortion(data, result.Centroids, result.Assignments, 
                ref operationCounter, cancellationToken));
        }

        // Normalize distortion values
        var normalized = new List<Tuple<double, double>>();
        // yLast is the last distortion and yFirst the first; distortion normally falls as k rises,
        // so after normalisation the first k maps to (0, 1) and the last k to (1, 0).
        double xMin = minK, xMax = maxK, yLast = distortions.Last(), yFirst = distortions.First();

        for (int i = 0; i < distortions.Count; i++)
        {
            double xNorm = (minK + i - xMin) / (xMax - xMin);
            // Worked example: minK=2, maxK=5, distortions 100, 40, 25, 20. For k=3, xNorm = 1/3
            // and yNorm = (40-20)/(100-20) = 0.25.
            double yNorm = (distortions[i] - yLast) / (yFirst - yLast);
            normalized.Add(Tuple.Create(xNorm, yNorm));
        }

        // Find point with maximum perpendicular distance from the "line"
        var p1 = normalized.First();
        var p2 = normalized.Last();
        
        double maxDistance = -1;
        int bestIndex = 0;

        for (int i = 0; i < normalized.Count; i++)
        {
            CheckForCancellation(cancellationToken, ref operationCounter);
            
            // This is the distance from the straight line joining the first and last normalised
            // points. The k that bends furthest from that line is the elbow. The strict > keeps
            // the smallest k on ties.
            double distance = PerpendicularDistance(normalized[i], p1, p2);
            if (distance > maxDistance)
            {
                maxDistance = distance;
                bestIndex = i;
            }
        }

        return results[bestIndex];
    }

    /// <summary>
    /// Finds the optimal number of clusters using the Gap Statistic Method.
    /// </summary>
    public static ClusteringResult ClusterByGapStatistic(IReadOnlyList<Point> data, int maxK, int minK = 2, 
        int numReferenceSets = 10, UpdateStrategy strategy = UpdateStrategy.Mean, CancellationToken cancellationToken = default)
    {
        if (data == null || data.Count == 0)
            throw new ArgumentNullException(nameof(data));
        if (maxK <= minK)
            throw new ArgumentException("maxK must be greater than minK.");

        long operationCounter = 0;
        var results = new Dictionary<int, ClusteringResult>();
        Func<Point, Point, double> distFunc = strategy == UpdateStrategy.Median ? Point.ManhattanDistance : Point.EuclideanDistance;
        
        // Get dimensions from first point
        int dimensions = data[0].Coordinates.Length;
        
        // Calculate bounds for reference data
        var minBounds = new double[dimensions];
        var maxBounds = new double[dimensions];
        
        for (int d = 0; d < dimensions; d++)
        {
            minBounds[d] = data.Min(p => p.Coordinates[d]);
            maxBounds[d] = data.Max(p => p.Coordinates[d]);
        }

        // Calculate actual and reference distortions for each k
        var actualDistortions = new double[maxK + 1];
        var refDataAvgLogW = new double[maxK + 1];
        var refStdLogW = new double[maxK + 1];

        for (int k = minK; k <= maxK; k++)
        {
            CheckForCancellation(cancellationToken, ref operationCounter);
            
            // Cluster actual data
            var actualResult = Cluster(data, k, distFunc, strategy, 
                DEFAULT_MAX_ITERATIONS, DEFAULT_TOLERANCE, true, 
                ref operationCounter, cancellationToken);
                
            results[k] = actualResult;
            // Distortions are compared as logarithms. A distortion of 0, for example when every
            // point is its own centroid, gives Math.Log(0) = negative infinity.
            actualDistortions[k] = Math.Log(CalculateDistortion(data, actualResult.Centroids, 
                actualResult.Assignments, ref operationCounter, cancellationToken));
            
            // Generate reference datasets and calculate their distortions
            var refLogWs = new double[numReferenceSets];
            
            for (int r = 0; r < numReferenceSets; r++)
            {
                // Reference points are drawn uniformly inside the bounding box of the real data,
                // one per real point.
                var refData = GenerateReferenceData(data.Count, dimensions, minBounds, maxBounds,
                    ref operationCounter, cancellationToken);
                
                // Reference sets are always clustered with Euclidean distance and the mean,
                // whatever strategy was chosen. They are capped at 50 iterations.
                var refResult = Cluster(refData, k, Point.EuclideanDistance, UpdateStrategy.Mean,
                    50, DEFAULT_TOLERANCE, true, ref operationCounter, cancellationToken);
                
                refLogWs[r] = Math.Log(CalculateDistortion(refData, refResult.Centroids, 
                    refResult.Assignments, ref operationCounter, cancellationToken));
            }
            
            refDataAvgLogW[k] = refLogWs.Average();
            
            // This is the population standard deviation of the reference log distortions.
            double refStdev = Math.Sqrt(refLogWs.Select(val => Math.Pow(val - refDataAvgLogW[k], 2)).Sum() / 
                                        numReferenceSets);
            // The standard deviation is scaled by sqrt(1 + 1/B). With the default 10 reference
            // sets the factor is about 1.0488.
            refStdLogW[k] = refStdev * Math.Sqrt(1 + 1.0 / numReferenceSets);
        }

        // Find optimal k
        for (int k = minK; k < maxK; k++)
        {
            // Gap(k) is the mean reference log distortion minus the actual log distortion.
            var gap_k = refDataAvgLogW[k] - actualDistortions[k];
            var gap_k1 = refDataAvgLogW[k+1] - actualDistortions[k+1];
            
            // Returns the smallest k whose gap is at least the next gap minus that gap's spread.
            if (gap_k >= gap_k1 - refStdLogW[k+1])
                return results[k];
        }

        return results[maxK]; // Return maxK if no clear elbow found
    }

    /// <summary>
    /// Finds the optimal number of clusters using the Silhouette Method.
    /// </summary>
    public static ClusteringResult ClusterBySilhouetteMethod(IReadOnlyList<Point> data, int maxK, int minK = 2, 
        UpdateStrategy strategy = UpdateStrategy.Mean, CancellationToken cancellationToken = default)
    {
        if (data == null || data.Count == 0)
            throw new ArgumentNullException(nameof(data));
        if (maxK <= minK)
            throw new ArgumentException("maxK must be greater than minK.");

        long operationCounter = 0;
        var bestResult = new ClusteringResult(Array.Empty<Point>(), Array.Empty<int>());
        double bestScore = double.MinValue;
        Func<Point, Point, double> distFunc = strategy == UpdateStrategy.Median ? Point.ManhattanDistance : Point.EuclideanDistance;

        for (int k = minK; k <= maxK; k++)
        {
            CheckForCancellation(cancellationToken, ref operationCounter);
            
            var result = Cluster(data, k, distFunc, strategy, 
                DEFAULT_MAX_ITERATIONS, DEFAULT_TOLERANCE, true, 
                ref operationCounter, cancellationToken);
            
            double score = CalculateAverageSilhouetteScore(data, result.Assignments, distFunc, 
                ref operationCounter, cancellationToken);

            // The strict > keeps the smaller k on ties. bestResult starts empty and is replaced on
            // the first k unless its score is NaN.
            if (score > bestScore)
            {
                bestScore = score;
                bestResult = result;
            }
        }

        return bestResult;
    }

    #endregion

    #region Private Helper Methods

    /// <summary>
    /// Checks for cancellation periodically to avoid performance impact.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static void CheckForCancellation(CancellationToken token, ref long operationCounter)
    {
        operationCounter++;
        // Cancellation is checked only on every 10000th call, not on every call. The counter is
        // passed by ref through nested helpers, so a single count covers a whole run, including
        // every k tried by the auto methods.
        if (operationCounter % CancellationCheckInterval == 0)
        {
            token.ThrowIfCancellationRequested();
        }
    }

    /// <summary>
    /// Main clustering algorithm implementation.
    /// </summary>
    private static ClusteringResult Cluster(
        IReadOnlyList<Point> data, 
        int k, 
        Func<Point, Point, double> distanceFunc, 
        UpdateStrategy updateStrategy, 
        int maxIterations, 
        double tolerance, 
        bool useKMeansPlusPlus, 
        ref long operationCounter,
        CancellationToken cancellationToken)
    {
        // Validate inputs
        if (data == null || data.Count == 0)
            throw new ArgumentException("Data cannot be null or empty.");
        if (k <= 0)
            throw new ArgumentException("k must be greater than 0.");
        if (k > data.Count)
            throw new ArgumentException("k cannot be greater than the number of data points.");

        // Initialize centroids
        var centroids = InitializeCentroids(data, k, useKMeansPlusPlus, ref operationCounter, cancellationToken);
        var assignments = new int[data.Count];

        for (int iteration = 0; iteration < maxIterations; iteration++)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Store old centroids for convergence check
            var oldCentroids = (Point[])centroids.Clone();

            // Assign points to nearest centroid
            bool anyAssignmentChanged = AssignPointsToClusters(data, centroids, assignments, distanceFunc, 
                ref operationCounter, cancellationToken);

            // The check skips the first pass because assignments start as all zeros. If every
            // point is nearest to centroid 0, the first pass reports no change even though nothing
            // has been computed yet.
            if (!anyAssignmentChanged && iteration > 0)
                break;  // Converged - no changes in assignments

            // Update centroids based on points assigned
            centroids = updateStrategy == UpdateStrategy.Mean 
                ? UpdateCentroidsByMean(data, k, assignments, centroids, ref operationCounter, cancellationToken)
                : UpdateCentroidsByMedian(data, k, assignments, oldCentroids, ref operationCounter, cancellationToken);

            // Check for convergence based on centroid movement
            double maxMovement = 0;
            for (int c = 0; c < k; c++)
            {
                double movement = Point.EuclideanDistance(oldCentroids[c], centroids[c]);
                if (movement > maxMovement)
                    maxMovement = movement;
            }

            // Exit if centroids moved less than tolerance
            if (maxMovement <= tolerance)
                break;
        }

        return new ClusteringResult(centroids, assignments);
    }

    /// <summary>
    /// Initializes centroids using either K-Means++ or random selection.
    /// </summary>
    private static Point[] InitializeCentroids(
        IReadOnlyList<Point> data, 
        int k, 
        bool useKMeansPlusPlus,
        ref long operationCounter,
        CancellationToken cancellationToken)
    {
        if (useKMeansPlusPlus)
        {
            // K-Means++ initialization - spreads centroids out for better convergence
            var random = new Random(0); // Fixed seed for reproducibility
            var centroids = new List<Point> { data[random.Next(data.Count)] };

            while (centroids.Count < k)
            {
                cancellationToken.ThrowIfCancellationRequested();
                
                var distances = new double[data.Count];
                double totalDistance = 0;

                // Calculate distance of each point to nearest centroid
                for (int i = 0; i < data.Count; i++)
                {
                    CheckForCancellation(cancellationToken, ref operationCounter);
                    
                    double minDistance = centroids.Min(c => Point.EuclideanDistance(data[i], c));
                    // Squared distances weight the next pick toward far points. A point twice as
                    // far is four times as likely to be chosen, and points that are already
                    // centroids have weight 0.
                    distances[i] = minDistance * minDistance; // Square for better weighting
                    totalDistance += distances[i];
                }

                // Weighted random selection for next centroid
                double randomValue = random.NextDouble() * totalDistance;
                double currentSum = 0;
                
                for (int i = 0; i < data.Count; i++)
                {
                    CheckForCancellation(cancellationToken, ref operationCounter);
                    
                    currentSum += distances[i];
                    // A point that is already a centroid is skipped, and the search moves on to
                    // the next point whose running sum reaches randomValue. If the loop ends
                    // without adding a point, the outer while runs again with a new random value.
                    if (currentSum >= randomValue && !centroids.Contains(data[i]))
                    {
                        centroids.Add(data[i]);
                        break;
                    }
                }
            }

            return centroids.ToArray();
        }
        else
        {
            // Simple random selection of initial centroids
            cancellationToken.ThrowIfCancellationRequested();
            // This shuffle draws from the shared unseeded generator, so results differ between
            // runs. The generator is not thread-safe, so each draw takes its lock.
            return data.OrderBy(x => { lock (_random) return _random.Next(); }).Take(k).ToArray();
        }
    }

    /// <summary>
    /// Assigns each point to its nearest centroid.
    /// </summary>
    private static bool AssignPointsToClusters(
        IReadOnlyList<Point> data, 
        Point[] centroids, 
        int[] assignments, 
        Func<Point, Point, double> distanceFunc,
        ref long operationCounter,
        CancellationToken cancellationToken)
    {
        bool anyAssignmentChanged = false;

        for (int p = 0; p < data.Count; p++)
        {
            CheckForCancellation(cancellationToken, ref operationCounter);
            
            double minDistance = double.MaxValue;
            int closestCluster = -1;

            for (int c = 0; c < centroids.Length; c++)
            {
                double distance = distanceFunc(data[p], centroids[c]);
                // The strict < sends ties to the lowest centroid index.
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestCluster = c;
                }
            }

            if (assignments[p] != closestCluster)
            {
                assignments[p] = closestCluster;
                anyAssignmentChanged = true;
            }
        }

        return anyAssignmentChanged;
    }

    /// <summary>
    /// Updates centroids based on mean of assigned points (K-Means).
    /// </summary>
    private static Point[] UpdateCentroidsByMean(
        IReadOnlyList<Point> data, 
        int k, 
        int[] assignments, 
        Point[] oldCentroids,
        ref long operationCounter,
        CancellationToken cancellationToken)
    {
        int dimensions = data[0].Coordinates.Length;
        Point[] newCentroids = new Point[k];
        int[] counts = new int[k];
        double[][] sums = Enumerable.Range(0, k).Select(_ => new double[dimensions]).ToArray();

        // Calculate sum of coordinates for each cluster
        for (int p = 0; p < data.Count; p++)
        {
            CheckForCancellation(cancellationToken, ref operationCounter);
            
            int cluster = assignments[p];
            counts[cluster]++;
            for (int d = 0; d < dimensions; d++)
            {
                sums[cluster][d] += data[p].Coordinates[d];
            }
        }

        // Calculate the mean for each cluster
        for (int c = 0; c < k; c++)
        {
            // An empty cluster keeps its previous position, so it contributes no movement to the
            // convergence check.
            if (counts[c] == 0)
            {
                // Handle empty cluster - keep previous centroid
                newCentroids[c] = oldCentroids[c];
            }
            else
            {
                double[] newCoords = new double[dimensions];
                for (int d = 0; d < dimensions; d++)
                {
                    newCoords[d] = sums[c][d] / counts[c];
                }
                newCentroids[c] = new Point(newCoords);
            }
        }

        return newCentroids;
    }

    /// <summary>
    /// Updates centroids based on median of assigned points (K-Medians).
    /// </summary>
    private static Point[] UpdateCentroidsByMedian(
        IReadOnlyList<Point> data, 
        int k, 
        int[] assignments, 
        Point[] oldCentroids,
        ref long operationCounter,
        CancellationToken cancellationToken)
    {
        int dimensions = data[0].Coordinates.Length;
        
        // Initialize lists to store values for each dimension in each cluster
        var valuesPerClusterAndDimension = new List<double>[k][];
        
        for (int c = 0; c < k; c++)
        {
            valuesPerClusterAndDimension[c] = new List<double>[dimensions];
            for (int d = 0; d < dimensions; d++)
            {
                valuesPerClusterAndDimension[c][d] = new List<double>();
            }
        }

        // Collect values for each dimension in each cluster
        for (int p = 0; p < data.Count; p++)
        {
            CheckForCancellation(cancellationToken, ref operationCounter);
            
            int cluster = assignments[p];
            for (int d = 0; d < dimensions; d++)
            {
                valuesPerClusterAndDimension[cluster][d].Add(data[p].Coordinates[d]);
            }
        }

        // Calculate median for each dimension in each cluster
        Point[] newCentroids = new Point[k];
        
        for (int c = 0; c < k; c++)
        {
            // Every point adds a value to every dimension, so checking dimension 0 is enough to
            // tell whether the cluster is empty.
            if (valuesPerClusterAndDimension[c][0].Count == 0)
            {
                // Handle empty cluster - keep previous centroid
                newCentroids[c] = oldCentroids[c];
            }
            else
            {
                double[] medians = new double[dimensions];
                for (int d = 0; d < dimensions; d++)
                {
                    var values = valuesPerClusterAndDimension[c][d];
                    values.Sort();
                    int count = values.Count;
                    // Example: the sorted values 1, 3, 4, 8 give (3+4)/2 = 3.5, and the values 1,
                    // 3, 4 give 3.
                    if (count % 2 == 0)
                    {
                        // Even number - average the two middle values
                        medians[d] = (values[count / 2 - 1] + values[count / 2]) / 2.0;
                    }
                    else
                    {
                        // Odd number - take the middle value
                        medians[d] = values[count / 2];
                    }
                }
                newCentroids[c] = new Point(medians);
            }
        }

        return newCentroids;
    }

    /// <summary>
    /// Calculates total within-cluster sum of squares (inertia/distortion).
    /// </summary>
    private static double CalculateDistortion(
        IReadOnlyList<Point> data, 
        Point[] centroids, 
        int[] assignments,
        ref long operationCounter,
        CancellationToken cancellationToken)
    {
        double distortion = 0;
        
        for (int i = 0; i < data.Count; i++)
        {
            CheckForCancellation(cancellationToken, ref operationCounter);
            
            // The sum of squares is always taken with Euclidean distance, even for k-medians runs.
            var centroid = centroids[assignments[i]];
            double distance = Point.EuclideanDistance(data[i], centroid);
            distortion += distance * distance; // Square for sum of squares
        }

        return distortion;
    }

    /// <summary>
    /// Calculates the average silhouette score for all data points.
    /// </summary>
    private static double CalculateAverageSilhouetteScore(
        IReadOnlyList<Point> data, 
        int[] assignments, 
        Func<Point, Point, double> distanceFunc,
        ref long operationCounter,
        CancellationToken cancellationToken)
    {
        double silhouetteScore = 0;
        // The cluster count comes from the largest assignment index, so clusters numbered above it
        // are not seen. Empty clusters below it get empty lists.
        int numClusters = assignments.Max() + 1;
        
        // Pre-allocate lists for each cluster to avoid repeated allocations
        var clusterPoints = new List<int>[numClusters];
        for (int c = 0; c < numClusters; c++)
        {
            clusterPoints[c] = new List<int>();
        }
            
        // Group points by cluster
        for (int i = 0; i < assignments.Length; i++)
        {
            clusterPoints[assignments[i]].Add(i);
        }

        for (int i = 0; i < data.Count; i++)
        {
            CheckForCancellation(cancellationToken, ref operationCounter);
            
            int cluster = assignments[i];
            
            // Calculate a(i) - average distance to all other points in the same cluster
            double a = 0;
            // Points alone in their cluster contribute a silhouette of 0
            if (clusterPoints[cluster].Count > 1)
            {
                double sumDistancesToSameCluster = 0;
                foreach (int j in clusterPoints[cluster])
                {
                    if (i != j) // Don't include self
                    {
                        sumDistancesToSameCluster += distanceFunc(data[i], data[j]);
                    }
                }
                a = sumDistancesToSameCluster / (clusterPoints[cluster].Count - 1);
                    
                // Calculate b(i) - minimum of average distances to all other clusters
                double b = double.MaxValue;
                for (int c = 0; c < numClusters; c++)
                {
                    if (c != cluster)  // Don't compare with own cluster
                    {
                        double sumDistancesToOtherCluster = 0;
                        foreach (int j in clusterPoints[c])
                        {
                            sumDistancesToOtherCluster += distanceFunc(data[i], data[j]);
                        }
                            
                        // Only consider non-empty clusters
                        if (clusterPoints[c].Count > 0)
                        {
                            double avgDistance = sumDistancesToOtherCluster / clusterPoints[c].Count;
                            b = Math.Min(b, avgDistance);
                        }
                    }
                }
                    
                // Handle edge case - no other clusters found
                if (b == double.MaxValue)
                    b = 0;
                
                // Calculate silhouette for this point: s(i) = (b(i) - a(i))/max(a(i),b(i))
                silhouetteScore += (b - a) / Math.Max(a, b);
            }
        }

        // Return average silhouette score
        return data.Count > 0 ? silhouetteScore / data.Count : 0;
    }

    /// <summary>
    /// Calculates perpendicular distance from point to line.
    /// </summary>
    private static double PerpendicularDistance(
        Tuple<double, double> point, 
        Tuple<double, double> lineStart, 
        Tuple<double, double> lineEnd)
    {
        // Line coefficients: Ax + By + C = 0
        double A = lineEnd.Item1 - lineStart.Item1;  // Change in X coordinates
        double B = lineEnd.Item2 - lineStart.Item2;  // Change in Y coordinates
        double length = Math.Sqrt(A * A + B * B);    // Line length

        // A zero-length line occurs when the first and last normalised points coincide. Every
        // point then scores 0, and index 0 is chosen.
        if (length == 0)
            return 0; // Start and end points are the same

        // Calculate distance using formula: |Bx - Ay + C|/length
        double distance = Math.Abs(
            (B * point.Item1 - A * point.Item2 + 
             lineEnd.Item1 * lineStart.Item2 - lineEnd.Item2 * lineStart.Item1) / length);
             
        return distance;
    }

    /// <summary>
    /// Generates random reference data for gap statistic calculation.
    /// </summary>
    private static IReadOnlyList<Point> GenerateReferenceData(
        int numPoints, 
        int dimensions, 
        double[] minBounds, 
        double[] maxBounds,
        ref long operationCounter,
        CancellationToken cancellationToken)
    {
        var refData = new List<Point>(numPoints);
        
        for (int i = 0; i < numPoints; i++)
        {
            CheckForCancellation(cancellationToken, ref operationCounter);
            
            var coords = new double[dimensions];
            for (int d = 0; d < dimensions; d++)
            {
                lock (_random)
                    coords[d] = _random.NextDouble() * (maxBounds[d] - minBounds[d]) + minBounds[d];
            }
            refData.Add(new Point(coords));
        }
        
        return refData;
    }

    #endregion
}
