// Stand-in for DevExpress WinForms, written for this project from the project's own callers (DevExpress can't be had here).
namespace DevExpress.XtraSplashScreen
{
    /// <summary>Shows one plain "please wait" window at a time over a parent form, on the parent's UI thread.</summary>
    public partial class SplashScreenManager
    {
        static Form? waitForm;

        /// <summary>
        /// The fade flags are ignored in this stub, and the window is a plain Form shown on the
        /// calling UI thread; DevExpress shows its wait form on a separate thread and can fade it
        /// in and out.
        /// </summary>
        public static void ShowDefaultWaitForm(Form? parentForm, bool useFadeIn, bool useFadeOut, string caption, string description)
        {
            if (parentForm != null && parentForm.InvokeRequired && parentForm.IsHandleCreated)
            {
                parentForm.Invoke(new Action(() => ShowDefaultWaitForm(parentForm, useFadeIn, useFadeOut, caption, description)));
                return;
            }
            CloseForm(false);
            var form = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedSingle,
                ControlBox = false,
                ShowInTaskbar = false,
                StartPosition = parentForm != null && parentForm.Visible ? FormStartPosition.Manual : FormStartPosition.CenterScreen,
                ClientSize = new Size(260, 64),
                TopMost = parentForm == null,
                Text = string.Empty,
            };
            var title = new Label { Text = caption, Font = new Font(Control.DefaultFont, FontStyle.Bold), Left = 16, Top = 12, AutoSize = true };
            var desc = new Label { Text = description, Left = 16, Top = 36, AutoSize = true };
            form.Controls.Add(title);
            form.Controls.Add(desc);
            if (parentForm != null && parentForm.Visible)
                form.Location = new Point(parentForm.Left + (parentForm.Width - form.Width) / 2, parentForm.Top + (parentForm.Height - form.Height) / 2);
            waitForm = form;
            if (parentForm != null && parentForm.Visible) form.Show(parentForm); else form.Show();
            form.Refresh();
        }

        /// <summary>Closes the wait window if one is open.</summary>
        public static void CloseForm(bool throwExceptionIfAlreadyClosed)
        {
            var form = waitForm;
            waitForm = null;
            if (form == null || form.IsDisposed)
            {
                if (throwExceptionIfAlreadyClosed) throw new InvalidOperationException("Splash form was not opened.");
                return;
            }
            if (form.InvokeRequired) form.BeginInvoke(new Action(form.Close)); else form.Close();
        }
    }
}
