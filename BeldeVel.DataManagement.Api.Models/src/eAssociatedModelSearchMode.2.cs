/*
 * Selects which of five kinds of associated model a search targets.
 */
namespace BeldeVel.DataManagement.Api.Models;

public enum eAssociatedModelSearchMode
{
	Account,
	Championship,
	Event,
	Car,
	EventCar
}
