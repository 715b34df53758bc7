// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.Utils.Extensions
{
    public static partial class ControlExtensions
    {
        /// <summary>
        /// Runs <paramref name="action"/> on the control's UI thread through BeginInvoke when its handle exists, otherwise
        /// directly on the calling thread. Nothing runs once the control is disposed.
        /// </summary>
        public static void SafeBeginInvoke<T>(this T control, Action<T> action) where T : Control
        {
            if (control.IsDisposed || control.Disposing) return;
            if (control.IsHandleCreated)
            {
                try
                {
                    control.BeginInvoke(new Action(() =>
                    {
                        if (!control.IsDisposed) action(control);
                    }));
                }
                catch (InvalidOperationException) when (control.IsDisposed || !control.IsHandleCreated) { }
                catch (ObjectDisposedException) { }
            }
            else action(control);
        }
    }

    public static partial class CollectionExtensions
    {
        /// <summary>Adds every item of <paramref name="items"/> to the set.</summary>
        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            foreach (var item in items) set.Add(item);
        }
    }

    /// <summary>The print preview of the chart controls.</summary>
    internal static class PrintPreview
    {
        internal static void Show(Control owner, System.Drawing.Printing.PrintDocument document)
        {
            try
            {
                using var dialog = new PrintPreviewDialog { Document = document };
                dialog.ShowDialog(owner.FindForm());
            }
            catch (System.Drawing.Printing.InvalidPrinterException ex)
            {
                // No printer is set up on this machine.
                MessageBox.Show(owner.FindForm(), ex.Message, "Print Preview", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
