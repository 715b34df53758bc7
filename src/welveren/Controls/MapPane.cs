/*
 * Shows the boundaries of the current summary level on a map control and keeps them in step with a
 * DefaultRequestHost. Host events trigger boundary reloads, redraws, thematic rebuilds and zooms,
 * while map clicks, region selections and panel requests send geography selection and focus back
 * to the host. Viewport changes restart a timer, and the timer runs a background task that reads
 * boundaries through a per-zoom BoundaryReader and swaps a new MapItemStorage into the vector
 * layer. The map items carry only transparent colors: DrawMapItem works out every fill per mode,
 * and ForceRedrawMap makes the layer ask for them again. Boundary loads and thematic computations
 * each keep their own cancellation source and task, and a new request cancels and waits for the
 * one before it.
 */
using DevExpress.Utils;
using DevExpress.Utils.Extensions;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraMap;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using welveren.DataManagement;
using MiscUtils;
using Spatial;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Point = Spatial.Point;
using Rectangle = Spatial.Rectangle;

namespace welveren.Controls
{
    public partial class MapPane : XtraUserControl
    {
        /// <summary>
        /// Its ColorizeElement does nothing, because real fills come from OnMapControlDrawMapItem.
        /// The class only exists so that Refresh can raise the protected change notification from
        /// outside the colorizer.
        /// </summary>
        internal class DummyColorizer : MapColorizer
        {
            public override void ColorizeElement(IColorizerElement element)
            {
            }

            /// <summary>
            /// Called by ForceRedrawMap, under the pane's lock, whenever selection, focus,
            /// clustering or thematic data change without any change to the items themselves.
            /// </summary>
            public void Refresh()
            {
                OnColorizerChanged();
            }
        }

        /// <summary>
        /// The delay, in milliseconds, between the last viewport change and the boundary reload it
        /// triggers.
        /// </summary>
        private const int MAP_UPDATE_TIMER_PERIOD = 100;
        /// <summary>
        /// It is created stopped and works as a debounce: OnViewportChanged keeps moving its due
        /// time 100 ms ahead, and OnMapUpdateTimer stops it before loading.
        /// </summary>
        private readonly System.Threading.Timer mapUpdateTimer;

        /// <summary>
        /// This reader matches the current integer zoom level and is owned by DoUpdateMap, which
        /// replaces it when the zoom changes. It is disposed when the table source changes or the
        /// parent form closes.
        /// </summary>
        BoundaryReader reader = null;
        /// <summary>
        /// This reader is opened at zoom level 0 for the current summary level, and it is null when
        /// the map is unavailable. Selection, zoom-to-geography and focus lookups use it for MBRs
        /// and centers, and its AreaCount sets the initial zoom.
        /// </summary>
        BoundaryReader zoom0Reader = null;

        private DefaultRequestHost? host;

        /// <summary>
        /// The first color of the BlueWarmPalette serves as the base tint for selection, highlight
        /// and outline colors. Alpha values of 16, 32 and 64 mark hover, selection and focus.
        /// </summary>
        private readonly Color mapColor = DevExpress.XtraTreeMap.Palette.BlueWarmPalette[0];
        private static readonly Color back = Color.FromArgb(242, 239, 233);      // Color of open street maps background

        /// <summary>
        /// Holds the keys of the geographies last pushed to the vector layer. DoUpdateMap skips the
        /// rebuild when a new viewport needs only keys already in this set at the same zoom.
        /// </summary>
        private HashSet<string> displayedGeographies = new HashSet<string>();
        /// <summary>
        /// The value -1 means nothing has been loaded, so the next DoUpdateMap can never match it
        /// and always rebuilds.
        /// </summary>
        private int displayedGeographiesZoomLevel = -1;

        /// <summary>
        /// Supplies a plain background tile for the hidden "Solid" image layer, which is shown
        /// instead of the street tiles when the host turns map images off.
        /// </summary>
        private sealed class BackgroundImageSource : IImageTileSource
        {
            private readonly System.Drawing.Bitmap bmp;

            public BackgroundImageSource()
            {
                // A single 256×256 bitmap, filled with the background color, is built once and
                // served for every tile.
                bmp = new System.Drawing.Bitmap(256, 256);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    using (SolidBrush brush = new SolidBrush(back))
                    {
                        g.FillRectangle(brush, 0, 0, 256, 256);
                    }
                }
            }

            public string Name
            {
                get
                {
                    return "Background";
                }
            }

            /// <summary>
            /// Returns false so the map does not treat the returned image as its own to dispose.
            /// This matters because every tile shares the same bitmap.
            /// </summary>
            public bool CanDisposeSourceImage
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// Ignores the tile coordinates, level and size, and always returns the shared bitmap.
            /// </summary>
            public Image GetImage(int x, int y, int level, Size size)
            {
                return bmp;
            }
        }

        /// <summary>
        /// Gets the static instance of MapPane
        /// </summary>
        public static MapPane Instance { get; private set; }


        /// <summary>
        /// Constructor
        /// </summary>
        public MapPane()
        {
            // Set before InitializeComponent, so the last MapPane constructed becomes the one that
            // Instance returns.
            Instance = this;

            InitializeComponent();

            // The three side panels are hidden together by Mode, ShowTool and a table source
            // change, so at most one of them is left visible by those paths.
            inputPanels = new Control[]{
                    geoSelectRadiusPane,
                    geoSelectRectPane,
                    thematicMapPane
                };

            // A due time of Timeout.Infinite creates the timer stopped. Its callbacks run on
            // thread-pool threads, so DoUpdateMap started from here runs off the UI thread.
            mapUpdateTimer = new System.Threading.Timer(_ => OnMapUpdateTimer(), null, Timeout.Infinite, MAP_UPDATE_TIMER_PERIOD);

            // A dirty trick - we want the map to display both, vector and raster data on the same layer,
            // so we assign a custom 'dummy' colorizer to the vector layer. This colorizer is the only mechanism
            // we have to notify layer that it's content should be re-rendered.
            vectorItemsLayer1.Colorizer = new DummyColorizer();

            ((LayerBase)vectorItemsLayer1).ViewportChanged += OnViewportChanged;
            mapControl.DrawMapItem += OnMapControlDrawMapItem;
            mapControl.MapItemClick += OnMapControlMapItemClick;
            // A mode change alters the fill rules in OnMapControlDrawMapItem, so the layer must
            // repaint, and the toolbar state depends on the mode.
            mapControl.MapModeChanged += (_, _) =>
            {
                ForceRedrawMap();
                UpdateToolbar();
            };
            mapControl.RegionSelectionComplete += OnComplexSelection;
            // Setting AllowHtmlText lets the tooltip text built in OnMapToolTip use its <b> and
            // <br> tags.
            mapControl.ToolTipController = new ToolTipController() { AllowHtmlText = true };
            mapControl.ToolTipController.GetActiveObjectInfo += OnMapToolTip;

            geoSelectRadiusPane.SelectionRequested += OnComplexSelection;
            geoSelectRadiusPane.CloseButtonClicked += (_, _) => { geoSelectRadiusPane.Hide(); UpdateToolbar(); };
            geoSelectRadiusPane.GeocodingButtonClicked += OnRadiusGeocodingButtonClicked;

            geoSelectRectPane.SelectionRequested += OnComplexSelection;
            geoSelectRectPane.CloseButtonClicked += (_, _) => { geoSelectRectPane.Hide(); UpdateToolbar(); };
            geoSelectRectPane.GeocodingButtonClicked += OnRectGeocodingButtonClicked;

            // Closing the thematic panel leaves thematic mode. It goes back to SimpleSelection
            // when the host has map data, and to None otherwise.
            thematicMapPane.CloseButtonClicked += (_, _) => { thematicMapPane.Hide(); mapControl.Mode = Host.IsMapAvailable ? WelveRenMapControl.MapMode.SimpleSelection : WelveRenMapControl.MapMode.None; UpdateToolbar(); };
            // Option and color changes rebuild the ranges only while thematic mode is active;
            // otherwise they are picked up when Mode switches to ThematicMap.
            thematicMapPane.ThematicMapOptionsChanged += (_, _) => { if (mapControl.Mode == WelveRenMapControl.MapMode.ThematicMap) CreateThematicMap(); };
            thematicMapPane.ThematicMapColorsChanged += (_, _) => { if (mapControl.Mode == WelveRenMapControl.MapMode.ThematicMap) CreateThematicMap(); };
            thematicMapPane.HighlitedRangeChanged += OnHighlitedRangeChanged;

            // The "Solid" layer gets its constant background tiles here, because the designer
            // gives it a provider with no source.
            imageTileDataProvider1.TileSource = new BackgroundImageSource();
        }


