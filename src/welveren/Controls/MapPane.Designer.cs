namespace welveren.Controls
{
    partial class MapPane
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DevExpress.XtraMap.MapOverlay mapOverlay1 = new DevExpress.XtraMap.MapOverlay();
            DevExpress.XtraMap.MapOverlayTextItem mapOverlayTextItem1 = new DevExpress.XtraMap.MapOverlayTextItem();
            this.mapControl = new WelveRenMapControl();
            this.imageLayer1 = new DevExpress.XtraMap.ImageLayer();
            this.openStreetMapDataProvider1 = new DevExpress.XtraMap.OpenStreetMapDataProvider();
            this.imageLayer2 = new DevExpress.XtraMap.ImageLayer();
            this.imageTileDataProvider1 = new DevExpress.XtraMap.ImageTileDataProvider();
            this.vectorItemsLayer1 = new DevExpress.XtraMap.VectorItemsLayer();
            this.geoSelectRadiusPane = new GeoSelectRadiusPane();
            this.geoSelectRectPane = new GeoSelectRectPane();
            this.thematicMapPane = new ThematicMapPane();
            this.messagePane1 = new MessagePane();
            ((System.ComponentModel.ISupportInitialize)(this.mapControl)).BeginInit();
            this.SuspendLayout();
            // 
            // mapControl
            // 
            this.mapControl.CenterPoint = new DevExpress.XtraMap.GeoPoint(38.842734D, -98.00651D);
            this.mapControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mapControl.EnableRotation = false;
            this.mapControl.Layers.Add(this.imageLayer1);
            this.mapControl.Layers.Add(this.imageLayer2);
            this.mapControl.Layers.Add(this.vectorItemsLayer1);
            this.mapControl.Location = new System.Drawing.Point(0, 244);
            this.mapControl.MaxZoomLevel = 16D;
            this.mapControl.Mode = WelveRenMapControl.MapMode.None;
            this.mapControl.Name = "mapControl";
            this.mapControl.NavigationPanelOptions.Visible = false;
            mapOverlay1.Alignment = System.Drawing.ContentAlignment.BottomRight;
            mapOverlay1.BackgroundStyle.Fill = System.Drawing.Color.Transparent;
            mapOverlayTextItem1.Alignment = System.Drawing.ContentAlignment.BottomRight;
            mapOverlayTextItem1.BackgroundStyle.Fill = System.Drawing.Color.Transparent;
            mapOverlayTextItem1.HotTrackedStyle.Fill = System.Drawing.Color.Transparent;
            mapOverlayTextItem1.Text = "Map data © OpenStreetMap contributors, Imagery © TorneRen, Inc.";
            mapOverlayTextItem1.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            mapOverlayTextItem1.TextStyle.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            mapOverlayTextItem1.TextStyle.TextColor = System.Drawing.Color.DarkGray;
            mapOverlay1.Items.Add(mapOverlayTextItem1);
            this.mapControl.Overlays.Add(mapOverlay1);
            this.mapControl.SelectionMode = DevExpress.XtraMap.ElementSelectionMode.None;
            this.mapControl.ShowLoadingMessage = false;
            this.mapControl.SearchPanelOptions.Visible = false;
            this.mapControl.Size = new System.Drawing.Size(486, 224);
            this.mapControl.TabIndex = 0;
            this.mapControl.ZoomLevel = 5D;
            // 
            // imageLayer1
            // 
            this.imageLayer1.DataProvider = this.openStreetMapDataProvider1;
            this.imageLayer1.Name = "Tiles";
            // 
            // openStreetMapDataProvider1
            // 
            this.openStreetMapDataProvider1.TileUriTemplate = "http://{0}.tiles.example/{1}/{2}/{3}.png";
            // 
            // imageLayer2
            // 
            this.imageLayer2.DataProvider = this.imageTileDataProvider1;
            this.imageLayer2.EnableAntialiasing = DevExpress.Utils.DefaultBoolean.False;
            this.imageLayer2.Name = "Solid";
            this.imageLayer2.Visible = false;
            // 
            // geoSelectRadiusPane
            // 
            this.geoSelectRadiusPane.Dock = System.Windows.Forms.DockStyle.Top;
            this.geoSelectRadiusPane.Location = new System.Drawing.Point(0, 144);
            this.geoSelectRadiusPane.Name = "geoSelectRadiusPane";
            this.geoSelectRadiusPane.Size = new System.Drawing.Size(486, 100);
            this.geoSelectRadiusPane.TabIndex = 5;
            this.geoSelectRadiusPane.Visible = false;
            // 
            // geoSelectRectPane
            // 
            this.geoSelectRectPane.Dock = System.Windows.Forms.DockStyle.Top;
            this.geoSelectRectPane.Location = new System.Drawing.Point(0, 44);
            this.geoSelectRectPane.Name = "geoSelectRectPane";
            this.geoSelectRectPane.Size = new System.Drawing.Size(486, 100);
            this.geoSelectRectPane.TabIndex = 10;
            this.geoSelectRectPane.Visible = false;
            // 
            // thematicMapPane
            // 
            this.thematicMapPane.Dock = System.Windows.Forms.DockStyle.Right;
            this.thematicMapPane.Location = new System.Drawing.Point(486, 44);
            this.thematicMapPane.Name = "thematicMapPane";
            this.thematicMapPane.Size = new System.Drawing.Size(218, 424);
            this.thematicMapPane.TabIndex = 15;
            this.thematicMapPane.Visible = false;
            // 
            // messagePane1
            // 
            this.messagePane1.Dock = System.Windows.Forms.DockStyle.Top;
            this.messagePane1.Location = new System.Drawing.Point(0, 0);
            this.messagePane1.Name = "messagePane1";
            this.messagePane1.Size = new System.Drawing.Size(704, 44);
            this.messagePane1.TabIndex = 16;
            this.messagePane1.Visible = false;
            // 
            // MapPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mapControl);
            this.Controls.Add(this.geoSelectRadiusPane);
            this.Controls.Add(this.geoSelectRectPane);
            this.Controls.Add(this.thematicMapPane);
            this.Controls.Add(this.messagePane1);
            this.Name = "MapPane";
            this.Size = new System.Drawing.Size(704, 468);
            ((System.ComponentModel.ISupportInitialize)(this.mapControl)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private WelveRenMapControl mapControl;
        private DevExpress.XtraMap.ImageLayer imageLayer1;
        private DevExpress.XtraMap.VectorItemsLayer vectorItemsLayer1;
        private GeoSelectRadiusPane geoSelectRadiusPane;
        private GeoSelectRectPane geoSelectRectPane;
        private ThematicMapPane thematicMapPane;
        private DevExpress.XtraMap.OpenStreetMapDataProvider openStreetMapDataProvider1;
        private MessagePane messagePane1;
        private DevExpress.XtraMap.ImageLayer imageLayer2;
        private DevExpress.XtraMap.ImageTileDataProvider imageTileDataProvider1;
    }
}
