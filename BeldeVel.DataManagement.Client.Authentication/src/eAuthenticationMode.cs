/*
 * Chooses which header requests carry; OAuth comes first, so it is the default value.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.Client.Authentication;

public enum eAuthenticationMode
{
    [Display(Name = "OAuth (Recommended)")]OAuth, 
    [Display(Name = "API Key")]ApiKey
}
