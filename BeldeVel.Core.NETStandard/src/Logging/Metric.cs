/*
 * A named measurement as MetricsLogger writes it.
 */
namespace BeldeVel.Core.NETStandard.Logging;

public class Metric
{
    public string Name { get; set; }

    public double Value { get; set; }
}
