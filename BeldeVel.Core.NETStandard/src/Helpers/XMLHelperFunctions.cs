/*
 * Writes values and lists of ISaveableToXML items as child elements of an XML element, and reads
 * the lists back: each item gets its own element under the given name, filled by its SaveToXML.
 */
using System.Collections.Generic;
using System.Xml;

namespace BeldeVel.Core.NETStandard.Helpers;

public static class XMLHelperFunctions
{
    public static void WriteToXML(string aName, string aValue, XmlElement aParentElement)
    {
        XmlElement element = aParentElement.OwnerDocument!.CreateElement(aName);
        element.InnerText = aValue ?? string.Empty;
        aParentElement.AppendChild(element);
    }

    public static void SaveISaveableList<T>(List<T> aList, XmlElement aParentElement, string anElementName) where T : ISaveableToXML
    {
        foreach (T item in aList)
        {
            XmlElement element = aParentElement.OwnerDocument!.CreateElement(anElementName);
            item.SaveToXML(element);
            aParentElement.AppendChild(element);
        }
    }

    public static void LoadISaveableList<T>(List<T> aList, XmlElement aParentElement, string anElementName) where T : ISaveableToXML, new()
    {
        foreach (XmlNode node in aParentElement.ChildNodes)
        {
            if (node is XmlElement element && element.Name == anElementName)
            {
                T item = new();
                item.LoadFromXML(element);
                aList.Add(item);
            }
        }
    }
}
