/*
 * Scope of a context refresh: all, or one of account, championship, event, session or car.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eContextRefreshMode
{
    All = 0,
    Account = 1,
    Championship = 2,
    Event = 3,
    Session = 4,
    Car = 5,
}
