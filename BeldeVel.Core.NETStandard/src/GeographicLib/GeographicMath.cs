/*
 * Degree-based angle helpers and small numeric kernels used by the projection code. They cover
 * error-free two-term addition, angle differencing, quadrant-reduced sine/cosine and arctangent,
 * Horner polynomial evaluation and the eccentricity terms used on latitude tangents.
 */
using System;

namespace BeldeVel.Core.NETStandard.GeographicLib
{
    public static class GeographicMath
    {
        /// <summary>
        /// Latitudes beyond ±90 become NaN, so later arithmetic carries an invalid marker instead
        /// of a value.
        /// </summary>
        public static double LatFix(double x) => Math.Abs(x) > 90 ? double.NaN : x;

        /// <summary>
        /// Returns y − x. Sum forms x − y with its rounding error in d, the sum is negated and d is
        /// subtracted back; x=10, y=30 gives -20, d=0, result 20. Exactly 180 with a negative error
        /// is reported as -180.
        /// </summary>
        public static double AngDiff(double x, double y)
        {
            double d = 0.0;
            double dif = -AngNormalize(Sum(x % 360, -y % 360, ref d));
            return (dif == 180 && d < 0 ? -180 : dif) - d;
        }

        /// <summary>
        ///  An angle reduced to [-180&deg;, 180&deg;), so 180&deg; maps to -180&deg; and 270&deg; to -90&deg;.
        /// </summary>
        /// <param name="x">in degrees.</param>
        /// <returns></returns>
        public static double AngNormalize(double x) => (x %= 360) >= 180 ? x - 360 : x < -180 ? x + 360 : x;

        /// <summary>
        /// s is the rounded sum and t receives the rounding error, so s + t equals u + v exactly;
        /// u=1e16, v=1 gives s=1e16 and t=1.
        /// </summary>
        public static double Sum(double u, double v, ref double t)
        {
            double s = u + v;
            double up = s - v;
            double vpp = s - up;
            up -= u;
            vpp -= v; t = -(up + vpp);
            return s;
        }

        /// <summary>
        /// sine and cosine with argument in degrees
        /// </summary>
        public static void sincosd(double x, ref double sinx, ref double cosx)
        {
            // Takes the nearest multiple of 90 as q so the remainder stays within ±45° before
            // conversion, which makes multiples of 90 give exact 0 and ±1. For x=100, q=1 and
            // r=10°, so sinx=cos10° and cosx=-sin10°.
            double r = x % 360;
            int q = (int)Math.Floor(r / 90 + (double)0.5);
            r = ((r - 90 * q) * degree());
            var s = Math.Sin(r);
            var c = Math.Cos(r);
            // Masking the uint form keeps a negative q in 0..3; x=-90 gives q=-1, the last case,
            // so sinx=-1 and cosx=0.
            switch ((uint)q & 3)
            {
                case 0:
                    sinx = s;
                    cosx = c;
                    break;
                case 1:
                    sinx = c;
                    cosx = -s;
                    break;
                case 2:
                    sinx = -s;
                    cosx = -c;
                    break;
                default:
                    sinx = -c;
                    cosx = s;
                    break;
            }
        }

        public static double degree() => Math.PI / 180;

        /// <summary>
        /// tau' as a function of tau.
        /// </summary>
        /// <param name="tau">The value of tau.</param>
        /// <param name="es">The eccentricity of the ellipsoid.</param>
        /// <returns></returns>
        public static double taupf(double tau, double es)
        {
            // Returns tau·√(1+sig²) − sig·√(1+tau²), where tau/tau1 is the sine of the latitude;
            // with es=0, sig is 0 and tau comes back unchanged.
            double 
                tau1 = hypot(1.0, tau),
                sig = System.Math.Sinh( eatanhe(tau / tau1, es) ),
                taupa = hypot(1.0, sig) * tau - sig * tau1;
            return taupa;
        }

        public static double hypot(double x, double y) => Math.Sqrt(x * x + y * y);

        public static double eatanhe(double x, double es) => es > 0 ? es * Math.Atanh(es * x) :
              // Formula valid for es < 0.
               -es * Math.Atan(es * x);

        public static double sq(double x) => x * x;

        /// <summary>
        /// Evaluate a polynomial.
        /// </summary>
        /// <param name="N">The degree of the polynomial.</param>
        /// <param name="p">The coefficient array.</param>
        /// <param name="i">The lead, in p[i].</param>
        /// <param name="x">The variable, x.</param>
        /// <returns>The value of the polynomial.</returns>
        public static double polyval(int N, double[] p, int i, double x)
        {
            // Horner's rule over p[i]..p[i+N], highest power first; N<0 gives 0 without reading p.
            // N=2, p={1,2,3}, x=2 gives 1, then 4, then 11.
            var y = N < 0 ? 0 : p[i++];
            while (--N >= 0) y = y * x + p[i++];
            return y;
        }

        /// <summary>
        /// An alternative version of the C++ atan2 function,
        /// returning a result in degrees.
        /// </summary>
        public static double atan2d(double y, double x)
        {
            // In order to minimize round-off errors, this function
            // exchanges x and y if |y| > |x|.
            // Also the angle is folded into the range [-180, 180).
            int q = 0;
            if (Math.Abs(y) > Math.Abs(x))
            {
                var t = x;
                x = y;
                y = t;
                q = 2;
            }
            // A negative x is reflected and q gains 1; for y=1, x=-1 this gives q=1 and ang=45, so
            // case 1 returns 135.
            if (x < 0) { x = -x; ++q; }
            var ang = Math.Atan2(y, x) / degree();
            switch (q)
            {
                case 1: ang = (y > 0 ? 180 : -180) - ang; break;
                case 2: ang = 90 - ang; break;
                case 3: ang = -90 + ang; break;
            }
            return ang;
        }
    }
}
