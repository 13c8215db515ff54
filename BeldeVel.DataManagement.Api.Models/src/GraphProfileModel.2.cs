/*
 * Id and name pair; the parameterless constructor leaves both null, the other assigns them
 * directly.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class GraphProfileModel
    {
        public GraphProfileModel() { }
        public GraphProfileModel(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; set; }
        public string Name { get; set; }
    }
}
