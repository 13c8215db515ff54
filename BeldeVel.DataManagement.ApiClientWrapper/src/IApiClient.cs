/*
 * The interface the ApiClient parts name in their base lists. Nothing calls through it, so it
 * declares no members.
 */
namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public interface IApiClient
    {
    }
}
