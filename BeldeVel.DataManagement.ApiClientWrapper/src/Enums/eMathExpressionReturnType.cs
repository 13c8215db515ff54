/*
 * Whether a math expression returns one value (Single, 0) or several (Multiple, 1); the labels
 * spell these out.
 */
using System.ComponentModel.DataAnnotations;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eMathExpressionReturnType
    {
        [Display(Name = "Single value")] 
        Single,
        [Display(Name = "Multiple values")] 
        Multiple
    }
}
