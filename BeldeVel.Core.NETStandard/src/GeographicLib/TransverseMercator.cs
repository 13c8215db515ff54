/*
 * The transverse Mercator projection of GeographicLib.NET, in the ref-argument form that UTMUPS calls.
 */
namespace BeldeVel.Core.NETStandard.GeographicLib
{
    public class TransverseMercator
    {
        private readonly global::GeographicLib.Projections.TransverseMercator _projection;

        public TransverseMercator(double a, double f, double k0)
        {
            _projection = new global::GeographicLib.Projections.TransverseMercator(a, f, k0);
        }

        public void Forward(double lon0, double lat, double lon, ref double x, ref double y, ref double gamma, ref double k)
        {
            (x, y) = _projection.Forward(lon0, lat, lon, out gamma, out k);
        }
    }
}
