/*
 * Extends the DevExpress map control with drag-to-select regions. In circle or rectangle mode, a
 * left-button press records a start coordinate, and mouse moves resize a preview shape on a
 * dedicated vector layer while an overlay shows coordinates and sizes. The release raises
 * RegionSelectionComplete with the shape, its bounds and a modifier read from Shift or Control.
 * Setting Mode swaps three delegates that the overridden mouse methods call, and the drag code
 * relies on the overlays, layer and shapes built in OnLoadComplete outside design mode.
 */
using DevExpress.Map;
using DevExpress.XtraMap;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Spatial;
using Point = System.Drawing.Point;

namespace welveren.Controls;

public sealed class WelveRenMapControl : MapControl
{
    /// <summary>
    /// Static, so each cursor is loaded once when the class is first used and shared by every
    /// instance; the Plus and Minus variants mirror the Shift (add) and Control (remove) modifiers.
    /// </summary>
    private static readonly Cursor curCircle = LoadCursor("welveren.Resources.circle_sel.cur");
    private static readonly Cursor curCirclePlus = LoadCursor("welveren.Resources.circle_sel_plus.cur");
    private static readonly Cursor curCircleMinus = LoadCursor("welveren.Resources.circle_sel_minus.cur");
    private static readonly Cursor curRect = LoadCursor("welveren.Resources.rect_sel.cur");
    private static readonly Cursor curRectPlus = LoadCursor("welveren.Resources.rect_sel_plus.cur");
    private static readonly Cursor curRectMinus = LoadCursor("welveren.Resources.rect_sel_minus.cur");

    private static Cursor LoadCursor(string resourceName)
    {
        // Read straight from the embedded resource; Mono has no user32 to load a cursor file.
        using var resStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
        return new Cursor(resStream);
    }

    /// <summary>
    /// True from a left-button press until release or cancel; while set, mouse moves and releases
    /// go to the mode delegates instead of the base control.
    /// </summary>
    private bool drag;
    /// <summary>
    /// Coordinate under the press: the circle's centre or the rectangle's fixed corner. Set to (0,
    /// 0) in the constructor so OnLoadComplete can place both shapes before any drag.
    /// </summary>
    private CoordPoint start;
    private MapEllipse ellipse;
    private MapRectangle rect;
    /// <summary>
    /// Holds only the preview shape for the current drag; each press replaces its storage.
    /// </summary>
    private VectorItemsLayer layer;
    private MapOverlay ovlSelection;
    private MapOverlay ovlLoading;
    private MapOverlayTextItem selectingHint;

    public enum SelectionKind
    {
        Circle,
        Rectangle
    }
    public enum SelectionModifier
    {
        Add,
        Remove,
        Replace
    }
    public abstract class RegionSelection
    {
        /// <summary>
        /// Public and mutable; set once by the constructor and not changed by this control.
        /// </summary>
        public SelectionKind selectionKind;
        public SelectionModifier selectionModifier;
        public MapBounds bounds;

        protected RegionSelection(SelectionKind selectionKind, SelectionModifier selectionModifier, MapBounds bounds)
        {
            this.selectionKind = selectionKind;
            this.selectionModifier = selectionModifier;
            this.bounds = bounds;
        }
    }
    public sealed class CircleSelection : RegionSelection
    {
        public CoordPoint center;
        public double radius;

        /// <summary>
        /// Radius is in metres, as measured by the haversine call in the circle handlers; a null
        /// centre is rejected.
        /// </summary>
        public CircleSelection(SelectionModifier selectionModifier, CoordPoint center, double radius, MapBounds bounds) : 
            base(SelectionKind.Circle, selectionModifier, bounds)
        {
            this.center = center ?? throw new ArgumentNullException(nameof(center));
            this.radius = radius;
        }
    }
    public sealed class RectangularSelection : RegionSelection
    {
        public RectangularSelection(SelectionModifier selectionModifier, MapBounds bounds) :
            base(SelectionKind.Rectangle, selectionModifier, bounds)
        {

        }
    }
    public class RegionSelectionEventArgs : EventArgs
    {
        /// <summary>
        /// Never null, as the constructor throws on null.
        /// </summary>
        public RegionSelection selection;

        public RegionSelectionEventArgs(RegionSelection selection)
        {
            this.selection = selection ?? throw new ArgumentNullException(nameof(selection));
        }
    }
    /// <summary>
    /// Only CircleSelection and RectangularSelection change mouse handling; every other value falls
    /// back to the base control's behaviour.
    /// </summary>
    public enum MapMode
    {
        None,
        SimpleSelection,
        CircleSelection,
        RectangularSelection,
        ThematicMap
    }
    private MapMode mapMode;
    /// <summary>
    /// Called by the overridden mouse methods only while a drag is in progress; Mode swaps all
    /// three together.
    /// </summary>
    private Action<MouseEventArgs> mouseDownHandler;
    private Action<MouseEventArgs> mouseUpHandler;
    private Action<MouseEventArgs> mouseMoveHandler;

