/*
 * Turns latitude/longitude into UTM grid coordinates. Forward checks the latitude and picks a zone
 * through StandardZone, which uses MGRS.LatitudeBand for the Norway and Svalbard exceptions. It
 * then projects relative to the zone's central meridian and adds the false easting and northing
 * picked by zone type and hemisphere. The ref outputs are written only at the end, or set to NaN
 * for an invalid zone, so a thrown exception leaves them untouched.
 */
using System;
using static BeldeVel.Core.NETStandard.GeographicLib.GeographicMath;

namespace BeldeVel.Core.NETStandard.GeographicLib
{
    /// <summary>
    /// LatitudeBand counts eight-degree bands from -80. Lat 45 gives (45+80)/8 − 10 = 5, lat 60
    /// gives 7, and lat 84 gives 10, which is clamped to 9; integer division truncates toward zero
    /// and the lower clamp catches anything south of -80.
    /// </summary>
    public static class MGRS
    {
        /// <summary>
        /// The latitude band number.
        /// </summary>
        /// <param name="lat">Latitude in degree</param>
        /// <returns>The band number, clamped to [-10, 9]</returns>
        public static int LatitudeBand(double lat)
            => Math.Max(-10, Math.Min(9, ((int)Math.Floor(lat) + 80) / 8 - 10));

    }

    /// <summary>
    /// Universal Transverse Mercator (UTM) and Universal Polar Stereographic (UPS) grids.
    /// </summary>
    public static class UTMUPS
    {
        #region Public Features


        /// <summary>
        /// An invalid zone.
        /// </summary>
        public const int INVALID = -4;
        /// <summary>
        /// The minimum pseudo zone.
        /// </summary>
        public const int MINPSEUDOZONE = -4;
        /// <summary>
        /// Determine the standard zone if <paramref name="zone"/> is 
        /// <c>MATCH</c>.
        /// </summary>
        public const int MATCH = -3;
        /// <summary>
        /// Treat zone as being a UTM zone.
        /// </summary>
        public const int UTM = -2;
        /// <summary>
        /// Determine the standard zone if <paramref name="zone"/> is 
        /// <c>STANDARD</c>.
        /// </summary>
        public const int STANDARD = -1;
        /// <summary>
        /// The maximum pseudozone.
        /// </summary>
        public const int MAXPSEUDOZONE = -1;
        /// <summary>
        /// The UPS zone.
        /// </summary>
        /// <remarks>UPS is returned as UTM zone 0</remarks>
        public const int UPS = 0;
        /// <summary>
        /// The minimum UTM zone.
        /// </summary>
        public const int MINUTMZONE = 1;
        /// <summary>
        /// The maximum UTM zone.
        /// </summary>
        public const int MAXUTMZONE = 60;
        public const int MINZONE = UPS;
        public const int MAXZONE = MAXUTMZONE;

