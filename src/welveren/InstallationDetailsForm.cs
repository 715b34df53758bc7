/*
 * Shows a dialog for choosing which dataset parts (data) and boundary maps to install or keep for
 * one product, where to store them, and which shortcuts to create. OnLoad builds one tree node per
 * dataset part, tags it with a NodeData, creates a per-node check editor for each cell, reads the
 * sizes already in the product's existing archive, and fills three profile key sets. Cell edits,
 * header checkboxes and profile radio buttons all change the Data and Map cell values. Those
 * changes then flow into UpdateInstallationProfile and UpdateButtonState, which recompute
 * per-drive space through CalcRequiredSpace and enable Install. CreateInstallBatch turns the final
 * cell values into data and map tasks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Extensions;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Lanvedor.Compression.Rac;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using static welveren.InstallHelper;
using MiscUtils;

#pragma warning disable CA1416 // Validate platform compatibility

namespace welveren;

public partial class InstallationDetailsForm : XtraForm
{
    /// <summary>
    /// Index into each node's value array and the column's AbsoluteIndex. Nodes.Add in OnLoad
    /// writes values in the order dataset, summary level key, name, data, map, which matches the
    /// designer's column order, so these must stay in sync.
    /// </summary>
    private const int COLIDX_DATA = 3;
    private const int COLIDX_MAP = 4;

    /// <summary>
    /// Builds the same string as NodeData.Key, for example "D" and "140" give "D!!140".
    /// CalcRequiredSpace looks up expectedParts and installedParts with keys from both, so the two
    /// formats must stay identical.
    /// </summary>
    internal static string GetDataKey(string datasetName, string summaryLevelId) => datasetName + "!!" + summaryLevelId;

    /// <summary>
    /// Per-node cell editors keyed "{dataset}_{summaryLevelId}_data" or "_map";
    /// OnCustomNodeCellEdit rebuilds the same key to find them. A map editor exists only for
    /// summary levels that have a boundary file.
    /// </summary>
    Dictionary<string, RepositoryItemCheckEdit> editors = [];

    /// <summary>
    /// The product being installed or changed; its datasets drive every node.
    /// </summary>
    readonly Lanvedor.Reports.Core.ProductVersion ver;
    /// <summary>
    /// Compressed bytes already present in the existing archive per NodeData.Key. It stays empty on
    /// a fresh install or when the archive can't be opened, which makes every part count as not
    /// installed.
    /// </summary>
    Dictionary<string, long> installedParts = new();
    /// <summary>
    /// While set, UpdateButtonState does nothing; OnLoad sets it so the TextChanged of the first
    /// path box doesn't evaluate space with the second path still unset.
    /// </summary>
    bool suppressUpdateFlag;

    /// <summary>
    /// Re-entrancy guard between the profile radio buttons and the node values: setting a radio's
    /// Checked raises OnInstallationTypeClick, and this flag makes that call return.
    /// </summary>
    bool suppressEvents;
    /// <summary>
    /// Profile key sets, filled once by CreateInstallationProfiles and compared against the checked
    /// Data cells.
    /// </summary>
    HashSet<string> minKeys = [];
    HashSet<string> recKeys = [];
    HashSet<string> fullKeys = [];

    /// <summary>
    /// Compared against a summary level's key, not its id.
    /// </summary>
    private static readonly string[] RECOMMENDED_SUMMARY_LEVELS = ["040", "050", "140", "150", "160"];

    /// <summary>
    /// Used only to count other products that share a summary level.
    /// </summary>
    readonly List<Lanvedor.Reports.Core.ProductVersion> installedProducts;
    readonly string? intendedDatasetName;
    readonly string? intendedSummaryLevel;

    /// <summary>
    /// Header checkbox editor; created at the end of OnLoad, and header drawing does nothing until
    /// it exists.
    /// </summary>
    RepositoryItemCheckEdit? checkEdit;

    public InstallationDetailsForm()
    {
        InitializeComponent();
        ver = new ProductVersion(string.Empty, string.Empty, string.Empty, ProductVersionFlags.None, "1970/01/01", string.Empty, []);
        installedProducts = [];
    }

    /// <summary>
    /// Handlers are wired only after InitializeComponent creates the controls. The Custom radio
    /// gets no handler, so selecting it leaves the nodes unchanged.
    /// </summary>
    public InstallationDetailsForm(Lanvedor.Reports.Core.ProductVersion ver, bool isInstallMode, string? subsetName = null, string? summaryLevel = null)
    {
        this.ver = ver;
        IsInstallMode = isInstallMode;
        intendedDatasetName = subsetName;
        intendedSummaryLevel = summaryLevel;

        InitializeComponent();

        // Add event handlers
        txDataFiles.TextChanged += (_, _) => UpdateButtonState();
        txMapFiles.TextChanged += (_, _) => UpdateButtonState();
        btnInstall.Click += OnInstall;

        txDataFiles.ButtonClick += OnBrowse;
        txMapFiles.ButtonClick += OnBrowse;
        tlSumLevels.CustomColumnDisplayText += OnCustomColumnDisplayText;
        tlSumLevels.CellValueChanging += OnCellValueChanging;
        tlSumLevels.ShowingEditor += OnShowingEditor;
        tlSumLevels.CustomDrawNodeCell += OnCustomDrawNodeCell;
        tlSumLevels.CustomNodeCellEdit += OnCustomNodeCellEdit;

        // The data folder can be chosen only on install; in change mode OnLoad fills it from the
        // existing archive's folder.
        txDataFiles.Enabled = IsInstallMode;

        if (!IsInstallMode)
            // Update install button text for "change" operation
            btnInstall.Text = "&Change";

        // On install both shortcuts start checked; otherwise each reflects whether its shortcut
        // file exists now.
        chkLinkDesktop.Checked = IsInstallMode || File.Exists(Program.GetDesktopShortcutName(ver));
        chkLinkMenu.Checked = IsInstallMode || File.Exists(Program.GetStartMenuShortcutName(ver));

        installedProducts = Program.GetInstalledProducts();

        chkTypeMin.CheckedChanged += (_, _) => OnInstallationTypeClick(0);
        chkTypeRec.CheckedChanged += (_, _) => OnInstallationTypeClick(1);
        chkTypeFull.CheckedChanged += (_, _) => OnInstallationTypeClick(2);
    }

    /// <summary>
    /// Applies a profile: every node in the chosen key set gets Data checked, and Map checked when
    /// a boundary file exists. Every other node has both cleared.
    /// </summary>
    private void OnInstallationTypeClick(int type)
    {
        if (suppressEvents)
            return;

        // Checking nodes can't re-select a radio here, because the flag also blocks
        // UpdateInstallationProfile.
        suppressEvents = true;

        var keys = type switch
        {
            0 => minKeys,
            1 => recKeys,
            2 => fullKeys,
            _ => throw new ArgumentOutOfRangeException(nameof(type), "Invalid installation type"),
        };

        tlSumLevels.BeginUpdate();
        foreach (TreeListNode node in tlSumLevels.Nodes)
        {
            var ndata = (NodeData)node.Tag;
            if (keys.Contains(ndata.Key))
            {
                node[COLIDX_DATA] = true;
                node[COLIDX_MAP] = ndata.sl.boundariesFile is not null;
            }
            else
            {
                // Unlike ToggleData and OnCellValueChanging, a map shared with another product is
                // cleared here too.
                node[COLIDX_DATA] = false;
                node[COLIDX_MAP] = false;
            }
        }

        tlSumLevels.EndUpdate();

        // The space labels and Install state depend on the new selection; the profile radio needs
        // no update because it was the source.
        UpdateButtonState();

        suppressEvents = false;
    }

    /// <summary>
    /// If every Data cell is checked, clears all but the default summary levels; otherwise checks
    /// all. Map follows Data when a boundary file exists, but a cleared node whose map another
    /// product uses keeps its current Map value.
    /// </summary>
    private void ToggleData()
    {
        var allChecked = GetAreAllDataChecked();
        // toggle all
        foreach (TreeListNode node in tlSumLevels.Nodes)
        {
            var (ds, sl, isUsedByOtherProduct) = (NodeData)node.Tag;
            // leave the default summary level checked
            var value = !allChecked || ds.defaultSummaryLevel == sl.id;
            node[COLIDX_DATA] = value;
            // Example: all checked, a non-default node with a shared map that is checked gets data
            // false, and map stays true.
            node[COLIDX_MAP] = sl.boundariesFile is not null && (value || (isUsedByOtherProduct && (bool)node[COLIDX_MAP]));
        }
    }

    private bool GetAreAllDataChecked() => tlSumLevels.Nodes.All(n => (bool)n[COLIDX_DATA]);

    private bool GetAreNoDataChecked() => tlSumLevels.Nodes.All(n => !(bool)n[COLIDX_DATA]);

    private bool GetAreNoMapsCheked() => tlSumLevels.Nodes.All(n => !(bool)n[COLIDX_MAP]);

    /// <summary>
    /// If every possible map is already checked, clears all maps; otherwise checks Map for each
    /// node that has Data checked and a boundary file. Nodes with Data unchecked always lose their
    /// map here.
    /// </summary>
    private void ToggleMaps()
    {
        var allChecked = GetAreAllPossibleMapsChecked();

        // toggle all
        foreach (TreeListNode node in tlSumLevels.Nodes)
        {
            var (_, sl, _) = (NodeData)node.Tag;
            node[COLIDX_MAP] = sl.boundariesFile is not null && !allChecked && (bool)node[COLIDX_DATA];
        }
    }

    /// <summary>
    /// A node counts as satisfied when its map is checked, it has no boundary file, or its data is
    /// unchecked, so the header reads as fully checked once nothing more can be added.
    /// </summary>
    private bool GetAreAllPossibleMapsChecked() => tlSumLevels.Nodes.All(n => (bool)n[COLIDX_MAP] || ((NodeData)n.Tag).sl.boundariesFile is null || !(bool)n[COLIDX_DATA]);

    private void OnCustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
    {
        if (e.Node.Tag is not NodeData ndata)
            return;

        // Bolds the dataset, summary level and description cells of each dataset's default summary
        // level.
        if (ndata.dataset.defaultSummaryLevel == ndata.sl.id && e.Column.AbsoluteIndex < COLIDX_DATA)
            e.Appearance.FontStyleDelta = FontStyle.Bold;
        else
            e.Appearance.FontStyleDelta = FontStyle.Regular;
    }

    private void OnShowingEditor(object? sender, System.ComponentModel.CancelEventArgs e)
    {
        // The Map cell can be edited only when the node's Data is checked and it has a boundary
        // file.
        if (tlSumLevels.FocusedColumn.AbsoluteIndex == COLIDX_MAP)
        {
            var node = tlSumLevels.FocusedNode;
            var ndata = (NodeData)node.Tag;
            if (!(bool)node[COLIDX_DATA] || ndata.sl.boundariesFile is null)
                e.Cancel = true;
        }
    }

    /// <summary>
    /// Writes the new value straight into the node instead of waiting for the commit, closes the
    /// editor, and refreshes the Map cell so the dependent state shows at once.
    /// </summary>
    private void OnCellValueChanging(object sender, CellValueChangedEventArgs e)
    {
        if (e.Column.AbsoluteIndex == COLIDX_DATA)
        {
            var node = e.Node;
            var ndata = (NodeData)node.Tag;
            node[COLIDX_DATA] = (bool)e.Value;
            // Checking Data also checks Map when a boundary file exists. Unchecking clears Map
            // unless another product uses that map file, in which case Map keeps its value.
            if ((bool)e.Value)
                node[COLIDX_MAP] = ndata.sl.boundariesFile is not null;
            else
                node[COLIDX_MAP] = ndata.isBoundaryFileUsedByOtherProduct ? node[COLIDX_MAP] : false;
            tlSumLevels.CloseEditor();
            tlSumLevels.RefreshCell(node, tlSumLevels.Columns.Where(col => col.AbsoluteIndex == COLIDX_MAP).Single());
        }

        if (e.Column.AbsoluteIndex == COLIDX_MAP)
        {
            // no other columns effected
            var node = e.Node;
            var ndata = (NodeData)node.Tag;
            node[COLIDX_MAP] = (bool)e.Value;
            tlSumLevels.CloseEditor();
            tlSumLevels.RefreshCell(node, tlSumLevels.Columns.Where(col => col.AbsoluteIndex == COLIDX_MAP).Single());
        }

        // Every Data or Map edit re-derives the profile radio and the space labels.
        tlSumLevels.Refresh();
        UpdateInstallationProfile();
        UpdateButtonState();
    }

    private void OnCustomColumnDisplayText(object? sender, CustomColumnDisplayTextEventArgs e)
    {
        // The Map column shows no value text, only its check editor, whose caption carries the
        // file size.
        if (e.Column.AbsoluteIndex == COLIDX_MAP)
            e.DisplayText = string.Empty;
    }

    private void OnCustomNodeCellEdit(object sender, GetCustomNodeCellEditEventArgs e)
    {
        if (e.Node.Tag is not NodeData node)
            return;

        var (ds, sl, _) = node;
        if (e.Column.AbsoluteIndex == COLIDX_DATA || e.Column.AbsoluteIndex == COLIDX_MAP)
        {
            // A missing editor yields null, which leaves the column's default editor in place.
            e.RepositoryItem = editors.TryGetValue($"{ds.name}_{sl.id}_{(e.Column.AbsoluteIndex == COLIDX_DATA ? "data" : "map")}", out var item) ? item : null;
            // Each node has its own map editor, so enabling it here affects only this row; it
            // follows the node's Data cell.
            if (e.Column.AbsoluteIndex == COLIDX_MAP && item is not null)
                item.Enabled = (bool)e.Node[COLIDX_DATA];
        }
    }

    private void OnBrowse(object? sender, ButtonPressedEventArgs e)
    {
        if (sender is ButtonEdit be)
        {
            // The dialog opens at the box's current path. A new path is written back only on OK,
            // and the text change then triggers UpdateButtonState.
            dlgFolder.SelectedPath = be.Text;
            if (dlgFolder.ShowDialog() == DialogResult.OK)
                be.Text = dlgFolder.SelectedPath;
        }
    }

    private void OnInstall(object? sender, EventArgs e) => OnInstall();

    /// <summary>
    /// Returns whether the dialog closed, so ProcessDialogKey passes Enter on when Install is
    /// disabled.
    /// </summary>
    private bool OnInstall()
    {
        if (btnInstall.Enabled)
        {
            DialogResult = DialogResult.OK;
            Close();
            return true;
        }

        return false;
    }

    (string text, bool isError) GetLabelText(string path) // path to the Data or Map
    {
        // Reports the net space change on the drive holding path. An empty or relative path has no
        // matching drive root and yields "Drive not found". It is an error only when the net
        // requirement exceeds free space, for example 500 MB needed with 200 MB free.
        long requiredSpace = 0;
        string? driveName = string.Empty;

        try
        {
            driveName = Path.GetPathRoot(path)?.ToUpperInvariant();
            var drives = DriveInfo.GetDrives();
            // Drive names are compared upper-cased on both sides.
            var selectedDrive = drives.FirstOrDefault(dr => dr.Name.ToUpperInvariant() == driveName);
            if (selectedDrive is null)
                return ("Drive not found", true);

            // CalcRequiredSpace totals every drive, so the data and map paths on one drive get the
            // same figure. A drive absent from the result leaves requiredSpace at 0.
            if (CalcRequiredSpace().TryGetValue(selectedDrive.Name.ToUpperInvariant(), out requiredSpace))
            {
                if (selectedDrive.AvailableFreeSpace < requiredSpace)
                    return ($"{MiscUtils.Util.FormatDataSize((ulong)requiredSpace, false)} of free space is required on drive {driveName?.Replace(":\\", string.Empty)}", true);
            }
        }
        catch (UnauthorizedAccessException)
        {
            return ("Access denied", true);
        }
        catch (DriveNotFoundException)
        {
            return ("Drive not found", true);
        }
        catch (IOException)
        {
            return ("I/O error", true);
        }
        catch
        {
            // This includes exceptions that CalcRequiredSpace lets escape.
            return ("Unknown error", true);
        }

        // For example "C:\" becomes "C".
        driveName = driveName?.Replace(":\\", string.Empty);
        // A negative net, meaning more installed bytes are removed than added, is reported as
        // space freed.
        if (requiredSpace > 0)
            return ($"{MiscUtils.Util.FormatDataSize((ulong)requiredSpace, false)} of free space is required on drive {driveName}", false);
        else if (requiredSpace < 0)
            return ($"Approximately {MiscUtils.Util.FormatDataSize((ulong)(-requiredSpace), false)} of disk space will be freed on drive {driveName}", false);
        else
            return ($"No additional disk space is required on drive {driveName}", false);
    }

    /// <summary>
    /// Computes the required space for each drive
    /// </summary>
    /// <returns>Dictionary: drive => bytes</returns>
    IDictionary<string, long> CalcRequiredSpace()
    {
        // Net bytes per drive root for the current selection; the result may be negative.
        var retval = new Dictionary<string, long>();

        // Compressed size per dataset part. Duplicate dataset and summary level pairs make
        // ToDictionary throw, which GetLabelText reports as "Unknown error".
        var expectedParts = ver.datasets
            .SelectMany(ds => ds.parts.Select(p => (ds.name, part: p)))
            .ToDictionary(t => GetDataKey(t.name, t.part.summaryLevel), t => t.part.compressedSize);

        void Add(string drive, long size)
        {
            // Accumulates signed sizes per drive, starting at 0 for a new drive.
            retval[drive] = size + (retval.TryGetValue(drive, out var n) ? n : 0);
        }

        long GetSize(string file)
        {
            // Any failure to read the size counts as 0 bytes.
            try { return new FileInfo(file)?.Length ?? 0; }
            catch { return 0; }
        }

        // get target drives
        var dataDrive = Path.GetPathRoot((Program.registrySettings.GetPath(ver.key) ?? DataPath).ToUpperInvariant()) ?? throw new Exception();
        var mapDrive = Path.GetPathRoot(MapPath.ToUpperInvariant()) ?? throw new Exception();

        foreach (var (data, dataInst, mapInst) in NodeDataCollection)
        {
            try
            {
                // Any node that fails is skipped, but whatever it had already added stays in the
                // totals.
                var partKey = GetDataKey(data.dataset.name, data.sl.id);

                if (dataInst)
                    Add(dataDrive, expectedParts[partKey]);

                // Installed bytes are always subtracted, so a kept part nets zero: 100 added and
                // 100 installed give 0, while an unchecked installed part gives -100.
                Add(dataDrive, installedParts.TryGetValue(data.Key, out var n) ? -n : 0);

                if (mapInst)
                    Add(mapDrive, Program.schema.SummaryLevels[data.sl.id].boundariesFile?.fileSize ?? 0);

                // Number of other installed products that use this summary level.
                var nsum = GetNumberOfProductsUsingTheFile(data.sl.id);
                var path = Program.registrySettings.GetPath(data.sl.id);
                // An existing map file is subtracted when it will be rewritten, or when no other
                // product needs it and it may be removed. A rewritten 40 MB map thus nets 0.
                if (path is not null && File.Exists(path) && (mapInst || nsum == 0))
                    Add(Path.GetPathRoot(path.ToUpperInvariant()) ?? throw new Exception(), -GetSize(path));
            }
            catch
            {
                // do nothing for now
            }
        }

        return retval;
    }

    /// <summary>
    /// Excludes the current product by key.
    /// </summary>
    private int GetNumberOfProductsUsingTheFile(string slId) => installedProducts.Where(v => v.key != ver.key && ProductHelper.GetSummaryLevels(v).Contains(slId)).Count();

    /// <summary>
    /// One per dataset part. Whether another product shares the boundary file is computed once,
    /// when OnLoad creates it.
    /// </summary>
    private record NodeData(Lanvedor.Reports.Core.DatasetSummary dataset, SummaryLevelInformation sl, bool isBoundaryFileUsedByOtherProduct)
    {
        public string Key => $"{dataset.name}!!{sl.id}";
    }

    internal bool IsInstallMode { get; }
    internal string DataPath => txDataFiles.Text;
    internal string MapPath => txMapFiles.Text;

    /// <summary>
    /// Runs after the nodes exist. If no node matches, the focus is set to null.
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);

        if (intendedDatasetName is not null && intendedSummaryLevel is not null)
        {
            // Focus on the node corresponding to the parameters
            tlSumLevels.FocusedNode = tlSumLevels.Nodes.Cast<TreeListNode>().FirstOrDefault(n =>
            {
                return ((NodeData)n.Tag).dataset.name == intendedDatasetName && ((NodeData)n.Tag).sl.id == intendedSummaryLevel;
            });
        }
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        // With a single dataset the Dataset column would repeat one value on every row.
        if (ver.datasets.Length == 1)
            treeListColumn5.Visible = false;

        // Builds one node record per part of every dataset, in dataset order.
        var list = ver.datasets.SelectMany(ss => ss.parts.Select(p => new NodeData(ss, Program.schema.SummaryLevels[p.summaryLevel], GetNumberOfProductsUsingTheFile(p.summaryLevel) > 0))).ToList();

        // old Installed Path
        var oldPath = Program.registrySettings.GetPath(ver.key);
        if (oldPath is not null)
        {
            RacArchive2? oldRac = null;
            try
            {
                // If the archive can't be opened, installedParts stays empty and nothing counts as
                // installed.
                oldRac = RacFile2.OpenRead(oldPath, 1000);
            }
            catch
            {
                /// do nothing
            }

            if (oldRac is not null)
            {
                // Sums the compressed size of the archive entries that belong to each node's
                // dataset and summary level.
                installedParts = list.ToDictionary(data => data.Key, data => oldRac.Entries
                .FilterEntries(data.dataset.name, data.sl.id, c => c.Name)
                .Sum(f => f.CompressedSize));
                oldRac.Dispose();
            }
        }

        tlSumLevels.BeginUpdate();

        foreach (var data in list)
        {
            var isDefaultLevel = data.sl.id == data.dataset.defaultSummaryLevel;
            // The node named by the constructor arguments starts with both Data and Map checked.
            var isFocused = intendedDatasetName is not null && intendedSummaryLevel is not null
                && data.dataset.name == intendedDatasetName && data.sl.id == intendedSummaryLevel;

            // Create each node with checkboxes
            tlSumLevels.Nodes.Add([
                data.dataset.name,
                    data.sl.key,
                    data.sl.name,
                    isDefaultLevel | isFocused || (installedParts.TryGetValue(data.Key, out var size) ? size : 0) > 0,
                    (isDefaultLevel && IsInstallMode) || isFocused || File.Exists(Program.registrySettings.GetPath(data.sl.id))
            ]).Tag = data;

            // The caption shows the part's compressed size next to the box.
            var dataEditor = new RepositoryItemCheckEdit()
            {
                Caption = MiscUtils.Util.FormatDataSize((ulong)data.dataset.parts.Single(part => part.summaryLevel == data.sl.id).compressedSize, false),
                GlyphAlignment = DevExpress.Utils.HorzAlignment.Near,
            };
            // Dictionary.Add throws if the same dataset and summary level appear twice.
            editors.Add(data.dataset.name + "_" + data.sl.id + "_data", dataEditor);

            RepositoryItemCheckEdit? mapEditor = null;

            if (data.sl.boundariesFile is not null)
            {
                mapEditor = new RepositoryItemCheckEdit()
                {
                    Caption = MiscUtils.Util.FormatDataSize((ulong)data.sl.boundariesFile.fileSize, false),
                    GlyphAlignment = DevExpress.Utils.HorzAlignment.Near,
                };
                editors.Add(data.dataset.name + "_" + data.sl.id + "_map", mapEditor);
            }

            // Together with ToggleData this keeps the default level's data always selected.
            if (isDefaultLevel) // setting the default summary level data as non-editable and always checked
                dataEditor.ReadOnly = true;
        }

        // Editors must be registered with the tree before OnCustomNodeCellEdit can hand them out.
        tlSumLevels.RepositoryItems.AddRange(editors.Values.ToArray());
        tlSumLevels.EndUpdate();

        // Create intallation profiles
        CreateInstallationProfiles(list);

        suppressUpdateFlag = true;
        // In change mode the data folder is the folder of the existing archive.
        txDataFiles.Text = IsInstallMode ? Program.registrySettings.DataFilesLocation : Path.GetDirectoryName(Program.registrySettings.GetPath(ver.key))!;
        txMapFiles.Text = Program.registrySettings.MapFilesLocation;
        suppressUpdateFlag = false;

        // On install, checking Recommended runs OnInstallationTypeClick and replaces the initial
        // checks. In change mode the radio instead follows the installed selection.
        if (IsInstallMode)
            chkTypeRec.Checked = true;
        else
            // verify the current installation profile name
            UpdateInstallationProfile();

        UpdateButtonState();

        // The header editor and header handlers are attached last, so header drawing and clicks
        // only start on a fully built tree.
        checkEdit = (RepositoryItemCheckEdit)tlSumLevels.RepositoryItems.Add("CheckEdit");
        checkEdit.AllowGrayed = true;
        tlSumLevels.MouseUp += OnTreeListMouseUp;
        tlSumLevels.CustomDrawColumnHeader += OnCustomDrawColumnHeader;
    }

    private void CreateInstallationProfiles(List<NodeData> list)
    {
        // Minimal means the default levels only, Recommended adds the listed keys, and Full is
        // every node.
        minKeys.AddRange(list.Where(data => data.sl.id == data.dataset.defaultSummaryLevel).Select(d => d.Key));
        recKeys.AddRange(list.Where(data => data.sl.id == data.dataset.defaultSummaryLevel || data.sl.key.IsOneOf(RECOMMENDED_SUMMARY_LEVELS)).Select(d => d.Key));
        fullKeys.AddRange(list.Select(d => d.Key));
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
        switch (keyData)
        {
            case Keys.Enter:
                // Enter closes only when Install is enabled; otherwise it falls through to the
                // base handling.
                if (OnInstall())
                    return true;
                break;

            case Keys.Escape:
                DialogResult = DialogResult.Cancel;
                Close();
                return true;
        }

        return base.ProcessDialogKey(keyData);
    }

    /// <summary>
    /// One data task for the product: it reuses the existing archive path or else writes
    /// DataPath\{key}.rac, with a subtask per node carrying its Data flag.
    /// </summary>
    internal InstallBatch CreateInstallBatch() => new(
        [
            new InstallDataTask(ver.key,
                 Program.registrySettings.GetPath(ver.key) ?? Path.Combine(DataPath, ver.key + ".rac"),
                 [.. tlSumLevels.Nodes.Select(n => ((NodeData)n.Tag).Transform(data => new InstallDataSubtask(data.dataset.name, data.sl.id, (bool)n[COLIDX_DATA])))]
            )
        ],
        [.. NodeDataCollection.GroupBy(t => t.data.sl.id)
            .Select(t =>
            {
                var id = t.Key;
                var oldPath = Program.registrySettings.GetPath(t.Key);

                var oldFile = oldPath?.Transform(path =>
                {
                    if (!File.Exists(path))
                        return null;

                    return path;
                });
                // With no existing file, the target is the map folder plus the upper-cased id and
                // ".rac".
                oldFile = oldFile ?? Path.Combine(MapPath, t.Key.ToUpperInvariant() + ".rac");

                var updateFile = t.Any(c => c.mapInst);

                return new InstallMapTask(id, oldFile, updateFile);
            })
            // As on uninstall, a map that another installed version uses is not removed.
            .Where(task => task.install || GetNumberOfProductsUsingTheFile(task.summaryLevelId) == 0)]
    );

    private IEnumerable<(NodeData data, bool dataInst, bool mapInst)> NodeDataCollection
    {
        // Re-reads the tree on every enumeration, so it always reflects the current cell values.
        get { return tlSumLevels.Nodes.Select(n => ((NodeData)n.Tag, (bool)n[COLIDX_DATA], (bool)n[COLIDX_MAP])); }
    }

    private void UpdateButtonState()
    {
        if (suppressUpdateFlag)
            return;

        // Both labels are recomputed whenever a path or a selection changes.
        var (dataLabelText, dataLabelIsError) = GetLabelText(DataPath);
        var (mapLabelText, mapLabelIsError) = GetLabelText(MapPath);

        lbDataDriveError.Text = dataLabelText;
        lbDataDriveError.ForeColor = dataLabelIsError ? Color.Red : ForeColor;
        lbMapDriveError.Text = mapLabelText;
        lbMapDriveError.ForeColor = mapLabelIsError ? Color.Red : ForeColor;

        // Paths on the same drive produce identical text, so the second label is hidden instead of
        // repeated.
        lbMapDriveError.Visible = lbMapDriveError.Text != lbDataDriveError.Text;

        // Install is enabled only when neither drive shows an error.
        btnInstall.Enabled = !dataLabelIsError && !mapLabelIsError;
    }

    /// <summary>
    /// The guard keeps the radio's CheckedChanged from reapplying a profile over the user's edits.
    /// </summary>
    private void UpdateInstallationProfile()
    {
        if (suppressEvents)
            return;
        suppressEvents = true;
        UpdateInstallationProfileInternal();
        suppressEvents = false;
    }

    private void UpdateInstallationProfileInternal()
    {
        var keys = tlSumLevels.Nodes.Cast<TreeListNode>().Where(n => (bool)n[COLIDX_DATA]).Select(n => ((NodeData)n.Tag).Key).ToHashSet();

        // Recommended is tested first, so it wins when sets coincide: a product whose only part is
        // its default level makes all three sets equal and shows Recommended.
        if (recKeys.SetEquals(keys))
        {
            chkTypeRec.Checked = true; return;
        }
        else if (minKeys.SetEquals(keys))
        {
            chkTypeMin.Checked = true; return;
        }
        else if (fullKeys.SetEquals(keys))
        {
            chkTypeFull.Checked = true; return;
        }
        else
            chkTypeCustom.Checked = true;
    }

    public bool CreateStartMenuShortcut => chkLinkMenu.Checked;

    public bool CreateDesktopShortcut => chkLinkDesktop.Checked;

    /// <summary>
    /// Draws the standard header with its caption shifted 22 px right, then a 12x12 tri-state box:
    /// checked when all are checked, unchecked when none are, grayed otherwise.
    /// </summary>
    private void OnCustomDrawColumnHeader(object? sender, CustomDrawColumnHeaderEventArgs e)
    {
        if (checkEdit is not null && e.Column is not null)
        {
            // Check if the column header needs a checkbox
            if (e.Column.AbsoluteIndex == COLIDX_DATA || e.Column.AbsoluteIndex == COLIDX_MAP)
            {
                // Draw the checkbox in the header
                var rect = new Rectangle(e.Bounds.Left + 3, e.Bounds.Top + 3, 12, 12);

                var info = e.Info;
                info.CaptionRect = new Rectangle(new Point(info.Bounds.Left + 22, info.CaptionRect.Top), info.CaptionRect.Size);
                e.Painter.DrawObject(info);
                if (e.Column.AbsoluteIndex == COLIDX_DATA)
                    DrawCheckBox(e.Cache, checkEdit, rect,
                        GetAreAllDataChecked() ? true : (GetAreNoDataChecked() ? false : null));
                else if (e.Column.AbsoluteIndex == COLIDX_MAP)
                    DrawCheckBox(e.Cache, checkEdit, rect,
                        GetAreAllPossibleMapsChecked() ? true : (GetAreNoMapsCheked() ? false : null));

                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// Draws a header checkbox; null draws it grayed (mixed).
    /// </summary>
    private static void DrawCheckBox(DevExpress.Utils.Drawing.GraphicsCache cache, RepositoryItemCheckEdit edit, Rectangle rect, bool? isChecked)
        => ControlPaint.DrawCheckBox(cache.Graphics, rect, isChecked switch { true => ButtonState.Checked, false => ButtonState.Normal, null => ButtonState.Checked | ButtonState.Inactive });

    /// <summary>
    /// Hit-tests the same 12x12 rectangle that OnCustomDrawColumnHeader draws. A click inside it
    /// toggles the column without going through OnCellValueChanging, so the refresh and updates are
    /// repeated here.
    /// </summary>
    private void OnTreeListMouseUp(object? sender, MouseEventArgs e)
    {
        // Check if the click is on the header checkbox
        var p = new Point(e.X, e.Y);
        var hitInfo = tlSumLevels.CalcHitInfo(p);

        if (hitInfo.Column is not null)
        {
            if (hitInfo.Column.AbsoluteIndex == COLIDX_DATA || hitInfo.Column.AbsoluteIndex == COLIDX_MAP)
            {
                var columnInfo = tlSumLevels.ViewInfo.ColumnsInfo[hitInfo.Column];
                var headerRect = new Rectangle(columnInfo.Bounds.Left + 3, columnInfo.Bounds.Top + 3, 12, 12);
                if (headerRect.Contains(p))
                {
                    if (hitInfo.Column.AbsoluteIndex == COLIDX_DATA)
                        ToggleData();
                    else
                        ToggleMaps();

                    tlSumLevels.Refresh();
                    UpdateInstallationProfile();
                    UpdateButtonState();
                }
            }
        }
    }
}
