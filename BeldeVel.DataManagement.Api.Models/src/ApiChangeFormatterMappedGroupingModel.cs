/*
 * Mapped grouping that belongs to a change formatter profile and owns a list of mapped grouping
 * items.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiChangeFormatterMappedGroupingModel : ApiEntityModel
{
  public string Name 
  {
    get
    {
      // The key is checked before indexing, so a record without Name shows the fixed fallback text
      // instead of throwing.
      if (this.Parameters.ContainsKey("Name"))
        return this.Parameters["Name"].ToString()!;
      else 
        return "Name value not available";
    }
  }
  // Navigation Properties
  
  public  ApiChangeFormatterProfileModel ChangeFormatterProfile {get;set;}
  

  public  List<ApiChangeFormatterMappedGroupingItemModel>? ChangeFormatterMappedGroupingItems {get;set;}
  
  
}
