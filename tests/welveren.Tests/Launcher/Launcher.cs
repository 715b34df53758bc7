using System.Reflection;
using System.Windows.Forms;
using Lanvedor.Reports.Core;
using Xunit;

namespace welveren.Tests.Launcher;

/// <summary>
/// The stand-in server, started once for the launcher tests on a free loopback port.
/// </summary>
public sealed class ServerFixture : IDisposable
{
    internal readonly ProductServer.Server Server = new(ProductServer.Server.FreePort(), null);

    public ServerFixture()
    {
        Server.Start();
        Environment.SetEnvironmentVariable(Program.SERVER_VARIABLE, Server.BaseAddress);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable(Program.SERVER_VARIABLE, null);
        Server.Dispose();
    }
}

[CollectionDefinition("launcher")]
public sealed class LauncherCollection : ICollectionFixture<ServerFixture>
{
}

/// <summary>
/// Each test starts from no installed files, fresh data and map folders, no user, no unseen news
/// and the server's schema.
/// </summary>
[Collection("launcher")]
public abstract class LauncherTest : IDisposable
{
    protected readonly ProductServer.Server server;
    protected readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    protected LauncherTest(ServerFixture fixture)
    {
        server = fixture.Server;
        server.Revision = 0;
        server.CurrentVersion = null;
        var settings = Program.registrySettings;
        foreach (var (name, _) in settings.InstalledFiles)
            settings.SetPath(name, null);
        settings.DataFilesLocation = Directory.CreateDirectory(Path.Combine(dir, "Data")).FullName;
        settings.MapFilesLocation = Directory.CreateDirectory(Path.Combine(dir, "Map")).FullName;
        settings.UserName = settings.Hash = null!;
        settings.LatestNews = int.MaxValue;
        settings.AutoCheckForUpdates = settings.ViewInstalledOnly = Program.DeferredLogInFlag = false;
        QueryCredentialsForm.ErrorMessage = string.Empty;
        Program.schema = null;
        Program.ActualizeVersionInfo();
    }

    public void Dispose() => Directory.Delete(dir, true);

    protected static ProductVersion Ver(string key) => Program.schema!.ProductVersions[key];

    private protected static ProductHelper.ProductVersionStatus Status(string key)
    {
        Program.ClearProductStatuses();
        return Program.GetStatus(Ver(key));
    }

    /// <summary>Installs a product with a profile (chkTypeMin, chkTypeRec, chkTypeFull) as MainForm.DoInstall does, without its dialogs.</summary>
    protected static void Install(string key, string profile)
    {
        var ver = Ver(key);
        InstallHelper.Install(ver, Batch(ver, profile), false, false, true);
    }

    private protected static InstallHelper.InstallBatch Batch(ProductVersion ver, string profile)
    {
        using var form = new InstallationDetailsForm(ver, !Program.IsVersionInstalled(ver));
        form.Show();
        Control<DevExpress.XtraEditors.CheckEdit>(form, profile).Checked = true;
        return form.CreateInstallBatch();
    }

    protected static MainForm OpenLauncher(MainForm? form = null)
    {
        form ??= new MainForm();
        form.Show();
        Ui.Pump();
        return form;
    }

    protected static T Control<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

    protected static T Field<T>(object target, string name)
        => (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(target);

    /// <summary>Calls a private method of the form, chosen by name and number of arguments.</summary>
    protected static object? Call(object target, string name, params object?[] args)
        => target.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
            .Single(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(target, args);

    /// <summary>The rows of the launcher's product list: edition, version, status and whether shown.</summary>
    protected static (string, string, string, bool)[] Rows(MainForm main)
        => Field<Controls.MainFormLeftPane>(main, "leftPane").treeList.Nodes.SelectMany(g => g.Nodes)
            .Select(n => ((string)n[0]!, (string)n[1]!, (string)n[2]!, n.Visible)).ToArray();
}

/// <summary>
/// Answers, in order, the modal dialogs a job opens (a nested one before the one under it), from a
/// timer on the test's UI thread. A dialog not expected (a message box, or any dialog once nothing is
/// left to expect) is closed and makes <see cref="Wait"/> fail; so does a dialog that never opens.
/// </summary>
internal sealed class Dialogs : IDisposable
{
    private readonly Queue<(Func<Form, bool> match, Action<Form> answer)> expected = new();
    private readonly System.Windows.Forms.Timer timer = new() { Interval = 50 };
    private readonly List<string> errors = [];
    private Form? candidate;
    private DateTime deadline = DateTime.UtcNow.AddSeconds(20);

    /// <summary>The texts of the message boxes answered, in order.</summary>
    internal readonly List<string> Messages = [];

    internal Dialogs()
    {
        timer.Tick += (_, _) => OnTick();
        timer.Start();
    }

    internal Dialogs Then<T>(Action<T> answer) where T : Form
    {
        expected.Enqueue((f => f is T, f => answer((T)f)));
        return this;
    }

    /// <summary>Expects a message box and presses its button with this text (the first one if null).</summary>
    internal Dialogs ThenMessage(string? button = null)
    {
        expected.Enqueue((IsMessageBox, f =>
        {
            Messages.Add(MessageText(f));
            f.Controls.OfType<Button>().First(b => button == null || b.Text.Replace("&", "") == button).PerformClick();
        }));
        return this;
    }

    private static bool IsMessageBox(Form f) => f.GetType().Name == "MessageBoxForm";

    internal static string MessageText(Form f)
        => f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as string ?? f.Text;

    private void OnTick()
    {
        var open = Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToList();
        if (expected.Count > 0 && open.LastOrDefault(expected.Peek().match) is Form form)
        {
            // Acts on the tick after the dialog is first seen, so that its Shown has run.
            if (form != candidate)
            {
                candidate = form;
                return;
            }
            var (_, answer) = expected.Dequeue();
            candidate = null;
            deadline = DateTime.UtcNow.AddSeconds(20);
            try
            {
                answer(form);
            }
            catch (Exception ex)
            {
                errors.Add($"{form.GetType().Name}: {ex}");
                form.Close();
            }
        }
        else
        {
            // A message box or, with nothing left to expect, any dialog is not expected; all are closed once the
            // dialog expected is overdue, so the test ends.
            foreach (var f in open.Where(f => IsMessageBox(f) || expected.Count == 0 || DateTime.UtcNow > deadline))
            {
                errors.Add($"Not expected: {f.GetType().Name} {MessageText(f)}");
                f.Close();
            }
        }
    }

    /// <summary>Pumps messages until every dialog expected has been answered.</summary>
    internal void Wait()
    {
        while (expected.Count > 0 && errors.Count == 0 && DateTime.UtcNow < deadline)
            Ui.Pump(1);
        Ui.Pump();
        if (expected.Count > 0)
            errors.Add($"{expected.Count} dialog(s) did not open.");
        Assert.Empty(errors);
    }

    public void Dispose()
    {
        timer.Dispose();
    }
}
