/*
 * Lets an object write its state into one XML element and restore it from one.
 */
using System.Xml;

namespace BeldeVel.Core.NETStandard.Helpers
{
    public interface ISaveableToXML
    {
        void SaveToXML(XmlElement anElement);

        void LoadFromXML(XmlElement anElement);
    }
}
