/*
 * Kind of change to a record: insert, update or delete.
 */
namespace BeldeVel.Core.NETStandard.Enums;

public enum eUpdateType
{
    Insert = 0,
    Update = 1,
    Delete = 2,
}
