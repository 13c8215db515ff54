/*
 * Entity model whose only addition is a reference to one part item.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiPartItemMeasurementModel : ApiEntityModel
    {
        public ApiPartItemModel PartItem { get; set; }
    }
}
