/*
 * Job list category whose sole own member is a Name read from Parameters, with fallback text.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiJobListCategoryModel : ApiEntityModel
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
