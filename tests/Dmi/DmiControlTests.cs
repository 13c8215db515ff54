/*
 * Checks the layout of the control and the status text of the telemetry display, each shown in a
 * real Form on the test thread with the message queue pumped by DoEvents.
 */
using System.Windows.Forms;
using BeldeVel.Core.NETStandard.Communication;
using BrivoVik.DMI;
using BrivoVik.DMI.ServerCommunication;
using Xunit;
using static BeldeVel.Tests.Dmi.DmiTestHelpers;

namespace BeldeVel.Tests.Dmi;

/// <summary>
/// The Dmi collection turns off parallel runs, because the controls listen to static settings.
/// </summary>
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
                // The tab is selected and events are pumped so that the page is laid out before
                // its size is checked.
                tabs.SelectedTab = page;
                Application.DoEvents();
                Assert.True(page.Controls.Count > 0 && page.Width > 0 && page.Height > 0);
            }

            // The column order is part of the expectation, not only the set of names.
            var carColumns = Find<DataGridView>(control, "dgv_CarCorrelation").Columns.Cast<DataGridViewColumn>().Select(x => x.DataPropertyName).ToList();
            Assert.Equal(new[] { "DataManagementCarName", "BrivoVikCarId", "StintOffset", "StintLapOffset", "ReadFuelFromTelemetry",
                "CalculateFuelConsumptionFromFuelCounter", "CurrentStintStartingLap", "CurrentStintNumber" }, carColumns);
            Assert.Equal(4, Find<DataGridView>(control, "dgv_SessionCorrelation").Columns.Count);
        }
    }

    [Theory]
    [InlineData(eSocketConnectionStatus.Connected, eDMIConnectionStatus.Connected, "Connected")]
    [InlineData(eSocketConnectionStatus.Connecting, eDMIConnectionStatus.Connecting, "Connecting")]
    [InlineData(eSocketConnectionStatus.ConnectionFailedToInitiate, eDMIConnectionStatus.NotConnected, "Connection failed to initiate")]
    public void TelemetryDisplayShowsEachSocketStatus(eSocketConnectionStatus status, eDMIConnectionStatus light, string text)
    {
        using var form = new Form();
        var display = new TelemetryConnectionStatusDisplay();
        form.Controls.Add(display);
        form.Show();
        // Connecting is applied first, so each case starts from the same earlier status.
        display.UpdateStatusDisplay(eSocketConnectionStatus.Connecting);
        display.UpdateStatusDisplay(status);
        // The display's first child must show the same text as ErrorMessage.
        Assert.Equal((light, text, text), (display.ConnectionStatus, display.ErrorMessage, display.Controls[0].Text));
    }
}
