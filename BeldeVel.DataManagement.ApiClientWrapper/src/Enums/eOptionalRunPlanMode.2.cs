/*
 * eRunPlanMode with Inherit at 0, which moves Run to 1 and Lap to 2.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eOptionalRunPlanMode
    {
        [Display(Name = "Inherit")]
        Inherit,
        [Display(Name = "Run")]
        Run,
        [Display(Name = "Lap")]
        Lap
    }
}
