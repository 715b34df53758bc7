// A stand-in written for this project: the maker's product server can't be had. This file builds the
// binary and JSON entries of a product archive from the text sources, in the layouts the program's
// readers expect (the comment above each writer names the reader it serves). All numbers are
// little-endian; fixed-width text is padded with spaces.

using System.Globalization;
using System.Text;
using System.Text.Json;
using DataFileTools;

namespace ProductServer;

/// <summary>
/// One dataset built for one revision: its manifest part and, per summary level, the entries of that part.
/// </summary>
public sealed class BuiltDataset
{
    public BuiltDataset(Dataset manifest, Dictionary<string, List<(string name, byte[] data)>> parts)
    {
        Manifest = manifest;
        Parts = parts;
    }

    public Dataset Manifest { get; }

    /// <summary>Summary level id -> entries named per FileNamingConvention (hier_/data_/counts_/geoidx_).</summary>
    public Dictionary<string, List<(string name, byte[] data)>> Parts { get; }
}

public static class ProductBuilder
{
    private static readonly Encoding utf16 = new UnicodeEncoding(false, false);

    /// <summary>
    /// Revision N is a data update: every count read from the values files with an integer type grows by N
    /// percent, and the source note of each count lists the revisions. Such small changes can compress to the
    /// same size, which the installer would not see, so from revision 1 on each part's counts JSON gets trailing
    /// blanks (insignificant to its reader) until the part is larger than in the revision before: part sizes
    /// grow strictly with the revision.
    /// </summary>
    public static BuiltDataset Build(Catalog catalog, DatasetSource ds, int revision)
    {
        var built = BuildRevision(catalog, ds, 0);
        var sizes = built.Parts.ToDictionary(p => p.Key, p => PartSize(p.Value));
        for (int r = 1; r <= revision; r++)
        {
            built = BuildRevision(catalog, ds, r);
            foreach (var part in built.Parts)
            {
                var entries = part.Value;
                int i = entries.FindIndex(e => e.name.StartsWith("counts_", StringComparison.Ordinal));
                var json = entries[i].data;
                for (int pad = 1; PartSize(entries) <= sizes[part.Key]; pad++)
                    entries[i] = (entries[i].name, json.Concat(Enumerable.Repeat((byte)' ', pad)).ToArray());
                sizes[part.Key] = PartSize(entries);
            }
        }
        return built;
    }

    private static long PartSize(List<(string name, byte[] data)> entries)
        => ContentBuild.CompressedSizes(ContentBuild.Zip(entries)).Values.Sum();

    private static BuiltDataset BuildRevision(Catalog catalog, DatasetSource ds, int revision)
    {
        var counts = new List<(CountSource source, CountInformation info)>();
        int next = 0;
        CountNodeInformation BuildNode(TableSource t)
        {
            int first = next;
            var own = t.counts.Select(c =>
            {
                var info = new CountInformation(next++, t.key, c.key, c.indent, c.name, c.width, c.prec, c.type, c.multivalued,
                    c.toolTipText, RevisedSource(c.source, revision), c.normBase);
                counts.Add((c, info));
                return info;
            }).ToArray();
            var subnodes = (t.subnodes ?? []).Select(BuildNode).ToArray();
            // Ids run in the viewer's pre-order (own counts, then the subnodes'), so a node's ranges are one run.
            return new CountNodeInformation(t.key, t.name, Ranges(Enumerable.Range(first, next - first)), own, subnodes);
        }
        var tree = ds.tables.Select(BuildNode).ToArray();
        var countIds = counts.ToDictionary(c => c.info.key, c => c.info.id, StringComparer.Ordinal);
        var defcnt = Ranges(ds.defaultCounts.Select(k => countIds[k]));

        string gc = ds.defaultGeographicComponent, ci = ds.defaultCharacteristicIteration;
        var tableSources = new List<TableSourceInformation>();
        var parts = new Dictionary<string, List<(string, byte[])>>(StringComparer.Ordinal);
        foreach (var node in ds.summaryLevelHierarchies.fullView.SelectMany(Catalog.Flatten))
        {
            string sl = node.summaryLevelId;
            var level = catalog.Levels[sl];
            // counts_{ds}_{sl}_{gc}_{ci}.json, read by RequestHost.GetCountNodes (SetTableSource flattens it
            // pre-order into Counts; a count's id is its position and its data column). Same tree for every level.
            var entries = new List<(string, byte[])>
            {
                ($"counts_{ds.name}_{sl}_{gc}_{ci}.json", JsonSerializer.SerializeToUtf8Bytes(tree)),
                ($"data_{ds.name}_{sl}_{gc}_{ci}.bin", DataFile(catalog, ds, level, counts, revision)),
                ($"geoidx_{ds.name}_{sl}_{gc}_{ci}.bin", GeographyIndex(level))
            };
            for (int i = 0; i < node.hierarchy.Length; i++)
                entries.Add(($"hier_{ds.name}_{sl}_{gc}_{ci}!!{node.hierarchy[i]}.bin", HierarchyFile(catalog, node.hierarchy, i)));
            parts.Add(sl, entries);
            tableSources.Add(new TableSourceInformation(sl, gc, ci, counts.Count, level.Areas.Count, defcnt, null, null));
        }

        // The dataset's part of manifest.json (Dataset), read by the RequestHost ctor: one table source per summary
        // level of fullView, with cnum counts, rnum rows, the default counts, all rows by default (defgeos null)
        // and rows = global geographies (geos null).
        var manifest = new Dataset(ds.name, ds.defaultSummaryLevel, gc, ci, tableSources.ToArray(), ds.summaryLevelHierarchies,
            ds.geographicComponents, ds.characteristicIterations, ds.dataDictionaries, ds.charts, ds.displayOptions,
            ds.timeSeries, ds.defaultTimeSeries);
        return new BuiltDataset(manifest, parts);
    }

