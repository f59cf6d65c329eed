namespace Common.Utilities
{
    /// <summary>
    /// A place on the earth, in degrees (WGS 84).
    /// </summary>
    public class GeoPosition
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public GeoPosition()
        {
        }

        public GeoPosition(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }
}
