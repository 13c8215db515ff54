/*
 * Names seven kinds of link between two issues as directed pairs, each with a label read through
 * DisplayAttribute; RelatesTo has no reverse partner.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eLinkedIssueType
    {
        /// <summary>
        /// IsBlockedBy is 0, so an unset field of this type reads as this link kind.
        /// </summary>
        [Display(Name = "Is Blocked By")] 
        IsBlockedBy,
        [Display(Name = "Blocks")] 
        Blocks,
        [Display(Name = "Is Cloned By")] 
        IsClonedBy,
        [Display(Name = "Clones")] 
        Clones,
        [Display(Name = "Is Duplicated By")] 
        IsDuplicatedBy,
        [Display(Name = "Duplicates")] 
        Duplicates,
        [Display(Name = "Relates To")] 
        RelatesTo
    }
}
