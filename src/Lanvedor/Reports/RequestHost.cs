/*
 * Holds the state of one open data product: its archive and manifest, the chosen dataset and table
 * source, the selected geographies and counts, the calculated variables, and the clustering and
 * look-alike results. Nearly every change goes through one of the select, set or
 * calculated-variable methods here. Each of these updates the shared range lists under their
 * locks, invalidates the cached subset data, and then raises the matching event so that views
 * refresh. SetTableSource is the main reset path: it reloads counts, indexes, adapters and the
 * default selections, and cancels background tasks other than exports. Background tasks report
 * back through OnTaskCompleted, which moves their results onto the form's thread.
 */
#region Namespace Imports

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

using BackgroundTasks;
using BackgroundTasks.Events;
using BackgroundTasks.Exceptions;
using BackgroundTasks.Models;

using static ClusterAnalysis.Clustering;

using DataContainers;

using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;

using Lanvedor.Compression;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;

using welveren;
using welveren.Background;
using welveren.Controls;
using welveren.DataManagement;
using welveren.Forms;
using welveren.Tasks;

using MiscUtils;

using Search;

using Spatial;

using Statistics;

using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

using Utils.Hierarchy;

using static System.Linq.Enumerable;
using static welveren.DataManagement.CalculatedVariable;
using static welveren.DataManagement.VariableKind;
using static MiscUtils.Util;
using static Utils.Hierarchy.HierarchyExtensions;
using System.Diagnostics.CodeAnalysis;

#endregion

namespace Lanvedor.Reports
{
    /// <summary>
    /// Base class for a product host. The constructor needs the registry key of the product
    /// archive, and a subclass must supply CreateForm and ShortName.
    /// </summary>
    public abstract class RequestHost : IDisposable
    {
        #region Fields

        /// <summary>
        /// Opened boundary archives, keyed by summary level id. A null value is also stored so that
        /// a missing file is looked up only once.
        /// </summary>
        private readonly Dictionary<string, IArchive> boundaryArchives = new();
        /// <summary>
        /// UTF-16 little-endian without a byte order mark, used to decode key and name text in area
        /// list records.
        /// </summary>
        private static readonly System.Text.Encoding uniEnc = new System.Text.UnicodeEncoding(false, false);
        /// <summary>
        /// Maps unfiltered row indexes to global indexes. It is cloned from TableSource.geos on
        /// each table source change and stays null when the table source has none.
        /// </summary>
        private RangeList<int>? geoSubset;
        private int selectedTimeSeries;
        private Dictionary<string, DataDictionary> dataDictionaries = new();
        /// <summary>
        /// Selected rows of the current table source. It is used as the lock object for every read
        /// and write of the geography selection.
        /// </summary>
        protected readonly RangeList<int> selectedGeographies = new();
        /// <summary>
        /// Selected count ids. Writers take its own WriteLock scope rather than a C# lock.
        /// </summary>
        protected readonly RangeList<int> selectedCounts = new();
        private int focusedGeography = -1;
        private int focusedVariable = -1;
        private IDataAdapter? unfilteredAdapter;
        private IDataAdapter? filteredAdapter;
        private RandomAccessibleFile<GeographyIndexEntry, int>? _geoIndex;
        private IReadOnlyList<string>[]? _auxGeoIndices;
        private bool _displayMapImages = true;
        /// <summary>
        /// Open area list files, keyed by archive entry name. They are closed and cleared whenever
        /// the summary level changes.
        /// </summary>
        private readonly Dictionary<string, ReadOnlyList<GeographyHierarchyNodeInfo>> areaLists = new();
        private List<CalculatedVariable> calculatedVariables = new();
        private readonly Dictionary<string, Spatial.Point> addresses = new();
        /// <summary>
        /// Keys of the form dataset name + "!!" + sl, one for each dataset part that has entries in
        /// the archive. It is filled in the constructor before the first SetTableSource call, which
        /// depends on it.
        /// </summary>
        private HashSet<string> installedParts = null!;
        private Dictionary<string, CountNodeInformation>? _nodeMap;
        /// <summary>
        /// Running suffix for CALCnnnn names. It is never reset, so numbers keep rising even after
        /// variables are deleted.
        /// </summary>
        private int calcColCounter = 0;
        private MultipleLinearRegression? _model;

        #endregion

        #region Constructors

        /// <summary>
        /// The order of steps here matters. The manifest and installedParts must exist before
        /// SetTableSource, because SetTableSource resolves table sources against installed parts.
        /// Instance is published only at the end, once all state is loaded.
        /// </summary>
        public RequestHost(string key)
        {
            TaskManager = new TaskManager(100);
            TaskManager.TaskCompleted += OnTaskCompleted;

            // Each fetch task is built when the cache needs a value, so it captures the selection
            // and variable list at that moment rather than at construction.
            SubsetData = new CachedValue<GeographySubsetData>(TaskManager, new FetchSebsetDataTask.Factory(() => new FetchSebsetDataTask(this, CopySelectedGeographies(), GetVariableListToFetchData())));

            // A missing registry path throws at once, before any archive is opened.
            string path = Program.registrySettings.GetPath(key) ?? throw new Exception();
            Archive = Program.OpenArchive(path);
            using (StreamReader r = new StreamReader(Archive.Entries["manifest.json"].Open()))
            {
                Manifest = JsonSerializer.Deserialize<ProductManifest>(r.ReadToEnd()) ?? throw new GRException();
                // For each dataset, the distinct (dataset, sl) pairs are kept only when
                // FilterEntries finds at least one archive entry for them. Each kept pair becomes
                // a "name!!sl" key.
                installedParts = Manifest.datasets.SelectMany(ds => ds.tableSources.Select(ts => (dsName: ds.name, ts.sl)).Distinct().Where(t => LanvedorReportsUtils.FilterEntries<IArchiveEntry>(Archive.Entries, t.dsName, t.sl, e => e.Name).Any()).Select(ts => ds.name + "!!" + ts.sl)).ToHashSet();
                // Single throws unless exactly one dataset carries the default name.
                Dataset dataset = Manifest.datasets.Where(j => j.name == Manifest.defaultDataset).Single();
                // At this point DatasetName is still empty and TableSource holds empty strings, so
                // every change flag is set and a full load runs.
                SetTableSource(dataset.name, dataset.defaultSummaryLevel, dataset.defaultGeographicComponent, dataset.defaultCharacteristicIteration);
                foreach (DataDictionary dd in Manifest.datasets.SelectMany(k => k.dataDictionaries))
                {
                    // Items are sorted by codeStart with ordinal comparison ignoring case so that
                    // GetDataDictionaryText can binary-search code ranges.
                    Array.Sort(dd.items, Comparer<DataDictionaryItem>.Create((a, b) => StringComparer.OrdinalIgnoreCase.Compare(a.codeStart, b.codeStart)));
                }
                // The period falls back to the last time series entry whenever the default is null
                // or not found, and to 0 when the dataset has no series.
                string? tsName = dataset.defaultTimeSeries;
                // Examples with a series of length 5: a null default gives 4, a default found at
                // index 2 gives 2, and a default not in the list gives 4. A null series gives 0 in
                // every case.
                int tsIndex = tsName is null ? (dataset.timeSeries is null ? 0 : dataset.timeSeries.Length - 1) : dataset.timeSeries?.IndexOf(tsName) is int i and >= 0 ? i : (dataset.timeSeries is null ? 0 : dataset.timeSeries.Length - 1);
                // Going through the property fires SelectedTimeSeriesChanged only when the index
                // differs from the current 0.
                SelectedTimeSeries = tsIndex;
                Instance = this;
            }
        }

        #endregion

        #region Properties

        public abstract string ShortName { get; }

        /// <summary>
        /// Lazily fetched values for the current geography subset. Every selection, table-source or
        /// variable change calls Invalidate on it.
        /// </summary>
        internal CachedValue<GeographySubsetData> SubsetData { get; }

