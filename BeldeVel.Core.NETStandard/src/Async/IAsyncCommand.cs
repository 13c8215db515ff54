/*
 * A command whose execution can be awaited through ExecuteAsync, alongside the usual ICommand
 * members.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace BeldeVel.Core.NETStandard.Async;

public interface IAsyncCommand : ICommand
{
    Task ExecuteAsync(object parameter);
}
