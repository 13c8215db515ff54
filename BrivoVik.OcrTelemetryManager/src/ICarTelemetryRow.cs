/*
 * Declares a telemetry row: one car's ID with change-notifying named numeric channel values.
 */
using System.ComponentModel;

namespace BrivoVik.OcrTelemetryManager
{
    public interface ICarTelemetryRow : INotifyPropertyChanged
    {
        string CarId { get; set; }
        ObservableDictionary<string, double> Values { get; set; }

        double this[string index] { get; set; }
    }
}
