/*
 * Named assembly entity whose Name comes from the inherited Parameters map and whose Associations
 * groups four lists of link models, each of which refers back to a named assembly.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiNamedAssemblyModel : ApiEntityModel
    {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                {
                    return Parameters["Name"].ToString();
                }
                else return "Name value not available";
            }
        }
        public NamedAssemblyAssociations Associations { get; set; }
    }
    /// <summary>
    /// Plain container: none of the four lists has an initializer, so each stays null until it is
    /// assigned.
    /// </summary>
    public class NamedAssemblyAssociations
    {
        public List<ApiEventNamedAssemblyModel> AssociatedEvents { get; set; }
        public List<ApiEventCarNamedAssemblyModel> AssociatedEventCars { get; set; }
        public List<ApiChampionshipNamedAssemblyModel> AssociatedChampionships { get; set; }
        public List<ApiCarNamedAssemblyModel> AssociatedCars { get; set; }
    }
}
