/*
 * Defines which axis a coordinate value belongs to, and the read-only position payload raised with
 * the Positioning event. The payload keeps the raw latitude, longitude, fix type and fix time. It
 * builds its display text once at construction by formatting each axis through Coordinate.
 */
using System;

namespace SolnoRix.Client.Satellite
{
    public enum CoordinateType
    {
        Longitude = 0,
        Latitude = 1
    }
}

namespace SolnoRix.Client.Satellite.Events
{
    public class PositioningEventArgs : EventArgs
    {
        private readonly string _positionDisplayString;
        private readonly double _longitude;
        private readonly double _latitude;
        private readonly string _positionFixType;
        private readonly DateTime _positionFixDateTime;

        public string Position { get
        {
            return _positionDisplayString; 
            }
        } 
        
        public string PositionFixType
        {
            get { return _positionFixType; }
        } 
        public double Latitude { get { return _latitude; } }
        public double Longitude { get { return _longitude; } }
        public DateTime PositionFixDateTime { get { return _positionFixDateTime; } }

        public PositioningEventArgs(double latitude, double longitude, string fixType, DateTime fixDateTime)
        {
            _latitude = latitude;
            _longitude = longitude;
            _positionFixDateTime = fixDateTime;
            _positionFixType = fixType;

            // Latitude goes first in the display string. For a fix at 51.5, -0.1, the text is
            // latitude's display value, a space, then longitude's.
            Coordinate latitudeCoord = new Coordinate(CoordinateType.Latitude,latitude);
            Coordinate longitudeCoord = new Coordinate(CoordinateType.Longitude, longitude);
            _positionDisplayString = String.Format("{0} {1}", latitudeCoord.DisplayValue, longitudeCoord.DisplayValue);
        }
         
    }
}
