/*
 * Contract for an RFID reader. It starts a single tag read with options, reports tags through
 * RFIDTagRead, stops on request and recognises its trigger key code.
 */
using System;
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.Scanning
{
    public interface IRFIDScanner
    {
        event EventHandler<RFIDTagReadEventArgs> RFIDTagRead;

        bool ScannerHasTrigger { get; }
        bool IsRunning { get; }

        Task StartSingleTagRead(StartSingleReadOptions options);

        void StopScanning();

        bool IsTriggerKey(int keyCode);
    }
}
