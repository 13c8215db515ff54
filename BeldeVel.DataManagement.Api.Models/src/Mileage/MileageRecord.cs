/*
 * Holds three quantities, laps, distance in meters and time in hours, and each starts at zero.
 */
namespace BeldeVel.DataManagement.Api.Models.Mileage;

public class MileageRecord
{
	public double NumberOfLaps { get; set; } = 0;
	public double MileageMeters { get; set; } = 0;
	public double TimeUsedHours { get; set; } = 0;

	public MileageRecord()
	{
	}

	public MileageRecord(double numberOfLaps, double mileageMeters, double timeUsedHours)
	{
		NumberOfLaps = numberOfLaps;
		MileageMeters = mileageMeters;
		TimeUsedHours = timeUsedHours;
	}

	/// <summary>
	/// Returns a separate object with the three values copied; a null argument throws
	/// NullReferenceException.
	/// </summary>
	public static MileageRecord From(MileageRecord aRecord)
	{
		return new MileageRecord(aRecord.NumberOfLaps, aRecord.MileageMeters, aRecord.TimeUsedHours);
	}
}
