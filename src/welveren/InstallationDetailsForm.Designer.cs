namespace welveren
{
    partial class InstallationDetailsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            btnInstall = new DevExpress.XtraEditors.SimpleButton();
            btnCancel = new DevExpress.XtraEditors.SimpleButton();
            separatorControl1 = new DevExpress.XtraEditors.SeparatorControl();
            dlgFolder = new DevExpress.XtraEditors.XtraFolderBrowserDialog(components);
            grpInstallProfile = new DevExpress.XtraEditors.GroupControl();
            chkTypeCustom = new DevExpress.XtraEditors.CheckEdit();
            chkTypeFull = new DevExpress.XtraEditors.CheckEdit();
            chkTypeRec = new DevExpress.XtraEditors.CheckEdit();
            chkTypeMin = new DevExpress.XtraEditors.CheckEdit();
            grpShortcuts = new DevExpress.XtraEditors.GroupControl();
            chkLinkDesktop = new DevExpress.XtraEditors.CheckEdit();
            chkLinkMenu = new DevExpress.XtraEditors.CheckEdit();
            grpLocations = new DevExpress.XtraEditors.GroupControl();
            labelControl2 = new DevExpress.XtraEditors.LabelControl();
            lbMapDriveError = new DevExpress.XtraEditors.LabelControl();
            lbDataDriveError = new DevExpress.XtraEditors.LabelControl();
            labelControl1 = new DevExpress.XtraEditors.LabelControl();
            txMapFiles = new DevExpress.XtraEditors.ButtonEdit();
            txDataFiles = new DevExpress.XtraEditors.ButtonEdit();
            grpInstallComponents = new DevExpress.XtraEditors.GroupControl();
            tlSumLevels = new DevExpress.XtraTreeList.TreeList();
            treeListColumn5 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            treeListColumn2 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            treeListColumn3 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            treeListColumn4 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            ((System.ComponentModel.ISupportInitialize)separatorControl1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)grpInstallProfile).BeginInit();
            grpInstallProfile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)chkTypeCustom.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)chkTypeFull.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)chkTypeRec.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)chkTypeMin.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)grpShortcuts).BeginInit();
            grpShortcuts.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)chkLinkDesktop.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)chkLinkMenu.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)grpLocations).BeginInit();
            grpLocations.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)txMapFiles.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txDataFiles.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)grpInstallComponents).BeginInit();
            grpInstallComponents.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)tlSumLevels).BeginInit();
            SuspendLayout();
            // 
            // btnInstall
            // 
            btnInstall.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnInstall.Location = new System.Drawing.Point(385, 613);
            btnInstall.Name = "btnInstall";
            btnInstall.Size = new System.Drawing.Size(75, 23);
            btnInstall.TabIndex = 5;
            btnInstall.Text = "Install";
            // 
            // btnCancel
            // 
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(466, 613);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 6;
            btnCancel.Text = "Cancel";
            // 
            // separatorControl1
            // 
            separatorControl1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            separatorControl1.Location = new System.Drawing.Point(12, 584);
            separatorControl1.Name = "separatorControl1";
            separatorControl1.Padding = new System.Windows.Forms.Padding(0);
            separatorControl1.Size = new System.Drawing.Size(529, 23);
            separatorControl1.TabIndex = 6;
            // 
            // dlgFolder
            // 
            dlgFolder.SelectedPath = "xtraFolderBrowserDialog1";
            // 
            // grpInstallProfile
            // 
            grpInstallProfile.Controls.Add(chkTypeCustom);
            grpInstallProfile.Controls.Add(chkTypeFull);
            grpInstallProfile.Controls.Add(chkTypeRec);
            grpInstallProfile.Controls.Add(chkTypeMin);
            grpInstallProfile.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            grpInstallProfile.Location = new System.Drawing.Point(12, 138);
            grpInstallProfile.Name = "grpInstallProfile";
            grpInstallProfile.Size = new System.Drawing.Size(529, 50);
            grpInstallProfile.TabIndex = 7;
            grpInstallProfile.Text = "INSTALLATION PROFILE";
            // 
            // chkTypeCustom
            // 
            chkTypeCustom.Location = new System.Drawing.Point(254, 30);
            chkTypeCustom.Name = "chkTypeCustom";
            chkTypeCustom.Properties.Caption = "Custom";
            chkTypeCustom.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadioButton1;
            chkTypeCustom.Properties.RadioGroupIndex = 0;
            chkTypeCustom.Size = new System.Drawing.Size(65, 20);
            chkTypeCustom.TabIndex = 0;
            chkTypeCustom.TabStop = false;
            chkTypeCustom.ToolTip = "Allows you to manually select any combination of components.";
            // 
            // chkTypeFull
            // 
            chkTypeFull.Location = new System.Drawing.Point(194, 30);
            chkTypeFull.Name = "chkTypeFull";
            chkTypeFull.Properties.Caption = "Full";
            chkTypeFull.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadioButton1;
            chkTypeFull.Properties.RadioGroupIndex = 0;
            chkTypeFull.Size = new System.Drawing.Size(44, 20);
            chkTypeFull.TabIndex = 0;
            chkTypeFull.TabStop = false;
            chkTypeFull.ToolTip = "Installs every available component. For power users with ample disk space.";
            // 
            // chkTypeRec
            // 
            chkTypeRec.Location = new System.Drawing.Point(79, 30);
            chkTypeRec.Name = "chkTypeRec";
            chkTypeRec.Properties.Caption = "Recommended";
            chkTypeRec.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadioButton1;
            chkTypeRec.Properties.RadioGroupIndex = 0;
            chkTypeRec.Size = new System.Drawing.Size(99, 20);
            chkTypeRec.TabIndex = 0;
            chkTypeRec.TabStop = false;
            chkTypeRec.ToolTip = "Installs a curated set of the most frequently used components.";
            // 
            // chkTypeMin
            // 
            chkTypeMin.Location = new System.Drawing.Point(3, 30);
            chkTypeMin.Name = "chkTypeMin";
            chkTypeMin.Properties.Caption = "Minimal";
            chkTypeMin.Properties.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgRadioButton1;
            chkTypeMin.Properties.RadioGroupIndex = 0;
            chkTypeMin.Size = new System.Drawing.Size(60, 20);
            chkTypeMin.TabIndex = 0;
            chkTypeMin.TabStop = false;
            chkTypeMin.ToolTip = "Installs only the mandatory components. Perfect for a quick product preview.";
            // 
            // grpShortcuts
            // 
            grpShortcuts.Controls.Add(chkLinkDesktop);
            grpShortcuts.Controls.Add(chkLinkMenu);
            grpShortcuts.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            grpShortcuts.Location = new System.Drawing.Point(12, 531);
            grpShortcuts.Name = "grpShortcuts";
            grpShortcuts.Size = new System.Drawing.Size(529, 50);
            grpShortcuts.TabIndex = 8;
            grpShortcuts.Text = "SHORTCUTS";
            // 
            // chkLinkDesktop
            // 
            chkLinkDesktop.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            chkLinkDesktop.Location = new System.Drawing.Point(85, 30);
            chkLinkDesktop.Name = "chkLinkDesktop";
            chkLinkDesktop.Properties.AutoWidth = true;
            chkLinkDesktop.Properties.Caption = "Desktop";
            chkLinkDesktop.Size = new System.Drawing.Size(62, 20);
            chkLinkDesktop.TabIndex = 10;
            chkLinkDesktop.ToolTip = "Check this box to add a shortcut to this specific product on your Desktop for quick access.";
            // 
            // chkLinkMenu
            // 
            chkLinkMenu.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            chkLinkMenu.Location = new System.Drawing.Point(3, 30);
            chkLinkMenu.Name = "chkLinkMenu";
            chkLinkMenu.Properties.AutoWidth = true;
            chkLinkMenu.Properties.Caption = "Start Menu";
            chkLinkMenu.Size = new System.Drawing.Size(76, 20);
            chkLinkMenu.TabIndex = 9;
            chkLinkMenu.ToolTip = "Check this box to add a shortcut to this specific product in your Windows Start Menu for quick access.";
            // 
            // grpLocations
            // 
            grpLocations.Controls.Add(labelControl2);
            grpLocations.Controls.Add(lbMapDriveError);
            grpLocations.Controls.Add(lbDataDriveError);
            grpLocations.Controls.Add(labelControl1);
            grpLocations.Controls.Add(txMapFiles);
            grpLocations.Controls.Add(txDataFiles);
            grpLocations.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            grpLocations.Location = new System.Drawing.Point(12, 2);
            grpLocations.Name = "grpLocations";
            grpLocations.Size = new System.Drawing.Size(529, 120);
            grpLocations.TabIndex = 9;
            grpLocations.Text = "FILE LOCATIONS";
            // 
            // labelControl2
            // 
            labelControl2.Location = new System.Drawing.Point(0, 79);
            labelControl2.Name = "labelControl2";
            labelControl2.Size = new System.Drawing.Size(29, 13);
            labelControl2.TabIndex = 3;
            labelControl2.Text = "Maps:";
            // 
            // lbMapDriveError
            // 
            lbMapDriveError.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            lbMapDriveError.Appearance.ForeColor = System.Drawing.Color.Red;
            lbMapDriveError.Appearance.Options.UseForeColor = true;
            lbMapDriveError.Appearance.Options.UseTextOptions = true;
            lbMapDriveError.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            lbMapDriveError.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            lbMapDriveError.Location = new System.Drawing.Point(201, 79);
            lbMapDriveError.Name = "lbMapDriveError";
            lbMapDriveError.Size = new System.Drawing.Size(328, 13);
            lbMapDriveError.TabIndex = 4;
            // 
            // lbDataDriveError
            // 
            lbDataDriveError.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            lbDataDriveError.Appearance.ForeColor = System.Drawing.Color.Red;
            lbDataDriveError.Appearance.Options.UseForeColor = true;
            lbDataDriveError.Appearance.Options.UseTextOptions = true;
            lbDataDriveError.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            lbDataDriveError.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            lbDataDriveError.Location = new System.Drawing.Point(201, 32);
            lbDataDriveError.Name = "lbDataDriveError";
            lbDataDriveError.Size = new System.Drawing.Size(328, 13);
            lbDataDriveError.TabIndex = 5;
            // 
            // labelControl1
            // 
            labelControl1.Location = new System.Drawing.Point(0, 32);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new System.Drawing.Size(27, 13);
            labelControl1.TabIndex = 6;
            labelControl1.Text = "Data:";
            // 
            // txMapFiles
            // 
            txMapFiles.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txMapFiles.Location = new System.Drawing.Point(0, 97);
            txMapFiles.Name = "txMapFiles";
            txMapFiles.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            txMapFiles.Size = new System.Drawing.Size(529, 20);
            txMapFiles.TabIndex = 7;
            txMapFiles.ToolTip = "Specify the folder where the geographic boundary map files for this product will be st" +
    "ored. Click the \'...\' button to browse.";
            // 
            // txDataFiles
            // 
            txDataFiles.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txDataFiles.Location = new System.Drawing.Point(0, 50);
            txDataFiles.Name = "txDataFiles";
            txDataFiles.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton() });
            txDataFiles.Size = new System.Drawing.Size(529, 20);
            txDataFiles.TabIndex = 2;
            txDataFiles.ToolTip = "Specify the folder where the demographic data files for this product will be stored" +
    ". Click the \'...\' button to browse.";
            // 
            // grpInstallComponents
            // 
            grpInstallComponents.Controls.Add(tlSumLevels);
            grpInstallComponents.GroupStyle = DevExpress.Utils.GroupStyle.Light;
            grpInstallComponents.Location = new System.Drawing.Point(12, 204);
            grpInstallComponents.Name = "grpInstallComponents";
            grpInstallComponents.Size = new System.Drawing.Size(529, 311);
            grpInstallComponents.TabIndex = 10;
            grpInstallComponents.Text = "INSTALLATION COMPONENTS";
            // 
            // tlSumLevels
            // 
            tlSumLevels.ActiveFilterEnabled = false;
            tlSumLevels.Anchor = System.Windows.Forms.AnchorStyles.None;
            tlSumLevels.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] { treeListColumn5, treeListColumn1, treeListColumn2, treeListColumn3, treeListColumn4 });
            tlSumLevels.Location = new System.Drawing.Point(0, 34);
            tlSumLevels.Name = "tlSumLevels";
            tlSumLevels.OptionsCustomization.AllowFilter = false;
            tlSumLevels.OptionsCustomization.AllowQuickHideColumns = false;
            tlSumLevels.OptionsCustomization.AllowSort = false;
            tlSumLevels.OptionsFilter.AllowFilterEditor = false;
            tlSumLevels.OptionsMenu.EnableColumnMenu = false;
            tlSumLevels.OptionsMenu.EnableFooterMenu = false;
            tlSumLevels.OptionsMenu.EnableNodeMenu = false;
            tlSumLevels.OptionsView.ShowRoot = false;
            tlSumLevels.Size = new System.Drawing.Size(529, 272);
            tlSumLevels.TabIndex = 3;
            tlSumLevels.ViewStyle = DevExpress.XtraTreeList.TreeListViewStyle.TreeView;
            // 
            // treeListColumn5
            // 
            treeListColumn5.Caption = "Dataset";
            treeListColumn5.FieldName = "Dataset";
            treeListColumn5.Name = "treeListColumn5";
            treeListColumn5.OptionsColumn.AllowEdit = false;
            treeListColumn5.OptionsColumn.ReadOnly = true;
            treeListColumn5.Visible = true;
            treeListColumn5.VisibleIndex = 0;
            // 
            // treeListColumn1
            // 
            treeListColumn1.Caption = "Summary Level";
            treeListColumn1.FieldName = "Name";
            treeListColumn1.Name = "treeListColumn1";
            treeListColumn1.OptionsColumn.AllowEdit = false;
            treeListColumn1.OptionsColumn.ReadOnly = true;
            treeListColumn1.Visible = true;
            treeListColumn1.VisibleIndex = 1;
            treeListColumn1.Width = 96;
            // 
            // treeListColumn2
            // 
            treeListColumn2.Caption = "Description";
            treeListColumn2.FieldName = "Description";
            treeListColumn2.Name = "treeListColumn2";
            treeListColumn2.OptionsColumn.AllowEdit = false;
            treeListColumn2.OptionsColumn.ReadOnly = true;
            treeListColumn2.Visible = true;
            treeListColumn2.VisibleIndex = 2;
            treeListColumn2.Width = 228;
            // 
            // treeListColumn3
            // 
            treeListColumn3.Caption = "Data";
            treeListColumn3.FieldName = "Data";
            treeListColumn3.Name = "treeListColumn3";
            treeListColumn3.Visible = true;
            treeListColumn3.VisibleIndex = 3;
            treeListColumn3.Width = 90;
            // 
            // treeListColumn4
            // 
            treeListColumn4.Caption = "Map";
            treeListColumn4.FieldName = "Map";
            treeListColumn4.Name = "treeListColumn4";
            treeListColumn4.Visible = true;
            treeListColumn4.VisibleIndex = 4;
            treeListColumn4.Width = 90;
            // 
            // InstallationDetailsForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(553, 648);
            Controls.Add(grpInstallComponents);
            Controls.Add(grpShortcuts);
            Controls.Add(grpLocations);
            Controls.Add(grpInstallProfile);
            Controls.Add(separatorControl1);
            Controls.Add(btnCancel);
            Controls.Add(btnInstall);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "InstallationDetailsForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Installation Details";
            ((System.ComponentModel.ISupportInitialize)separatorControl1).EndInit();
            ((System.ComponentModel.ISupportInitialize)grpInstallProfile).EndInit();
            grpInstallProfile.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)chkTypeCustom.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)chkTypeFull.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)chkTypeRec.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)chkTypeMin.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)grpShortcuts).EndInit();
            grpShortcuts.ResumeLayout(false);
            grpShortcuts.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)chkLinkDesktop.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)chkLinkMenu.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)grpLocations).EndInit();
            grpLocations.ResumeLayout(false);
            grpLocations.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)txMapFiles.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)txDataFiles.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)grpInstallComponents).EndInit();
            grpInstallComponents.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)tlSumLevels).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.SimpleButton btnInstall;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.SeparatorControl separatorControl1;
        private DevExpress.XtraEditors.XtraFolderBrowserDialog dlgFolder;
        private DevExpress.XtraEditors.GroupControl grpInstallProfile;
        private DevExpress.XtraEditors.GroupControl grpShortcuts;
        private DevExpress.XtraEditors.CheckEdit chkTypeCustom;
        private DevExpress.XtraEditors.CheckEdit chkTypeFull;
        private DevExpress.XtraEditors.CheckEdit chkTypeRec;
        private DevExpress.XtraEditors.CheckEdit chkTypeMin;
        private DevExpress.XtraEditors.CheckEdit chkLinkDesktop;
        private DevExpress.XtraEditors.CheckEdit chkLinkMenu;
        private DevExpress.XtraEditors.GroupControl grpLocations;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.LabelControl lbMapDriveError;
        private DevExpress.XtraEditors.LabelControl lbDataDriveError;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.ButtonEdit txMapFiles;
        private DevExpress.XtraEditors.ButtonEdit txDataFiles;
        private DevExpress.XtraEditors.GroupControl grpInstallComponents;
        private DevExpress.XtraTreeList.TreeList tlSumLevels;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn1;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn2;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn3;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn4;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn5;
    }
}