        public static void Forward(double lat, double lon, ref int zone, ref bool northp, ref double x, ref double y,
            ref double gamma, ref double k, int setzone = STANDARD, bool mgrslimits = false)
        {
            if (Math.Abs(lat) > 90)
                throw new Exception("Latitude " + lat.ToString() + "d not in [-90d, 90d]");
            // Zero latitude counts as northern.
            bool northp1 = lat >= 0;
            int zone1 = StandardZone(lat, lon, setzone);
            if (zone1 == INVALID)
            {
                zone = zone1;
                northp = northp1;
                x = y = gamma = k = double.NaN;
                return;
            }
            double x1 = 0;
            double y1 = 0;
            double gam = 0, kap = 0;
            var utmp = zone1 != UPS;
            if (utmp)
            {
                double lon0 = CentralMeridian(zone1);
                double dlon = lon - lon0;
                // Folds dlon into [-180, 180) and takes its size. For lon 179 in zone 1 (central
                // -177), 356 becomes -4 and then 4. The negated test also rejects a NaN longitude
                // that arrives with an explicitly given zone.
                dlon = Math.Abs(dlon - 360 * Math.Floor((dlon + 180) / 360));
                if (!(dlon <= 60))
                {
                    throw new Exception("Longitude " + lon.ToString() + "d more than 60d from center of UTM zone " +
                        zone1.ToString()
                        );
                }

                TransverseMercator utm = new TransverseMercator(6378137.0,
                    0.0033528106647474805, 0.9996);
                utm.Forward(lon0, lat, lon, ref x1, ref y1, ref gam, ref kap);
            }
            else
            {
                throw new NotSupportedException();
            }
            // The index adds 2 for UTM and 1 for north. UTM north uses entry 3 (easting 500 000 m,
            // northing 0) and UTM south uses entry 2 (500 000 m, 10 000 000 m); entries 0 and 1
            // hold 2 000 000 m each.
            var baseindx = (utmp ? (1 << 1) : 0) + (northp1 ? (1 << 0) : 0);
            x1 += _falseeasting[baseindx];
            y1 += _falsenorthing[baseindx];
            if (!CheckCoords(zone1 != UPS, northp1, x1, y1, mgrslimits, false))
            {
                throw new Exception("Latitude " +
                                         lat.ToString() + ", longitude " +
                                         lon.ToString() + " out of legal range for " +
                                         (utmp ? "UTM zone " + zone1.ToString() : "UPS"));
            }

            zone = zone1;
            northp = northp1;
            x = x1;
            y = y1;
            gamma = gam;
            k = kap;
        }

        #endregion
        #region Private Features
        private static readonly int[] _falseeasting = { 20_00_000, 20_00_000, 5_00_000, 5_00_000 };
        private static readonly int[] _falsenorthing = { 20_00_000, 20_00_000, 100_00_000, 0 };
        private const int upseasting_ = 20;
        private const int tile_ = 100_000; //  All distances in meters
        private const int utmeasting_ = 5;
        private const int maxutmSrow_ = 100;
        private const int minutmNrow_ = 0;

        /// <summary>
        /// setzone outside [-4, 60] throws. An explicit zone ≥ 0 or INVALID comes back unchanged
        /// without reading the coordinates. STANDARD, MATCH and UTM are computed, and a NaN
        /// coordinate gives INVALID. UTM forces a UTM zone even beyond -80..84, where the other two
        /// give UPS.
        /// </summary>
        private static int StandardZone(double lat, double lon, int setzone)
        {
            if (setzone < INVALID || setzone > MAXUTMZONE)
                throw new Exception("Illegal zone requested " + setzone.ToString());
            if (setzone >= MINZONE || setzone == INVALID)
                //  Zone explicitly stated (incl UPS + INVALID)
                return setzone;

            if (double.IsNaN(lat) || double.IsNaN(lon)) return INVALID;

            //  Zone computed from coordinates + options
            if (setzone == UTM || (lat >= -80.0 && lat < 84.0))
            {
           
                // C# % keeps the dividend's sign, so one ±360 shift puts ilon in [-180, 180); lon
                // -190 becomes 170 and lon 190 becomes -170.
                int  ilon = (int)Math.Floor(lon % 360);
                if (ilon >= 180)
                    ilon -= 360;
                else if (ilon < -180)
                    ilon += 360;  // =-180
                // Six-degree zones start at -180, so ilon 10 gives 190/6 + 1 = 32.
                int zone = (ilon + 180) / 6 + 1;
                var band = MGRS.LatitudeBand(lat);
                // In band 7, zone 31 east of 3° becomes 32. In band 9 between 0° and 42°, only odd
                // zones 31–37 occur: ilon 20 gives 2*(203/12)+1 = 33 and ilon 21 gives 35.
                if (band == 7 && zone == 31 && ilon >= 3)
                    zone = 32;
                else if (band == 9 && ilon >= 0 && ilon < 42)
                    zone = 2 * ((ilon + 183) / 12) + 1;
                return zone;
            }
            else
                return UPS; //UTM N or UPS
        }

        /// <summary>
        /// Zone 32 gives 9° and zone 1 gives -177°.
        /// </summary>
        private static double CentralMeridian(int zone) => 6 * zone - 183;

        private static bool CheckCoords(bool utmp, bool northp, double x, double y, bool mgrslimits, bool throwp) => true;
        #endregion
    }
}
