/*
 * Helpers for report storage: dataset version labels, the storage subdirectories, and matching
 * archive entry names against per-dataset name prefixes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.IO;
using Lanvedor.Compression;
using Search;
using MiscUtils;

namespace Lanvedor.Reports {
    internal static class LanvedorReportsUtils {
        /// <summary>
        /// State codes map to their names, "US" and "DEMO" have fixed labels, and any other code
        /// throws.
        /// </summary>
        internal static string GetDatasetVersionTag(string versionCode) {
            return DataUtilities.GeoCodes.state2Name.TryGetValue(versionCode, out string name) 
                ? name
                : (versionCode == "US" ? "Nationwide" : versionCode == "DEMO" ? "Demo Version" : throw new Exception("Unknown version code"));
        }

        internal static string GetMapDir(string storageDir) => Path.Combine(storageDir, "maps");
        internal static string GetDataDir(string storageDir) => Path.Combine(storageDir, "data");


        /// <summary>
        /// For each of the four prefixes, in pattern order, this binary-searches for names starting
        /// with it. The list must therefore be sorted ordinally by the resolved name.
        /// </summary>
        internal static IEnumerable<T> FilterEntries<T>(this IReadOnlyList<T> list, string dataSetName, string summaryLevelId, Func<T, string> entryNameResolver) =>
            from p in CreatePatternList(dataSetName, summaryLevelId)
            from rec in list.BinarySearchMany((e) => entryNameResolver(e).Transform(n => n.StartsWith(p) ? 0 : StringComparer.Ordinal.Compare(p, n)))
            select rec;

        public static string[] CreatePatternList(string dataSetName, string summaryLevelId) => new[] {
            $"hier_{dataSetName}_{summaryLevelId}_",
            $"data_{dataSetName}_{summaryLevelId}_",
            $"counts_{dataSetName}_{summaryLevelId}_",
            $"geoidx_{dataSetName}_{summaryLevelId}_"
        };

        /// <summary>
        /// patterns must be sorted ordinally. On a miss, ~f - 1 is the nearest pattern ordered
        /// before name, and it is tested as a prefix. For example, with ["data_a_1_", "hier_a_1_"],
        /// "data_a_1_x.bin" misses with insertion point 1, so f = 0 and the call returns true. An
        /// empty list returns false.
        /// </summary>
        public static bool TestEntryName(string name, IReadOnlyList<string> patterns) {
            int f = patterns.BinarySearch(name, StringComparer.Ordinal.Compare);
            if (f >= 0)
                return true;

            f = Math.Max(0, ~f - 1);
            return patterns.Count > f && name.StartsWith(patterns[f]);
        }
    }
}
