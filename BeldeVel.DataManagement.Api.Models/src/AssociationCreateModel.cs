/*
 * Create request that extends CreateModel with four lists of associations to add, each starting
 * empty so that callers can append to it directly.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class AssociationCreateModel : CreateModel
    {
        /// <summary>
        /// Only this list is declared nullable, though it too starts as an empty list.
        /// </summary>
        public List<EventAssociationUpdateModel>? EventAssociationsToAdd { get; set; } = new();
        public List<CarAssociationUpdateModel> CarAssociationsToAdd { get; set; } = new();
        public List<EventCarAssociationUpdateModel> EventCarAssociationsToAdd { get; set; } = new();
        public List<ChampionshipAssociationUpdateModel> ChampionshipAssociationsToAdd { get; set; } = new();
    }
}
