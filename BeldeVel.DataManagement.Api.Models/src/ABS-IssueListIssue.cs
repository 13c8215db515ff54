/*
 * Models an issue-list issue as a list of comment models plus one Associations object that groups
 * link models to events, event cars, championships and cars.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Common.BusinessEntityManagement;
using BeldeVel.DataManagement.Api.ViewModels;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiIssueListIssueModel : ApiEntityModel
    {
        public List<ApiIssueListCommentModel> IssueListComments { get; set; }
        /// <summary>
        /// Associations starts null and is not created here, so a caller must assign it before
        /// reading any of its four lists.
        /// </summary>
        public IssueListIssueAssociations Associations { get; set; }
    }

    /// <summary>
    /// Each list holds link models whose IssueListIssue property points back at an issue, but
    /// nothing here keeps the two sides in step.
    /// </summary>
    public class IssueListIssueAssociations
    {
        public List<ApiEventIssueListIssueModel> AssociatedEvents { get; set; }

        public List<ApiEventCarIssueListIssueModel> AssociatedEventCars { get; set; }

        public List<ApiChampionshipIssueListIssueModel> AssociatedChampionships { get; set; }

        public List<ApiCarIssueListIssueModel> AssociatedCars { get; set; }
    }
}
