/*
 * Run sheet create request with two setup switches, both off by default.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class RunSheetCreateModel : CreateModel
    {
        public bool OverrideAddSetupValue { get; set; } = false;
        public bool AddNewSetupForRunSheet { get; set; } = false;
    }
}