        /// <summary>
        /// Builds the list of library columns the fetch task must read. Each weighted variable adds
        /// its WeightBy variable. Each calculated variable is then replaced by the variables named
        /// in its Constants. Only numeric library variables outside category "M00" are kept, with
        /// one entry per PropertyName. For example, a selected A weighted by W, plus a calculated C
        /// over A and B, yields A, W and B once each.
        /// </summary>
        private IReadOnlyList<LibraryVariable> GetVariableListToFetchData()
        {
            return GetSelectedVariables()
                .SelectMany(v => v.WeightBy is null ? new IVariable[] { v } : new IVariable[] { v, v.WeightBy })
                .SelectMany(v => v is CalculatedVariable cv ? cv.Constants.Select(c => GetVariable(c)) : Repeat(v, 1))
                .Where(v => v.Type.IsNumeric() && v.Kind == VariableKind.Library && v.Category != "M00")
                .Cast<LibraryVariable>()
                .DistinctBy(v => v.PropertyName)
                .ToList();
        }
        /// <summary>
        /// Like the fetch list, but weights are not added and any non-Special kind is kept. Because
        /// of that, calculated or cluster inputs named as constants can appear too.
        /// </summary>
        internal IReadOnlyList<IVariable> GetVariableListToCalcAggregates()
        {
            return GetSelectedVariables().SelectMany(v =>
                v is CalculatedVariable cv ? cv.Constants.Select(c => GetVariable(c)) : Repeat(v, 1)
            ).Where(v => v.Type.IsNumeric() && v.Kind != VariableKind.Special && v.Category != "M00").DistinctBy(v => v.PropertyName).ToList();
        }
        /// <summary>
        /// Calculated variables stay here as they are, not expanded, since summaries are shown for
        /// each selected column.
        /// </summary>
        internal IReadOnlyList<IVariable> GetVariableListToShowSummaries()
        {
            return (
                from v in GetSelectedVariables()
                where v.Type.IsNumeric() && v.Kind != Special && v.Category != "M00"
                select v
                ).DistinctBy(v => v.PropertyName).ToList();
        }

        public static RequestHost Instance { get; protected set; } = null!;
        internal ProductManifest Manifest { get; private set; }
        internal string Title => Manifest.versionName;

        #endregion

        #region Methods

        /// <summary>
        /// Creates and shows the form, then shows the news dialog modally over it when the newest
        /// news item is dated later than the stored LatestNews value. An empty news list gives a
        /// null date, the comparison is false, and no dialog appears.
        /// </summary>
        internal void Show()
        {
            Form = CreateForm();
            Form.Show();
            int latestNews = Program.registrySettings.LatestNews;
            if (Program.News.FirstOrDefault()?.Date > latestNews)
            {
                new NewsForm().ShowDialog(Form);
            }
        }

        protected abstract XtraForm CreateForm();

        /// <summary>
        /// Fires the first round of events with every change flag set, so listeners attached after
        /// construction build their full initial state.
        /// </summary>
        public virtual void Initialize()
        {
            Event.Fire(this, TableSourceChanged, new TableSourceChangedEventArgs(true, true, true, true));
            Event.Fire(this, FocusedGeographyChanged, null);
            Event.Fire(this, ClusteringChanged, null);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the subset cache, both adapters, the main archive, every cached boundary
        /// archive and the open area lists.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            SubsetData.Dispose();
            unfilteredAdapter?.Dispose();
            filteredAdapter?.Dispose();
            Archive?.Dispose();
            foreach (IArchive? archive in boundaryArchives.Values)
            {
                archive?.Dispose();
            }
            CloseAreaLists();
        }

        /// <summary>
        /// Reads the counts tree for the current dataset and table source from its JSON archive
        /// entry. A null deserialization result throws.
        /// </summary>
        private CountNodeInformation[] GetCountNodes()
        {
            using (StreamReader r = new StreamReader(Archive.Entries[FileNamingConvention.GetCountsFileName(DatasetName, TableSource.sl, TableSource.gc, TableSource.ci)].Open()))
            {
                return JsonSerializer.Deserialize<CountNodeInformation[]>(r.ReadToEnd()) ?? throw new Exception();
            }
        }

        /// <summary>
        /// Built on first use from the flattened counts tree, keyed by node key. SetTableSource
        /// resets it to null so it is rebuilt for the new tree.
        /// </summary>
        public Dictionary<string, CountNodeInformation> CountNodeMap => _nodeMap ??= CountNodes.Flatten(n => n.subnodes).ToDictionary(n => n.key);

        /// <summary>
        /// Holds the geography lock while it builds the adapter, so the selection cannot change
        /// part way through.
        /// </summary>
        public IDataAdapter CreateFilteredAdapter()
        {
            lock (selectedGeographies)
            {
                return new FilteredAdapter(CreateUnfilteredAdapter(), SelectedGeographies);
            }
        }
        public IDataAdapter CreateUnfilteredAdapter()
        {
            return new LanvedorAdapter(this);
        }
        /// <summary>
        /// A real change clears the clustering and similarity results first, because both were
        /// computed for the old period, and only then fires SelectedTimeSeriesChanged.
        /// </summary>
        public int SelectedTimeSeries
        {
            get => selectedTimeSeries;
            set
            {
                if (selectedTimeSeries != value)
                {
                    ClearClustering();
                    ClearSimilarity();
                    selectedTimeSeries = value;
                    Event.Fire(this, SelectedTimeSeriesChanged, null);
                }
            }
        }

        /// <summary>
        /// Switches to a table source and reloads all state that depends on it. Null or uninstalled
        /// combinations are resolved by ResolveNewTableSource. Work is done only for the parts that
        /// actually changed.
        /// </summary>
        internal void SetTableSource(string datasetName, string summaryLevelId, string geographicComponent, string characteristicIteration)
        {
            TableSourceInformation newTableSource = ResolveNewTableSource(datasetName, summaryLevelId, geographicComponent, characteristicIteration, true, out Dataset dataset);

            bool datasetChanged = DatasetName != dataset.name;
            // A dataset change counts as a summary level change even when the sl string stays the
            // same, so area lists and calculated variables are reset as well.
            bool summaryLevelChanged = datasetChanged || newTableSource.sl != TableSource.sl;
            bool geoCompChanged = newTableSource.gc != TableSource.gc;
            bool charIterChanged = newTableSource.ci != TableSource.ci;

            DatasetName = dataset.name;
            TableSource = newTableSource;
            if (datasetChanged)
            {
                // The data dictionaries are taken from the same objects whose items the
                // constructor sorts in place, so binary search still sees sorted items.
                dataDictionaries = dataset.dataDictionaries.ToDictionary(dd => dd.columnName);
                // The period index stays within the new dataset's time series, which may be shorter.
                selectedTimeSeries = Math.Max(0, Math.Min(selectedTimeSeries, (dataset.timeSeries?.Length ?? 0) - 1));
            }
            if (summaryLevelChanged)
            {
                // Area list files are named by sl, so the cached ones no longer apply.
                CloseAreaLists();

                // Calculated variables are dropped here, because their expressions may name counts
                // that no longer exist.
                calculatedVariables.Clear();
            }
            if (datasetChanged | summaryLevelChanged | geoCompChanged | charIterChanged)
            {
                // The geography indexes are per table source. Clearing them here makes GeoIndex
                // and AuxGeoIndices reopen the files for the new table source on next use.
                _geoIndex?.Dispose();
                _geoIndex = null;
                _auxGeoIndices?.ForEach(ix => (ix as IDisposable)?.Dispose());
                _auxGeoIndices = null;
                ClearClustering();
                ClearSimilarity();

                // Queued or running tasks were built for the old table source and are cancelled.
                // Exports are left to finish.
                foreach (TaskMetadata tm in TaskManager.GetAllTasks())
                {
                    if (tm.Task is not ExportDataTaskBase)
                    {
                        TaskManager.CancelTask(tm.TaskId);
                    }
                }

                geoSubset = TableSource.geos?.Clone();

                CountNodes = GetCountNodes();
                _nodeMap = null;
                // Every count from every node of the tree is gathered into one flat array. Both
                // lookup maps throw if two counts share a key or an id.
                Counts = CountNodes.Flatten(cn => cn.subnodes).SelectMany(cn => cn.counts).ToArray();
                CountMap = Counts.ToDictionary(c => c.key);
                CountMapByID = Counts.ToDictionary(c => c.id);
                // This runs silently because TableSourceChanged, fired below, already tells
                // listeners to rebuild.
                SelectDefaultCounts(true);

                unfilteredAdapter?.Dispose();
                filteredAdapter?.Dispose();
                unfilteredAdapter = CreateUnfilteredAdapter();
                filteredAdapter = CreateFilteredAdapter();

                selectedGeographies.Clear();
                // With no defaults, every row from 0 to rnum - 1 is selected. For example, rnum =
                // 250 selects 0..249.
                DoSelectGeographies(TableSource.defgeos == null ? ()
                    => selectedGeographies.Add(0, TableSource.rnum - 1) : () => selectedGeographies.Add(TableSource.defgeos), out int newFocusedGeography);
                // The field is set directly, so FocusedGeographyChanged is fired only once, by the
                // explicit call below.
                focusedGeography = newFocusedGeography;
                Form?.Callback(form =>
                {
                    SplashScreenManager.ShowDefaultWaitForm(form, true, true, "Loading", "Please wait...");
                });
                SubsetData.Invalidate();
                Event.Fire(this, TableSourceChanged, new TableSourceChangedEventArgs(datasetChanged, summaryLevelChanged, geoCompChanged, charIterChanged));
                Event.Fire(this, GeographySelectionChanged, null);
                Event.Fire(this, FocusedGeographyChanged, null);
                // Closes the wait form shown above only after every listener has handled the
                // events.
                SplashScreenManager.CloseForm(false);
            }
        }
        /// <summary>
        /// Resolves a table source in three steps. First it tries the exact sl, gc and ci. Next it
        /// tries the same sl with the dataset's default gc and ci. Last it takes the dataset
        /// defaults. The first two steps are skipped when considerInstalledParts is set and that
        /// part is not installed. Null arguments take the current values. For example, asking for
        /// an uninstalled sl falls through to the dataset's default table source.
        /// </summary>
        internal TableSourceInformation ResolveNewTableSource(string? datasetName, string? summaryLevelId, string? geographicComponent, string? characteristicIteration, bool considerInstalledParts, out Dataset dataset)
        {
            datasetName ??= DatasetName;
            Dataset _dataset = dataset = Manifest.datasets.Where(ss => ss.name == datasetName).Single();
            summaryLevelId ??= TableSource.sl;
            geographicComponent ??= TableSource.gc;
            characteristicIteration ??= TableSource.ci;
            // Transform maps a match to null when its part is not installed, so the ?? chain moves
            // on to the next candidate.
            TableSourceInformation? newTableSource = _dataset.tableSources.Where(ts => ts.sl == summaryLevelId && ts.gc == geographicComponent && ts.ci == characteristicIteration).FirstOrDefault()?.
                Transform(ts => considerInstalledParts && !IsDatasetPartInstalled(_dataset.name, ts.sl) ? null : ts)
                        ??
                        _dataset.tableSources.Where(ts => ts.sl == summaryLevelId && ts.gc == _dataset.defaultGeographicComponent && ts.ci == _dataset.defaultCharacteristicIteration).FirstOrDefault()?.
                        Transform(ts => considerInstalledParts && !IsDatasetPartInstalled(_dataset.name, ts.sl) ? null : ts)
                        ??
                        _dataset.tableSources.Where(ts => ts.sl == _dataset.defaultSummaryLevel && ts.gc == _dataset.defaultGeographicComponent && ts.ci == _dataset.defaultCharacteristicIteration).Single();
            return newTableSource;
        }
        public bool IsDatasetPartInstalled(string datasetName, string sl) => installedParts.Contains(string.Concat(datasetName, "!!", sl));

