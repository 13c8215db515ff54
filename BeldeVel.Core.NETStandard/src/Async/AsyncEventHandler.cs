/*
 * Delegate for event handlers that return a Task, so the code raising the event can await each
 * subscriber's work.
 */
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.Async;

public delegate Task AsyncEventHandler<in TEventArgs>(object sender, TEventArgs e);
