/*
 * Base for background tasks that export chosen rows of chosen variables to a file. ExecuteAsync
 * opens an unfiltered adapter on a worker thread and builds a lazy row sequence over it. It hands
 * that sequence to the subclass's DoExport, so all reads from the adapter happen while DoExport
 * consumes it. Subclasses also call CreateColumnDescription to write a fixed-width text table that
 * describes the columns.
 */
using welveren.Background;
using welveren.DataManagement;
using Lanvedor.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace welveren.Tasks
{
    /// <summary>
    /// Represents data export tasks.
    /// </summary>
    internal abstract class ExportDataTaskBase : BackgroundTasks.Abstractions.BackgroundTaskBase
    {
        protected readonly RequestHost host;
        protected readonly IReadOnlyList<IVariable> variables;
        protected readonly int[] rows;
        protected readonly string fileName;

        /// <summary>
        /// Must finish enumerating before it returns, because the adapter behind the sequence is
        /// disposed as soon as this call ends.
        /// </summary>
        protected abstract void DoExport(IEnumerable<string[]> enumerable, IProgress<BackgroundTasks.Models.TaskProgressReport> progress);

        protected ExportDataTaskBase(RequestHost host, IReadOnlyList<IVariable> variables, int[] rows, string fileName)
        {
            this.host = host ?? throw new ArgumentNullException(nameof(host));
            this.variables = variables ?? throw new ArgumentNullException(nameof(variables));
            this.rows = rows ?? throw new ArgumentNullException(nameof(rows));
            this.fileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
        }

        public override Task ExecuteAsync(IProgress<BackgroundTasks.Models.TaskProgressReport> progress, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                using (var adapter = host.CreateUnfilteredAdapter())
                {
                    DoExport(CreateRowEnumeration(adapter, variables, rows, cancellationToken), progress);
                }
            });
        }

        /// <summary>
        /// Every yielded row is the same array, overwritten on the next row, so a consumer must
        /// copy it to keep it. Cancellation is checked only when the row number itself is a
        /// multiple of 100, such as 0 or 200. The time series is read once, when the sequence is
        /// built.
        /// </summary>
        private IEnumerable<string[]> CreateRowEnumeration(IDataAdapter adapter, IReadOnlyList<IVariable> columns, int[] rows, CancellationToken ct)
        {
            var values = new string[columns.Count];
            int ts = host.SelectedTimeSeries;
            return rows
                .Select(rownum =>
                {
                    if (rownum % 100 == 0)
                        ct.ThrowIfCancellationRequested();

                    for (int i = 0, n = columns.Count; i < n; i++)
                    {
                        var col = columns[i];
                        try
                        {
                            // A null value or any exception from the variable becomes an empty
                            // cell, so one failing column does not stop the export.
                            values[i] = col.GetRawValue(adapter, rownum, ts) ?? string.Empty;
                        }
                        catch
                        {
                            values[i] = string.Empty;
                        }
                    }
                    return values;
                });
        }


        /// <summary>
        /// Each width is the longer of the header text and the longest entry. An empty column list
        /// throws from Max. The Source column appears only when some LibraryVariable has a
        /// non-empty source.
        /// </summary>
        protected static string CreateColumnDescription(IReadOnlyList<IVariable> columns)
        {
            var sb = new StringBuilder();
            var pmi = Math.Max("Count".Length, columns.Select(col => col.PropertyName.Length).Max());
            var nmi = Math.Max("Description".Length, columns.Select(col => col.Name.Length).Max());
            var smi = columns.Select(col => (col as LibraryVariable)?.CountInformation.source?.Length ?? 0).Max();
            if (smi > 0)
                smi = Math.Max("Source".Length, smi);

            // E.g. 9 columns give "10", so the index width is 2.
            int index_len = (columns.Count + 1).ToString().Length;
            sb.AppendLine($" {"#".PadLeft(index_len)} {"Count".PadRight(pmi)} {"Description".PadRight(nmi)} {(smi == 0 ? string.Empty : "Source".PadRight(smi))}");
            // The 4 covers the leading space and three separators; e.g. widths 1, 5 and 11 with no
            // source give 21 dashes.
            sb.AppendLine(new string('-', 4 + index_len + pmi + nmi + (smi > 0 ? smi + 1 : 0)));
            for (int i = 0, n = columns.Count; i < n; i++)
            {
                var col = columns[i];
                // Each cell is padded one wider than its column, so the trailing space acts as the
                // separator.
                sb.AppendLine($" {(i + 1).ToString().PadLeft(index_len)} {col.PropertyName.PadRight(pmi + 1)}{col.Name.PadRight(nmi + 1)}{(smi > 0 ? (col as LibraryVariable)?.CountInformation.source?.PadRight(smi + 1) : string.Empty)}");
            }

            return sb.ToString();
        }
    }
}
