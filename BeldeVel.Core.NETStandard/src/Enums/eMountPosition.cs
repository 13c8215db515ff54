/*
 * Where a part is mounted, with display names. The numbers follow no spatial order: Front and Rear
 * are 0 and 1 while the corners are 3 to 6. A range check such as value <= 1 would therefore match
 * only Front and Rear, not FrontLeft.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Enums;

public enum eMountPosition
{
    [Display(Name = "Front")]
    Front = 0,

    [Display(Name = "Rear")]
    Rear = 1,

    [Display(Name = "All Positions")]
    AllPositions = 2,

    [Display(Name = "Front Left")]
    FrontLeft = 3,

    [Display(Name = "Front Right")]
    FrontRight = 4,

    [Display(Name = "Rear Left")]
    RearLeft = 5,

    [Display(Name = "Rear Right")]
    RearRight = 6,

    [Display(Name = "Not Mounted")]
    NotMounted = 7,

    [Display(Name = "Left")]
    Left = 8,

    [Display(Name = "Right")]
    Right = 9,

    [Display(Name = "Single")]
    Single = 10,

    [Display(Name = "Not Mountable")]
    NotMountable = 11,

    [Display(Name = "Engine")]
    Engine = 12,
}
