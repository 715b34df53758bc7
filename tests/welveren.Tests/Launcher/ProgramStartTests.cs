/*
 * Checks that Program.Start opens a visible launcher when given no arguments, and also when given
 * --verbose with a key that is not installed. Only the second case records the verbose flag and
 * carries the key into the launcher's private intent.
 */
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace welveren.Tests.Launcher;

public class ProgramStartTests
{
    /// <summary>
    /// Reads MainForm's private intent field by reflection; the result is null when the launcher
    /// was opened without one.
    /// </summary>
    private static MainForm.Intent? IntentOf(Form form)
        => (MainForm.Intent?)typeof(MainForm).GetField("intent", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(form);

    [Theory]
    [InlineData(new string[0], null, false)]
    [InlineData(new[] { "--verbose", "NOT_INSTALLED" }, "NOT_INSTALLED", true)]
    public void StartOpensTheLauncherWithAnIntentOnlyForAKeyNotInstalled(string[] args, string? key, bool verbose)
    {
        Ui.Run(() =>
        {
            Program.registrySettings.AutoCheckForUpdates = false;
            var form = Program.Start(args);
            try
            {
                // Pump lets pending UI messages run, so the form has been shown before Visible is
                // read.
                Ui.Pump();
                var main = Assert.IsType<MainForm>(form);
                Assert.True(main.Visible);
                Assert.Equal("TorneRen Data & Maps", main.Text);
                Assert.Equal(key, IntentOf(main)?.productKey);
                Assert.Equal(verbose, Program.arguments.verbose);
            }
            finally
            {
                form?.Close();
            }
        });
    }
}