        public SummaryLevelInformation GetSummaryLevelInformation() => Program.schema!.SummaryLevels[TableSource.sl];

        public Dataset GetDataset() => Manifest.datasets.Where(ss => ss.name == (DatasetName ?? Manifest.defaultDataset)).Single();

        /// <summary>
        /// True only when mapping is supported, the summary level names a boundaries file, and a
        /// boundary archive for it could be opened.
        /// </summary>
        public bool IsMapAvailable => IsMappingSupported && GetSummaryLevelInformation().Transform(lv => lv.boundariesFile != null && GetBoundaryArchive(lv.id) != null);

        public IReadOnlyList<int> SelectedGeographies => selectedGeographies;

        /// <summary>
        /// Returns a clone, so background tasks work on a fixed snapshot while the live list
        /// changes.
        /// </summary>
        public IReadOnlyList<int> CopySelectedGeographies() => selectedGeographies.Clone();

        /// <summary>
        /// Adds or removes the range first..last inclusive. Events and cache invalidation follow
        /// only when the selection size changed, but the focus is always recomputed, so it moves
        /// off a row that was just deselected.
        /// </summary>
        internal void SelectGeographies(int first, int last, bool select)
        {
            if (DoSelectGeographies(() =>
            {
                if (select)
                {
                    selectedGeographies.Add(first, last);
                }
                else
                {
                    selectedGeographies.Remove(first, last);
                }
            }, out int newFocusedGeography))
            {
                ClearClustering();
                ClearSimilarity();
                SubsetData.Invalidate();
                Event.Fire(this, GeographySelectionChanged, null);
            }
            FocusedGeography = newFocusedGeography;
        }
        /// <summary>
        /// The same as the range overload, but all ranges are applied under one lock and produce at
        /// most one event.
        /// </summary>
        internal void SelectGeographies((int first, int last)[] ranges, bool select)
        {
            if (DoSelectGeographies(() =>
            {
                foreach ((int first, int last) in ranges)
                {
                    if (select)
                    {
                        selectedGeographies.Add(first, last);
                    }
                    else
                    {
                        selectedGeographies.Remove(first, last);
                    }
                }
            }, out int newFocusedGeography))
            {
                ClearClustering();
                ClearSimilarity();
                SubsetData.Invalidate();
                Event.Fire(this, GeographySelectionChanged, null);
            }
            FocusedGeography = newFocusedGeography;
        }
        /// <summary>
        /// Applies each index as a one-row range under one lock, with at most one event.
        /// </summary>
        internal void SelectGeographies(IEnumerable<int> geos, bool select)
        {
            if (DoSelectGeographies(() =>
            {
                foreach (int geo in geos)
                {
                    if (select)
                    {
                        selectedGeographies.Add(geo, geo);
                    }
                    else
                    {
                        selectedGeographies.Remove(geo, geo);
                    }
                }
            }, out int newFocusedGeography))
            {
                ClearClustering();
                ClearSimilarity();
                SubsetData.Invalidate();
                Event.Fire(this, GeographySelectionChanged, null);
            }
            FocusedGeography = newFocusedGeography;
        }
        /// <summary>
        /// Unlike the other overloads, this one always invalidates and fires the event, even when
        /// the new set equals the old one.
        /// </summary>
        internal void ReplaceSelectedGeographies(IEnumerable<int> geos)
        {
            DoSelectGeographies(() =>
            {
                selectedGeographies.Clear();
                foreach (int geo in geos)
                {
                    selectedGeographies.Add(geo, geo);
                }
            }, out int newFocusedGeography);
            ClearClustering();
            ClearSimilarity();
            SubsetData.Invalidate();
            Event.Fire(this, GeographySelectionChanged, null);
            FocusedGeography = newFocusedGeography;
        }
        /// <summary>
        /// The lock is re-entered by SelectGeographies on the same thread. Because the selection is
        /// cleared first, that call sees a change whenever rnum &gt; 0 and fires the event itself.
        /// </summary>
        internal void SelectAllGeographies()
        {
            lock (selectedGeographies)
            {
                selectedGeographies.Clear();
                SelectGeographies(0, TableSource.rnum - 1, true);
            }
            ClearClustering();
            ClearSimilarity();
            SubsetData.Invalidate();
        }
        /// <summary>
        /// Runs the selector under the geography lock. The focus stays put if it is still selected,
        /// otherwise it moves to the first selected row, or to -1 when nothing is selected. The
        /// return value reports only whether the count changed. For example, 5 rows selected and
        /// re-adding a row that is already selected returns false.
        /// </summary>
        private bool DoSelectGeographies(Action selector, out int newFocusedGeography)
        {
            lock (selectedGeographies)
            {
                int geosCount = selectedGeographies.Count;
                selector();
                newFocusedGeography = selectedGeographies.Count == 0 ? -1 : (IsGeoSelected(FocusedGeography) ? FocusedGeography : selectedGeographies[0]);
                return selectedGeographies.Count == geosCount ? false : true;
            }
        }
        /// <summary>
        /// The focus is cleared first, so the removal below cannot try to keep a row that is about
        /// to be deselected.
        /// </summary>
        internal void DeselectAllGeographies()
        {
            FocusedGeography = -1;
            SelectGeographies(0, TableSource.rnum - 1, false);
            ClearClustering();
            ClearSimilarity();
            SubsetData.Invalidate();
        }
        /// <summary>
        /// Builds the complement within 0..rnum - 1. For example, rnum = 10 and a selection of 2..4
        /// gives 0,1 and 5..9. The focus then moves to the first row of the new selection.
        /// </summary>
        internal void InvertGeoSelection()
        {
            FocusedGeography = -1;
            lock (selectedGeographies)
            {
                RangeList<int> temp = selectedGeographies.Clone();
                selectedGeographies.Clear();
                selectedGeographies.Add(0, TableSource.rnum - 1);
                selectedGeographies.Remove(temp);
            }
            ClearClustering();
            ClearSimilarity();
            SubsetData.Invalidate();
            Event.Fire(this, GeographySelectionChanged, null);
            FocusedGeography = selectedGeographies.Count == 0 ? -1 : selectedGeographies[0];
        }

