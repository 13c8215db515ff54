/*
 * Plans by run or by lap; Run is 0 and Lap is 1.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eRunPlanMode
    {
        [Display(Name = "Run")]
        Run,
        [Display(Name = "Lap")]
        Lap
    }
}
