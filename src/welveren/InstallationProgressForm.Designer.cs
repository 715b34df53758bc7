namespace welveren
{
    partial class InstallationProgressForm
    {
        private System.ComponentModel.IContainer components = null;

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
            this.lbCurrentFile = new DevExpress.XtraEditors.LabelControl();
            this.pbCurrent = new DevExpress.XtraEditors.ProgressBarControl();
            this.pbOverall = new DevExpress.XtraEditors.ProgressBarControl();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            var label2 = new DevExpress.XtraEditors.LabelControl();
            var separatorControl1 = new DevExpress.XtraEditors.SeparatorControl();
            ((System.ComponentModel.ISupportInitialize)(separatorControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbCurrent.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbOverall.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // label2
            // 
            label2.Location = new System.Drawing.Point(12, 55);
            label2.Name = "labelControl2";
            label2.Size = new System.Drawing.Size(79, 13);
            label2.TabIndex = 2;
            label2.Text = "Overall Progress";
            // 
            // separatorControl1
            // 
            separatorControl1.Location = new System.Drawing.Point(12, 96);
            separatorControl1.Name = "separatorControl1";
            separatorControl1.Padding = new System.Windows.Forms.Padding(0);
            separatorControl1.Size = new System.Drawing.Size(547, 23);
            separatorControl1.TabIndex = 3;
            // 
            // lbCurrentFile
            // 
            this.lbCurrentFile.Location = new System.Drawing.Point(12, 14);
            this.lbCurrentFile.Name = "lbCurrentFile";
            this.lbCurrentFile.Size = new System.Drawing.Size(56, 13);
            this.lbCurrentFile.TabIndex = 0;
            this.lbCurrentFile.Text = "Current File";
            // 
            // pbCurrent
            // 
            this.pbCurrent.Location = new System.Drawing.Point(12, 33);
            this.pbCurrent.Name = "pbCurrent";
            this.pbCurrent.Size = new System.Drawing.Size(547, 15);
            this.pbCurrent.TabIndex = 1;
            // 
            // pbOverall
            // 
            this.pbOverall.Location = new System.Drawing.Point(12, 74);
            this.pbOverall.Name = "pbOverall";
            this.pbOverall.Size = new System.Drawing.Size(547, 15);
            this.pbOverall.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(484, 126);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            // 
            // InstallationProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(572, 165);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(separatorControl1);
            this.Controls.Add(label2);
            this.Controls.Add(this.pbOverall);
            this.Controls.Add(this.pbCurrent);
            this.Controls.Add(this.lbCurrentFile);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "InstallationProgressForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Installation Progress";
            ((System.ComponentModel.ISupportInitialize)(separatorControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbCurrent.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbOverall.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.LabelControl lbCurrentFile;
        private DevExpress.XtraEditors.ProgressBarControl pbCurrent;
        private DevExpress.XtraEditors.ProgressBarControl pbOverall;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
    }
}
