/*
 * Displays one news item as a caption, body and optional action button, and raises
 * ActionButtonClicked when that button is pressed while an item is set.
 */
using System;
using System.Windows.Forms;
using Lanvedor.Reports.Core;
using DevExpress.XtraEditors;

namespace welveren.Controls
{
	public partial class NewsFormRightPanel : XtraUserControl
	{
		private PieceOfNews _newsItem;

		public PieceOfNews NewsItem
		{
			get { return _newsItem; }
			set
			{
				_newsItem = value;
				lbCaption.Text = _newsItem?.Caption ?? string.Empty;
				lbDesc.Text = _newsItem?.Body ?? string.Empty;
				btnAction.Text = _newsItem?.ButtonText ?? string.Empty;
				// The button and separator appear only when the item has button text; a null item
				// hides the whole panel.
				separatorControl1.Visible = btnAction.Visible = !String.IsNullOrEmpty(btnAction.Text);
				Visible = _newsItem != null;
			}
		}

		public event EventHandler ActionButtonClicked;

		public NewsFormRightPanel()
		{
			InitializeComponent();
			btnAction.Click += (s, e) => { if (_newsItem != null) ActionButtonClicked?.Invoke(this, EventArgs.Empty); };
		}
	}
}
