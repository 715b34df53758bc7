/*
 * Runs the launcher's jobs end to end through MainForm's private handlers, which Call invokes by
 * name. Each test first sets up what it needs: an Install of a product, a server revision, or a
 * rewritten archive. It then queues the modal windows it expects on a Dialogs script, fires the
 * handler, and checks the shared Program.registrySettings, the files on disk and the launcher's
 * product rows. Order matters in these tests: the setup install comes before the launcher whose
 * rows are read, and Wait comes before any message is checked. Every test body runs inside Ui.Run.
 */
using System.IO.Compression;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using Lanvedor.Compression.Rac;
using Lanvedor.Reports;
using Lanvedor.Reports.Forms;
using welveren.Controls;
using welveren.Forms;
using Xunit;

namespace welveren.Tests.Launcher;

/// <summary>
/// The launcher's jobs against the stand-in server, through MainForm's own handlers. Help (a
/// browser) is not tested here.
/// </summary>
public class LauncherJobsTests(ServerFixture fixture) : LauncherTest(fixture)
{
    /// <summary>
    /// Returns the path registered for a product or map key, or null when nothing is registered;
    /// the uninstall test uses that null as proof that the registration was removed.
    /// </summary>
    private static string? PathOf(string key) => Program.registrySettings.GetPath(key);

    /// <summary>
    /// Counts the entries that FilterEntries keeps for "SAMPLE" at one summary level, so a count
    /// above zero shows that part is present in the data archive. The archive is disposed before
    /// returning, so the file is not held open when a later step overwrites or deletes it.
    /// </summary>
    private static int Parts(string archive, string summaryLevel)
    {
        using var rac = RacFile2.OpenRead(archive);
        return rac.Entries.FilterEntries("SAMPLE", summaryLevel, e => e.Name).Count();
    }

    /// <summary>
    /// Ticks the profile check box named by the caller and presses Install, the same two steps a
    /// user takes in the install dialog.
    /// </summary>
    private static void Choose(InstallationDetailsForm form, string profile)
    {
        Control<CheckEdit>(form, profile).Checked = true;
        Control<SimpleButton>(form, "btnInstall").PerformClick();
    }

    [Fact]
    public void ProductListShowsTheStatusesAllOrInstalledOnly() => Ui.Run(() =>
    {
        using var main = OpenLauncher();
        // Registers the 2020 key to a file that does not exist, then refreshes the version info so
        // the row reads "File not found" while the unregistered demo row has an empty status.
        Program.registrySettings.SetPath("SAMPLE2020", Path.Combine(dir, "gone.rac"));
        Program.ActualizeVersionInfo();
        Assert.Equal([("Sample Data & Maps", "2020", "File not found", true), ("Sample Data & Maps", "2020 Demo", "", true)], Rows(main));
        Call(main, "OnViewInstalled", null, null);
        Assert.True(Program.registrySettings.ViewInstalledOnly);
        // In the installed-only view the fourth item turns false only for the demo row, so a
        // registered path counts as installed even when its file is missing; the view of all sets
        // both back to true.
        Assert.Equal([true, false], Rows(main).Select(r => r.Item4));
        Call(main, "OnViewAll", null, null);
        Assert.Equal([true, true], Rows(main).Select(r => r.Item4));
    });

    [Fact]
    public void InstallDownloadsTheArchiveAndMapsOfTheProfileIntoNewFoldersAndASecondVersionKeepsThem() => Ui.Run(() =>
    {
        using var main = OpenLauncher();
        // The script follows the order the windows appear in: first the install details form,
        // where the folders are typed and a profile is chosen, then a message box whose text ends
        // up in Messages.
        using var dialogs = new Dialogs().Then<InstallationDetailsForm>(f =>
        {
            // Folders that do not exist yet, as typed in the dialog.
            Control<ButtonEdit>(f, "txDataFiles").Text = Path.Combine(dir, "New", "Data");
            Control<ButtonEdit>(f, "txMapFiles").Text = Path.Combine(dir, "New", "Map");
            Choose(f, "chkTypeFull");
        }).ThenMessage();
        Call(main, "DoInstall", Ver("SAMPLE2020"));
        dialogs.Wait();
        Assert.Equal(["Installation complete."], dialogs.Messages);
        // The data archive is named after the key and placed in the typed data folder, which the
        // install had to create.
        Assert.Equal(Path.Combine(dir, "New", "Data", "SAMPLE2020.rac"), PathOf("SAMPLE2020"));
        // The Full profile puts both the ST and CO parts into the single data archive, and it
        // writes one map archive per level into the map folder, registered under the level's id.
        Assert.True(Parts(PathOf("SAMPLE2020")!, "ST") > 0 && Parts(PathOf("SAMPLE2020")!, "CO") > 0);
        Assert.True(File.Exists(Path.Combine(dir, "New", "Map", "ST.rac")) && File.Exists(Path.Combine(dir, "New", "Map", "CO.rac")));
        Assert.Equal(Path.Combine(dir, "New", "Map", "CO.rac"), PathOf("CO"));
        Assert.Equal("Up-to-date", Rows(main)[0].Item3);
        // The Minimal profile of another version leaves out the States map, which the first still uses.
        Install("SAMPLE2020_DEMO", "chkTypeMin");
        // After the demo's Minimal install the ST map keeps both its registration and its file,
        // because the 2020 product still needs it.
        Assert.Equal(Path.Combine(dir, "New", "Map", "ST.rac"), PathOf("ST"));
        Assert.True(File.Exists(PathOf("ST")));
    });

