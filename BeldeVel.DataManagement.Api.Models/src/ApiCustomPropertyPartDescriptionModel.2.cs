/*
 * Pairs a custom property part description with its definition and with a list of groupings that
 * point back through CustomPropertyPartDescription; the list is null until assigned.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Common.BusinessEntityManagement;
using BeldeVel.DataManagement.Api.ViewModels;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCustomPropertyPartDescriptionModel : ApiEntityModel
    {
        public ApiCustomPropertyDefinitionModel CustomPropertyDefinition { get; set; }
        public List<ApiCustomPropertyPartDescriptionsParameterDefinitionGroupingsModel> CustomPropertyPartDescriptionsParameterDefinitionGroupings { get; set; }
    }
}
