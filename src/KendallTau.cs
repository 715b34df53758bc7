using System;
using System.Linq;
using System.Threading;

/// <summary>
/// This class provides a set of methods for calculations of the Kendall Tau correlation coeficent.
/// Naive methods have the complexity of O(n²), and combine naive approach for double y-comparison with 
/// comparison-sort-based search for inversions to calculate a single intermediate correlation coeff.
/// Fast methods have the complexity of O(nlog(n)) and use Kndall Tau implementation into the top-down
/// merge-sort algorithm for divide-and-conquer calculation of x-y-comparisons.
/// </summary>
public static class KendallTau
{
    /// <summary>
    /// Pairs where either value is null are dropped first, so n counts only complete pairs. Every
    /// tied pair adds to neither C nor D, yet the divisor stays all pairs.
    /// </summary>
    public static double? TauA_Naive(double?[] x, double?[] y, CancellationToken ct = default)
    {
        var database = FilterValid(x, y);
        ct.ThrowIfCancellationRequested();
        var length = database.Length;
        // The cast to long keeps n(n-1)/2 from overflowing int once n passes about 46,000. With
        // fewer than two valid pairs this is 0 and the result is null.
        var allPairs = (long)length * (length - 1) / 2;
        if (allPairs == 0) return null;
        long C = 0, D = 0, counter = 0;
        for (var i = 0; i < length - 1; ++i)
        {
            for (var j = i + 1; j < length; ++j)
            {
                // The token is checked every 10,000 pairs rather than on each pair, to keep the
                // inner loop cheap.
                if (++counter % 10000 == 0) ct.ThrowIfCancellationRequested();
                var deltaX = database[i].x - database[j].x;
                var deltaY = database[i].y - database[j].y;
                if (deltaX * deltaY > 0) ++C;
                else if (deltaX * deltaY < 0) ++D;
            }
        }
        // For example, with C = 4, D = 1 and 6 pairs, the result is 3/6 = 0.5.
        return (1.0) * (C - D) / allPairs;
    }

    public static double? TauA_Fast(double?[] x, double?[] y, CancellationToken ct = default)
    {
        var database = FilterValid(x, y);
        ct.ThrowIfCancellationRequested();
        var length = database.Length;
        var allPairs = (long)length * (length - 1) / 2;
        if (allPairs == 0) return null;
        var index = Enumerable.Range(0, length).ToArray();
        Array.Sort(index, (i, j) => database[i].CompareTo(database[j]));
        // Listing y in (x, y) order turns each discordant pair, and only those, into an inversion.
        var inv = CountInversions(RankEncode(index.Select(i => database[i].y).ToArray(), ct), ct);
        // D equals the inversion count and C = P - ties - inv, so C - D = P - ties - 2·inv. For
        // example, n = 4, P = 6, no ties and inv = 1 give 4/6 ≈ 0.667.
        return (1.0) * (allPairs - Ties(database) - 2 * inv) / allPairs;
    }

    public static double? TauB_Naive(double?[] x, double?[] y, CancellationToken ct = default)
    {
        var database = FilterValid(x, y);
        ct.ThrowIfCancellationRequested();
        var length = database.Length;
        var counter = 0;
        var allPairs = (long)length * (length - 1) / 2;
        if (allPairs == 0) return null;
        long C = 0, D = 0, Txonly = 0, Tyonly = 0, Txy = 0;
        for (var i = 0; i < length - 1; ++i)
        {
            for (var j = i + 1; j < length; ++j)
            {
                if (++counter % 10000 == 0) ct.ThrowIfCancellationRequested();
                var deltaX = database[i].x - database[j].x;
                var deltaY = database[i].y - database[j].y;
                if (deltaX == 0 && deltaY == 0) ++Txy;
                else if (deltaX == 0) ++Txonly;
                else if (deltaY == 0) ++Tyonly;
                else if (deltaX * deltaY > 0) ++C;
                else ++D;
            }
        }
        var numerator = (C - D);
        var denominator = Math.Sqrt((double)(C + D + Txonly) * (double)(C + D + Tyonly));
        return denominator != 0 ? (1.0) * numerator / denominator : null;
    }

