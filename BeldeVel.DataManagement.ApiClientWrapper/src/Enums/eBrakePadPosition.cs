/*
 * Brake pad positions numbered 0 to 2; All is its own value 2, not a bitwise combination of Front
 * and Rear.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eBrakePadPosition
    {
        [Display(Name = "Front")] 
        Front,
        [Display(Name = "Rear")] 
        Rear,
        [Display(Name = "All")] 
        All
    }
}
