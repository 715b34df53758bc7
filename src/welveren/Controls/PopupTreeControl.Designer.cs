using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;

namespace welveren.Controls
{
	partial class PopupTreeControl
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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			treeList1 = new NoFocusTreeList();
			((System.ComponentModel.ISupportInitialize)treeList1).BeginInit();
			SuspendLayout();

			treeList1.Dock = DockStyle.Fill;
			treeList1.Location = new System.Drawing.Point(0, 0);
			treeList1.Name = "treeList1";
			treeList1.Size = new System.Drawing.Size(150, 150);
			treeList1.TabIndex = 0;
			// 
			// PopupTreeControl
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(treeList1);
			Name = "PopupTreeControl";
			((System.ComponentModel.ISupportInitialize)treeList1).EndInit();
			ResumeLayout(false);
		}

		#endregion

		private NoFocusTreeList treeList1;
	}
}
