/*
 * Sixteen compass points plus None. The numbers are not in compass order: the cardinal points are
 * 0 to 3, the diagonals 4 to 7 and the in-between points 8 to 15, so sorting by value lists N, E,
 * S, W first. The display Order gives clockwise order instead; for example NNE has value 8 but
 * Order 2. None is 16 and is displayed as "??".
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Enums;

public enum eWindDirection
{
    [Display(Name = "N", Order = 1)]
    N = 0,

    [Display(Name = "NNE", Order = 2)]
    NNE = 8,

    [Display(Name = "NE", Order = 3)]
    NE = 4,

    [Display(Name = "ENE", Order = 4)]
    ENE = 9,

    [Display(Name = "E", Order = 5)]
    E = 1,

    [Display(Name = "ESE", Order = 6)]
    ESE = 10,

    [Display(Name = "SE", Order = 7)]
    SE = 6,

    [Display(Name = "SSE", Order = 8)]
    SSE = 11,

    [Display(Name = "S", Order = 9)]
    S = 2,

    [Display(Name = "SSW", Order = 10)]
    SSW = 12,

    [Display(Name = "SW", Order = 11)]
    SW = 7,

    [Display(Name = "WSW", Order = 12)]
    WSW = 13,

    [Display(Name = "W", Order = 13)]
    W = 3,

    [Display(Name = "WNW", Order = 14)]
    WNW = 14,

    [Display(Name = "NW", Order = 15)]
    NW = 5,

    [Display(Name = "NNW", Order = 16)]
    NNW = 15,

    [Display(Name = "??", Order = 17)]
    None = 16,
}
