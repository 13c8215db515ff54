/*
 * Adds runtime polymorphism to System.Text.Json. Each base type registered in a dictionary gets a
 * discriminator property name and a list of derived types with their discriminator strings.
 * DerivedTypeInfo pairs a CLR type with its string.
 */
using BeldeVel.Core.NETStandard.Logging;
using NLog;
using NLog.LayoutRenderers;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace BeldeVel.Core.NETStandard.Serialization;

public class DerivedTypeInfo
{
    public DerivedTypeInfo(Type type, string typeString)
    {
        Type = type;
        TypeString = typeString;
    }

    public Type Type { get; set; }

    public string TypeString { get; set; }
}

public class HHJsonTypeInfoResolver : DefaultJsonTypeInfoResolver
{
    private readonly string _typeDiscriminatorPropertyName;
    /// <summary>
    /// Holds the caller's dictionary by reference, so later changes to it or to its lists are seen
    /// here.
    /// </summary>
    private readonly Dictionary<Type, List<DerivedTypeInfo>> _derivedTypes;

    public HHJsonTypeInfoResolver(string typeDiscriminatorPropertyName, Dictionary<Type, List<DerivedTypeInfo>> derivedTypes)
    {
        _derivedTypes = derivedTypes;
        _typeDiscriminatorPropertyName = typeDiscriminatorPropertyName;
    }

    /// <summary>
    /// Throws KeyNotFoundException when the base type has no entry yet. JsonSerializerOptions
    /// caches the metadata GetTypeInfo returns, so additions made after a type was first used may
    /// not take effect.
    /// </summary>
    public void AddTypeInfo(Type type, DerivedTypeInfo derivedTypeInfo)
    {
        _derivedTypes[type].Add(derivedTypeInfo);
    }

    public override JsonTypeInfo GetTypeInfo(Type type, JsonSerializerOptions options)
    {
        JsonTypeInfo jsonTypeInfo = base.GetTypeInfo(type, options);
        // Only an exact match on the resolved type is configured; subclasses of a key get nothing
        // unless they are keys themselves.
        if (_derivedTypes.TryGetValue(jsonTypeInfo.Type, out var derivedTypes))
        {
            // An unknown discriminator on input deserializes as the base type, while serializing
            // an unlisted derived type throws.
            jsonTypeInfo.PolymorphismOptions = new JsonPolymorphismOptions
            {
                TypeDiscriminatorPropertyName = _typeDiscriminatorPropertyName,
                IgnoreUnrecognizedTypeDiscriminators = true,
                UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FailSerialization
            };

            foreach (var derivedTypeInfo in derivedTypes)
            {
                jsonTypeInfo.PolymorphismOptions.DerivedTypes.Add(new JsonDerivedType(derivedTypeInfo.Type, derivedTypeInfo.TypeString));
            }
        }

        return jsonTypeInfo;
    }
}
