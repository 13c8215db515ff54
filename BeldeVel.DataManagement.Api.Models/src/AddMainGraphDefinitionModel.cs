/*
 * Payload for adding a main graph definition: a name, a definition string and an XML definition.
 */
namespace BeldeVel.DataManagement.Api.Models {
    public class AddMainGraphDefinitionModel {
        public string Name { get; set; }
        public string Definition { get; set; }
        public string XmlDefinition { get; set; }
    }
}
