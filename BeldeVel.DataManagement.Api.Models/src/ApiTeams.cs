/*
 * Team model whose Name is read from the inherited Parameters, falling back to fixed text when no
 * "Name" key exists.
 */
using NodaTime;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiTeamModel : ApiEntityModel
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

    public class ApiTeamCollectionItemModel : ApiEntityModel
    {
    }
}
