/*
 * Asks for graphs by account and main graph definition. The request is narrowed by one
 * championship and by lists of event, session and car ids.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models {
    public class GetGraphRequestModel {
        public string AccountId { get; set; }
        public string MainGraphDefinitionId { get; set; }
        /// <summary>
        /// Null unless set, while the id lists inside it start empty.
        /// </summary>
        public GraphRequestContextSelection GraphRequestContextSelection { get; set; }
    }

    public class GraphRequestContextSelection {
        public string SelectedChampionshipId { get; set; }
        public List<string> SelectedEventIds { get; set; } = new List<string>();
        public List<string> SelectedSessionIds { get; set; } = new List<string>();
        public List<string> SelectedCarIds { get; set; } = new List<string>();
    }

}
