/*
 * A dismissible message strip whose Text is the label's text; clicking the close button only hides
 * the pane, so it can be shown again later with new text.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace welveren.Controls
{
	public partial class MessagePane : XtraUserControl
	{
		#region Public properties

		public override string Text
		{
			get { return lbMsg.Text; }
			set { lbMsg.Text = value; }
		}

		#endregion

		#region Public methods

		public MessagePane()
		{
			InitializeComponent();
			closeButton1.Click += (_, _) => Hide();
		}

		#endregion

		#region Method overrides

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
