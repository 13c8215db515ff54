/*
 * Keeps a bindable list of per-car telemetry rows up to date from JSON lines received over a
 * client socket. The constructor takes two callbacks: one builds a new row for an unseen car ID,
 * and one applies raw channel strings to a row. Each received chunk is split into lines. The code
 * walks each line's "Cars" object. It finds or creates the row for each car and marshals both the
 * list insert and the value update onto the hidden form's thread. Connection state changes are
 * re-raised as property-change notifications and as its own status event.
 */
using BeldeVel.Core.NETStandard.Communication;
using BeldeVel.Core.NETStandard.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace BrivoVik.OcrTelemetryManager
{
    using System.Windows.Forms;

    public class TelemetryCarStateManager : INotifyPropertyChanged
    {
        private BindingList<ICarTelemetryRow> _telemetryRows = new BindingList<ICarTelemetryRow>();

        public event EventHandler<ConnectionStatusChangedEventArgs> TelemetryConnectionStatusChanged;
        public BindingList<ICarTelemetryRow> TelemetryRows => _telemetryRows;
        public event EventHandler<CarTelemetryRowUpdatedEventArgs> CarTelemetryRowUpdated;

        /// <summary>
        /// This hidden form exists only so that Invoke can move work onto the thread that created
        /// it.
        /// </summary>
        private Form _invokeControl = new Form();
        private ClientSocket _telemetrySocket;

        private Func<string, ICarTelemetryRow> _getNewRow;
        private Action<ICarTelemetryRow, Dictionary<string, string>> _handleNewTelemetryValues;

        public TelemetryCarStateManager(Func<string, ICarTelemetryRow> aGetNewRow, Action<ICarTelemetryRow, Dictionary<string, string>> aHandleNewTelemetryValues)
        {
            _getNewRow = aGetNewRow;
            _handleNewTelemetryValues = aHandleNewTelemetryValues;
            // Showing and then hiding the form forces its window handle to be created, which
            // Control.Invoke needs before it can marshal calls.
            _invokeControl.Show();
            _invokeControl.Hide();
        }

        public void ConnectToTelemetryServer(string aHost, int aPort)
        {
            // An already connected socket is reused, so repeated calls do nothing while the link
            // is up.
            if (_telemetrySocket != null && _telemetrySocket.ConnectionStatus == eSocketConnectionStatus.Connected)
            {
                return;
            }
            if (_telemetrySocket != null)
            {
                // Handlers are detached before the old socket is ended, so its late events cannot
                // reach this manager once the replacement is wired up.
                _telemetrySocket.HandleDataReceived -= _telemetrySocket_HandleDataReceived;
                _telemetrySocket.ConnectionStatusChanged -= _telemetrySocket_ConnectionStatusChanged;
                _telemetrySocket.EndConnection();
            }
            _telemetrySocket = new ClientSocket(new SocketConnectionInformation(aHost, aPort, false), 30000, true, Encoding.UTF8, -1);
            _telemetrySocket.HandleDataReceived += _telemetrySocket_HandleDataReceived;
            _telemetrySocket.ConnectionStatusChanged += _telemetrySocket_ConnectionStatusChanged;
            _telemetrySocket.ConnectToSocket();
        }

        public void DisconnectFromTelemetryServer()
        {
            if (_telemetrySocket == null)
            {
                return;
            }
            // The socket object is kept, so IsConnected still reads its status, and a later
            // connect call replaces it.
            _telemetrySocket.EndConnection();
        }

        private void _telemetrySocket_ConnectionStatusChanged(object sender, ConnectionStatusChangedEventArgs e)
        {
            // IsNotConnected is derived from IsConnected, so both are announced so that bindings
            // to either one refresh.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsConnected)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsNotConnected)));
            TelemetryConnectionStatusChanged?.Invoke(this, e);
        }

        private void _telemetrySocket_HandleDataReceived(object sender, ReadOnlyMemory<byte> data)
        {
            // For example, the line {"Cars":{"12":{"Channels":{"Speed":210}}}} yields car "12"
            // with channel data {"Speed":"210"}. That data goes to the value callback, and then
            // CarTelemetryRowUpdated fires with "12".
            string text = Encoding.UTF8.GetString(data.ToArray());
            string[] lines = text.Split(new[] { "\r\n" }, StringSplitOptions.None);
            foreach (var line in lines)
            {
                JObject message = JObject.Parse(line);
                if (JsonHelpers.MessageHasRequiredFields(message, new[] { "Cars" }))
                {
                    JObject cars = (JObject)message["Cars"];
                    foreach (var car in cars.Properties())
                    {
                        // Cars whose value is not a JSON object are skipped without creating a
                        // row.
                        if (car.Value != null && typeof(JObject).IsAssignableFrom(car.Value.GetType()))
                        {
                            string carId = car.Name;
                            ICarTelemetryRow row = GetRow(carId);
                            JObject carData = (JObject)car.Value;
                            if (JsonHelpers.MessageHasRequiredFields(carData, new[] { "Channels" }))
                            {
                                JObject channels = (JObject)carData["Channels"];
                                Dictionary<string, string> newChannelData = new Dictionary<string, string>();
                                foreach (var channel in channels.Properties())
                                {
                                    // Channel values are passed on as token text; parsing them
                                    // into numbers is left to the supplied callback.
                                    if (channel.Value != null && !newChannelData.ContainsKey(channel.Name))
                                    {
                                        newChannelData.Add(channel.Name, channel.Value.ToString());
                                    }
                                }
                                // Invoke is synchronous, so the row has been updated before the
                                // event below fires. That event is raised on the receiving thread,
                                // not the UI thread.
                                _invokeControl.Invoke(new UpdateRowValuesDelegate(UpdateRowValues), row, newChannelData);
                                CarTelemetryRowUpdated?.Invoke(this, new CarTelemetryRowUpdatedEventArgs(carId));
                            }
                        }
                    }
                }
            }
        }

        private delegate void AddRowToListDelegate(ICarTelemetryRow aCar);
        private ICarTelemetryRow GetRow(string aCarId)
        {
            // Rows are looked up by exact CarId; if several match, the first one wins.
            ICarTelemetryRow row = _telemetryRows.FirstOrDefault(x => x.CarId == aCarId);
            if (row == null)
            {  //we didn't find a row - create a new one and add it to the list
                // The factory runs on the calling thread, but only the insert is marshalled,
                // because the binding list may notify bound controls.
                row = _getNewRow(aCarId);
                _invokeControl.Invoke(new AddRowToListDelegate(AddRowToList), row);
            }
            return row;
        }

        private void AddRowToList(ICarTelemetryRow aCar) //used with invoke because otherwise we get an exception that the ui thread is different than this thread for the binding list
        {
            _telemetryRows.Add(aCar);
        }
        public bool IsConnected => _telemetrySocket != null && _telemetrySocket.ConnectionStatus == eSocketConnectionStatus.Connected;
        public bool IsNotConnected => !IsConnected;


        private delegate void UpdateRowValuesDelegate(ICarTelemetryRow aCar, Dictionary<string, string> aValues);
        /// <summary>
        /// This runs on the form's thread through Invoke, so the supplied callback can touch bound
        /// row values safely.
        /// </summary>
        private void UpdateRowValues(ICarTelemetryRow aCar, Dictionary<string, string> aValues) => _handleNewTelemetryValues(aCar, aValues);

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Carries the ID of the car whose channels were just applied.
    /// </summary>
    public class CarTelemetryRowUpdatedEventArgs : EventArgs
    {
        public CarTelemetryRowUpdatedEventArgs(string carId)
        {
            CarId = carId;
        }

        public string CarId { get; set; }
    }
}
