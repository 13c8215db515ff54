/*
 * Lap models: a lap points back to its run sheet and owns lists of sector and speed trap entries,
 * each of which points back to its lap. ApiBulkLapModel wraps several laps in one object.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiLapModel : ApiEntityModel
    {
        #region Properties

        public ApiRunSheetModel RunSheet { get; set; }
        public List<ApiLapSectorModel> LapSectors { get; set; }
        public List<ApiLapSpeedTrapModel> LapSpeedTraps { get; set; }

        #endregion
    }

    public class ApiLapCollectionItemModel : ApiEntityModel
    {
    }

    /// <summary>
    /// Does not derive from ApiEntityModel, so it has no Parameters; only the laps inside carry
    /// entity data.
    /// </summary>
    public class ApiBulkLapModel
    {
        #region Properties

        public List<ApiLapModel> Laps { get; set; }

        #endregion
    }

    public class ApiLapSectorModel : ApiEntityModel
    {
        #region Properties

        public ApiLapModel Lap { get; set; }

        #endregion
    }

    public class ApiLapSectorCollectionItemModel : ApiEntityModel
    {
    }

    public class ApiLapSpeedTrapModel : ApiEntityModel
    {
        #region Properties

        public ApiLapModel Lap { get; set; }

        #endregion
    }

    public class ApiLapSpeedTrapCollectionItemModel : ApiEntityModel
    {
    }
}
