/*
 * Single item in a job list template, linked back to that template.
 */
namespace BeldeVel.DataManagement.Api.Models;

public class ApiJobListTemplateItemModel : ApiEntityModel
{
  // Navigation Properties
  
  public  ApiJobListTemplateModel JobListTemplate {get;set;}
  
  
}
