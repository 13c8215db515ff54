/*
 * Column width mode, Absolute at 0, which is the default value, or Relative at 1, with matching
 * labels.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eColumnWidthMode
    {
        [Display(Name = "Absolute")] 
        Absolute,
        [Display(Name = "Relative")] 
        Relative
    }
}
