/*
 * Update requests for an entity. The base holds a last-modified bound, name/value parameter
 * updates and nested collection updates keyed by string, and the subclasses add the id of what is
 * updated. The association model adds, updates and removes links to events, cars, event-car pairs,
 * championships and sessions, with one list per kind and action. Each link is itself an
 * UpdateModel, so it can carry its own parameter and collection updates.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models {

    public class UpdateModel {
        /// <summary>
        /// Held as a string, not a parsed time, and null unless set.
        /// </summary>
        public string LastModifiedTimeMaxAllowedValue { get; set; }
        /// <summary>
        /// Unlike the association lists, ParameterUpdates and CollectionUpdateModels are not
        /// initialized and stay null unless assigned.
        /// </summary>
        public List<ParameterUpdateModel> ParameterUpdates { get; set; }
        /// <summary>
        /// Each value is a list of UpdateModel, and each of those can hold its own
        /// CollectionUpdateModels, so updates nest to any depth.
        /// </summary>
        public Dictionary<string, List<UpdateModel>> CollectionUpdateModels { get; set; }
    }

    public class AssociationUpdateModel : UpdateModel {
        /// <summary>
        /// All fifteen lists start empty. A request that only adds events therefore leaves the
        /// other fourteen as empty lists rather than null.
        /// </summary>
        public List<EventAssociationUpdateModel> EventAssociationsToAdd { get; set; } = new List<EventAssociationUpdateModel>();
        public List<CarAssociationUpdateModel> CarAssociationsToAdd { get; set; } = new List<CarAssociationUpdateModel>();
        public List<EventCarAssociationUpdateModel> EventCarAssociationsToAdd { get; set; } = new List<EventCarAssociationUpdateModel>();
        public List<ChampionshipAssociationUpdateModel> ChampionshipAssociationsToAdd { get; set; } = new List<ChampionshipAssociationUpdateModel>();
        public List<SessionAssociationUpdateModel> SessionAssociationsToAdd { get; set; } = new List<SessionAssociationUpdateModel>();
        public List<EventAssociationUpdateModel> EventAssociationsToUpdate { get; set; } = new List<EventAssociationUpdateModel>();
        public List<CarAssociationUpdateModel> CarAssociationsToUpdate { get; set; } = new List<CarAssociationUpdateModel>();
        public List<EventCarAssociationUpdateModel> EventCarAssociationsToUpdate { get; set; } = new List<EventCarAssociationUpdateModel>();
        public List<ChampionshipAssociationUpdateModel> ChampionshipAssociationsToUpdate { get; set; } = new List<ChampionshipAssociationUpdateModel>();
        public List<SessionAssociationUpdateModel> SessionAssociationsToUpdate { get; set; } = new List<SessionAssociationUpdateModel>();
        public List<EventAssociationUpdateModel> EventAssociationsToRemove { get; set; } = new List<EventAssociationUpdateModel>();
        public List<CarAssociationUpdateModel> CarAssociationsToRemove { get; set; } = new List<CarAssociationUpdateModel>();
        public List<EventCarAssociationUpdateModel> EventCarAssociationsToRemove { get; set; } = new List<EventCarAssociationUpdateModel>();
        public List<ChampionshipAssociationUpdateModel> ChampionshipAssociationsToRemove { get; set; } = new List<ChampionshipAssociationUpdateModel>();
        public List<SessionAssociationUpdateModel> SessionAssociationsToRemove { get; set; } = new List<SessionAssociationUpdateModel>();


    }

    public class EventAssociationUpdateModel : UpdateModel {
        public string EventId { get; set; }
    }

    public class CarAssociationUpdateModel : UpdateModel {
        public string CarId { get; set; }
    }

    /// <summary>
    /// Identifies one event-car pair by both ids together.
    /// </summary>
    public class EventCarAssociationUpdateModel : UpdateModel {
        public string EventId { get; set; }
        public string CarId { get; set; }
    }

    public class ChampionshipAssociationUpdateModel : UpdateModel {
        public string ChampionshipId { get; set; }
    }

    public class SessionAssociationUpdateModel : UpdateModel {
        public string SessionId { get; set; }
    }

    public class EntityUpdateModel : UpdateModel {
        public string ItemId { get; set; }
    }
}
