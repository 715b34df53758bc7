/*
 * Reads the boundary geometry for one boundary set and zoom level out of five fixed-record binary
 * entries in an archive: a spatial node index, geography headers, and point, part and area tables.
 * The constructor falls back to zoom 0 when the geos entry for the requested zoom is absent, then
 * opens all five entries, which stay open until Dispose. FindRelatedGeos turns a viewport into
 * grid nodes and binary-searches the index for those nodes, their descendants and their parent
 * nodes, yielding the geography indexes that pass the caller's test. ReadGeo takes such an index,
 * reads its header and gathers the contiguous point, part and area runs the header points at into
 * a Geography.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Lanvedor.Compression;
using Lanvedor.Reports.Core;
using MiscUtils;
using Spatial;
using Search;

namespace Lanvedor.Reports {
    internal class BoundaryReader : IDisposable {
        /// <summary>
        /// Little-endian UTF-16 without a byte order mark, so each character of the fixed-width key
        /// and name fields takes exactly two bytes.
        /// </summary>
        private static readonly Encoding enc = new UnicodeEncoding(false, false);

        /// <summary>
        /// The attribute tells the compiler that all five file fields are assigned here, which lets
        /// the constructor finish with them non-null.
        /// </summary>
        [MemberNotNull(nameof(indexFile), nameof(geosFile), nameof(pointsFile), nameof(partsFile), nameof(areasFile))]
        private void OpenFiles(IArchive arc) {
            // The 12-byte prefix holds key length, name length and area count, and the record size
            // is derived from it. For example, key length 10 and name length 40 give 2*50 = 100
            // bytes of text plus 52 bytes of ints, so 152 bytes. After the text come the center (2
            // ints), box (4 ints), geoId, firstPoint, pointCount, firstPart, partCount, firstArea
            // and areaCount. Coordinates are stored as integers scaled by one million, and the
            // padded strings are trimmed of trailing whitespace.
            geosFile = new(arc.Entries[FileNamingConvention.GetBoundaryGeosFileName(boundarySetId, zoom)].Open(), 4 * 3,
                prefix => 2 * (prefix.Item1 + prefix.Item2) + 4 * 2 + 4 * 4 + 4 * 7,
                (buf, prefix) => (
                    enc.GetString(buf, 0, prefix.Item1 * 2).TrimEnd(),
                    enc.GetString(buf, prefix.Item1 * 2, prefix.Item2 * 2).TrimEnd(),
                    new Point(BitConverter.ToInt32(buf, 2 * (prefix.Item1 + prefix.Item2)) / 1e6, BitConverter.ToInt32(buf, 2 * (prefix.Item1 + prefix.Item2) + 4) / 1e6),
                    new Rectangle(BitConverter.ToInt32(buf, 2 * (prefix.Item1 + prefix.Item2) + 8) / 1e6, BitConverter.ToInt32(buf, 2 * (prefix.Item1 + prefix.Item2) + 12) / 1e6,
                                  BitConverter.ToInt32(buf, 2 * (prefix.Item1 + prefix.Item2) + 16) / 1e6, BitConverter.ToInt32(buf, 2 * (prefix.Item1 + prefix.Item2) + 20) / 1e6),
                    BitConverter.ToInt32(buf, 2 * (prefix.Item1 + prefix.Item2) + 24),
                    BitConverter.ToInt32(buf, 2 * (prefix.Item1 + prefix.Item2) + 28),
                    BitConverter.ToInt32(buf, 2 * (prefix.Item1 + prefix.Item2) + 32),
                    (BitConverter.ToInt32(buf, 2 * (prefix.Item1 + prefix.Item2) + 36),
                     BitConverter.ToInt32(buf, 2 * (prefix.Item1 + prefix.Item2) + 40),
                     BitConverter.ToInt32(buf, 2 * (prefix.Item1 + prefix.Item2) + 44),
                     BitConverter.ToInt32(buf, 2 * (prefix.Item1 + prefix.Item2) + 48))),
                buf => (
                    BitConverter.ToInt32(buf, 0),
                    BitConverter.ToInt32(buf, 4),
                    BitConverter.ToInt32(buf, 8))
                );

            // Each point record is 8 bytes: two scaled ints.
            pointsFile = new(arc.Entries[FileNamingConvention.GetBoundaryPointsFileName(boundarySetId, zoom)].Open(), 4 * 2,
            buf =>
                new Point(
                    BitConverter.ToInt32(buf, 0) / 1e6,
                    BitConverter.ToInt32(buf, 4) / 1e6
                )
            );

            // Each part record is an (index, count) pair of ints.
            partsFile = new(arc.Entries[FileNamingConvention.GetBoundaryPartsFileName(boundarySetId, zoom)].Open(), 4 * 2,
            buf =>
                (BitConverter.ToInt32(buf, 0), BitConverter.ToInt32(buf, 4))
            );

            areasFile = new(arc.Entries[FileNamingConvention.GetBoundaryAreasFileName(boundarySetId, zoom)].Open(), 4 * 3,
            buf =>
                (BitConverter.ToInt32(buf, 0), BitConverter.ToInt32(buf, 4), BitConverter.ToInt32(buf, 8))
            );

            // Each record is 36 bytes: an 8-byte node id, a 16-byte box, an 8-byte center and a
            // 4-byte first geography index. FindGeosByNode binary-searches these records on
            // nodeId, so the entry must be ordered by nodeId ascending.
            indexFile = new(arc.Entries[FileNamingConvention.GetBoundaryIndexFileName(boundarySetId, zoom)].Open(), 4 * 1 + 4 * 4 * 2,
            buf =>
                (
                    BitConverter.ToUInt64(buf, 0),
                    new Rectangle(
                        BitConverter.ToInt32(buf, 8) / 1e6,
                        BitConverter.ToInt32(buf, 12) / 1e6,
                        BitConverter.ToInt32(buf, 16) / 1e6,
                        BitConverter.ToInt32(buf, 20) / 1e6
                    ),
                    new Point(
                        BitConverter.ToInt32(buf, 24) / 1e6,
                        BitConverter.ToInt32(buf, 28) / 1e6
                    ),
                    BitConverter.ToInt32(buf, 32)
                )
            );
        }

        public BoundaryReader(IArchive arc, string boundarySetId, int zoom) {
            this.boundarySetId = boundarySetId;
            // Only the geos entry is checked here. OpenFiles then expects the other four entries
            // for the chosen zoom to exist too.
            if (zoom != 0 && arc.Entries.Find(FileNamingConvention.GetBoundaryGeosFileName(boundarySetId, zoom)) == null)
                zoom = 0;
            this.zoom = zoom;
            this.OpenFiles(arc);
        }

        /// <summary>
        /// The query is lazy, so the index file is read only while the result is enumerated, and
        /// that must happen before Dispose.
        /// </summary>
        internal IEnumerable<int> FindRelatedGeos(Rectangle viewport, Func<(ulong nodeId, Rectangle box, Point center, int index), bool> test) {


            var nodes = NodeID.FindNodeGrid(viewport).ToArray();
            var parentNodes = nodes.SelectMany(n => NodeID.EnumParentNodes(n)).Distinct().ToArray();


            // Grid nodes are searched together with all their descendants, while parent nodes are
            // matched only on their own id.
            return nodes.SelectMany(n => FindGeosByNode(n.id, test, true))
                .Concat(parentNodes.SelectMany(n => FindGeosByNode(n, test, false)));

        }

        /// <summary>
        /// The comparer returns 1 for ids below the range, -1 for ids above it and 0 inside it.
        /// This relies on a node and its descendants forming one contiguous id range, from node up
        /// to GetDeepestChild(node).
        /// </summary>
        private IEnumerable<int> FindGeosByNode(ulong node, Func<(ulong nodeId, Rectangle box, Point center, int index), bool> test, bool includeChildNodes) {
            var firstNode = node;
            var lastNode = includeChildNodes ? NodeID.GetDeepestChild(node) : node;

            return
                indexFile.BinarySearchMany(rec => rec.nodeId < firstNode ? 1 : rec.nodeId > lastNode ? -1 : 0)
                         .Where(rec => test(rec)).Select(rec => rec.firstIndex);
        }

        /// <summary>
        /// The index is a record position in the geos file, as produced by FindRelatedGeos.
        /// </summary>
        internal Geography ReadGeo(int index) {
            var (geoKey, geoName, center, box, geoId, firstPoint, pointCount, (firstPart, partCount, firstArea, areaCount)) = geosFile[index];

            // A geography without points returns Geography.Empty before its parts and areas are
            // read.
            if (pointCount == 0)
                return Geography.Empty;

            var parts = new (int index, int count)[partCount];
            for (int i = 0, n = partCount; i < n; i++) {
                parts[i] = partsFile[firstPart + i];
            }

            var points = new Point[pointCount];
            for (int i = 0, n = pointCount; i < n; i++) {
                points[i] = pointsFile[firstPoint + i];
            }

            var areas = new (int indexPart, int createFlags, int type)[areaCount];
            for (int i = 0, n = areaCount; i < n; i++) {
                areas[i] = areasFile[firstArea + i];
            }

            // geoId is handed over as its 4 bytes in platform byte order.
            return new Geography(geoKey, geoName, BitConverter.GetBytes(geoId), box, parts, points, areas, center);
        }

        private void CloseFiles() {
            foreach (var f in new IDisposable[]{geosFile, pointsFile, partsFile, areasFile, indexFile}) {
                f.Dispose();
            }
        }

        public void Dispose() {
            this.CloseFiles();
        }

        /// <summary>
        /// These three values come from the geos prefix, not from its records.
        /// </summary>
        public int AreaKeyLength => geosFile.Prefix.Item1;
        public int AreaNameLength => geosFile.Prefix.Item2;
        public int AreaCount => geosFile.Prefix.Item3;

        /// <summary>
        /// Enumerates every geos record in file order.
        /// </summary>
        public IEnumerable<string> Keys => geosFile.Select(rec => rec.key);
        public IEnumerable<(string, string)> Geos => geosFile.Select(rec => (rec.key, rec.name));

        private readonly string boundarySetId;
        internal readonly int zoom;
        private RandomAccessibleFile<(ulong nodeId, Rectangle box, Point center, int firstIndex)> indexFile;
        private RandomAccessibleFile<(string key, string name, Point center, Rectangle box, int geoId, int firstPoint, int pointCount, (int firstPart, int partCount, int firstArea, int areaCount))
        , (int keyLength, int nameLength, int areaCount)> geosFile;
        private RandomAccessibleFile<Point> pointsFile;
        private RandomAccessibleFile<(int index, int count)> partsFile;
        private RandomAccessibleFile<(int indexPart, int createFlags, int type)> areasFile;
    }
}
