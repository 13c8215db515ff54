/*
 * Batches messages as an ordered list of string key/value pairs. The list starts empty, never
 * null.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class BulkHhtMessage
{
    public List<KeyValuePair<string, string>> Messages { get; set; } = new();
}
