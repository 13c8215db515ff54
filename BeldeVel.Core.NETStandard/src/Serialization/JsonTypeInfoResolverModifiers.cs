/*
 * A JSON resolver modifier that stops empty collection properties from being serialized but still
 * writes null ones.
 */
using System.Text.Json.Serialization.Metadata;

namespace BeldeVel.Core.NETStandard.Serialization;

public static class JsonTypeInfoResolverModifiers
{
  public static void IgnoreEmptyCollections(JsonTypeInfo typeInfo)
  {
    foreach (var prop in typeInfo.Properties)
    {
      // String is excluded because it also implements IEnumerable, so an empty string would
      // otherwise be skipped.
      if (prop.PropertyType != typeof(string) &&
          typeof(System.Collections.IEnumerable).IsAssignableFrom(prop.PropertyType))
      {
        prop.ShouldSerialize = (parent, current) =>
        {
          var v = (System.Collections.IEnumerable)current;
          // Serialize if null or has at least 1 item
          return v is null || v.GetEnumerator().MoveNext();
        };
      }
    }
  }
}
