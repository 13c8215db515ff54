/*
 * Pairs a custom property collection with its definition and with a list of groupings that point
 * back through CustomPropertyCollection; the list is null until assigned.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Common.BusinessEntityManagement;
using BeldeVel.DataManagement.Api.ViewModels;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCustomPropertyCollectionModel : ApiEntityModel
    {
        public ApiCustomPropertyDefinitionModel CustomPropertyDefinition { get; set; }
        public List<ApiCustomPropertyCollectionsParameterDefinitionGroupingsModel> CustomPropertyCollectionsParameterDefinitionGroupings { get; set; }
    }
}
