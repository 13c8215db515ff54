/*
 * One car's latest telemetry channel values, keyed by channel name. A change to a value raises
 * PropertyChanged with the channel name. Clone copies the values, so the control can compare a
 * later state with this one.
 */
using System.ComponentModel;
using BrivoVik.OcrTelemetryManager;

namespace BrivoVik.DMI.Telemetry;

public class CarTelemetryRow : ICarTelemetryRow
{
    private ObservableDictionary<string, double> _values;

    public CarTelemetryRow()
    {
        Values = new ObservableDictionary<string, double>();
    }

    public string CarId { get; set; }

    public ObservableDictionary<string, double> Values
    {
        get => _values;
        set
        {
            if (_values != null)
                _values.PropertyChanged -= Values_PropertyChanged;
            _values = value;
            _values.PropertyChanged += Values_PropertyChanged;
        }
    }

    public double this[string index]
    {
        get => Values[index];
        set => Values[index] = value;
    }

    public CarTelemetryRow Clone()
    {
        var clone = new CarTelemetryRow { CarId = CarId };
        foreach (var value in Values)
            clone.Values.Add(value.Key, value.Value);
        return clone;
    }

    private void Values_PropertyChanged(object sender, PropertyChangedEventArgs e) => PropertyChanged?.Invoke(this, e);

    public event PropertyChangedEventHandler PropertyChanged;
}
