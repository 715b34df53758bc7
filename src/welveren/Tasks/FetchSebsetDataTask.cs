/*
 * Background task that reads library variables for a list of geographies and returns one numeric
 * matrix per variable, keyed by property name. Matrix rows follow the order of the geography list.
 * Columns are time periods for multivalued variables, or a single column otherwise. Values that
 * are missing or not numeric become NaN.
 */
using BackgroundTasks.Abstractions;
using BackgroundTasks.Models;
using welveren.Background;
using welveren.DataManagement;
using Lanvedor.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace welveren.Tasks
{
    /// <summary>
    /// A task that fetches data for a given list of geographies.
    /// </summary>
    internal class FetchSebsetDataTask : BackgroundTaskBase<GeographySubsetData>
    {
        internal static readonly Guid TYPE_GUID = new ("08D7D1DE-F3A9-46C1-8773-C3BB543F0DD8");

        /// <summary>
        /// Pairs TYPE_GUID with a function that creates this task.
        /// </summary>
        internal sealed class Factory : BackgroundTaskFactory<FetchSebsetDataTask>
        {
            public Factory(Func<FetchSebsetDataTask> factoryFunc) :
                base(TYPE_GUID, factoryFunc)
            {
            }
        }

        private readonly RequestHost host;
        private readonly IReadOnlyList<int> geographies;
        private readonly IReadOnlyList<LibraryVariable> variables;

        /// <summary>
        /// Only variables of the Library kind are accepted; any other kind throws during
        /// construction, not while the task runs.
        /// </summary>
        public FetchSebsetDataTask(RequestHost host, IReadOnlyList<int> geographies, IReadOnlyList<LibraryVariable> variables)
        {
            this.host = host ?? throw new ArgumentNullException(nameof(host));
            this.geographies = geographies ?? throw new ArgumentNullException(nameof(geographies));
            this.variables = variables ?? throw new ArgumentNullException(nameof(variables));
            if (variables.Any(v => v.Kind != VariableKind.Library))
                throw new ArgumentException("Only library variables are supported.");
        }

        public override Guid TypeId => TYPE_GUID;

        public override Task<GeographySubsetData> ExecuteAsync(IProgress<TaskProgressReport> progress, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                // With no time series there is a single period.
                int numOfPeriods = host.TimeSeries?.Length ?? 1;
                // Shared buffer refilled by every GetValues call, so its values are copied into
                // the matrix straight away.
                var res = new object[numOfPeriods];
                using (var adapter = host.CreateUnfilteredAdapter())
                {
                    // Per-period reading is used only when there are several periods and the
                    // variable is multivalued. A multivalued variable gets one column per period,
                    // so with one period it still has a single column.
                    var vars = variables.Select(var =>
                        (
                            name: var.PropertyName,
                            multivalued: numOfPeriods > 1 && var.IsMultivalued,
                            db: var,
                            data: new double[geographies.Count, var.IsMultivalued ? numOfPeriods : 1]
                        )
                    ).ToList();
                    for (int geo = 0, n = geographies.Count, m = variables.Count; geo < n; geo++)
                    {
                        // Cancellation is checked every 100 geographies by position, and once more
                        // after the loop.
                        if (geo % 100 == 0)
                            cancellationToken.ThrowIfCancellationRequested();
                        for (int vi = 0; vi < m; vi++)
                        {
                            var (_, multivar, db, data) = vars[vi];
                            if (multivar)
                            {
                                db.GetValues(adapter, geographies[geo], res);
                                for (int i = 0; i < numOfPeriods; i++)
                                    data[geo, i] = ConvertToDouble(res[i]);
                            }
                            else
                            {
                                // A single-valued variable fills column 0 with one GetValue call
                                // that passes 0 as its last argument.
                                data[geo, 0] = ConvertToDouble(db.GetValue(adapter, geographies[geo], 0));
                            }
                        }
                    }
                    cancellationToken.ThrowIfCancellationRequested();
                    // ToDictionary throws if two variables share a property name.
                    return new GeographySubsetData(host, geographies, vars.ToDictionary(rec => rec.name, rec => rec.data));

                }
            });
        }

        /// <summary>
        /// Any value whose type MiscUtils.Util.IsNumeric rejects becomes NaN instead of being
        /// parsed, so missing data stays distinct from zero.
        /// </summary>
        private double ConvertToDouble(object v)
        {
            if (v is null || !MiscUtils.Util.IsNumeric(v.GetType()))
                return double.NaN;
            return Convert.ToDouble(v);
        }
    }
}
