/*
 * Root of the change formatter model: one named profile holding four child lists (ignored
 * parameters, order items, groupings and mapped groupings), with each child pointing back to this
 * profile.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiChangeFormatterProfileModel : ApiEntityModel
{
  public string Name 
  {
    get
    {
      if (this.Parameters.ContainsKey("Name"))
        return this.Parameters["Name"].ToString()!;
      else 
        return "Name value not available";
    }
  }
  // Navigation Properties
  

  public  List<ApiChangeFormatterParameterToIgnoreModel>? ChangeFormatterParameterToIgnores {get;set;}
  
  

  /// <summary>
  /// Each list is nullable, so consumers must null-check it before iterating.
  /// </summary>
  public  List<ApiChangeFormatterOrderItemModel>? ChangeFormatterOrderItems {get;set;}
  
  

  public  List<ApiChangeFormatterGroupingModel>? ChangeFormatterGroupings {get;set;}
  
  

  public  List<ApiChangeFormatterMappedGroupingModel>? ChangeFormatterMappedGroupings {get;set;}
  
  
}
