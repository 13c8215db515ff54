/*
 * Run sheet models: a sheet belongs to a session and car, lists its laps and engineer notes, and
 * ApiBulkRunSheetModel groups several sheets.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiRunSheetModel : ApiEntityModel
    {
        #region Properties

        public ApiSessionModel Session { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiSessionCarDataModel SessionCarData { get; set; }
        public List<ApiLapModel> Laps { get; set; }
        public List<ApiEngineerRunSheetNoteModel> EngineerRunSheetNotes { get; set; }

        #endregion
    }

    public class ApiRunSheetCollectionItemModel : ApiEntityModel
    {
    }

    /// <summary>
    /// Not an ApiEntityModel, so it has no Parameters; it only wraps the list.
    /// </summary>
    public class ApiBulkRunSheetModel
    {
        #region Properties

        public List<ApiRunSheetModel> RunSheets { get; set; }

        #endregion
    }
}
