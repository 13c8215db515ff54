/*
 * Int identifiers for the kinds of record a file attachment can point at. Each base kind has a
 * small number and a CollectionItem twin at that number plus 10000, so Lap is 1 and
 * LapCollectionItem is 10001. Kinds that also exist per scope add a thousands step to the base:
 * Event adds 1000, EventCar 2000, Championship 3000 and Car 4000, and for one kind Session adds
 * 5000, each again with a collection item at plus 10000. Members are not listed in numeric order,
 * so only the assigned values identify a target, and a new member needs a number no other member
 * uses.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// Every value is assigned by hand, so reordering or inserting lines leaves existing numbers
    /// alone; a repeated number would make two names alias one value, and ToString would then
    /// return either name.
    /// </summary>
    public enum eAttachedFileTarget : int
    {
        /// <summary>
        /// AmbientMeasurement 21 and its collection item 10021 show the base-plus-10000 pairing
        /// that every base kind below follows.
        /// </summary>
        AmbientMeasurement = 21,
        AmbientMeasurementCollectionItem = 10021,
        Car = 20,
        CarCollectionItem = 10020,
        Championship = 17,
        ChampionshipCollectionItem = 10017,
        Event = 18,
        EventCollectionItem = 10018,
        /// <summary>
        /// EventCarData is 0, so default(eAttachedFileTarget), a new array element or an unset
        /// field all read as EventCarData.
        /// </summary>
        EventCarData = 0,
        EventCarDataCollectionItem = 10000,
        /// <summary>
        /// The bases are not contiguous: no member takes 2, 14, 15 or 87, and Enum.IsDefined
        /// returns false for an int cast from any of those.
        /// </summary>
        Lap = 1,
        LapCollectionItem = 10001,
        Part = 12,
        PartCollectionItem = 10012,
        PartCategory = 13,
        PartCategoryCollectionItem = 10013,
        PlannedRun = 3,
        PlannedRunCollectionItem = 10003,
        ReferencePressureRun = 22,
        ReferencePressureRunCollectionItem = 10022,
        RunPlan = 16,
        RunPlanCollectionItem = 10016,
        RunSheet = 4,
        RunSheetCollectionItem = 10004,
        SessionCarData = 5,
        SessionCarDataCollectionItem = 10005,
        Setup = 6,
        SetupCollectionItem = 10006,
        Track = 19,
        TrackCollectionItem = 10019,
        /// <summary>
        /// Tyre opens the first scoped family: base 7 with collection item 10007, then EventTyre
        /// 1007, EventCarTyre 2007, ChampionshipTyre 3007 and CarTyre 4007, whose collection items
        /// are 11007, 12007, 13007 and 14007.
        /// </summary>
        Tyre = 7,
        TyreCollectionItem = 10007,
        EventTyre = 1007,
        EventTyreCollectionItem = 11007,
        EventCarTyre = 2007,
        EventCarTyreCollectionItem = 12007,
        ChampionshipTyre = 3007,
        ChampionshipTyreCollectionItem = 13007,
        CarTyre = 4007,
        CarTyreCollectionItem = 14007,
        /// <summary>
        /// TyreSet 8 has only its pair 8 and 10008; thousands offsets appear only on families
        /// repeated under the Event, EventCar, Championship and Car prefixes.
        /// </summary>
        TyreSet = 8,
        TyreSetCollectionItem = 10008,
        TyreSetPressureAdjustment = 23,
        TyreSetPressureAdjustmentCollectionItem = 10023,
        TyreSpecification = 10,
        TyreSpecificationCollectionItem = 10010,
        TyreWearSheet = 9,
        TyreWearSheetCollectionItem = 10009,
        AccountOptions = 11,
        AccountOptionsCollectionItem = 10011,
        Driver = 24,
        DriverCollectionItem = 10024,
        LapSector = 25,
        LapSectorCollectionItem = 10025,
        CarManufacturer = 26,
        CarManufacturerCollectionItem = 10026,
        CarModel = 27,
        CarModelCollectionItem = 10027,
        Category = 28,
        CategoryCollectionItem = 10028,
        EventNote = 29,
        EventNoteCollectionItem = 10029,
        /// <summary>
        /// EventServiceReturn 73 sits between 29 and 30 in the list, which changes nothing because
        /// each value is explicit.
        /// </summary>
        EventServiceReturn = 73,
        EventServiceReturnCollectionItem = 10073,
        IssueListCategory = 30,
        IssueListCategoryCollectionItem = 10030,
        JobListCategory = 31,
        JobListCategoryCollectionItem = 10031,
        JobListTemplate = 32,
        JobListTemplateCollectionItem = 10032,
        JobListTemplateItem = 33,
        JobListTemplateItemCollectionItem = 10033,
        Session = 34,
        SessionCollectionItem = 10034,
        Team = 35,
        TeamCollectionItem = 10035,
        TrackSectorDefinition = 61,
        TrackSectorDefinitionCollectionItem = 10061,
        SessionObjectIssue = 36,
        SessionObjectIssueCollectionItem = 10036,
        SessionObjectJob = 37,
        SessionObjectJobCollectionItem = 10037,
        BrakeDiscSpecification = 38,
        BrakeDiscSpecificationCollectionItem = 10038,
        BrakePadSpecification = 39,
        BrakePadSpecificationCollectionItem = 10039,
        /// <summary>
        /// BrakeDisc 40, BrakePad 41 and BrakeSet 42 each repeat the Tyre pattern; for example,
        /// ChampionshipBrakeDisc is 3040 and its collection item is 13040.
        /// </summary>
        BrakeDisc = 40,
        BrakeDiscCollectionItem = 10040,
        EventBrakeDisc = 1040,
        EventBrakeDiscCollectionItem = 11040,
        EventCarBrakeDisc = 2040,
        EventCarBrakeDiscCollectionItem = 12040,
        ChampionshipBrakeDisc = 3040,
        ChampionshipBrakeDiscCollectionItem = 13040,
        CarBrakeDisc = 4040,
        CarBrakeDiscCollectionItem = 14040,
        BrakePad = 41,
        BrakePadCollectionItem = 10041,
        EventBrakePad = 1041,
        EventBrakePadCollectionItem = 11041,
        EventCarBrakePad = 2041,
        EventCarBrakePadCollectionItem = 12041,
        ChampionshipBrakePad = 3041,
        ChampionshipBrakePadCollectionItem = 13041,
        CarBrakePad = 4041,
        CarBrakePadCollectionItem = 14041,
        BrakeSet = 42,
        BrakeSetCollectionItem = 10042,
        EventBrakeSet = 1042,
        EventBrakeSetCollectionItem = 11042,
        EventCarBrakeSet = 2042,
        EventCarBrakeSetCollectionItem = 12042,
        ChampionshipBrakeSet = 3042,
        ChampionshipBrakeSetCollectionItem = 13042,
        CarBrakeSet = 4042,
        CarBrakeSetCollectionItem = 14042,
        /// <summary>
        /// User 56 is listed ahead of 43 to 55, so numeric neighbours are not always neighbours in
        /// the list.
        /// </summary>
        User = 56,
        UserCollectionItem = 10056,
        PartItem = 44,
        PartItemCollectionItem = 10044,
        TyreWearMeasurement = 43,
        TyreWearMeasurementCollectionItem = 10043,
        TrackConfiguration = 45,
        TrackConfigurationCollectionItem = 10045,
        TrackSpeedTrapDefinition = 60,
        TrackSpeedTrapDefinitionCollectionItem = 10060,
        LapSpeedTrap = 59,
        LapSpeedTrapCollectionItem = 10059,
        LapMarker = 58,
        LapMarkerCollectionItem = 10058,
        /// <summary>
        /// The lap marker kinds fill 47 to 52; the session-object kinds take 49 and 51 and the
        /// event-object kinds take 50 and 52, whatever their order in the list.
        /// </summary>
        LapMarkersTrackConfiguration = 47,
        LapMarkersTrackConfigurationCollectionItem = 10047,
        LapTrackStatusMarker = 57,
        LapTrackStatusMarkerCollectionItem = 10057,
        LapTrackStatusMarkersTrackConfiguration = 48,
        LapTrackStatusMarkersTrackConfigurationCollectionItem = 10048,
        LapMarkersEventObject = 50,
        LapMarkersEventObjectCollectionItem = 10050,
        LapMarkersSessionObject = 49,
        LapMarkersSessionObjectCollectionItem = 10049,
        LapTrackStatusMarkersSessionObject = 51,
        LapTrackStatusMarkersSessionObjectCollectionItem = 10051,
        LapTrackStatusMarkersEventObject = 52,
        LapTrackStatusMarkersEventObjectCollectionItem = 10052,
        PlannedLap = 46,
        PlannedLapCollectionItem = 10046,
        BrakePadWearMeasurement = 53,
        BrakePadWearMeasurementCollectionItem = 10053,
        BrakeDiscWearMeasurement = 54,
        BrakeDiscWearMeasurementCollectionItem = 10054,
        BrakeWearSheet = 55,
        BrakeWearSheetCollectionItem = 10055,
        IssueListState = 62,
        IssueListStateCollectionItem = 10062,
        IssueListTransition = 63,
        IssueListTransitionCollectionItem = 10063,
        IssueListWorkflow = 64,
        IssueListWorkflowCollectionItem = 10064,
        IssueListIssueType = 65,
        IssueListIssueTypeCollectionItem = 10065,
        /// <summary>
        /// IssueListIssue 66 is the only family with a Session scope, SessionIssueListIssue 5066,
        /// whose collection item is 15066.
        /// </summary>
        IssueListIssue = 66,
        IssueListIssueCollectionItem = 10066,
        EventIssueListIssue = 1066,
        EventIssueListIssueCollectionItem = 11066,
        EventCarIssueListIssue = 2066,
        EventCarIssueListIssueCollectionItem = 12066,
        ChampionshipIssueListIssue = 3066,
        ChampionshipIssueListIssueCollectionItem = 13066,
        CarIssueListIssue = 4066,
        CarIssueListIssueCollectionItem = 14066,
        SessionIssueListIssue = 5066,
        SessionIssueListIssueCollectionItem = 15066,
        IssueListComment = 67,
        IssueListCommentCollectionItem = 10067,
        EventData = 68,
        EventDataCollectionItem = 10068,
        SessionData = 69,
        SessionDataCollectionItem = 10069,
        EventsTyreSpecifications = 70,
        EventsTyreSpecificationsCollectionItem = 10070,
        AssemblyType = 71,
        AssemblyTypeCollectionItem = 10071,
        /// <summary>
        /// AssemblyIteration 72 follows the four-scope pattern, with 1072 to 4072 and their
        /// collection items 11072 to 14072.
        /// </summary>
        AssemblyIteration = 72,
        AssemblyIterationCollectionItem = 10072,
        EventAssemblyIteration = 1072,
        EventAssemblyIterationCollectionItem = 11072,
        EventCarAssemblyIteration = 2072,
        EventCarAssemblyIterationCollectionItem = 12072,
        ChampionshipAssemblyIteration = 3072,
        ChampionshipAssemblyIterationCollectionItem = 13072,
        CarAssemblyIteration = 4072,
        CarAssemblyIterationCollectionItem = 14072,
        SessionType = 74,
        SessionTypeCollectionItem = 10074,
        PartItemMeasurement = 75,
        PartItemMeasurementCollectionItem = 10075,
        AssemblyIterationMeasurement = 76,
        AssemblyIterationMeasurementCollectionItem = 10076,
        PartItemHistory = 77,
        PartItemHistoryCollectionItem = 10077,
        AssemblyIterationHistory = 78,
        AssemblyIterationHistoryCollectionItem = 10078,
        /// <summary>
        /// EventCar 79 is a base kind of its own and is unrelated to the EventCar scope offset of
        /// 2000 used by names such as EventCarTyre 2007.
        /// </summary>
        EventCar = 79,
        EventCarCollectionItem = 10079,
        EventCarDriver = 80,
        EventCarDriverCollectionItem = 10080,
        /// <summary>
        /// NamedAssembly 81 is the last scoped family; the seven families with scope variants
        /// (Tyre, BrakeDisc, BrakePad, BrakeSet, IssueListIssue, AssemblyIteration and
        /// NamedAssembly) share their names with the flags of eAccountCacheType.
        /// </summary>
        NamedAssembly = 81,
        NamedAssemblyCollectionItem = 10081,
        EventNamedAssembly = 1081,
        EventNamedAssemblyCollectionItem = 11081,
        EventCarNamedAssembly = 2081,
        EventCarNamedAssemblyCollectionItem = 12081,
        ChampionshipNamedAssembly = 3081,
        ChampionshipNamedAssemblyCollectionItem = 13081,
        CarNamedAssembly = 4081,
        CarNamedAssemblyCollectionItem = 14081,
        EngineerNotesCategory = 82,
        EngineerNotesCategoryCollectionItem = 10082,
        EngineerRunSheetNote = 83,
        EngineerRunSheetNoteCollectionItem = 10083,
        MainGraphPanelTemplate = 84,
        MainGraphPanelTemplateCollectionItem = 10084,
        MainGraphSeriesAppearanceProfile = 85,
        MainGraphSeriesAppearanceProfileCollectionItem = 10085,
        MainGraphPanelScopeProfile = 86,
        MainGraphPanelScopeProfileCollectionItem = 10086,
        SessionStatus = 88,
        SessionStatusCollectionItem = 10088,
        IssueList = 89,
        IssueListCollectionItem = 10089,
        IssueListComponent = 90,
        IssueListComponentCollectionItem = 10090,
        IssueListLinkedIssue = 91,
        IssueListLinkedIssueCollectionItem = 10091,
        /// <summary>
        /// The four mileage kinds 92 to 95 do not keep one naming order: EventCar puts Predictive
        /// at 92 before Manual at 93, while Session puts Manual at 94 before Predictive at 95.
        /// </summary>
        EventCarSetupsPredictiveMileage = 92,
        EventCarSetupsPredictiveMileageCollectionItem = 10092,
        EventCarSetupsManualMileage = 93,
        EventCarSetupsManualMileageCollectionItem = 10093,
        SessionCarSetupsManualMileage = 94,
        SessionCarSetupsManualMileageCollectionItem = 10094,
        SessionCarSetupsPredictiveMileage = 95,
        SessionCarSetupsPredictiveMileageCollectionItem = 10095,
        /// <summary>
        /// AssemblyIterationHistoryType 96 and 10096 are the highest base and collection-item
        /// values; the trailing comma after them lets a new member be appended without touching
        /// this line.
        /// </summary>
        AssemblyIterationHistoryType = 96,
        AssemblyIterationHistoryTypeCollectionItem = 10096,
    }
}
