/*
 * Entity model whose only addition is a session reference.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiSessionDataModel : ApiEntityModel
    {
        public ApiSessionModel Session { get; set; }
    }
}