    public static double? TauB_Fast(double?[] x, double?[] y, CancellationToken ct = default)
    {
        var database = FilterValid(x, y);
        ct.ThrowIfCancellationRequested();
        var length = database.Length;
        var allPairs = (long)length * (length - 1) / 2;
        if (allPairs == 0) return null;
        // Tx and Ty each include pairs tied on both variables, so Txy is subtracted next to leave
        // pairs tied on one variable only.
        var Tx = database.GroupBy(p => p.x).Sum(g => (long)g.Count() * (g.Count() - 1) / 2);
        ct.ThrowIfCancellationRequested();
        var Ty = database.GroupBy(p => p.y).Sum(g => (long)g.Count() * (g.Count() - 1) / 2);
        ct.ThrowIfCancellationRequested();
        var Txy = database.GroupBy(p => new { p.x, p.y }).Sum(g => (long)g.Count() * (g.Count() - 1) / 2);
        ct.ThrowIfCancellationRequested();
        var Tx_notTy = Tx - Txy;
        var Ty_notTx = Ty - Txy;
        var index = Enumerable.Range(0, length).ToArray();
        // The y tie-break puts pairs tied on x in ascending y order, so they add no inversions. D
        // then counts only pairs that are strictly discordant.
        Array.Sort(index, (i, j) =>
        {
            var c = database[i].x.CompareTo(database[j].x);
            return c != 0 ? c : database[i].y.CompareTo(database[j].y);
        });
        var D = CountInversions(RankEncode(index.Select(i => database[i].y).ToArray(), ct), ct);
        // C follows by elimination, because every pair is concordant, discordant or tied in
        // exactly one of three ways.
        var C = allPairs - Tx_notTy - Ty_notTx - Txy - D;
        
        var numerator = C - D;
        var denominator = Math.Sqrt((double)(C + D + Tx_notTy) * (double)(C + D + Ty_notTx));
        return denominator != 0 ? (1.0) * numerator / denominator : null;
    }

    public static double? TauC_Naive(double?[] x, double?[] y, CancellationToken ct = default)
    {
        var database = FilterValid(x, y);
        ct.ThrowIfCancellationRequested();
        var length = database.Length;
        var counter = 0L;
        if (length < 2) return null;
        long C = 0, D = 0;
        for (var i = 0; i < length - 1; ++i)
        {
            for (var j = i + 1; j < length; ++j)
            {
                if (++counter % 10000 == 0) ct.ThrowIfCancellationRequested();
                var deltaX = database[i].x - database[j].x;
                var deltaY = database[i].y - database[j].y;
                if (deltaX * deltaY > 0) ++C;
                else if (deltaX * deltaY < 0) ++D;
            }
        }
        var numerator = 2 * (C - D);
        var distinctX = database.Select(p => p.x).Distinct().Count();
        var distinctY = database.Select(p => p.y).Distinct().Count();
        var min = Math.Min(distinctX, distinctY);
        // The divisor is n²(m-1)/m, where m is the smaller number of distinct values. For example,
        // n = 4 and m = 2 give 16·1/2 = 8. When m = 1 it is 0 and the result is null.
        var denominator = (1.0) * length * length * (min - 1) / min;
        return denominator != 0 ? (1.0) * numerator / denominator : null;
    }

    public static double? TauC_Fast(double?[] x, double?[] y, CancellationToken ct = default)
    {
        var database = FilterValid(x, y);
        var length = database.Length;
        if (length < 2) return null;
        var allPairs = (long)length * (length - 1) / 2;
        var index = Enumerable.Range(0, length).ToArray();
        Array.Sort(index, (i, j) => database[i].CompareTo(database[j]));
        var inv = CountInversions(RankEncode(index.Select(i => database[i].y).ToArray(), ct), ct);
        // 2·(P - ties - 2·inv) is 2·(C - D) on the same reasoning as TauA_Fast.
        var numerator = 2 * (allPairs - Ties(database) - 2 * inv);
        var distinctX = database.Select(p => p.x).Distinct().Count();
        var distinctY = database.Select(p => p.y).Distinct().Count();
        var min = Math.Min(distinctX, distinctY);
        var denominator = (1.0) * length * length * (min - 1) / min;
        return denominator != 0 ? (1.0) * numerator / denominator : null;
    }

