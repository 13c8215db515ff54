using System.ComponentModel.DataAnnotations;

namespace BeldeVel.Core.NETStandard.Enums;

/// <summary>
/// Weather descriptions with display names, mixing sky, rain, surface and light conditions in one
/// list. Because the values are explicit, a stored 9 always reads back as Wet, even if the members
/// are reordered.
/// </summary>
public enum eWeatherCondition
{
    [Display(Name = "Sunny")]
    Sunny = 0,

    [Display(Name = "Partly Cloudy")]
    PartlyCloudy = 1,

    [Display(Name = "Cloudy")]
    Cloudy = 2,

    [Display(Name = "Light Rain")]
    LightRain = 3,

    [Display(Name = "Steady Rain")]
    SteadyRain = 4,

    [Display(Name = "Monsoon")]
    Monsoon = 5,

    [Display(Name = "Snow")]
    Snow = 6,

    [Display(Name = "Dry Shade")]
    DryShade = 7,

    [Display(Name = "Dry Sunny")]
    DrySunny = 8,

    [Display(Name = "Wet")]
    Wet = 9,

    [Display(Name = "Damp")]
    Damp = 10,

    [Display(Name = "Clear")]
    Clear = 11,

    [Display(Name = "Twilight")]
    Twilight = 12,

    [Display(Name = "Night")]
    Night = 13,

    [Display(Name = "Sunrise")]
    Sunrise = 14,
}