        readonly private Control[] inputPanels;

        /// <summary>
        /// Assigns new DefaultRequestHost object
        /// </summary>
        public DefaultRequestHost Host
        {
            get
            {
                return host;
            }
            set
            {
                // Subscribes to the host events that drive every reload, redraw and zoom in this
                // pane. The pane does nothing with host data until a host is assigned.
                host = value;
                if (host != null)
                {
                    host.TableSourceChanged += OnHostTableSourceChanged;
                    host.SelectedTimeSeriesChanged += OnHostSelectedTimeSeriesChanged;
                    host.FocusedGeographyChanged += OnHostFocusedGeographyChanged;
                    host.GeographySelectionChanged += OnHostGeographySelectionChanged;
                    host.ClusteringChanged += OnClusteringChanged;
                    Host.CountSelectionChanged += OnHostCountSelectionChanged;
                    Host.DisplayMapImagesModeChanged += OnHostDisplayMapImagesModeChanged;
                    Host.CreateThematicMapRequested += OnHostCreateThematicMapRequested;
                    Host.AddressAdded += OnHostAddressAdded;
                    Host.AddressListChanged += OnHostAddressListChanged;
                    Host.ZoomToGeoRequested += OnHostZoomToGeoRequested;
                }
            }
        }


        private void OnHostZoomToGeoRequested(object? sender, int geoId)
        {
            // A negative id is ignored, so the host can raise the event without any geography
            // attached.
            if (geoId >= 0)
                ZoomToGeography(geoId);
        }


        private void OnHostAddressAdded(object? sender, (string Item1, double Item2, double Item3) e)
        {
            // The tuple carries the address text, then latitude, then longitude, in the order
            // ZoomToPoint takes them.
            this.SafeBeginInvoke(_ => ZoomToPoint(e.Item2, e.Item3));
        }


        private void OnHostAddressListChanged(object? sender, EventArgs e)
        {
            UpdateMarkers();
        }


        private void OnClusteringChanged(object? sender, EventArgs e)
        {
            ForceRedrawMap();
        }


        private void OnHostCreateThematicMapRequested(object? sender, IVariable vr)
        {
            // The count list is refreshed before SelectedCount is set, so the requested variable
            // can be found among the panel's choices. Setting Mode to ThematicMap then shows the
            // panel and builds the map.
            UpdateThematicMapCountList();

            thematicMapPane.SelectedCount = vr.PropertyName;

            Mode = WelveRenMapControl.MapMode.ThematicMap;
        }

        /// <summary>
        /// The street tiles and the solid background are kept as opposites. With DisplayMapImages
        /// set to true, layer "Tiles" is shown and "Solid" is hidden; with false, the reverse.
        /// </summary>
        private void OnHostDisplayMapImagesModeChanged(object? sender, EventArgs e)
        {
            ((LayerBase)imageLayer2).Visible = !(((LayerBase)imageLayer1).Visible = Host!.DisplayMapImages);
        }


        /// <summary>
        /// Does nothing before a table source has opened the zoom-0 reader or when no map is
        /// available.
        /// </summary>
        internal void ZoomToGeography(int geographyId)
        {
            if (zoom0Reader is not null)
            {
                // The host's unfiltered index is mapped to the global index that the boundary
                // files use, and only the bounding rectangle of the geography is read.
                Rectangle mbr = zoom0Reader.ReadGeo(Host!.GetGeographyIndex(geographyId, Lanvedor.Reports.RequestHost.GeoMappingType.UnfilteredToGlobal)).MBR;

                // Spatial points store longitude in x and latitude in y, while GeoPoint takes
                // latitude first, so the coordinates are swapped.
                GeoPoint topLeft = new GeoPoint(mbr.NW.y, mbr.NW.x);
                GeoPoint bottomRight = new GeoPoint(mbr.SE.y, mbr.SE.x);

                // Queued through SafeBeginInvoke, with the same 0.2 and animation flag that
                // ShowFocusedGeo uses.
                mapControl.SafeBeginInvoke(mc => mc.ZoomToRegion(topLeft, bottomRight, 0.2, true));
            }
        }


        private void OnMapToolTip(object? sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            // Leaves alone any tooltip another handler has already filled in, and ignores controls
            // other than the map.
            if (e.Info is not null || e.SelectedControl != mapControl)
                return;

            MapHitInfo mapHitInfo = mapControl.CalcHitInfo(e.ControlMousePosition);

            // The first argument of ToolTipControlInfo identifies the hovered object. Building it
            // from the table source and the pin's coordinates gives each pushpin its own tooltip
            // identity.
            if (mapHitInfo.InMapPushpin)
                e.Info = new ToolTipControlInfo($"{Host!.TableSource!.sl}:{mapHitInfo.MapPushpin!.Location.GetX()}:{mapHitInfo.MapPushpin!.Location.GetY()}", "<b>" + mapHitInfo.MapPushpin!.Text + "</b>\r\nCtrl + Click to remove.");
            else
            {
                // Only boundary items carry a Geography tag; any other hovered item gets no
                // tooltip.
                Geography? g = mapHitInfo.MapPath?.Tag as Geography;
                if (g is null)
                    return;

                // The first four bytes of the geography's data hold its global index, which is
                // mapped to the unfiltered position the host uses for values, clusters and
                // selection.
                int geoPos = Host!.GetGeographyIndex(BitConverter.ToInt32(g.Data(), 0), Lanvedor.Reports.RequestHost.GeoMappingType.GlobalToUnfiltered);
                string strTolTip = "<b>Area Key:</b> " + g.Key + "<br><b>Area Name:</b> " + g.Name;

                if (mapControl.Mode == WelveRenMapControl.MapMode.ThematicMap)
                {
                    // The first element of ThematicMapOptions is the selected count key, and it is
                    // null when no count is chosen.
                    string countKey = thematicMapPane.ThematicMapOptions.Item1;
                    string strval = string.Empty;

                    if (countKey != null)
                    {
                        strval = Host.GetVariable(countKey).GetRawValue(Host.UnfilteredAdapter!, geoPos, Host.SelectedTimeSeries);

                        if (strval != null)
                        {
                            // Integer values get thousands grouping, so "1234567" becomes
                            // "1,234,567". Other numbers get two decimals, so "1234.5" becomes
                            // "1,234.50". Text that parses as neither is shown as it is.
                            // Separators follow the current culture.
                            if (long.TryParse(strval, out var tmpLong))
                                strval = tmpLong.ToString("##,0");
                            else if (double.TryParse(strval, out var tmpDbl))
                                strval = tmpDbl.ToString("##,0.00");

                            strTolTip += $"<br><br><b>{countKey}:</b> {strval}";
                        }
                    }
                }

                // Cluster labels are stored zero-based, so the label is shown plus one: label 0
                // appears as "Cluster ID: 1".
                var clusteringResult = Host.ClusteringData?.labels;
                if (clusteringResult != null && clusteringResult.ContainsKey(geoPos))
                    strTolTip += $"<br><br><b>Cluster ID:</b> {clusteringResult[geoPos] + 1}";

                // The geography key in the identity makes the tooltip update when the mouse moves
                // from one area to another.
                e.Info = new ToolTipControlInfo(Host.TableSource!.sl + ":" + g.Key, strTolTip);
            }
        }


