/*
 * Three-way download setting with display names; Yes is 0, so an unset value means Yes.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.Enums;

public enum eAutoDownloadMode
{
    [Display(Name = "Yes")]
    Yes = 0,
    
    [Display(Name = "No")]
    No = 1,
    
    [Display(Name = "From Parameter")]
    FromParameter = 2,
}
