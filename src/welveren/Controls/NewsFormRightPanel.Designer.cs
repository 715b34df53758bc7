using System.Drawing;
using System.Windows.Forms;

namespace welveren.Controls
{
	partial class NewsFormRightPanel
	{
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
#pragma warning disable IDE1006 // Naming Styles

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			bottomPanel = new DevExpress.XtraEditors.PanelControl();
			btnAction = new DevExpress.XtraEditors.SimpleButton();
			separatorControl1 = new DevExpress.XtraEditors.SeparatorControl();
			lbDesc = new DevExpress.XtraEditors.LabelControl();
			topPanel = new DevExpress.XtraEditors.PanelControl();
			lbCaption = new DevExpress.XtraEditors.LabelControl();
			((System.ComponentModel.ISupportInitialize)bottomPanel).BeginInit();
			bottomPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)separatorControl1).BeginInit();
			((System.ComponentModel.ISupportInitialize)topPanel).BeginInit();
			topPanel.SuspendLayout();
			SuspendLayout();
			// 
			// bottomPanel
			// 
			bottomPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			bottomPanel.Controls.Add(btnAction);
			bottomPanel.Dock = DockStyle.Fill;
			bottomPanel.Location = new Point(0, 95);
			bottomPanel.Name = "bottomPanel";
			bottomPanel.Size = new Size(577, 282);
			bottomPanel.TabIndex = 12;
			// 
			// btnAction
			// 
			btnAction.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnAction.Location = new Point(477, 0);
			btnAction.Name = "btnAction";
			btnAction.Size = new Size(100, 25);
			btnAction.TabIndex = 1;
			// 
			// lbCaption
			// 
			lbCaption.AllowHtmlString = true;
			lbCaption.Appearance.Font = new Font("Tahoma", 12.75F);
			lbCaption.Appearance.Options.UseFont = true;
			lbCaption.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			lbCaption.Dock = DockStyle.Fill;
			lbCaption.Location = new Point(0, 0);
			lbCaption.Name = "lbCaption";
			lbCaption.Size = new Size(577, 30);
			lbCaption.TabIndex = 0;

			// 
			// separatorControl1
			// 
			separatorControl1.Dock = DockStyle.Top;
			separatorControl1.Location = new Point(0, 70);
			separatorControl1.Name = "separatorControl1";
			separatorControl1.Padding = new Padding(0);
			separatorControl1.Size = new Size(577, 25);
			separatorControl1.TabIndex = 11;
			lbDesc.AllowHtmlString = true;
			// 
			// lbDesc
			// 
			lbDesc.Appearance.Font = new Font("Tahoma", 9.75F);
			lbDesc.Appearance.Options.UseFont = true;
			lbDesc.Appearance.Options.UseTextOptions = true;
			lbDesc.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
			lbDesc.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
			lbDesc.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			lbDesc.Dock = DockStyle.Top;
			lbDesc.Location = new Point(0, 30);
			lbDesc.Name = "lbDesc";
			lbDesc.Padding = new Padding(0, 20, 0, 20);
			lbDesc.Size = new Size(577, 40);
			lbDesc.TabIndex = 13;
			lbDesc.UseMnemonic = false;
			// 
			// topPanel
			// 
			topPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			topPanel.Controls.Add(lbCaption);
			topPanel.Dock = DockStyle.Top;
			topPanel.Location = new Point(0, 0);
			topPanel.Name = "topPanel";
			topPanel.Size = new Size(577, 30);
			topPanel.TabIndex = 14;
			// 
			// NewsFormRightPanel
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(bottomPanel);
			Controls.Add(separatorControl1);
			Controls.Add(lbDesc);
			Controls.Add(topPanel);
			Name = "NewsFormRightPanel";
			Size = new Size(577, 377);
			((System.ComponentModel.ISupportInitialize)bottomPanel).EndInit();
			bottomPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)separatorControl1).EndInit();
			((System.ComponentModel.ISupportInitialize)topPanel).EndInit();
			topPanel.ResumeLayout(false);
			ResumeLayout(false);
		}

#pragma warning restore IDE1006 // Naming Styles
		#endregion

		private DevExpress.XtraEditors.PanelControl topPanel;
		private DevExpress.XtraEditors.LabelControl lbCaption;
		private DevExpress.XtraEditors.LabelControl lbDesc;
		private DevExpress.XtraEditors.PanelControl bottomPanel;
		private DevExpress.XtraEditors.SimpleButton btnAction;
		private DevExpress.XtraEditors.SeparatorControl separatorControl1;
	}
}
