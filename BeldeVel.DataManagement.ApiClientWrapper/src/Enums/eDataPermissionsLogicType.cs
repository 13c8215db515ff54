/*
 * Two logic modes for data permissions, AND at 0 and OR at 1, with no display labels.
 */
namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eDataPermissionsLogicType
    {
        AND,
        OR
    }
}
