/*
 * Sector kinds, normal or non-track, with display names.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Enums;

public enum eSectorType
{
    [Display(Name = "Normal")]
    Normal = 0,

    [Display(Name = "Non-Track")]
    NonTrack = 1,
}
