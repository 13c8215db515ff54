/*
 * Describes the service's API for each entity: its controller, whether it is a collection, and
 * each operation's HTTP method, route and arguments.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class EntityApiMetadata
    {
        public string ApiController { get; set; }
        public string EntityName { get; set; }
        public bool IsCollection { get; set; }

        public List<EntityApiOperationMetadata> Operations { get; set; } = [];
    }

    public class EntityApiOperationMetadata
    {

        public string OperationType { get; set; }
        public string HttpMethod { get; set; }
        public string Route { get; set; }
        public Dictionary<string, string> Arguments { get; set; } = [];
        /// <summary>
        /// Null by default, while the dictionary and list beside it start empty.
        /// </summary>
        public string DynamicRouteParameter { get; set; } = null;
        public List<string> OptionalQueryParameters { get; set; } = [];
    }
}
