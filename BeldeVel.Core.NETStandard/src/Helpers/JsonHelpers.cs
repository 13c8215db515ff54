using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BeldeVel.Core.NETStandard.Helpers;

/// <summary>
/// This class provides functions to help handle the JSON format messages
/// sent over the wire between the receiver and its clients.
/// </summary>
public static class JsonHelpers
{
    /// <summary>
    /// Checks each of the passed fields and returns true if a message conatins
    /// all of them
    /// </summary>
    /// <param name="ajObj">The JSON object</param>
    /// <param name="aFields">A string array of fields to be checked for</param>
    /// <returns>true or false</returns>
    public static bool MessageHasRequiredFields(JObject ajObj, string[] aFields)
    {
        foreach (var s in aFields)
        {
            if (ajObj[s] == null)
            {
                return false;
            }
        }

        return true;
    }

    public static string Serialize(object obj) {
        return JsonConvert.SerializeObject(obj, Formatting.None, new JsonSerializerSettings {
            NullValueHandling = NullValueHandling.Ignore,
            TypeNameHandling = TypeNameHandling.Auto,
        });
    }
    
    public static T? Deserialize<T>(string str) {
        return JsonConvert.DeserializeObject<T>(str, new JsonSerializerSettings {
            NullValueHandling = NullValueHandling.Ignore,
            TypeNameHandling = TypeNameHandling.Auto,
        });
    }
}
