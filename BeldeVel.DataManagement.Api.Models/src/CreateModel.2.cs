/*
 * Shared create options: copy flags, an optional insert index and parameter updates, inherited by
 * the event, run sheet and association create models.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class CreateModel
    {
        public bool CopyFromLast { get; set; }
        public bool CopyAll { get; set; }
        public int? Index { get; set; }
        public List<ParameterUpdateModel>? ParameterUpdates { get; set; }
    }
}
