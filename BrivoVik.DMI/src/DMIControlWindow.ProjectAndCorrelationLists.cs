/*
 * Saves the window's correlation mappings and settings to XML and restores them. It also rebuilds
 * the championship, event and session combo boxes and the car, driver, sector, speed-trap and
 * session-name correlation lists from the current selection. SaveToXML writes five persisted
 * mappings and a set of scalar settings under fixed element names, and LoadFromXML reads them back
 * by the same names. The refresh methods cascade from championship to event to session. Each one
 * clears its bound list and refills it, taking a saved mapping where one exists and otherwise
 * deriving a default. The combo box SelectedIndexChanged handlers drive that cascade and record
 * the chosen names in _oldChampionship, _oldEvent and _oldSession, which loading also fills.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using DevComponents.DotNetBar;
using BeldeVel.Core;
using BeldeVel.Core.Interfaces;
using BeldeVel.Core.NETStandard.Helpers;
using BeldeVel.DataManagement.DMI.Definitions.Messages;
using BeldeVel.ProjectFramework.Definitions;
using BrivoVik.Core.Definitions;
using BrivoVik.Core.Definitions.General;
using BrivoVik.Core.Definitions.UIUpdate;
using BrivoVik.Core.Definitions.UIUpdate.Interfaces;
using BrivoVik.Desktop.Definitions.PlugInFramework;
using BrivoVik.Desktop.Definitions.Worksheet;
using BrivoVik.DMI.CorrelationItems;
using BrivoVik.DMI.Dialogs;
using BrivoVik.DMI.Properties;
using BrivoVik.EndurancePitYellowState;
using BrivoVik.EndurancePitYellowState.Definitions;

namespace BrivoVik.DMI;

public partial class DMIControlWindow : UserControl, IUIUpdateControl, IWorksheetControl, IProjectObject, INotifyPropertyChanged
{
    public void SaveToXML(XmlElement parentXMLElement)
    {
        // Each element name written here must match a case label in LoadFromXML, or that section
        // is silently skipped on load.
        XmlElement tXMLCars = parentXMLElement.OwnerDocument!.CreateElement("Cars2");
        parentXMLElement.AppendChild(tXMLCars);

        // Only the dictionary values are written. On load the dictionary is rebuilt with each
        // container's DataManagementCarId as key, so keys and ids must agree for the round trip to
        // reproduce it.
        XMLHelperFunctions.SaveISaveableList(_carCorrelationPersistenceDictionary.Values.ToList(), tXMLCars, "CarPersistance");

        XmlElement tXMLDrivers = parentXMLElement.OwnerDocument.CreateElement("Drivers");
        parentXMLElement.AppendChild(tXMLDrivers);

        // Drivers, sectors and speed traps are plain string-to-string maps, so each one is written
        // as a flat list of KeyValue elements.
        SerializeDictionary(tXMLDrivers, _driverCorrelationPersistenceDictionary);

        var tXMLSectors = parentXMLElement.OwnerDocument.CreateElement("Sectors");
        parentXMLElement.AppendChild(tXMLSectors);

        SerializeDictionary(tXMLSectors, _sectorCorrelationPersistenceDictionary);

        var tXMLSpeedTraps = parentXMLElement.OwnerDocument.CreateElement("SpeedTraps");
        parentXMLElement.AppendChild(tXMLSpeedTraps);
        
        SerializeDictionary(tXMLSpeedTraps, _speedTrapCorrelationPersistenceDictionary);

        var tXMLSessionNames = parentXMLElement.OwnerDocument.CreateElement("SessionNames");
        parentXMLElement.AppendChild(tXMLSessionNames);

        XMLHelperFunctions.SaveISaveableList(_sessionNamesCorrelationPersistenceDictionary.Values.ToList(), tXMLSessionNames, "SessionNamePersistance");

        // The scalar settings are written as direct children of parentXMLElement, at the same
        // level as the list containers above.
        XMLHelperFunctions.WriteToXML("CommaSeparatedTelemetryChannelList", CommaSeparatedTelemetryChannelList, parentXMLElement);

        // On load, this value is applied to the state manager only while it is in automatic mode.
        XMLHelperFunctions.WriteToXML("SendTimingInfo", _sendTimingInfoStateManager.SendTimingInfo.ToString(), parentXMLElement);
        XMLHelperFunctions.WriteToXML("SendWeatherInfo", SendWeatherInfo.ToString(), parentXMLElement);
        // The combo boxes' displayed text is saved. LoadFromXML only stores it in the _old* fields
        // and does not select anything.
        XMLHelperFunctions.WriteToXML("SelectedChampionship", cmb_Championships.Text, parentXMLElement);
        XMLHelperFunctions.WriteToXML("SelectedEvent", cmb_Events.Text, parentXMLElement);
        XMLHelperFunctions.WriteToXML("SelectedSession", cmb_Sessions.Text, parentXMLElement);
        XMLHelperFunctions.WriteToXML("EventAllowString", EventAllowString, parentXMLElement);

        // Each parameter object writes into the same parent element. LoadFromXML passes that same
        // element back to them in the same order.
        _advancedOptionsParameters.SaveToXML(parentXMLElement);
        _weatherParameters.SaveToXML(parentXMLElement);
        _telemetryParametersSet.SaveToXML(parentXMLElement);
        _autoDmiParameters.SaveToXML(parentXMLElement);
        _dmiParameters.SaveToXML(parentXMLElement);
    }

    /// <summary>
    /// Each entry becomes a KeyValue element with Key and Value attributes, for example {"S1": "A"}
    /// gives &lt;KeyValue Key="S1" Value="A" /&gt;. An empty dictionary adds no children.
    /// </summary>
    public static void SerializeDictionary(XmlElement parentXMLElement, Dictionary<string, string> aDictionary)
    {
        foreach (KeyValuePair<string, string> keyValuePair in aDictionary)
        {
            XmlElement tXMLKeyValue = parentXMLElement.OwnerDocument!.CreateElement("KeyValue");
            XmlAttribute tKeyAttrib = parentXMLElement.OwnerDocument.CreateAttribute("Key");
            tKeyAttrib.Value = keyValuePair.Key;

            XmlAttribute tValueAttrib = parentXMLElement.OwnerDocument.CreateAttribute("Value");
            tValueAttrib.Value = keyValuePair.Value;
            tXMLKeyValue.Attributes.Append(tKeyAttrib);
            tXMLKeyValue.Attributes.Append(tValueAttrib);

            parentXMLElement.AppendChild(tXMLKeyValue);
        }
    }
    
    /// <summary>
    /// Adds to the existing dictionary without clearing it, and Add throws ArgumentException on a
    /// key already present or repeated in the XML. Child elements with any other name are skipped,
    /// and a missing attribute reads as an empty string.
    /// </summary>
    public static void DeserializeDictionary(XmlElement parentXMLElement, Dictionary<string, string> aDictionary)
    {
        foreach (XmlElement tSubNode in parentXMLElement.ChildNodes)
        {
            if (tSubNode.Name == "KeyValue")
            {
                aDictionary.Add(tSubNode.GetAttribute("Key"), tSubNode.GetAttribute("Value"));
            }
        }

    }

    public void LoadFromXML(XmlElement parentXMLElement)
    {
        // Clearing first means sections missing from the XML leave empty maps, and
        // DeserializeDictionary's Add cannot collide with entries from a previously loaded
        // project.
        _carCorrelationPersistenceDictionary.Clear();
        _driverCorrelationPersistenceDictionary.Clear();
        _sectorCorrelationPersistenceDictionary.Clear();
        _speedTrapCorrelationPersistenceDictionary.Clear();
        _sessionNamesCorrelationPersistenceDictionary.Clear();

        foreach (XmlElement tSubNode in parentXMLElement.ChildNodes)
        {
            switch (tSubNode.Name)
            {
                // The car list is loaded into containers and then re-keyed by DataManagementCarId.
                // A duplicate id makes Add throw.
                case "Cars2":
                    List<CarInfoPersistenceContainer> tCarCorrelationInfoPersistence = new List<CarInfoPersistenceContainer>();
                    XMLHelperFunctions.LoadISaveableList(tCarCorrelationInfoPersistence, tSubNode, "CarPersistance");

                    // Clearing again here means that if more than one Cars2 element is present,
                    // only the last one survives.
                    _carCorrelationPersistenceDictionary.Clear();

                    foreach(var tCarInfoPersistence in tCarCorrelationInfoPersistence)
                    {
                        _carCorrelationPersistenceDictionary.Add(tCarInfoPersistence.DataManagementCarId, tCarInfoPersistence);
                    }

                    break;
                case "Drivers":

                    DeserializeDictionary(tSubNode, _driverCorrelationPersistenceDictionary);

                    break;
                case "Sectors":
                    DeserializeDictionary(tSubNode, _sectorCorrelationPersistenceDictionary);

                    break;
                case "SpeedTraps":
                    DeserializeDictionary(tSubNode, _speedTrapCorrelationPersistenceDictionary);

                    break;
                case "SessionNames":

                    List<SessionNamePersistenceContainer> tSessionNameCorrelationInfoPersistence = new List<SessionNamePersistenceContainer>();
                    XMLHelperFunctions.LoadISaveableList(tSessionNameCorrelationInfoPersistence, tSubNode, "SessionNamePersistance");

                    _sessionNamesCorrelationPersistenceDictionary.Clear();

                    foreach (var tSessionNameInfoPersistence in tSessionNameCorrelationInfoPersistence)
                    {
                        _sessionNamesCorrelationPersistenceDictionary.Add(tSessionNameInfoPersistence.DMSessionId, tSessionNameInfoPersistence);
                    }

                    break;
                case "CommaSeparatedTelemetryChannelList":
                    CommaSeparatedTelemetryChannelList = tSubNode.InnerText;
                    break;
                case "SendWeatherInfo":
                    // bool.Parse accepts only "true" or "false" (any case, surrounding whitespace
                    // allowed) and throws FormatException on anything else.
                    SendWeatherInfo = bool.Parse(tSubNode.InnerText);
                    break;
                case "SelectedChampionship":
                    // The saved championship, event and session names are only remembered here,
                    // not applied to the combo boxes.
                    _oldChampionship = tSubNode.InnerText;
                    break;
                case "SelectedEvent":
                    _oldEvent = tSubNode.InnerText;
                    break;
                case "SelectedSession":
                    _oldSession = tSubNode.InnerText;
                    break;
                case "EventAllowString":
                    EventAllowString = tSubNode.InnerText;
                    break;
            }
        }

        // The parameter sets read their own elements from the same parent after the first pass has
        // handled the elements above.
        _advancedOptionsParameters.LoadFromXML(parentXMLElement);        
        _weatherParameters.LoadFromXML(parentXMLElement);
        _telemetryParametersSet.LoadFromXML(parentXMLElement);
        _autoDmiParameters.LoadFromXML(parentXMLElement);
        _dmiParameters.LoadFromXML(parentXMLElement);


        // If we are in automatic mode the SAVE file might request to toggle SendTimingInfo. If this occurs we must also update
        // the state manager to the same.
        foreach (XmlElement tSubNode in parentXMLElement.ChildNodes)
        {
            switch (tSubNode.Name)
            {
                case "SendTimingInfo":
                    // In any other mode the saved value is ignored and the state manager keeps its
                    // current SendTimingInfo.
                    if (_sendTimingInfoStateManager.DMIMode == eDMIMode.Automatic)
                    {
                        _sendTimingInfoStateManager.SendTimingInfo = bool.Parse(tSubNode.InnerText);
                    }
                    break;
            }
        }
    }

    public HHRibbonBar[] GetRibbonBars()
    {
        return GetRibbonBar();
    }

    /// <summary>
    /// Returns this instance, which implements IProjectObject through SaveToXML and LoadFromXML
    /// above.
    /// </summary>
    public IProjectObject GetWorksheetProjectControl()
    {
        return this;
    }

    #region ControlChanges
    /// <summary>
    /// Rebinding the championship list starts the full cascade: events, then sessions, cars,
    /// sectors, speed traps, drivers and session names.
    /// </summary>
    private void RefreshChampionshipComboBox()
    {
        cmb_Championships.DataSource = _championshipInfoList;

        RefreshEventComboBox();
    }

    /// <summary>
    /// With no championship selected, the event list is unbound; otherwise it shows
    /// _selectedChampionship's events. The dependent lists are rebuilt either way, and each one
    /// empties itself when its selection is missing.
    /// </summary>
    private void RefreshEventComboBox()
    {
        if (cmb_Championships.SelectedItem == null)
        {
            cmb_Events.DataSource = null;
        }
        else
        {
			cmb_Events.DataSource = _selectedChampionship.Events;
        }

        RefreshSessionComboBox();
        RefreshDriverCorrelationList();
        RefreshSessionNameCorrelationList();
    }

    /// <summary>
    /// Sessions come from _selectedEvent. Cars, sectors and speed traps are rebuilt here because
    /// they depend on the event or session.
    /// </summary>
    private void RefreshSessionComboBox()
    {
        if (cmb_Events.SelectedItem == null)
        {
            cmb_Sessions.DataSource = null;
        }
        else
        {
			cmb_Sessions.DataSource = _selectedEvent.Sessions;
        }

        RefreshCarCorrelationList();
        RefreshSectorCorrelationList();
        RefreshSpeedTrapCorrelationList();
    }

    /// <summary>
    /// Builds one item per distinct CarId of the selected event. A saved mapping for that id
    /// restores its car id and both fuel flags; otherwise a car id is guessed from the car name.
    /// </summary>
    private void RefreshCarCorrelationList()
    {
        _carCorrelationList.Clear();

        EventInfo tEventInfo = _selectedEvent;

        if (tEventInfo == null)
        {
            return;
        }

        foreach (CarInfo tCar in tEventInfo.Cars)
        {
            // Only the first car with a given CarId is added; later duplicates in the event's list
            // are skipped.
            if (!_carCorrelationList.Any(x => x.DataManagementCarId == tCar.CarId))
            {
                var tCarCorrelationItem = new CarCorrelationItem(tCar);

                if (_carCorrelationPersistenceDictionary.ContainsKey(tCarCorrelationItem.DataManagementCarId))
                {
                    tCarCorrelationItem.BrivoVikCarId = _carCorrelationPersistenceDictionary[tCarCorrelationItem.DataManagementCarId].BrivoVikCarId;
                    tCarCorrelationItem.ReadFuelFromTelemetry = _carCorrelationPersistenceDictionary[tCarCorrelationItem.DataManagementCarId].ReadFuelFromTelemetry;
                    tCarCorrelationItem.CalculateFuelConsumptionFromFuelCounter = _carCorrelationPersistenceDictionary[tCarCorrelationItem.DataManagementCarId].CalculateFuelConsumptionFromFuelCounter;
                }
                else
                {
                    // The first match's group holds the first run of digits in the name. For
                    // example, "Car 07 Blue" gives "07" (leading zero kept) and "Car 12-34" gives
                    // "12". A name with no digits leaves BrivoVikCarId as the constructor set it.
                    MatchCollection tMatchCollection = Regex.Matches(tCarCorrelationItem.DataManagementCarName, @"\D*(\d+)\D*");

                    if (tMatchCollection.Count > 0)
                    {
                        if (tMatchCollection[0].Groups.Count > 1)
                        {
                            tCarCorrelationItem.BrivoVikCarId = tMatchCollection[0].Groups[1].Value;
                        }
                    }
                }

                _carCorrelationList.Add(tCarCorrelationItem);
            }
        }
    }

    /// <summary>
    /// Shows drivers only for the car in the first selected cell of the car grid. With no
    /// selection, or a row not bound to a CarCorrelationItem, the list stays empty.
    /// </summary>
    private void RefreshDriverCorrelationList()
    {
        _driverCorrelationList.Clear();

        ChampionshipInfo tChampionshipInfo = _selectedChampionship;
        EventInfo tEventInfo = _selectedEvent;

        if (tChampionshipInfo == null || tEventInfo == null || dgv_CarCorrelation.SelectedCells.Count <= 0)
        {
            return;
        }

        // The as cast yields null when the row is bound to another type, which the check below
        // turns into an empty list.
        CarCorrelationItem tCarCorrelationItem = dgv_CarCorrelation.SelectedCells[0].OwningRow.DataBoundItem as CarCorrelationItem;

        if (tCarCorrelationItem == null)
        {
            return;
        }

        // The championship is looked up again in _championshipInfoList by id. The event, car and
        // driver chain is then read from that cached list, and any missing link yields null and an
        // empty list.
        ChampionshipInfo tCachedChampionshipInfo = _championshipInfoList.FirstOrDefault(x => x.ChampionshipId == tChampionshipInfo.ChampionshipId);

        List<DriverInfo> tDrivers = tCachedChampionshipInfo?.Events
                             .FirstOrDefault(x => x.EventId == tEventInfo.EventId)?.Cars
                             .FirstOrDefault(x => x.CarId == tCarCorrelationItem.DataManagementCarId)?.Drivers;

        if (tDrivers == null)
        {
            return;
        }

        foreach (DriverInfo tDriver in tDrivers)
        {
            // The same instance found in _drivers is added rather than a new item, so edits made
            // through this list change that shared object. Drivers missing from _drivers are not
            // shown.
            DriverCorrelationItem tDriverCorrelation = _drivers.FirstOrDefault(x => x.DataManagementDriverId == tDriver.DriverId);

            if (tDriverCorrelation != null)
            {
                _driverCorrelationList.Add(tDriverCorrelation);
            }
        }
    }

    /// <summary>
    /// The track configuration is the session's own when it names one, otherwise the event's
    /// default. SingleOrDefault throws InvalidOperationException if two configurations share the
    /// id.
    /// </summary>
    private void RefreshSectorCorrelationList()
    {
        _sectorCorrelationList.Clear();

        EventInfo tEventInfo = _selectedEvent;
        SessionInfo tSessionInfo = _selectedSession;

        if (tEventInfo == null || tSessionInfo == null)
        {
            return;
        }

        TrackConfigurationInfo tTrackConfigurationInfo;

        if (string.IsNullOrEmpty(tSessionInfo.TrackConfigurationId))
        {
            tTrackConfigurationInfo = tEventInfo.Track?.TrackConfigurations?.SingleOrDefault(x => x.TrackConfigurationId == tEventInfo.DefaultTrackConfigurationId);
        }
        else
        {
            tTrackConfigurationInfo = tEventInfo.Track?.TrackConfigurations?.SingleOrDefault(x => x.TrackConfigurationId == tSessionInfo.TrackConfigurationId);
        }

        if (tTrackConfigurationInfo == null)
        {
            return;
        }

        foreach (TrackSectorInfo tTrackSectorInfo in tTrackConfigurationInfo.Sectors)
        {
            SectorCorrelationItem tSectorCorrelationItem = new SectorCorrelationItem(tTrackSectorInfo);

            // A saved mapping wins; otherwise the sector name itself is the default, so a sector
            // named "S1" with no saved entry gets BrivoVikSectorId "S1".
            if (_sectorCorrelationPersistenceDictionary.TryGetValue(tSectorCorrelationItem.DataManagementSectorId, out string tSectorTimingId))
            {
                tSectorCorrelationItem.BrivoVikSectorId = tSectorTimingId;
            }
            else
            {
                tSectorCorrelationItem.BrivoVikSectorId = tSectorCorrelationItem.DataManagementSectorName;
            }

            _sectorCorrelationList.Add(tSectorCorrelationItem);
        }
    }

    /// <summary>
    /// Mirrors RefreshSectorCorrelationList for speed traps, using the same choice between the
    /// session's configuration and the event default.
    /// </summary>
    private void RefreshSpeedTrapCorrelationList()
    {
        _speedTrapCorrelationList.Clear();

        EventInfo tEventInfo = _selectedEvent;
        SessionInfo tSessionInfo = _selectedSession;

        if (tEventInfo == null || tSessionInfo == null)
        {
            return;
        }

        TrackConfigurationInfo tTrackConfigurationInfo;

        if (string.IsNullOrEmpty(tSessionInfo.TrackConfigurationId))
        {
            tTrackConfigurationInfo = tEventInfo.Track?.TrackConfigurations?.SingleOrDefault(x => x.TrackConfigurationId == tEventInfo.DefaultTrackConfigurationId);
        }
        else
        {
            tTrackConfigurationInfo = tEventInfo.Track?.TrackConfigurations?.SingleOrDefault(x => x.TrackConfigurationId == tSessionInfo.TrackConfigurationId);
        }

        if (tTrackConfigurationInfo == null)
        {
            return;
        }


        foreach (TrackSpeedTrapInfo tTrackSpeedTrapInfo in tTrackConfigurationInfo.SpeedTraps)
        {
            SpeedTrapCorrelationItem tSpeedTrapCorrelationItem = new SpeedTrapCorrelationItem(tTrackSpeedTrapInfo);

            // A saved timing id is used if present; otherwise the speed trap's own name becomes
            // its BrivoVik id.
            if (_speedTrapCorrelationPersistenceDictionary.TryGetValue(tSpeedTrapCorrelationItem.DataManagementSpeedTrapId, out string tSpeedTrapTimingId))
            {
                tSpeedTrapCorrelationItem.BrivoVikSpeedTrapId = tSpeedTrapTimingId;
            }
            else
            {
                tSpeedTrapCorrelationItem.BrivoVikSpeedTrapId = tSpeedTrapCorrelationItem.DataManagementSpeedTrapName;
            }

            _speedTrapCorrelationList.Add(tSpeedTrapCorrelationItem);
        }
    }

    /// <summary>
    /// Lists every session of the selected event, taken from the cached championship. A saved entry
    /// restores name, stint offset and the ignore-run-number flag; otherwise only the name is
    /// defaulted and the other fields keep their constructor values.
    /// </summary>
    private void RefreshSessionNameCorrelationList()
    {
        _sessionNameCorrelationList.Clear();

        ChampionshipInfo tChampionshipInfo = _selectedChampionship;
        EventInfo tEventInfo = _selectedEvent;

        if (tChampionshipInfo == null || tEventInfo == null)
        {
            return;
        }

        ChampionshipInfo tCachedChampionshipInfo = _championshipInfoList.FirstOrDefault(x => x.ChampionshipId == tChampionshipInfo.ChampionshipId);

        List<SessionInfo> tSessionInfos = tCachedChampionshipInfo?.Events
                                                    .FirstOrDefault(x => x.EventId == tEventInfo.EventId)?.Sessions;

        if (tSessionInfos == null)
        {
            return;
        }

        foreach (SessionInfo tSessionInfo in tSessionInfos)
        {
            SessionNameCorrelationItem tSessionNameCorrelationItem = new SessionNameCorrelationItem(tSessionInfo);

            if (_sessionNamesCorrelationPersistenceDictionary.ContainsKey(tSessionNameCorrelationItem.DataManagementSessionId))
            {
                tSessionNameCorrelationItem.BrivoVikSessionName = _sessionNamesCorrelationPersistenceDictionary[tSessionNameCorrelationItem.DataManagementSessionId].BrivoVikSessionName;
                tSessionNameCorrelationItem.StintOffset = _sessionNamesCorrelationPersistenceDictionary[tSessionNameCorrelationItem.DataManagementSessionId].StintOffset;
                tSessionNameCorrelationItem.IgnoreRunNumber = _sessionNamesCorrelationPersistenceDictionary[tSessionNameCorrelationItem.DataManagementSessionId].IgnoreRunNumber;
            }
            else
            {
                tSessionNameCorrelationItem.BrivoVikSessionName = tSessionNameCorrelationItem.DataManagementSessionName;
            }

            _sessionNameCorrelationList.Add(tSessionNameCorrelationItem);
        }
    }

    /// <summary>
    /// The account id is set before the event list is rebuilt, and it is null when nothing is
    /// selected. The full name is recorded afterwards so SaveToXML and later loads see the current
    /// choice.
    /// </summary>
    private void Cmb_Championships_SelectedIndexChanged(object sender, EventArgs e)
    {
        _dmiServerCommunication.SetAccountId(_selectedChampionship?.AccountId);
        RefreshEventComboBox();

        _oldChampionship = _selectedChampionship?.FullName;
    }

    /// <summary>
    /// RefreshSessionComboBox does not rebuild session names, so that is done explicitly here.
    /// Drivers are not refreshed on an event change.
    /// </summary>
    private void Cmb_Events_SelectedIndexChanged(object sender, EventArgs e)
    {
        RefreshSessionComboBox();
        RefreshSessionNameCorrelationList();

        _oldEvent = _selectedEvent?.EventName;
    }

    /// <summary>
    /// The new session goes to the state manager first. Sectors and speed traps are rebuilt because
    /// they depend on the session's track configuration, while the car list itself is left as is
    /// and only its offsets are reset.
    /// </summary>
    private void Cmb_Sessions_SelectedIndexChanged(object sender, EventArgs e)
    {
        _sendTimingInfoStateManager.SessionInfo = _selectedSession;

        RefreshSectorCorrelationList();
        RefreshSpeedTrapCorrelationList();
        ResetCarOffsets();

        _oldSession = _selectedSession?.SessionName;
    }

    #endregion
}
