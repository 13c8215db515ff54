/*
 * Run sheet entity linking a session, a car and their session car data, with lists of laps and
 * engineer notes.
 */
using System.Collections.Generic;

namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiRunSheetModel : ApiEntityModel
    {
        public ApiSessionModel Session { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiSessionCarDataModel SessionCarData { get; set; }
        public List<ApiLapModel> Laps { get; set; }
        public List<ApiEngineerRunSheetNoteModel> EngineerRunSheetNotes { get; set; }
    }
}
