/*
 * Parameter definition grouping model tied to one custom property definition, with Name read from
 * the inherited Parameters and fixed text as the fallback.
 */
using NodaTime;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiParameterDefinitionGroupingModel : ApiEntityModel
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

        #region Properties

        public ApiCustomPropertyDefinitionModel CustomPropertyDefinition { get; set; }

        #endregion
    }
}
