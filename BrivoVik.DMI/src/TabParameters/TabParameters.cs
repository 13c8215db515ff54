/*
 * The option sets shown in the DMI control's property grids. Each stores its values as child
 * elements of the control's project element, named after the properties, and reads them back by the
 * same names; names not found keep their current value.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml;
using BeldeVel.Core.NETStandard.Helpers;

namespace BrivoVik.DMI.TabParameters;

public enum eConnectionMode
{
    Api,
    Local
}

public abstract class NotifyingParameters : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void SetField<T>(ref T aField, T aValue, [CallerMemberName] string aPropertyName = null)
    {
        if (Equals(aField, aValue))
            return;
        aField = aValue;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(aPropertyName));
    }

    protected static void LoadValues(XmlElement anElement, Action<string, string> aSetValue)
    {
        foreach (XmlNode node in anElement.ChildNodes)
        {
            if (node is XmlElement element)
                aSetValue(element.Name, element.InnerText);
        }
    }
}

public class AdvancedOptionsParameters : NotifyingParameters, ISaveableToXML
{
    private eConnectionMode _connectionMode = eConnectionMode.Local;

    [Category("DM Connection"), DisplayName("Connection Mode"), Description("Local: the DM server on the network (host and port in the settings). Api: the DM REST server.")]
    public eConnectionMode ConnectionMode
    {
        get => _connectionMode;
        set => SetField(ref _connectionMode, value);
    }

    public void SaveToXML(XmlElement anElement) => XMLHelperFunctions.WriteToXML(nameof(ConnectionMode), ConnectionMode.ToString(), anElement);

    public void LoadFromXML(XmlElement anElement) => LoadValues(anElement, (name, value) =>
    {
        if (name == nameof(ConnectionMode))
            ConnectionMode = (eConnectionMode)Enum.Parse(typeof(eConnectionMode), value);
    });
}

public class TelemetryParametersReadOnly : NotifyingParameters, ISaveableToXML
{
    private bool _isTelemetryModeEnabled;
    private bool _piBeforeStartFinish;
    private bool _ignoreOutingNumber;
    private bool _lapNumberResetEveryOuting;
    private bool _sendTelemetryOnPitIn;

    [Category("Telemetry"), DisplayName("Telemetry Mode"), Description("Send a lap with its channel values whenever a car's LapIndicator channel changes.")]
    public bool IsTelemetryModeEnabled
    {
        get => _isTelemetryModeEnabled;
        set => SetField(ref _isTelemetryModeEnabled, value);
    }

    [Category("Telemetry"), DisplayName("Pit In Before Start/Finish"), Description("The telemetry lap ends before the timing line, so its values wait for the timing lap.")]
    public bool PiBeforeStartFinish
    {
        get => _piBeforeStartFinish;
        set => SetField(ref _piBeforeStartFinish, value);
    }

    [Category("Telemetry"), DisplayName("Ignore Outing Number"), Description("Do not read the run number from the OutingNumber channel.")]
    public bool IgnoreOutingNumber
    {
        get => _ignoreOutingNumber;
        set => SetField(ref _ignoreOutingNumber, value);
    }

    [Category("Telemetry"), DisplayName("Lap Number Reset Every Outing"), Description("The LapIndicator channel starts again at every outing.")]
    public bool LapNumberResetEveryOuting
    {
        get => _lapNumberResetEveryOuting;
        set => SetField(ref _lapNumberResetEveryOuting, value);
    }

    [Category("Telemetry"), DisplayName("Send Telemetry On Pit In"), Description("Send the car's channel values with the lap of its pit stop.")]
    public bool SendTelemetryOnPitIn
    {
        get => _sendTelemetryOnPitIn;
        set => SetField(ref _sendTelemetryOnPitIn, value);
    }

    public void SaveToXML(XmlElement anElement)
    {
        XMLHelperFunctions.WriteToXML(nameof(IsTelemetryModeEnabled), IsTelemetryModeEnabled.ToString(), anElement);
        XMLHelperFunctions.WriteToXML(nameof(PiBeforeStartFinish), PiBeforeStartFinish.ToString(), anElement);
        XMLHelperFunctions.WriteToXML(nameof(IgnoreOutingNumber), IgnoreOutingNumber.ToString(), anElement);
        XMLHelperFunctions.WriteToXML(nameof(LapNumberResetEveryOuting), LapNumberResetEveryOuting.ToString(), anElement);
        XMLHelperFunctions.WriteToXML(nameof(SendTelemetryOnPitIn), SendTelemetryOnPitIn.ToString(), anElement);
    }

    public void LoadFromXML(XmlElement anElement) => LoadValues(anElement, (name, value) =>
    {
        switch (name)
        {
            case nameof(IsTelemetryModeEnabled): IsTelemetryModeEnabled = bool.Parse(value); break;
            case nameof(PiBeforeStartFinish): PiBeforeStartFinish = bool.Parse(value); break;
            case nameof(IgnoreOutingNumber): IgnoreOutingNumber = bool.Parse(value); break;
            case nameof(LapNumberResetEveryOuting): LapNumberResetEveryOuting = bool.Parse(value); break;
            case nameof(SendTelemetryOnPitIn): SendTelemetryOnPitIn = bool.Parse(value); break;
        }
    });
}

public class AutoDmiParametersReadOnly : NotifyingParameters, ISaveableToXML
{
    private eDMIMode _dmiMode = eDMIMode.Manual;

    [Category("Auto DMI"), DisplayName("DMI Mode"), Description("Automatic: the DM session follows the timing program's session name through the session correlation.")]
    public eDMIMode DMIMode
    {
        get => _dmiMode;
        set => SetField(ref _dmiMode, value);
    }

    public void SaveToXML(XmlElement anElement) => XMLHelperFunctions.WriteToXML(nameof(DMIMode), DMIMode.ToString(), anElement);

    public void LoadFromXML(XmlElement anElement) => LoadValues(anElement, (name, value) =>
    {
        if (name == nameof(DMIMode))
            DMIMode = (eDMIMode)Enum.Parse(typeof(eDMIMode), value);
    });
}

/// <summary>The weather sending options: the code reads none.</summary>
public class WeatherParameters : ISaveableToXML
{
    public void SaveToXML(XmlElement anElement) { }

    public void LoadFromXML(XmlElement anElement) { }
}

/// <summary>The send-timing options: none is read yet.</summary>
public class DmiParameters : ISaveableToXML
{
    public void SaveToXML(XmlElement anElement) { }

    public void LoadFromXML(XmlElement anElement) { }
}
