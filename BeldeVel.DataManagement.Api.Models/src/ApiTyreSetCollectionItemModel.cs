namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiTyreSetCollectionItemModel : ApiEntityModel
    {
    }
}
