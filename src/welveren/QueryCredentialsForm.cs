using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace welveren
{
    /// <summary>
    /// Asks for the user name and password to log in with; shows the error of the last try.
    /// </summary>
    public class QueryCredentialsForm : XtraForm
    {
        /// <summary>
        /// The error of the last try, shown under the fields; empty for none.
        /// </summary>
        public static string ErrorMessage = string.Empty;

        private readonly TextBox txUser = new() { Left = 100, Top = 12, Width = 220 };
        private readonly TextBox txPassword = new() { Left = 100, Top = 42, Width = 220, UseSystemPasswordChar = true };

        public QueryCredentialsForm()
        {
            Text = "Log In";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new System.Drawing.Size(332, 140);
            var btnOk = new SimpleButton { Text = "Log In", DialogResult = DialogResult.OK, Left = 164, Top = 104, Width = 75 };
            var btnCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 245, Top = 104, Width = 75 };
            Controls.AddRange(new Control[] {
                new LabelControl { Text = "User name:", Left = 12, Top = 15 }, txUser,
                new LabelControl { Text = "Password:", Left = 12, Top = 45 }, txPassword,
                new LabelControl { Text = ErrorMessage, Left = 12, Top = 76, ForeColor = System.Drawing.Color.Firebrick },
                btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            txUser.Text = Program.registrySettings.UserName ?? string.Empty;
        }

        public string UserName => txUser.Text;

        public string Password => txPassword.Text;
    }
}
