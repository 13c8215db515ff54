/*
 * Kinds of custom column a view can hold, from parameters and text to pickers, buttons and file
 * attachments, each with a Display label. Values follow declaration order from Parameter at 0 to
 * MultipleAttachedFiles at 18, so inserting a member shifts every later number; add new ones at
 * the end if stored numbers must stay the same.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eViewCustomColumnType
    {
        [Display(Name = "Parameter")]
        Parameter,
        [Display(Name = "Part Parameter")]
        PartParameter,
        [Display(Name = "Math Parameter")]
        MathParameter,
        [Display(Name = "Text")]
        Text,
        [Display(Name = "Colour")]
        Colour,
        /// <summary>
        /// The label reads Combobox while the member is ComboBox, so lookups by label and by name
        /// differ in case.
        /// </summary>
        [Display(Name = "Combobox")]
        ComboBox,
        [Display(Name = "Assembly Parameter")]
        AssemblyParameter,
        [Display(Name = "Enum Combobox")]
        EnumComboBox,
        [Display(Name = "Date")]
        Date,
        [Display(Name = "DateTime")]
        DateTime,
        [Display(Name = "Duration")]
        Duration,
        [Display(Name = "Checkbox")]
        Checkbox,
        [Display(Name = "Button")]
        Button,
        [Display(Name = "Data Template")]
        DataTemplate,
        [Display(Name = "Part Item Parameter")]
        PartItemParameter,
        [Display(Name = "User Selector")]
        UserSelector,
        [Display(Name = "Conditional Math Parameter")]
        ConditionalMathParameter,
        /// <summary>
        /// Attachments are split by count: SingleAttachedFile is 17 and MultipleAttachedFiles is
        /// 18.
        /// </summary>
        [Display(Name = "Single Attached File")]
        SingleAttachedFile,
        [Display(Name = "Multiple Attached Files")]
        MultipleAttachedFiles
    }
}
