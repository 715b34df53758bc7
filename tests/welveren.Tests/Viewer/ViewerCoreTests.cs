/*
 * Runs the subset fetch, calculated variables, correlation, clustering, CSV export and the cached
 * value directly against the four-area host that ViewerHost builds. Each expected number can be
 * worked by hand from its rows.
 */
using BackgroundTasks;
using BackgroundTasks.Abstractions;
using BackgroundTasks.Models;
using ClusterAnalysis;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using welveren.DataManagement;
using welveren.Tasks;
using Xunit;

namespace welveren.Tests.Viewer;

/// <summary>
/// The viewer's background jobs and the rules under them, on a host without a registered product (see ViewerHost).
/// </summary>
public class ViewerCoreTests : IDisposable
{
    private static readonly IProgress<TaskProgressReport> NoProgress = new Progress<TaskProgressReport>();
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh host and temp
    /// directory, which Dispose removes.
    /// </summary>
    private readonly ViewerHost fixture = new();
    private RequestHost Host => fixture.Host;

    public void Dispose() => fixture.Dispose();

    [Fact]
    public void SubsetData_GivesASingleValuedCountItsOneValueInEveryPeriod()
    {
        var a = (LibraryVariable)Host.GetVariable("A");
        using var data = new FetchSebsetDataTask(Host, [0, 1, 2, 3], [a]).ExecuteAsync(NoProgress, default).Result;
        Assert.Equal(3.0, (double)a.GetValue(data, 2, 1));
        // Period 1 statistics skip the empty fourth area: three valid values, mean (1 + 2 + 3) / 3
        // = 2.
        var statistic = data.CalcStatistics(a, 1).Result;
        Assert.Equal((3, 2.0), (statistic.countValid, statistic.mean));
    }

    [Theory]
    [InlineData("PERCENTILE(B, 25)", 3.5)]
    [InlineData("Percentile(B, 100) + 1", 8.0)]
    public void Percentile_TakesTheRankAsItsSecondArgument(string expression, double expected)
    {
        // B over the four areas sorted is 2, 4, 5, 7; rank 25 falls at position 3 × 0.25 = 0.75,
        // so 2 + 0.75 × (4 − 2) = 3.5, and rank 100 gives 7, plus 1 is 8, with the function name
        // in either case.
        Host.AddCalculatedVariable(expression, "P");
        var data = Host.SubsetData.GetValueAsync().Result;
        Assert.Equal(expected, (double)Host.GetVariable("P").GetValue(data, 0, 0));
    }

    [Fact]
    public void RestoredCalculatedColumns_MayReferToEachOther()
    {
        // Entries written as name=expression restore calculated columns, and C2 refers to C1 from
        // the same list; in area 0, A = 1 gives C1 = 2 and C2 = 4.
        Host.ApplyCountSelection(["A", "C1=A+1", "C2=C1*2"]);
        Assert.Equal(["A", "C1", "C2"], Host.SelectedVariables.OrderBy(name => name));
        using var adapter = Host.CreateUnfilteredAdapter();
        Assert.Equal(4.0, (double)Host.GetVariable("C2").GetValue(adapter, 0, 0));
    }

    [Fact]
    public void DataDictionary_MatchesWithoutRegardToCaseAndAnItemWithoutEndCode()
    {
        // Item a to c covers B as a range, matched without regard to case; X has no end code and
        // matches only x; y fits neither, so the result is null.
        fixture.Set("dataDictionaries", new Dictionary<string, DataDictionary> { ["A"] = new("A", [new("a", "c", "range"), new("X", null, "single")]) });
        Assert.Equal("<b>a-c</b> range", Host.GetDataDictionaryText("A", "B"));
        Assert.Equal("<b>X</b> single", Host.GetDataDictionaryText("A", "x"));
        Assert.Null(Host.GetDataDictionaryText("A", "y"));
    }

    [Fact]
    public void Pearson_TakesEachMeanOverTheAreasWithAValue()
    {
        var task = new CalculateCorrelationMatrixTask(Host, [0, 1, 2, 3], [Host.GetVariable("A"), Host.GetVariable("D")], 0, CalculateCorrelationMatrixTask.CoefficientType.Pearson);
        // Products of the deviations sum to 7/3 + 0 + 8/3 = 5 and the squares to 2 and 38/3, hence
        // 5 / √(2 · 38/3).
        var matrix = task.ExecuteAsync(NoProgress, default).Result.matrix;
        // The fourth area has neither: A = 1, 2, 3 and D = 2, 4, 7 deviate by -1, 0, 1 and -7/3, -1/3, 8/3.
        Assert.Equal(5 / Math.Sqrt(2 * 38.0 / 3), matrix[0, 1]!.Value, 12);
        Assert.Equal(matrix[0, 1], matrix[1, 0]);
    }

    [Theory]
    [InlineData(-1)] // NumberOfClusters.AutoElbow
    [InlineData(-2)] // AutoGS
    [InlineData(-3)] // AutoSilhouette
    public void AutomaticClusterCount_WorksWithFewerAreasThanTen(int numberOfClusters)
    {
        // Clusters the four areas on B and C; each automatic mode must still label every area and
        // settle on 2 to 4 centroids.
        var task = new ClusteringAnalysisTask(Host, [Host.GetVariable("B"), Host.GetVariable("C")], [0, 1, 2, 3],
            Clustering.ClusteringAlgorithm.KMeans, new Clustering.NumberOfClusters(numberOfClusters));
        var result = task.ExecuteAsync(NoProgress, default).Result;
        Assert.Equal([0, 1, 2, 3], result.labels.Keys.OrderBy(g => g));
        Assert.InRange(result.centroids.GetLength(0), 2, 4);
    }

    [Fact]
    public void ExportCsv_WritesTheHeaderTheRowsAndTheColumnDescription()
    {
        var file = Path.Combine(fixture.Dir, "export.csv");
        // Area 3 has no A, so its row starts with an empty field; the description goes to
        // export_info.txt beside the CSV.
        new ExportDataToCsvTask(Host, [Host.GetVariable("A"), Host.GetVariable("B")], [0, 3], file).ExecuteAsync(NoProgress, default).Wait();
        Assert.Equal(["A,B", "1,2", ",5"], File.ReadAllLines(file));
        Assert.Contains("Description", File.ReadAllText(Path.Combine(fixture.Dir, "export_info.txt")));
    }

    private sealed class FailingCalculation : BackgroundTaskBase<object>
    {
        internal static readonly Guid Type = Guid.NewGuid();
        public override Guid TypeId => Type;
        public override Task<object> ExecuteAsync(IProgress<TaskProgressReport> progress, CancellationToken ct) => Task.Run<object>(() => throw new InvalidOperationException("boom"));
    }

    [Fact]
    public void CachedValue_FailsItsWaitersWhenTheCalculationFails()
    {
        using var manager = new TaskManager();
        using var value = new CachedValue<object>(manager, new BackgroundTaskFactory<FailingCalculation>(FailingCalculation.Type, () => new FailingCalculation()));
        // The waiter must finish within 5 s rather than hang, since WhenAny returns it only if it
        // completes first.
        var waiter = value.GetValueAsync();
        Assert.Same(waiter, Task.WhenAny(waiter, Task.Delay(5000)).Result);
        Assert.Equal("boom", Assert.ThrowsAny<Exception>(() => waiter.GetAwaiter().GetResult()).Message);
    }
}
