/*
 * Categories of run issue, numbered 0 to 11 with Other last.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eRunIssue
{
    Tires = 0,
    Chassis = 1,
    Procedures = 2,
    PitCrew = 3,
    Driver = 4,
    Workbook = 5,
    Gearbox = 6,
    Systems = 7,
    Data = 8,
    Electronics = 9,
    Sensors = 10,
    Other = 11,
}
