/*
 * Int identifiers for the kinds of record a custom property definition can target, with exactly
 * the same name-value pairs as eAttachedFileTarget, so a cast through int maps each member to its
 * namesake: (eCustomPropertyDefinitionType)(int)eAttachedFileTarget.CarTyre is CarTyre, 4007. The
 * numbering follows the same scheme, with a base kind, its CollectionItem at plus 10000, and for
 * scoped kinds Event, EventCar, Championship and Car variants at plus 1000 to 4000. Only the
 * member order differs: the four scoped kinds come first and their four collection items after. A
 * change made to one type has to be made to the other for these casts to keep their names.
 */
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// The int underlying type is stated, and every value is assigned by hand, so declaration order
    /// has no effect on numbers; two members sharing a number would become aliases.
    /// </summary>
    public enum eCustomPropertyDefinitionType : int
    {
        /// <summary>
        /// AmbientMeasurement 21 pairs with 10021, and each base below has exactly one such twin.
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
        /// EventCarData is the zero member and so the value of
        /// default(eCustomPropertyDefinitionType).
        /// </summary>
        EventCarData = 0,
        EventCarDataCollectionItem = 10000,
        /// <summary>
        /// Lap 1 is followed by PlannedRun 3; nothing is numbered 2, 14, 15 or 87, so casting those
        /// ints yields values without a name.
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
        Tyre = 7,
        TyreCollectionItem = 10007,
        /// <summary>
        /// The scoped tyre kinds are grouped by role here: EventTyre 1007, EventCarTyre 2007,
        /// ChampionshipTyre 3007 and CarTyre 4007, then their collection items 11007 to 14007, each
        /// the scoped value plus 10000.
        /// </summary>
        EventTyre = 1007,
        EventCarTyre = 2007,
        ChampionshipTyre = 3007,
        CarTyre = 4007,
        EventTyreCollectionItem = 11007,
        EventCarTyreCollectionItem = 12007,
        ChampionshipTyreCollectionItem = 13007,
        CarTyreCollectionItem = 14007,
        /// <summary>
        /// TyreSet 8, like most bases, has no scoped variants, only its pair 8 and 10008.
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
        /// <summary>
        /// TrackSectorDefinition 61 is listed among the 30s; a member's place in the list never
        /// sets its number here.
        /// </summary>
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
        /// BrakeDisc 40, BrakePad 41 and BrakeSet 42 repeat the grouped layout; for example,
        /// CarBrakePad is 4041 and CarBrakePadCollectionItem is 14041.
        /// </summary>
        BrakeDisc = 40,
        BrakeDiscCollectionItem = 10040,
        EventBrakeDisc = 1040,
        EventCarBrakeDisc = 2040,
        ChampionshipBrakeDisc = 3040,
        CarBrakeDisc = 4040,
        EventBrakeDiscCollectionItem = 11040,
        EventCarBrakeDiscCollectionItem = 12040,
        ChampionshipBrakeDiscCollectionItem = 13040,
        CarBrakeDiscCollectionItem = 14040,
        BrakePad = 41,
        BrakePadCollectionItem = 10041,
        EventBrakePad = 1041,
        EventCarBrakePad = 2041,
        ChampionshipBrakePad = 3041,
        CarBrakePad = 4041,
        EventBrakePadCollectionItem = 11041,
        EventCarBrakePadCollectionItem = 12041,
        ChampionshipBrakePadCollectionItem = 13041,
        CarBrakePadCollectionItem = 14041,
        BrakeSet = 42,
        BrakeSetCollectionItem = 10042,
        EventBrakeSet = 1042,
        EventCarBrakeSet = 2042,
        ChampionshipBrakeSet = 3042,
        CarBrakeSet = 4042,
        EventBrakeSetCollectionItem = 11042,
        EventCarBrakeSetCollectionItem = 12042,
        ChampionshipBrakeSetCollectionItem = 13042,
        CarBrakeSetCollectionItem = 14042,
        /// <summary>
        /// User 56 comes before PartItem 44 and TyreWearMeasurement 43, so finding the next free
        /// number means reading the values, not the line order.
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
        LapMarkersTrackConfiguration = 47,
        LapMarkersTrackConfigurationCollectionItem = 10047,
        LapTrackStatusMarker = 57,
        LapTrackStatusMarkerCollectionItem = 10057,
        LapTrackStatusMarkersTrackConfiguration = 48,
        LapTrackStatusMarkersTrackConfigurationCollectionItem = 10048,
        /// <summary>
        /// In both lap marker pairs the session-object kind has the lower number, 49 and 51, and
        /// the event-object kind the higher, 50 and 52, though the list shows the event kind first
        /// for plain markers and second for track status markers.
        /// </summary>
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
        /// IssueListIssue 66 has four scoped kinds grouped like the tyres, plus a fifth, Session at
        /// 5066 with collection item 15066, listed after the group.
        /// </summary>
        IssueListIssue = 66,
        IssueListIssueCollectionItem = 10066,
        EventIssueListIssue = 1066,
        EventCarIssueListIssue = 2066,
        ChampionshipIssueListIssue = 3066,
        CarIssueListIssue = 4066,
        EventIssueListIssueCollectionItem = 11066,
        EventCarIssueListIssueCollectionItem = 12066,
        ChampionshipIssueListIssueCollectionItem = 13066,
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
        /// AssemblyIteration 72 has scoped kinds 1072 to 4072, then collection items 11072 to
        /// 14072.
        /// </summary>
        AssemblyIteration = 72,
        AssemblyIterationCollectionItem = 10072,
        EventAssemblyIteration = 1072,
        EventCarAssemblyIteration = 2072,
        ChampionshipAssemblyIteration = 3072,
        CarAssemblyIteration = 4072,
        EventAssemblyIterationCollectionItem = 11072,
        EventCarAssemblyIterationCollectionItem = 12072,
        ChampionshipAssemblyIterationCollectionItem = 13072,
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
        /// EventCar 79 names a base kind; it only shares the word with the EventCar scope prefix,
        /// which adds 2000 as in EventCarBrakeSet 2042.
        /// </summary>
        EventCar = 79,
        EventCarCollectionItem = 10079,
        EventCarDriver = 80,
        EventCarDriverCollectionItem = 10080,
        /// <summary>
        /// NamedAssembly 81 closes the seven scoped families, whose names also appear as flags of
        /// eAccountCacheType.
        /// </summary>
        NamedAssembly = 81,
        NamedAssemblyCollectionItem = 10081,
        EventNamedAssembly = 1081,
        EventCarNamedAssembly = 2081,
        ChampionshipNamedAssembly = 3081,
        CarNamedAssembly = 4081,
        EventNamedAssemblyCollectionItem = 11081,
        EventCarNamedAssemblyCollectionItem = 12081,
        ChampionshipNamedAssemblyCollectionItem = 13081,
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
        /// <summary>
        /// IssueList 89 through IssueListLinkedIssue 91 are separate bases from IssueListIssue 66,
        /// each with only its plus-10000 twin.
        /// </summary>
        IssueList = 89,
        IssueListCollectionItem = 10089,
        IssueListComponent = 90,
        IssueListComponentCollectionItem = 10090,
        IssueListLinkedIssue = 91,
        IssueListLinkedIssueCollectionItem = 10091,
        /// <summary>
        /// Among the mileage kinds, 92 and 93 are the EventCar predictive and manual kinds and 94
        /// and 95 the Session manual and predictive kinds, so their order swaps between scopes.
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
        /// 96 and 10096 are the highest base and collection-item values; the largest value of all
        /// is SessionIssueListIssueCollectionItem at 15066.
        /// </summary>
        AssemblyIterationHistoryType = 96,
        AssemblyIterationHistoryTypeCollectionItem = 10096,
    }
}
