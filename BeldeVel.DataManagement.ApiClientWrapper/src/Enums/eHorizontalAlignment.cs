/*
 * Four horizontal alignments with Center at 0 as the default value;
 * eEditSettingsHorizontalAlignment keeps these numbers and adds Default at 4.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eHorizontalAlignment
    {
        [Display(Name = "Center")] 
        Center,
        [Display(Name = "Left")] 
        Left,
        [Display(Name = "Right")] 
        Right,
        [Display(Name = "Stretch")] 
        Stretch
    }
}
