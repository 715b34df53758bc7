/*
 * Exports the rows as a polygon shapefile packed into a zip archive. The attribute table, shapes
 * and index go to temporary files, alongside a WGS 84 projection file and the column description.
 * All five are then added to the zip under the output's base name, and the temporary files are
 * deleted whether or not this succeeds.
 */
using welveren.DataManagement;
using Lanvedor.Reports;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace welveren.Tasks
{
    /// <summary>
    /// Represents a task of exporting data into .shp file.
    /// </summary>
    internal sealed class ExportDataToShpTask : ExportDataTaskBase
    {
        internal static readonly Guid TYPE_GUID = new Guid("EE1E0782-4E5F-4436-A332-0DCAC4E22E75");
        /// <summary>
        /// Well-Known Text projection that becomes the archive's .prj entry.
        /// </summary>
        private const string WGS84 = @"GEOGCS[""GCS_WGS_1984"",DATUM[""D_WGS_1984"",SPHEROID[""WGS_1984"",6378137.0,298.257223563]],PRIMEM[""Greenwich"",0.0],UNIT[""Degree"",0.0174532925199433]]";
        public ExportDataToShpTask(RequestHost host, IReadOnlyList<IVariable> variables, int[] rows, string fileName) : base(host, variables, rows, fileName)
        {
        }

        public override Guid TypeId => TYPE_GUID;

#pragma warning disable CA1416 // This call site is reachable on all platforms. 'DataExportDbf' is unsupported on: 'ios', 'maccatalyst', 'tvos'
        protected override void DoExport(IEnumerable<string[]> enumeration, IProgress<BackgroundTasks.Models.TaskProgressReport> progress)
        {
            var dbfFile = Path.GetTempFileName();
            var shpFile = Path.GetTempFileName();
            var shxFile = Path.GetTempFileName();
            var prjFile = Path.GetTempFileName();
            var infoFile = Path.GetTempFileName();
            File.WriteAllText(prjFile, WGS84);
            File.WriteAllText(infoFile, CreateColumnDescription(variables));
            try
            {
                using (var exporter = new DataExport.DataExportShapefile(
                    dbfFile, shpFile, shxFile,
                    Spatial.ShapeTypes.Polygon,
                    variables.Select(col => (col.PropertyName, MiscUtils.Util.IsNumeric(col.Type), (col as LibraryVariable)?.CountInformation.width ?? 20, col.Precision ?? 0)).ToArray()
                ))
                using (var boundaryReader = new WelveRenBoundaryReader(host.GetSummaryLevelInformation().id, 0))
                {
                    // Reads one boundary per row, lazily, mapping the row's unfiltered index to a
                    // global geography index. Shapes are therefore read in step with the attribute
                    // rows as the exporter consumes them.
                    var boundarySource = rows.Select(rownum => boundaryReader.ReadGeo(host.GetGeographyIndex(rownum, RequestHost.GeoMappingType.UnfilteredToGlobal)));
                    // Pairs each row's values with its shape in order; both sequences come from
                    // rows, so they have the same length.
                    var source = enumeration.Zip(boundarySource, (First, Second) => (First, (Spatial.IShape)Second));
                    exporter.Export(source, rows.Length, pct => progress.Report(new BackgroundTasks.Models.TaskProgressReport(pct, "Exporting ...")));
                }

                // Create the zip file 
                if (File.Exists(fileName))
                    File.Delete(fileName);
                // Create mode refuses an existing file, hence the delete just above.
                using (var zip = ZipFile.Open(fileName, ZipArchiveMode.Create))
                {
                    var baseFileName = Path.GetFileNameWithoutExtension(fileName);
                    // Entries share the output's base name; e.g. "tracts.zip" yields "tracts.dbf",
                    // "tracts.shp" and so on.
                    zip.CreateEntryFromFile(dbfFile, Path.ChangeExtension(baseFileName, ".dbf"));
                    zip.CreateEntryFromFile(shpFile, Path.ChangeExtension(baseFileName, ".shp"));
                    zip.CreateEntryFromFile(shxFile, Path.ChangeExtension(baseFileName, ".shx"));
                    zip.CreateEntryFromFile(prjFile, Path.ChangeExtension(baseFileName, ".prj"));
                    zip.CreateEntryFromFile(infoFile, Path.ChangeExtension(baseFileName, ".txt"));
                }
            }
            finally
            {
                // Runs on failure and cancellation too, removing the temporary files whether they
                // were zipped or abandoned.
                File.Delete(dbfFile);
                File.Delete(shpFile);
                File.Delete(shxFile);
                File.Delete(prjFile);
                File.Delete(infoFile);
            }
        }
#pragma warning restore CA1416
    }
}
