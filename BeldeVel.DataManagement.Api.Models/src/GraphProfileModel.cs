/*
 * Two shapes of a graph profile. The light one has only an id and a name. The full one also
 * carries a definition string and an XML definition string. Both have parameterless constructors,
 * so they can be built with object initializers.
 */
namespace BeldeVel.DataManagement.Api.Models {
    public class GraphProfileModel {
        public GraphProfileModel() { }
        public GraphProfileModel(string id, string name) {
            Id = id;
            Name = name;
        }
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class GraphProfileModelWithDefinition {
        public GraphProfileModelWithDefinition() { }
        public GraphProfileModelWithDefinition(string id, string name, string definition, string xmlDefinition) {
            Id = id;
            Name = name;
            Definition = definition;
            XmlDefinition = xmlDefinition;
        }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Definition { get; set; }
        public string XmlDefinition { get; set; }
    }
}
