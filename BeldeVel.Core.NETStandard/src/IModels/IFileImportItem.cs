/*
 * Contract for one file imported asynchronously, exposing its name, progress and a completion
 * event.
 */
using System;
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.IModels {
    public interface IFileImportItem {
        event EventHandler? FileImportCompleted;

        string FileName { get; }
        double Progress { get; }
        Task StartImportAsync();
    }
}