        /// <summary>
        /// Handles both the region drawn on the map and the Select requests of the radius and
        /// rectangle panels. Nothing happens until a zoom-0 reader exists.
        /// </summary>
        private void OnComplexSelection(object? sender, WelveRenMapControl.RegionSelectionEventArgs e)
        {
            if (zoom0Reader is null)
                return;

            // The selection bounds act as a coarse candidate filter, and testFunc then decides for
            // each candidate record.
            Rectangle rect = e.selection.bounds.Transform(b => new Rectangle(b.Left, b.Top, b.Right, b.Bottom));

            // For a circle, an area is in the selection when the haversine distance from the
            // circle's center to the area's center is below the radius. For any other shape, the
            // area's center must lie inside the bounds.
            var testFunc = e.selection switch
            {
                WelveRenMapControl.CircleSelection circle =>
                    (Func<(ulong num, Rectangle MBR, Point ctr, int arsCount), bool>)(rec =>
                    {
                        var center = new Point(circle.center.GetX(), circle.center.GetY());
                        return SpatialUtils.HaversineDistance(center, rec.ctr) < circle.radius;
                    }),
                _ => (rec => rect.Contains(rec.ctr))
            };

            // Global indexes become unfiltered positions, and areas absent from the host's table
            // map to a negative value and are dropped. The sequence is lazy and is only evaluated
            // inside SelectGeographies.
            var selectedGeos =
                zoom0Reader
                .FindRelatedGeos(rect, testFunc)
                .Select(geo => Host!.GetGeographyIndex(
                    geo,
                    Lanvedor.Reports.RequestHost.GeoMappingType.GlobalToUnfiltered))
                .Where(geo => geo >= 0);

            // Add selects the found areas on top of the current selection, Remove deselects them,
            // and Replace calls the overload without a flag.
            switch (e.selection.selectionModifier)
            {
                case WelveRenMapControl.SelectionModifier.Add:
                    Host!.SelectGeographies(selectedGeos, true);
                    break;
                case WelveRenMapControl.SelectionModifier.Remove:
                    Host!.SelectGeographies(selectedGeos, false);
                    break;
                case WelveRenMapControl.SelectionModifier.Replace:
                    Host!.SelectGeographies(selectedGeos);
                    break;
                default:
                    throw new Exception("Unknown selection modifier");
            }
        }


        /// <summary>
        /// The count list is rebuilt because a removed variable must leave the panel, and an active
        /// thematic map is rebuilt from the new choice.
        /// </summary>
        private void OnHostCountSelectionChanged(object? sender, EventArgs e)
        {
            UpdateThematicMapCountList();
            if (mapControl.Mode == WelveRenMapControl.MapMode.ThematicMap)
                CreateThematicMap();
        }

        /// <summary>
        /// Only the current data is changed, so the highlight shows at once without recomputing the
        /// ranges. With no thematic data, the change is ignored.
        /// </summary>
        private void OnHighlitedRangeChanged(object? sender, EventArgs e)
        {
            if (thematicMapData != null)
            {
                thematicMapData.highlitedRange = thematicMapPane.HighlitedRange;
                ForceRedrawMap();
            }
        }

        /// <summary>
        /// Only numeric variables are offered, because CreateThematicMap converts every value to
        /// double.
        /// </summary>
        private void UpdateThematicMapCountList()
        {
            thematicMapPane.SetCounts(
                Host!.GetSelectedVariables()
                .Where(v => v.Type.IsNumeric())
                .Select(cnt => cnt.PropertyName).ToArray());
        }


        /// <summary>
        /// In thematic mode the ranges depend on which geographies are selected, so they are
        /// recomputed; otherwise only the selection fills change.
        /// </summary>
        private void OnHostGeographySelectionChanged(object? sender, EventArgs e)
        {
            if (mapControl.Mode == WelveRenMapControl.MapMode.ThematicMap)
                CreateThematicMap();
            else
                ForceRedrawMap();
        }

        /// <summary>
        /// Takes the same lock as the storage swap in DoUpdateMap and UpdateMarkers, so a refresh
        /// never interleaves with a change of the layer's data.
        /// </summary>
        private void ForceRedrawMap()
        {
            lock (this)
            {
                if (vectorItemsLayer1.Colorizer is DummyColorizer d)
                    d.Refresh();
            }
        }

        /// <summary>
        /// Set around the SelectGeographies calls made by map clicks, so any focus change raised
        /// during those calls does not pan or zoom the map.
        /// </summary>
        private bool ignoreGeographySelectionChangesFlag = false;

        private void OnHostFocusedGeographyChanged(object? sender, EventArgs e)
        {
            if (!ignoreGeographySelectionChangesFlag)
                ShowFocusedGeo();
        }


        private void OnHostTableSourceChanged(object? sender, Lanvedor.Reports.RequestHost.TableSourceChangedEventArgs e)
        {
            // Counts the decimal digits of a positive number, for example 3142 gives 4. Zero and
            // negative numbers give 0.
            static int CalcOrderNumber(int n)
            {
                int res = 0;
                while (n > 0)
                {
                    n /= 10;
                    res++;
                }
                return res;
            }

            // A map load still running reads through the readers disposed below.
            mapTask?.Wait();

            // Clearing the cache of displayed geographies makes the coming DoUpdateMap rebuild the
            // layer for the new table.
            displayedGeographiesZoomLevel = -1;
            displayedGeographies.Clear();

            // The per-zoom reader is set to null, so DoUpdateMap opens a new one for the new
            // summary level.
            reader?.Dispose();
            reader = null;

            zoom0Reader?.Dispose();

            // Without map data, the message pane tells whether boundaries exist but are not
            // installed (a boundaries file is named) or do not exist at all.
            bool isAvailable = Host!.IsMapAvailable;

            messagePane1.Visible = !isAvailable;

            SummaryLevelInformation lvl = Host.GetSummaryLevelInformation();
            messagePane1.Text = isAvailable
                ? string.Empty
                : lvl.boundariesFile != null
                    ? "Map data is not installed for the selected summary level. You can install additional maps by using 'Change' command in the installer window."
                    : "Map data is not available for the selected summary level.";

            // A fresh zoom-0 reader is opened for the new summary level, or left null when no map
            // is available, which turns off selection and zoom lookups.
            zoom0Reader = isAvailable ? new WelveRenBoundaryReader(lvl.id, 0) : null;

            // Any thematic or tool mode is dropped on a table change.
            mapControl.Mode = isAvailable ? WelveRenMapControl.MapMode.SimpleSelection : WelveRenMapControl.MapMode.None;

            foreach (var r in inputPanels)
                r.Visible = false;

            // An empty storage removes the previous table's boundaries and pins before the new
            // load finishes.
            vectorItemsLayer1.Data = new MapItemStorage();

            if (zoom0Reader is not null)
            {
                // The zoom floor grows with the number of areas. For 3142 areas, 4 digits give
                // (int)(1.45^4) = 4, so 5 + 2 = 7. For fewer than 10 areas it stays at 5, and it
                // never exceeds MaxZoomLevel (16).
                double maxZL = Math.Min(
                    mapControl.MaxZoomLevel,
                    5 + Math.Max(0, (int)Math.Pow(1.45, CalcOrderNumber(zoom0Reader.AreaCount)) - 2));

                // The map is only zoomed in: a view already at or beyond the floor is kept.
                if (mapControl.ZoomLevel < maxZL)
                    mapControl.Zoom(maxZL, false);
            }

            UpdateToolbar();
            UpdateThematicMapCountList();
            DoUpdateMap();
        }

