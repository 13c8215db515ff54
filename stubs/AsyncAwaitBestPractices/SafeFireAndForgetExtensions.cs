/*
 * Stand-in for the AsyncAwaitBestPractices package (not served here): SafeFireAndForget only.
 * Runs a task without awaiting it at the call site; an exception it ends with goes to onException
 * and is not rethrown.
 */
using System;
using System.Threading.Tasks;

namespace AsyncAwaitBestPractices;

public static class SafeFireAndForgetExtensions
{
    public static async void SafeFireAndForget(this Task task, Action<Exception>? onException = null, bool continueOnCapturedContext = false)
    {
        try
        {
            await task.ConfigureAwait(continueOnCapturedContext);
        }
        catch (Exception ex)
        {
            onException?.Invoke(ex);
        }
    }
}
