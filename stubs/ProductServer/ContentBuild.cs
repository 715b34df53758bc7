// A stand-in written for this project: the maker's product server can't be had. This file turns the
// catalog into everything the server sends for one revision, built once: the schema (with the sizes
// the installer compares), the product archives for every choice of parts, the map archives and the
// updater zip. Archives are what the program's RacArchive2 reads: plain zips, entries in ordinal name
// order, CompressionLevel.Optimal.

using System.Globalization;
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using Lanvedor.Reports.Core;

namespace ProductServer;

public sealed class ContentBuild
{
    private static readonly DateTime stamp = new(2020, 7, 1, 0, 0, 0, DateTimeKind.Local);

    /// <summary>Summary level id -> boundary archive.</summary>
    public Dictionary<string, byte[]> Maps { get; } = new(StringComparer.Ordinal);

    /// <summary>Version key -> filter ("ds!!sl" joined by ';' in ordinal order) -> product archive.</summary>
    public Dictionary<string, Dictionary<string, byte[]>> Products { get; } = new(StringComparer.Ordinal);

    public ProductEdition[] Editions { get; }
    public SummaryLevelInformation[] SummaryLevels { get; }
    public PieceOfNews[] News { get; }
    public byte[] UpdateZip { get; }
    public int Revision { get; }

    public ContentBuild(Catalog catalog, int revision)
    {
        Revision = revision;
        foreach (var level in catalog.Levels.Values)
        {
            var entries = BoundaryBuilder.Build(level, revision);
            if (entries.Count > 0)
                Maps.Add(level.Source.id, Zip(entries));
        }
        // The schema of /status/ (SoftwareStatus, read by Program.FetchStatus into SchemaCache): boundariesFile.fileSize
        // = the map archive's length (InstallHelper compares it with the installed file), DatasetPart.c below.
        SummaryLevels = catalog.Source.summaryLevels.Select(sl => new SummaryLevelInformation(sl.id, sl.key, sl.name, sl.year,
            Maps.TryGetValue(sl.id, out var map) ? new FileInformation(sl.id + ".rac", map.LongLength) : null)).ToArray();

        var datasets = catalog.Datasets.ToDictionary(d => d.Key, d => ProductBuilder.Build(catalog, d.Value, revision), StringComparer.Ordinal);
        Editions = catalog.Source.editions.Select(e => new ProductEdition(e.key, e.name, e.description, e.group, e.purchaseLink,
            e.versions.Select(v => BuildVersion(e, v, datasets)).ToArray())).ToArray();

        News = catalog.Source.news.Select(n => new PieceOfNews(n.id, (ParseDate(n.date) - new DateTime(1970, 1, 1)).Days,
            n.caption, n.body, n.productKey, n.buttonText)).ToArray();
        // update.zip, unpacked by InstallHelper.DownloadAndRunUpdater, which runs update.cmd --pid N --exe path
        // [--arg key] (Windows only). update.cmd is a Windows batch file: CRLF line ends whatever the checkout did to them.
        UpdateZip = Zip([("update.cmd", Encoding.ASCII.GetBytes(catalog.UpdateScript.Replace("\r\n", "\n").Replace("\n", "\r\n")))]);
    }

    /// <summary>
    /// Builds the version's archive with all its parts to learn each part's size (DatasetPart.c = the sum of the
    /// CompressedLength of the part's entries), then one archive per non-empty choice of parts, each checked to
    /// hold its entries at the same sizes.
    /// </summary>
    private ProductVersion BuildVersion(EditionSource edition, VersionSource v, Dictionary<string, BuiltDataset> datasets)
    {
        string releaseDate = ParseDate(v.releaseDate).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
        // manifest.json, read by the RequestHost ctor and Program.AttachFile (ProductManifest).
        var manifest = new ProductManifest(v.key, v.versionName, releaseDate, v.typeName, v.defaultDataset,
            v.datasets.Select(d => datasets[d].Manifest).ToArray());
        var manifestEntry = ("manifest.json", JsonSerializer.SerializeToUtf8Bytes(manifest));
        var parts = v.datasets.SelectMany(d => datasets[d].Parts.Select(p => (key: d + "!!" + p.Key, dataset: d, sl: p.Key, entries: p.Value)))
            .OrderBy(p => p.key, StringComparer.Ordinal).ToList();

        var full = Zip(parts.SelectMany(p => p.entries).Append(manifestEntry));
        var sizes = CompressedSizes(full);
        var archives = new Dictionary<string, byte[]>(StringComparer.Ordinal);
        if (parts.Count > 12)
            throw new InvalidDataException($"{v.key}: too many parts to build every choice of them.");
        for (int mask = 1; mask < 1 << parts.Count; mask++)
        {
            var chosen = parts.Where((p, i) => (mask & (1 << i)) != 0).ToList();
            var zip = mask == (1 << parts.Count) - 1 ? full : Zip(chosen.SelectMany(p => p.entries).Append(manifestEntry));
            foreach (var entry in CompressedSizes(zip).Where(e => sizes[e.Key] != e.Value))
                throw new InvalidOperationException($"{v.key}: {entry.Key} compressed to another size in a smaller archive.");
            archives.Add(string.Join(";", chosen.Select(p => p.key)), zip);
        }
        Products.Add(v.key, archives);

        ProductVersionFlags flags = v.flags.Aggregate(ProductVersionFlags.None, (a, f) => a | f);
        var summaries = v.datasets.Select(d => datasets[d].Manifest).Select(ds => new DatasetSummary(ds.name, ds.defaultSummaryLevel,
            ds.tableSources.Select(ts => ts.sl).Distinct().Select(sl => new DatasetPart(sl,
                datasets[ds.name].Parts[sl].Sum(e => sizes[e.name]))).ToArray())).ToArray();
        return new ProductVersion(v.key, edition.key, v.tag, flags, releaseDate, v.defaultDataset, summaries);
    }

    /// <summary>
    /// The archive for a filter such as "SAMPLE!!CO;SAMPLE!!ST" (any order); null for an unknown version or part.
    /// </summary>
    public byte[]? FindProduct(string versionKey, string filter)
    {
        if (!Products.TryGetValue(versionKey, out var archives))
            return null;
        var key = string.Join(";", filter.Split([';'], StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim())
            .Distinct().OrderBy(p => p, StringComparer.Ordinal));
        return archives.TryGetValue(key, out var zip) ? zip : null;
    }

    public static DateTime ParseDate(string date) => DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture);

    public static byte[] Zip(IEnumerable<(string name, byte[] data)> entries)
    {
        using var ms = new MemoryStream();
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
        {
            foreach (var (name, data) in entries.OrderBy(e => e.name, StringComparer.Ordinal))
            {
                var entry = zip.CreateEntry(name, CompressionLevel.Optimal);
                entry.LastWriteTime = stamp;
                using var s = entry.Open();
                s.Write(data, 0, data.Length);
            }
        }
        return ms.ToArray();
    }

    public static Dictionary<string, long> CompressedSizes(byte[] zip)
    {
        using var archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read);
        return archive.Entries.ToDictionary(e => e.FullName, e => e.CompressedLength, StringComparer.Ordinal);
    }
}
