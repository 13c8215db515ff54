/*
 * Service return claim condition model whose Name comes from the inherited Parameters, or fixed
 * text when the "Name" key is absent.
 */
using NodaTime;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiServiceReturnClaimConditionModel : ApiEntityModel
    {
        #region Additional Properties

        public string Name
        {
            get
            {
                var name = Parameters.ContainsKey("Name")
                              ? Parameters["Name"].ToString()
                              : "Name value not available";

                return name;
            }
        }

        #endregion
    }
}
