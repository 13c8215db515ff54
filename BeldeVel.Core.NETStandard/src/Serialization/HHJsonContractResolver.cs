/*
 * Makes Newtonsoft.Json treat a property as writable when it has any setter, including a
 * non-public one, so deserialization fills such properties. Properties that are already writable,
 * and fields, are left unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;

namespace BeldeVel.Core.NETStandard.Serialization;

public class HHJsonContractResolver : DefaultContractResolver
{
    protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
    {
        JsonProperty property = base.CreateProperty(member, memberSerialization);
        if (!property.Writable)
        {
            if (member is PropertyInfo propInfo)
            {
                bool hasPrivateSetter = propInfo.GetSetMethod(true) != null;
                property.Writable = hasPrivateSetter;
            }
        }

        return property;
    }
}
