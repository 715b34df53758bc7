/*
 * Checks the two rules that the launcher's jobs rest on: the status a product gets from its
 * registration, its file and the server's revision, and the data and map tasks that an install
 * profile produces. Status and Batch come from the shared base class.
 */
using Xunit;

namespace welveren.Tests.Launcher;

/// <summary>
/// The rules the launcher's jobs rest on: a product's status and the install batch of a profile.
/// Uninstall keeping a shared map is in <see cref="LauncherJobsTests"/>.
/// </summary>
public class LauncherRulesTests(ServerFixture fixture) : LauncherTest(fixture)
{
    /// <summary>
    /// Each state is built by the steps below: no path, a path to no file, a path to a text file,
    /// an install, or an install followed by a revision bump and a refresh.
    /// </summary>
    [Theory]
    [InlineData(null, "NotInstalled")]
    [InlineData("missing", "Missing")]
    [InlineData("corrupt", "BadFile")]
    [InlineData("installed", "UpToDate")]
    [InlineData("revised", "Obsolete")]
    public void StatusOfAProduct(string? state, string expected)
    {
        var file = Path.Combine(dir, "file.rac");
        if (state == "corrupt")
            File.WriteAllText(file, "not an archive");
        if (state is "missing" or "corrupt")
            Program.registrySettings.SetPath("SAMPLE2020", file);
        if (state is "installed" or "revised")
            Ui.Run(() => Install("SAMPLE2020", "chkTypeMin"));
        if (state == "revised")
        {
            server.Revision = 1;
            Program.ActualizeVersionInfo();
        }
        Assert.Equal(expected, Status("SAMPLE2020").ToString());
    }

    [Theory]
    [InlineData("chkTypeMin", "CO")]
    [InlineData("chkTypeRec", "CO ST")]
    [InlineData("chkTypeFull", "CO ST")]
    public void TheInstallBatchHoldsThePartsAndMapsOfTheProfile(string profile, string levels) => Ui.Run(() =>
    {
        // Every profile yields exactly one data task, for the 2020 archive in the default Data
        // folder. Its chosen subtasks match the chosen map tasks: chkTypeMin gives CO, while
        // chkTypeRec and chkTypeFull give CO and ST.
        var batch = Batch(Ver("SAMPLE2020"), profile);
        var data = Assert.Single(batch.dataTasks);
        Assert.Equal(Path.Combine(dir, "Data", "SAMPLE2020.rac"), data.targetFile);
        Assert.Equal(levels, string.Join(" ", data.subtasks.Where(t => t.install).Select(t => t.summaryLevelId).OrderBy(s => s)));
        Assert.Equal(levels, string.Join(" ", batch.mapTasks.Where(t => t.install).Select(t => t.summaryLevelId).OrderBy(s => s)));
        // Every map task, whether chosen or not, targets a file named after its level in the
        // default Map folder.
        Assert.All(batch.mapTasks, t => Assert.Equal(Path.Combine(dir, "Map", t.summaryLevelId + ".rac"), t.targetFile));
    });
}
