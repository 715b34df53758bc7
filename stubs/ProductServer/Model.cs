// A stand-in written for this project: the maker's product server can't be had, so this small
// server plays its part for hand runs and tests. This file holds the shapes of what it reads
// (the text sources under Content/) and of what it sends (JSON named as the program declares it:
// System.Text.Json defaults, names as declared, enums as numbers).

using System.Text.Json.Serialization;
using DataFileTools;
using Lanvedor.Reports.Core;

namespace ProductServer;

// WIRE: what the program deserializes (Lanvedor.Reports.Core records of the program; the enums are the program's own).

public sealed record SoftwareStatus(string currentVersion, PieceOfNews[] news, ProductEdition[] productEditions,
    SummaryLevelInformation[] summaryLevels, string[] purchasedProducts);

public sealed record PieceOfNews(int Id, int Date, string Caption, string Body, string? ProductKey, string? ButtonText);

public sealed record ProductEdition(string key, string name, string description, string group, string purchaseLink,
    ProductVersion[] versions);

public sealed record ProductVersion(string key, string editionKey, string tag, ProductVersionFlags flags,
    string releaseDate, string defaultDataset, DatasetSummary[] datasets);

public sealed record DatasetSummary(string name, string defaultSummaryLevel, DatasetPart[] parts);

public sealed record DatasetPart(string sl, long c);

public sealed record SummaryLevelInformation(string id, string key, string name, string year, FileInformation? boundariesFile);

public sealed record FileInformation(string fileName, long fileSize);

public sealed record ProductManifest(string versionKey, string versionName, string releaseDate, string typeName,
    string defaultSubset, Dataset[] subsets);

public sealed record Dataset(string name, string defaultSummaryLevel, string defaultGeographicComponent,
    string defaultCharacteristicIteration, TableSourceInformation[] tableSources,
    SummaryLevelHierarchies summaryLevelHierarchies, GeographicComponentInformation[] geographicComponents,
    CharacteristicIterationInformation[] characteristicIterations, DataDictionary[] dataDictionaries,
    ChartInformation[] charts, DisplayOptions displayOptions, string[] timeSeries, string defaultTimeSeries);

/// <summary>
/// RangeLists travel as arrays of inclusive [first, last] pairs; null defgeos = all rows, null geos = row is the
/// global geography index.
/// </summary>
public sealed record TableSourceInformation(string sl, string gc, string ci, int cnum, int rnum, int[][] defcnt,
    int[][]? defgeos, int[][]? geos);

public sealed record SummaryLevelHierarchies(SummaryLevelHierarchyNode[] fullView, SummaryLevelHierarchyNode[]? simpleView);

public sealed record SummaryLevelHierarchyNode(string summaryLevelId, string[] hierarchy, SummaryLevelHierarchyNode[] subnodes);

public sealed record GeographicComponentInformation(string key, string name);

public sealed record CharacteristicIterationInformation(string key, string name, CharacteristicIterationInformation[] subitems);

public sealed record DataDictionary(string columnName, DataDictionaryItem[] items);

public sealed record DataDictionaryItem(string codeStart, string codeEnd, string description);

public sealed record ChartInformation(string[] appliesTo, string shortName, string fullName, string textPattern, ChartItem[] chartItems);

public sealed record ChartItem(string shortName, string fullName, string countKey, ChartItem[] subitems);

public sealed record DisplayOptions(Dictionary<string, EntityDisplayWay> geoDisplay, EntityDisplayWay defaultGeoDisplay,
    Dictionary<string, EntityDisplayWay> tableAndCountDisplay, EntityDisplayWay defaultTableDisplay,
    EntityDisplayWay defaultCountDisplay);

public sealed record CountNodeInformation(string key, string name, int[][] ranges, CountInformation[] counts,
    CountNodeInformation[] subnodes);

public sealed record CountInformation(int id, string table, string key, int indent, string name, int width, int prec,
    DataType dataType, bool isMultivalued, string toolTipText, string? source, string? normBase);

