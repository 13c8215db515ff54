/*
 * Adds no members, so a main graph panel scope profile collection item carries only base data.
 */
using NodaTime;
using BeldeVel.Common.BusinessEntityManagement;
using BeldeVel.DataManagement.Api.ViewModels;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiMainGraphPanelScopeProfileCollectionItemModel : ApiEntityModel
    {
        
    }
}
