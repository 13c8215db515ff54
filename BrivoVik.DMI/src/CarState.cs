/*
 * Holds one car's changing race state: status, stint counters, gap to the leader, flags, and a
 * lap-count lookup keyed by int that starts empty.
 */
using System.Collections.Generic;
using BrivoVik.Core.Definitions.Enums;

namespace BrivoVik.DMI;

public class CarState
{
    /// <summary>
    /// NumberLaps as sent to ZENDARIX DM
    /// </summary>
    public Dictionary<int, int> StintLapsLookup { get; set; } = new();
    public eCarStatus CarStatus { get; set; }
    public int StintLapNumber { get; set; }
    public int StintIndex { get; set; }
    public int AttackModeUsed { get; set; }
    public double GapToLeader { get; set; }
    public bool FirstPitOutTimeSet { get; set; }
    public bool IsBulkUpdateHandled { get; set; }
}