// CONTENT: the text sources under Content/ (read case-insensitively, enums by name).

public sealed class CatalogSource
{
    public string currentVersion { get; set; } = "1.0.0.0";
    public EditionSource[] editions { get; set; } = [];
    public SummaryLevelSource[] summaryLevels { get; set; } = [];
    public NewsSource[] news { get; set; } = [];
}

public sealed class EditionSource
{
    public string key { get; set; } = "";
    public string name { get; set; } = "";
    public string description { get; set; } = "";
    public string group { get; set; } = "";
    public string purchaseLink { get; set; } = "";
    public VersionSource[] versions { get; set; } = [];
}

public sealed class VersionSource
{
    public string key { get; set; } = "";
    public string versionName { get; set; } = "";
    public string tag { get; set; } = "";
    public ProductVersionFlags[] flags { get; set; } = [];
    /// <summary>yyyy-MM-dd</summary>
    public string releaseDate { get; set; } = "";
    public string typeName { get; set; } = "Default";
    public string defaultDataset { get; set; } = "";
    /// <summary>Names of datasets; each is read from dataset_{name}.json.</summary>
    public string[] datasets { get; set; } = [];
}

public sealed class SummaryLevelSource
{
    public string id { get; set; } = "";
    public string key { get; set; } = "";
    public string name { get; set; } = "";
    public string year { get; set; } = "";
    /// <summary>The summary level whose areas hold this level's areas (the parent column of areas_{id}.csv).</summary>
    public string? parent { get; set; }
}

public sealed class NewsSource
{
    public int id { get; set; }
    /// <summary>yyyy-MM-dd</summary>
    public string date { get; set; } = "";
    public string caption { get; set; } = "";
    public string body { get; set; } = "";
    public string? productKey { get; set; }
    public string? buttonText { get; set; }
}

public sealed class UserSource
{
    public string name { get; set; } = "";
    public string password { get; set; } = "";
    public string[] purchasedProducts { get; set; } = [];
}

public sealed class DatasetSource
{
    public string name { get; set; } = "";
    public string defaultSummaryLevel { get; set; } = "";
    public string defaultGeographicComponent { get; set; } = "";
    public string defaultCharacteristicIteration { get; set; } = "";
    public GeographicComponentInformation[] geographicComponents { get; set; } = [];
    public CharacteristicIterationInformation[] characteristicIterations { get; set; } = [];
    public SummaryLevelHierarchies summaryLevelHierarchies { get; set; } = new([], null);
    public string[] timeSeries { get; set; } = [];
    public string defaultTimeSeries { get; set; } = "";
    public DisplayOptions displayOptions { get; set; } = new([], 0, [], 0, 0);
    public TableSource[] tables { get; set; } = [];
    public string[] defaultCounts { get; set; } = [];
    public DataDictionary[] dataDictionaries { get; set; } = [];
    public ChartInformation[] charts { get; set; } = [];
}

public sealed class TableSource
{
    public string key { get; set; } = "";
    public string name { get; set; } = "";
    public CountSource[] counts { get; set; } = [];
    public TableSource[] subnodes { get; set; } = [];
}

public sealed class CountSource
{
    public string key { get; set; } = "";
    public string name { get; set; } = "";
    public DataType type { get; set; }
    public int width { get; set; }
    public int prec { get; set; }
    public int indent { get; set; }
    public bool multivalued { get; set; }
    /// <summary>"key" or "name" to take the value from the area list instead of the values file.</summary>
    public string? field { get; set; }
    public string toolTipText { get; set; } = "";
    public string? source { get; set; }
    public string? normBase { get; set; }
}

/// <summary>One line of addresses.csv.</summary>
public sealed record AddressSource(string address, double lat, double lon, string matchedAddress);

public sealed record GeocodingResult(string? error, double lat, double lon, string? matchedAddress);

/// <summary>The geocoder's reply for an address it does not know: only the error member.</summary>
public sealed record GeocodingError(string error);
