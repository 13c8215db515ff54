/*
 * One name/value pair, both strings. The parameterless constructor leaves both null until they are
 * set.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class UpdateProperty
{
    public UpdateProperty()
    {
    }

    public UpdateProperty(string name, string value)
    {
        Name = name;
        Value = value;
    }

    public string Name { get; set; }

    public string Value { get; set; }
}
