/*
 * Ties an assembly description to one custom property definition and lists its parameter
 * definition groupings; each grouping points back through CustomPropertyAssemblyDescription.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Common.BusinessEntityManagement;
using BeldeVel.DataManagement.Api.ViewModels;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCustomPropertyAssemblyDescriptionModel : ApiEntityModel
    {
        public ApiCustomPropertyDefinitionModel CustomPropertyDefinition { get; set; }
        public List<ApiCustomPropertyAssemblyDescriptionsParameterDefinitionGroupingsModel> CustomPropertyAssemblyDescriptionsParameterDefinitionGroupings { get; set; }
    }
}
