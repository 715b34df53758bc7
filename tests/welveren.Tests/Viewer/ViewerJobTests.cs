/*
 * Runs the viewer's jobs end to end on one DefaultForm held by the ViewerProduct fixture: tests
 * call the form's and panes' non-public handlers by name, answer each modal dialog those handlers
 * open, and read results from the host and from the data pane's grid. Control work goes through
 * product.Ui, and product.Idle is called after each change before results are read. The form and
 * host are shared across the collection, so the constructor undoes what earlier tests changed, and
 * tests that swap global state, such as the demo product, put it back in a finally block.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using ClusterAnalysis;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using welveren.Controls;
using welveren.DataManagement;
using welveren.Tasks;
using Xunit;
using static welveren.Tests.Viewer.ViewerProduct;

namespace welveren.Tests.Viewer;

/// <summary>
/// The viewer's jobs as a user runs them: the sample product (two states, six counties) opened from the stand-in
/// server in the real DefaultForm, driven through the form's and the panes' handlers. Each test starts from the
/// counties, the default counts, all areas selected and the last period.
/// </summary>
[Collection("Viewer product")]
public class ViewerJobTests
{
    private readonly ViewerProduct product;
    private DefaultForm Form => product.Form;
    private DefaultRequestHost Host => product.Host;

    /// <summary>
    /// xUnit creates a new instance of this class for each test while the fixture stays the same,
    /// so this reset runs before every test.
    /// </summary>
    public ViewerJobTests(ViewerProduct product)
    {
        this.product = product;
        product.Ui(() =>
        {
            // Switches back to the CO level only when an earlier test left another level selected.
            if (Host.TableSource.sl != "CO")
                Host.SetTableSource(null, "CO", null, null);
            // ToList takes a snapshot, so the loop does not enumerate the variables it is
            // deleting.
            foreach (var v in Host.GetCalculatedVariables().ToList())
                Host.DeleteCalculatedVariable(v);
            Host.SelectDefaultCounts(false);
            Host.SelectAllGeographies();
            // Index 2 is 2020, the third of the periods 2018, 2019 and 2020 that the details
            // export lists.
            Host.SelectedTimeSeries = 2;
            Host.RemoveAllAddresses();
        });
        product.Idle();
    }

    /// <summary>
    /// Pane looks up a named member of the form through Get, so private panes and bar items are
    /// reached by their field names.
    /// </summary>
    private T Pane<T>(string name) => Get<T>(Form, name);

    /// <summary>
    /// The event args a bar item click passes to its handler, with no link attached.
    /// </summary>
    private static ItemClickEventArgs Click(BarItem item) => new(item, null);

    /// <summary>
    /// Calls the named handler on o with o as sender, as though the named bar item had been
    /// clicked.
    /// </summary>
    private void Run(object o, string handler, string item) => product.Call(o, handler, o, Click(Get<BarItem>(o, item)));

    /// <summary>
    /// The data pane's grid view; most assertions read rows and columns from it.
    /// </summary>
    private GridView Grid => Get<GridView>(Pane<DataPane>("dataPane"), "gridView1");

    /// <summary>
    /// Display text rather than raw values, so numbers come with the grid's formatting, such as
    /// "12,804".
    /// </summary>
    private string[] Column(string field)
        => product.Ui(() => Enumerable.Range(0, Grid.RowCount).Select(r => Grid.GetRowCellDisplayText(r, Grid.Columns.First(c => c.FieldName == field))).ToArray());

    /// <summary>
    /// Hidden columns have a negative visible index; the rest are ordered as the user sees them.
    /// </summary>
    private string[] VisibleColumns() => product.Ui(() => Grid.Columns.Where(c => c.VisibleIndex >= 0).OrderBy(c => c.VisibleIndex).Select(c => c.FieldName).ToArray());

    /// <summary>
    /// Calls the tree's own ToggleNodeCheck, as a click on the node's check box would.
    /// </summary>
    private void Toggle(TreeList tree, TreeListNode node) => product.Call(tree, "ToggleNodeCheck", node);

    /// <summary>
    /// Flattens the tree depth first, each node before its children, so a search covers every
    /// level.
    /// </summary>
    private static IEnumerable<TreeListNode> Nodes(IEnumerable<TreeListNode> nodes) => nodes.SelectMany(n => Nodes(n.Nodes).Prepend(n));

    /// <summary>Builds a pane's context menu for the context and clicks the item whose caption starts with <paramref name="caption"/>.</summary>
    private void Menu(object[] context, Type source, string caption)
        => product.Ui(() =>
        {
            var menu = new DXPopupMenu(Form);
            ContextMenuHelper.PopulateMenu(menu, context, source);
            // Caption and RaiseClick are non-public on DXMenuItem, so reflection reads the
            // captions and clicks the item; First throws when no item starts with the caption,
            // which fails the test.
            var item = menu.Items.First(i => ((string)typeof(DXMenuItem).GetProperty("Caption", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(i)).StartsWith(caption));
            typeof(DXMenuItem).GetMethod("RaiseClick", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(item, null);
        });

    /// <summary>Types <paramref name="text"/> into the expression editor that <paramref name="open"/> shows; OK when the editor takes it.</summary>
    private bool Expression(Action open, string text)
    {
        bool ok = false;
        // Pressing Cancel when OK is disabled still closes the dialog, so a rejected expression
        // does not leave the test waiting on an open window.
        product.Modal(open, f =>
        {
            // A null text keeps what the editor opened with, as the Calculate Sum case needs.
            if (text != null)
                Get<Control>(f, "richEditControl1").Text = text;
            ok = Get<Control>(f, "btnOk").Enabled;
            Press(f, ok ? "OK" : "Cancel");
        });
        product.Idle();
        return ok;
    }

    /// <summary>Answers a file dialog with <paramref name="path"/>.</summary>
    private static void FileName(Form dialog, string path)
    {
        // The path goes into the dialog's editable combo box, and the Save or Open button is found
        // by its text with the & accelerator marker removed.
        Descendants(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
        Press(dialog, Descendants(dialog).OfType<IButtonControl>().Cast<Control>().First(b => b.Text.Replace("&", "") is "Save" or "Open").Text.Replace("&", ""));
    }

    /// <summary>Answers the save dialog that <paramref name="act"/> opens with <paramref name="name"/> in the product's folder and returns that path.</summary>
    private string Saved(string name, Action act)
    {
        var path = Path.Combine(product.Dir, name);
        // The old file is deleted first so a file from an earlier run cannot satisfy the checks.
        File.Delete(path);
        product.Modal(act, f => FileName(f, path));
        product.Idle();
        return path;
    }

    [Fact]
    public void Window_OpensWithItsPanesAndTheFunctionKeysResetLayoutAndCustomizationWork()
    {
        // Each entry pairs a toggle button with the dock panel it shows or hides.
        var panels = Pane<(BarButtonItem btn, DockPanel panel)[]>("uiElems");
        var shown = product.Ui(() => panels.Select(p => p.panel.Visibility).ToArray());
        // Every panel but Key Drivers starts with its button down.
        Assert.Equal(panels.Select(p => p.panel.Text != "Key Drivers"), product.Ui(() => panels.Select(p => p.btn.Down)));
        Assert.Same(Host, Get<DataPane>(Form, "dataPane").Host);
        // F3 hides the second panel and brings its button up; clicking the button then puts it
        // down again.
        product.Call(Form, "DefaultForm_KeyDown", Form, new KeyEventArgs(Keys.F3));
        Assert.Equal((false, DockVisibility.Hidden), product.Ui(() => (panels[1].btn.Down, panels[1].panel.Visibility)));
        product.Call(Form, "OnUIElemButtonClick", Form, Click(panels[1].btn));
        Assert.True(product.Ui(() => panels[1].btn.Down));
        // F5 is pressed before the layout reset, and the reset must bring every panel back to the
        // visibility recorded at the start.
        product.Call(Form, "DefaultForm_KeyDown", Form, new KeyEventArgs(Keys.F5));
        Run(Form, "OnResetLayout", "btnResetLayout");
        Assert.Equal(shown, product.Ui(() => panels.Select(p => p.panel.Visibility).ToArray()));
        // The customization dialog only has to open; it is closed at once.
        product.Modal(() => Run(Form, "OnCusomize", "btnCustomize"), f => f.Close());
    }

    [Fact]
    public void QuickTour_StepsAndCloses()
    {
        Form? tour = null;
        // The tour form is kept so it can be checked afterwards that Close hid it.
        product.Modal(() => Run(Form, "OnQuickTourClick", "btnQuickTour"), f =>
        {
            tour = f;
            Press(f, "Next >>");
            Press(f, "Close");
        });
        Assert.False(tour!.Visible);
    }

    [Fact]
    public void DataControl_ChangesSummaryLevelPeriodAndCoreView()
    {
        Assert.Equal(6, product.Ui(() => Grid.RowCount));
        // Choosing 2018 sets SelectedTimeSeries to 0, the first period, and POP then shows 2018
        // values.
        product.Ui(() => Pane<BarEditItem>("barComboTimeSeries").EditValue = "2018");
        Assert.Equal(0, Host.SelectedTimeSeries);
        Assert.Equal("12,450", Column("POP")[0]);
        // The level combo's items as text; Counties is indented while the simple view is off.
        string[] Levels() => product.Ui(() => Pane<DevExpress.XtraEditors.Repository.RepositoryItemComboBox>("repComboSumLevel").Items.Cast<object>().Select(i => i.ToString()!).ToArray());
        // The simple view holds the default level, Counties: the window opens with Core Geographies, and turned off
        // and on again at Counties it keeps Counties.
        Assert.Equal(true, product.Ui(() => Pane<BarEditItem>("barCheckView").EditValue));
        product.Ui(() => Pane<BarEditItem>("barCheckView").EditValue = false);
        Assert.Equal(["States", "    Counties"], Levels());
        product.Ui(() => Pane<BarEditItem>("barCheckView").EditValue = true);
        product.Idle();
        Assert.Equal(["States", "Counties"], Levels());
        Assert.Equal(("CO", "Counties"), (Host.TableSource.sl, product.Ui(() => Pane<BarEditItem>("barComboSumLevel").EditValue?.ToString())));
        var items = product.Ui(() => Pane<DevExpress.XtraEditors.Repository.RepositoryItemComboBox>("repComboSumLevel").Items.Cast<object>().ToArray());
        Assert.NotEmpty(Host.CountNodeMap);   // cached at Counties
        // Choosing States moves the table source to ST, which the counts map and the areas tree
        // must follow.
        product.Ui(() => Pane<BarEditItem>("barComboSumLevel").EditValue = items.First(i => i.ToString()!.Contains("States")));
        product.Idle();
        Assert.Equal("ST", Host.TableSource.sl);
        // The first count of the list and the map entry for its key are the same object, so the
        // map was rebuilt from the States counts rather than left from Counties.
        Assert.Same(Host.CountNodes[0], Host.CountNodeMap[Host.CountNodes[0].key]);   // the map follows the new level's counts
        Assert.Equal(["Northland", "Southland"], Column("NAME"));
        Assert.Equal(2, product.Ui(() => Get<TreeList>(Pane<GeoPane>("geoPane"), "tvGeos").Nodes.Count));
        product.Ui(() => Pane<BarEditItem>("barCheckView").EditValue = false);
        Assert.Equal(["States", "    Counties"], Levels());
        Assert.Equal("States", product.Ui(() => Pane<BarEditItem>("barComboSumLevel").EditValue?.ToString()));
        // The simple view is switched back on; the constructor returns the level to CO for the
        // next test.
        product.Ui(() => Pane<BarEditItem>("barCheckView").EditValue = true);
    }

    [Fact]
    public void SelectGeographies_FromTheAreasTreeTheMenusAndTheTable()
    {
        var tree = Get<TreeList>(Pane<GeoPane>("geoPane"), "tvGeos");
        var northland = product.Ui(() => tree.Nodes.First());
        // Unchecking Northland leaves 3, 4 and 5, so Northland holds counties 0, 1 and 2.
        Toggle(tree, northland);
        Assert.Equal([3, 4, 5], Host.SelectedGeographies);
        Assert.Equal(3, product.Ui(() => Grid.RowCount));
        // Checking Northland's second county adds index 1 and leaves Northland part checked.
        Toggle(tree, product.Ui(() => northland.Nodes.ElementAt(1)));
        Assert.Equal([1, 3, 4, 5], Host.SelectedGeographies);
        Assert.Equal(CheckState.Indeterminate, product.Ui(() => northland.CheckState));
        // Invert picks exactly the unselected 0 and 2.
        Run(Form, "OnInvertGeoSelection", "btnInvertSelectionGeos");
        Assert.Equal([0, 2], Host.SelectedGeographies);
        Run(Form, "OnSelectAllGeos", "btnSelectAllGeos");
        Assert.Equal(6, Host.SelectedGeographies.Count);
        // The filter "ir" leaves Birch and Fairview, counties 1 and 5, which the snapshot button
        // then makes the whole selection.
        product.Call(Grid, "SetAutoFilterText", Grid.Columns.First(c => c.FieldName == "NAME"), "ir");
        Assert.Equal(["Birch", "Fairview"], Column("NAME"));
        Assert.True(product.Ui(() => Pane<BarItem>("barButtonSetSelection").Enabled));
        Run(Form, "OnSnapshot", "barButtonSetSelection");
        Assert.Equal([1, 5], Host.SelectedGeographies);
        Run(Form, "OnDeselectAllGeos", "btnSelectNoneGeos");
        Assert.Empty(Host.SelectedGeographies);
    }

    [Fact]
    public void SelectCounts_FromTheCountsTreeItsFilterAndTheMenus()
    {
        var tree = Get<TreeList>(Pane<CountsPane>("countsPane"), "tvCounts");
        // P2 groups HH and MEDINC, and only MEDINC is in the default selection, so P2 starts part
        // checked.
        var p2 = product.Ui(() => Nodes(tree.Nodes).First(n => n.Tag is CountNodeInformation { key: "P2" }));
        Assert.Equal(CheckState.Indeterminate, product.Ui(() => p2.CheckState));
        // The first toggle unchecks the whole group, dropping MEDINC; the second checks both HH
        // and MEDINC.
        Toggle(tree, p2);
        Assert.Equal(["NAME", "POP", "POPM", "POPF"], VisibleColumns());
        Toggle(tree, p2);
        Assert.Equal(["NAME", "POP", "POPM", "POPF", "HH", "MEDINC"], VisibleColumns());
        // Filtering by "income" keeps the matching group P2 with all its counts, HH included, and
        // its parent PEOPLE.
        product.Ui(() => Get<CountsPane>(Form, "countsPane").Filter = "income");
        Assert.Equal(["PEOPLE: Population and households", "P2: Households and income", "HH: Households", "MEDINC: Median household income"],
            product.Ui(() => Nodes(tree.Nodes).Where(n => n.Visible).Select(n => n[0]!.ToString()).ToArray()));
        product.Ui(() => Get<CountsPane>(Form, "countsPane").Filter = "");
        Run(Form, "OnDeselectAllCounts", "barSelectNoneCounts");
        Assert.Empty(VisibleColumns());
        // Inverting an empty selection selects all nine counts.
        Run(Form, "OnInvertCountSelection", "barInvertSelection");
        Assert.Equal(9, VisibleColumns().Length);
        Run(Form, "OnDefaultCountSelection", "barDefaultSelection");
        Assert.Equal(["NAME", "POP", "POPM", "POPF", "MEDINC"], VisibleColumns());
    }

    [Fact]
    public void Table_ShowsTheSelectedPeriodFilterRowFindPanelSparklinesAndDictionaryTips()
    {
        // The last period shows each county's 2020 population, in county order.
        Assert.Equal(["12,804", "49,730", "8,688", "21,905", "97,950", "5,372"], Column("POP"));
        // The button is put down before its handler runs, as a click would do.
        product.Ui(() => Pane<BarButtonItem>("barButtonAutoFilterRow").Down = true);
        Run(Form, "OnAutoFilterRow", "barButtonAutoFilterRow");
        Assert.True(product.Ui(() => Grid.OptionsView.ShowAutoFilterRow));
        product.Ui(() => Pane<BarButtonItem>("barButtonShowFindPanel").Down = true);
        Run(Form, "OnShowFindPanel", "barButtonShowFindPanel");
        Assert.True(product.Ui(() => Grid.IsFindPanelVisible && Pane<BarItem>("barButtonFindPanelModeFind").Enabled));
        product.Call(Grid, "SetFindText", "ir");
        Assert.Equal(["Birch", "Fairview"], Column("NAME"));   // filters, as Filter Mode shows
        product.Call(Grid, "SetFindText", "");
        // The first toggle turns sparklines on, and the shown POP column gets one; the second
        // toggle turns them off.
        Run(Form, "OnToggleSparklinesItemClick", "menuToggleSparklines");
        Assert.True(Host.ShowSparklines);
        Assert.Equal(["POP"], Get<HashSet<string>>(Pane<DataPane>("dataPane"), "sparklines"));
        // The line style is stored as 1 in the registry settings.
        Run(Form, "OnSparklineStyleItemClick", "btnSparklineStyleLine");
        Assert.Equal(1, Program.registrySettings.SparklineStyle);
        Run(Form, "OnToggleSparklinesItemClick", "menuToggleSparklines");
        Assert.False(Host.ShowSparklines);
        // LANDUSE carries dictionary text, and the code R of the first row comes back with the
        // code in bold.
        Host.ApplyCountSelection(["LANDUSE"]);
        product.Idle();
        Assert.Equal("<b>R</b> Rural", Host.GetDataDictionaryText("LANDUSE", Column("LANDUSE")[0]));
        int zoomed = -1;
        EventHandler<int> onZoom = (_, g) => zoomed = g;
        Host.ZoomToGeoRequested += onZoom;
        var grid = Get<Control>(Pane<DataPane>("dataPane"), "gridControl1");
        // Scans 4,000 points on a 10 by 4 pixel grid covering 400 by 400 pixels for the first that
        // hits data row 1, so the double click lands on that row whatever the layout.
        var cell = product.Ui(() => Enumerable.Range(0, 4000).Select(i => new Point(i % 40 * 10, i / 40 * 4)).First(p => Grid.CalcHitInfo(p) is { InDataRow: true, RowHandle: 1 }));
        // A double click on a row raises ZoomToGeoRequested with that row's area index, 1 here.
        product.Call(Pane<DataPane>("dataPane"), "OnGridControlMouseDoubleClick", grid, new MouseEventArgs(MouseButtons.Left, 2, cell.X, cell.Y, 0));
        // The handler is detached before the assertion so it does not stay on the shared host if
        // the assertion fails.
        Host.ZoomToGeoRequested -= onZoom;
        Assert.Equal(1, zoomed);
    }

    [Fact]
    public void CalculatedColumns_AddEditRenameDeleteAndFromTheContextMenu()
    {
        // An unbalanced expression leaves OK disabled, so Expression returns false.
        Assert.False(Expression(() => Run(Form, "OnAddCalculatedColumn", "barButtonCalcCol"), "[POPM] / ("));
        // A new calculated column is named CALC0001 and added as the last visible column.
        Assert.True(Expression(() => Run(Form, "OnAddCalculatedColumn", "barButtonCalcCol"), "[POPM] * 100 / [POP]"));
        Assert.Equal("CALC0001", VisibleColumns().Last());
        Assert.Equal("49.593877", Column("CALC0001")[0]);   // 6,350 * 100 / 12,804, divided as real numbers
        var calc = (CalculatedVariable)Host.GetVariable("CALC0001");
        // The median of the six 2020 populations is (12,804 + 21,905) / 2 = 17,354.5, shown
        // rounded as 17,355.
        Assert.True(Expression(() => Menu([new List<IVariable> { calc }], typeof(DataPane), "Edit"), "Percentile([POP], 50)"));
        Assert.Equal("17,355", Column("CALC0001")[1]);
        // Rename opens a dialog whose first text box takes the new name.
        product.Modal(() => Menu([new List<IVariable> { Host.GetVariable("CALC0001") }], typeof(DataPane), "Rename"), f =>
        {
            Descendants(f).OfType<DevExpress.XtraEditors.TextEdit>().First().Text = "MEDIAN_POP";
            Press(f, "OK");
        });
        product.Idle();
        Assert.Equal("MEDIAN_POP", VisibleColumns().Last());
        Menu([new List<IVariable> { Host.GetVariable("MEDIAN_POP") }], typeof(DataPane), "Remove");
        Assert.DoesNotContain("MEDIAN_POP", VisibleColumns());
        // Calculate Sum opens the editor already filled in, and a null text accepts it as it is;
        // POPM plus POPF gives POP, 12,804 for the first row.
        Assert.True(Expression(() => Menu([new List<IVariable> { Host.GetVariable("POPM"), Host.GetVariable("POPF") }], typeof(DataPane), "Calculate Sum"), null!));
        Assert.Equal("12,804", Column(VisibleColumns().Last())[0]);
    }

    /// <summary>The rows of a DBF file, numbers as the invariant culture writes them.</summary>
    private static string[][] DbfRows(Stream stream)
    {
        // The first row is the column names and the rest are the records with numbers normalised
        // by Number.
        using var dbf = new DBase.DbfIn("t.dbf", stream);
        return [dbf.Columns(), .. dbf.Records().Select(r => r.Select(Number).ToArray())];
    }

    /// <summary>
    /// Parses with the current culture and writes back in the invariant form, so "49,730" becomes
    /// 49730; text that is not a number is returned unchanged.
    /// </summary>
    private static string Number(string text)
        => double.TryParse(text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out var d) ? d.ToString(System.Globalization.CultureInfo.InvariantCulture) : text;

    [Fact]
    public void Export_WritesCsvDbfAndShapefileOfTheShownRows()
    {
        Host.ApplyCountSelection(["NAME", "POP", "MEDINC"]);
        // Areas are chosen by key; Birch comes first, as the first table row shows.
        Host.ApplyGeoSelection(["01003", "02003"]);
        product.Idle();
        // The table as shown, and the same rows read back from each export.
        string[][] table = [VisibleColumns(), .. Enumerable.Range(0, 2).Select(r => VisibleColumns().Select(f => Number(Column(f)[r])).ToArray())];
        Assert.Equal(["Birch", "49730", "61750"], table[1]);
        // The same handler is answered with three file names, and each export is checked in the
        // format its extension names.
        var csv = Saved("rows.csv", () => Run(Form, "OnExport", "barButtonExport"));
        Assert.Equal(table, File.ReadAllLines(csv).Take(3).Select(l => l.Split(',').Select(Number).ToArray()));
        var dbf = Saved("rows.dbf", () => Run(Form, "OnExport", "barButtonExport"));
        // The low three bits of the first byte hold the dBASE version, 3 here.
        Assert.Equal(3, File.ReadAllBytes(dbf)[0] & 7);
        Assert.Equal(table, DbfRows(File.OpenRead(dbf)));
        var zip = Saved("rows.zip", () => Run(Form, "OnExport", "barButtonExport"));
        using var archive = System.IO.Compression.ZipFile.OpenRead(zip);
        // The zipped shapefile holds the attribute, projection, shape and index files and one text
        // file.
        Assert.Equal([".dbf", ".prj", ".shp", ".shx", ".txt"], archive.Entries.Select(e => Path.GetExtension(e.Name)).OrderBy(e => e));
        var shapeDbf = new MemoryStream();
        // The shapefile's attribute table must hold the same rows as the CSV and DBF exports.
        archive.Entries.Single(e => e.Name.EndsWith(".dbf")).Open().CopyTo(shapeDbf);
        shapeDbf.Position = 0;
        Assert.Equal(table, DbfRows(shapeDbf));
    }

    [Fact]
    public void SelectionFile_IsSavedAndRestored()
    {
        // BOTH is a calculated variable, so the saved file has to carry its expression.
        Host.AddCalculatedVariable("[POPM] + [POPF]", "BOTH");
        Host.ApplyCountSelection(["NAME", "BOTH"]);
        Host.ApplyGeoSelection(["01001", "02005"]);
        product.Idle();
        var sel = Saved("areas.sel", () => product.Call(Form, "OnSaveSelection", Form, Click(Pane<BarItem>("barButtonSaveSelection"))));
        // The counts line lists BOTH with its expression, and the areas line their keys.
        Assert.Equal(["COUNTS=NAME,BOTH=[POPM] + [POPF]", "GEOS=01001,02005"], File.ReadAllLines(sel));
        // Deleting BOTH and selecting every area first means the restored state can only come from
        // the file.
        product.Ui(() => Host.DeleteCalculatedVariable((CalculatedVariable)Host.GetVariable("BOTH")));
        Host.SelectAllGeographies();
        // Two dialogs follow in turn: the open dialog gets the path and the second is answered
        // Yes.
        product.Modal(() => product.Call(Form, "OnRestoreSelection", Form, Click(Pane<BarItem>("barButtonRestoreSelection"))), f => FileName(f, sel), f => Press(f, "Yes"));
        product.Idle();
        // Keys 01001 and 02005 are counties 0 and 5, and BOTH is back from its saved expression.
        Assert.Equal([0, 5], Host.SelectedGeographies);
        Assert.Equal(["NAME", "BOTH"], VisibleColumns());
    }

    private MapPane Map => Pane<MapPane>("mapPane");

    /// <summary>
    /// Waits up to about five seconds, in 50 ms steps, for the map layer to hold items, then
    /// returns them; the list may still be empty when the wait runs out.
    /// </summary>
    private DevExpress.XtraMap.MapItem[] MapItems()
    {
        for (int i = 0; i < 100 && product.Ui(() => Get<DevExpress.XtraMap.VectorItemsLayer>(Map, "vectorItemsLayer1").Data is not DevExpress.XtraMap.MapItemStorage { Items.Count: > 0 }); i++)
            Thread.Sleep(50);
        product.Idle();
        return product.Ui(() => ((DevExpress.XtraMap.MapItemStorage)Get<DevExpress.XtraMap.VectorItemsLayer>(Map, "vectorItemsLayer1").Data!).Items.ToArray());
    }

    private Color Fill(DevExpress.XtraMap.MapItem item)
    {
        // The event args are built through their non-public constructor with empty colours; the
        // pane's draw handler sets Fill, which is read back.
        var e = (DevExpress.XtraMap.DrawMapItemEventArgs)Activator.CreateInstance(typeof(DevExpress.XtraMap.DrawMapItemEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, [item, false, Color.Empty, Color.Empty, 1], null)!;
        product.Call(Map, "OnMapControlDrawMapItem", Map, e);
        return e.Fill;
    }

    /// <summary>Presses the left button on the map at a point given by longitude and latitude, moves to another and releases it.</summary>
    private void Drag(double lon1, double lat1, double lon2, double lat2)
    {
        var map = Get<Control>(Map, "mapControl");
        // CoordPointToScreenPoint is non-public and takes latitude first, so At passes lat before
        // lon.
        Point At(double lon, double lat) => Point.Round((PointF)typeof(DevExpress.XtraMap.MapControl).GetMethod("CoordPointToScreenPoint", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(map, [lat, lon])!);
        var (a, b) = product.Ui(() => (At(lon1, lat1), At(lon2, lat2)));
        // Press, move and release at the same point count as a click; at different points they
        // draw a rectangle in rectangle mode.
        product.Call(map, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, a.X, a.Y, 0));
        product.Call(map, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, b.X, b.Y, 0));
        product.Call(map, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, b.X, b.Y, 0));
        product.Idle();
    }

    [Fact]
    public void Map_DrawsSelectsByClickRectangleAndCoordinatesAndShowsAThematicMap()
    {
        // One drawn item for each of the six counties; other map items have other tags.
        Assert.Equal(6, MapItems().Count(i => i.Tag is Spatial.Geography));
        Host.SelectGeographies(1, 1, false);
        product.Idle();
        // Sorting by the integer at the start of each geography's Data gives the same order on
        // every call, so fills can be compared item by item.
        var items = MapItems().Where(i => i.Tag is Spatial.Geography).OrderBy(i => BitConverter.ToInt32(((Spatial.Geography)i.Tag!).Data(), 0)).ToArray();
        Assert.NotEqual(Fill(items[0]), Fill(items[1]));
        Drag(-98.0, 41.0, -98.0, 41.0); // a click on Birch
        // After the click six areas are selected and Birch, index 1, has the focus.
        Assert.Equal((6, 1), (Host.SelectedGeographies.Count, Host.FocusedGeography));
        product.Ui(() => Map.Mode = WelveRenMapControl.MapMode.RectangularSelection);
        // The rectangle from (-99.9, 41.9) to (-97.4, 38.1) replaces the selection with counties
        // 0, 1, 3 and 4.
        Drag(-99.9, 41.9, -97.4, 38.1);
        Assert.Equal([0, 1, 3, 4], Host.SelectedGeographies);
        // Ctrl+Shift+B opens the coordinate pane; its two corners are set and Replace selects
        // counties 0, 1 and 2.
        product.Call(Form, "DefaultForm_KeyDown", Form, new KeyEventArgs(Keys.Control | Keys.Shift | Keys.B));
        var rect = Get<GeoSelectRectPane>(Map, "geoSelectRectPane");
        product.Ui(() => { rect.SetLatLon(42, -100, false); rect.SetLatLon(40, -95, true); });
        product.Call(rect, "OnReplaceButtonClick", rect, EventArgs.Empty);
        product.Idle();
        Assert.Equal([0, 1, 2], Host.SelectedGeographies);
        Host.SelectAllGeographies();
        // The thematic map is drawn after a delay, so the test waits and lets the UI settle twice
        // before reading fills.
        Menu([new List<IVariable> { Host.GetVariable("POP") }], typeof(DataPane), "Show Thematic Map");
        product.Idle();
        Thread.Sleep(300);
        product.Idle();
        Assert.Equal(WelveRenMapControl.MapMode.ThematicMap, product.Ui(() => Map.Mode));
        items = MapItems().Where(i => i.Tag is Spatial.Geography).OrderBy(i => BitConverter.ToInt32(((Spatial.Geography)i.Tag!).Data(), 0)).ToArray();
        // Counties 1 and 5 get different fills while 0 and 5 share one, so 0 and 5 fall in the
        // same range.
        Assert.NotEqual(Fill(items[1]), Fill(items[5]));
        Assert.Equal(Fill(items[0]), Fill(items[5]));
        var thematic = Get<ThematicMapPane>(Map, "thematicMapPane");
        int changes = 0;
        EventHandler onChange = (_, _) => changes++;
        product.Ui(() => thematic.ThematicMapOptionsChanged += onChange);
        // Setting the slider to 3 raises ThematicMapOptionsChanged once.
        product.Ui(() => Get<DevExpress.XtraEditors.TrackBarControl>(thematic, "tbRanges").Value = 3);
        product.Ui(() => thematic.ThematicMapOptionsChanged -= onChange);
        Assert.Equal(1, changes);   // the Ranges slider alone redraws the map
    }

    [Fact]
    public void FindAddress_AddsAMarkerThatCanBeRemovedAndCleared()
    {
        product.Modal(() => Run(Form, "OnFindAddressItemClick", "btnFindAddress"), f =>
        {
            Descendants(f).OfType<DevExpress.XtraEditors.TextEdit>().First().Text = "100 Main Street Aspen";
            Press(f, "OK");
        });
        // The address lookup finishes after the dialog closes, so the test waits up to about five
        // seconds for it to reach Host.Addresses.
        for (int i = 0; i < 100 && Host.Addresses.Count == 0; i++)
            Thread.Sleep(50);
        product.Idle();
        Assert.Equal(["100 Main St, Aspen, Northland"], Host.Addresses.Keys);
        var pin = MapItems().OfType<DevExpress.XtraMap.MapPushpin>().Single();
        // Removing the pin through the map's context menu also removes its address from the host.
        Menu([pin], typeof(MapPane), "Remove");
        Assert.Empty(Host.Addresses);
        Host.AddAddress("1 Courthouse Sq, Birch, Northland", 41.05, -98.0);
        // Clear Markers removes every pin, including one added from coordinates.
        Run(Form, "OnRemoveMarkers", "btnClearMarkers");
        product.Idle();
        Assert.Empty(MapItems().OfType<DevExpress.XtraMap.MapPushpin>());
    }

    [Fact]
    public void DetailsAndSummary_ShowAndExportTheFocusedAreaAndTheStatistics()
    {
        // Focusing Birch fills the details pane; its export has one column for each of the three
        // periods.
        Host.FocusedGeography = 1;
        product.Idle();
        var details = Saved("details.csv", () => Run(Pane<GeoDetailsPane>("geoDetailsPane"), "OnExport", "btnExport"));
        var lines = File.ReadAllLines(details);
        Assert.Equal("Count,Description,Weight By,2018,2019,2020", lines[0]);
        // Each period holds Birch's formatted value, quoted because of the thousands comma.
        Assert.Contains("POP,Total population,,\"48,210\",\"48,905\",\"49,730\"", lines);
        var detailsTree = Get<TreeList>(Pane<GeoDetailsPane>("geoDetailsPane"), "treeList");
        // Focusing a variable row in the details tree sets the host's focused variable to that
        // count's id.
        product.Ui(() => detailsTree.FocusedNode = Nodes(detailsTree.Nodes).First(n => n.Tag is LibraryVariable { PropertyName: "MEDINC" }));
        Assert.Equal(Host.CountMap["MEDINC"].id, Host.FocusedVariable);   // a variable row focuses its count
        var summary = Saved("summary.csv", () => Run(Pane<SummaryPane>("summaryPane"), "OnExport", "btnExport"));
        lines = File.ReadAllLines(summary);
        // The columns are total, mean, median, minimum and maximum: 196,449 over six counties
        // gives 32,741.50, and the median (12,804 + 21,905) / 2 gives 17,354.50.
        Assert.Contains("POP,Total population,196449,32741.50,17354.50,5372,97950", lines);
        Assert.Contains("MEDINC,Median household income,,62412.87,53200.00,44600,68400", lines); // the average weighted by HH
        // Elmwood, county 4, is deselected and then selected and focused in one step, and the
        // details export must follow it.
        product.Ui(() => Host.SelectGeographies(4, 4, false));
        product.Idle();
        product.Ui(() => { Host.SelectGeographies(4, 4, true); Host.FocusedGeography = 4; });   // as a click on an unselected area of the map
        product.Idle();
        Assert.Contains("NAME,Geography name,,Elmwood,Elmwood,Elmwood", File.ReadAllLines(Saved("details.csv", () => Run(Pane<GeoDetailsPane>("geoDetailsPane"), "OnExport", "btnExport"))));
    }

    [Theory]
    [InlineData(0, 0.940939)] // Pearson
    [InlineData(1, 0.942857)] // Spearman: 1 - 6 * 2 / 210, Aspen and Dover swap ranks
    [InlineData(2, 0.866667)] // Kendall tau-a: (14 - 1) / 15
    [InlineData(3, 0.866667)] // tau-b, no ties
    [InlineData(4, 0.866667)] // tau-c: 2 * 13 / (36 * 5 / 6)
    public void Correlations_FillTheMatrixAndTheScatterPlot(int coefficient, double expected)
    {
        // The InlineData number is cast to the pane's coefficient type, in the order the case
        // comments name.
        var type = (CalculateCorrelationMatrixTask.CoefficientType)coefficient;
        var pane = Pane<CorrelationsPane>("correlationsPane1");
        Menu([new List<IVariable> { Host.GetVariable("POP"), Host.GetVariable("MEDINC") }], typeof(DataPane), "Add 2 Variables to Correlation");
        product.Ui(() => Get<BarEditItem>(pane, "cbCoefficient").EditValue = type);
        Run(pane, "OnRefresh", "btnRefresh");
        product.Idle();
        // ds and its values are private, so they are read by name; the matrix must be symmetric.
        var values = Get<double?[,]>(Get<object>(pane, "ds"), "values");
        Assert.Equal(expected, values[0, 1]!.Value, 6);
        Assert.Equal(values[0, 1], values[1, 0]);
    }

    [Theory]
    [InlineData(true, 2)]
    [InlineData(false, 3)]
    [InlineData(true, -1)] // automatic: elbow
    [InlineData(false, -3)] // silhouette
    public void Clustering_PutsCLUSTER_IDInTheTable(bool means, int k)
    {
        var algorithm = means ? Clustering.ClusteringAlgorithm.KMeans : Clustering.ClusteringAlgorithm.KMedians;
        var pane = Pane<ClusteringPane>("clusteringPane1");
        Menu([new List<IVariable> { Host.GetVariable("POP"), Host.GetVariable("MEDINC") }], typeof(DataPane), "Add 2 Variables to Clustering");
        product.Ui(() =>
        {
            Get<BarEditItem>(pane, "cbAlgoritm").EditValue = algorithm;
            // A negative count asks for an automatic choice, -1 and -3 being the two methods the
            // case comments name.
            Get<BarEditItem>(pane, "cbNumClusters").EditValue = new Clustering.NumberOfClusters(k);
        });
        Run(pane, "OnRunClustering", "btnRun");
        product.Idle();
        Assert.Contains("CLUSTER_ID", VisibleColumns());
        // Cluster ids are put in order of county name so positions 4 and 5 name the same counties
        // in every run.
        var ids = Column("NAME").Zip(Column("CLUSTER_ID"), (name, id) => (name, id)).OrderBy(p => p.name).Select(p => p.id).ToArray();
        Assert.NotEqual(ids[4], ids[5]); // the biggest and the smallest county
        // A fixed k must give exactly k clusters; an automatic choice may give from 2 to 5.
        Assert.InRange(ids.Distinct().Count(), k > 0 ? k : 2, k > 0 ? k : 5);
    }

    [Fact]
    public void LookAlikes_FromAnAreasContextMenuScoreTheAreas()
    {
        product.Modal(() => Menu([new List<int> { 1 }], typeof(DataPane), "Find Look-Alikes for 'Birch'"), f =>
        {
            var tokens = Get<DevExpress.XtraEditors.TokenEdit>(f, "teVariables");
            foreach (var v in new[] { Host.GetVariable("POP"), Host.GetVariable("MEDINC") })
            {
                tokens.Properties.Tokens.Add(new DevExpress.XtraEditors.TokenEditToken(v.PropertyName, v));
                tokens.SelectItem(v);
            }
            var results = Get<object>(f, "seResults");
            // seResults' Value is set through reflection to 2, the number of look-alikes asked
            // for.
            results.GetType().GetProperty("Value")!.SetValue(results, 2m);
            Press(f, "Find");
        });
        product.Idle();
        Assert.Contains("SIM_SCORE", VisibleColumns());
        // Only the source row and its two look-alikes remain, in the order of the SIM_SCORE
        // column.
        Assert.Equal(["Birch", "Dover", "Aspen"], Column("NAME")); // the source and the two nearest, most similar first
    }

    [Fact]
    public void KeyDrivers_BuildsAModelItsReportAndItsColumns()
    {
        var pane = Pane<KeyDriversPane>("keyDriversPane1");
        product.Modal(() => Run(pane, "OnSetupModel", "btnSetupModel"), f =>
        {
            // HH is the target and POP and POPF the drivers.
            Get<DevExpress.XtraEditors.BaseEdit>(f, "pcTargetVariable").EditValue = Host.GetVariable("HH");
            var tokens = Get<DevExpress.XtraEditors.TokenEdit>(f, "tokenEdit1");
            foreach (var driver in new[] { "POP", "POPF" })
            {
                tokens.Properties.Tokens.Add(new DevExpress.XtraEditors.TokenEditToken(driver));
                tokens.SelectItem(driver);
            }
            // ShowPopup is non-public, so reflection opens the popup to read where its list
            // starts.
            typeof(DevExpress.XtraEditors.TokenEdit).GetMethod("ShowPopup", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(tokens, null);
            var popupTop = tokens.Properties.CustomDropDownControl!.Top;
            tokens.ClosePopup();
            Assert.Equal(0, popupTop);   // the variables popup shows its first row
            Press(f, "Create Model");
        });
        product.Idle();
        var webView = Get<Control>(Get<object>(pane, "modelReportControl1"), "webView21");
        Assert.Contains("Key Drivers for <code>HH</code>", Get<string>(webView, "DocumentHtml"));
        Assert.Contains("(p-value: < 0.001)", product.Ui(() => Get<TextBox>(webView, "view").Text));   // '<' and a space is text
        Run(pane, "OnAddAllColumns", "btnAddAllColumns");
        product.Idle();
        // The three added columns follow the five default ones, with prefixes PRD, RSD and STDR.
        Assert.Equal(["PRD", "RSD", "STDR"], VisibleColumns().Skip(5).Select(c => c.Split('_')[0]));
        Assert.All(Column(VisibleColumns()[5]), v => Assert.NotEmpty(v));
        var standardized = Column(VisibleColumns()[7]).Select(double.Parse).ToArray();
        // The population standard deviation, the square root of the mean square less the squared
        // mean, must come to 1 for the standardized residuals.
        Assert.Equal(1, Math.Sqrt(standardized.Average(v => v * v) - Math.Pow(standardized.Average(), 2)), 3);   // residuals over their own spread
    }

    [Fact]
    public void Charts_ShowTheSunburstWithDrillDownAndTimeSeriesDiagrams()
    {
        var pane = Pane<ChartPane>("chartPane");
        var widgets = Get<DevExpress.XtraBars.Docking2010.Views.Widget.WidgetView>(pane, "widgetView1");
        product.Ui(() => Get<DevExpress.XtraEditors.CheckedListBoxControl>(pane, "clb").SetItemChecked(0, true));
        Host.FocusedGeography = 1;
        product.Idle();
        // Checking the first chart item makes one sunburst for the focused area; Birch's values
        // are 49,730 and 19,880.
        var sunburst = product.Ui(() => widgets.Documents.Select(d => d.Control).OfType<SunburstChart>().Single());
        var storage = Get<DevExpress.XtraTreeMap.SunburstItemStorage>(sunburst, "dataSource");
        Assert.Equal([49730.0, 19880.0], product.Ui(() => storage.Items.Select(i => i.Value)));
        // Expanding the first slice opens a detailed view that must survive a change of focused
        // area.
        product.Call(sunburst, "Expand", storage.Items[0]);
        Assert.NotNull(Get<object>(sunburst, "detailedView"));
        Host.FocusedGeography = 2;
        product.Idle();
        Assert.NotSame(storage, Get<DevExpress.XtraTreeMap.SunburstControl>(sunburst, "sunburstControl").DataAdapter);   // still drilled down
        product.Modal(() => Run(pane, "OnAddTsDiagram", "btnAddTsDiagram"), f =>
        {
            var tree = Get<TreeList>(f, "tvCounts");
            Toggle(tree, Nodes(tree.Nodes).First(n => n.Tag is CountInformation { key: "POP" }));
            Press(f, "OK");
        });
        product.Idle();
        Assert.Single(product.Ui(() => widgets.Documents.Select(d => d.Control).OfType<TimeSeriesDiagram>()));
        // Dragging the POP count onto the pane is accepted as a copy, and dropping it adds a
        // second time series diagram.
        var drag = new DataObject(new[] { Host.CountMap["POP"] });
        var e = new DragEventArgs(drag, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
        product.Call(pane, "ChartPane_DragOver", pane, e);
        Assert.Equal(DragDropEffects.Copy, e.Effect);
        product.Call(pane, "ChartPane_DragDrop", pane, e);
        product.Idle();
        Assert.Equal(2, product.Ui(() => widgets.Documents.Select(d => d.Control).OfType<TimeSeriesDiagram>().Count()));
        // Unchecks the sunburst and hides every diagram so the shared pane starts empty next time.
        product.Ui(() => Get<DevExpress.XtraEditors.CheckedListBoxControl>(pane, "clb").SetItemChecked(0, false));
        Run(pane, "OnHideAll", "btnSelectNone");
    }

    /// <summary>
    /// Reports 40 percent with the text "Counting", then waits until cancelled; each instance gets
    /// its own type id.
    /// </summary>
    private sealed class SlowTask : BackgroundTasks.Abstractions.BackgroundTaskBase<object>
    {
        public override Guid TypeId { get; } = Guid.NewGuid();

        public override async Task<object> ExecuteAsync(IProgress<BackgroundTasks.Models.TaskProgressReport> progress, CancellationToken ct)
        {
            progress.Report(new(40, "Counting"));
            await Task.Delay(-1, ct);
            return null!;
        }
    }

    [Fact]
    public void StatusBar_ShowsTheRunningTaskItsProgressAndCancel()
    {
        BarItem Item(string name) => Pane<BarItem>(name);
        (BarItemVisibility, BarItemVisibility, BarItemVisibility) State() => product.Ui(() => (Item("statusText").Visibility, Item("barProgress").Visibility, Item("barButtonCancel").Visibility));
        var idle = State();
        // When idle, statusText is shown and neither the progress bar nor Cancel is shown at run
        // time.
        Assert.Equal((BarItemVisibility.OnlyInRuntime, false, false), (idle.Item1, idle.Item2 != BarItemVisibility.OnlyInCustomizing && idle.Item2 != BarItemVisibility.Never, idle.Item3 != BarItemVisibility.OnlyInCustomizing && idle.Item3 != BarItemVisibility.Never));
        // Runs as a global task; the sleep and DoEvents give the progress report time to reach the
        // status bar.
        product.Ui(() => Host.TaskManager.RunTask(new SlowTask(), new BackgroundTasks.TaskRunOptions { IsGlobal = true }));
        Thread.Sleep(300);
        product.Ui(() => Application.DoEvents());
        Assert.Equal((BarItemVisibility.Never, BarItemVisibility.OnlyInRuntime, BarItemVisibility.OnlyInRuntime), State());
        // The progress message becomes the task caption and its percentage the bar's value.
        Assert.Equal(("Counting", (object)40.0), product.Ui(() => (Item("taskName").Caption, Pane<BarEditItem>("barProgress").EditValue)));
        bool ProgressShown() => product.Ui(() => Descendants(Form).OfType<StatusStrip>().Single().Items.OfType<ToolStripControlHost>().Single(h => h.Control.Controls.OfType<ProgressBar>().Any()).Control.Visible);
        Assert.True(ProgressShown());
        // Cancel stops the task, the status text comes back and the progress bar is hidden.
        Run(Form, "OnButtonExportCancel", "barButtonCancel");
        product.Idle();
        Assert.Equal(BarItemVisibility.OnlyInRuntime, State().Item1);
        Assert.Equal(BarItemVisibility.Never, State().Item2);
        Assert.False(ProgressShown());   // the status strip hides the bar's control too
    }

    [Fact]
    public void DemoProduct_RefusesExportAndOffersTheLauncherForAPartNotInstalled()
    {
        // LaunchProduct replaces RequestHost.Instance with the demo host, so the shared host is
        // kept to be put back at the end.
        var host = Host;
        DefaultForm demo = null!;
        try
        {
            demo = product.Ui(() => (DefaultForm)Program.LaunchProduct("SAMPLE2020_DEMO")!);
            product.Idle();
            var demoHost = (DefaultRequestHost)RequestHost.Instance;
            Assert.True(demoHost.IsDemoMode);
            Assert.False(demoHost.IsDatasetPartInstalled("SAMPLE", "ST"));
            string? message = null;
            // Export in demo mode shows a message instead of a save dialog.
            product.Modal(() => product.Call(demo, "OnExport", demo, Click(Get<BarItem>(demo, "barButtonExport"))), f =>
            {
                message = Launcher.Dialogs.MessageText(f);
                Press(f, "OK");
            });
            Assert.Equal("Export is not allowed in the Demo mode.", message);
            var statesLevel = product.Ui(() => Get<DevExpress.XtraEditors.Repository.RepositoryItemComboBox>(demo, "repComboSumLevel").Items.Cast<object>().First(i => i.ToString()!.Contains("States")));
            // The Changing args are built through their non-public constructor with the States
            // item as the new value, so the handler can refuse the change by setting Cancel.
            var changing = (DevExpress.XtraEditors.Controls.ChangingEventArgs)Activator.CreateInstance(typeof(DevExpress.XtraEditors.Controls.ChangingEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, [statesLevel], null)!;
            product.Modal(() =>
            {
                // DoEvents, the pause and DoEvents again give the handler's question time to open
                // inside the modal action.
                product.Call(demo, "OnRepComboSumLevelEditValueChanging", demo, changing);
                Application.DoEvents();
                Thread.Sleep(200);
                Application.DoEvents();
            }, f =>
            {
                message = Launcher.Dialogs.MessageText(f);
                Press(f, "No");
            });
            Assert.True(changing.Cancel);
            Assert.Equal("The requested part of the product is not installed. Do you want to install it now?", message);
        }
        finally
        {
            // Closes the demo window and puts the shared host back, so later tests run against the
            // sample product.
            if (demo != null)
                product.Ui(() => demo.Close());
            typeof(RequestHost).GetProperty("Instance")!.SetValue(null, host);
        }
    }
}
