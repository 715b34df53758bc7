/*
 * A flyout panel that shows HTML-capable label text on the skin's info color.
 */
using System.Diagnostics.CodeAnalysis;
using dvx = DevExpress;
using DevExpress.Utils;

namespace welveren.Controls
{
	public partial class NotificationPanel : FlyoutPanel
	{
		#region Public properties

		[AllowNull]
		public override string Text
		{
			get { return labelControl1.Text; }
			set { labelControl1.Text = value; }
		}

		#endregion

		#region Public methods

		public NotificationPanel()
		{
			InitializeComponent();

			// The label grows vertically with its text, and this keeps the panel exactly as tall
			// as the label.
			labelControl1.Resize += (_, _) => Height = labelControl1.Height;

			dvx.Skins.Skin skin = dvx.Skins.CommonSkins.GetSkin(LookAndFeel.ActiveLookAndFeel);
			Appearance.BackColor = skin.Colors[dvx.Skins.CommonColors.Info];
		}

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
