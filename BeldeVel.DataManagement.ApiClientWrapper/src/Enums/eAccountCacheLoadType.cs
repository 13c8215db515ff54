/*
 * Unlabelled scopes for loading an account cache, Account at 0 through Session at 5.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    public enum eAccountCacheLoadType
    {
        Account,
        Championship,
        Event,
        Car,
        EventCar,
        Session
    }
}
