/*
 * Two icon sources, DM at 0 and Custom at 1, each labelled through DisplayAttribute.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eIconType
    {
        [Display(Name = "DM")] 
        DM,
        [Display(Name = "Custom")] 
        Custom
    }
}
