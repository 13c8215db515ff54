/*
 * Context display scopes. Values 9 to 15 repeat All, Championship, ChampionshipEvent,
 * ChampionshipEventCar, ChampionshipEventWithSessionsCar, ChampionshipEventSession and Car as
 * custom-view forms; Collapsed and Account have none.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eContextDisplayMode
{
    All = 0,
    Collapsed = 1,
    Championship = 2,
    ChampionshipEvent = 3,
    ChampionshipEventCar = 4,
    ChampionshipEventWithSessionsCar = 5,
    Car = 6,
    Account = 7,
    ChampionshipEventSession = 8,
    CustomViewAll = 9,
    CustomViewChampionship = 10,
    CustomViewChampionshipEvent = 11,
    CustomViewChampionshipEventCar = 12,
    CustomViewChampionshipEventWithSessionsCar = 13,
    CustomViewChampionshipEventSession = 14,
    CustomViewCar = 15,
}
