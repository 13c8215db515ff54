/*
 * Describes a lap tied to one run sheet, owning sector and speed-trap lists whose items point back
 * through Lap; both lists start null.
 */
using NodaTime;
using System.Collections.Generic;
using BeldeVel.Common.BusinessEntityManagement;
using BeldeVel.DataManagement.Api.ViewModels;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiLapModel : ApiEntityModel
    {
        public ApiRunSheetModel RunSheet { get; set; }
        public List<ApiLapSectorModel> LapSectors { get; set; }
        public List<ApiLapSpeedTrapModel> LapSpeedTraps { get; set; }
    }
}
