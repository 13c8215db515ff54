/*
 * Adds a constructor that assigns two already built ItemMileage lists directly, so the id lookups
 * stay null until InitializeLookups runs.
 */
using NodaTime;
namespace BeldeVel.DataManagement.Api.Models.Mileage;

public partial class MileagesResult
{
	public MileagesResult(List<ItemMileage> partItemMileages, List<ItemMileage> assemblyIterationMileages, Instant retrievedAt, string accountId, eMileageComputationStatus status, string version)
	{
		PartItemMileages = partItemMileages;
		AssemblyIterationMileages = assemblyIterationMileages;
		RetrievedAt = retrievedAt;
		AccountId = accountId;
		Status = status;
		Version = version;
	}
}
