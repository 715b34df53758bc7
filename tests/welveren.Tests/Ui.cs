using System.Windows.Forms;

namespace welveren.Tests;

/// <summary>
/// Runs a test's window work on an STA thread of its own, as the program runs its windows.
/// </summary>
internal static class Ui
{
    internal static void Run(Action action)
    {
        Exception? error = null;
        var thread = new Thread(() =>
        {
            try { action(); }
            catch (Exception ex) { error = ex; }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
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
