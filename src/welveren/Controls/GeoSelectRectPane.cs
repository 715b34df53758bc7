/*
 * Collects two latitude/longitude corners in four button editors and turns them into a rectangular
 * map selection request. Every edit re-runs ValidateCoordinates, which enables the Replace, Add
 * and Remove buttons only while all four values parse and lie in range. A button click goes
 * through FireEvent, which builds MapBounds from the text and raises SelectionRequested with the
 * chosen modifier. Each editor's button raises GeocodingButtonClicked with false for the first
 * corner and true for the second, and a host can answer with SetLatLon using the same flag.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static MiscUtils.Event;

namespace welveren.Controls
{
    public class GeoSelectRectPane : XtraUserControl
    {
        /// <summary>
        /// Carries a RectangularSelection that pairs the modifier with the bounds built from the
        /// four editors.
        /// </summary>
        public event EventHandler<WelveRenMapControl.RegionSelectionEventArgs>? SelectionRequested;
        public event EventHandler? CloseButtonClicked;
        public event EventHandler<bool>? GeocodingButtonClicked;

        public GeoSelectRectPane()
        {
            InitializeComponent();
            closeButton.Click += (_, _) => this.Fire( CloseButtonClicked);
            // Empty editors fail to parse, so the three action buttons start disabled.
            ValidateCoordinates();
        }

        private void OnCoordinateValueChanged(object sender, EventArgs e)
        {
            ValidateCoordinates();
        }

        private void ValidateCoordinates()
        {
            // All four values must pass: latitudes in -90..90 and longitudes in -180..180, with
            // the ends included. The corners may come in any order. For example, lat1 "91"
            // disables all three buttons.
            btnReplace.Enabled = btnAdd.Enabled = btnRemove.Enabled = 
                double.TryParse(txLat1.Text, out double lat1) && lat1 >= -90 && lat1 <= 90 &&
                double.TryParse(txLat2.Text, out double lat2) && lat2 >= -90 && lat2 <= 90 &&
                double.TryParse(txLon1.Text, out double lon1) && lon1 >= -180 && lon1 <= 180 &&
                double.TryParse(txLon2.Text, out double lon2) && lon2 >= -180 && lon2 <= 180;
        }

        private void OnReplaceButtonClick(object sender, EventArgs e)
        {
            FireEvent(WelveRenMapControl.SelectionModifier.Replace);
        }

        private void OnAddButtonClick(object sender, EventArgs e)
        {
            FireEvent(WelveRenMapControl.SelectionModifier.Add);
        }

        private void OnRemoveButtonClick(object sender, EventArgs e)
        {
            FireEvent(WelveRenMapControl.SelectionModifier.Remove);
        }

        private void FireEvent(WelveRenMapControl.SelectionModifier modifier)
        {
            // MapBounds takes longitude first, so the corners become (lon1, lat1) and (lon2,
            // lat2). Nothing is raised if any field fails to parse.
            if (double.TryParse(txLat1.Text, out double lat1) && double.TryParse(txLon1.Text, out double lon1) &&
                double.TryParse(txLat2.Text, out double lat2) && double.TryParse(txLon2.Text, out double lon2))
            {
                this.Fire(SelectionRequested, new WelveRenMapControl.RegionSelectionEventArgs(
                    new WelveRenMapControl.RectangularSelection(
                        modifier, new DevExpress.Map.MapBounds(lon1, lat1, lon2, lat2))));
            }
        }

        /// <summary>
        /// The flag matches the value GeocodingButtonClicked sent, so true fills the second-corner
        /// editors. Values are written with six decimals in the current culture, for example 52.1
        /// becomes "52.100000". TryParse also reads in the current culture, so the text parses
        /// back.
        /// </summary>
        internal void SetLatLon(double lat, double lon, bool isBottomRightCornerCoords)
        {
            if (isBottomRightCornerCoords)
            {
                txLat2.Text = lat.ToString("F6");
                txLon2.Text = lon.ToString("F6");
            }
            else
            {
                txLat1.Text = lat.ToString("F6");
                txLon1.Text = lon.ToString("F6");
            }
        }

        private void On1stCornerButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Both first-corner editors share this handler, and the second-corner editors share
            // the one below.
            this.Fire(GeocodingButtonClicked, false);
        }

        private void On2ndCornerButtonClick(object sender, ButtonPressedEventArgs e)
        {
            this.Fire(GeocodingButtonClicked, true);
        }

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            btnRemove = new SimpleButton();
            btnAdd = new SimpleButton();
            btnReplace = new SimpleButton();
            separatorControl1 = new SeparatorControl();
            txLon1 = new ButtonEdit();
            txLat1 = new ButtonEdit();
            txLat2 = new ButtonEdit();
            txLon2 = new ButtonEdit();
            closeButton = new CloseButton();
            LabelControl labelControl2 = new LabelControl();
            LabelControl labelControl1 = new LabelControl();
            LabelControl labelControl3 = new LabelControl();
            LabelControl labelControl4 = new LabelControl();
            ((System.ComponentModel.ISupportInitialize)separatorControl1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txLon1.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txLat1.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txLat2.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)txLon2.Properties).BeginInit();
            SuspendLayout();
            // 
            // labelControl2
            // 
            labelControl2.Location = new System.Drawing.Point(310, 17);
            labelControl2.Name = "labelControl2";
            labelControl2.Size = new System.Drawing.Size(58, 13);
            labelControl2.TabIndex = 5;
            labelControl2.Text = "2nd Corner:";
            labelControl2.ToolTip = "Enter the latitude and longitude for the opposite corner of the selection rectangle.";
            // 
            // labelControl1
            // 
            labelControl1.Location = new System.Drawing.Point(43, 17);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new System.Drawing.Size(55, 13);
            labelControl1.TabIndex = 1;
            labelControl1.Text = "1st Corner:";
            labelControl1.ToolTip = "Enter the latitude and longitude for the first corner of the selection rectangle.";
            // 
            // labelControl3
            // 
            labelControl3.Location = new System.Drawing.Point(189, 17);
            labelControl3.Name = "labelControl3";
            labelControl3.Size = new System.Drawing.Size(4, 13);
            labelControl3.TabIndex = 3;
            labelControl3.Text = ",";
            // 
            // labelControl4
            // 
            labelControl4.Location = new System.Drawing.Point(459, 17);
            labelControl4.Name = "labelControl4";
            labelControl4.Size = new System.Drawing.Size(4, 13);
            labelControl4.TabIndex = 7;
            labelControl4.Text = ",";
            // 
            // btnRemove
            // 
            btnRemove.Location = new System.Drawing.Point(366, 67);
            btnRemove.Name = "btnRemove";
            btnRemove.Size = new System.Drawing.Size(125, 23);
            btnRemove.TabIndex = 12;
            btnRemove.Text = "Remove from Selection";
            btnRemove.ToolTip = "Click to remove all geographies within the defined rectangle from your current selection.";
            btnRemove.Click += OnRemoveButtonClick;
            // 
            // btnAdd
            // 
            btnAdd.Location = new System.Drawing.Point(235, 67);
            btnAdd.Name = "btnAdd";
            btnAdd.Size = new System.Drawing.Size(125, 23);
            btnAdd.TabIndex = 11;
            btnAdd.Text = "Add to Selection";
            btnAdd.ToolTip = "Click to add all geographies within the defined rectangle to your current selection.";
            btnAdd.Click += OnAddButtonClick;
            // 
            // btnReplace
            // 
            btnReplace.Location = new System.Drawing.Point(104, 67);
            btnReplace.Name = "btnReplace";
            btnReplace.Size = new System.Drawing.Size(125, 23);
            btnReplace.TabIndex = 10;
            btnReplace.Text = "Replace Selection";
            btnReplace.ToolTip = "Click to select all geographies within the defined rectangle, replacing any current selection.";
            btnReplace.Click += OnReplaceButtonClick;
            // 
            // separatorControl1
            // 
            separatorControl1.Location = new System.Drawing.Point(43, 49);
            separatorControl1.Margin = new System.Windows.Forms.Padding(0);
            separatorControl1.Name = "separatorControl1";
            separatorControl1.Padding = new System.Windows.Forms.Padding(0);
            separatorControl1.Size = new System.Drawing.Size(509, 10);
            separatorControl1.TabIndex = 9;
            // 
            // txLon1
            // 
            txLon1.Location = new System.Drawing.Point(196, 14);
            txLon1.Name = "txLon1";
            txLon1.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Redo) });
            txLon1.Size = new System.Drawing.Size(86, 20);
            txLon1.TabIndex = 4;
            txLon1.ToolTip = "Enter the latitude and longitude for the first corner of the selection rectangle.";
            txLon1.ButtonClick += On1stCornerButtonClick;
            txLon1.EditValueChanged += OnCoordinateValueChanged;
            // 
            // txLat1
            // 
            txLat1.EditValue = "";
            txLat1.Location = new System.Drawing.Point(100, 14);
            txLat1.Name = "txLat1";
            txLat1.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Redo) });
            txLat1.Size = new System.Drawing.Size(86, 20);
            txLat1.TabIndex = 2;
            txLat1.ToolTip = "Enter the latitude and longitude for the first corner of the selection rectangle.";
            txLat1.ButtonClick += On1stCornerButtonClick;
            txLat1.EditValueChanged += OnCoordinateValueChanged;
            // 
            // txLat2
            // 
            txLat2.EditValue = "";
            txLat2.Location = new System.Drawing.Point(370, 14);
            txLat2.Name = "txLat2";
            txLat2.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Redo) });
            txLat2.Size = new System.Drawing.Size(86, 20);
            txLat2.TabIndex = 6;
            txLat2.ToolTip = "Enter the latitude and longitude for the opposite corner of the selection rectangle.";
            txLat2.ButtonClick += On2ndCornerButtonClick;
            txLat2.EditValueChanged += OnCoordinateValueChanged;
            // 
            // txLon2
            // 
            txLon2.Location = new System.Drawing.Point(466, 14);
            txLon2.Name = "txLon2";
            txLon2.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Redo) });
            txLon2.Size = new System.Drawing.Size(86, 20);
            txLon2.TabIndex = 8;
            txLon2.ToolTip = "Enter the latitude and longitude for the opposite corner of the selection rectangle.";
            txLon2.ButtonClick += On2ndCornerButtonClick;
            txLon2.EditValueChanged += OnCoordinateValueChanged;
            // 
            // closeButton
            // 
            closeButton.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            closeButton.Location = new System.Drawing.Point(12, 44);
            closeButton.Name = "closeButton";
            closeButton.Size = new System.Drawing.Size(21, 20);
            closeButton.TabIndex = 0;
            // 
            // GeoSelectRectPane
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(btnRemove);
            Controls.Add(btnAdd);
            Controls.Add(btnReplace);
            Controls.Add(separatorControl1);
            Controls.Add(labelControl2);
            Controls.Add(labelControl4);
            Controls.Add(labelControl3);
            Controls.Add(labelControl1);
            Controls.Add(txLon2);
            Controls.Add(txLon1);
            Controls.Add(txLat2);
            Controls.Add(txLat1);
            Controls.Add(closeButton);
            Name = "GeoSelectRectPane";
            Size = new System.Drawing.Size(624, 100);
            ((System.ComponentModel.ISupportInitialize)separatorControl1).EndInit();
            ((System.ComponentModel.ISupportInitialize)txLon1.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)txLat1.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)txLat2.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)txLon2.Properties).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private IContainer components;
        private SimpleButton btnRemove;
        private SimpleButton btnAdd;
        private SimpleButton btnReplace;
        private SeparatorControl separatorControl1;
        private ButtonEdit txLon1;
        private ButtonEdit txLat1;
        private ButtonEdit txLat2;
        private ButtonEdit txLon2;
        private CloseButton closeButton;
    }
}
