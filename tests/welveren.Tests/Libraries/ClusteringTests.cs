/*
 * Checks the clustering library on data whose answer is known. AssertBlobs requires three
 * clusters, one per square, with centroids at the square centres. The cases cover k-means and
 * k-medians directly, a line with an outlier that separates means from medians, the three
 * automatic choosers of k with both update strategies, and the library's argument checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ClusterAnalysis;
using Xunit;
using P = ClusterAnalysis.Clustering.Point;

namespace welveren.Tests.Libraries;

public class ClusteringTests
{
    // Three unit squares of 4 points around (0,0), (10,0) and (0,10).
    static readonly List<P> Blobs = new[] { (0.0, 0.0), (10, 0), (0, 10) }
        .SelectMany(c => new[] { (0.0, 0.0), (1, 0), (0, 1), (1, 1) }.Select(d => new P(c.Item1 + d.Item1, c.Item2 + d.Item2)))
        .ToList();

    /// <summary>
    /// Blobs lists the points square by square, four at a time, so Skip(b * 4).Take(4) is one
    /// square and must carry a single label. Three distinct labels overall means no two squares
    /// share a cluster.
    /// </summary>
    static void AssertBlobs(Clustering.ClusteringResult r)
    {
        Assert.Equal(3, r.Centroids.Length);
        for (int b = 0; b < 3; b++)
            Assert.Single(r.Assignments.Skip(b * 4).Take(4).Distinct());     // each blob in one cluster
        Assert.Equal(3, r.Assignments.Distinct().Count());
        // Centroids are formatted invariantly with at most one decimal and sorted ordinally, so
        // cluster numbering does not matter. For example, the square starting at (10,0) has its
        // centroid at (10.5, 0.5).
        Assert.Equal(new[] { "0.5,0.5", "0.5,10.5", "10.5,0.5" },
            r.Centroids.Select(c => FormattableString.Invariant($"{c[0]:0.#},{c[1]:0.#}")).OrderBy(s => s, StringComparer.Ordinal));
    }

    [Fact]
    public void KMeansAndKMediansSplitKnownBlobs()
    {
        AssertBlobs(Clustering.ClusterKMeans(Blobs, 3));
        AssertBlobs(Clustering.ClusterKMedians(Blobs, 3));
    }

    [Fact]
    public void MeansFollowAnOutlierMediansDoNot()
    {
        // With k = 2 the groups are {0,1,2,9} and {100,101,102}. The mean of the first is
        // (0+1+2+9)/4 = 3, pulled toward 9, while its median is the middle pair's average and
        // ignores how far 9 lies.
        var line = new[] { 0.0, 1, 2, 9, 100, 101, 102 }.Select(x => new P(x, 0)).ToList();
        Assert.Contains(Clustering.ClusterKMeans(line, 2).Centroids, c => c[0] == 3);
        Assert.Contains(Clustering.ClusterKMedians(line, 2).Centroids, c => c[0] == 1.5);   // (1 + 2) / 2
    }

    [Theory]
    [InlineData(-1, Clustering.UpdateStrategy.Mean)]
    [InlineData(-2, Clustering.UpdateStrategy.Mean)]
    [InlineData(-3, Clustering.UpdateStrategy.Mean)]
    [InlineData(-1, Clustering.UpdateStrategy.Median)]
    [InlineData(-3, Clustering.UpdateStrategy.Median)]
    public void AutomaticModesFindThreeBlobs(int mode, Clustering.UpdateStrategy strategy) =>
        AssertBlobs(mode switch
        {
            -1 => Clustering.ClusterByElbowMethod(Blobs, 6, strategy: strategy),
            -2 => Clustering.ClusterByGapStatistic(Blobs, 6, strategy: strategy),
            _ => Clustering.ClusterBySilhouetteMethod(Blobs, 6, strategy: strategy),
        });

    [Fact]
    public void AutomaticModesThrowWhenMaxKExceedsThePointCount()
    {
        // The viewer passes maxK 10; with 9 points the library rejects k = 10 (Clustering checks k against the point count).
        var nine = Blobs.Take(9).ToList();
        Assert.Throws<ArgumentException>(() => Clustering.ClusterByElbowMethod(nine, 10));
        Assert.Throws<ArgumentException>(() => Clustering.ClusterByGapStatistic(nine, 10));
        Assert.Throws<ArgumentException>(() => Clustering.ClusterBySilhouetteMethod(nine, 10));
        Assert.Equal(9, Clustering.ClusterBySilhouetteMethod(nine, 9).Assignments.Length);   // maxK = count is fine
    }

    [Fact]
    public void BadArgumentsAreRejected()
    {
        // k must lie between 1 and the point count, which is 12 here, so 0 and 13 throw, as does
        // an empty list. Assert.Throws matches the exact type, so the elbow method's
        // ArgumentNullException on an empty list is told apart from ArgumentException.
        Assert.Throws<ArgumentException>(() => Clustering.ClusterKMeans(Blobs, 0));
        Assert.Throws<ArgumentException>(() => Clustering.ClusterKMeans(Blobs, 13));
        Assert.Throws<ArgumentException>(() => Clustering.ClusterKMeans(new List<P>(), 1));
        Assert.Throws<ArgumentNullException>(() => Clustering.ClusterByElbowMethod(new List<P>(), 3));
        Assert.Throws<ArgumentException>(() => Clustering.ClusterBySilhouetteMethod(Blobs, 2, 2));   // maxK must exceed minK
        // Points of different dimensions have no distance, so the call throws.
        Assert.Throws<ArgumentException>(() => P.EuclideanDistance(new P(1, 2), new P(1)));
        // A token that is already cancelled stops k-means. ThrowsAny also accepts exceptions
        // derived from OperationCanceledException.
        Assert.ThrowsAny<OperationCanceledException>(() => Clustering.ClusterKMeans(Blobs, 3, cancellationToken: new CancellationToken(true)));
    }
}
