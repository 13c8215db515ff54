/*
 * One named custom property that carries its type as a raw int and its value as text.
 */
namespace BeldeVel.DataManagement.ApiClientWrapper.Models
{
    public class CustomProperty
    {
        public int CustomPropertyType { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