        internal virtual void SelectAllCounts()
        {
            SelectCounts(0, TableSource.cnum - 1, true);
        }
        internal void DeselectAllCounts()
        {
            SelectCounts(0, TableSource.cnum - 1, false);
        }
        /// <summary>
        /// Replaces the selection with the table source's default counts. Passing silently leaves
        /// the caller to announce the change.
        /// </summary>
        internal virtual void SelectDefaultCounts(bool silently)
        {
            using (RangeList<int>.WriteScope rw = selectedCounts.WriteLock())
            {
                selectedCounts.Clear();
                selectedCounts.Add(TableSource.defcnt);
                SubsetData.Invalidate();
            }
            if (!silently)
            {
                FireCountSelectionChanged();
            }
        }
        /// <summary>
        /// Complements the count selection within 0..cnum - 1, the same way InvertGeoSelection does
        /// for geographies.
        /// </summary>
        internal void InvertCountSelection()
        {
            using (RangeList<int>.WriteScope rw = selectedCounts.WriteLock())
            {
                RangeList<int> temp = selectedCounts.Clone();
                selectedCounts.Clear();
                selectedCounts.Add(0, TableSource.cnum - 1);
                selectedCounts.Remove(temp);
                SubsetData.Invalidate();
            }
            FireCountSelectionChanged();
        }
        protected void FireCountSelectionChanged()
        {
            Event.Fire(this, CountSelectionChanged, null);
        }
        /// <summary>
        /// Replaces the selection with geos. It keeps the current focus when one is set, or takes
        /// the first row; the FocusedGeography setter then moves it to -1 if that row is no longer
        /// selected.
        /// </summary>
        internal void SelectGeographies(IEnumerable<int> geos)
        {
            int newFocusedGeography;
            lock (selectedGeographies)
            {
                selectedGeographies.Clear();
                foreach (int geo in geos)
                {
                    selectedGeographies.Add(geo, geo);
                }
                newFocusedGeography = selectedGeographies.Count == 0 ? -1 : (FocusedGeography == -1 ? selectedGeographies[0] : FocusedGeography);
            }
            ClearClustering();
            ClearSimilarity();
            SubsetData.Invalidate();
            Event.Fire(this, GeographySelectionChanged, null);
            FocusedGeography = newFocusedGeography;
        }
        /// <summary>
        /// Events fire only when the number of selected counts changed. The cache is invalidated
        /// after the write scope is released.
        /// </summary>
        internal virtual void SelectCounts(int first, int last, bool select)
        {
            bool invalidate;
            using (RangeList<int>.WriteScope rw = selectedCounts.WriteLock())
            {
                int oldCount = selectedCounts.Count;
                if (select)
                {
                    selectedCounts.Add(first, last);
                }
                else
                {
                    selectedCounts.Remove(first, last);
                }
                invalidate = selectedCounts.Count != oldCount;
            }
            if (invalidate)
            {
                SubsetData.Invalidate();
                FireCountSelectionChanged();
            }
        }
        /// <summary>
        /// Replaces the whole count selection and always notifies, even when nothing changed.
        /// </summary>
        internal virtual void SelectCounts(RangeList<int> ranges)
        {
            using (RangeList<int>.WriteScope rw = selectedCounts.WriteLock())
            {
                selectedCounts.Clear();
                selectedCounts.Add(ranges);
            }
            SubsetData.Invalidate();
            FireCountSelectionChanged();
        }
        internal virtual void SelectCounts(RangeList<int> ranges, bool select)
        {
            using (RangeList<int>.WriteScope rw = selectedCounts.WriteLock())
            {
                if (select)
                {
                    selectedCounts.Add(ranges);
                }
                else
                {
                    selectedCounts.Remove(ranges);
                }
            }
            SubsetData.Invalidate();
            FireCountSelectionChanged();
        }
        /// <summary>
        /// Returns the selected rows that lie within first..last inclusive, computed under the
        /// geography lock.
        /// </summary>
        internal IReadOnlyList<int> FindSelectedGeographiesInRange(int first, int last)
        {
            lock (selectedGeographies)
            {
                return selectedGeographies.Intersect(new RangeList<int>(first, last));
            }
        }
        internal bool IsGeoSelected(int index)
        {
            lock (selectedGeographies)
            {
                return selectedGeographies.Contains(index);
            }
        }
        internal IReadOnlyList<int> FindSelectedCountsInRange(RangeList<int> ranges) => selectedCounts.Intersect(ranges);
        /// <summary>
        /// Returns the cached area list for a hierarchy level of the current table source, opening
        /// it from the archive on first use. The cached file stays open until CloseAreaLists runs.
        /// </summary>
        internal ReadOnlyList<GeographyHierarchyNodeInfo> GetAreaList(string level)
        {
            string fileName = FileNamingConvention.GetGeographyHierarchyNodeInfoFileNameBin(DatasetName, TableSource.sl, TableSource.gc, TableSource.ci, level);
            if (!areaLists.TryGetValue(fileName, out ReadOnlyList<GeographyHierarchyNodeInfo>? ret))
            {
                // Each record has a 12-byte header of three Int32 values: key length, name length
                // and format. The body size is (l0 + l1) * 2 bytes of UTF-16 text plus (format -
                // 2) * 4 bytes of Int32 indices. For example, l0 = 10, l1 = 5 and format 6 give a
                // 30 + 16 = 46-byte body.
                areaLists[fileName] = ret = new RandomAccessibleFile<GeographyHierarchyNodeInfo, (int l0, int l1, int format)>(Archive.Entries[fileName].Open(), 4 * 3, p => (p.l0 + p.l1) * 2 + (p.format - 2) * 4, (buf, p) =>
                {
                    int l0 = p.l0;
                    int l1 = p.l1;
                    int l2 = (p.l0 + p.l1) * 2;
                    // The child and grandchild bounds are Int32 values that follow the text at
                    // byte offset l2. How many there are depends on the format code.
                    int firstChild;
                    int lastChild;
                    int firstGrandchild;
                    int lastGrandchild;
                    switch (p.format)
                    {
                        // Format 3 stores one value, used for both grandchild bounds. It has no
                        // children, marked by -1.
                        case 3:
                            firstChild = lastChild = -1;
                            firstGrandchild = lastGrandchild = BitConverter.ToInt32(buf, l2);
                            break;
                        // Format 4 stores one pair, which serves as both the child range and the
                        // grandchild range.
                        case 4:
                            firstChild = firstGrandchild = BitConverter.ToInt32(buf, l2);
                            lastChild = lastGrandchild = BitConverter.ToInt32(buf, l2 + 4);
                            break;
                        case 6:
                            firstChild = BitConverter.ToInt32(buf, l2);
                            lastChild = BitConverter.ToInt32(buf, l2 + 4);
                            firstGrandchild = BitConverter.ToInt32(buf, l2 + 8);
                            lastGrandchild = BitConverter.ToInt32(buf, l2 + 12);
                            break;
                        // Any other format code makes the record unreadable and throws.
                        default: throw new Exception();
                    }
                    // Key and name are padded UTF-16 text. Trimming removes the padding.
                    string key = uniEnc.GetString(buf, 0, l0 * 2).Trim();
                    string name = uniEnc.GetString(buf, l0 * 2, l1 * 2).Trim();
                    return new GeographyHierarchyNodeInfo(key, name, firstChild, lastChild, firstGrandchild, lastGrandchild);
                }, (buf) => (
                    BitConverter.ToInt32(buf, 0),
                    BitConverter.ToInt32(buf, 4),
                    BitConverter.ToInt32(buf, 8)
                    ));
            }
            return ret;
        }
        internal bool IsCountSelected(int id) => selectedCounts.Contains(id);

