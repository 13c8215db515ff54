/*
 * Carries only a back-reference to a custom property math parameter, and setting it does not add
 * this grouping to that parameter's list.
 */
using NodaTime;
using BeldeVel.Common.BusinessEntityManagement;
using BeldeVel.DataManagement.Api.ViewModels;

namespace BeldeVel.DataManagement.Api.Models


{
    public class ApiCustomPropertyMathParametersParameterDefinitionGroupingsModel : ApiEntityModel
    {
        public ApiCustomPropertyMathParameterModel CustomPropertyMathParameter { get; set; }
    }
}
