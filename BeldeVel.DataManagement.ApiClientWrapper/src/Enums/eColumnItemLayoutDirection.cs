/*
 * Column item layout direction with Right at 0 and Left at 1.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eColumnItemLayoutDirection
    {
        [Display(Name = "Right")] 
        Right,
        [Display(Name = "Left")] 
        Left
    }
}
