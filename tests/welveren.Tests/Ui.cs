using System.Collections.Concurrent;
using System.Windows.Forms;

namespace welveren.Tests;

/// <summary>
/// Runs the tests' window work on one STA thread that lives as long as the test run and handles its messages between
/// jobs, as the program runs all its windows on one thread. (Mono's WindowsFormsSynchronizationContext posts to
/// the first thread that used it, so windows on threads that end would lose their continuations.)
/// </summary>
internal static class Ui
{
    private static readonly BlockingCollection<Action> work = Start();

    private static BlockingCollection<Action> Start()
    {
        var queue = new BlockingCollection<Action>();
        var thread = new Thread(() =>
        {
            new Control().CreateControl();
            while (true)
            {
                if (queue.TryTake(out var next, 10))
                    next();
                Application.DoEvents();
            }
        }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return queue;
    }

    internal static void Run(Action action)
    {
        Exception? error = null;
        using var done = new ManualResetEventSlim();
        work.Add(() =>
        {
            try { action(); }
            catch (Exception ex) { error = ex; }
            done.Set();
        });
        done.Wait();
        if (error != null)
            throw new Exception(error.Message, error);
    }

    /// <summary>
    /// Lets the form handle the messages posted to it (Load, Shown, BeginInvoke).
    /// </summary>
    internal static void Pump(int times = 20)
    {
        for (int i = 0; i < times; i++)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }
}
