/*
 * Waiting window for browser sign-in; the object Show returns is later passed to Close.
 */
using System.Threading;

namespace BeldeVel.DataManagement.Client.Authentication;

public interface IAuthenticationWaitingWindowService
{
    object Show(CancellationTokenSource cancellationTokenSource);
    void Close(object window);
}
