namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiSessionObjectJobCollectionItemModel : ApiEntityModel
    {
    }
}