        internal void TimeSeriesDiagramCreationRequested(IReadOnlyList<IVariable> vars)
        {
            Event.Fire(this, CreateTimeSeriesDiagramRequested, vars);
        }
        internal void ToggleSparklineRequested(IReadOnlyList<IVariable> vars)
        {
            Event.Fire(this, SparklineToggleRequested, vars);
        }
        internal void ThematicMapCreationRequested(IVariable v)
        {
            Event.Fire(this, CreateThematicMapRequested, v);
        }
        internal void NotifyAddToCorrelationMatrixRequested(IReadOnlyList<IVariable> list)
        {
            Event.Fire(this, AddToCorrelationMatrixRequested, list);
        }
        internal void NotifyAddToClusterAnalysisRequested(IReadOnlyList<IVariable> list)
        {
            Event.Fire(this, AddToClusterAnalysisRequested, list);
        }
        internal void NotifyCorrelationMatrixChanged()
        {
            (Form as IProductForm)?.NotifyCorrelationMatrixChanged();
        }
        internal void FireSparklineStyleChanged()
        {
            Event.Fire(this, SparklineStyleChanged, null);
        }
        internal void FireToggleSparklines(bool on)
        {
            ShowSparklines = on;
            Event.Fire(this, ToggleSparklines, null);
        }
        public bool ShowSparklines { get; private set; }

