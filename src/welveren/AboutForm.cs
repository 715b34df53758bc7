using Lanvedor.Reports;

using System.Linq;
using System.Reflection;

namespace welveren
{
    public class AboutForm : DevExpress.XtraEditors.XtraForm
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private DevExpress.XtraEditors.LabelControl lbCopyright;
        private DevExpress.XtraEditors.LabelControl lbVersion;
        private DevExpress.XtraEditors.LabelControl lbSoftware;
        private DevExpress.XtraEditors.GroupControl groupControl2;
        private DevExpress.XtraEditors.LabelControl lbSoftwareVersion;
        private DevExpress.XtraEditors.LabelControl lbProduct;
        private DevExpress.XtraEditors.SimpleButton btnClose;
        private DevExpress.XtraEditors.SeparatorControl separatorControl1;

        public AboutForm()
        {
            InitializeComponent();

            var productVersion = Assembly.GetExecutingAssembly().FullName?.Split(',')
                .Select(s => s.Trim().ToLowerInvariant())
                .FirstOrDefault(s => s.StartsWith("version="))?[8..];

            var exe = Assembly.GetExecutingAssembly();

            lbVersion.Text = "Version: " + productVersion;
            lbCopyright.Text = exe.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
            btnClose.Click += (_, _)=> Close();
        }

        /// <summary>
        /// Chaining to this() matters, because lbProduct and lbSoftwareVersion exist only after
        /// InitializeComponent has run.
        /// </summary>
        public AboutForm(RequestHost host) : this() {
            lbProduct.Text = host.Title;
            lbSoftwareVersion.Text = "Released " + host.Manifest.releaseDate;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            groupControl1 = new DevExpress.XtraEditors.GroupControl();
            lbCopyright = new DevExpress.XtraEditors.LabelControl();
            lbVersion = new DevExpress.XtraEditors.LabelControl();
            lbSoftware = new DevExpress.XtraEditors.LabelControl();
            groupControl2 = new DevExpress.XtraEditors.GroupControl();
            lbSoftwareVersion = new DevExpress.XtraEditors.LabelControl();
            lbProduct = new DevExpress.XtraEditors.LabelControl();
            btnClose = new DevExpress.XtraEditors.SimpleButton();
            separatorControl1 = new DevExpress.XtraEditors.SeparatorControl();
            ((System.ComponentModel.ISupportInitialize)groupControl1).BeginInit();
            groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)groupControl2).BeginInit();
            groupControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)separatorControl1).BeginInit();
            SuspendLayout();
            // 
            // groupControl1
            // 
            groupControl1.Controls.Add(lbCopyright);
            groupControl1.Controls.Add(lbVersion);
            groupControl1.Controls.Add(lbSoftware);
            groupControl1.Location = new System.Drawing.Point(12, 12);
            groupControl1.Name = "groupControl1";
            groupControl1.Size = new System.Drawing.Size(449, 114);
            groupControl1.TabIndex = 1;
            groupControl1.Text = "Software";
            // 
            // lbCopyright
            // 
            lbCopyright.Location = new System.Drawing.Point(20, 80);
            lbCopyright.Name = "lbCopyright";
            lbCopyright.Size = new System.Drawing.Size(0, 13);
            lbCopyright.TabIndex = 1;
            // 
            // lbVersion
            // 
            lbVersion.Location = new System.Drawing.Point(20, 61);
            lbVersion.Name = "lbVersion";
            lbVersion.Size = new System.Drawing.Size(0, 13);
            lbVersion.TabIndex = 2;
            // 
            // lbSoftware
            // 
            lbSoftware.Location = new System.Drawing.Point(20, 42);
            lbSoftware.Name = "lbProduct";
            lbSoftware.Size = new System.Drawing.Size(110, 13);
            lbSoftware.TabIndex = 3;
            lbSoftware.Text = "TorneRen Data && Maps";
            // 
            // groupControl2
            // 
            groupControl2.Controls.Add(lbSoftwareVersion);
            groupControl2.Controls.Add(lbProduct);
            groupControl2.Location = new System.Drawing.Point(12, 132);
            groupControl2.Name = "groupControl2";
            groupControl2.Size = new System.Drawing.Size(449, 86);
            groupControl2.TabIndex = 1;
            groupControl2.Text = "Product";
            // 
            // lbSoftwareVersion
            // 
            lbSoftwareVersion.Location = new System.Drawing.Point(20, 61);
            lbSoftwareVersion.Name = "lbProductVersion";
            lbSoftwareVersion.Size = new System.Drawing.Size(0, 13);
            lbSoftwareVersion.TabIndex = 2;
            // 
            // lbProduct
            // 
            lbProduct.Location = new System.Drawing.Point(20, 42);
            lbProduct.Name = "lbDataset";
            lbProduct.Size = new System.Drawing.Size(0, 13);
            lbProduct.TabIndex = 3;
            // 
            // btnClose
            // 
            btnClose.Location = new System.Drawing.Point(361, 254);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(100, 25);
            btnClose.TabIndex = 2;
            btnClose.Text = "Close";
            // 
            // separatorControl1
            // 
            separatorControl1.Location = new System.Drawing.Point(12, 225);
            separatorControl1.Name = "separatorControl1";
            separatorControl1.Padding = new System.Windows.Forms.Padding(0);
            separatorControl1.Size = new System.Drawing.Size(449, 23);
            separatorControl1.TabIndex = 3;
            // 
            // AboutForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(473, 294);
            Controls.Add(separatorControl1);
            Controls.Add(btnClose);
            Controls.Add(groupControl2);
            Controls.Add(groupControl1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AboutForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "About TorneRen Data & Maps";
            ((System.ComponentModel.ISupportInitialize)groupControl1).EndInit();
            groupControl1.ResumeLayout(false);
            groupControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)groupControl2).EndInit();
            groupControl2.ResumeLayout(false);
            groupControl2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)separatorControl1).EndInit();
            ResumeLayout(false);
        }
    }
}
