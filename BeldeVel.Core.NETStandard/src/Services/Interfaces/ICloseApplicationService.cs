/*
 * Contract for a single call that closes the running application.
 */
namespace BeldeVel.Core.NETStandard.Services.Interfaces {
    public interface ICloseApplicationService {
        void CloseApplication();
    }
}