    [Theory]
    [InlineData("chkTypeFull", "chkTypeMin", false)]
    [InlineData("chkTypeMin", "chkTypeFull", false)]
    [InlineData("chkTypeMin", "chkTypeMin", true)]
    public void ChangeAddsOrRemovesAPartWithItsMapOrRepairsAnInvalidFile(string from, string to, bool invalid) => Ui.Run(() =>
    {
        Install("SAMPLE2020", from);
        if (invalid)
            File.WriteAllText(PathOf("SAMPLE2020")!, "not an archive");
        using var main = OpenLauncher();
        using var dialogs = new Dialogs().Then<InstallationDetailsForm>(f => Choose(f, to)).ThenMessage();
        Call(main, "DoInstall", Ver("SAMPLE2020"));
        dialogs.Wait();
        Assert.Equal(["Installation complete."], dialogs.Messages);
        // The ST part in the archive and the ST map in the default Map folder both follow the
        // target profile, while the CO part is present in every case.
        bool added = to == "chkTypeFull";
        Assert.Equal(added, Parts(PathOf("SAMPLE2020")!, "ST") > 0);
        Assert.True(Parts(PathOf("SAMPLE2020")!, "CO") > 0);
        Assert.Equal(added, PathOf("ST") != null && File.Exists(Path.Combine(dir, "Map", "ST.rac")));
        Assert.Equal("Up-to-date", Rows(main)[0].Item3);
    });

    [Theory]
    [InlineData("DoUpdate")]
    [InlineData("OnMenuUpdateAll")]
    public void UpdateBringsAnObsoleteProductUpToDate(string handler) => Ui.Run(() =>
    {
        Install("SAMPLE2020", "chkTypeFull");
        // Raising the server revision after the install makes the installed archive older than
        // what the server offers, so once the version info is refreshed the row reads "Obsolete".
        server.Revision = 1;
        using var main = OpenLauncher();
        Program.ActualizeVersionInfo();
        Assert.Equal("Obsolete", Rows(main)[0].Item3);
        using var dialogs = new Dialogs().ThenMessage();
        // DoUpdate takes the product version. The menu handler takes an event's sender and
        // arguments, both passed as null here. Both routes end in the same completion message.
        Call(main, handler, handler == "DoUpdate" ? [Ver("SAMPLE2020")] : [null, null]);
        dialogs.Wait();
        Assert.Equal(["Installation complete."], dialogs.Messages);
        Assert.Equal("Up-to-date", Rows(main)[0].Item3);
    });

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void UninstallKeepsOnlyTheMapsAnotherInstalledProductUses(bool otherInstalled) => Ui.Run(() =>
    {
        // Both products use the Minimal profile, which holds only the CO map, so CO is the map
        // they share.
        Install("SAMPLE2020", "chkTypeMin");
        if (otherInstalled)
            Install("SAMPLE2020_DEMO", "chkTypeMin");
        var data = PathOf("SAMPLE2020")!;
        var map = PathOf("CO")!;
        using var main = OpenLauncher();
        using var dialogs = new Dialogs().ThenMessage();
        Call(main, "DoUninstall", Ver("SAMPLE2020"));
        dialogs.Wait();
        Assert.Equal(["The product was uninstalled"], dialogs.Messages);
        Assert.False(File.Exists(data));
        Assert.Null(PathOf("SAMPLE2020"));
        // The CO map survives only when the demo product is still installed. Otherwise its file is
        // deleted, its registration is removed, or both.
        Assert.Equal(otherInstalled, File.Exists(map) && PathOf("CO") == map);
        // After uninstall the status cell is empty, the same as for a product that was never
        // installed.
        Assert.Equal("", Rows(main)[0].Item3);
    });

