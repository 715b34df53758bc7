/*
 * Holds a latitude/longitude pair; converting to Point puts longitude in x and latitude in y.
 */
using System;

using MiscUtils;

using static System.Math;

namespace Spatial
{
	public struct LatLng
	{
		public readonly double lat, lng;

		public LatLng(double lat, double lng)
		{
			this.lat = lat;
			this.lng = lng;
		}

		public static implicit operator Point(LatLng latLng) => new Point(latLng.lng, latLng.lat);
		public static implicit operator LatLng((double lat, double lng) coords) => new LatLng(coords.lat, coords.lng);
	}
}
