/*
 * Abstract root with no members, which every message class registered in DmiMessageSerialization
 * derives from.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public abstract class BaseHhtMessage
{
    protected BaseHhtMessage()
    {
    }
}
