/*
 * Graph request body: an account id, a main graph definition id and a context selection with one
 * championship, one event and lists of session and car ids.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models
{
    public class GetGraphRequestModel
    {
        public string AccountId { get; set; }

        public string MainGraphDefinitionId { get; set; }

        public GraphRequestContextSelection GraphRequestContextSelection { get; set; }
    }

    public class GraphRequestContextSelection
    {
        public string SelectedChampionshipId { get; set; }
        public string SelectedEventId { get; set; }
        /// <summary>
        /// Neither id list has an initializer, so each is null unless the caller sets it.
        /// </summary>
        public List<string> SelectedSessionIds { get; set; }
        public List<string> SelectedCarIds { get; set; }
    }
}
