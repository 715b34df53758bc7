/*
 * Collects a centre latitude and longitude plus a radius and unit, and turns a click on one of the
 * three selection buttons into a circle-selection request raised through SelectionRequested.
 * Coordinate edits re-run validation, which enables those buttons only when both coordinates parse
 * within range and the radius is positive. Close and geocoding clicks are simply forwarded as
 * events, and SetLatLon writes coordinates back into the text boxes.
 */
using System;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraMap;
using welveren;

namespace welveren.Controls;

public partial class GeoSelectRadiusPane : DevExpress.XtraEditors.XtraUserControl
{
    public GeoSelectRadiusPane()
    {
        InitializeComponent();

        closeButton.Click += (_, _) => MiscUtils.Event.Fire<GeoSelectRadiusPane>(this, CloseButtonClicked, null);
        // txLat starts with an empty value, so this first check leaves the selection buttons
        // disabled.
        ValidateCoordinates();
    }

    void OnCoordinateValueChanged(object sender, EventArgs e)
    {
        ValidateCoordinates();
    }

    void ValidateCoordinates()
    {
        btnReplace.Enabled = btnAdd.Enabled = btnRemove.Enabled = double.TryParse(txLat.Text, out double lat)
            && lat >= -90 && lat <= 90
            && double.TryParse(txLon.Text, out double lon)
            && lon >= -180 && lon <= 180
            && tbRadius.Value > 0;
    }

    public event EventHandler<WelveRenMapControl.RegionSelectionEventArgs> SelectionRequested;
    public event EventHandler CloseButtonClicked;
    public event EventHandler GeocodingButtonClicked;

    void OnReplaceButtonClick(object sender, EventArgs e) => FireEvent(WelveRenMapControl.SelectionModifier.Replace);
    void OnAddButtonClick(object sender, EventArgs e) => FireEvent(WelveRenMapControl.SelectionModifier.Add);
    void OnRemoveButtonClick(object sender, EventArgs e) => FireEvent(WelveRenMapControl.SelectionModifier.Remove);
    void FireEvent(WelveRenMapControl.SelectionModifier mod)
    {
        // The range limits are checked only in ValidateCoordinates, which controls whether the
        // buttons are enabled.
        if (double.TryParse(txLat.Text, out double lat)
            && double.TryParse(txLon.Text, out double lon)
            && tbRadius.Value > 0)
        {
            var center = new GeoPoint(lat, lon);
            // This gives the radius in kilometres. Index 0 is "km" (factor 1), and "mi" multiplies
            // by 1.609344, so 50 mi becomes 80.4672.
            var rad = tbRadius.Value * (cbUnit.SelectedIndex == 0 ? 1 : 1.609344);

            // The radius is passed in metres (rad * 1000). The bounds come from an ellipse whose
            // width and height are the diameter, rad * 2.
            MiscUtils.Event.Fire<GeoSelectRadiusPane, WelveRenMapControl.RegionSelectionEventArgs>(this, SelectionRequested,
                new WelveRenMapControl.RegionSelectionEventArgs(
                    new WelveRenMapControl.CircleSelection(mod, center,
                    rad * 1000,
                    MapEllipse.CreateByCenter(cs, center, rad * 2, rad * 2).GetBounds())));
        }
    }
    static readonly GeoMapCoordinateSystem cs = new GeoMapCoordinateSystem();

    void OnLatLonButtonClick(object sender, ButtonPressedEventArgs e)
    {
        MiscUtils.Event.Fire<GeoSelectRadiusPane>(this, GeocodingButtonClicked, null);
    }

    internal void SetLatLon(double lat, double lon)
    {
        // "F6" keeps six decimals, so 40.7128 becomes "40.712800".
        txLat.Text = lat.ToString("F6");
        txLon.Text = lon.ToString("F6");
    }
}
