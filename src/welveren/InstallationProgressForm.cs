/*
 * Shows installation progress in a dialog that follows a static InstallHelper event. Each time the
 * event is raised, the form compares InstallHelper's current-file progress, overall progress and
 * file name with what it shows, and queues an update on the UI thread only if any of them differ.
 * Both the Cancel button and Escape lead to a confirmation prompt, and only a Yes answer calls
 * InstallHelper.Cancel.
 */
using DevExpress.Utils.Extensions;
using DevExpress.XtraEditors;
using System;
using System.Windows.Forms;

namespace welveren
{
    public partial class InstallationProgressForm : XtraForm
    {
        public InstallationProgressForm()
        {
            InitializeComponent();
            btnCancel.Click += OnCancel;
            // The handler may run on whichever thread raises this static event, so it marshals its
            // updates.
            InstallHelper.InstallationProgress += InstallHelper_InstallationProgress;
        }

        void InstallHelper_InstallationProgress(object sender, EventArgs e)
        {
            // Reports that arrive before the window handle exists are dropped, since marshalling
            // needs a handle.
            if (IsHandleCreated)
            {
                if (CurrentFileProgress != InstallHelper.CurrentFileProgress || OverallProgress != InstallHelper.OverallProgress || CurrentFileTitle != InstallHelper.CurrentFileName)
                {
                    this.SafeBeginInvoke((s) =>
                    {
                        // InstallHelper is read again when the queued update runs, so the newest
                        // values are shown.
                        CurrentFileProgress = InstallHelper.CurrentFileProgress;
                        OverallProgress = InstallHelper.OverallProgress;
                        CurrentFileTitle = InstallHelper.CurrentFileName;
                    });
                }
            }
        }


        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                // Returning true stops further handling of Escape.
                OnCancel(null, EventArgs.Empty);
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        private void OnCancel(object sender, EventArgs e)
        {
            // Button2 makes No the default, so pressing Enter leaves the installation running.
            if (XtraMessageBox.Show(this, Constants.QUESTION_CANCEL_INSTALLATION, Constants.TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                InstallHelper.Cancel();
            }
        }

        #region Helpers

        internal int CurrentFileProgress
        {
            get
            {
                return pbCurrent.Position;
            }
            set
            {
                pbCurrent.Position = value;
            }
        }

        internal int OverallProgress
        {
            get
            {
                return pbOverall.Position;
            }
            set
            {
                pbOverall.Position = value;
            }
        }

        internal string CurrentFileTitle
        {
            get
            {
                return lbCurrentFile.Text;
            }
            set
            {
                lbCurrentFile.Text = value;
            }
        }

        #endregion
    }
}
