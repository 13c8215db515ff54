/*
 * One session-name correlation as stored in the project file: the DM session id, the timing
 * program's session name, the run offset and whether run numbers are ignored. Elements are named
 * after the properties.
 */
using System.Xml;
using BeldeVel.Core.NETStandard.Helpers;

namespace BrivoVik.DMI.CorrelationItems;

public class SessionNamePersistenceContainer : ISaveableToXML
{
    public string DMSessionId { get; set; }
    public string BrivoVikSessionName { get; set; }
    public int StintOffset { get; set; }
    public bool IgnoreRunNumber { get; set; }

    public void LoadFromXML(XmlElement anElement)
    {
        foreach (XmlNode node in anElement.ChildNodes)
        {
            if (node is not XmlElement element)
                continue;
            switch (element.Name)
            {
                case nameof(DMSessionId):
                    DMSessionId = element.InnerText;
                    break;
                case nameof(BrivoVikSessionName):
                    BrivoVikSessionName = element.InnerText;
                    break;
                case nameof(StintOffset):
                    StintOffset = int.Parse(element.InnerText);
                    break;
                case nameof(IgnoreRunNumber):
                    IgnoreRunNumber = bool.Parse(element.InnerText);
                    break;
            }
        }
    }

    public void SaveToXML(XmlElement anElement)
    {
        XMLHelperFunctions.WriteToXML(nameof(DMSessionId), DMSessionId, anElement);
        XMLHelperFunctions.WriteToXML(nameof(BrivoVikSessionName), BrivoVikSessionName, anElement);
        XMLHelperFunctions.WriteToXML(nameof(StintOffset), StintOffset.ToString(), anElement);
        XMLHelperFunctions.WriteToXML(nameof(IgnoreRunNumber), IgnoreRunNumber.ToString(), anElement);
    }
}
