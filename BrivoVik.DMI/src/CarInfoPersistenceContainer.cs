/*
 * Holds one car's settings, pairing a data-management car id with a BrivoVik car id plus two fuel
 * options, and moves them to and from XML. SaveToXML writes each value under an element named
 * after its property, and LoadFromXML reads child elements back by the same names. Renaming a
 * property therefore changes the stored element name, and files written before the rename would no
 * longer fill it.
 */
using BeldeVel.Core.NETStandard.Helpers;
using System.Xml;

namespace BrivoVik.DMI;

/// <summary>
/// Container for car infos which will be stored to disk.
/// </summary>
public class CarInfoPersistenceContainer : ISaveableToXML
{
    /// <summary>
    /// The parameterless constructor leaves both ids null and both flags false until LoadFromXML
    /// fills them.
    /// </summary>
    public CarInfoPersistenceContainer()
    {

    }

    public CarInfoPersistenceContainer(string dataManagementCarId, string brivoVikCarId, bool readFuelFromTelemetry, bool calculateFuelConsumptionFromFuelCounter)
    {
        DataManagementCarId = dataManagementCarId;
        BrivoVikCarId = brivoVikCarId;
        ReadFuelFromTelemetry = readFuelFromTelemetry;
        CalculateFuelConsumptionFromFuelCounter = calculateFuelConsumptionFromFuelCounter;
    }

    public string DataManagementCarId { get; set; }
    public string BrivoVikCarId { get; set; }
    public bool ReadFuelFromTelemetry { get; set; }
    public bool CalculateFuelConsumptionFromFuelCounter { get; set; }

    /// <summary>
    /// Child elements that match no property name are ignored, and properties with no element keep
    /// their current value. bool.Parse accepts the True/False text that SaveToXML writes and throws
    /// FormatException on any other text.
    /// </summary>
    public void LoadFromXML(XmlElement anElement)
    {
        foreach (XmlElement element in anElement.ChildNodes)
        {
            switch (element.Name)
            {
                case nameof(ReadFuelFromTelemetry):
                    ReadFuelFromTelemetry = bool.Parse(element.InnerText);
                    break;
                case nameof(CalculateFuelConsumptionFromFuelCounter):
                    CalculateFuelConsumptionFromFuelCounter = bool.Parse(element.InnerText);
                    break;
                case nameof(DataManagementCarId):
                    DataManagementCarId = element.InnerText;
                    break;
                case nameof(BrivoVikCarId):
                    BrivoVikCarId = element.InnerText;
                    break;
                default:
                    break;
            }
        }
    }

    public void SaveToXML(XmlElement anElement)
    {
        XMLHelperFunctions.WriteToXML(nameof(DataManagementCarId), DataManagementCarId, anElement);
        XMLHelperFunctions.WriteToXML(nameof(BrivoVikCarId), BrivoVikCarId, anElement);
        XMLHelperFunctions.WriteToXML(nameof(ReadFuelFromTelemetry), ReadFuelFromTelemetry.ToString(), anElement);
        XMLHelperFunctions.WriteToXML(nameof(CalculateFuelConsumptionFromFuelCounter), CalculateFuelConsumptionFromFuelCounter.ToString(), anElement);
    }
}
