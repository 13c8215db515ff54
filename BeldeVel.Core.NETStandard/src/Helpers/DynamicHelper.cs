/*
 * Merges the public properties of two objects into a new ExpandoObject. Item1 is copied first and
 * then item2, so item2 wins where names clash. If either argument is null, the other is returned
 * unchanged, or an empty ExpandoObject when both are null.
 */
using System.Dynamic;
using System.Reflection;

namespace BeldeVel.Core.NETStandard.Helpers
{
    public static class DynamicHelper
    {
        public static dynamic? Merge(dynamic? item1, dynamic? item2)
        {
            if (item1 == null || item2 == null)
                return item1 ?? item2 ?? new ExpandoObject();
 
            var result = new ExpandoObject() as IDictionary<string, object>;
            foreach (PropertyInfo fi in item1.GetType().GetProperties())
            {
                result[fi.Name] = fi.GetValue(item1, null);
            }
            foreach (PropertyInfo fi in item2.GetType().GetProperties())
            {
                result[fi.Name] = fi.GetValue(item2, null);
            }
            return result;
        }
    }
}
