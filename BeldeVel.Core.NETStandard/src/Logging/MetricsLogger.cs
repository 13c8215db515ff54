/*
 * NLog logger for metrics, made by name "MetricsLogger" (EventIdInjector leaves its events alone).
 * Each metric is an Info event whose properties carry the metric's name and values.
 */
using NLog;
using System.Collections.Generic;

namespace BeldeVel.Core.NETStandard.Logging;

public class MetricsLogger : Logger
{
    public void Metric(string name, double value)
    {
        var metric = new Metric { Name = name, Value = value };
        var logEvent = LogEventInfo.Create(LogLevel.Info, Name, null, "{MetricName}={MetricValue}", new object[] { metric.Name, metric.Value });
        logEvent.Properties[nameof(Metric)] = metric;
        Log(logEvent);
    }

    public void CustomMetric(string name, Dictionary<string, object> values)
    {
        var logEvent = LogEventInfo.Create(LogLevel.Info, Name, null, "{MetricName}", new object[] { name });
        foreach (var value in values)
        {
            logEvent.Properties[value.Key] = value.Value;
        }

        Log(logEvent);
    }
}
