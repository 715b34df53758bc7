/*
 * Checks the naive and fast Kendall tau-a, tau-b and tau-c functions against values computed
 * straight from pair counts. Count walks all n(n-1)/2 pairs and tallies concordant pairs,
 * discordant pairs, pairs tied only in x and pairs tied only in y, plus the number of distinct
 * values on each side. The theory builds the three formulas from those counts and expects both
 * implementations to agree to 12 decimal places. The facts cover ties, pairwise dropping of nulls,
 * degenerate inputs that give null, and argument and cancellation errors.
 */
using System;
using System.Threading;
using Xunit;

namespace welveren.Tests.Libraries;

public class KendallTauTests
{
    // Tied pairs (x or y equal) are neither concordant nor discordant.
    static (long C, long D, long tx, long ty, int mx, int my) Count(double[] x, double[] y)
    {
        long c = 0, d = 0, tx = 0, ty = 0;
        for (int i = 0; i < x.Length; i++)
            for (int j = i + 1; j < x.Length; j++)
            {
                // The product of the two signs is positive for a concordant pair, negative for a
                // discordant pair, and zero when either side is tied.
                double s = Math.Sign(x[i] - x[j]) * Math.Sign(y[i] - y[j]);
                if (s > 0) c++; else if (s < 0) d++;
                else if (x[i] == x[j] && y[i] != y[j]) tx++;
                else if (y[i] == y[j] && x[i] != x[j]) ty++;
            }
        // mx and my count distinct values. Tau-c uses the smaller of the two as m.
        return (c, d, tx, ty, new System.Collections.Generic.HashSet<double>(x).Count, new System.Collections.Generic.HashSet<double>(y).Count);
    }

    static double?[] N(params double[] v) => Array.ConvertAll(v, d => (double?)d);

    [Theory]
    [InlineData(new double[] { 1, 1, 2, 3 }, new double[] { 1, 2, 2, 3 })]          // one tie in x and one in y
    [InlineData(new double[] { 1, 2, 3, 4, 5 }, new double[] { 2, 1, 4, 3, 5 })]     // no ties
    [InlineData(new double[] { 3, 1, 2, 2, 5, 1 }, new double[] { 1, 1, 3, 2, 2, 0 })] // ties on both sides
    [InlineData(new double[] { 1, 1, 2, 2 }, new double[] { 5, 5, 1, 1 })]          // pairs tied on x and y at once
    public void FastAndNaiveMatchTheDefinitions(double[] x, double[] y)
    {
        var (c, d, tx, ty, mx, my) = Count(x, y);
        int n = x.Length;
        double p = n * (n - 1) / 2.0, m = Math.Min(mx, my);
        double tauA = (c - d) / p;
        double tauB = (c - d) / Math.Sqrt((double)(c + d + tx) * (c + d + ty));
        // Tau-c is 2(C−D) / (n²(m−1)/m). With one distinct value on a side, m − 1 is zero, which
        // the degenerate test expects to give null.
        double tauC = 2.0 * (c - d) / (n * n * (m - 1) / m);

        Assert.Equal(tauA, KendallTau.TauA_Naive(N(x), N(y)).Value, 12);
        Assert.Equal(tauA, KendallTau.TauA_Fast(N(x), N(y)).Value, 12);
        Assert.Equal(tauB, KendallTau.TauB_Naive(N(x), N(y)).Value, 12);
        Assert.Equal(tauB, KendallTau.TauB_Fast(N(x), N(y)).Value, 12);
        Assert.Equal(tauC, KendallTau.TauC_Naive(N(x), N(y)).Value, 12);
        Assert.Equal(tauC, KendallTau.TauC_Fast(N(x), N(y)).Value, 12);
    }

    [Fact]
    public void TiesDoNotInflateTauAAndTauC()
    {
        double?[] x = N(1, 1, 2, 3), y = N(1, 2, 2, 3);
        Assert.Equal(4.0 / 6, KendallTau.TauA_Fast(x, y).Value, 12);   // 4 concordant pairs of 6; tied pairs count for neither side
        // Worked example: n = 4, C = 4, D = 0 and m = 3 give 8 / (16 · 2/3) = 0.75.
        Assert.Equal(0.75, KendallTau.TauC_Fast(x, y).Value, 12);      // 2·4 / (4²·2/3) with m = 3, inside [-1, 1]
    }

    [Fact]
    public void NullPairsAreDroppedPairwise()
    {
        // A pair is dropped when either of its values is null, so rows 1 and 3 go and three pairs
        // remain.
        double?[] x = { 1, null, 2, 3, 4 }, y = { 4, 9, 3, null, 1 };
        // Complete pairs left: (1,4), (2,3), (4,1): fully discordant.
        Assert.Equal(-1, KendallTau.TauA_Fast(x, y).Value, 12);
        Assert.Equal(-1, KendallTau.TauB_Fast(x, y).Value, 12);
    }

    [Fact]
    public void DegenerateInputsGiveNullOrThrow()
    {
        // A single pair gives no comparable pairs, so the result is null rather than a division by
        // zero.
        Assert.Null(KendallTau.TauA_Fast(N(1), N(2)));                     // fewer than two pairs
        Assert.Null(KendallTau.TauB_Fast(N(1, 1, 1), N(1, 2, 3)));         // x constant: zero denominator
        Assert.Null(KendallTau.TauC_Fast(N(1, 1, 1), N(1, 2, 3)));         // one distinct x value
        Assert.Throws<ArgumentException>(() => KendallTau.TauA_Naive(N(1, 2), N(1)));
        Assert.Throws<ArgumentNullException>(() => KendallTau.TauB_Fast(null, N(1)));
        Assert.Throws<OperationCanceledException>(() => KendallTau.TauB_Fast(N(1, 2), N(1, 2), new CancellationToken(true)));
    }
}
