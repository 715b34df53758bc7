/*
 * Fits a multiple linear regression of one target variable on a list of driver variables across a
 * set of geographies, run as a background task. The constructor resolves variable names through
 * the host and settles the two periods. ExecuteAsync reads the data in stage 1, reporting percent
 * as rows are read, then fits the model in stage 2 while forwarding the regression's
 * ProgressChanged events. The result carries the setup, the geography count and the fitted model.
 */
using System.Collections.Generic;
using BackgroundTasks;
using welveren.DataManagement;
using Lanvedor.Reports;
using Statistics;
using static Statistics.MultipleLinearRegression;
using BackgroundTasks.Abstractions;
using welveren.Model;
using BackgroundTasks.Models;

namespace welveren.Tasks;
internal class CreateModelTask : BackgroundTaskBase<(ModelSetupParameters parameters, int geographyCount, MultipleLinearRegression mult)> {
    internal static readonly Guid TYPE_GUID = new("531FC71A-FF2B-4F22-9633-69E9C338708D");
    readonly RequestHost _host;
    readonly IVariable _targetVariable;
    readonly IReadOnlyList<IVariable> _variables;
    readonly IReadOnlyList<int> _geographies;
    readonly SolverType _solverType;
    readonly int _periodTV, _periodPD;
    private readonly ModelSetupParameters _setup;
    

    public CreateModelTask(RequestHost host, ModelSetupParameters setup, IReadOnlyList<int> geographies) {
        _host = host ?? throw new ArgumentNullException(nameof(host));
        _setup = setup ?? throw new ArgumentNullException(nameof(setup));

        _targetVariable = _host.GetVariable(setup.TargetVariable);
        _variables = setup.PotentialDrivers.Select(varName => _host.GetVariable(varName)).ToList();
        _geographies = geographies ?? throw new ArgumentNullException(nameof(geographies));
        _solverType = setup.SolverType;
        // A negative period in the setup means the host's selected time series is used, so drivers
        // and target can be read at different periods.
        _periodTV = setup.PeriodTV >= 0 ? setup.PeriodTV : host.SelectedTimeSeries;
        _periodPD = setup.PeriodPD >= 0 ? setup.PeriodPD : host.SelectedTimeSeries;
    }

    public override Guid TypeId => TYPE_GUID;

    public override Task<(ModelSetupParameters parameters, int geographyCount, MultipleLinearRegression mult)> ExecuteAsync(IProgress<TaskProgressReport> progress, CancellationToken cancellationToken) {
        return Task.Run(() => {
            using var adapter = _host.CreateUnfilteredAdapter();

            void report(int n) {
                progress.Report(new TaskProgressReport(n, "Collecting Data (Stage 1 of 2)"));
            }

            var (indVars, dependentVar) = TakeSnapshot(adapter, cancellationToken, report);

            var mult = new MultipleLinearRegression();

            void proxy(object a, ProgressEventArgs e) {
                progress.Report(new TaskProgressReport(e.ProgressPercentage, "Creating Model (Stage 2 of 2)"));
            }

            // proxy is attached only around Fit and detached once Fit returns, so stage 2 progress
            // comes only from this fit.
            mult.ProgressChanged += proxy;

            mult.Fit(indVars, dependentVar, solver: _solverType, calculateBetaCoefficients: true, huberDelta: 1.345, cancellationToken: cancellationToken);

            mult.ProgressChanged -= proxy;

            // geographyCount is the number of geographies requested, counted before any rows with
            // missing values are dropped.
            return (_setup, _geographies.Count, mult);
        });
    }


    private (double[,] indVars, double[] dependentVar) TakeSnapshot(IDataAdapter adapter, CancellationToken cancellationToken, Action<int> progressReport) {
        var count = 0;
        var lastReportedPercent = -1;
        var rowCount = _geographies.Count;
        var indVars = new double[rowCount, _variables.Count];
        var dependentVar = new double[rowCount];

        for (int i = 0; i < rowCount; i++) {
            object val;
            for (int j = 0; j < _variables.Count; j++) {
                val = _variables[j].GetValue(adapter, _geographies[i], _periodPD);
                // A missing value becomes NaN rather than zero, which keeps those rows
                // recognisable as incomplete before fitting.
                indVars[i, j] = val is null ? double.NaN : Convert.ToDouble(val);
            }
            val = _targetVariable.GetValue(adapter, _geographies[i], _periodTV);
            dependentVar[i] = val is null ? double.NaN : Convert.ToDouble(val);

            if ((++count) % 100 == 0) // Check for cancellation every 100 rows.
                cancellationToken.ThrowIfCancellationRequested();

            // Progress is reported only when the integer percent changes. With 250 rows, row 1
            // reports 0, row 2 also computes 0 and stays silent, and row 3 reports 1.
            var percent = (int)(count * 100.0 / rowCount);
            if (percent != lastReportedPercent) {
                lastReportedPercent = percent;
                progressReport(percent);
            }
        }

        // The NaN-marked arrays go through DataPreprocessor.RemoveRowsWithMissingValues, and its
        // output is exactly what Fit receives.
        return DataPreprocessor.RemoveRowsWithMissingValues(indVars, dependentVar);
    }
}