    [Theory]
    [InlineData("SAMPLE2020", false, true)]
    [InlineData("SAMPLE2020_DEMO", true, false)]
    public void RunOpensTheInstalledProductInTheViewerADemoVersionInDemoMode(string key, bool demo, bool fromLauncher) => Ui.Run(() =>
    {
        Install(key, "chkTypeFull");
        // From the launcher's right pane, with the Quick Tour showing; else from a shortcut (the key as argument).
        Program.registrySettings.SuppressGettingStarted = !fromLauncher;
        using var main = fromLauncher ? OpenLauncher() : null;
        using var dialogs = fromLauncher ? new Dialogs().Then<QuickTourForm>(f => f.Close()) : new Dialogs();
        var form = fromLauncher ? null : Program.Start([key]);
        if (main != null)
            Call(main, "OnRun", null, Ver(key));
        // OnRun returns no form, so in the launcher case the viewer is read from RequestHost.
        form ??= RequestHost.Instance.Form;
        try
        {
            dialogs.Wait();
            // Running a product from the launcher disposes the launcher. When no launcher was
            // opened, the ?? makes this check pass.
            Assert.True(main?.IsDisposed ?? true);
            Assert.IsType<DefaultForm>(form);
            Assert.Same(form, RequestHost.Instance.Form);
            Assert.Equal(key, RequestHost.Instance.Manifest.versionKey);
            Assert.Equal(demo, RequestHost.Instance.IsDemoMode);
        }
        finally
        {
            // The viewer is closed in finally, so a failed assertion does not leave it open on the
            // UI thread.
            form?.Close();
        }
    });

    [Fact]
    public void AttachRegistersADownloadedArchive() => Ui.Run(() =>
    {
        var path = Path.Combine(dir, "downloaded.rac");
        // Fetches an archive for SAMPLE2020 with a CO filter straight from the server through
        // Program.GetResponse, and saves it to a file that the launcher has never registered.
        using (var response = Program.GetResponse("https://downloads.example/data/?key=SAMPLE2020&filter=SAMPLE!!CO"))
        using (var file = File.Create(path))
            response.Content.ReadAsStreamAsync().Result.CopyTo(file);
        using var main = OpenLauncher();
        // AttachFile registers the file under SAMPLE2020, and FillProductList rebuilds the rows so
        // that the new status is shown.
        Program.AttachFile(path);
        Field<MainFormLeftPane>(main, "leftPane").FillProductList();
        Assert.Equal(path, PathOf("SAMPLE2020"));
        Assert.Equal("Up-to-date", Rows(main)[0].Item3);
    });

    [Fact]
    public void ADemoArchiveUnderAKeyTheServerDoesNotListOpensInDemoMode() => Ui.Run(() =>
    {
        Install("SAMPLE2020_DEMO", "chkTypeFull");
        var path = Path.Combine(dir, "attached.rac");
        File.Copy(PathOf("SAMPLE2020_DEMO")!, path);
        // A zip entry cannot be edited in place, so the manifest is read, deleted and written
        // again as a new entry, with the demo key swapped for one the server does not list.
        using (var zip = ZipFile.Open(path, ZipArchiveMode.Update))
        {
            var entry = zip.GetEntry("manifest.json")!;
            string manifest;
            using (var reader = new StreamReader(entry.Open()))
                manifest = reader.ReadToEnd();
            entry.Delete();
            using var writer = new StreamWriter(zip.CreateEntry("manifest.json").Open());
            writer.Write(manifest.Replace("\"SAMPLE2020_DEMO\"", "\"SAMPLE2019\""));
        }
        Program.registrySettings.SuppressGettingStarted = true;
        Program.AttachFile(path);
        // The check runs twice, first on the cached version info and then after a reload from the
        // server. In both cases the archive's own manifest must still decide demo mode.
        foreach (var reload in new[] { false, true })
        {
            if (reload)
                Program.ActualizeVersionInfo();   // the server's schema does not know the key
            var form = Program.LaunchProduct("SAMPLE2019")!;
            try
            {
                Ui.Pump();
                Assert.Equal("SAMPLE2019", RequestHost.Instance.Manifest.versionKey);
                using var dialogs = new Dialogs().ThenMessage();
                // In demo mode export is refused with a message, and that refusal is how this test
                // detects demo mode.
                Call(form, "OnExport", null, null);
                dialogs.Wait();
                Assert.Equal(["Export is not allowed in the Demo mode."], dialogs.Messages);
            }
            finally
            {
                form.Close();
            }
        }
    });

