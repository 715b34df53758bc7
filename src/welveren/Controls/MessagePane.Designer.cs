using System.Windows.Forms;

namespace welveren.Controls
{
	partial class MessagePane
	{
		private System.ComponentModel.IContainer components;

		#region Component Designer generated code
		#pragma warning disable IDE1006 // Naming Styles
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			closeButton1 = new CloseButton();
			lbMsg = new DevExpress.XtraEditors.LabelControl();
			SuspendLayout();
			// 
			// closeButton1
			// 
			closeButton1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			closeButton1.Location = new System.Drawing.Point(12, 12);
			closeButton1.Name = "closeButton1";
			closeButton1.Size = new System.Drawing.Size(21, 20);
			closeButton1.TabIndex = 0;
			// 
			// lbMsg
			// 
			lbMsg.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lbMsg.Appearance.Options.UseTextOptions = true;
			lbMsg.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
			lbMsg.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
			lbMsg.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			lbMsg.Location = new System.Drawing.Point(40, 0);
			lbMsg.Name = "lbMsg";
			lbMsg.Size = new System.Drawing.Size(908, 44);
			lbMsg.TabIndex = 1;
			lbMsg.UseMnemonic = false;
			// 
			// MessagePane
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(lbMsg);
			Controls.Add(closeButton1);
			Name = "MessagePane";
			Size = new System.Drawing.Size(948, 44);
			ResumeLayout(false);
		}

		#endregion
		#pragma warning restore IDE1006 // Naming Styles

		private CloseButton closeButton1;
		private DevExpress.XtraEditors.LabelControl lbMsg;
	}
}
