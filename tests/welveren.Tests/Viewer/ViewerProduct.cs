using System.Net.Http;
using System.Reflection;
using System.Windows.Forms;
using Lanvedor.Reports;
using Xunit;

namespace welveren.Tests.Viewer;

/// <summary>
/// The sample product as a user opens it: installed from the stand-in server, registered, the schema loaded and
/// DefaultForm opened by Program.LaunchProduct on the tests' UI thread.
/// </summary>
public sealed class ViewerProduct : IDisposable
{
    private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    private readonly ProductServer.Server server = new(ProductServer.Server.FreePort());

    internal string Dir { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
    internal DefaultForm Form { get; private set; } = null!;
    internal DefaultRequestHost Host => (DefaultRequestHost)RequestHost.Instance;

    public ViewerProduct()
    {
        server.Start();
        Environment.SetEnvironmentVariable(Program.SERVER_VARIABLE, server.BaseAddress);
        using var http = new HttpClient();
        foreach (var (key, query) in new[] { ("SAMPLE2020", "SAMPLE2020&filter=SAMPLE!!ST;SAMPLE!!CO"), ("SAMPLE2020_DEMO", "SAMPLE2020_DEMO&filter=SAMPLE!!CO"), ("ST", "ST"), ("CO", "CO") })
        {
            var path = Path.Combine(Dir, key + ".rac");
            File.WriteAllBytes(path, http.GetByteArrayAsync(server.BaseAddress + "data/?key=" + query).Result);
            Program.registrySettings.SetPath(key, path);
        }
        Program.registrySettings.SuppressGettingStarted = true;
        Program.registrySettings.LatestNews = int.MaxValue;
        Program.ActualizeVersionInfo();
        Tests.Ui.Run(() => Form = (DefaultForm)Program.LaunchProduct("SAMPLE2020")!);
        Idle();
    }

    /// <summary>Runs <paramref name="f"/> on the window's thread.</summary>
    internal T Ui<T>(Func<T> f) => (T)Form.Invoke(f);

    internal void Ui(Action a) => Form.Invoke(a);

    /// <summary>Waits until the host's background tasks are done and the window has handled what they posted.</summary>
    internal void Idle()
    {
        for (int pass = 0; pass < 3; pass++)
        {
            int i = 0;
            for (; i < 500 && (Get<object?>(Host.TaskManager, "_currentGlobalTask") != null || Host.TaskManager.GetAllTasks().Any(t => t.FinishTime == null)); i++)
                Thread.Sleep(20);
            if (i == 500)
                throw new TimeoutException("Still running: " + string.Join(", ", Host.TaskManager.GetAllTasks().Where(t => t.FinishTime == null).Select(t => t.Task.GetType().Name)));
            Ui(() => Application.DoEvents());
            Thread.Sleep(30);
        }
    }

    /// <summary>A private field or property of the form or of one of its panes.</summary>
    internal static T Get<T>(object o, string name)
        => (T)(o.GetType().GetField(name, All) is { } field ? field.GetValue(o) : o.GetType().GetProperty(name, All)!.GetValue(o))!;

    /// <summary>Calls a private handler of the form or of a pane with the given arguments.</summary>
    internal object? Call(object o, string name, params object?[] args)
        => Ui(() =>
        {
            try { return o.GetType().GetMethod(name, All)!.Invoke(o, args); }
            catch (TargetInvocationException ex) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException!).Throw(); throw; }
        });

    /// <summary>
    /// Runs <paramref name="act"/>, which opens modal windows one after another, and answers each new one with the next of
    /// <paramref name="answers"/> once it shows, as <see cref="Launcher.Dialogs"/> does.
    /// </summary>
    internal void Modal(Action act, params Action<Form>[] answers)
        => Ui(() =>
        {
            using var dialogs = new Launcher.Dialogs();
            foreach (var answer in answers)
                dialogs.Then(answer);
            act();
            dialogs.Wait();
        });

    /// <summary>Clicks the button with the given text (mnemonics ignored) in a window.</summary>
    internal static void Press(Control root, string text)
        => ((IButtonControl)Descendants(root).First(b => b is IButtonControl && b.Text.Replace("&", "") == text)).PerformClick();

    internal static IEnumerable<Control> Descendants(Control root)
        => root.Controls.Cast<Control>().SelectMany(c => Descendants(c).Prepend(c));

    public void Dispose()
    {
        if (Form != null)
            Ui(() => Form.Close());
        server.Dispose();
        Environment.SetEnvironmentVariable(Program.SERVER_VARIABLE, null);
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}

[CollectionDefinition("Viewer product")]
public class ViewerProductCollection : ICollectionFixture<ViewerProduct> { }
