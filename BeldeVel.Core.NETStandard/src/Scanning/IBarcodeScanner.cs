/*
 * Contract for a barcode scanner. It starts asynchronously, stops synchronously, reports results
 * through BarcodeScanned and recognises its trigger key code.
 */
using System;
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.Scanning {
    public interface IBarcodeScanner {
        event EventHandler<BarcodeScannedEventArgs> BarcodeScanned;

        bool IsRunning { get; }
        bool ScannerHasTrigger { get; }

        Task StartScanning();

        void StopScanning();

        bool IsTriggerKey(int keyCode);

    }
}
