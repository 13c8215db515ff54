/*
 * What triggers a custom action: a property change or an added entity.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Enums;

public enum eCustomActionTriggerType
{
    [Display(Name = "Property Changed")]
    PropertyChanged = 0,

    [Display(Name = "Entity Added")]
    EntityAdded = 1,
}