        /// <summary>
        /// Opens the expression editor. On OK it picks the next free CALCnnnn name; for example,
        /// with the counter at 3 and CALC0004 taken, it uses CALC0005. Cancel adds nothing.
        /// </summary>
        internal void AddCalculatedVariable(string? expr = null)
        {
            ExpressionEditorForm ew = new ExpressionEditorForm(expr ?? string.Empty);
            if (ew.ShowDialog() == DialogResult.OK)
            {
                string variableName;
                do
                {
                    variableName = $"CALC{++calcColCounter:D4}";
                }
                while (IsVariableNameTaken(variableName));
                AddCalculatedVariable(ew.Expression, variableName);
            }
        }
        /// <summary>
        /// Adds a calculated variable under a name that has been validated and checked for
        /// uniqueness. CountSelectionChanged is fired too, since views build their columns from the
        /// selected variables. The change event carries a null old name, which marks an addition.
        /// </summary>
        internal void AddCalculatedVariable(string expression, string variableName)
        {
            if (!IsValidVariableName(variableName))
            {
                throw new ArgumentException("Invalid variable name.");
            }
            if (IsVariableNameTaken(variableName))
            {
                throw new ArgumentException("Variable '" + variableName + "' already exist.");
            }

            // Create may throw on a bad expression. In that case nothing has been added and no
            // event fires.
            calculatedVariables.Add(CalculatedVariable.Create(this, variableName, expression));

            SubsetData.Invalidate();
            Event.Fire(this, CountSelectionChanged, null);
            Event.Fire(this, CalculatedVariableChanged, (null, variableName, expression));
        }
        internal void ChangeCalculatedVariable(CalculatedVariable v)
        {
            _ = v.Expression;
            ExpressionEditorForm ew = new ExpressionEditorForm(v);

            if (ew.ShowDialog() == DialogResult.OK)
            {
                ChangeCalculatedVariable(v, ew.Expression);
            }
        }
        /// <summary>
        /// Rebuilds the variable under the same name and puts it back in its old position, or
        /// appends it when it was not found. A recursive reference shows an error and leaves the
        /// list as it was, while other exceptions propagate.
        /// </summary>
        private void ChangeCalculatedVariable(CalculatedVariable v, string expression)
        {
            try
            {
                int i = calculatedVariables.IndexOf(item => string.Equals(item.PropertyName, v.PropertyName, StringComparison.OrdinalIgnoreCase));
                CalculatedVariable c = Create(this, v.PropertyName, expression);
                if (i >= 0)
                {
                    calculatedVariables[i] = c;
                }
                else
                {
                    calculatedVariables.Add(c);
                }
                SubsetData.Invalidate();
                Event.Fire(this, CountSelectionChanged, null);
                Event.Fire(this, CalculatedVariableChanged, (v.PropertyName, v.PropertyName, expression));
            }
            catch (CalculatedVariable.RecursiveReferenceException ex)
            {
                Program.ShowErrorMessage(Form, ex.Message);
            }
        }
        /// <summary>
        /// Shows an input box whose editor uses ValidateColumnName, so invalid or duplicate names
        /// are refused before the box closes. A cancelled box yields null, and nothing is renamed.
        /// </summary>
        internal void RenameCalculatedVariable(CalculatedVariable v)
        {
            XtraInputBoxArgs args = new XtraInputBoxArgs(Form, "Enter new column name", "Rename Column", v.PropertyName);
            args.Editor.Validating += ValidateColumnName;
            string? result = XtraInputBox.Show(args) as string;
            RenameCalculatedVariable(v, result);
        }
        /// <summary>
        /// Recreates the variable under the new name with the same expression, in the same list
        /// position. The change event carries both names, so listeners can rename their columns.
        /// </summary>
        private void RenameCalculatedVariable(CalculatedVariable v, string? result)
        {
            if (result is not null)
            {
                try
                {
                    string oldName = v.PropertyName;
                    string newName = result;
                    int i = calculatedVariables.IndexOf(item => string.Equals(item.PropertyName, v.PropertyName, StringComparison.OrdinalIgnoreCase));
                    CalculatedVariable c = Create(this, newName, v.Expression);
                    if (i >= 0)
                    {
                        calculatedVariables[i] = c;
                    }
                    else
                    {
                        calculatedVariables.Add(c);
                    }
                    Event.Fire(this, CountSelectionChanged, null);
                    Event.Fire(this, CalculatedVariableChanged, (oldName, newName, v.Expression));
                }
                catch (CalculatedVariable.RecursiveReferenceException ex)
                {
                    Program.ShowErrorMessage(Form, ex.Message);
                }
            }
        }
        /// <summary>
        /// Sets the error text shown by the editor and cancels validation when the name is
        /// malformed or already in use. The malformed-name message takes precedence.
        /// </summary>
        private void ValidateColumnName(object? sender, CancelEventArgs e)
        {
            if (sender is BaseEdit edit)
            {
                bool isValidName = IsValidVariableName(edit.Text);
                bool isNameTaken = IsVariableNameTaken(edit.Text);
                if (e is DevExpress.XtraEditors.Controls.BaseEditValidatingEventArgs validating)
                {
                    validating.ErrorText = !isValidName ? "Invalid variable name." : isNameTaken ? "Variable '" + edit.Text + "' already exist." : null;
                }
                e.Cancel = !isValidName || isNameTaken;
            }
        }
        /// <summary>
        /// A letter or underscore, then letters, digits or underscores, in any case. For example,
        /// "_a1" passes and "1a" fails.
        /// </summary>
        internal static bool IsValidVariableName(string name)
        {
            return Regex.IsMatch(name, @"^[A-Z_][A-Z0-9_]*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
        /// <summary>
        /// Removes the entry matched by name, ignoring case.
        /// </summary>
        internal void DeleteCalculatedVariable(CalculatedVariable cv)
        {
            calculatedVariables.RemoveAt(calculatedVariables.IndexOf(item => string.Equals(item.PropertyName, cv.PropertyName, StringComparison.OrdinalIgnoreCase)));
            Event.Fire(this, CountSelectionChanged, null);
        }
        public bool DisplayMapImages
        {
            get => _displayMapImages;
            set
            {
                if (_displayMapImages != value)
                {
                    _displayMapImages = value;
                    Event.Fire(this, DisplayMapImagesModeChanged, null);
                }
            }
        }

        /// <summary>
        /// Any value that is not a selected row becomes -1. The event fires only when the stored
        /// focus actually changes.
        /// </summary>
        public int FocusedGeography
        {
            get => focusedGeography;
            internal set
            {
                int newVal;
                lock (selectedGeographies)
                {
                    newVal = selectedGeographies.Contains(value) ? value : -1;
                }
                if (focusedGeography != newVal)
                {
                    focusedGeography = newVal;
                    Event.Fire(this, FocusedGeographyChanged, null);
                }
            }
        }
        /// <summary>
        /// Unlike the other setters, this one fires FocusedVariableChanged on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public int FocusedVariable
        {
            get => focusedVariable;
            set
            {
                focusedVariable = value;
                Event.Fire(this, FocusedVariableChanged, null);
            }
        }

        public string[] TimeSeries => GetDataset().timeSeries;

        public CountInformation[] Counts { get; private set; } = Array.Empty<CountInformation>();
        public CountNodeInformation[] CountNodes { get; private set; } = Array.Empty<CountNodeInformation>();
        public Dictionary<string, CountInformation> CountMap { get; private set; } = new Dictionary<string, CountInformation>();
        public Dictionary<int, CountInformation> CountMapByID { get; private set; } = new Dictionary<int, CountInformation>();
        /// <summary>
        /// Starts with empty strings, so the first SetTableSource call sees every part as changed.
        /// </summary>
        public TableSourceInformation TableSource { get; protected set; } = new TableSourceInformation(string.Empty, string.Empty, string.Empty, 0, 0, new RangeList<int>(), null, null);
        public string DatasetName { get; protected set; } = string.Empty;

        /// <summary>
        /// Looks up a code in the column's dictionary by binary search over code ranges. Returns
        /// null when the column or the code is not found. For example, an item with codes 01 to 05
        /// and the value "03" gives "&lt;b&gt;01-05&lt;/b&gt; " plus the description. A single-code
        /// item shows just that code, and an empty code shows &lt;BLANK&gt;.
        /// </summary>
        internal string? GetDataDictionaryText(string fieldName, string value)
        {
            if (dataDictionaries.TryGetValue(fieldName, out DataDictionary? dataDictionary))
            {
                // The comparer returns -1 below codeStart and 1 above codeEnd, or above codeStart
                // when there is no end, and 0 inside. This needs the items sorted by codeStart.
                if (SearchUtil.TryFind(dataDictionary.items, out DataDictionaryItem item, ddi => StringComparer.OrdinalIgnoreCase.Compare(value, ddi.codeStart) < 0 ? -1 : StringComparer.OrdinalIgnoreCase.Compare(value, ddi.codeEnd ?? ddi.codeStart) > 0 ? 1 : 0))
                {
                    return "<b>" + ((item.codeEnd ?? item.codeStart) == item.codeStart ? (string.IsNullOrEmpty(item.codeStart) ? "<BLANK>" : item.codeStart) : (item.codeStart + "-" + item.codeEnd)) + "</b> " + item.description;
                }
            }
            return null;
        }

        /// <summary>
        /// Three index spaces are involved. Filtered is a position within the selection. Unfiltered
        /// is a row of the table source. Global is the value geoSubset holds for that row, which
        /// equals the row when geoSubset is null.
        /// </summary>
        internal enum GeoMappingType
        {
            FilteredToUnfiltered,
            FilteredToGlobal,
            UnfilteredToFiltered,
            UnfilteredToGlobal,
            GlobalToFiltered,
            GlobalToUnfiltered,
        }

        /// <summary>
        /// Converts an index between the spaces under the geography lock. Any exception, such as an
        /// index out of range, returns -1. For example, with a selection of {3, 7, 9} and geoSubset
        /// 10..19, filtered 1 gives unfiltered 7 and global 17.
        /// </summary>
        internal int GetGeographyIndex(int index, GeoMappingType gmt)
        {
            lock (selectedGeographies)
            {
                try
                {
                    return gmt switch
                    {
                        GeoMappingType.FilteredToUnfiltered => selectedGeographies[index],
                        GeoMappingType.FilteredToGlobal => geoSubset?[selectedGeographies[index]] ?? selectedGeographies[index],
                        GeoMappingType.UnfilteredToFiltered => selectedGeographies.IndexOf(index),
                        GeoMappingType.UnfilteredToGlobal => geoSubset?[index] ?? index,
                        GeoMappingType.GlobalToFiltered => selectedGeographies.IndexOf(geoSubset?.IndexOf(index) ?? index),
                        GeoMappingType.GlobalToUnfiltered => geoSubset?.IndexOf(index) ?? index,
                        _ => -1
                    };
                }
                catch
                {
                    return -1;
                }
            }
        }
        internal void ExportCSV(IReadOnlyList<IVariable> columns, int[] rows, string fileName)
        {
            RunExportTask(new ExportDataToCsvTask(this, columns, rows, fileName));
        }
        internal void ExportDBF(IReadOnlyList<IVariable> columns, int[] rows, string fileName)
        {
            RunExportTask(new ExportDataToDbfTask(this, columns, rows, fileName));
        }
        internal void ExportSHP(IReadOnlyList<IVariable> columns, int[] rows, string fileName)
        {
            RunExportTask(new ExportDataToShpTask(this, columns, rows, fileName));
        }

        /// <summary>
        /// Exports run as global tasks. If another global task is already running, the conflict is
        /// reported through BackgroundTaskConflict instead of throwing.
        /// </summary>
        private void RunExportTask(ExportDataTaskBase task)
        {
            try
            {
                TaskManager.RunTask(task, new TaskRunOptions { IsGlobal = true });
            }
            catch (GlobalTaskConflictException)
            {
                FireBackgroundTaskConflict();
            }
        }
        private void CloseAreaLists()
        {
            areaLists.Values.ForEach(f => f.Dispose());
            areaLists.Clear();
        }
        /// <summary>
        /// Opened on first use for the current table source. Its 4-byte prefix is read as an Int32
        /// key length. Each entry is that many ASCII bytes followed by an Int32.
        /// </summary>
        internal RandomAccessibleFile<GeographyIndexEntry, int> GeoIndex => _geoIndex ?? (_geoIndex = new RandomAccessibleFile<GeographyIndexEntry, int>(Archive.Entries[FileNamingConvention.GetGeographyIndexFileName(DatasetName, TableSource.sl, TableSource.gc, TableSource.ci)].Open(), 4, keyLength => keyLength + 4, (buf, keyLength) => new GeographyIndexEntry(Encoding.ASCII.GetString(buf, 0, keyLength), BitConverter.ToInt32(buf, keyLength)), buf => BitConverter.ToInt32(buf, 0)));
        internal IReadOnlyList<string>[] AuxGeoIndices => _auxGeoIndices ?? (_auxGeoIndices = LoadAuxIndices());
        /// <summary>
        /// Probes numbered index files 0, 1, 2 and so on until one is missing. Each file is
        /// inserted at the front, so the array is in reverse order: files 0..2 give [2, 1, 0].
        /// Every file uses the main index's key length.
        /// </summary>
        private IReadOnlyList<string>[] LoadAuxIndices()
        {
            List<IReadOnlyList<string>> ls = new List<IReadOnlyList<string>>();
            int keyLength = GeoIndex.Prefix;
            for (int num = 0; ; num++)
            {
                string fileName = FileNamingConvention.GetGeographyIndexFileName(DatasetName, TableSource.sl, TableSource.gc, TableSource.ci, num);
                IArchiveEntry? entry = Archive.Entries.Find(fileName);
                if (entry == null)
                {
                    break;
                }
                ls.Insert(0, new RandomAccessibleFile<string>(entry.Open(), keyLength, buf => Encoding.ASCII.GetString(buf, 0, keyLength)));
            }
            return ls.ToArray();
        }
        internal void NotifyTimeSeriesDiagramChanged(TimeSeriesDiagram diagram)
        {
            Event.Fire(this, TimeSeriesDiagramChanged, diagram);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Tells listeners which parts of the table source changed, so each one rebuilds only what
        /// depends on those parts.
        /// </summary>
        public class TableSourceChangedEventArgs : EventArgs
        {
            internal bool datasetChanged;
            internal bool summaryLevelChanged;
            internal bool geographyComponentChanged;
            internal bool characteristicIterationChanged;
            public TableSourceChangedEventArgs(bool datasetChanged, bool summaryLevelChanged, bool geographyComponentChanged, bool characteristicIterationChanged)
            {
                this.datasetChanged = datasetChanged;
                this.summaryLevelChanged = summaryLevelChanged;
                this.geographyComponentChanged = geographyComponentChanged;
                this.characteristicIterationChanged = characteristicIterationChanged;
            }
        }

        public event EventHandler<TableSourceChangedEventArgs>? TableSourceChanged;
        public event EventHandler SelectedTimeSeriesChanged = null!;
        public event EventHandler GeographySelectionChanged = null!;
        public event EventHandler CountSelectionChanged = null!;
        public event EventHandler FocusedGeographyChanged = null!;
        public event EventHandler FocusedVariableChanged = null!;
        public event EventHandler DisplayMapImagesModeChanged = null!;
        public event EventHandler BackgroundTaskConflict = null!;
        public event EventHandler<IReadOnlyList<IVariable>>? CreateTimeSeriesDiagramRequested;
        public event EventHandler<IVariable>? CreateThematicMapRequested;
        public event EventHandler<IReadOnlyList<IVariable>>? AddToCorrelationMatrixRequested;
        public event EventHandler<IReadOnlyList<IVariable>>? AddToClusterAnalysisRequested;
        public event EventHandler<IReadOnlyList<IVariable>>? SparklineToggleRequested;
        public event EventHandler<TimeSeriesDiagram> TimeSeriesDiagramChanged = null!;
        public event EventHandler SparklineStyleChanged = null!;
        public event EventHandler ToggleSparklines = null!;
        /// <summary>
        /// oldName is null when a variable is added, equals newName when the expression changes,
        /// and differs from it on a rename.
        /// </summary>
        public event EventHandler<(string? oldName, string newName, string expression)>? CalculatedVariableChanged;
        public event EventHandler? AddressListChanged;
        public event EventHandler<(string address, double lat, double lon)>? AddressAdded;
        public event EventHandler<int> ZoomToGeoRequested = null!;
        public event EventHandler ClusteringChanged = null!;
        public event EventHandler SimilarityDataChanged = null!;
        public event EventHandler ModelChanged = null!;

        #endregion

        #region Properties

        public DevExpress.XtraEditors.XtraForm Form { get; protected set; }
        public IArchive Archive { get; private set; }
        public virtual bool IsDemoMode => false;
        public virtual bool IsMappingSupported => true;

        /// <summary>
        /// Returns the cached boundary archive for a summary level, opening it on first request.
        /// When the registry has no path or the file is missing, it returns null and caches that
        /// null. The lock lets map and background threads call it safely together.
        /// </summary>
        public IArchive? GetBoundaryArchive(string? summaryLevelId)
        {
            if (summaryLevelId is null) return null;
            lock (boundaryArchives)
            {
                if (!boundaryArchives.TryGetValue(summaryLevelId, out IArchive? archive))
                {
                    string? fileName = Program.registrySettings.GetPath(summaryLevelId);
                    if (fileName is not null && File.Exists(fileName))
                    {
                        archive = Program.OpenArchive(fileName);
                    }
                    boundaryArchives.Add(summaryLevelId, archive);
                }
                return archive;
            }
        }

        /// <summary>
        /// Asks for an address when none is given and returns if the user cancels. The lookup then
        /// runs on a thread-pool thread. On success the address is added and the callback is
        /// invoked, both on that worker thread. Lookup errors and exceptions are shown on the
        /// form's thread through BeginInvoke.
        /// </summary>
        internal void FindAddress(string? address = null, Action<GeocodingResult>? callback = null)
        {
            if (address is null)
            {
                address = DefaultForm.AskAddress();
            }
            if (address is null)
            {
                return;
            }
            Task.Run(() =>
            {
                try
                {
                    HttpResponseMessage? response = Program.GetResponse($"https://geocoder.example/lookup/?address={UrlEncoder.Default.Encode(address)}");
                    if (response is not null)
                    {
                        using (Stream stream = response.Content.ReadAsStream())
                        {
                            GeocodingResult? result = JsonSerializer.Deserialize<GeocodingResult>(stream);
                            if (result is not null)
                            {
                                if (result.error is null && result.matchedAddress is not null)
                                {
                                    AddAddress(result.matchedAddress, result.lat, result.lon);
                                    callback?.Invoke(result);
                                }
                                else
                                {
                                    Form?.BeginInvoke(new Action(() =>
                                    {
                                        if (Form is null)
                                        {
                                            return;
                                        }
                                        Program.ShowErrorMessage(Form, result?.error ?? "Unexpected error");
                                    }));
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Form?.BeginInvoke(new Action(() => Program.ShowErrorMessage(Form, ex.Message ?? "Unexpected error")));
                }
            });
        }

        /// <summary>
        /// Fires ClusteringChanged only when a result is actually removed, so repeated calls from
        /// selection changes stay quiet.
        /// </summary>
        public void ClearClustering()
        {
            if (ClusteringData is not null)
            {
                ClusteringData = null;
                Event.Fire(this, ClusteringChanged, null);
            }
        }
        public void ClearSimilarity()
        {
            if (SimilarityData is not null)
            {
                SimilarityData = null;
                Event.Fire(this, SimilarityDataChanged, null);
            }
        }

        /// <summary>
        /// Runs on a snapshot of the selected rows, with CancelOthers set in the task options. The
        /// result arrives through OnTaskCompleted.
        /// </summary>
        internal void RunClustering(ClusteringAlgorithm algorithm, NumberOfClusters numberOfClusters, string[] columns)
        {
            TaskManager.RunTask(new ClusteringAnalysisTask(this, columns.Select(colName => GetVariable(colName)).ToList(), CopySelectedGeographies(), algorithm, numberOfClusters), new TaskRunOptions { CancelOthers = true });
        }
        /// <summary>
        /// Resolves a name in this order: CLUSTER_ID and SIM_SCORE (only while their results
        /// exist), then a count key (matched case-sensitively), then a calculated variable (matched
        /// ignoring case). Returns null when nothing matches.
        /// </summary>
        internal IVariable? TryGetVariable(string name)
        {
            if (string.Equals(name, "CLUSTER_ID", StringComparison.OrdinalIgnoreCase) && ClusteringData is not null)
            {
                return new ClusterIdVariable(this);
            }
            if (string.Equals(name, "SIM_SCORE", StringComparison.OrdinalIgnoreCase) && SimilarityData is not null)
            {
                return new SimilarityScoreVariable(this);
            }
            if (CountMap.TryGetValue(name, out CountInformation? ci))
            {
                return new LibraryVariable(this, ci);
            }
            return calculatedVariables.FirstOrDefault(v => string.Equals(v.PropertyName, name, StringComparison.OrdinalIgnoreCase));
        }

        internal IVariable GetVariable(string name) => TryGetVariable(name) ?? throw new Exception($"Unknown variable '{name}'");

        /// <summary>
        /// A library variable counts as selected through its count id. The cluster and similarity
        /// variables count as selected while their data exists. Any other variable is looked up
        /// among the calculated ones by name.
        /// </summary>
        internal bool IsVariableSelected(IVariable v)
        {
            return v switch
            {
                LibraryVariable lv => selectedCounts.Contains(lv.CountInformation.id),
                ClusterIdVariable => ClusteringData != null,
                SimilarityScoreVariable => SimilarityData != null,
                _ => calculatedVariables.IndexOf(item => string.Equals(item.PropertyName, v.PropertyName, StringComparison.OrdinalIgnoreCase)) >= 0
            };
        }

        /// <summary>
        /// The count key check upper-cases the name first. CLUSTER_ID and SIM_SCORE are always
        /// reported as taken, even when no results exist, so a calculated variable cannot shadow
        /// them later.
        /// </summary>
        public bool IsVariableNameTaken(string name)
        {
            return CountMap.ContainsKey(name.ToUpperInvariant()) ||
                calculatedVariables.Any(v => string.Equals(v.PropertyName, name, StringComparison.OrdinalIgnoreCase)) ||
                string.Equals("CLUSTER_ID", name, StringComparison.OrdinalIgnoreCase) || string.Equals("SIM_SCORE", name, StringComparison.OrdinalIgnoreCase);
        }

        internal IVariable GetLibraryVariable(int id) => !CountMapByID.TryGetValue(id, out CountInformation? ci) ? throw new Exception($"Unknown counts id: {id}") : new LibraryVariable(this, ci);

        internal IReadOnlyList<LibraryVariable> GetSelectedLibraryVariables() => selectedCounts.Select(n => new LibraryVariable(this, CountMapByID[n])).ToList();

        internal IReadOnlyList<CalculatedVariable> GetCalculatedVariables() => calculatedVariables;

        /// <summary>
        /// Prepend is applied twice, so the order is SIM_SCORE, then CLUSTER_ID, then the selected
        /// counts by id, then the calculated variables.
        /// </summary>
        internal IReadOnlyList<IVariable> GetSelectedVariables()
        {
            var result = GetSelectedLibraryVariables().Cast<IVariable>().Concat(GetCalculatedVariables());
            if (ClusteringData is not null)
            {
                result = result.Prepend(new ClusterIdVariable(this));
            }
            if (SimilarityData is not null)
            {
                result = result.Prepend(new SimilarityScoreVariable(this));
            }
            return result.ToList();
        }
        /// <summary>
        /// The same order as GetSelectedVariables, given as names.
        /// </summary>
        internal IReadOnlyList<string> SelectedVariables
        {
            get
            {
                var result = selectedCounts.Select(n => CountMapByID[n].key).Concat(calculatedVariables.Select(cv => cv.PropertyName));
                if (ClusteringData is not null)
                {
                    result = result.Prepend("CLUSTER_ID");
                }
                if (SimilarityData is not null)
                {
                    result = result.Prepend("SIM_SCORE");
                }
                return result.ToList();
            }
        }
        /// <summary>
        /// Definitions may refer to each other in any order. A definition that fails (for example on
        /// a variable not created yet) is kept back and tried again on a later pass, once the
        /// variables it depends on may exist. The loop ends when a full pass leaves the retry stack
        /// the same size as before, so definitions that never resolve are dropped silently rather
        /// than looping forever.
        /// </summary>
        private void CreateCalculatedVariables((string name, string expression)[] calculatedVars)
        {
            // Starting at -1 forces at least one pass, since the error count starts at 0.
            int lastCount = -1;
            int columnCount = 0;
            // The stack pops the last definition first. With [B = 5, A = B * 2], if creating A
            // throws, A waits on the retry stack, B is created, and the second pass then creates
            // A. The third pass changes nothing and ends the loop.
            Stack<(string name, string expression)> vars = new Stack<(string name, string expression)>(calculatedVars);
            Stack<(string name, string expression)> errors = new Stack<(string name, string expression)>();
            // The retried entries are moved back into vars for a later pass to see them.
            while (lastCount != errors.Count)
            {
                lastCount = errors.Count;
                while (errors.Count > 0) vars.Push(errors.Pop());
                while (vars.Count > 0)
                {
                    var v = vars.Pop();
                    try
                    {
                        // A name that is already taken is skipped and treated as done, not
                        // retried, so any existing variable of that name stays as it was.
                        if (!IsVariableNameTaken(v.name))
                        {
                            calculatedVariables.Add(CalculatedVariable.Create(this, v.name, v.expression));
                        }
                        columnCount++;
                    }
                    catch (Exception)
                    {
                        errors.Push(v);
                    }
                }
            }
        }

        /// <summary>
        /// Maps area keys at the lowest level of the current summary level's hierarchy to rows
        /// through each area's firstGrandchild. It then selects those rows and focuses the first
        /// selected one. Keys that are not found are ignored. If the summary level has no hierarchy
        /// entry, nothing changes.
        /// </summary>
        internal void ApplyGeoSelection(string[] geoKeys)
        {
            if (!GetSummaryLevelHierarhyDict().TryGetValue(TableSource.sl, out SummaryLevelHierarchyNode? node))
            {
                return;
            }
            string[] nav = node.hierarchy;
            var areas = GetAreaList(nav[nav.Length - 1]).ToDictionary(t => t.key, t => t.firstGrandchild);
            List<int> geos = new List<int>(geoKeys.Where(key => areas.ContainsKey(key)).Select(key => areas[key]));
            SelectGeographies(geos);
            if (SelectedGeographies.Count > 0)
            {
                FocusedGeography = GetGeographyIndex(0, GeoMappingType.FilteredToUnfiltered);
            }
        }

        /// <summary>
        /// Selects the counts whose keys are known. Entries of the form name=expression become
        /// calculated variables; each is split at its first '=', so "R=A=B" gives the name "R" and
        /// the expression "A=B". The variables are created before SelectCounts fires its event, so
        /// listeners see them.
        /// </summary>
        internal void ApplyCountSelection(string[] keys)
        {
            RangeList<int> counts = new RangeList<int>(keys.Where(key => CountMap.ContainsKey(key)).Select(key => CountMap[key].id));
            (string name, string expression)[] vars = keys.Where(key => key.Contains('=')).Select(s =>
            {
                string[] sa = s.Split(new[] { '=' }, 2);
                return (sa[0], sa[1]);
            }).ToArray();
            CreateCalculatedVariables(vars);
            SelectCounts(counts);
        }

        /// <summary>
        /// Flattens the dataset's full-view hierarchy into a dictionary keyed by summary level id.
        /// It throws if an id appears twice.
        /// </summary>
        public Dictionary<string, SummaryLevelHierarchyNode> GetSummaryLevelHierarhyDict() => GetDataset().summaryLevelHierarchies.fullView.Flatten(node => node.subnodes).ToDictionary(node => node.summaryLevelId);
        public SummaryLevelHierarchyNode? GetSummaryLevel() => GetSummaryLevelHierarhyDict().TryGetValue(TableSource.sl, out SummaryLevelHierarchyNode? summaryLevel) ? summaryLevel : null;

        /// <summary>
        /// Created on first use. SetTableSource disposes and recreates it on each change.
        /// </summary>
        public IDataAdapter FilteredAdapter => filteredAdapter ?? (filteredAdapter = CreateFilteredAdapter());

        public IDataAdapter UnfilteredAdapter => unfilteredAdapter ?? (unfilteredAdapter = CreateUnfilteredAdapter());

        public IReadOnlyDictionary<string, Spatial.Point> Addresses => addresses;

        public void RemoveAddress(string address)
        {
            if (addresses.Remove(address))
            {
                Event.Fire(this, AddressListChanged, null);
            }
        }
        public void RemoveAllAddresses()
        {
            if (addresses.Count > 0)
            {
                addresses.Clear();
                Event.Fire(this, AddressListChanged, null);
            }
        }
        /// <summary>
        /// Stores the point as (lon, lat). Returns false and fires nothing when the address is
        /// already in the list.
        /// </summary>
        public bool AddAddress(string address, double lat, double lon)
        {
            if (addresses.TryAdd(address, new Spatial.Point(lon, lat)))
            {
                Event.Fire(this, AddressAdded, (address, lat, lon));
                Event.Fire(this, AddressListChanged, null);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Shows the parameter dialog for numeric, non-Special variables. On OK it starts a global
        /// look-alike task. The local selectedGeographies is the dialog's result and hides the
        /// field of the same name.
        /// </summary>
        internal void FindLookAlikes(int geo, IEnumerable<IVariable> variables)
        {
            LookAlikeParametersSelector view = new LookAlikeParametersSelector(geo, variables.Where(v => v.Kind != VariableKind.Special && v.Type.IsNumeric()));
            if (view.ShowDialog(Form) == DialogResult.OK)
            {
                var ret = view.GetParameters();
                var selectedGeographies = ret.Item1;
                var referenceArea = ret.Item2;
                var parameters = ret.Item3;
                var numberOfAreas = ret.Item4;
                try
                {
                    TaskManager.RunTask(new FindLookAlikesTask(this, selectedGeographies, referenceArea, parameters, numberOfAreas), new TaskRunOptions { IsGlobal = true });
                }
                catch (GlobalTaskConflictException)
                {
                    FireBackgroundTaskConflict();
                }
            }
        }
        internal void RequestZoomToGeography(int id) => Event.Fire(this, ZoomToGeoRequested, id);
        /// <summary>
        /// Under a lock on this instance, it stores the model and fires ModelChanged only when the
        /// new value differs from the current one by !=.
        /// </summary>
        public MultipleLinearRegression? Model { get => _model; set { lock (this) if (_model != value) { _model = value; Event.Fire(this, ModelChanged, null); } } }

        public TaskManager TaskManager { get; }

        /// <summary>
        /// Moves itself onto the form's thread first, so results are applied there. For a
        /// look-alike result, the geography selection is replaced before SimilarityData is stored,
        /// because SelectGeographies calls ClearSimilarity. Doing it the other way round would wipe
        /// the new scores.
        /// </summary>
        private void OnTaskCompleted(object? sender, TaskCompletedEventArgs e)
        {
            if (Form?.InvokeRequired == true) { Form.BeginInvoke(new Action(() => OnTaskCompleted(sender, e))); return; }
            if (e.Metadata.TypeId == FindLookAlikesTask.TYPE_GUID && e.Metadata.Result is Dictionary<int, double> similarityData)
            {
                SelectGeographies(similarityData.Keys);
                SimilarityData = similarityData;
                Event.Fire(this, SimilarityDataChanged, null);
            }
            else if (e.Metadata.TypeId == ClusteringAnalysisTask.TYPE_GUID && e.Metadata.Result is ClusteringInformation clusteringData)
            {
                this.ClusteringData = clusteringData;
                Event.Fire(this, ClusteringChanged, null);
            }
        }

        internal void FireBackgroundTaskConflict()
        {
            Event.Fire(this, BackgroundTaskConflict, null);
        }

        /// <summary>
        /// Returns the first free name of the form prefix_nnnn, starting at 0001 on every call. For
        /// example, with SCORE_0001 taken, "SCORE" gives SCORE_0002.
        /// </summary>
        internal string GetUniqueVariableName(string prefix)
        {
            string newName;
            int counter = 1;
            while (IsVariableNameTaken(newName = $"{prefix}_{counter:D4}"))
            {
                counter++;
            }
            return newName;
        }

        internal ClusteringInformation? ClusteringData { get; private set; } = null;
        public Dictionary<int, double>? SimilarityData { get; private set; } = null;

        /// <summary>
        /// Gives every expression element the system control-text color, whatever its kind.
        /// </summary>
        private sealed class CColorProvider : DevExpress.Data.Controls.ExpressionEditor.IExpressionEditorColorProvider
        {
            public System.Drawing.Color GetColorForElement(DevExpress.Data.Controls.ExpressionEditor.ExpressionElementKind elementKind) => System.Drawing.SystemColors.ControlText;
        }

        #endregion
    }
}