    /// <summary>
    /// This method pairs each element of x with its corresponding element in y, removes pairs where either element is null,
    /// and returns the result as a valid (x, y) double array pair.
    /// </summary>
    static (double x, double y)[] FilterValid(double?[] x, double?[] y)
    {
        if (x == null || y == null) throw new ArgumentNullException("Arrays can't by null.");
        if (x.Length != y.Length) throw new ArgumentException("Arrays must be same size.");
        // Deletion is pairwise, so a null in either array removes that position from both.
        return x.Select((xi, i) => new { xi, yi = y[i] })
            .Where(p => p.xi.HasValue && p.yi.HasValue)
            .Select(p => (x: p.xi.Value, y: p.yi.Value))
            .ToArray();
    }

    /// <summary>
    /// Number of pairs tied on x, on y or on both, each pair counted once.
    /// </summary>
    static long Ties((double x, double y)[] database) =>
        Pairs(database.GroupBy(p => p.x)) + Pairs(database.GroupBy(p => p.y)) - Pairs(database.GroupBy(p => p));

    static long Pairs<K>(IEnumerable<IGrouping<K, (double x, double y)>> groups) => groups.Sum(g => (long)g.Count() * (g.Count() - 1) / 2);

    /// <summary>
    /// This method assigns each distinct value a dense 0-based rank in ascending order, and 
    /// maps every element of a given array to its own rank. This avoids expensive sorting in
    /// later steps (especially in auxiliary arrays of ConutInversions), while keeping the the equality
    /// relations completely the same as in the original arrays.
    /// </summary>
    static int[] RankEncode(double[] data, CancellationToken ct)
    {
        // Dense ranks keep the same order and equality as the original values, so the inversion
        // count is unchanged.
        var distinct = data.Distinct().OrderBy(v => v).ToArray();
        ct.ThrowIfCancellationRequested();
        var map = distinct.Select((v, i) => (v, i)).ToDictionary(t => t.v, t => t.i);
        ct.ThrowIfCancellationRequested();
        return data.Select(v => map[v]).ToArray();
    }

    private static long CountInversions(int[] a, CancellationToken ct)
    {
        var tmp = new int[a.Length];
        var nn = 0L;
        // nn is passed by ref so every recursion level shares one step counter for the
        // cancellation checks.
        return MergeSortCount(a, tmp, 0, a.Length - 1, ct, ref nn);
    }

    private static long MergeSortCount(int[] a, int[] tmp, int left, int right, CancellationToken ct, ref long nn)
    {
        // A range of zero or one element holds no inversions.
        if (left >= right) return 0;                                                // element|0
        var middle = (@left + right) >> 1;
        var count = MergeSortCount(a, tmp, left, middle, ct, ref nn)                // MergeSortCount(array)/2
                        + MergeSortCount(a, tmp, middle + 1, right, ct, ref nn);    // MergeSortCount(array)/2

        var l = left;
        var r = middle + 1;
        var t = left;
        while (l <= middle || r <= right)                                           // MergeSortCount(array)
        {
            if (++nn % 10000 == 0) ct.ThrowIfCancellationRequested();
            // The <= takes from the left on equal ranks, so tied values are never counted as
            // inversions.
            if (r > right || (l <= middle && a[l] <= a[r]))
                tmp[t++] = a[l++];
            else
            {
                tmp[t++] = a[r++];
                // Both halves are sorted, so every element still left in the left half is greater
                // than a[r]. Each of them forms one inversion with it.
                count += middle - l + 1;
            }
        }
        // The merged range is copied back so the caller's merge sees this range sorted. The array
        // passed in ends up sorted.
        Array.Copy(tmp, left, a, left, right - left + 1);
        return count;
    }
}
