/*
 * Holds the mileage data version string stamped onto new results and status reports.
 */
namespace BeldeVel.DataManagement.Api.Models.Mileage
{
    public class MileageSettings
    {
        public const string Version = "1.1.0";
    }
}
