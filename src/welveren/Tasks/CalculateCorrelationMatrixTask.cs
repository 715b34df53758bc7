/*
 * Builds a correlation matrix over a set of variables for a list of geographies at one period, run
 * as a background task. ExecuteAsync first reads every value into a snapshot indexed
 * [variable][geography], then picks one coefficient routine. Pearson runs a two-pass mean and
 * deviation sum, and Spearman replaces values by averaged ranks and reuses the Pearson code. The
 * three Kendall variants hand each column pair to a KendallTau function. Each routine writes one
 * result per variable pair into both mirrored cells of a square matrix, and one row counter shared
 * by all loops drives a cancellation check every 100 rows.
 */
using System.Runtime.CompilerServices;

using BackgroundTasks.Abstractions;

using Lanvedor.Reports;

using welveren.DataManagement;

using MiscUtils;

using Statistics;

namespace welveren.Tasks;

internal sealed class CalculateCorrelationMatrixTask : BackgroundTaskBase<(string[] varNames, IReadOnlyList<int> geoIds, double? [][] snapshot, double?[,] matrix)> {
    public static readonly Guid TYPE_GUID = new("7113017e-a166-41a8-b2b0-d69da9ffc85f");
    public enum CoefficientType { Pearson, Spearman, KendallTauA, KendallTauB, KendallTauC }
    private RequestHost _host;
    private IReadOnlyList<int> _geographies;
    private IReadOnlyList<IVariable> _variables;
    private int _period;
    /// <summary>
    /// Never reset, so it keeps counting across the snapshot, mean and deviation loops, and the
    /// every-100 cancellation check fires on the running total rather than per loop.
    /// </summary>
    private int _totalRowsProcessed;
    private CoefficientType _coefficientType;

    public CalculateCorrelationMatrixTask(RequestHost host, IReadOnlyList<int> geographies, IReadOnlyList<IVariable> variables, int period, CoefficientType coefficientType) {
        _host = host ?? throw new ArgumentNullException(nameof(host));
        _geographies = geographies ?? throw new ArgumentNullException(nameof(geographies));
        _variables = variables ?? throw new ArgumentNullException(nameof(variables));
        _period = period;
        _coefficientType = coefficientType;
    }

    public override Guid TypeId => TYPE_GUID;

