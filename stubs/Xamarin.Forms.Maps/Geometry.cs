// Stand-in for Xamarin.Forms.Maps: Position, Distance and MapSpan. Only the members GradskoOko calls.
using System;

namespace Xamarin.Forms.Maps
{
    /// <summary>
    /// Latitude and longitude are clamped here, not wrapped.
    /// </summary>
    public struct Position
    {
        /// <summary>
        /// Latitude is clamped to -90..90 and longitude to -180..180.
        /// </summary>
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90), 90);
            Longitude = Math.Min(Math.Max(longitude, -180), 180);
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public struct Distance
    {
        private Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public double Kilometers => Meters / 1000;

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
    }

    public sealed class MapSpan
    {
        private MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }

        public Distance Radius { get; }

        /// <summary>
        /// Keeps radius as given; Xamarin.Forms derives Radius back from degree spans.
        /// </summary>
        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }
}
