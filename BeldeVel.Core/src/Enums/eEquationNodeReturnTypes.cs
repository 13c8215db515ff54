/*
 * Lists the result types an equation node can produce, each with a display name and a type-like
 * short name. Every value is a distinct single bit, so sets of types combine and test bitwise,
 * e.g. Double | String is 3.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.Enums;

/// <summary>
/// For FlagsAttribute the Enum-values need to be bit-patterns
/// </summary>
[Flags]
public enum eEquationNodeReturnTypes
{
    [Display(Name = "Double", ShortName = "double")]
    Double = 1,

    /// <summary>
    /// Members are declared out of value order: 64 sits between 1 and 2.
    /// </summary>
    [Display(Name = "List<Double>", ShortName = "List<double>")]
    ListOfDouble = 64,

    [Display(Name = "String", ShortName = "string")]
    String = 2,

    [Display(Name = "Boolean", ShortName = "bool")]
    Boolean = 4,

    [Display(Name = "DateTime", ShortName = nameof(DateTime))]
    DateTime = 8,

    [Display(Name = "FlatModel", ShortName = nameof(FlatModel))]
    FlatModel = 16,

    [Display(Name = "List<FlatModel>", ShortName = "List<FlatModel>")]
    ListOfFlatModel = 32,

    [Display(Name = "List<String>", ShortName = "List<string>")]
    ListOfString = 128,

    [Display(Name = "JsonElement", ShortName = nameof(JsonElement))]
    JsonElement = 256,

    [Display(Name = "List<Boolean>", ShortName = "List<bool>")]
    ListOfBoolean = 512,

    [Display(Name = "List<DateTime>", ShortName = "List<DateTime>")]
    ListOfDateTime = 1024
}
