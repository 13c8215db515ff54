/*
 * Bit-flag return types for expressions and equation nodes, each with a display name; every member
 * is a distinct power of two, so types combine, e.g. Double | String = 3.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.Enums
{
    /// <summary>
    /// Used specifiy return types of expressions and equation nodes
    /// </summary>
    [Flags]
    public enum eEquationNodeReturnTypes
    {
        [Display(Name = "Double")]
        Double = 1 << 0,

        /// <summary>
        /// Bit 6 (value 64), listed beside Double even though bits 1 to 5 follow it.
        /// </summary>
        [Display(Name = "List<Double>")]
        ListOfDouble = 1 << 6,

        [Display(Name = "String")]
        String = 1 << 1,

        [Display(Name = "Boolean")]
        Boolean = 1 << 2,

        [Display(Name = "DateTime")]
        DateTime = 1 << 3,

        [Display(Name = "FlatModel")]
        FlatModel = 1 << 4,

        [Display(Name = "List<FlatModel>")]
        ListOfFlatModel = 1 << 5,

        [Display(Name = "List<String>")]
        ListOfString = 1 << 7,

        [Display(Name = "JsonElement")]
        JsonElement = 1 << 8,

        [Display(Name = "List<Boolean>")]
        ListOfBoolean = 1 << 9,
    }
}
