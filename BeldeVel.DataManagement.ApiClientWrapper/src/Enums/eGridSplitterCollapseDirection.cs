/*
 * Lists the four directions a grid splitter can collapse toward, numbered 0 to 3 in declaration
 * order, each with a matching display label.
 */
using System.ComponentModel.DataAnnotations;
using BeldeVel.DataManagement.ApiClientWrapper.Enums;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eGridSplitterCollapseDirection
    {
        [Display(Name = "Left")] 
        Left,
        [Display(Name = "Right")] 
        Right,
        [Display(Name = "Up")] 
        Up,
        [Display(Name = "Down")] 
        Down
    }
}
