/*
 * Projects one latitude/longitude onto the UTM grid when constructed. It passes every output field
 * to UTMUPS.Forward as a ref target and keeps the input latitude and a wrapped longitude, exposing
 * only easting and northing.
 */
namespace BeldeVel.Core.NETStandard.GeographicLib
{
    /// <summary>
    /// Grid coordinates class  
    /// </summary>
    public class GeoCoords
    {
        private double _lat;
        private double _lon;
        public double Easting => _easting;
        public double Northing => _northing;
        private double _easting;
        private double _northing;
        private double _gamma;
        private double _k;
        private bool _northp;
        private int _zone;
        public GeoCoords(double lat, double lon, int zone = UTMUPS.STANDARD) => Reset(lat, lon, zone);
        private void Reset(double lat, double lon, int zone)
        {
            UTMUPS.Forward(lat, lon, ref _zone, ref _northp, ref _easting, ref _northing, ref _gamma, ref _k, zone,
                false);
            _lat = lat;
            _lon = lon;
            // A single ±360 shift, so 190 becomes -170 and -190 becomes 170; Forward already
            // received the unshifted value.
            if (_lon >= 180)
                _lon -= 360;
            else if (_lon < -180)
                _lon += 360;
        }

    }
}
