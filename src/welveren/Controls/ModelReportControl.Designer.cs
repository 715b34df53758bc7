using System.Windows.Forms;

namespace welveren.Controls
{
	partial class ModelReportControl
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
			webView21 = new Microsoft.Web.WebView2.WinForms.WebView2();
			((System.ComponentModel.ISupportInitialize)webView21).BeginInit();
			SuspendLayout();
			// 
			// webView21
			// 
			webView21.AllowExternalDrop = true;
			webView21.CreationProperties = null;
			webView21.DefaultBackgroundColor = System.Drawing.Color.White;
			webView21.Dock = DockStyle.Fill;
			webView21.Location = new System.Drawing.Point(0, 0);
			webView21.Name = "webView21";
			webView21.Size = new System.Drawing.Size(404, 406);
			webView21.TabIndex = 5;
			webView21.Visible = false;
			webView21.ZoomFactor = 1D;
			// 
			// ModelReportControl
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(webView21);
			Name = "ModelReportControl";
			Size = new System.Drawing.Size(404, 406);
			((System.ComponentModel.ISupportInitialize)webView21).EndInit();
			ResumeLayout(false);
		}

		#endregion

		#pragma warning restore IDE1006 // Naming Styles

		private Microsoft.Web.WebView2.WinForms.WebView2 webView21;
	}
}
