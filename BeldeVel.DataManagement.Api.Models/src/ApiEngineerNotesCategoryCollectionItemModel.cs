/*
 * Collection listing entry for an engineer notes category, with base members only.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEngineerNotesCategoryCollectionItemModel : ApiEntityModel
{
  
}
