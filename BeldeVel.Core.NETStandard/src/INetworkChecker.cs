/*
 * Contract answering whether a given URL is currently reachable.
 */
using static System.Net.WebRequestMethods;

namespace BeldeVel.Core.NETStandard.Src;

public interface INetworkChecker
{
    public bool IsUrlReachable(string aURL);
}
