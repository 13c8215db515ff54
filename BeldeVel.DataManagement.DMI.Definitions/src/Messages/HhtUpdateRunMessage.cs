/*
 * Updates one run of a car through string name/value property pairs. A tyre set can optionally be
 * attached: a name plus four tyres, each identified only by a spec name.
 */
namespace BeldeVel.DataManagement.DMI.Definitions.Messages;

public class HhtUpdateRunMessage : BaseHhtDataMessage
{
    public int RunIndex { get; set; }

    public List<UpdateProperty> Properties { get; set; }

    /// <summary>
    /// The constructor does not set this, so it stays null unless a caller assigns it after
    /// construction.
    /// </summary>
    public DmiTyreSetModel? TyreSet { get; set; } = null;

    public HhtUpdateRunMessage(string accountId, string championshipId, string eventId, string sessionId,
        string carId, int runIndex, List<UpdateProperty> properties) : base(accountId, championshipId, eventId,
        sessionId, carId)
    {
        RunIndex = runIndex;
        Properties = properties;
    }

    public override string ToString()
    {
        // The log text omits both the property list and the tyre set.
        return $"HhtUpdateRunMessage {SessionId} {CarId} {RunIndex} ";
    }
}

/// <summary>
/// A named tyre set holding one DmiTyreModel in each of the FlTyre, FrTyre, RlTyre and RrTyre
/// slots, all passed to the constructor.
/// </summary>
public class DmiTyreSetModel
{
    public DmiTyreSetModel(string name, DmiTyreModel flTyre, DmiTyreModel frTyre, DmiTyreModel rlTyre, DmiTyreModel rrTyre)
    {
        Name = name;
        FlTyre = flTyre;
        FrTyre = frTyre;
        RlTyre = rlTyre;
        RrTyre = rrTyre;
    }

    public string Name { get; set; }
    public DmiTyreModel FlTyre { get; set; }
    public DmiTyreModel FrTyre { get; set; }
    public DmiTyreModel RlTyre { get; set; }
    public DmiTyreModel RrTyre { get; set; }
}

public class DmiTyreModel
{
    public DmiTyreModel(string tyreSpecName)
    {
        TyreSpecName = tyreSpecName;
    }

    public string TyreSpecName { get; set; }
}
