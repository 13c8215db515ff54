using BeldeVel.Core.Helpers;
using NodaTime;
namespace BeldeVel.DataManagement.Api.Models.Mileage;

public class MileagesResult
{
	public List<ItemMileage> PartItemMileages { get; set; } = new List<ItemMileage>();
	public List<ItemMileage> AssemblyIterationMileages { get; set; } = new List<ItemMileage>();
	public Instant RetrievedAt { get; set; }
	public string AccountId { get; set; }
	public eMileageComputationStatus Status { get; set; } = eMileageComputationStatus.Completed;
	public string Version { get; set; }

	public MileagesResult()
	{
	}

	public MileagesResult(List<ItemMileage> partItemMileages, List<ItemMileage> assemblyIterationMileages, Instant retrievedAt, string accountId, eMileageComputationStatus status, string version)
	{
		PartItemMileages = partItemMileages;
		AssemblyIterationMileages = assemblyIterationMileages;
		RetrievedAt = retrievedAt;
		AccountId = accountId;
		Status = status;
		Version = version;
	}

	public (bool, Duration) AreCachedMileagesOutdated()
	{
		return AreCachedMileagesOutdated(Duration.FromDays(5));
	}

	public (bool, Duration) AreCachedMileagesOutdated(Duration threshold)
	{
		var diff = Clock.Now() - RetrievedAt;
		return (diff > threshold, diff);
	}
}