    public override Task<(string[] varNames, IReadOnlyList<int> geoIds, double?[][] snapshot, double?[,] matrix)> ExecuteAsync(IProgress<BackgroundTasks.Models.TaskProgressReport> progress, CancellationToken ct) {
        return Task.Run(() => {
            (double?[][], double?[,]) result = new();
            using (var adapter = _host.CreateUnfilteredAdapter()) {
                var snapshot = TakeSnapshotForCorrelation(adapter, ct);
                // With fewer than two variables or fewer than two geographies, no routine runs and
                // result keeps its default (null, null). The caller then gets the names and ids
                // with a null snapshot and a null matrix, even though the snapshot was already
                // read.
                if (_variables.Count > 1 && _geographies.Count > 1) {
                    switch (_coefficientType) {
                        case CoefficientType.Pearson:
                            result = CalculateCorrelationMatrixUsingSingleSum(snapshot, ct);
                            break;
                        case CoefficientType.Spearman:
                            result = CalculateSpearmanCorrelationCoefficient(snapshot, ct);
                            break;
                        case CoefficientType.KendallTauA:
                            result = CalculateKendallTauACorrelationCoefficient(snapshot, ct);
                            break;
                        case CoefficientType.KendallTauB:
                            result = CalculateKendallTauBCorrelationCoefficient(snapshot, ct);
                            break;
                        case CoefficientType.KendallTauC:
                            result = CalculateKendallTauCCorrelationCoefficient(snapshot, ct);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(_coefficientType), _coefficientType, "Unknown coefficient type");
                    }
                }
                // Variable names come out in the same order as the matrix rows and columns, and
                // the geography list in the order of the snapshot's inner arrays.
                return (
                    _variables.Select(v => v.PropertyName).ToArray(),
                    _geographies,
                    result.Item1,
                    result.Item2
                );
            }
        });
    }

    private (double?[][], double?[,]) CalculateCorrelationMatrixUsingSingleSum(double?[][] snapshot, CancellationToken ct) {
        var sums = new double[_variables.Count];
        var pairs = Util.Pairs(_variables.Count).ToList();

        for (int g = 0; g < _geographies.Count; g++) {
            // NOTE: Accumulate the sums of items on each row per variable, for later calculation of means in the following loop.
            for (int v = 0; v < _variables.Count; v++) {
                var number = snapshot[v][g];
                if (number.HasValue)
                    sums[v] += number.Value;
            }
            _totalRowsProcessed++;
            if (_totalRowsProcessed % 100 == 0)
                ct.ThrowIfCancellationRequested();
        }

        // NOTE: The sums are turned into means.
        for (int v = 0; v < sums.Length; ++v)
            sums[v] = sums[v] / snapshot[v].Count(n => n.HasValue);
        ct.ThrowIfCancellationRequested();

        // Means divide by each variable's own count of present values: values 2, null, 4 give a
        // sum of 6 over 2 present values, so the mean is 3. A variable with no values gets a NaN
        // mean, but no row then passes the both-present check below, so its pairs keep zero sums
        // and come out null.
        var numerators = new double[pairs.Count];
        var denominatorSquaresOfMarginSumsOfPointsToMeans = new double[pairs.Count];
        var denominatorSquaresOfMarginSumsOfObservationsToMeans = new double[pairs.Count];

        for (int g = 0; g < _geographies.Count; g++) {
            for (int c = 0; c < pairs.Count; c++) {
                var columnPair = pairs[c];
                var obj1 = snapshot[columnPair.Item1][g];
                var obj2 = snapshot[columnPair.Item2][g];

                // A row where either value of the pair is missing contributes nothing to that
                // pair, although the means above were taken over each variable's own present
                // values.
                if (obj1.HasValue && obj2.HasValue) {
                    var deviance1 = obj1.Value - sums[columnPair.Item1];
                    var deviance2 = obj2.Value - sums[columnPair.Item2];

                    numerators[c] += deviance1 * deviance2;
                    denominatorSquaresOfMarginSumsOfPointsToMeans[c] += deviance1 * deviance1;
                    denominatorSquaresOfMarginSumsOfObservationsToMeans[c] += deviance2 * deviance2;
                }
            }
            _totalRowsProcessed++;
            if (_totalRowsProcessed % 100 == 0)
                ct.ThrowIfCancellationRequested();
        }

        var data = new double?[_variables.Count, _variables.Count];
        for (int i = 0; i < pairs.Count; i++) {
            var pair = pairs[i];
            // Computes r = sum(d1*d2) / sqrt(sum(d1^2) * sum(d2^2)). When the root is zero, for
            // example when one variable is constant across the shared rows, the cell is set to
            // null instead of dividing by zero. Example: deviations (-1, 1) and (-2, 2) give 4 /
            // sqrt(2*8) = 1.
            data[pair.Item2, pair.Item1] = data[pair.Item1, pair.Item2] = Math.Sqrt(denominatorSquaresOfMarginSumsOfPointsToMeans[i] * denominatorSquaresOfMarginSumsOfObservationsToMeans[i]).Transform(d => d != 0 ? numerators[i] / d : default(double?));
        }
        return (snapshot, data)!;
    }

    private (double?[][], double?[,]) CalculateSpearmanCorrelationCoefficient(double?[][] snapshot, CancellationToken ct) {
        // Ranks are computed into a new array and fed to the Pearson routine. Only its matrix is
        // kept, and the original unranked snapshot is what gets returned.
        var ranked = CalculateCorrelationMatrixUsingSingleSum(PreprocessRowsWithRankForTieValues(snapshot, ct), ct);
        return (snapshot, ranked.Item2);
    }
    private (double?[][], double?[,]) CalculateKendallTauACorrelationCoefficient(double?[][] snapshot, CancellationToken ct) {

        return CalculateKendallTauCorrelationMatrix(snapshot, KendallTau.TauA_Fast, ct);
    }

    private (double?[][], double?[,]) CalculateKendallTauBCorrelationCoefficient(double?[][] snapshot, CancellationToken ct) {
        return CalculateKendallTauCorrelationMatrix(snapshot, KendallTau.TauB_Fast, ct);
    }

    private (double?[][], double?[,]) CalculateKendallTauCCorrelationCoefficient(double?[][] snapshot, CancellationToken ct) {
        return CalculateKendallTauCorrelationMatrix(snapshot, KendallTau.TauC_Fast, ct);
    }

    private (double?[][] snapshot, double?[,] matrixData) CalculateKendallTauCorrelationMatrix(double?[][] snapshot, Func<double?[], double?[], CancellationToken, double?> calculator, CancellationToken ct) {
        var columnPairs = Util.Pairs(_variables.Count).ToList();
        var matrixData = new double?[_variables.Count, _variables.Count];

        for (int i = 0; i < columnPairs.Count; ++i) {
            var columnPair = columnPairs[i];
            // The calculator receives two whole variable columns, nulls included, plus the token,
            // so handling of missing pairs and cancellation within a pair is up to the KendallTau
            // function.
            matrixData[columnPair.Item2, columnPair.Item1] = matrixData[columnPair.Item1, columnPair.Item2] = calculator(snapshot[columnPair.Item1], snapshot[columnPair.Item2], ct);
        }
        return (snapshot, matrixData)!;
    }

    private double?[][] TakeSnapshotForCorrelation(IDataAdapter adapter, CancellationToken ct) {

        var snapshot = _variables.Select(_ => new double?[_geographies.Count]).ToArray(); // NOTE: This creates a matrix variableCount x geographiesCount. That is, arrays of variables, each having geosCount cells.
        for (int g = 0; g < _geographies.Count; ++g) {
            // NOTE: In the correct order construct the part of the snapshot matrix corresponding to the list of geographies in the given column.
            for (int v = 0; v < _variables.Count; ++v) {
                snapshot[v][g] = _variables[v].GetValue(adapter, _geographies[g], _period)?.Transform(obj => Convert.ToDouble(obj));
            }
            _totalRowsProcessed++;
            if (_totalRowsProcessed % 100 == 0)
                ct.ThrowIfCancellationRequested();
        }

        return snapshot;
    }

    private double?[][] PreprocessRowsWithRankForTieValues(double?[][] snapshot, CancellationToken ct) {
        // Cells for missing values are never written, so they stay null in the ranked output.
        var result = snapshot.Select(array => new double?[array.Length]).ToArray();
        for (int v = 0; v < _variables.Count; v++) {
            var col = (double?[])snapshot[v].Clone();
            // order holds the original positions; Array.Sort moves it alongside the values, so
            // afterwards order[z] tells which geography holds the z-th smallest value.
            var order = Enumerable.Range(0, col.Length).ToArray();
            Array.Sort(col, order); // NOTE: We stay with this "swallow the elephant in one go" approach because it's faster than quicksorting AND argsorting manually.
            ct.ThrowIfCancellationRequested();

            double? previousValue = default;
            int firstIndexOfTieStreak = -1;
            for ( int i = 0; i < col.Length; ++i ) {
                var item = col[i];
                if (!item.HasValue) // NOTE: Since all nulls would be prepended at the beginning of the array after sorting in ascending order...
                    continue;
                // Every change of value starts a new run, not only repeated values, and the run
                // just ended gets the average of its sorted positions as its rank, even at length
                // one. Example: sorted [null, 2, 5, 5, 7] gives 2 rank 1, both 5s rank 2.5, and 7
                // rank 4 (set after the loop). Ranks therefore start after the nulls, an equal
                // shift for the whole column that Pearson is unaffected by.
                if (!(previousValue.HasValue && previousValue.Value == item.Value)) { // NOTE: A change of state is upon us :)
                    if (firstIndexOfTieStreak >= 0) { // NOTE: A tie streak just ended so we should go back to our beginning and fill the replacement ranks inclusively and with decimal precision
                        var replacementValue = Enumerable.Range(firstIndexOfTieStreak, i - firstIndexOfTieStreak).Average();
                        for ( int z = firstIndexOfTieStreak; z < i; ++z )
                            result[v][order[z]] = replacementValue;
                    }
                    previousValue = item;
                    firstIndexOfTieStreak = i;
                }
            }

            // NOTE: We must check if we have unresolved tie streak at the end of the list after a value has been repeated at least twice, and deal with it.
            if (firstIndexOfTieStreak >= 0) {
                // Closes the last run, which the loop never ends because no value follows it. If
                // the column has no present values, firstIndexOfTieStreak stays -1 and nothing is
                // written.
                var replacementValue = Enumerable.Range(firstIndexOfTieStreak, col.Length - firstIndexOfTieStreak).Average();
                for ( int i = firstIndexOfTieStreak; i < col.Length; ++i)
                    result[v][order[i]] = replacementValue;
            }
        }
        return result;
    }
}
