/*
 * Grid splitter orientation: Horizontal is 0 and so the default value, and Vertical is 1.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eGridSplitterOrientation
    {
        [Display(Name = "Horizontal")] 
        Horizontal,
        [Display(Name = "Vertical")] 
        Vertical
    }
}
