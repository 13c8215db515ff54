namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiSessionCollectionItemModel : ApiEntityModel
    {
    }
}
