/*
 * Levels at which an associated-model search can be scoped.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public enum eAssociatedModelSearchMode
    {
        Account,
        Championship,
        Event,
        Car,
        EventCar,
        Session
    }
}
