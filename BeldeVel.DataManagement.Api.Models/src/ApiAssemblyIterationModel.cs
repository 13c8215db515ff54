/*
 * Assembly iteration entity with a Name taken from Parameters, its measurement and history lists,
 * and one object that groups its links to events, event cars, championships and cars.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiAssemblyIterationModel : ApiEntityModel
    {
        public string? Name
        {
            get
            {
                // Parameters must be non-null before Name is read; if it lacks "Name", a
                // placeholder is returned instead.
                if (Parameters.ContainsKey("Name"))
                {
                    return Parameters["Name"].ToString();
                }
                return "Name value not available";
            }
        }
        public List<ApiAssemblyIterationMeasurementModel>? AssemblyIterationMeasurements { get; set; }
        public List<ApiAssemblyIterationHistoryModel>? AssemblyIterationHistories { get; set; }
        public AssemblyIterationAssociations? Associations { get; set; }
    }

  
    /// <summary>
    /// Four nullable lists of link entities, each link wrapping an AssemblyIteration reference,
    /// split by the kind of owner.
    /// </summary>
    public class AssemblyIterationAssociations
    {
        public List<ApiEventAssemblyIterationModel>? AssociatedEvents { get; set; }
        public List<ApiEventCarAssemblyIterationModel>? AssociatedEventCars { get; set; }
        public List<ApiChampionshipAssemblyIterationModel>? AssociatedChampionships { get; set; }
        public List<ApiCarAssemblyIterationModel>? AssociatedCars { get; set; }
    }
}
