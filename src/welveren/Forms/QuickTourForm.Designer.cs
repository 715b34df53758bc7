using System.Windows.Forms;

namespace welveren.Forms
{
    partial class QuickTourForm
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
            pictureBox1 = new PictureBox();
            separatorControl1 = new DevExpress.XtraEditors.SeparatorControl();
            btnPrev = new DevExpress.XtraEditors.SimpleButton();
            btnNext = new DevExpress.XtraEditors.SimpleButton();
            chkSuppress = new DevExpress.XtraEditors.CheckEdit();
            btnClose = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)separatorControl1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)chkSuppress.Properties).BeginInit();
            SuspendLayout();
            // 
            // pictureBox1
            // 
            pictureBox1.Image = Properties.Resources.Step1_0;
            pictureBox1.Location = new System.Drawing.Point(12, 12);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(800, 420);
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            // 
            // separatorControl1
            // 
            separatorControl1.AutoSizeMode = true;
            separatorControl1.Location = new System.Drawing.Point(12, 438);
            separatorControl1.Name = "separatorControl1";
            separatorControl1.Padding = new Padding(0, 9, 0, 9);
            separatorControl1.Size = new System.Drawing.Size(802, 19);
            separatorControl1.TabIndex = 1;
            // 
            // btnPrev
            // 
            btnPrev.Location = new System.Drawing.Point(310, 463);
            btnPrev.Name = "btnPrev";
            btnPrev.Size = new System.Drawing.Size(100, 25);
            btnPrev.TabIndex = 3;
            btnPrev.Text = "<< Back";
            btnPrev.Click += btnPrev_Click;
            // 
            // btnNext
            // 
            btnNext.Location = new System.Drawing.Point(416, 463);
            btnNext.Name = "btnNext";
            btnNext.Size = new System.Drawing.Size(100, 25);
            btnNext.TabIndex = 3;
            btnNext.Text = "Next >>";
            btnNext.Click += btnNext_Click;
            // 
            // chkSuppress
            // 
            chkSuppress.Location = new System.Drawing.Point(12, 466);
            chkSuppress.Name = "chkSuppress";
            chkSuppress.Properties.AutoWidth = true;
            chkSuppress.Properties.Caption = "Don't show this again";
            chkSuppress.Size = new System.Drawing.Size(125, 20);
            chkSuppress.TabIndex = 4;
            // 
            // btnClose
            // 
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new System.Drawing.Point(712, 463);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(100, 25);
            btnClose.TabIndex = 5;
            btnClose.Text = "Close";
            // 
            // QuickTourForm
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new System.Drawing.Size(826, 505);
            Controls.Add(btnClose);
            Controls.Add(chkSuppress);
            Controls.Add(btnNext);
            Controls.Add(btnPrev);
            Controls.Add(separatorControl1);
            Controls.Add(pictureBox1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "QuickTourForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Quick Tour";
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ((System.ComponentModel.ISupportInitialize)separatorControl1).EndInit();
            ((System.ComponentModel.ISupportInitialize)chkSuppress.Properties).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private PictureBox pictureBox1;
        private DevExpress.XtraEditors.SeparatorControl separatorControl1;
        private DevExpress.XtraEditors.SimpleButton btnPrev;
        private DevExpress.XtraEditors.SimpleButton btnNext;
        private DevExpress.XtraEditors.CheckEdit chkSuppress;
        private DevExpress.XtraEditors.SimpleButton btnClose;
    }
}