    public event EventHandler RegionSelectionCancelled;
    public event EventHandler MapModeChanged;
    public event EventHandler<RegionSelectionEventArgs> RegionSelectionComplete;

    public WelveRenMapControl()
    {
        this.SelectionMode = ElementSelectionMode.Single;
        start = new GeoPoint(0, 0);
        // Until Mode is set to a selection mode, the delegates simply forward to the base
        // handlers.
        mouseDownHandler = e => base.OnMouseDown(e);
        mouseUpHandler = e => base.OnMouseUp(e);
        mouseMoveHandler = e => base.OnMouseMove(e);
    }

    public MapMode Mode
    {
        get => mapMode;
        set
        {
            if (value != mapMode)
            {
                // Assigns the new mode and switches on it in one step; MapModeChanged fires only
                // when the value actually differs.
                switch(mapMode = value)
                {
                    case MapMode.CircleSelection:
                        mouseDownHandler = OnMouseDownCircleHandler;
                        mouseUpHandler = OnMouseUpCircleHandler;
                        mouseMoveHandler = OnMouseMoveCircleHandler;
                        break;
                    case MapMode.RectangularSelection:
                        mouseDownHandler = OnMouseDownRectHandler;
                        mouseUpHandler = OnMouseUpRectHandler;
                        mouseMoveHandler = OnMouseMoveRectHandler;
                        break;
                    default:
                        mouseDownHandler = e => base.OnMouseDown(e);
                        mouseUpHandler = e => base.OnMouseUp(e);
                        mouseMoveHandler = e => base.OnMouseMove(e);
                        // Leaving a selection mode resets the cursor, which otherwise would keep
                        // showing a selection cursor.
                        this.Cursor = Cursors.Default;
                        break;
                }
                MapModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    #region designtime support

    protected override void OnLoadComplete()
    {
        base.OnLoadComplete();
        // In design mode nothing is built, so these fields stay null; the mouse overrides check
        // IsDesignMode before using them.
        if (!this.IsDesignMode)
        {
            ovlSelection = new MapOverlay { Visible = false };
            ovlSelection.Items.Add(selectingHint = new MapOverlayTextItem());
            // Padding and Margin share one Padding value of 2 pixels.
            ovlSelection.Padding = ovlSelection.Margin = new Padding(2);
            this.Overlays.Add(ovlSelection);
            ovlLoading = new MapOverlay() { Alignment = ContentAlignment.BottomLeft, Visible = false };
            ovlLoading.BackgroundStyle.Fill = Color.Transparent;
            var textItem = new MapOverlayTextItem
            {
                BackgroundStyle = { Fill = Color.Transparent },
                Text = "Loading...",
                TextStyle = { Font = new Font("Tahoma", 8.25f, FontStyle.Bold), TextColor = Color.DarkGray }
            };
            ovlLoading.Items.Add(textItem);
            this.Overlays.Add(ovlLoading);
            this.Layers.Add(layer = new VectorItemsLayer());
            ellipse = new MapEllipse { Location = start, Width = 0, Height = 0, Visible = false, StrokeWidth = 1 };
            // The rectangle starts degenerate at the start point and is not put into any storage
            // until a rectangle drag begins.
            rect = MapRectangle.FromLeftTopRightBottom(this.CoordinateSystem, start, start);
            var storage = new MapItemStorage();
            storage.Items.AddRange(new MapEllipse[] { ellipse });
            layer.Data = storage;
        }
    }

    public bool ShowLoadingMessage
    {
        // Before OnLoadComplete (or in design mode) the overlay is null, so the getter returns
        // false and the setter does nothing.
        get => ovlLoading?.Visible ?? false;
        set
        {
            var overlay = ovlLoading;
            if (overlay != null)
            {
                MiscUtils.Util.Callback(overlay, ovl => ovl.Visible = value);
            }
        }
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        // Only a fresh left press starts a drag. Any press during a drag, of any button, cancels
        // it instead, and other presses go to the base control.
        if (!this.IsDesignMode && !drag && e.Button == MouseButtons.Left)
        {
            drag = true;
            // Captured before the mode delegate runs, because the circle and rectangle handlers
            // draw from this point.
            start = ScreenPointToCoordPoint(e.Location);
            mouseDownHandler(e);
        }
        else if (drag)
        {
            DoCancelSelection();
        }
        else
        {
            base.OnMouseDown(e);
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        if (drag && !this.IsDesignMode)
        {
            mouseMoveHandler(e);
        }
        else
        {
            // Hovering outside a drag previews the modifier: Shift shows the plus cursor and
            // Control the minus one, and Shift wins when both are held.
            this.Cursor = Mode switch
            {
                MapMode.CircleSelection => ModifierKeys.HasFlag(Keys.Shift) ? curCirclePlus : ModifierKeys.HasFlag(Keys.Control) ? curCircleMinus : curCircle,
                MapMode.RectangularSelection => ModifierKeys.HasFlag(Keys.Shift) ? curRectPlus : ModifierKeys.HasFlag(Keys.Control) ? curRectMinus : curRect,
                _ => DefaultCursor
            };
            base.OnMouseMove(e);
        }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        if (drag && !this.IsDesignMode)
        {
            // The mode handler raises RegionSelectionComplete first; the drag state and visuals
            // are reset afterwards.
            mouseUpHandler(e);
            drag = false;
            ellipse.Visible = false;
            rect.Visible = false;
            ovlSelection.Visible = false;
            this.Cursor = DefaultCursor;
        }
        else
        {
            base.OnMouseUp(e);
        }
    }

    private void OnMouseDownCircleHandler(MouseEventArgs e)
    {
        // Swapping in fresh storage with only the ellipse removes any rectangle left from an
        // earlier drag.
        var storage = new MapItemStorage();
        storage.Items.AddRange(new MapEllipse[] { ellipse });
        layer.Data = storage;
        // A zero radius places the ellipse at the start point before it becomes visible.
        SetEllipse(0);
        ellipse.Visible = true;
        this.Cursor = ModifierKeys.HasFlag(Keys.Shift) ? curCirclePlus : ModifierKeys.HasFlag(Keys.Control) ? curCircleMinus : curCircle;
        ovlSelection.Visible = true;

    }
    private void OnMouseDownRectHandler(MouseEventArgs e)
    {
        var storage = new MapItemStorage();
        storage.Items.AddRange(new MapRectangle[] { rect });
        layer.Data = storage;
        SetRect(ScreenPointToCoordPoint(e.Location));
        rect.Visible = true;
        this.Cursor = ModifierKeys.HasFlag(Keys.Shift) ? curRectPlus : ModifierKeys.HasFlag(Keys.Control) ? curRectMinus : curRect;
        ovlSelection.Visible = true;
    }

    private void OnMouseMoveCircleHandler(MouseEventArgs e)
    {
        var curLocation = ScreenPointToCoordPoint(e.Location);
        // Great-circle distance from the press point to the cursor, in metres.
        var radius = SpatialUtils.HaversineDistance(start.GetX(), start.GetY(), curLocation.GetX(), curLocation.GetY()); // metres
        SetEllipse(radius);
        this.Cursor = ModifierKeys.HasFlag(Keys.Shift) ? curCirclePlus : ModifierKeys.HasFlag(Keys.Control) ? curCircleMinus : curCircle;
    }
    private void OnMouseMoveRectHandler(MouseEventArgs e)
    {
        SetRect(ScreenPointToCoordPoint(e.Location));
        this.Cursor = ModifierKeys.HasFlag(Keys.Shift) ? curRectPlus : ModifierKeys.HasFlag(Keys.Control) ? curRectMinus : curRect;
    }

    private void OnMouseUpCircleHandler(MouseEventArgs e)
    {
        // Updates the ellipse to the release point first, so GetBounds below matches the reported
        // radius.
        OnMouseMoveCircleHandler(e);
        var curLocation = ScreenPointToCoordPoint(e.Location);
        var radius = SpatialUtils.HaversineDistance(start.GetX(), start.GetY(), curLocation.GetX(), curLocation.GetY()); // metres
        // Shift gives Add, Control gives Remove and no key gives Replace; Shift takes precedence
        // if both are held.
        var modifier = ModifierKeys.HasFlag(Keys.Shift) ? SelectionModifier.Add : ModifierKeys.HasFlag(Keys.Control) ? SelectionModifier.Remove : SelectionModifier.Replace;
        RegionSelectionComplete?.Invoke(this, new RegionSelectionEventArgs(new CircleSelection(modifier, start, radius, (ellipse ?? throw new Exception()).GetBounds())));
    }
    private void OnMouseUpRectHandler(MouseEventArgs e)
    {
        // Refreshes the rectangle to the release point before its bounds are read.
        OnMouseMoveRectHandler(e); 
        var modifier = ModifierKeys.HasFlag(Keys.Shift) ? SelectionModifier.Add : ModifierKeys.HasFlag(Keys.Control) ? SelectionModifier.Remove : SelectionModifier.Replace;
        RegionSelectionComplete?.Invoke(this, new RegionSelectionEventArgs(new RectangularSelection(modifier, (rect ?? throw new Exception()).GetBounds())));
    }

    private void DoCancelSelection()
    {
        drag = false;
        ellipse.Visible = false;
        rect.Visible = false;
        ovlSelection.Visible = false;
        // Unlike a normal release, cancelling also clears the hint text; RegionSelectionCancelled
        // fires only after all state is reset.
        selectingHint.Text = string.Empty;
        this.Cursor = DefaultCursor;
        RegionSelectionCancelled?.Invoke(this, EventArgs.Empty);
    }

    private void SetEllipse(double radius)
    {
        // Converts the radius from metres to kilometres and doubles it into a diameter for width
        // and height, e.g. 1500 m gives 3 by 3.
        var result = MapEllipse.CreateByCenter(this.CoordinateSystem, start, radius / 1000 * 2, radius / 1000 * 2);
        ellipse.Location = result.Location;
        ellipse.Width = result.Width;
        ellipse.Height = result.Height;
        // GetY is latitude and GetX longitude, so the centre reads as (lat, long).
        selectingHint.Text = $"Center: ({start.GetY():F6}, {start.GetX():F6}); Distance: {FormatDistance(radius)}";
    }
    private void SetRect(CoordPoint pt)
    {
        // Sorting the corners lets a drag go in any direction. For example, start (long 10, lat
        // 50) and cursor (long 9, lat 51) give NW (51, 9) and SE (50, 10).
        var minLong = Math.Min(pt.GetX(), start.GetX());
        var maxLong = Math.Max(pt.GetX(), start.GetX());
        var minLat = Math.Min(pt.GetY(), start.GetY());
        var maxLat = Math.Max(pt.GetY(), start.GetY());

        var result = MapRectangle.FromLeftTopRightBottom(this.CoordinateSystem, new GeoPoint(maxLat, minLong), new GeoPoint(minLat, maxLong));
        rect.Location = result.Location;
        rect.Width = result.Width;
        rect.Height = result.Height;
        // Width is measured along the middle latitude and height along the middle longitude; in
        // the example, 50.5 and 9.5.
        selectingHint.Text = $"NW: ({maxLat:F6}, {minLong:F6}); SE: ({minLat:F6}, {maxLong:F6}); Width: {FormatDistance(SpatialUtils.HaversineDistance(minLong, (minLat + maxLat) / 2, maxLong, (minLat + maxLat) / 2))}; Height: {FormatDistance(SpatialUtils.HaversineDistance((minLong + maxLong) / 2, minLat, (minLong + maxLong) / 2, maxLat))}";
    }

    private string FormatDistance(double distance)
    {
        // Examples: 850.7 gives "850m" (truncated), 2500 gives "2.50km", 45600 gives "45.6km" and
        // 123900 gives "123km" (truncated).
        if (distance < 1000)
            return $"{(int)distance}m";
        if (distance < 10000)
            return $"{(distance / 1000):F2}km";
        if (distance < 100000)
            return $"{(distance / 1000):F1}km";
        return $"{((int)(distance / 1000))}km";
    }

    protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
    {
        // Escape cancels only during a drag; the key is passed to the base control either way.
        if(drag && e.KeyCode == Keys.Escape)
        {
            DoCancelSelection();
        }
        base.OnPreviewKeyDown(e);
    }

    #endregion

    #region testing support

    /// <summary>
    /// Reads the visible area through its top-right and bottom-left screen corners and clamps it to
    /// longitude -180..180 and latitude -90..90. It then reports whether both points lie inside,
    /// and whether their span would fit even if they do not.
    /// </summary>
    internal (bool bothCornersInView, bool regionFitsInView) Test(CoordPoint pt1, CoordPoint pt2)
    {

        var topRight = ScreenPointToCoordPoint(new Point(ClientRectangle.Right, 0));
        var bottomLeft = ScreenPointToCoordPoint(new Point(0, ClientRectangle.Bottom));
        var minLong = Math.Max(-180, bottomLeft.GetX());
        var maxLong = Math.Min(180, topRight.GetX());
        var minLat = Math.Max(-90, bottomLeft.GetY());
        var maxLat = Math.Min(90, topRight.GetY());
        var pt1X = pt1.GetX();
        var pt1Y = pt1.GetY();
        var pt2X = pt2.GetX();
        var pt2Y = pt2.GetY();
        return (pt1X >= minLong && pt1X <= maxLong && pt1Y >= minLat && pt1Y <= maxLat &&
               pt2X >= minLong && pt2X <= maxLong && pt2Y >= minLat && pt2Y <= maxLat, (maxLong - minLong) >= Math.Abs(pt1X - pt2X) && (maxLat - minLat) >= Math.Abs(pt1Y - pt2Y));
    }
    #endregion
}