    [Fact]
    public void LogInRefusesAWrongPasswordAndLogOutForgetsTheUser() => Ui.Run(() =>
    {
        // Collects every name the Login event reports; a log out reports null.
        var logins = new List<string?>();
        EventHandler<string?> onLogin = (_, name) => logins.Add(name);
        // Fills the form's first two text boxes in order, user then password, and clicks its
        // accept button.
        static void Answer(QueryCredentialsForm f, string user, string password)
        {
            var boxes = f.Controls.OfType<TextBox>().ToArray();
            (boxes[0].Text, boxes[1].Text) = (user, password);
            f.AcceptButton.PerformClick();
        }
        Program.Login += onLogin;
        try
        {
            // Three prompts are scripted in order: a wrong password, the right one, and an empty
            // user name, which is used later by the menu click.
            using var dialogs = new Dialogs().Then<QueryCredentialsForm>(f => Answer(f, "demo", "wrong")).Then<QueryCredentialsForm>(f => Answer(f, "demo", "demo"))
                .Then<QueryCredentialsForm>(f => Answer(f, "", "demo"));
            // The refused login throws UnauthorizedAccessException, leaves an error text on the
            // form and stores no user. The next reload then logs in as demo.
            Assert.Throws<UnauthorizedAccessException>(Program.ReloadVersionInfo);
            Assert.NotEmpty(QueryCredentialsForm.ErrorMessage);
            Assert.Null(Program.registrySettings.UserName);
            Program.ReloadVersionInfo();
            Assert.Equal("demo", Program.registrySettings.UserName);
            Program.ActualizeVersionInfo();
            Program.LogOut();
            // The ?? expression is null only when both the user name and the hash are null.
            Assert.Null(Program.registrySettings.UserName ?? Program.registrySettings.Hash);
            Assert.Null(Program.ReadStatus());
            // Login fired once with the name and once with null, and the failed attempt raised
            // nothing.
            Assert.Equal(["demo", null], logins);
            // Clicking the user name asks again; an empty name stays logged out.
            using var main = OpenLauncher();
            Call(main, "OnMenuLogin", null, null);
            dialogs.Wait();
            // An empty name at the prompt stores neither a user nor a hash, raises Login with
            // null, and resets the menu caption to "Log In".
            Assert.Null(Program.registrySettings.UserName ?? Program.registrySettings.Hash);
            Assert.Null(logins.Last());
            Assert.Equal("Log In", Field<BarButtonItem>(main, "menuLogin").Caption);
        }
        finally
        {
            Program.Login -= onLogin;
        }
    });

    [Theory]
    [InlineData("9.0.0.0", true)]
    [InlineData(null, false)]
    public void CheckForUpdatesOffersTheUpdaterOnlyToAnExpiredVersion(string? current, bool expired) => Ui.Run(() =>
    {
        // In the expired case the server reports 9.0.0.0. In the other case it reports the running
        // assembly's own version, which counts as current, so no offer is shown.
        server.CurrentVersion = current ?? typeof(Program).Assembly.GetName().Version!.ToString();
        using var main = OpenLauncher();
        // Only the expired case expects a message, and it answers the update offer with "No".
        using var dialogs = expired ? new Dialogs().ThenMessage("No") : new Dialogs();
        Call(main, "CheckForUpdatesUI");
        dialogs.Wait();
        Assert.Equal(expired, Program.IsVersionExpired());
        Assert.Equal(expired, dialogs.Messages.Any(m => m.StartsWith("A new software version is available")));
    });

    [Fact]
    public void NewsOpensOnceByItselfAndItsButtonSelectsTheProduct() => Ui.Run(() =>
    {
        // Setting LatestNews to 0 makes every news item count as unseen, so the news form opens by
        // itself when the launcher starts.
        Program.registrySettings.LatestNews = 0;
        string[] items = [];
        using var dialogs = new Dialogs().Then<NewsForm>(f =>
        {
            items = f.Controls.OfType<ListBox>().Single().Items.Cast<object>().Select(i => i.ToString()).ToArray();
            // The action button selects, in the launcher's left pane, the product named by the
            // first item.
            Control<SimpleButton>(f, "btnAction").PerformClick();
        });
        using var main = OpenLauncher();
        dialogs.Wait();
        Assert.Equal(3, items.Length);
        Assert.EndsWith("Sample Data & Maps 2020 is available", items[0]);
        Assert.EndsWith("Welcome to TorneRen Data & Maps", items[1]);
        Assert.Equal("Welcome to the TorneRen Library", items[2]);
        Assert.Equal("SAMPLE2020", Field<MainFormLeftPane>(main, "leftPane").GetSelectedProduct().key);
        // Showing the news stores the first item's date as the latest one seen. The second launch
        // is therefore checked against an empty script.
        Assert.Equal(Program.News.First().Date, Program.registrySettings.LatestNews);
        using var none = new Dialogs();
        using (OpenLauncher())
            none.Wait();
    });