    private static string? RevisedSource(string? source, int revision)
        => source is null || revision <= 0 ? source
            : $"{source} (revision{(revision > 1 ? "s" : "")} {string.Join(", ", Enumerable.Range(1, revision))})";

    /// <summary>
    /// A RangeList in its JSON shape: inclusive [first, last] pairs in ascending order.
    /// </summary>
    public static int[][] Ranges(IEnumerable<int> values)
    {
        var result = new List<int[]>();
        foreach (var v in values.Distinct().OrderBy(v => v))
        {
            if (result.Count > 0 && result[^1][1] == v - 1)
                result[^1][1] = v;
            else
                result.Add([v, v]);
        }
        return result.ToArray();
    }

    // data_{ds}_{sl}_{gc}_{ci}.bin, read by welveren.LanvedorAdapter: rnum fixed-length rows, no header;
    // the columns in count-id order, each width chars x (multivalued ? max(1, |timeSeries|) : 1) periods,
    // UTF-16LE for String counts and ASCII otherwise; a blank value is all spaces (null).
    private static byte[] DataFile(Catalog catalog, DatasetSource ds, Level level,
        List<(CountSource source, CountInformation info)> counts, int revision)
    {
        int periods = Math.Max(1, ds.timeSeries.Length);
        var headers = catalog.ValueHeaders(level.Source.id);
        var values = catalog.Values[level.Source.id];
        using var ms = new MemoryStream();
        foreach (var area in level.Areas)
        {
            var row = values[area.Key];
            foreach (var (c, info) in counts)
            {
                for (int p = 0; p < (c.multivalued ? periods : 1); p++)
                {
                    string raw;
                    if (c.field == "key")
                        raw = area.Key;
                    else if (c.field == "name")
                        raw = area.Name;
                    else
                    {
                        string column = c.multivalued && ds.timeSeries.Length > 0 ? c.key + ":" + ds.timeSeries[p] : c.key;
                        int col = Array.IndexOf(headers, column);
                        if (col < 0)
                            throw new InvalidDataException($"values_{level.Source.id}.csv has no column {column}.");
                        raw = col < row.Length ? row[col] : string.Empty;
                    }
                    string text = FormatValue(c, raw.Trim(), c.field is null ? revision : 0);
                    if (text.Length > c.width)
                        throw new InvalidDataException($"{level.Source.id} {area.Key}: {c.key} value '{text}' is wider than {c.width}.");
                    text = text.PadRight(c.width);
                    var bytes = c.type == DataType.String ? utf16.GetBytes(text) : Ascii(text, c.key);
                    ms.Write(bytes, 0, bytes.Length);
                }
            }
        }
        return ms.ToArray();
    }

