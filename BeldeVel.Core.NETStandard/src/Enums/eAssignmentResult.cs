/*
 * Outcomes of assigning an item to a car, including the already-added and wrong-car cases.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eAssignmentResult
{
    Success = 0,
    AlreadyAdded = 1,
    AssignedToAnotherCar = 2,
    NotAssignedToCar = 3,
    NotFound = 4,
    Error = 5,
}
