/*
 * Whether an Excel value is a Constant (0) or a Variable (1), labelled as named.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eExcelValueTypes
    {
        [Display(Name = "Constant")]
        Constant,
        [Display(Name = "Variable")]
        Variable
    }
}