    [Fact]
    public void OptionsShowAndStoreTheFoldersAndTheAutoCheck() => Ui.Run(() =>
    {
        string[] shown = [];
        using var main = OpenLauncher();
        using var dialogs = new Dialogs().Then<ProgramOptionsForm>(f =>
        {
            // The first two button edits are the data folder and the map folder, in that order.
            // They must show the defaults under dir before the new folders are typed.
            var boxes = f.Controls.OfType<ButtonEdit>().ToArray();
            shown = [boxes[0].Text, boxes[1].Text];
            (boxes[0].Text, boxes[1].Text) = (Path.Combine(dir, "D2"), Path.Combine(dir, "M2"));
            f.Controls.OfType<CheckEdit>().Single().Checked = true;
            f.AcceptButton.PerformClick();
        });
        Call(main, "OnFileOptions", null, null);
        dialogs.Wait();
        Assert.Equal([Path.Combine(dir, "Data"), Path.Combine(dir, "Map")], shown);
        Assert.Equal(Path.Combine(dir, "D2"), Program.registrySettings.DataFilesLocation);
        Assert.Equal(Path.Combine(dir, "M2"), Program.registrySettings.MapFilesLocation);
        Assert.True(Program.registrySettings.AutoCheckForUpdates);
    });

    [Fact]
    public void TheSkinIsKeptForTheNextStartAndChangesAfterAViewerClosed() => Ui.Run(() =>
    {
        // Walks the main menu by item text, descending into each drop-down item's sub-items.
        // Single fails the test when a text is missing or appears twice.
        static ToolStripItem Menu(Form form, params string[] path)
        {
            ToolStripItem item = null!;
            foreach (var text in path)
                item = (item is ToolStripDropDownItem d ? d.DropDownItems : form.MainMenuStrip!.Items).Cast<ToolStripItem>().Single(i => i.Text == text);
            return item;
        }
        Install("SAMPLE2020", "chkTypeMin");
        (Program.registrySettings.SkinName, Program.registrySettings.PaletteName) = ("Bezier", "Dark");
        Program.registrySettings.SuppressGettingStarted = true;
        try
        {
            // Starting and closing a viewer first matters for the last check: afterwards, no
            // handler on StyleChanged may belong to a disposed control.
            Program.Start(["SAMPLE2020"])!.Close();
            Assert.Equal(("Bezier", "Dark"), (UserLookAndFeel.Default.SkinName, UserLookAndFeel.Default.ActiveSvgPaletteName));
            using var main = OpenLauncher();
            Menu(main, "&View", "&Skin", "Skin", "WXI").PerformClick();
            Menu(main, "&View", "&Skin", "Palette", "Light").PerformClick();
            Assert.Equal(("WXI", "Light"), (Program.registrySettings.SkinName, Program.registrySettings.PaletteName));
            // StyleChanged is not public, so its delegate is read by reflection to inspect its
            // invocation list.
            var handlers = (Delegate)typeof(UserLookAndFeel).GetField("StyleChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(UserLookAndFeel.Default)!;
            Assert.DoesNotContain(handlers.GetInvocationList(), h => h.Target is Control { IsDisposed: true });
        }
        finally
        {
            // The global skin is reset in finally, so later tests start with the same look.
            UserLookAndFeel.Default.SetSkinStyle("Basic", "Default");
        }
    });

    [Fact]
    public void TheViewersIntentOpensTheInstallDialogOnTheMissingPart() => Ui.Run(() =>
    {
        object?[] focused = [];
        using var dialogs = new Dialogs().Then<InstallationDetailsForm>(f =>
        {
            var node = Control<TreeList>(f, "tlSumLevels").FocusedNode!;
            // Cells 0, 2, 3 and 4 of the focused tree node are kept, to show the dialog opened on
            // the ST level that the intent named.
            focused = [node[0], node[2], node[3], node[4]];
            // Closing the dialog without Install installs nothing, so the key stays unregistered.
            f.Close();
        });
        using var main = OpenLauncher(new MainForm(new MainForm.Intent("SAMPLE2020", "SAMPLE", "ST")));
        dialogs.Wait();
        Assert.Equal(["SAMPLE", "States", true, true], focused);
        Assert.Equal("SAMPLE2020", Field<MainFormLeftPane>(main, "leftPane").GetSelectedProduct().key);
        Assert.Null(PathOf("SAMPLE2020"));
    });
}
