/*
 * Reads public properties through reflection, either by a single name or by a dotted path that is
 * walked one segment at a time. GetPropertyValueFromPath throws when a step along the path is
 * null. TryGetPropertyValue instead turns every failure into false.
 */
using System;
using System.Linq;
using System.Reflection;
using BeldeVel.Core.NETStandard.Helpers;

namespace BeldeVel.Core.NETStandard.Extensions;

public static class ObjectExtensions
{
   public static bool HasProperty(this object obj, string propertyName)
   {
      return obj.GetType().GetProperty(propertyName) != null;
   }

   public static object GetPropertyValue(this object obj, string propertyName)
   {
      // Returns null both when the property is missing and when it holds null; TryGetPropertyValue
      // can tell these two cases apart.
      return obj.GetType().GetProperty(propertyName)?.GetValue(obj, null);
   }

   public static object GetPropertyValueFromPath(this object src, string propName)
   {
      if (src is null) throw new ArgumentException("Value cannot be null.", nameof(src));
      if (propName is null) throw new ArgumentException("Value cannot be null.", nameof(propName));

      if (propName.Contains("."))//complex type nested
      {
         // The split limit of 2 cuts off only the first segment: "A.B.C" becomes "A" and "B.C",
         // and the remainder is resolved recursively.
         var temp = propName.Split('.', 2);

         // If an intermediate property is missing or null, the recursive call receives a null src
         // and throws the ArgumentException above.
         return src.GetPropertyValueFromPath(temp[0]).GetPropertyValueFromPath(temp[1]);
      }

      var prop = src.GetType().GetProperty(propName);

      return prop is not null
         ? prop.GetValue(src, null)
         : default;
   }

   public static bool TryGetPropertyValue(this object src, string propName, out object value)
   {
      if (src is null || propName is null)
      {
         value = default;
         return false;
      }

      try
      {
         if (propName.Contains("."))//complex type nested
         {
            var temp = propName.Split('.', 2);

            // A null intermediate value makes the next recursive call fail its null check, so the
            // whole lookup returns false instead of throwing.
            if (!src.TryGetPropertyValue(temp[0], out object v)) 
            {
               value = default;
               return false;
            }

            if (!v.TryGetPropertyValue(temp[1], out object v2)) 
            {
               value = default;
               return false;
            }

            value = v2;
            return true;
         }
         else
         {
            var prop = src.GetType().GetProperty(propName);

            if (prop is not null)
            {
               value = prop.GetValue(src, null);
               // Returns true even when the property value is null, since only the property's
               // existence is being tested.
               return true;
            }
            else
            {
               value = default;
               return false;
            }
         }
      }
      catch (Exception ex)
      {
         // Exceptions thrown by getters or by GetProperty (for example an ambiguous match) are
         // swallowed and reported as false.
         value = default;
         return false;
      }
   }

   /// <summary>
   /// The object as JSON, through JsonHelpers.Serialize.
   /// </summary>
   public static string Serialize(this object obj)
   {
      return JsonHelpers.Serialize(obj);
   }
}