        private void OnMapControlMapItemClick(object? sender, MapItemClickEventArgs e)
        {
            if (e.MouseArgs.Button == MouseButtons.Right)
            {
                // The menu items depend on what ContextMenuHelper finds in the list: an unfiltered
                // geography position for an area, or the pushpin itself.
                DXPopupMenu m = new DXPopupMenu(mapControl);
                var l = new List<object>(2);

                if (e.Item.Tag is IGeography g)
                {
                    int geoPos = Host!.GetGeographyIndex(BitConverter.ToInt32(g.Data(), 0), Lanvedor.Reports.RequestHost.GeoMappingType.GlobalToUnfiltered);
                    l.Add(geoPos);
                }
                else if (e.Item is MapPushpin item)
                    l.Add(item);

                ContextMenuHelper.PopulateMenu(m, l, typeof(MapPane));
                m.ShowPopup(mapControl, e.MouseArgs.Location);
            }
            else if (e.MouseArgs.Button == MouseButtons.Left)
            {
                // Ctrl+Click on a pin removes that address from the host, while a plain click
                // copies the pin's coordinates into whichever selection panel is visible.
                if (e.Item is MapPushpin pin)
                {
                    if (ModifierKeys.HasFlag(Keys.Control))
                        Host!.RemoveAddress(pin.Text);
                    else
                    {
                        if (IsGeoSelectRadiusPaneVisible)
                            geoSelectRadiusPane.SetLatLon(pin.Location.GetY(), pin.Location.GetX());
                        else if (IsGeoSelectRectPaneVisible)
                        {
                            // The rectangle panel fills its corners alternately. ShowTool resets
                            // the flag, so the first pin sets the top-left corner and the second
                            // the bottom-right.
                            geoSelectRectPane.SetLatLon(pin.Location.GetY(), pin.Location.GetX(), targetCornerBottomRight);
                            targetCornerBottomRight = !targetCornerBottomRight;
                        }
                    }
                }
                else if (e.Item?.Tag is Geography g)
                {
                    // Area clicks change the selection only in simple and thematic modes; in the
                    // circle and rectangle modes the mouse draws a region instead.
                    if (mapControl.Mode == WelveRenMapControl.MapMode.SimpleSelection ||
                        mapControl.Mode == WelveRenMapControl.MapMode.ThematicMap)
                    {
                        if (e.MouseArgs.Button == MouseButtons.Left)
                        {
                            int geoPos = Host!.GetGeographyIndex(BitConverter.ToInt32(g.Data(), 0), Lanvedor.Reports.RequestHost.GeoMappingType.GlobalToUnfiltered);
                            if (ModifierKeys.HasFlag(Keys.Control))
                            {
                                // Ctrl+Click deselects just this one area, since the range starts
                                // and ends at the same position.
                                ignoreGeographySelectionChangesFlag = true;
                                Host!.SelectGeographies(geoPos, geoPos, false);
                                ignoreGeographySelectionChangesFlag = false;
                            }
                            else
                            {
                                ignoreGeographySelectionChangesFlag = true;
                                Host!.SelectGeographies(geoPos, geoPos, true);
                                ignoreGeographySelectionChangesFlag = false;

                                // Set after the flag is cleared, so this focus change does reach
                                // ShowFocusedGeo.
                                Host!.FocusedGeography = geoPos;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs for every item the layer draws and supplies its fill and stroke, because the items
        /// themselves hold only transparent colors.
        /// </summary>
        private void OnMapControlDrawMapItem(object? sender, DrawMapItemEventArgs e)
        {
            Geography? g = e.Item?.Tag as Geography;
            if (g is null)
            {
                // Non-geography items other than pushpins are drawn as outlines in the base tint.
                // Pushpins keep the map's own look.
                if (e.Item is not MapPushpin)
                {
                    e.Fill = Color.Transparent;
                    e.Stroke = mapColor;
                    e.StrokeWidth = 1;
                }
            }
            else
            {
                // Clustering results take over the coloring in every mode except thematic mapping.
                if (Host!.ClusteringData is not null && mapControl.Mode != WelveRenMapControl.MapMode.ThematicMap)
                {
                    int geoPos = Host.GetGeographyIndex(BitConverter.ToInt32(g.Data(), 0), Lanvedor.Reports.RequestHost.GeoMappingType.GlobalToUnfiltered);

                    if (Host.IsGeoSelected(geoPos) && Host.ClusteringData.labels.TryGetValue(geoPos, out var clusterId))
                    {
                        // The zero-based cluster label indexes the shared clustering palette.
                        // Hovered or focused areas get alpha 128, other areas 64.
                        Color clusterColor = DrawHelper.clusteringPalette[clusterId];
                        e.Fill = e.IsHighlighted || Host.FocusedGeography == geoPos
                            ? Color.FromArgb(128, clusterColor)
                            : Color.FromArgb(64, clusterColor);
                        e.Stroke = Color.FromArgb(128, clusterColor);
                    }
                    else
                    {
                        // Areas outside the selection or without a cluster label show only a faint
                        // hover tint.
                        e.Fill = e.IsHighlighted ? Color.FromArgb(16, mapColor) : Color.Transparent;
                        e.Stroke = e.IsHighlighted ? Color.FromArgb(64, mapColor) : Color.Transparent;
                    }
                }
                else
                {
                    int geoPos = Host!.GetGeographyIndex(BitConverter.ToInt32(g.Data(), 0), Lanvedor.Reports.RequestHost.GeoMappingType.GlobalToUnfiltered);
                    switch (mapControl.Mode)
                    {
                        case WelveRenMapControl.MapMode.SimpleSelection:
                            if (Host.IsGeoSelected(geoPos))
                            {
                                e.Fill = e.IsHighlighted || Host.FocusedGeography == geoPos
                                    ? Color.FromArgb(64, mapColor)
                                    : Color.FromArgb(32, mapColor);
                                e.Stroke = Color.FromArgb(64, mapColor);
                            }
                            else
                            {
                                e.Fill = e.IsHighlighted ? Color.FromArgb(16, mapColor) : Color.Transparent;
                                e.Stroke = e.IsHighlighted ? Color.FromArgb(64, mapColor) : Color.Transparent;
                            }
                            break;
                        // While a circle or rectangle is being drawn, hovering does not tint
                        // areas; only selection and focus are shown.
                        case WelveRenMapControl.MapMode.CircleSelection:
                        case WelveRenMapControl.MapMode.RectangularSelection:
                            if (Host.IsGeoSelected(geoPos))
                            {
                                e.Fill = Host.FocusedGeography == geoPos
                                        ? Color.FromArgb(64, mapColor)
                                        : Color.FromArgb(32, mapColor);
                                e.Stroke = Color.FromArgb(64, mapColor);
                            }
                            else
                            {
                                e.Fill = e.Stroke = Color.Transparent;
                            }
                            break;

                        case WelveRenMapControl.MapMode.ThematicMap:
                            {
                                // The reference is read once, so the whole item is colored from
                                // one result even if CreateThematicMap replaces or clears the
                                // field meanwhile.
                                var dt = thematicMapData;
                                if (dt is not null)
                                {
                                    // Geographies with no value, such as unselected areas or zeros
                                    // dropped by ignoreNulls, get -1 and stay transparent.
                                    int rangeNum = dt.data.TryGetValue(geoPos, out var n) ? n : -1;

                                    e.Fill = rangeNum < 0 ?
                                        Color.Transparent :
                                        rangeNum == dt.highlitedRange ?
                                            dt.highlitedColor :
                                            dt.ranges[rangeNum].color;

                                    // A white outline marks the hovered area and every area in the
                                    // highlighted range; other areas are outlined in their own
                                    // fill color.
                                    e.Stroke = e.IsHighlighted || (rangeNum >= 0 && rangeNum == dt.highlitedRange) ?
                                        Color.White :
                                        e.Fill;
                                }
                            }
                            break;
                    }
                }
            }
        }


        private void OnMapUpdateTimer()
        {
            // A due time of -1 stops the timer, so a reload runs once per burst of viewport
            // changes unless the viewport moves again.
            mapUpdateTimer.Change(-1, MAP_UPDATE_TIMER_PERIOD);
            DoUpdateMap();
        }

        private void ShowFocusedGeo()
        {
            // Acts only on a real focused position (not negative) and when the map is available.
            if (Host!.FocusedGeography is var focusedGeography && focusedGeography >= 0 && Host!.IsMapAvailable)
            {
                // The reader is copied into a local, so the queued action keeps the instance that
                // was current when it was queued.
                if (zoom0Reader is BoundaryReader rdr)
                {
                    this.SafeBeginInvoke(_ =>
                    {
                        // The unfiltered focus position is mapped to the global index used by the
                        // boundary file before the geography is read.
                        Geography geo = rdr.ReadGeo(Host!.GetGeographyIndex(focusedGeography, Lanvedor.Reports.RequestHost.GeoMappingType.UnfilteredToGlobal));
                        Rectangle mbr = geo.MBR;

                        // When the bounding box reaches a positive x, it is rebuilt from the parts
                        // with negative x only, so an area spanning the antimeridian zooms to its
                        // main part; an area with no such part keeps its own box.
                        if (mbr.NE.x > 0 && geo.Areas.Any(h => h.MBR.NE.x < 0))
                            mbr = SpatialUtils.CalcMBR(geo.Areas.Where(h => h.MBR.NE.x < 0).SelectMany(j => new[] { j.MBR.NE, j.MBR.SW }));

                        // The corners are turned into GeoPoints with latitude first, as in
                        // ZoomToGeography.
                        var topLeft = mbr.NW.Transform(p => new GeoPoint(p.y, p.x));
                        var bottomRight = mbr.SE.Transform(p => new GeoPoint(p.y, p.x));

                        // The view moves only when either corner is out of view; a pan is used
                        // if the region's span still fits within the visible span.
                        var (bothCornersInView, regionFitsInView) = mapControl.Test(topLeft, bottomRight);

                        if (!bothCornersInView)
                        {
                            if (regionFitsInView)        // If a corner is out of view, but the region fits within the view, we can perform 'pan' instead of 'zoom'
                                mapControl.SetCenterPoint(new GeoPoint((topLeft.GetY() + bottomRight.GetY()) / 2, (topLeft.GetX() + bottomRight.GetX()) / 2), true);
                            else
                                mapControl.ZoomToRegion(topLeft, bottomRight, 0.2, true);
                        }

                        // Repaints in every case, so the focused area's stronger fill shows even
                        // when the view does not move.
                        ForceRedrawMap();

                    });
                }
            }
        }


        /// <summary>
        /// Tells the rectangle panel which corner the next pushpin click fills; the click handler
        /// flips it after each use.
        /// </summary>
        bool targetCornerBottomRight = false;


        internal bool IsGeoSelectRadiusPaneVisible => geoSelectRadiusPane.Visible;

        internal bool IsGeoSelectRectPaneVisible => geoSelectRectPane.Visible;


        private void UpdateLoadingIndicator()
        {
            // The loading message stays on while either a boundary load or a thematic computation
            // holds a cancellation source; each clears its own when done.
            mapControl.ShowLoadingMessage = ctsMap != null || ctsThematic != null;
        }


        /// <summary>
        /// The boundary-load state: the source lets a newer request cancel a running load, and the
        /// task lets the next load and a table change wait for it.
        /// </summary>
        private CancellationTokenSource? ctsMap = null;
        private Task? mapTask = null;
        /// <summary>
        /// The matching state for the thematic computation. The thematic data field holds the last
        /// finished result, or null while a computation runs or when no ranges could be made.
        /// </summary>
        private Task? thematicTask = null;
        private CancellationTokenSource? ctsThematic = null;
        private ThematicMapData? thematicMapData = null;

        private void DoUpdateMap()
        {
            // Loads nothing in the designer, before the handle exists, without a host or without
            // map data.
            if (DesignMode || !Created || Host is null || !Host.IsMapAvailable)
                return;

            CancellationToken ct;
            lock (this)
            {
                // Cancels any load still in progress and installs a new source. Only the new
                // load's token is captured, so an older load stops at its next check.
                ctsMap?.Cancel();
                ctsMap?.Dispose();
                ctsMap = new CancellationTokenSource();
                ct = ctsMap.Token;
            }

            this.SafeBeginInvoke(_ =>
            {
                UpdateLoadingIndicator();
            });

            // Waits for the cancelled load to finish, so two loads never share the reader or the
            // displayed set.
            mapTask?.Wait();

            // The trailing ContinueWith does nothing but complete normally, so the cancellation
            // exception or a failure in the load stays inside the task, and later Wait calls on
            // mapTask do not throw.
            mapTask = Task.Run(() => {
                if (Host!.IsMapAvailable)
                {
                    // The zoom is truncated to an integer, since the boundary files are per whole
                    // zoom level, so 6.8 reads the zoom-6 boundaries.
                    int mapZoomLevel = (int)mapControl.ZoomLevel;

                    // The reader is only replaced when the zoom level crosses an integer; panning
                    // reuses it.
                    if (reader == null || reader.zoom != mapZoomLevel)
                    {
                        reader?.Dispose();
                        reader = new WelveRenBoundaryReader(Host.GetSummaryLevelInformation().id, mapZoomLevel);
                    }

                    // The screen's top-left and bottom-right corners are converted to coordinates,
                    // giving the viewport rectangle used to find the visible geographies.
                    var geoP1 = mapControl.ScreenPointToCoordPoint(new System.Drawing.Point(0, 0));
                    var geoP2 = mapControl.ScreenPointToCoordPoint(new System.Drawing.Point(mapControl.ClientRectangle.Width, mapControl.ClientRectangle.Bottom));

                    Rectangle viewport = new Rectangle(new Point(geoP1.GetX(), geoP1.GetY()), new Point(geoP2.GetX(), geoP2.GetY()));

                    // Keeps only the areas whose bounding rectangles meet the viewport and that
                    // exist in the host's unfiltered table. Each read checks the token, so a newer
                    // request stops the load between geographies.
                    var geos =
                        reader
                        .FindRelatedGeos(viewport, rec => viewport.IntersectsWith(rec.Item2))
                        .Where(pos => Host.GetGeographyIndex(pos, Lanvedor.Reports.RequestHost.GeoMappingType.GlobalToUnfiltered) >= 0)
                        .Select(pos =>
                        {
                            ct.ThrowIfCancellationRequested();
                            return reader.ReadGeo(pos);
                        })
                        .Where(g => g != Geography.Empty)
                        .ToList();   // read once, so a cancel cannot come after the set below is recorded

                    var newDisplayedGeographies = geos.Select(g => g.Key).ToHashSet();
                    // When the zoom is the same and every needed key is already displayed, the
                    // current layer covers the view and nothing is rebuilt. A pan within a loaded
                    // area therefore costs only the lookups.
                    if (mapZoomLevel == displayedGeographiesZoomLevel
                            && newDisplayedGeographies.Count <= displayedGeographies.Count
                            && newDisplayedGeographies.All(key => displayedGeographies.Contains(key)))
                    {
                        ctsMap?.Dispose();
                        ctsMap = null;
                        // On the UI thread, as below: the overlay must not change while the map draws.
                        this.SafeBeginInvoke(_ => UpdateLoadingIndicator());
                        return;
                    }
                    else
                    {
                        displayedGeographiesZoomLevel = mapZoomLevel;
                        displayedGeographies = newDisplayedGeographies;

                        // The items are built on the worker, and only the storage swap is queued
                        // through SafeBeginInvoke.
                        MapItem[] geoLayer = geos.Select(GeoToMapItem).ToArray();

                        // Pushpins are rebuilt from the host's address list into every new
                        // storage, because the swap replaces the whole storage.
                        List<MapItem> markers = Host.Addresses.Select(kvp => AddressToMapItem(kvp.Key, kvp.Value.y, kvp.Value.x)).ToList();

                        this.SafeBeginInvoke(
                            _ =>
                            {
                                MapItemStorage s = new MapItemStorage();
                                s.Items.BeginUpdate();
                                s.Items.AddRange(geoLayer);
                                s.Items.AddRange(markers);
                                s.Items.EndUpdate();

                                lock (this)
                                {
                                    // Rendering is suspended while the data changes, so the layer
                                    // never draws a half-replaced storage.
                                    mapControl.SuspendRender();
                                    vectorItemsLayer1.Data = s;
                                    mapControl.ResumeRender();

                                    ctsMap?.Dispose();
                                    ctsMap = null;

                                    UpdateLoadingIndicator();
                                }
                            });
                    }
                }
            }).ContinueWith(t => { return; });
        }


        private void UpdateMarkers()
        {
            lock (this)
            {
                // Only the pushpins in the current storage are replaced, so the boundaries stay in
                // place and no reload is needed. If the layer holds no MapItemStorage, nothing
                // happens.
                if (vectorItemsLayer1.Data is MapItemStorage s)
                {
                    mapControl.SuspendRender();

                    s.Items.BeginUpdate();
                    s.Items.Remove(mi => mi is MapPushpin);
                    s.Items.AddRange(Host!.Addresses.Select(kvp => AddressToMapItem(kvp.Key, kvp.Value.y, kvp.Value.x)).ToList());
                    s.Items.EndUpdate();

                    mapControl.ResumeRender();
                }
            }
        }


        /// <summary>
        /// Each area becomes one path segment: the part at circleIdx is the outer ring, and the
        /// holeCount parts from firstHoleIdx on become inner boundaries.
        /// </summary>
        private static MapItem GeoToMapItem(Geography g)
        {
            MapPath res = new MapPath();

            foreach (var area in g.areas)
            {
                MapPathSegment seg = new MapPathSegment();

                seg.Points.AddRange(ExtractPoints(g, area.circleIdx));

                for (int n = 0; n < area.holeCount; n++)
                {
                    InnerBoundary ib = new InnerBoundary();
                    ib.Points.AddRange(ExtractPoints(g, n + area.firstHoleIdx));

                    seg.InnerBoundaries.Add(ib);
                }

                res.Segments.Add(seg);
            }

            // Every built-in color is transparent, so what shows on screen comes only from the
            // DrawMapItem handler.
            res.Fill = res.HighlightedFill = res.SelectedFill = res.Stroke = res.HighlightedStroke = res.SelectedStroke = Color.Transparent;
            // The tag is how click, tooltip and draw handlers find the geography behind a path.
            res.Tag = g;

            return res;
        }


        private static MapItem AddressToMapItem(string address, double lat, double lon)
        {
            MapPushpin res = new MapPushpin();

            // GeoPoint takes latitude first, matching the parameter order.
            res.Location = new GeoPoint(lat, lon);
            res.Text = address;

            return res;
        }


        private static GeoPoint[] ExtractPoints(Geography g, int partIndex)
        {
            // A part is a slice of the shared point array: a part of (10, 4) yields points 10 to
            // 13, with x and y swapped into GeoPoint's latitude-first order.
            var (firstIndex, count) = g.parts[partIndex];
            GeoPoint[] pts = new GeoPoint[count];

            for (int n = 0; n < count; n++)
            {
                Point point = g.points[firstIndex + n];
                pts[n] = new GeoPoint(point.y, point.x);
            }

            return pts;
        }


        private void OnHostSelectedTimeSeriesChanged(object? sender, EventArgs e)
        {
            // Thematic values are read for the selected time series, so the ranges are rebuilt,
            // and the panel is shown again.
            if (mapControl.Mode == WelveRenMapControl.MapMode.ThematicMap)
            {
                thematicMapPane.Visible = true;
                CreateThematicMap();
            }
        }


        /// <summary>
        /// Exposes MapMode property of the WelveRenMapControl
        /// </summary>
        internal WelveRenMapControl.MapMode Mode
        {
            get
            {
                return mapControl.Mode;
            }

            set
            {
                // Every side panel is hidden before the mode changes, so a tool panel does not
                // stay open in a mode that does not use it.
                foreach (var c in inputPanels)
                    c.Visible = false;

                mapControl.Mode = value;

                // The control's mode is read back, so the thematic panel only opens if the map
                // control accepted the mode.
                if (mapControl.Mode == WelveRenMapControl.MapMode.ThematicMap)
                {
                    thematicMapPane.Visible = true;
                    CreateThematicMap();
                }

                UpdateToolbar();
            }
        }


        private void UpdateToolbar()
        {
            ToolbarUpdateRequired?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Raised whenever toolbar needs to be updated - for example, whenever MapMode change
        /// </summary>
        internal event EventHandler? ToolbarUpdateRequired;

        internal void ShowTool(bool show, bool isRadiusTool)
        {
            // A newly opened rectangle tool starts with the top-left corner.
            targetCornerBottomRight = false;

            foreach (var h in inputPanels)
                h.Visible = false;

            Control targetTool = isRadiusTool ? geoSelectRadiusPane : geoSelectRectPane;
            // The other panel stays hidden, and show set to false hides both.
            targetTool.Visible = show;

            // Stop thematic mapping when we show circ or rect selector
            mapControl.Mode = WelveRenMapControl.MapMode.SimpleSelection;

            UpdateToolbar();
        }


        private void OnViewportChanged(object? sender, DevExpress.XtraMap.ViewportChangedEventArgs e)
        {
            // Each change moves the timer's due time forward, so a reload starts 100 ms after the
            // viewport stops changing.
            mapUpdateTimer?.Change(MAP_UPDATE_TIMER_PERIOD, MAP_UPDATE_TIMER_PERIOD);
        }


        /// <summary>
        /// Composites fore over back and returns an opaque color. The thematic chart uses it to
        /// show how a translucent range color looks over the map background.
        /// </summary>
        internal static Color BlendColors(Color back, Color fore)
        {
            double alpha1 = back.A / 255.0, alpha2 = fore.A / 255.0;

            // For example, background (242,239,233) at full alpha with blue (0,0,255) at alpha 60
            // gives (185,182,238).
            return Color.FromArgb(
                (int)((back.R * alpha1 * (1 - alpha2)) + (fore.R * alpha2)),
                (int)((back.G * alpha1 * (1 - alpha2)) + (fore.G * alpha2)),
                (int)((back.B * alpha1 * (1 - alpha2)) + (fore.B * alpha2)));
        }


        private void CreateThematicMap()
        {
            // No thematic data is computed in the designer, before the handle exists, or when the
            // host does not support mapping.
            if (DesignMode || !Created || Host?.IsMappingSupported != true)
                return;

            CancellationToken ct;
            // Cancels any running computation and captures the new token, as DoUpdateMap does for
            // boundaries.
            lock (this)
            {
                ctsThematic?.Cancel();
                ctsThematic?.Dispose();
                ctsThematic = new CancellationTokenSource();
                ct = ctsThematic.Token;
            }

            // The old ranges are dropped and the map repainted at once, so stale colors do not
            // show while the new ones are computed.
            this.SafeBeginInvoke(_ =>
            {
                lock (typeof(ThematicMapData))
                {
                    UpdateLoadingIndicator();
                    thematicMapData = null;
                    ForceRedrawMap();
                }
            });

            // Waits for the cancelled computation before starting a new one, so only one writes
            // ranges at a time.
            thematicTask?.Wait();

            // The ContinueWith keeps a cancelled or failed computation from throwing in later Wait
            // calls, as in DoUpdateMap.
            lock (this)
                thematicTask =
                    Task.Run(() =>
                    {
                        string? countKey;
                        int numberingMethod;
                        Color baseColor;
                        int numRanges;
                        bool ignoreNulls;

                        (countKey, numberingMethod, baseColor, numRanges, ignoreNulls) = thematicMapPane.ThematicMapOptions;

                        // With no count key, min stays above max, so the max >= min tests below
                        // skip every method and no data is produced.
                        double min = double.MaxValue, max = double.MinValue;

                        (int, double)[] values =
                            countKey == null
                                ? Array.Empty<(int, double)>()
                                : ReadValues(countKey, ignoreNulls, out min, out max, ct);

                        // There can be no more ranges than values. With fewer than two values, the
                        // first two methods are skipped and no data is set.
                        numRanges = Math.Min(numRanges, values.Length);

                        Dictionary<int, int>? data = null;
                        ThematicMapRange[]? ranges = null;

                        // Equal intervals: with min 0, max 100 and 4 ranges, the step is 25, the
                        // thresholds are 25, 50 and 75, and the range alphas are 16, 60, 104 and
                        // 148.
                        if (numberingMethod == 0 && numRanges >= 2 && max >= min)
                        {
                            double step = (max - min) / numRanges;
                            // Alpha runs from 16 up to just under 192, so even the top range stays
                            // translucent over the tiles.
                            double colorStep = 176.0 / numRanges;

                            // There is one threshold fewer than ranges, so the search result,
                            // complemented when negative, indexes ranges directly.
                            double[] thresholds = System.Linq.Enumerable.Range(1, numRanges - 1).Select(n => min + step * n).ToArray();

                            data = new Dictionary<int, int>();

                            // The last range ends at max itself, so the edge is exact despite
                            // floating-point steps.
                            ranges = System.Linq.Enumerable.Range(0, numRanges).Select(
                                n => new ThematicMapRange
                                {
                                    from = min + step * n,
                                    to = n == numRanges - 1 ? max : min + step * (n + 1),
                                    color = Color.FromArgb((int)(16 + colorStep * n), baseColor)
                                }).ToArray();

                            // Numerate geographic areas by their values
                            foreach (var (geoNum, value) in values)
                            {
                                ct.ThrowIfCancellationRequested();
                                int n = Search.ListSearchExtensions.BinarySearch(thresholds, v => Math.Sign(value - v));
                                if (n < 0)
                                    n = ~n;

                                data.Add(geoNum, n);
                                ranges[n].hitCount++;
                            }
                        }
                        else if (numberingMethod == 1 && numRanges >= 2 && max >= min)
                        {
                            // Quantiles: values are sorted ascending, so evenly spaced positions
                            // in the array mark equal shares of geographies.
                            Array.Sort(values, (a, b) => Math.Sign(a.Item2 - b.Item2));
                            // With 10 values and 4 ranges, the step is 2.5 and the thresholds are
                            // taken from sorted positions 2, 5 and 7.
                            double step = values.Length * 1.0 / numRanges;

                            // Here we want to locate a list of threshold values where each next treshold corresponds to equal number of geographies
                            // (as step between thresholds equals number of geographies devided by counf of ranges). Duplicating values are ignored,
                            // so there can be more data in one item and another item can be empty.

                            double[] thresholds = System.Linq.Enumerable.Range(1, numRanges - 1).Select(n => values[(int)(n * step)].Item2).Distinct().ToArray();
                            // The range count is recomputed after duplicate thresholds are
                            // removed, so many equal values give fewer, larger ranges.
                            numRanges = thresholds.Length + 1;

                            double colorStep = 176.0 / numRanges;

                            ranges = System.Linq.Enumerable.Range(0, numRanges).Select(
                                n => new ThematicMapRange
                                {
                                    from = n == 0 ? min : thresholds[n - 1],
                                    to = n == numRanges - 1 ? max : thresholds[n],
                                    color = Color.FromArgb((int)(16 + colorStep * n), baseColor)
                                }).ToArray();

                            if (numRanges >= 2)
                            {
                                data = new Dictionary<int, int>();

                                foreach (var (geoNum, value) in values)
                                {
                                    ct.ThrowIfCancellationRequested();
                                    int n = Search.ListSearchExtensions.BinarySearch(thresholds, v => Math.Sign(value - v));
                                    if (n < 0)
                                        n = ~n;

                                    data.Add(geoNum, n);
                                    ranges[n].hitCount++;
                                }
                            }
                        }
                        else if (numberingMethod == 2 && max >= min)
                        {
                            // Standard deviations: a fixed 14 ranges with 13 thresholds in
                            // half-sigma steps from -3σ to +3σ. For a mean of 50 and a sigma of
                            // 10, the thresholds are 20, 25 up to 80.
                            const int NUM_RANGES = 14;
                            numRanges = NUM_RANGES;

                            // The max >= min test ensures at least one value here. This is the
                            // population standard deviation, dividing by the count.
                            double mean = values.Sum(v => v.Item2) / values.Length;
                            double sigma = Math.Sqrt(values.Select(v => (v.Item2 - mean) * (v.Item2 - mean)).Sum() / values.Length);

                            double[] thresholds = new double[] {
                                mean - sigma * 3,
                                mean - sigma * 2.5,
                                mean - sigma * 2,
                                mean - sigma * 1.5,
                                mean - sigma,
                                mean - sigma * 0.5,
                                mean,
                                mean + sigma * 0.5,
                                mean + sigma,
                                mean + sigma * 1.5,
                                mean + sigma * 2,
                                mean + sigma * 2.5,
                                mean + sigma * 3,
                            };

                            data = new Dictionary<int, int>();

                            double colorStep = 176.0 / numRanges;

                            // The outer ranges are open, marked by double.MinValue and
                            // double.MaxValue, which FormatRangeBoundary shows as -∞ and +∞.
                            ranges = System.Linq.Enumerable.Range(0, numRanges).Select(
                                n => new ThematicMapRange
                                {
                                    from = n == 0 ? double.MinValue : thresholds[n - 1],
                                    to = n == numRanges - 1 ? double.MaxValue : thresholds[n],
                                    color = Color.FromArgb((int)(16 + colorStep * n), baseColor)
                                }).ToArray();

                            // Numerate geographic areas by their values
                            foreach (var (geoNum, value) in values)
                            {
                                ct.ThrowIfCancellationRequested();
                                int n = Search.ListSearchExtensions.BinarySearch(thresholds, v => Math.Sign(value - v));
                                if (n < 0)
                                    n = ~n;

                                data.Add(geoNum, n);
                                ranges[n].hitCount++;
                            }
                        }

                        // Posts the result even for an empty or skipped computation, so the panel
                        // and the map always reflect the latest options.
                        this.SafeBeginInvoke(_ =>
                        {
                            lock (this)
                            {
                                ctsThematic?.Dispose();
                                ctsThematic = null;
                                UpdateLoadingIndicator();
                            }

                            lock (typeof(ThematicMapData))
                            {
                                // A null result leaves thematic areas transparent; a result starts
                                // with no highlighted range, and its highlight color is the base
                                // color.
                                thematicMapData = ranges != null && data != null ? new ThematicMapData(ranges, data, baseColor) : null;
                                // One chart point per range, labeled with its number and bounds,
                                // sized by its hit count, and colored as the range appears over
                                // the background.
                                thematicMapPane.SetRanges(
                                    Enumerable.Range(0, ranges?.Length ?? 0).Select(n => (n, ranges![n])).Select(tuple =>
                                        new DevExpress.XtraCharts.SeriesPoint(
                                            $"Range #{tuple.n + 1}\r\nFrom: {FormatRangeBoundary(tuple.Item2.from)}\r\nTo: {FormatRangeBoundary(tuple.Item2.to)}",
                                            tuple.Item2.hitCount)
                                        { Color = BlendColors(back, tuple.Item2.color), Tag = tuple.n }).ToArray());
                                ForceRedrawMap();
                            }
                        });
                    }).ContinueWith(t => { return; });
        }

        /// <summary>
        /// Turns the open-ended sentinels into infinity signs and formats other bounds with
        /// grouping and two decimals.
        /// </summary>
        private string FormatRangeBoundary(double bounary)
        {
            return
                bounary == double.MinValue ? "-∞" :
                bounary == double.MaxValue ? "+∞" :
                $"{bounary:##,0.00}";
        }


        /// <summary>
        /// Reads the count for every selected geography through a fresh unfiltered adapter. It
        /// returns the (position, value) pairs and their min and max, and checks the token once per
        /// record.
        /// </summary>
        private (int num, double value)[] ReadValues(string countKey, bool ignoreNulls, out double min, out double max, CancellationToken ct)
        {
            using (var adapter = Host!.CreateUnfilteredAdapter())
            {
                var v = Host!.GetVariable(countKey);
                // The query is lazy: values are read one by one inside the loop below, while the
                // adapter is still open.
                var records = Host!.CopySelectedGeographies()
                    .Select(geoid => (geoid, Convert.ToDouble(v.GetValue(adapter, geoid, Host.SelectedTimeSeries))));

                // With ignoreNulls set, a value of exactly zero is treated as missing and dropped.
                if (ignoreNulls)
                    records = records.Where(rec => rec.Item2 != 0);

                // If nothing is read, min stays at double.MaxValue and max at double.MinValue,
                // which the caller's max >= min tests rely on.
                min = double.MaxValue;
                max = double.MinValue;

                List<(int, double)> l = new List<(int, double)>();

                foreach (var rec in records)
                {
                    ct.ThrowIfCancellationRequested();
                    min = Math.Min(min, rec.Item2);
                    max = Math.Max(max, rec.Item2);
                    l.Add(rec);
                }

                return l.ToArray();
            }
        }


        /// <summary>
        /// A range covers from to to; hitCount is the number of geographies placed in it, and it
        /// sizes the range's chart point.
        /// </summary>
        private sealed class ThematicMapRange
        {
            public double from, to;
            public Color color;
            public int hitCount;
        }


        /// <summary>
        /// The result of one thematic computation: data maps an unfiltered geography position to a
        /// range index, and highlitedRange (-1 for none) marks the range chosen in the panel.
        /// </summary>
        private sealed class ThematicMapData
        {
            internal ThematicMapRange[] ranges;
            internal Dictionary<int, int> data;
            internal int highlitedRange;
            internal Color highlitedColor;

            public ThematicMapData(ThematicMapRange[] ranges, Dictionary<int, int> data, Color highlitedColor)
            {
                this.ranges = ranges ?? throw new ArgumentNullException(nameof(ranges));
                this.data = data ?? throw new ArgumentNullException(nameof(data));
                highlitedRange = -1;
                this.highlitedColor = highlitedColor;
            }
        }


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The readers are disposed when the parent form closes. This is skipped in the
            // designer and when the pane is not on a form.
            if (!DesignMode && ParentForm is Form f)
            {
                f.FormClosed += (_, _) =>
                {
                    reader?.Dispose();
                    zoom0Reader?.Dispose();
                };

                UpdateToolbar();
            }
        }

        /// <summary>
        /// The geocoder's result is sent through SafeBeginInvoke before it is written to the radius
        /// panel.
        /// </summary>
        private void OnRadiusGeocodingButtonClicked(object? sender, EventArgs e)
        {
            Host!.FindAddress(null, (res) =>
            {
                this.SafeBeginInvoke(_ =>
                {
                    geoSelectRadiusPane.SetLatLon(res.lat, res.lon);
                });
            });
        }

        /// <summary>
        /// The flag from the panel tells which corner the found address fills.
        /// </summary>
        private void OnRectGeocodingButtonClicked(object? sender, bool isBottomRightCorner)
        {
            Host!.FindAddress(null, (res) =>
            {
                this.SafeBeginInvoke(_ =>
                {
                    geoSelectRectPane.SetLatLon(res.lat, res.lon, isBottomRightCorner);
                });
            });
        }

        /// <summary>
        /// Always zooms to the maximum level, so a new address is shown at the closest zoom
        /// allowed.
        /// </summary>
        private void ZoomToPoint(double lat, double lon)
        {
            GeoPoint mapPos = new GeoPoint(lat, lon);

            if (mapControl.ZoomLevel != mapControl.MaxZoomLevel)
                mapControl.ZoomLevel = mapControl.MaxZoomLevel;

            mapControl.SetCenterPoint(mapPos, true);

            ForceRedrawMap();
        }
    }
}
