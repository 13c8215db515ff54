/*
 * Whether to apply a filter, accept everything or reject everything.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eFilterState
{
    Filter = 0,
    AcceptAll = 1,
    RejectAll = 2,
}
