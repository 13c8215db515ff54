/*
 * Collection listing entry for an engineer run sheet note, with nothing added.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEngineerRunSheetNoteCollectionItemModel : ApiEntityModel
{
  
}