    private static string FormatValue(CountSource c, string raw, int revision)
    {
        if (raw.Length == 0)
            return string.Empty;
        switch (c.type)
        {
            case DataType.Byte or DataType.Short or DataType.Int or DataType.Long:
                long n = long.Parse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture);
                if (revision > 0)
                    n = (long)Math.Round(n * (100.0 + revision) / 100.0, MidpointRounding.AwayFromZero);
                return n.ToString(CultureInfo.InvariantCulture);
            case DataType.Float or DataType.Double:
                return double.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture).ToString("F" + c.prec, CultureInfo.InvariantCulture);
            default:
                return raw;
        }
    }

    // hier_{ds}_{sl}_{gc}_{ci}!!{level}.bin, read by RequestHost.GetAreaList: a 12-byte prefix of int32 l0, l1,
    // format, then one record per area of the level: l0 UTF-16 chars, l1 UTF-16 chars, (format - 2) int32.
    // The first text is the key and the second the name, which GetAreaList hands to
    // GeographyHierarchyNodeInfo(key, name, ...).
    // Format 3 (deepest level, record i = row i): row. Format 4 (the next level is the deepest): first, last child
    // = first, last row. Format 6: firstChild, lastChild (indices in the next level's file), firstRow, lastRow.
    // An area with no descendants gets the empty range 0, -1.
    private static byte[] HierarchyFile(Catalog catalog, string[] hierarchy, int i)
    {
        var level = catalog.Levels[hierarchy[i]];
        int last = hierarchy.Length - 1;
        int format = i == last ? 3 : i + 1 == last ? 4 : 6;
        int l0 = Math.Max(1, level.Areas.Max(a => a.Key.Length));
        int l1 = Math.Max(1, level.Areas.Max(a => a.Name.Length));
        using var ms = new MemoryStream();
        using var w = new BinaryWriter(ms);
        w.Write(l0);
        w.Write(l1);
        w.Write(format);
        for (int n = 0; n < level.Areas.Count; n++)
        {
            var area = level.Areas[n];
            w.Write(utf16.GetBytes(area.Key.PadRight(l0)));
            w.Write(utf16.GetBytes(area.Name.PadRight(l1)));
            if (format == 3)
            {
                w.Write(n);
                continue;
            }
            var (firstChild, lastChild) = Descendants(catalog, catalog.Levels[hierarchy[i + 1]], level.Source.id, area.Key);
            var (firstRow, lastRow) = Descendants(catalog, catalog.Levels[hierarchy[last]], level.Source.id, area.Key);
            if (format == 6)
            {
                w.Write(firstChild);
                w.Write(lastChild);
            }
            w.Write(firstRow);
            w.Write(lastRow);
        }
        w.Flush();
        return ms.ToArray();
    }

    /// <summary>
    /// The run of areas of <paramref name="lower"/> that lie in the area <paramref name="key"/> of level
    /// <paramref name="upper"/>; the levels' order makes it contiguous.
    /// </summary>
    private static (int first, int last) Descendants(Catalog catalog, Level lower, string upper, string key)
    {
        var found = lower.Areas.Select((a, i) => (a, i)).Where(t => catalog.AncestorAt(lower, t.a, upper).Key == key).Select(t => t.i).ToList();
        if (found.Count == 0)
            return (0, -1);
        if (found[^1] - found[0] + 1 != found.Count)
            throw new InvalidDataException($"The areas of {lower.Source.id} in {upper} {key} are not contiguous.");
        return (found[0], found[^1]);
    }

    // geoidx_{ds}_{sl}_{gc}_{ci}.bin, read by RequestHost.GeoIndex: int32 keyLen, then records of keyLen ASCII
    // chars (the area key) and int32 row, sorted ordinally by key.
    private static byte[] GeographyIndex(Level level)
    {
        int keyLen = Math.Max(1, level.Areas.Max(a => a.Key.Length));
        using var ms = new MemoryStream();
        using var w = new BinaryWriter(ms);
        w.Write(keyLen);
        foreach (var (key, row) in level.Areas.Select((a, i) => (a.Key, i)).OrderBy(t => t.Key, StringComparer.Ordinal))
        {
            w.Write(Ascii(key.PadRight(keyLen), key));
            w.Write(row);
        }
        w.Flush();
        return ms.ToArray();
    }

    private static byte[] Ascii(string text, string what)
        => text.All(ch => ch < 128) ? Encoding.ASCII.GetBytes(text) : throw new InvalidDataException($"{what}: '{text}' is not ASCII.");
}
