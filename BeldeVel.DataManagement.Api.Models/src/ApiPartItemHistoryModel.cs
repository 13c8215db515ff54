/*
 * Entity model whose only addition is a reference to one part item.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiPartItemHistoryModel : ApiEntityModel
    {
        public ApiPartItemModel PartItem { get; set; }
    }
}
