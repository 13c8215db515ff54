/*
 * One parameter update as a name and a string value. The empty constructor allows object
 * initializers.
 */
namespace BeldeVel.DataManagement.Api.Models {

    public class ParameterUpdateModel {
        public ParameterUpdateModel() { }
        public ParameterUpdateModel(string name, string value) {
            Name = name;
            Value = value;
        }
        public string Name { get; set; }
        public string Value { get; set; }
    }


}
