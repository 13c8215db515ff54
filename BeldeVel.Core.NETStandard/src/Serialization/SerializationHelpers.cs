using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;
using NodaTime.Serialization.JsonNet;

namespace BeldeVel.Core.NETStandard.Serialization
{
  public static class SerializationHelpers
  {
    public static string SerializeToJsonGzipBase64(object o, Newtonsoft.Json.JsonSerializerSettings jsonSettings)
    {
      using (MemoryStream memoryStream = new MemoryStream())
      {
        using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, leaveOpen: true))
        {
          using (StreamWriter streamWriter = new StreamWriter(gZipStream))
          {
            using (JsonTextWriter jsonTextWriter = new JsonTextWriter(streamWriter))
            {
              JsonSerializer.CreateDefault(jsonSettings).Serialize(jsonTextWriter, o);
            }
          }
        }

        return Convert.ToBase64String(memoryStream.ToArray());
      }
    }

    public static object? DeSerializeFromBase64GzipJson(string s, Newtonsoft.Json.JsonSerializerSettings jsonSettings)
    {
      try
      {
        using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(s)))
        {
          using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress, leaveOpen: true))
          {
            using (StreamReader streamWriter = new StreamReader(gZipStream, Encoding.UTF8))
            {
              using (JsonTextReader jsonTextReader = new JsonTextReader(streamWriter))
              {
                return JsonSerializer.CreateDefault(jsonSettings).Deserialize(jsonTextReader);
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        return null;
      }
    }

    /// <summary>
    /// This is to be used for serialization between 'core' and 'desktop' only. Not suitable for
    /// dynamically serializing/deserializing between core and desktop.
    ///
    /// The problem is with typenamehandling, we artificially add 'Dev_' to all class names in desktop, so
    /// when we deserialize we don't know which is the renamed class in core.
    ///
    /// This could be faster to serialize the current core class, then replace text.... replace 'Zebra.RFID.API3' with 'MC3xRFIDLib', then deserialize
    /// as the signature will be the same.
    ///
    /// This also doesn't support enums
    /// </summary>
    /// <returns></returns>
    public static Newtonsoft.Json.JsonSerializerSettings GetDefaultHHMessageJsonSerializerSettings(bool includeNetFrameworkMappings)
    {
      var jsonEncoding = new Newtonsoft.Json.JsonSerializerSettings()
      {
        ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling.Replace,
        TypeNameHandling = TypeNameHandling.All,
        ContractResolver = new HHJsonContractResolver(),
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore
      };

      /*
       * Important to use nodatime builtin json config because it correctly specifies/deserializes date time and also because it serializes
       * time like 2008-04-05T00:00:01.050028098Z correctly which is printed with many zeroes in TZUtlis convert method.
       */
      jsonEncoding.ConfigureForNodaTime(NodaTime.DateTimeZoneProviders.Tzdb);

      if (includeNetFrameworkMappings)
      {
        jsonEncoding.SerializationBinder = new NetCoreSerializationBinder();
      }

      return jsonEncoding;
    }
  }
}
