using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Custom Column Type.
    /// </summary>
    public enum eViewCustomColumnType
    {
        /// <summary>
        /// Parameter.
        /// </summary>
        [Display(Name = "Parameter")] Parameter,

        /// <summary>
        /// Part Parameter.
        /// </summary>
        [Display(Name = "Part Selector")] PartParameter,

        /// <summary>
        /// Math Parameter.
        /// </summary>
        [Display(Name = "Math Parameter")] MathParameter,

        /// <summary>
        /// Text.
        /// </summary>
        [Display(Name = "Text")] Text,

        /// <summary>
        /// Colour.
        /// </summary>
        [Display(Name = "Colour")] Colour,

        /// <summary>
        /// Combo Box.
        /// </summary>
        [Display(Name = "Combobox")] ComboBox,

        /// <summary>
        /// Assembly Parameter.
        /// </summary>
        [Display(Name = "Assembly Iteration Selector")] AssemblyParameter,

        /// <summary>
        /// Enum Combobox.
        /// </summary>
        [Display(Name = "Enum Combobox")] EnumComboBox,

        /// <summary>
        /// Date Picker.
        /// </summary>
        [Display(Name = "Date")] Date,

        /// <summary>
        /// Date Time.
        /// </summary>
        [Display(Name = "DateTime")] DateTime,

        /// <summary>
        /// Duration.
        /// </summary>
        [Display(Name = "Duration")] Duration,

        /// <summary>
        /// Checkbox.
        /// </summary>
        [Display(Name = "Checkbox")] Checkbox,

        /// <summary>
        /// Button.
        /// </summary>
        [Display(Name = "Button")] Button,

        /// <summary>
        /// Data Template.
        /// </summary>
        [Display(Name = "Data Template")] DataTemplate,

        /// <summary>
        /// Part Item Parameter.
        /// </summary>
        [Display(Name = "Part Item Selector")] PartItemParameter,

        /// <summary>
        /// User Selector.
        /// </summary>
        [Display(Name = "User Selector")] UserSelector,

        /// <summary>
        /// Conditional Math Parameter.
        /// </summary>
        [Display(Name = "Conditional Math Parameter")] ConditionalMathParameter,

        /// <summary>
        /// Single Attached File.
        /// </summary>
        [Display(Name = "Single Attached File")] SingleAttachedFile,

        /// <summary>
        /// Multiple Attached Files.
        /// </summary>
        [Display(Name = "Multiple Attached Files")] MultipleAttachedFiles,

        /// <summary>
        /// Action Button.
        /// </summary>
        [Display(Name = "Action Button")] ActionButton,

        /// <summary>
        /// Named Assembly Selector.
        /// </summary>
        [Display(Name = "Named Assembly Selector")] NamedAssemblySelector
    }
}
