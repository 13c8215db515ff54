/*
 * Two spec categories, standard or option, stored as 0 and 1.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eBtccSpecCategory
{
    Standard = 0,
    Option = 1,
}
