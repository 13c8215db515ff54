/*
 * Intake metric carrying a flag that marks it as short-term.
 */
namespace BeldeVel.Core.NETStandard.Logging;

public class IngestMetric : Metric
{
    public bool IsShortTerm { get; set; } = false;
}
