/*
 * Engineer notes category whose only addition is a Name read from Parameters, with fallback text.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiEngineerNotesCategoryModel : ApiEntityModel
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
  
}
