/*
 * Base shape shared by the entity models: an id, a definition id, a name-to-value Parameters map,
 * named child collections and attachment summaries.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiEntityModel
    {
        public string? Id { get; set; }
        public string? DefinitionId { get; set; }
        public Dictionary<string, object>? Parameters { get; set; }
        public Dictionary<string, List<ApiEntityModel>>? Collections { get; set; }
        public List<ApiAttachmentInfoModel>? AttachedFiles { get; set; }
        /// <summary>
        /// This is a direct lookup and cast: it throws if Parameters is null, if the key is missing
        /// or if the value is not a string.
        /// </summary>
        public string GetStringParameter(string name)
        {
            return (string)Parameters![name];
        }
    }
}
