using System.Xml;
using System.Windows.Forms;
using BeldeVel.Core.NETStandard.Communication;
using BeldeVel.DataManagement.DMI.Definitions.Messages;
using BrivoVik.Core.Definitions.UIUpdate.Implementations.Messages;
using BrivoVik.DMI;
using BrivoVik.DMI.CorrelationItems;
using BrivoVik.DMI.Properties;
using BrivoVik.DMI.ServerCommunication;
using Xunit;
using static BeldeVel.Tests.Dmi.DmiTestHelpers;
using BeldeVel.Tests.Core;

namespace BeldeVel.Tests.Dmi;

[Collection("Dmi")]
public class DmiControlTests
{
    /// <summary>Keeps Windows Forms from making itself this thread's synchronization context, which xunit would then wait on.</summary>
    public DmiControlTests() => System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;

    [Fact]
    public void ControlIsLaidOutWithAllTabsAndGrids()
    {
        var (control, form) = ShowControl();
        using (form)
        {
            var tabs = Find<TabControl>(control, "tabControl1");
            Assert.Equal(new[] { "Data Management", "Telemetry", "Weather", "Advanced" }, tabs.TabPages.Cast<TabPage>().Select(x => x.Text));
            foreach (TabPage page in tabs.TabPages)
            {
                tabs.SelectedTab = page;
                Application.DoEvents();
                Assert.True(page.Controls.Count > 0 && page.Width > 0 && page.Height > 0);
            }

            var carColumns = Find<DataGridView>(control, "dgv_CarCorrelation").Columns.Cast<DataGridViewColumn>().Select(x => x.DataPropertyName).ToList();
            Assert.Equal(new[] { "DataManagementCarName", "BrivoVikCarId", "StintOffset", "StintLapOffset", "ReadFuelFromTelemetry",
                "CalculateFuelConsumptionFromFuelCounter", "CurrentStintStartingLap", "CurrentStintNumber" }, carColumns);
            Assert.Equal(4, Find<DataGridView>(control, "dgv_SessionCorrelation").Columns.Count);
        }
    }

    [Fact]
    public void CarInfoPersistenceContainerRoundTripsThroughXml()
    {
        var document = new XmlDocument();
        var element = document.CreateElement("CarPersistance");
        new CarInfoPersistenceContainer("car7", "42", true, false).SaveToXML(element);

        var loaded = new CarInfoPersistenceContainer();
        loaded.LoadFromXML(element);

        Assert.Equal(("car7", "42", true, false), (loaded.DataManagementCarId, loaded.BrivoVikCarId, loaded.ReadFuelFromTelemetry, loaded.CalculateFuelConsumptionFromFuelCounter));
    }

    /// <summary>
    /// The Local DM link fills the championship tree, the user pairs a car and sets a session's run
    /// offset, the project file keeps both, and a control loading that file shows them again; with
    /// sending on, a position from the timing program reaches the DM server for the paired car.
    /// </summary>
    [Fact]
    public void CorrelationFromTheDmServerIsSavedLoadedAndUsedToSendPositions()
    {
        Settings.Default.LocalDmPort = SocketTests.FreePort();
        using var server = new DmServer(Settings.Default.LocalDmPort);

        var (control, form) = ShowControl();
        XmlDocument document;
        using (form)
        {
            var cars = Find<DataGridView>(control, "dgv_CarCorrelation");
            var sessions = Find<DataGridView>(control, "dgv_SessionCorrelation");
            PumpUntil(() => cars.Rows.Count == 2);
            cars.CurrentCell = cars.Rows[1].Cells[0];
            PumpUntil(() => sessions.Rows.Count == 2);
            Assert.Equal("Team-Series", Find<ComboBox>(control, "cmb_Championships").Text);
            var car = (CarCorrelationItem)cars.Rows[1].DataBoundItem;
            Assert.Equal("12", car.BrivoVikCarId);
            car.BrivoVikCarId = "42";
            ((SessionNameCorrelationItem)sessions.Rows[1].DataBoundItem).StintOffset = 3;
            Find<ComboBox>(control, "cmb_Sessions").SelectedIndex = 1;

            document = new XmlDocument();
            document.AppendChild(document.CreateElement("DMI"));
            control.SaveToXML(document.DocumentElement);

            control.StartSendTiming(true);
            control.HandleUIUpdateMessage(new PositionUIUpdateMessage { ItemID = "42", Position = 5 });
            PumpUntil(() => server.Received.OfType<HhtUpdatePositionMessage>().Any());
            var position = server.Received.OfType<HhtUpdatePositionMessage>().Single();
            Assert.Equal(("car12", "s2", 5), (position.CarId, position.SessionId, position.Position));
        }

        var (loadedControl, loadedForm) = ShowControl();
        using (loadedForm)
        {
            loadedControl.LoadFromXML(document.DocumentElement);
            var cars = Find<DataGridView>(loadedControl, "dgv_CarCorrelation");
            var sessions = Find<DataGridView>(loadedControl, "dgv_SessionCorrelation");
            PumpUntil(() => cars.Rows.Count == 2);
            cars.CurrentCell = cars.Rows[1].Cells[0];
            PumpUntil(() => sessions.Rows.Count == 2);
            Assert.Equal("42", ((CarCorrelationItem)cars.Rows[1].DataBoundItem).BrivoVikCarId);
            Assert.Equal(3, ((SessionNameCorrelationItem)sessions.Rows[1].DataBoundItem).StintOffset);
            Assert.Equal("Race", Find<ComboBox>(loadedControl, "cmb_Sessions").Text);
        }
    }

    [Theory]
    [InlineData(eSocketConnectionStatus.Connected, eDMIConnectionStatus.Connected, "Connected")]
    [InlineData(eSocketConnectionStatus.Connecting, eDMIConnectionStatus.Connecting, "Connecting")]
    [InlineData(eSocketConnectionStatus.NotConnected, eDMIConnectionStatus.NotConnected, "Not connected")]
    [InlineData(eSocketConnectionStatus.ConnectionFailedToInitiate, eDMIConnectionStatus.NotConnected, "Connection failed to initiate")]
    [InlineData(eSocketConnectionStatus.TimeOutRetryFailed, eDMIConnectionStatus.NotConnected, "Connection timeout retry failed")]
    public void TelemetryDisplayShowsEachSocketStatus(eSocketConnectionStatus status, eDMIConnectionStatus light, string text)
    {
        using var form = new Form();
        var display = new TelemetryConnectionStatusDisplay();
        form.Controls.Add(display);
        form.Show();
        display.UpdateStatusDisplay(eSocketConnectionStatus.Connecting);
        display.UpdateStatusDisplay(status);
        Assert.Equal((light, text, text), (display.ConnectionStatus, display.ErrorMessage, display.Controls[0].Text));
    }
}
