/*
 * Stand-in for the timing program's definitions (the host program is not rebuilt).
 * What the timing program (the host) knows of a plug-in control: it hands it UI-update messages
 * (IUIUpdateControl), shows it in a worksheet with its ribbon bars (IWorksheetControl) and stores it
 * in the project file (IProjectObject).
 */
using System.Xml;
using BeldeVel.Core.NETStandard.Helpers;
using BrivoVik.Desktop.Definitions.PlugInFramework;

namespace BrivoVik.Core.Definitions.UIUpdate.Interfaces
{
    /// <summary>A message from the timing program about a change in the timing data.</summary>
    public interface IUIUpdateMessage
    {
    }

    public interface IUIUpdateControl
    {
        void HandleUIUpdateMessage(IUIUpdateMessage aMessage);
    }
}

namespace BrivoVik.Desktop.Definitions.Worksheet
{
    using BeldeVel.ProjectFramework.Definitions;

    public interface IWorksheetControl
    {
        HHRibbonBar[] GetRibbonBars();

        IProjectObject GetWorksheetProjectControl();
    }
}

namespace BrivoVik.Desktop.Definitions.PlugInFramework
{
    /// <summary>A ribbon bar that a plug-in adds to the host's ribbon.</summary>
    public class HHRibbonBar
    {
    }
}

namespace BeldeVel.ProjectFramework.Definitions
{
    /// <summary>An object the host stores in its project file through SaveToXML/LoadFromXML.</summary>
    public interface IProjectObject : ISaveableToXML
    {
        bool IsAddedToProject { get; set; }

        bool UpdatedSinceOpen { get; set; }
    }
}
