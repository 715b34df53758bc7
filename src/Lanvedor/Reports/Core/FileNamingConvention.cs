/*
 * Builds the archive entry names under which report data and boundary files are stored. Each name
 * joins a kind prefix with either a dataset, summary level, geographic component and
 * characteristic iteration, or a boundary set and zoom. BoundaryReader opens the bnd_ names. The
 * hier_, data_, counts_ and geoidx_ prefixes are repeated in
 * LanvedorReportsUtils.CreatePatternList, so a prefix changed here must be changed there as well.
 */
using Lanvedor.Compression;
using Spatial;

namespace Lanvedor.Reports.Core {
    public static class FileNamingConvention {
        /// <summary>
        /// Size of the chapter for data files.
        /// Chapters of fixed size allow to 
        /// create additional indicies on the archive structure bu calculating the chapter number and entry index within the chapter on the fly
        /// when the index file is available on disc. 
        /// </summary>
        public const int DATA_CHAPTER_SIZE = 100;

        public static string GetGeographyHierarchyNodeInfoFileNameBin(string dataSetName, string summaryLevelId, string geographicComponentId, string characteristicIteration, string subLevel) {
            return GetGeographyHierarchyNodeInfoFileName(dataSetName, summaryLevelId, geographicComponentId, characteristicIteration, subLevel, "bin");
        }

        public static string GetGeographyHierarchyNodeInfoFileNameCsv(string dataSetName, string summaryLevelId, string geographicComponentId, string characteristicIteration, string subLevel) {
            return GetGeographyHierarchyNodeInfoFileName(dataSetName, summaryLevelId, geographicComponentId, characteristicIteration, subLevel, "csv");
        }

        /// <summary>
        /// "!!" sets the sub-level apart from the other parts, and ext is "bin" or "csv". For
        /// example ("acs", "140", "00", "001", "tract", "bin") gives
        /// "hier_acs_140_00_001!!tract.bin".
        /// </summary>
        private static string GetGeographyHierarchyNodeInfoFileName(string dataSetName, string summaryLevelId, string geographicComponentId, string characteristicIteration, string subLevel, string ext) {
            return $"hier_{dataSetName}_{summaryLevelId}_{geographicComponentId}_{characteristicIteration}!!{subLevel}.{ext}";
        }

        /// <summary>
        /// For example, boundary set "states" at zoom 3 gives "bnd_index_states_3.bin".
        /// </summary>
        public static string GetBoundaryIndexFileName(string boundarySetId, int zoom) {
            return $"bnd_index_{boundarySetId}_{zoom}.bin";
        }


        public static string GetBoundaryGeosFileName(string boundarySetId, int zoom) {
            return $"bnd_geos_{boundarySetId}_{zoom}.bin";
        }

        /// <summary>
        /// The parameter is named sumLevel, but BoundaryReader passes its boundary set id, so all
        /// five bnd_ names share the same middle part.
        /// </summary>
        internal static string GetBoundaryPointsFileName(string sumLevel, int zoom) {
            return $"bnd_points_{sumLevel}_{zoom}.bin";
        }

        internal static string GetBoundaryPartsFileName(string sumLevel, int zoom) {
            return $"bnd_parts_{sumLevel}_{zoom}.bin";
        }

        internal static string GetBoundaryAreasFileName(string sumLevel, int zoom) {
            return $"bnd_areas_{sumLevel}_{zoom}.bin";
        }

        internal static string GetDataFileName(string dataSetName, string summaryLevelId, string geographicComponentId, string characteristicIteration) {
            return $"data_{dataSetName}_{summaryLevelId}_{geographicComponentId}_{characteristicIteration}.bin";
        }

        internal static string GetCountsFileName(string dataSetName, string summaryLevelId, string geographicComponentId, string characteristicIteration) {
            return $"counts_{dataSetName}_{summaryLevelId}_{geographicComponentId}_{characteristicIteration}.json";
        }

        internal static string GetGeographyIndexFileName(string dataSetName, string summaryLevelId, string geographicComponentId, string characteristicIteration) {
            return $"geoidx_{dataSetName}_{summaryLevelId}_{geographicComponentId}_{characteristicIteration}.bin";
        }

        /// <summary>
        /// Adds an extra numeric suffix before the extension, e.g. aux 2 gives "..._2.bin".
        /// </summary>
        internal static string GetGeographyIndexFileName(string dataSetName, string summaryLevelId, string geographicComponentId, string characteristicIteration, int aux) {
            return $"geoidx_{dataSetName}_{summaryLevelId}_{geographicComponentId}_{characteristicIteration}_{aux}.bin";
        }
    }
}
