/*
 * Clamps a value into [min, max] using CompareTo. Because min is checked first, when min exceeds
 * max a value below min returns min.
 */
using System;

namespace BeldeVel.Core.NETStandard.Extensions;

public static class MathExtensions
{
   public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
   {
      if (val.CompareTo(min) < 0)
      {
         return min;
      }

      if (val.CompareTo(max) > 0)
      {
         return max;
      }

      return val;
   }
}
