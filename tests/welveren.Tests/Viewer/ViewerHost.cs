/*
 * Builds a DefaultRequestHost without running its constructor and fills, by reflection, the
 * members the viewer core reads. The constructor writes a zip whose one data entry holds the rows
 * and opens it as the archive. The cached subset's factory calls the host's private variable-list
 * method on each fetch. Dispose clears the static instance before closing the task manager and
 * archive and deleting the directory.
 */
using System.IO.Compression;
using System.Reflection;
using System.Runtime.Serialization;
using BackgroundTasks;
using DataContainers;
using DataFileTools;
using Lanvedor.Compression.Rac;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using welveren.Background;
using welveren.DataManagement;
using welveren.Tasks;

namespace welveren.Tests.Viewer;

/// <summary>
/// A DefaultRequestHost over a product of one table source without its constructor (which needs a registered
/// product): the members the viewer core reads are set as the constructor and SetTableSource set them. The archive
/// holds only the data entry: four areas, two periods and the single-valued counts A, B, C and D (A and D
/// have no value in the fourth area).
/// </summary>
internal sealed class ViewerHost : IDisposable
{
    /// <summary>
    /// One string per area, four two-character fields in the order A, B, C, D; a blank field has no
    /// value, so "2 4 9 4 " gives A = 2, B = 4, C = 9, D = 4.
    /// </summary>
    internal static readonly string[] Rows = ["1 2 1 2 ", "2 4 9 4 ", "3 7 2 7 ", "  5 8   "];
    private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    internal string Dir { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    /// <summary>
    /// GetUninitializedObject skips every constructor, so every field stays at its default until
    /// Set fills it.
    /// </summary>
    internal RequestHost Host { get; } = (RequestHost)FormatterServices.GetUninitializedObject(typeof(DefaultRequestHost));

    internal ViewerHost()
    {
        var counts = new[] { "A", "B", "C", "D" }.Select((key, id) => new CountInformation(id, "T1", key, 0, key, 2, 1, DataType.Double, false, key)).ToArray();
        var path = Path.Combine(Dir, "product.rac");
        using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
        using (var w = new StreamWriter(zip.CreateEntry(FileNamingConvention.GetDataFileName("D", "S", "G", "C")).Open()))
            w.Write(string.Concat(Rows));
        var dataset = new Dataset("D", "S", "G", "C", [], null!, [], [], [], [], null!, ["2019", "2020"], "2020");
        Set("Manifest", new ProductManifest("K", "Product", "", "Default", "D", [dataset]));
        Set("DatasetName", "D");
        Set("TableSource", new TableSourceInformation("S", "G", "C", counts.Length, Rows.Length, null!, null!, null!));
        Set("Archive", RacFile2.OpenRead(path));
        Set("Counts", counts);
        Set("CountMap", counts.ToDictionary(c => c.key));
        Set("CountMapByID", counts.ToDictionary(c => c.id));
        Set("calculatedVariables", new List<CalculatedVariable>());
        Set("dataDictionaries", new Dictionary<string, DataDictionary>());
        Set("selectedCounts", new RangeList<int>());
        Set("selectedGeographies", new RangeList<int>(0, Rows.Length - 1));
        Set("TaskManager", new TaskManager(100));
        var fetchList = typeof(RequestHost).GetMethod("GetVariableListToFetchData", All)!;
        // The factory makes a new fetch task each time it runs, taking the selection and variable
        // list of that moment.
        Set("SubsetData", new CachedValue<GeographySubsetData>(Host.TaskManager, new FetchSebsetDataTask.Factory(() =>
            new FetchSebsetDataTask(Host, Host.CopySelectedGeographies(), (IReadOnlyList<LibraryVariable>)fetchList.Invoke(Host, null)!))));
        Set("Instance", Host);
    }

    internal void Set(string name, object? value)
    {
        var property = typeof(RequestHost).GetProperty(name, All);
        // A property with a setter, even a private one, is set through it; a getter-only property
        // has its backing field set, and a name with no property is taken as a field.
        if (property?.GetSetMethod(true) is { } setter)
            setter.Invoke(Host, [value]);
        else
            typeof(RequestHost).GetField(property is null ? name : $"<{name}>k__BackingField", All)!.SetValue(Host, value);
    }

    public void Dispose()
    {
        // Cleared first, so nothing reaches the host through Instance while it is torn down.
        Set("Instance", null);
        Host.TaskManager.Dispose();
        Host.Archive.Dispose();
        Directory.Delete(Dir, true);
    }
}
