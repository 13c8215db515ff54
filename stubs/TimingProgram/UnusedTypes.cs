/*
 * Stand-in for the timing program's definitions (the host program is not rebuilt).
 * Types of the timing program's database layer that the DMI control only holds in fields it never uses.
 */
namespace BrivoVik.Core.Definitions.Database
{
    public class BrivoVikDriverRecord
    {
    }
}

namespace BrivoVik.DAL.EntityFramework.UnitOfWork
{
    public class DatabaseRequest
    {
    }
}
