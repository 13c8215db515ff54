/*
 * Rule kinds: quantity limits or allowed items.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eRuleType
{
    Quantity = 0,
    AllowedItems = 1,
}
