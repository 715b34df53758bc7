/*
 * Writes the rows as a dBASE table, then writes a column description file beside it, as the CSV
 * task does.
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
    /// Represents a task of exporting data into .dbf file.
    /// </summary>
    internal sealed class ExportDataToDbfTask : ExportDataTaskBase
    {
        internal static readonly Guid TYPE_GUID = new Guid("A33FEA8F-B5D5-4631-9D35-25CE742F12F0");

        public ExportDataToDbfTask(RequestHost host, IReadOnlyList<IVariable> variables, int[] rows, string fileName) : base(host, variables, rows, fileName)
        {
        }

        public override Guid TypeId => TYPE_GUID;

#pragma warning disable CA1416 // This call site is reachable on all platforms. 'DataExportDbf' is unsupported on: 'ios', 'maccatalyst', 'tvos'
        protected override void DoExport(IEnumerable<string[]> enumeration, IProgress<BackgroundTasks.Models.TaskProgressReport> progress)
        {
            // Each field gets its property name and a numeric flag taken from the variable's type.
            // Its width comes from CountInformation, or is 20 for variables that are not
            // LibraryVariable. Its precision is the variable's own, or 0 when it has none.
            using (var exporter = new DataExportDbf(
                fileName,
                variables.Select(col => (col.PropertyName, MiscUtils.Util.IsNumeric(col.Type), (col as LibraryVariable)?.CountInformation.width ?? 20, col.Precision ?? 0)).ToArray()
            ))
            {
                exporter.Export(enumeration, rows.Length, pct => progress.Report(new BackgroundTasks.Models.TaskProgressReport(pct, "Exporting ...")));
                // The extension is dropped and _info.txt added; e.g. "pop.dbf" gives
                // "pop_info.txt" in the same folder.
                File.WriteAllText(
                        Path.Combine(Path.GetDirectoryName(fileName), Path.ChangeExtension(Path.GetFileNameWithoutExtension(fileName) + "_info", ".txt")),
                        CreateColumnDescription(variables)
                    );
            }
        }
#pragma warning restore CA1416
    }
}
