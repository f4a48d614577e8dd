using System;
using System.Globalization;

namespace SolnoRix.Client.Satellite
{
    /// <summary>
    /// This class holds the value and formats the value for display purposes
    /// Format: 55°39'56"E
    /// </summary>
    public class Coordinate
    {
        #region Constructors
        /// <summary>
        /// Constructor that takes the coordinate type and position in decimal degrees
        /// and outputs the display format
        /// </summary>
        /// <param name="type"></param>
        /// <param name="decimalDegrees"></param>
        public Coordinate(CoordinateType type, double decimalDegrees)
        {
            CoordinateType = type;
            DisplayValue = DecimalDegreesToDegreesMinutesSeconds(decimalDegrees, CoordinateType);
        }
        /// <summary>
        /// Constructor that takes the coordinate type and position in decimal minutes
        /// and outputs the display format
        /// </summary>
        /// <param name="type"></param>
        /// <param name="degrees"></param>
        /// <param name="decimalMinutes"></param>
        public Coordinate(CoordinateType type, double degrees, double decimalMinutes)
        {
            CoordinateType = type;
            // Decimal minutes are folded into degrees first, so 55 and 39.93 become 55.6655 before
            // formatting. The minutes take the sign of the degrees, so -1 and 15.5 become -1.2583.
            degrees += (degrees < 0 ? -decimalMinutes : decimalMinutes) / 60.0;
            DisplayValue = DecimalDegreesToDegreesMinutesSeconds(degrees, CoordinateType);
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Gets the type of coordinate
        /// </summary>
        public CoordinateType CoordinateType { get; }

        /// <summary>
        /// The display value - format: 55°39'56"E
        /// </summary>
        public string DisplayValue { get; }
        #endregion

        /// <summary>
        /// Converts -118.59870306 to 118°35'55"W
        /// </summary>
        private static String DecimalDegreesToDegreesMinutesSeconds(double coordinate, CoordinateType type)
        {
            // The sign is taken off first so that flooring works on the magnitude, and it comes
            // back only as the hemisphere letter.
            var negative = coordinate < 0;
            coordinate = Math.Abs(coordinate);

            var degrees = Math.Floor(coordinate);
            coordinate -= degrees;
            coordinate *= 60.0;

            var minutes = Math.Floor(coordinate);
            coordinate -= minutes;
            coordinate *= 60.0;

            // Seconds are rounded, not floored; a remainder of 59.5 or more rounds to 60, which is
            // carried into the minutes (and degrees). For example, 10.99999 gives 11°00'00".
            var seconds = Math.Round(coordinate);
            if (seconds >= 60)
            {
                seconds = 0;
                minutes++;
                if (minutes >= 60)
                {
                    minutes = 0;
                    degrees++;
                }
            }
            var degreesText = degrees.ToString(CultureInfo.InvariantCulture);
            var minutesText = minutes.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
            var secondsText = seconds.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
            var displayValue = $"{degreesText}°{minutesText}'{secondsText}\"";
            // Any other coordinate type gets no hemisphere letter, so its negative values lose
            // their sign in the output.
            switch (type)
            {
                case CoordinateType.Longitude:
                    displayValue += (negative ? "W" : "E");
                    break;
                case CoordinateType.Latitude:
                    displayValue += (negative ? "S" : "N");
                    break;
            }
            return displayValue;
        }

    }
}
