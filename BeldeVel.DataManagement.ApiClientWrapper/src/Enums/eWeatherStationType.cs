using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Weather Station Type.
    /// </summary>
    public enum eWeatherStationType
    {
        /// <summary>
        /// Vantage Pro.
        /// </summary>
        [Display(Name = "Vantage Pro")] VantagePro,

        /// <summary>
        /// Weather Underground.
        /// </summary>
        [Display(Name = "Weather Underground")] WeatherUnderground,

        /// <summary>
        /// Tempest.
        /// </summary>
        [Display(Name = "Tempest")] Tempest,

        /// <summary>
        /// Columbia Weather.
        /// </summary>
        [Display(Name = "Columbia Weather")] ColumbiaWeather
    }
}
