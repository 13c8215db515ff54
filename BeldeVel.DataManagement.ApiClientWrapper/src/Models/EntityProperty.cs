/*
 * A name paired with an untyped value, so a value of any type can be carried.
 */
namespace BeldeVel.DataManagement.ApiClientWrapper.Models
{
    public class EntityProperty
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }
}
