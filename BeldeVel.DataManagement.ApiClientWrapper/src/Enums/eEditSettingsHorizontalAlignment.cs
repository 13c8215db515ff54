/*
 * Horizontal alignment choices for edit settings, which add Default after the four values that
 * eHorizontalAlignment also uses.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eEditSettingsHorizontalAlignment
    {
        [Display(Name = "Center")] 
        Center,
        [Display(Name = "Left")] 
        Left,
        [Display(Name = "Right")] 
        Right,
        [Display(Name = "Stretch")] 
        Stretch,
        /// <summary>
        /// Default is 4, not 0, so an unset field of this type reads as Center.
        /// </summary>
        [Display(Name = "Default")] 
        Default
    }
}
