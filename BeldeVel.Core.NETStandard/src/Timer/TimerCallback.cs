/*
 * Timer callback taking one state object; its name also exists in System.Threading.
 */
namespace BeldeVel.Core.NETStandard.Src.Timer;

public delegate void TimerCallback(object state);
