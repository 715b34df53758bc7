/*
 * Writes the rows as a CSV file whose header row holds the variables' property names, reports the
 * exporter's percentage as progress, and then writes a column description beside it.
 */
using DataExport;
using welveren.DataManagement;
using Lanvedor.Reports;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace welveren.Tasks
{
    /// <summary>
    /// Represents a task of exporting data into .csv file.
    /// </summary>
    internal sealed class ExportDataToCsvTask : ExportDataTaskBase
    {
        internal static readonly Guid TYPE_GUID = new Guid("3B74B760-9A63-47E0-B302-3AD234D5B4EA");
        public ExportDataToCsvTask(RequestHost host, IReadOnlyList<IVariable> variables, int[] rows, string fileName) : base(host, variables, rows, fileName)
        {
        }

        public override Guid TypeId => TYPE_GUID;

        protected override void DoExport(IEnumerable<string[]> enumeration, IProgress<BackgroundTasks.Models.TaskProgressReport> progress)
        {
            using (var exporter = new DataExportCsv(
                fileName,
                variables.Select(col => col.PropertyName).ToArray(),
                header: true))
            {
                // rows.Length is the total the exporter uses to compute percentages.
                exporter.Export(enumeration, rows.Length, pct => progress.Report(new BackgroundTasks.Models.TaskProgressReport(pct, "Exporting ...")));
                // Written only after Export returns without throwing; e.g. "C:\out\data.csv" gets
                // "C:\out\data_info.txt".
                File.WriteAllText(
                        Path.Combine(Path.GetDirectoryName(fileName), Path.ChangeExtension(Path.GetFileNameWithoutExtension(fileName) + "_info", ".txt")),
                        CreateColumnDescription(variables)
                    );
            }
        }
    }
}
