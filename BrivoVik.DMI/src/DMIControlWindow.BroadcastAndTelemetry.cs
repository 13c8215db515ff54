/*
 * Turns the timing program's position, lap and pit-in messages and the telemetry car rows into HHT
 * messages for the DM server, all of them ending in EnqueueMessageForBroadcast. Stint and lap
 * numbers are derived from the message values plus the car's and, in Automatic mode, the session
 * correlation's offsets. Telemetry rows are compared against a stored earlier copy in
 * _previousValues to detect a change of LapIndicator. Depending on the telemetry parameters, a
 * change is sent at once, parked in _waitingInformation for the next lap message, or sent with lap
 * numbers that the lap handler parked earlier. _blockTelemetryLookUp lets a pit-in message that
 * already carried the row stop the next lap change from sending it again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using BeldeVel.Core.Helpers;
using BeldeVel.Core.NETStandard.Extensions;
using BeldeVel.Core.NETStandard.Helpers;
using BeldeVel.Core.NETStandard.Logging;
using BeldeVel.DataManagement.DMI.Definitions;
using BeldeVel.DataManagement.DMI.Definitions.Messages;
using BeldeVel.ProjectFramework.Definitions;
using BrivoVik.Core.Definitions.UIUpdate.Implementations.Messages;
using BrivoVik.Core.Definitions.UIUpdate.Interfaces;
using BrivoVik.Desktop.Definitions.Worksheet;
using BrivoVik.DMI.CorrelationItems;
using BrivoVik.DMI.Telemetry;
using BrivoVik.OcrTelemetryManager;

namespace BrivoVik.DMI;

public partial class DMIControlWindow : UserControl, IUIUpdateControl, IWorksheetControl, IProjectObject, INotifyPropertyChanged
{
    #region BroadcastMethods
    private void HandlePositionUIUpdateMessage(PositionUIUpdateMessage positionUIUpdateMessage)
    {
        // Class positions are not forwarded; every other position type goes on to the checks
        // below.
        if (positionUIUpdateMessage.PosType is PositionUIUpdateMessage.PositionType.Class)
        {
            return;
        }
        
        // CanSendTiming requires sending to be on, a valid event name and a selected championship,
        // event and session, so the three selections read next are non-null.
        if (!CanSendTiming())
        {
            return;
        }
        
        ChampionshipInfo championship = _selectedChampionship;
        EventInfo eventInfo = _selectedEvent;
        SessionInfo session = _selectedSession;
        
        // The timing car id is looked up in the car correlation; a car that has no DM car assigned
        // sends nothing.
        var carCorrelationItem = _carCorrelationList.FirstOrDefault(x =>
            x.BrivoVikCarId == positionUIUpdateMessage.ItemID);
        if (carCorrelationItem == null)
        {
            return;
        }
        
        var updateEventPositionMessage = new HhtUpdatePositionMessage(championship.AccountId,
            championship.ChampionshipId, eventInfo.EventId, session.SessionId, carCorrelationItem.DataManagementCarId,
            positionUIUpdateMessage.Position);
        EnqueueMessageForBroadcast(updateEventPositionMessage);
    }
    
    /// <summary>
    /// An empty or whitespace filter accepts every session. Otherwise the timing session name,
    /// lowercased and with spaces removed, must contain the filter normalized the same way.
    /// Example: filter "Free Practice" and session "FP Free Practice 2" become "freepractice" and
    /// "fpfreepractice2", so the name is valid. With no session message or no session name, the
    /// result is invalid. The result is read by CanSendTiming.
    /// </summary>
    private void ValidateEventName()
    {
        var isValid = false;
        if (string.IsNullOrWhiteSpace(EventAllowString))
        {
            isValid = true;
        }
        else if (_sessionMsg?.UserAppliedSessionName != null && GetStringForComparison(_sessionMsg.UserAppliedSessionName)
                .Contains(GetStringForComparison(EventAllowString)))
        {
            isValid = true;
        }
        
        _sendTimingInfoStateManager.IsEventNameValid = isValid;
    }
    
    /// <summary>
    /// With a live car state for the car and updateFirstStint false, the state's StintIndex goes
    /// through the three-argument overload, and offset is added afterwards. Otherwise stint 0 with
    /// the car offset is used, as a non-bulk update. Example in Manual mode: StintIndex 2, car
    /// offset 1, offset 1 gives 2 + 1 = 3, then 4. The car state lookup always uses the live
    /// dictionary, whatever isBulkUpdate is.
    /// </summary>
    private int GetFinalStintNumberForSending(CarCorrelationItem car, int offset, bool updateFirstStint,
        bool isBulkUpdate)
    {
        if (GetCarStates(false).ContainsKey(car.BrivoVikCarId) && !updateFirstStint)
        {
            return GetFinalStintNumberForSending(GetCarStates(false)[car.BrivoVikCarId].StintIndex, car.StintOffset, isBulkUpdate) + offset;
        }

        return GetFinalStintNumberForSending(0, car.StintOffset, false);
    }
    
    /// <summary>
    /// Manual mode adds only the car offset. Automatic mode also adds the StintOffset of the
    /// correlation for the selected DM session, unless that correlation ignores run numbers, in
    /// which case the IGNORE_OUTING_USE_TOTAL_LAPS marker replaces the stint number. Example:
    /// message 1, car 2, session 3, bulk offset 4 gives 1 + 2 + 3 - 4 = 2.
    /// </summary>
    private int GetFinalStintNumberForSending(int stintNumberFromMsg, int carStintOffset, bool isBulkUpdate)
    {
        SessionInfo session = _selectedSession;
        if (_sendTimingInfoStateManager.DMIMode == eDMIMode.Manual)
        {
            return GetFinalStintNumber(stintNumberFromMsg, carStintOffset, isBulkUpdate);
        }

        var correlationItem =
            _sessionNameCorrelationList.FirstOrDefault(x => x.DataManagementSessionId == session.SessionId);
        
        // A session without a correlation contributes an offset of 0.
        var sessionStintOffset = correlationItem?.StintOffset ?? 0;
        if (correlationItem != null && correlationItem.IgnoreRunNumber)
        {
            return DmiConstants.IGNORE_OUTING_USE_TOTAL_LAPS;
        }
        
        var result = stintNumberFromMsg + carStintOffset + sessionStintOffset;
        if (isBulkUpdate)
        {
            result = result - _stintOffsetForBulkUpdate;
        }

        return result;
    }
    
    /// <summary>
    /// The Manual-mode form, also used directly by the telemetry paths, has no session offset.
    /// Example: 3 + 1 = 4, minus _stintOffsetForBulkUpdate for a bulk update.
    /// </summary>
    private int GetFinalStintNumber(int stintNumberFromMsg, int carStintOffset, bool isBulkUpdate)
    {
        var result = stintNumberFromMsg + carStintOffset;
        if (isBulkUpdate)
        {
            result = result - _stintOffsetForBulkUpdate;
        }
        
        return result;
    }
    
    /// <summary>
    /// This pairs with the stint marker above. When the session's correlation ignores run numbers
    /// in Automatic mode, the total lap count replaces the stint lap, because the stint is no
    /// longer identified. Example: stint lap 5, total 42, lap offset 1 gives 43. Without a total,
    /// the stint lap is used.
    /// </summary>
    private int GetFinalStintLapNumberForSending(int stintLapNumberFromMsg, int carStintLapOffset, int? totalLapNumberFromMsg)
    {
        if (_sendTimingInfoStateManager.DMIMode == eDMIMode.Automatic)
        {
            if (totalLapNumberFromMsg != null)
            {
                var correlationItem = _sessionNameCorrelationList.FirstOrDefault(x => x.DataManagementSessionId == _selectedSession.SessionId);
                if (correlationItem != null && correlationItem.IgnoreRunNumber)
                {
                    return totalLapNumberFromMsg.Value + carStintLapOffset;
                }
            }
        }
        
        return stintLapNumberFromMsg + carStintLapOffset;
    }
    
    /// <summary>
    /// Unlike the method above, this ignores the mode and the session correlation.
    /// </summary>
    private int GetFinalStintLapNumber(int stintLapNumberFromMsg, int carStintLapOffset)
    {
        return stintLapNumberFromMsg + carStintLapOffset;
    }

    private Dictionary<string, CarState> GetCarStates(bool isBulkUpdate)
    {
        if (isBulkUpdate)
        {
            return _bulkUpdateCarStates;
        }
        
        return _carStates;
    }

    /// <summary>
    /// Null passes through as null. Only spaces are removed, so "Free Practice 1" and "free
    /// practice1" both become "freepractice1", but tabs or hyphens still count.
    /// </summary>
    private static string GetStringForComparison(string input)
    {
        return input?.ToLowerInvariant().Replace(" ", String.Empty);
    }
    #endregion
    
    #region Telemetry Preparing
    private void RebuildFullRows()
    {
    }

    /// <summary>
    /// Each added telemetry row gets a Clone in _previousValues. The row update handler uses it as
    /// the previous state when it compares LapIndicator.
    /// </summary>
    private void _cars_ListChanged(object sender, ListChangedEventArgs e)
    {
        RebuildFullRows();
        if (e.ListChangedType == ListChangedType.ItemAdded)
        {
            _previousValues.Add(((CarTelemetryRow)_cars[e.NewIndex]).Clone());
        }
    }
    #endregion
    
    #region Event Handling

        /// <summary>
        /// Compares the stored previous row with the live row of the car. On a LapIndicator change,
        /// it acts by mode: telemetry mode sends the new row, PiBeforeStartFinish parks the old
        /// values for the next lap message, and the remaining mode sends the old row with parked
        /// lap numbers. It then copies the new values into the stored row for the next comparison.
        /// </summary>
        private void _telemetryCarStateManager_CarTelemetryRowUpdated(object sender,
            CarTelemetryRowUpdatedEventArgs e)
        {
            var newRow = _cars.FirstOrDefault(x => x.CarId == e.CarId)!;
            var oldRow = _previousValues.FirstOrDefault(x => x.CarId == e.CarId);
            // A car seen for the first time gets its baseline from the current row, so old and new
            // LapIndicator are equal and nothing is sent on this call.
            if (oldRow == null)
            {
                _previousValues.Add(((CarTelemetryRow)newRow).Clone());
                oldRow = _previousValues.FirstOrDefault(x => x.CarId == e.CarId);
            }

            // Without a LapIndicator in the stored row, no lap logic runs, but the values are
            // still merged below.
            if (oldRow!.Values.TryGetValue("LapIndicator", out double oldLap))
            {
                var newLap = newRow.Values["LapIndicator"];
                if (oldLap != newLap)
                {
                    if (_telemetryParametersSet.IsTelemetryModeEnabled)
                    {
                        // A change away from 0 is not sent: 0 to 1 is skipped, 1 to 2 sends the
                        // new row.
                        if (oldLap != 0)
                        {
                            SendTelemetryDataImmediately((CarTelemetryRow)newRow);
                        }
                    }
                    else if (_telemetryParametersSet.PiBeforeStartFinish)
                    {
                        if (!_waitingInformation.ContainsKey(e.CarId))
                        {
                            _waitingInformation.Add(e.CarId, new WaitingInformation());
                        }

                        // The values from before the lap change replace or add one entry per
                        // channel. The lap handler sends them with its lap numbers and then clears
                        // the list.
                        foreach (var key in oldRow.Values.Keys)
                        {
                            var telemetryInformation =
                                _waitingInformation[e.CarId].WaitingTelemetryInformation.FirstOrDefault(x =>
                                    x.ChannelId == key);
                            if (telemetryInformation != null)
                            {
                                telemetryInformation.Value = oldRow.Values[key];
                            }
                            else
                            {
                                _waitingInformation[e.CarId].WaitingTelemetryInformation.Add(
                                    new WaitingTelemetryInformation(e.CarId, key, oldRow.Values[key]));
                            }
                        }
                    }
                    else
                    {
                        // A pit-in message set this flag after it had already sent the row, so the
                        // first lap change after it only clears the flag. Otherwise, the lap
                        // numbers parked by the lap handler are sent with the old row, that is,
                        // the values of the lap just ended.
                        if (_blockTelemetryLookUp.ContainsKey(e.CarId) && _blockTelemetryLookUp[e.CarId])
                        {
                            _blockTelemetryLookUp[e.CarId] = false;
                        }
                        else if (_waitingInformation.ContainsKey(e.CarId) &&
                                 _waitingInformation[e.CarId].WaitingLapInformation != null)
                        {
                            SendTelemetryDataImmediately(oldRow);
                        }
                    }
                }
            }

            // Keys new to the live row are added to the stored row. Keys missing from the live row
            // keep their old stored values.
            foreach (var key in newRow.Values.Keys)
            {
                if (!oldRow.Values.ContainsKey(key))
                {
                    oldRow.Values.Add(key, 0);
                }

                oldRow.Values[key] = newRow.Values[key];
            }
        }
        
        /// <summary>
        /// Unlike CanSendTiming, this ignores the event name filter and also allows telemetry mode
        /// alone without timing sending.
        /// </summary>
        private bool CanSendTelemetry()
        {
            return _selectedChampionship != null && _selectedEvent != null && _selectedSession != null &&
                (_sendTimingInfoStateManager.SendTimingInfo || _telemetryParametersSet.IsTelemetryModeEnabled);
        }
        
        /// <summary>
        /// Invoke re-enters on the UI thread and waits. Telemetry mode numbers the lap from the
        /// row's own OutingNumber and LapIndicator. The other path uses the lap numbers parked in
        /// _waitingInformation.
        /// </summary>
        private void SendTelemetryDataImmediately(CarTelemetryRow aTelemetryRow)
        {
            if (InvokeRequired)
            {
                Invoke(new SendTelemetryDataImmediatelyDelegate(SendTelemetryDataImmediately), aTelemetryRow);
                return;
            }
            
            if (cmb_Sessions.SelectedItem == null)
            {
                return;
            }

            var championship = _selectedChampionship;
            var session = _selectedSession;
            var eventInfo = _selectedEvent;
            
            var carCorrelationItem = _carCorrelationList.FirstOrDefault(x => x.BrivoVikCarId == aTelemetryRow.CarId);
            if (carCorrelationItem == null)
            {
                return;
            }

            var updateProperties = new List<UpdateProperty>();
            if (_telemetryParametersSet.IsTelemetryModeEnabled)
            {
                // Read as (no OutingNumber and outings not ignored) or no LapIndicator. A
                // LapIndicator is always needed, and an OutingNumber only while outings are not
                // ignored.
                if (!aTelemetryRow.Values.ContainsKey("OutingNumber") &&
                    !_telemetryParametersSet.IgnoreOutingNumber ||
                    !aTelemetryRow.Values.ContainsKey("LapIndicator"))
                {
                    return;
                }

                foreach (var key in aTelemetryRow.Values.Keys)
                {
                    // OutingNumber and LapIndicator become the stint and lap numbers, so they are
                    // not sent as channel values.
                    if (!_telemetryChannelsToBlockInDm.Contains(key) && key != "OutingNumber" &&
                        key != "LapIndicator")
                    {
                        updateProperties.Add(new UpdateProperty(key, PropertyHelper.ToStringInvariant(aTelemetryRow.Values[key])));
                    }
                }

                // The Id of the championship account's track status named "Green", or null if
                // there is none.
                updateProperties.Add(new UpdateProperty("LapTrackStatusMarkerId",
                    _trackStatuses.FirstOrDefault(x => x.Name == "Green" && x.AccountId == championship.AccountId)?.Id));

                // Stint 0 is used when outings are ignored; otherwise the outing plus the car
                // offset, without the session offset or bulk adjustment.
                var stintNumber = 0;
                if (!_telemetryParametersSet.IgnoreOutingNumber)
                {
                    stintNumber = GetFinalStintNumber((int)aTelemetryRow.Values["OutingNumber"],
                        carCorrelationItem.StintOffset, false);
                }

                carCorrelationItem.CurrentStintNumber = stintNumber;

                var stintLapNumber = (int)aTelemetryRow.Values["LapIndicator"];
                // The lowest LapIndicator seen per stint is kept. Example: 17 and then 18 in stint
                // 2 keep 17.
                if (!carCorrelationItem.OutingStartingLaps.ContainsKey(stintNumber) ||
                    carCorrelationItem.OutingStartingLaps[stintNumber] > stintLapNumber)
                {
                    carCorrelationItem.OutingStartingLaps[stintNumber] = stintLapNumber;
                }
                
                // The stint lap becomes relative to CurrentStintStartingLap when that is set
                // (ResetCarOffsets sets -1). Otherwise, when lap numbers do not restart each
                // outing, it is relative to the outing's lowest lap. Example: LapIndicator 20 with
                // lowest 17 gives 3.
                if (!_telemetryParametersSet.IgnoreOutingNumber)
                {
                    if (carCorrelationItem.CurrentStintStartingLap != -1)
                    {
                        stintLapNumber = stintLapNumber - carCorrelationItem.CurrentStintStartingLap;
                    }
                    else if (!_telemetryParametersSet.LapNumberResetEveryOuting)
                    {
                        stintLapNumber = stintLapNumber - carCorrelationItem.OutingStartingLaps[stintNumber];
                    }
                }

                var finalStintLapNumber = GetFinalStintLapNumber(stintLapNumber, carCorrelationItem.StintLapOffset);
                // Ignored outings replace the stint with a marker that says whether laps count per
                // outing or in total, and the lap stays unchanged. Otherwise both numbers are
                // raised by one. Example: outing 0, lap 3, no offsets gives stint 1, lap 4.
                if (_telemetryParametersSet.IgnoreOutingNumber)
                {
                    if (_telemetryParametersSet.LapNumberResetEveryOuting)
                    {
                        stintNumber = DmiConstants.IGNORE_OUTING_USE_OUTING_LAPS;
                    }
                    else
                    {
                        stintNumber = DmiConstants.IGNORE_OUTING_USE_TOTAL_LAPS;
                    }
                }
                else
                {
                    stintNumber = stintNumber + 1;
                    finalStintLapNumber = finalStintLapNumber + 1;
                }

                var lapMessage = new HhtUpdateLapMessage(championship.AccountId, championship.ChampionshipId,
                    eventInfo.EventId,
                    session.SessionId, carCorrelationItem.DataManagementCarId, null, stintNumber,
                    finalStintLapNumber,
                    carCorrelationItem.ReadFuelFromTelemetry, updateProperties);

                EnqueueMessageForBroadcast(lapMessage);
                return;
            }

            // Here OutingNumber and LapIndicator are sent like any other unblocked channel.
            foreach (var key in aTelemetryRow.Values.Keys)
            {
                if (!_telemetryChannelsToBlockInDm.Contains(key))
                {
                    updateProperties.Add(new UpdateProperty(key,
                        PropertyHelper.ToStringInvariant(aTelemetryRow.Values[key])));
                }
            }

            // The caller on this path has already checked that the car's entry and its
            // WaitingLapInformation exist.
            var savedInformation = _waitingInformation[aTelemetryRow.CarId];
            var message = new HhtUpdateLapMessage(championship.AccountId, championship.ChampionshipId,
                eventInfo.EventId,
                session.SessionId, carCorrelationItem.DataManagementCarId, null,
                savedInformation.WaitingLapInformation.StintNumber,
                savedInformation.WaitingLapInformation.StintLapNumber,
                carCorrelationItem.ReadFuelFromTelemetry, updateProperties);

            EnqueueMessageForBroadcast(message);
            // Clearing the parked lap information stops a later lap change from sending the same
            // lap again until the lap handler parks a new one.
            savedInformation.WaitingLapInformation = null;
        }
        #endregion
        
        #region Telemetry Event Handling
        /// <summary>
        /// Sends the row's current values as a lap message at pit-in. The stint is PitStopIndex - 1
        /// plus the car offset, for example index 3 with offset 0 gives stint 2, and the lap is the
        /// pit-in stint lap plus the lap offset.
        /// </summary>
        private void TelemetryHandlePitInMessage(PitstopUIUpdateMessage pitMessage)
        {
            if (InvokeRequired)
            {
                Invoke(new TelemetryHandlePitInMessageDelegate(TelemetryHandlePitInMessage), pitMessage);
                return;
            }

            if (!_telemetryParametersSet.SendTelemetryOnPitIn)
            {
                return;
            }

            var row = _cars.FirstOrDefault(x => x.CarId == pitMessage.ItemID);
            if (row == null)
            {
                return;
            }

            if (!CanSendTelemetry())
            {
                return;
            }
            
            if (cmb_Championships.SelectedItem == null || cmb_Events.SelectedItem == null ||
                cmb_Sessions.SelectedItem == null)
            {
                return;
            }
            
            var championship = _selectedChampionship;
            var eventInfo = _selectedEvent;
            var session = _selectedSession;
            
            var carCorrelationItem = _carCorrelationList.FirstOrDefault(x => x.BrivoVikCarId == pitMessage.ItemID);
            if (carCorrelationItem == null)
            {
                return;
            }
            
            var stintNumber = GetFinalStintNumber(pitMessage.PitStopIndex - 1, carCorrelationItem.StintOffset, false);
            var finalStintLapNumber = GetFinalStintLapNumber(pitMessage.StintLapNumberOfPitIn, carCorrelationItem.StintLapOffset);
            var telemetryRow = _cars.FirstOrDefault(x => x.CarId == pitMessage.ItemID);
            if (telemetryRow == null)
            {
                return;
            }
            
            // The next lap change in the row handler, or the next lap message in
            // PiBeforeStartFinish mode, consumes this flag instead of sending the same values
            // again.
            _blockTelemetryLookUp[pitMessage.ItemID] = true;

            var updateProperties = new List<UpdateProperty>();
            foreach (var key in telemetryRow.Values.Keys)
            {
                if (!_telemetryChannelsToBlockInDm.Contains(key))
                {
                    updateProperties.Add(new UpdateProperty(key,
                        PropertyHelper.ToStringInvariant(telemetryRow.Values[key])));
                }
            }
            
            var lapMessage = new HhtUpdateLapMessage(championship.AccountId, championship.ChampionshipId,
                eventInfo.EventId,
                session.SessionId, carCorrelationItem.DataManagementCarId, null, stintNumber,
                finalStintLapNumber,
                carCorrelationItem.ReadFuelFromTelemetry, updateProperties);

            EnqueueMessageForBroadcast(lapMessage);
        }
        
        /// <summary>
        /// For cars that read fuel from a counter, the first lap only records OverallFuelUsed, and
        /// later laps send the difference as FuelConsumed. Example: 12.5 then 15.0 gives 2.5.
        /// PiBeforeStartFinish then sends the parked pre-lap values with these numbers, together
        /// with any FuelConsumed, and clears them. The other mode parks the lap numbers for the row
        /// handler.
        /// </summary>
        private void TelemetryHandleLapUIUpdateMessage(LapUIUpdateMessage lapMessage)
        {
            var row = _cars.FirstOrDefault(x => x.CarId == lapMessage.ItemID);
            if (row == null)
            {
                return;
            }
            
            if (!CanSendTelemetry())
            {
                return;
            }
            
            var championship = _selectedChampionship;
            var eventInfo = _selectedEvent;
            var session = _selectedSession;
            
            var carCorrelationItem = _carCorrelationList.FirstOrDefault(x => x.BrivoVikCarId == lapMessage.ItemID);
            if (carCorrelationItem == null)
            {
                return;
            }
            
            var stintNumber = GetFinalStintNumber(lapMessage.StintNumber, carCorrelationItem.StintOffset, false);
            var finalStintLapNumber = GetFinalStintLapNumber(lapMessage.StintLapNumber, carCorrelationItem.StintLapOffset);
            var telemetryRow = _cars.FirstOrDefault(x => x.CarId == lapMessage.ItemID);
            if (telemetryRow == null)
            {
                return;
            }

            var updateProperties = new List<UpdateProperty>();
            if (carCorrelationItem.ReadFuelFromTelemetry && carCorrelationItem.CalculateFuelConsumptionFromFuelCounter &&
                telemetryRow.Values.TryGetValue("OverallFuelUsed", out double fuelUsed))
            {
                if (!_previousFuelValues.ContainsKey(lapMessage.ItemID))
                {
                    _previousFuelValues.Add(lapMessage.ItemID, 0);
                }
                else
                {
                    var fuelConsumed = fuelUsed - _previousFuelValues[lapMessage.ItemID];
                    updateProperties.Add(new UpdateProperty("FuelConsumed",
                        PropertyHelper.ToStringInvariant(fuelConsumed)));
                }

                _previousFuelValues[lapMessage.ItemID] = fuelUsed;

                // In PiBeforeStartFinish mode, FuelConsumed is not sent alone here; it rides along
                // with the parked telemetry values below.
                if (!_telemetryParametersSet.PiBeforeStartFinish)
                {
                    var lapMessageFuel = new HhtUpdateLapMessage(championship.AccountId, championship.ChampionshipId,
                        eventInfo.EventId,
                        session.SessionId, carCorrelationItem.DataManagementCarId, null, stintNumber,
                        finalStintLapNumber,
                        carCorrelationItem.ReadFuelFromTelemetry, updateProperties);
                    
                    EnqueueMessageForBroadcast(lapMessageFuel);
                }
            }

            if (!_waitingInformation.ContainsKey(lapMessage.ItemID))
            {
                _waitingInformation.Add(lapMessage.ItemID, new WaitingInformation());
            }

            if (_telemetryParametersSet.PiBeforeStartFinish)
            {
                if (_blockTelemetryLookUp.ContainsKey(lapMessage.ItemID) && _blockTelemetryLookUp[lapMessage.ItemID])
                {
                    _blockTelemetryLookUp[lapMessage.ItemID] = false;
                    return;
                }
                else if (_waitingInformation.ContainsKey(lapMessage.ItemID) &&
                         _waitingInformation[lapMessage.ItemID].WaitingTelemetryInformation.Count > 0)
                {
                    foreach (var waiting in _waitingInformation[lapMessage.ItemID].WaitingTelemetryInformation)
                    {
                        if (!_telemetryChannelsToBlockInDm.Contains(waiting.ChannelId))
                        {
                            updateProperties.Add(new UpdateProperty(waiting.ChannelId,
                                PropertyHelper.ToStringInvariant(waiting.Value)));
                        }
                    }

                    var lapMessageWaiting = new HhtUpdateLapMessage(championship.AccountId,
                        championship.ChampionshipId, eventInfo.EventId,
                        session.SessionId, carCorrelationItem.DataManagementCarId, null, stintNumber,
                        finalStintLapNumber,
                        carCorrelationItem.ReadFuelFromTelemetry, updateProperties);
                        
                    EnqueueMessageForBroadcast(lapMessageWaiting);
                    _waitingInformation[telemetryRow.CarId].WaitingTelemetryInformation.Clear();
                }
            }
            else
            {
                // Replaces any lap numbers parked earlier that were never sent.
                _waitingInformation[lapMessage.ItemID].WaitingLapInformation = new WaitingLapInformation(stintNumber,
                    lapMessage.LapNumber, finalStintLapNumber, lapMessage.LapID);
            }
        }
        
        #endregion
        
/// <summary>
/// Preloads the DM data for every car of the selected event.
/// </summary>
private async void btn_LoadEventCarData_Click(object sender, EventArgs e)
{
    if (cmb_Events.SelectedItem == null)
    {
        return;
    }

    var eventInfo = _selectedEvent;
    var carList = new List<string>();
    foreach (var carInfo in eventInfo.Cars)
    {
        carList.Add(carInfo.CarId);
    }

    await _dmiServerCommunication.PreloadEventData(eventInfo.EventId, carList);

    _logger.DebugExt("{125C1082-66DF-4A12-AD97-1C459B1247BD}", $"Done preloading event");
}

    /// <summary>Raised with PropertyChanged for the bound properties: Mono's binding listens for these events, not PropertyChanged.</summary>
    public event EventHandler SendWeatherInfoChanged, EventAllowStringChanged, CommaSeparatedTelemetryChannelListChanged;

    /// <summary>
    /// Each listed property also raises its own event after PropertyChanged; other names raise only
    /// PropertyChanged.
    /// </summary>
    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        (propertyName switch
        {
            nameof(SendWeatherInfo) => SendWeatherInfoChanged,
            nameof(EventAllowString) => EventAllowStringChanged,
            nameof(CommaSeparatedTelemetryChannelList) => CommaSeparatedTelemetryChannelListChanged,
            _ => null
        })?.Invoke(this, EventArgs.Empty);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        if (disposing)
        {
            // The link and the settings outlive the control otherwise.
            Properties.Settings.Default.PropertyChanged -= Default_PropertyChanged;
            CloseDmiServerCommunication();
        }

        base.Dispose(disposing);
    }
}
