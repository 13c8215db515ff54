/*
 * Light attachment summary held in ApiEntityModel.AttachedFiles: an id, a type and free-form
 * parameters.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiAttachmentInfoModel
    {
        public string? Id { get; set; }
        public string? Type { get; set; }
        public Dictionary<string, object>? Parameters { get; set; }
    }
}
