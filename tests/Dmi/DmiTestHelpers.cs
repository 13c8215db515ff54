using System.Collections.ObjectModel;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BeldeVel.Core.NETStandard;
using Xunit;
using BrivoVik.DMI;
using BrivoVik.DMI.Start;
using BrivoVik.DMI.Telemetry;
using BrivoVik.OcrTelemetryManager;

namespace BeldeVel.Tests.Dmi;

/// <summary>The WinForms tests share one thread at a time: the controls listen to the static settings.</summary>
[CollectionDefinition("Dmi", DisableParallelization = true)]
public class DmiCollection
{
}

internal static class DmiTestHelpers
{
    /// <summary>Runs the UI message loop of this thread until the condition holds.</summary>
    internal static void PumpUntil(Func<bool> condition, int timeoutMs = 15000)
    {
        var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (!condition())
        {
            if (DateTime.UtcNow > end)
                throw new TimeoutException("condition not met in time");
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    internal static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

    /// <summary>The program's telemetry manager as the start builds it.</summary>
    internal static TelemetryCarStateManager NewTelemetryManager(ObservableCollection<string> parameters) =>
        new(carId => new CarTelemetryRow { CarId = carId }, (row, values) => Program.HandleTelemetryValues(row, values, parameters));

    internal static (DMIControlWindow Control, Form Form) ShowControl()
    {
        var parameters = new ObservableCollection<string>();
        var control = new DMIControlWindow(NewTelemetryManager(parameters), parameters);
        var form = new Form { Width = 1360, Height = 800 };
        form.Controls.Add(control);
        form.Show();
        Application.DoEvents();
        return (control, form);
    }

    internal static ReadOnlyMemoryOwner<byte> Bytes(string text) => new(Encoding.UTF8.GetBytes(text));
}
