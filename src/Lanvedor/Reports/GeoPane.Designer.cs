namespace Lanvedor.Reports
{
    partial class GeoPane
    {
        private System.ComponentModel.IContainer? components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            tvGeos = new DevExpress.XtraTreeList.TreeList();
            ((System.ComponentModel.ISupportInitialize)tvGeos).BeginInit();
            SuspendLayout();
            // 
            // tvGeos
            // 
            tvGeos.Dock = System.Windows.Forms.DockStyle.Fill;
            tvGeos.Location = new System.Drawing.Point(0, 0);
            tvGeos.Name = "tvGeos";
            tvGeos.OptionsBehavior.Editable = false;
            tvGeos.OptionsBehavior.ReadOnly = true;
            tvGeos.OptionsFind.AllowFindPanel = false;
            tvGeos.OptionsMenu.EnableColumnMenu = false;
            tvGeos.OptionsMenu.EnableFooterMenu = false;
            tvGeos.OptionsMenu.EnableNodeMenu = false;
            tvGeos.OptionsSelection.KeepSelectedOnClick = true;
            tvGeos.OptionsSelection.MultiSelect = true;
            tvGeos.OptionsSelection.MultiSelectMode = DevExpress.XtraTreeList.TreeListMultiSelectMode.CellSelect;
            tvGeos.OptionsSelection.SelectNodesOnRightClick = true;
            tvGeos.OptionsView.RootCheckBoxStyle = DevExpress.XtraTreeList.NodeCheckBoxStyle.Check;
            tvGeos.Size = new System.Drawing.Size(335, 297);
            tvGeos.TabIndex = 4;
            tvGeos.ViewStyle = DevExpress.XtraTreeList.TreeListViewStyle.TreeList;
            // 
            // GeoPane
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tvGeos);
            Name = "GeoPane";
            Size = new System.Drawing.Size(335, 297);
            ((System.ComponentModel.ISupportInitialize)tvGeos).EndInit();
            ResumeLayout(false);
        }

        private DevExpress.XtraTreeList.TreeList tvGeos = null!;
    }
}
