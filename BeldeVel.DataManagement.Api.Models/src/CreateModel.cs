/*
 * Request bodies for creating entities, optionally copied from an existing one, with parameter
 * values to set. Depending on the subtype, they also carry associations to add or session and
 * setup options.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class CreateModel
    {
        public string? CopyFromId { get; set; } = null;
        public bool CopyFromLast { get; set; } = false;
        public bool CopyAll { get; set; } = false;
        public int? Index { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can append without a null check.
        /// </summary>
        public List<ParameterUpdateModel> ParameterUpdates { get; set; } = [];
    }
    public class AssociationCreateModel : CreateModel
    {
        public List<EventAssociationUpdateModel> EventAssociationsToAdd { get; set; } = [];
        public List<CarAssociationUpdateModel> CarAssociationsToAdd { get; set; } = [];
        public List<EventCarAssociationUpdateModel> EventCarAssociationsToAdd { get; set; } = [];
        public List<ChampionshipAssociationUpdateModel> ChampionshipAssociationsToAdd { get; set; } = [];
        public List<SessionAssociationUpdateModel> SessionAssociationsToAdd { get; set; } = [];
    }
    public class RunSheetCreateModel : CreateModel
    {
        public bool OverrideAddSetupValue { get; set; } = false;
        public bool AddNewSetupForRunSheet { get; set; } = false;
    }
    public class EventCreateModel : CreateModel
    {
        /// <summary>
        /// Defaults to true, so it stays on when a request leaves it out.
        /// </summary>
        public bool AddDefaultSession { get; set; } = true;
    }

    /// <summary>
    /// Not a CreateModel, so it carries none of the copy or parameter options.
    /// </summary>
    public class DefinitionCreateModel
    {
        public string Name { get; set; }
        public string CustomPropertyDefinitionType { get; set; }
    }
}
