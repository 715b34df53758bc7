/*
 * Tests MultipleLinearRegression fitting with OLS, Huber and LAD, its automatic solver choice,
 * progress reporting and cancellation, and its shape checks, as well as DataPreprocessor,
 * StandardScaler and ModelComparer. Data builds 40 rows where y = 1 + 2a − 3b plus an alternating
 * ±0.01 wobble, optionally adding an outlier to row 10, so each test knows the true coefficients.
 * A model must be fitted before Predict is called, and the tests check both results and the
 * exceptions for misuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Statistics;
using Xunit;
using static Statistics.MultipleLinearRegression;

namespace welveren.Tests.Libraries;

public class StatisticsTests
{
    // y = 1 + 2·a - 3·b with a small alternating wobble, 40 rows.
    const int N = 40;

    static (double[,] x, double[] y) Data(double outlier = 0)
    {
        var x = new double[N, 2];
        var y = new double[N];
        for (int i = 0; i < N; i++)
        {
            x[i, 0] = i;
            // (i * 7) % 5 cycles through 0 to 4, so b varies independently of a and both weights
            // can be identified.
            x[i, 1] = (i * 7) % 5;
            y[i] = 1 + 2 * x[i, 0] - 3 * x[i, 1] + (i % 2 == 0 ? 0.01 : -0.01);
        }
        // An outlier of 200 moves one point far off the line. The robust solvers are still
        // expected to recover the coefficients.
        y[10] += outlier;
        return (x, y);
    }

    [Theory]
    [InlineData(SolverType.OLS, 0)]
    [InlineData(SolverType.Huber, 200)]
    [InlineData(SolverType.LAD, 200)]
    public void FitRecoversTheLine(SolverType solver, double outlier)
    {
        var (x, y) = Data(outlier);
        var m = new MultipleLinearRegression();
        m.Fit(x, y, solver);
        Assert.Equal(solver, m.Solver);
        Assert.Equal(1, m.Intercept, 0.2);
        Assert.Equal(2, m.Weights[0], 0.05);
        Assert.Equal(-3, m.Weights[1], 0.05);
        // The expected value is 1 + 8 − 6 = 3, allowed to be off by 0.3.
        Assert.Equal(1 + 2 * 4 - 3 * 2, m.Predict(new double[] { 4, 2 }), 0.3);
        // The single-row overload and the matrix overload must give the same prediction to 9
        // decimal places.
        Assert.Equal(m.Predict(new double[] { 4, 2 }), m.Predict(new double[,] { { 4, 2 } })[0], 9);
        // OLS reports R², robust solvers a pseudo R².
        if (solver == SolverType.OLS) Assert.True(m.R2 > 0.999 && m.PValues[1] < 1e-6);
        else Assert.True(m.PseudoR2 > 0.5 && m.R2 == null);
    }

    [Fact]
    public void HuberFitScalesWithTheUnitsOfY()
    {
        var (x, y) = Data(200);
        var m = new MultipleLinearRegression();
        m.Fit(x, y, SolverType.Huber);
        var scaled = new MultipleLinearRegression();
        scaled.Fit(x, y.Select(v => v * 1000).ToArray(), SolverType.Huber);
        // Multiplying y by 1000 must multiply the Huber weights and standard errors by 1000, so
        // the fit does not depend on the units of y.
        Assert.Equal(m.Weights[0] * 1000, scaled.Weights[0], 3);
        Assert.Equal(m.StandardErrors[1] * 1000, scaled.StandardErrors[1], 4);
    }

    [Theory]
    [InlineData(0, SolverType.OLS)]
    [InlineData(200, SolverType.LAD)]     // largest standardised residual 5 or more
    public void AutoPicksTheSolverFromTheResiduals(double outlier, SolverType expected)
    {
        var (x, y) = Data(outlier);
        var m = new MultipleLinearRegression();
        // No solver is passed here, so the model chooses one and sets SolverWasAutoSelected.
        m.Fit(x, y);
        Assert.True(m.SolverWasAutoSelected);
        Assert.Equal(expected, m.Solver);
    }

    [Fact]
    public void FitReportsProgressToOneHundredAndHonoursCancellation()
    {
        var (x, y) = Data();
        var m = new MultipleLinearRegression();
        var seen = new List<int>();
        m.ProgressChanged += (_, e) => seen.Add(e.ProgressPercentage);
        string last = null;
        m.ProgressChanged += (_, e) => last = e.StatusMessage;
        m.Fit(x, y, SolverType.LAD);
        Assert.Equal(100, seen.Last());
        // Progress values must never decrease, and the last one must be 100.
        Assert.Equal(seen.OrderBy(p => p), seen);
        Assert.Contains("Fit complete", last);
        // The token is already cancelled, so Fit must throw before it completes.
        Assert.ThrowsAny<OperationCanceledException>(() => m.Fit(x, y, SolverType.OLS, cancellationToken: new CancellationToken(true)));
    }

    [Fact]
    public void FitAndPredictRejectBadShapes()
    {
        var m = new MultipleLinearRegression();
        Assert.Throws<InvalidOperationException>(() => m.Predict(new double[] { 1, 2 }));
        // Three rows with two predictors plus an intercept is not enough, because n must be
        // greater than p + 1.
        Assert.Throws<ArgumentException>(() => m.Fit(new double[3, 2], new double[3]));   // n must exceed p + 1
        Assert.Throws<ArgumentException>(() => m.Fit(new double[5, 1], new double[4]));
        var (x, y) = Data();
        m.Fit(x, y, SolverType.OLS);
        // The model was fitted on two predictors, so a single value is rejected.
        Assert.Throws<ArgumentException>(() => m.Predict(new double[] { 1 }));
    }

    [Fact]
    public void PreprocessorDropsRowsWithNaNOrInfinity()
    {
        // Only row 0 is finite in both x and y. Row 2 is dropped for its infinite y, not for
        // anything in x.
        double[,] x = { { 1, 2 }, { double.NaN, 3 }, { 4, 5 }, { 6, double.PositiveInfinity } };
        double[] y = { 10, 11, double.NegativeInfinity, 13 };
        var (newX, newY) = DataPreprocessor.RemoveRowsWithMissingValues(x, y);
        Assert.Equal(new double[] { 10 }, newY);
        Assert.Equal(new double[,] { { 1, 2 } }, newX);

        double[,] clean = { { 1 } };
        double[] cy = { 2 };
        // When nothing is dropped, the input arrays are returned as they are, not copied.
        Assert.Same(clean, DataPreprocessor.RemoveRowsWithMissingValues(clean, cy).X);   // nothing dropped: same arrays
        Assert.Throws<ArgumentException>(() => DataPreprocessor.RemoveRowsWithMissingValues(clean, new double[2]));
    }

    [Fact]
    public void ScalerStandardisesColumnsWithSampleDeviation()
    {
        var s = new StandardScaler();
        Assert.Throws<InvalidOperationException>(() => s.Transform(new double[,] { { 1 } }));
        var t = s.FitTransform(new double[,] { { 2, 5 }, { 4, 5 }, { 6, 5 } });
        // The first column is 2, 4, 6, with mean 4 and sample deviation 2, giving −1, 0, 1. The
        // constant column has zero deviation and maps to 0.
        Assert.Equal(new double[,] { { -1, 0 }, { 0, 0 }, { 1, 0 } }, t);   // constant column stays 0
        Assert.Throws<ArgumentException>(() => s.Transform(new double[,] { { 1, 2, 3 } }));
        Assert.Throws<InvalidOperationException>(() => s.Transform(new double[] { 1 }));  // fitted on 2D data
        Assert.Equal(new double[] { -1, 0, 1 }, new StandardScaler().FitTransform(new double[] { 2, 4, 6 }));
    }

    [Fact]
    public void ComparerRanksTheBetterModelFirst()
    {
        var (x, y) = Data();
        var good = new MultipleLinearRegression();
        good.Fit(x, y, SolverType.OLS);
        // The poor model sees only the b column, so it cannot explain the trend in a.
        var xa = new double[N, 1];
        for (int i = 0; i < N; i++) xa[i, 0] = x[i, 1];
        var poor = new MultipleLinearRegression();
        poor.Fit(xa, y, SolverType.OLS);

        // The unfitted model is left out of the ranking altogether.
        var ranked = ModelComparer.Compare(new() { ["poor"] = poor, ["good"] = good, ["unfitted"] = new() }, y);
        Assert.Equal(new[] { "good", "poor" }, ranked.Select(r => r.ModelName));
        Assert.InRange(ranked[0].TotalScore, 0.95, 1.0);
        // An empty y yields an empty ranking.
        Assert.Empty(ModelComparer.Compare(new() { ["good"] = good }, new double[0]));
    }
}
