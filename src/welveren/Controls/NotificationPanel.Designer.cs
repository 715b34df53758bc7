using System.Windows.Forms;

namespace welveren.Controls
{
	partial class NotificationPanel
	{
		private System.ComponentModel.IContainer components;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			labelControl1 = new DevExpress.XtraEditors.LabelControl();
			((System.ComponentModel.ISupportInitialize)this).BeginInit();
			SuspendLayout();
			// 
			// labelControl1
			// 
			labelControl1.AllowHtmlString = true;
			labelControl1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			labelControl1.Location = new System.Drawing.Point(0, 0);
			labelControl1.Name = "labelControl1";
			labelControl1.Padding = new Padding(3);
			labelControl1.Size = new System.Drawing.Size(259, 6);
			labelControl1.TabIndex = 0;
			// 
			// NotificationPanel
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(labelControl1);
			Name = "NotificationPanel";
			Size = new System.Drawing.Size(259, 150);
			((System.ComponentModel.ISupportInitialize)this).EndInit();
			ResumeLayout(false);
		}

		#endregion

		private DevExpress.XtraEditors.LabelControl labelControl1;
	}
}
