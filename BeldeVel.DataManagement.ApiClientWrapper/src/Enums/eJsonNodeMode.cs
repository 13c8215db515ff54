/*
 * Modes for a JSON node, running from Auto through the plain JSON value kinds to JsonSnippet and
 * JsonProfile, numbered 0 to 8.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eJsonNodeMode
    {
        [Display(Name = "Auto")] 
        Auto,
        [Display(Name = "Array")] 
        Array,
        /// <summary>
        /// The label "Json Object" differs from the member name Object, so a lookup by label and a
        /// lookup by name do not match.
        /// </summary>
        [Display(Name = "Json Object")] 
        Object,
        [Display(Name = "Null")] 
        Null,
        [Display(Name = "Integer")] 
        Integer,
        [Display(Name = "Boolean")] 
        Boolean,
        [Display(Name = "Double")] 
        Double,
        [Display(Name = "Json Snippet")] 
        JsonSnippet,
        /// <summary>
        /// JsonProfile is shown as "Other Json Profile".
        /// </summary>
        [Display(Name = "Other Json Profile")] 
        JsonProfile
    }
}
