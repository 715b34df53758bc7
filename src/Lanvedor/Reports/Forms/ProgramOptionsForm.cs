/*
 * Builds a fixed-size options dialog in code, with two folder fields that have browse buttons and
 * one check box, all filled from Program.registrySettings when the form is constructed. The form
 * never writes the settings back; the caller reads DataPath, MapPath and AutoCheckForUpdates after
 * ShowDialog returns OK.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using welveren;

namespace Lanvedor.Reports.Forms
{
    /// <summary>
    /// The program's options: where data and map archives go, and whether the server is asked for
    /// updates at start. The caller stores the values when the dialog ends with OK.
    /// </summary>
    public class ProgramOptionsForm : XtraForm
    {
        private readonly ButtonEdit txDataPath = new() { Left = 12, Top = 28, Width = 400 };
        private readonly ButtonEdit txMapPath = new() { Left = 12, Top = 80, Width = 400 };
        private readonly CheckEdit chkAutoCheck = new() { Left = 12, Top = 116, Width = 400, Text = "Check for updates at start" };
        private readonly XtraFolderBrowserDialog dlgFolder = new();

        public ProgramOptionsForm()
        {
            Text = "Options";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(424, 190);
            // Buttons with a DialogResult close the modal form with that result, so they need no
            // click handler.
            var btnOk = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Left = 256, Top = 152, Width = 75 };
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 337, Top = 152, Width = 75 };
            Controls.AddRange(new Control[] {
                new LabelControl { Text = "Data files folder:", Left = 12, Top = 10 }, txDataPath,
                new LabelControl { Text = "Map files folder:", Left = 12, Top = 62 }, txMapPath,
                chkAutoCheck, btnOk, btnCancel });
            // Enter presses OK and Esc presses Cancel.
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            txDataPath.Text = Program.registrySettings.DataFilesLocation;
            txMapPath.Text = Program.registrySettings.MapFilesLocation;
            chkAutoCheck.Checked = Program.registrySettings.AutoCheckForUpdates;
            // Both fields share one handler, and the sender tells which field gets the chosen
            // folder.
            txDataPath.ButtonClick += OnBrowse;
            txMapPath.ButtonClick += OnBrowse;
        }

        /// <summary>
        /// Returns the text as typed or browsed, without checks, so it may be empty or name a
        /// folder that does not exist.
        /// </summary>
        public string DataPath => txDataPath.Text;

        public string MapPath => txMapPath.Text;

        public bool AutoCheckForUpdates => chkAutoCheck.Checked;

        private void OnBrowse(object? sender, ButtonPressedEventArgs e)
        {
            if (sender is ButtonEdit be)
            {
                // The browser opens at the field's current text, and on Cancel the field keeps its
                // old value.
                dlgFolder.SelectedPath = be.Text;
                if (dlgFolder.ShowDialog() == DialogResult.OK)
                    be.Text = dlgFolder.SelectedPath;
            }
        }
    }
}
