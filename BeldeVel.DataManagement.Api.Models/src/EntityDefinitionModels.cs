/*
 * Typed models for the service's entity kinds, all built on the generic entity shape whose values
 * are held in Parameters. Most kinds come in pairs: a main model, often with a Name read from
 * Parameters, and an empty CollectionItem model that adds nothing but its type. Parts such as
 * assembly iterations, brake discs, pads and sets link to events, event cars, championships and
 * cars through link models. Each link model holds a reference back to the part, and the links are
 * gathered in an Associations object. Parent and child models point at each other, so these graphs
 * can contain cycles.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiAccountOptionsModel: ApiEntityModel {
        /// <summary>
        /// Every Name below does the same lookup: {"Name": "Main"} gives "Main", a value of 7 gives
        /// "7" via ToString, and a missing key gives placeholder text. Keys match with the
        /// dictionary's comparer, so "name" is not found unless the dictionary was built
        /// case-insensitive.
        /// </summary>
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                    return Parameters["Name"].ToString();
                else
                    return "Name value not available";
            }
        }
    }
    /// <summary>
    /// Empty subclass that carries only the base fields; its type alone tells it apart from other
    /// entities.
    /// </summary>
    public class ApiAccountOptionsCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Linked to one event, but the event model has no list pointing back, so this link runs one
    /// way.
    /// </summary>
    public class ApiAmbientMeasurementModel: ApiEntityModel
    {
        public ApiEventModel Event { get; set; }
    }
    public class ApiAmbientMeasurementCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Points back to its assembly iteration, which lists its histories in turn.
    /// </summary>
    public class ApiAssemblyIterationHistoryModel: ApiEntityModel
    {
        public ApiAssemblyIterationModel AssemblyIteration { get; set; }
    }
    public class ApiAssemblyIterationHistoryCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Adds only the placeholder-backed Name and has no links to other models.
    /// </summary>
    public class ApiAssemblyIterationHistoryTypeModel: ApiEntityModel {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                    return Parameters["Name"].ToString();
                else
                    return "Name value not available";
            }
        }
    }
    public class ApiAssemblyIterationHistoryTypeCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Child of an assembly iteration, listed in that iteration's AssemblyIterationMeasurements.
    /// </summary>
    public class ApiAssemblyIterationMeasurementModel: ApiEntityModel
    {
        public ApiAssemblyIterationModel AssemblyIteration { get; set; }
    }
    public class ApiAssemblyIterationMeasurementCollectionItemModel: ApiEntityModel {   }
    public class ApiAssemblyIterationModel: ApiEntityModel {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                    return Parameters["Name"].ToString();
                else
                    return "Name value not available";
            }
        }
        /// <summary>
        /// Each measurement here points back through its AssemblyIteration property, so walking
        /// down and back up returns to this object, and recursive code must track the objects it
        /// has visited.
        /// </summary>
        public List<ApiAssemblyIterationMeasurementModel> AssemblyIterationMeasurements { get; set; }
        /// <summary>
        /// Groups the links to events, event cars, championships and cars in one object, and stays
        /// null until set.
        /// </summary>
        public AssemblyIterationAssociations Associations { get; set; }
        public List<ApiAssemblyIterationHistoryModel> AssemblyIterationHistories { get; set; }
    }
    /// <summary>
    /// Holds one list per scope; the lists are independent and each stays null until assigned.
    /// </summary>
    public class AssemblyIterationAssociations
    {
        public List<ApiEventAssemblyIterationModel> AssociatedEvents { get; set; }
        public List<ApiEventCarAssemblyIterationModel> AssociatedEventCars { get; set; }
        public List<ApiChampionshipAssemblyIterationModel> AssociatedChampionships { get; set; }
        public List<ApiCarAssemblyIterationModel> AssociatedCars { get; set; }
    }
    /// <summary>
    /// Link from an event scope to an assembly iteration, carrying the base entity fields plus a
    /// reference to the iteration.
    /// </summary>
    public class ApiEventAssemblyIterationModel: ApiEntityModel
    {
        public ApiAssemblyIterationModel AssemblyIteration { get; set; }
    }
    public class ApiEventAssemblyIterationCollectionItemModel: ApiEntityModel {   }
    public class ApiEventCarAssemblyIterationModel: ApiEntityModel
    {
        public ApiAssemblyIterationModel AssemblyIteration { get; set; }
    }
    public class ApiEventCarAssemblyIterationCollectionItemModel: ApiEntityModel {   }
    public class ApiChampionshipAssemblyIterationModel: ApiEntityModel
    {
        public ApiAssemblyIterationModel AssemblyIteration { get; set; }
    }
    public class ApiChampionshipAssemblyIterationCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Same link shape as the event, event-car and championship versions above, differing only in
    /// the scope its type stands for.
    /// </summary>
    public class ApiCarAssemblyIterationModel: ApiEntityModel
    {
        public ApiAssemblyIterationModel AssemblyIteration { get; set; }
    }
    public class ApiCarAssemblyIterationCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Placed after the link models, but paired with ApiAssemblyIterationModel like the other
    /// CollectionItem classes.
    /// </summary>
    public class ApiAssemblyIterationCollectionItemModel: ApiEntityModel {   }
    public class ApiAssemblyTypeModel: ApiEntityModel {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                    return Parameters["Name"].ToString();
                else
                    return "Name value not available";
            }
        }
    }
    public class ApiAssemblyTypeCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Brake disc part with a Name, its wear measurements and its scope links, laid out like
    /// assembly iterations.
    /// </summary>
    public class ApiBrakeDiscModel: ApiEntityModel {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                    return Parameters["Name"].ToString();
                else
                    return "Name value not available";
            }
        }
        /// <summary>
        /// Each wear measurement points back through BrakeDisc and down to its own items, giving a
        /// three-level chain of disc, measurement and item.
        /// </summary>
        public List<ApiBrakeDiscWearMeasurementModel> BrakeDiscWearMeasurements { get; set; }
        public BrakeDiscAssociations Associations { get; set; }
    }
    /// <summary>
    /// Uses the same four scopes as AssemblyIterationAssociations, typed for brake disc links.
    /// </summary>
    public class BrakeDiscAssociations
    {
        public List<ApiEventBrakeDiscModel> AssociatedEvents { get; set; }
        public List<ApiEventCarBrakeDiscModel> AssociatedEventCars { get; set; }
        public List<ApiChampionshipBrakeDiscModel> AssociatedChampionships { get; set; }
        public List<ApiCarBrakeDiscModel> AssociatedCars { get; set; }
    }
    public class ApiEventBrakeDiscModel: ApiEntityModel
    {
        public ApiBrakeDiscModel BrakeDisc { get; set; }
    }
    public class ApiEventBrakeDiscCollectionItemModel: ApiEntityModel {   }
    public class ApiEventCarBrakeDiscModel: ApiEntityModel
    {
        public ApiBrakeDiscModel BrakeDisc { get; set; }
    }
    public class ApiEventCarBrakeDiscCollectionItemModel: ApiEntityModel {   }
    public class ApiChampionshipBrakeDiscModel: ApiEntityModel
    {
        public ApiBrakeDiscModel BrakeDisc { get; set; }
    }
    public class ApiChampionshipBrakeDiscCollectionItemModel: ApiEntityModel {   }
    public class ApiCarBrakeDiscModel: ApiEntityModel
    {
        public ApiBrakeDiscModel BrakeDisc { get; set; }
    }
    public class ApiCarBrakeDiscCollectionItemModel: ApiEntityModel {   }
    public class ApiBrakeDiscCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Specification model holding only a Name, with no link to ApiBrakeDiscModel in either
    /// direction.
    /// </summary>
    public class ApiBrakeDiscSpecificationModel: ApiEntityModel {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                    return Parameters["Name"].ToString();
                else
                    return "Name value not available";
            }
        }
    }
    public class ApiBrakeDiscSpecificationCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Not the same as ApiBrakeDiscWearMeasurementCollectionItemModel: this item type carries a
    /// reference to its parent measurement, while the other carries nothing extra.
    /// </summary>
    public class ApiBrakeDiscWearMeasurementItemModel: ApiEntityModel
    {
        public ApiBrakeDiscWearMeasurementModel BrakeDiscWearMeasurement { get; set; }
    }
    /// <summary>
    /// Sits between a disc and its items, with a reference up to the disc and a list down to the
    /// items.
    /// </summary>
    public class ApiBrakeDiscWearMeasurementModel: ApiEntityModel
    {
        public ApiBrakeDiscModel BrakeDisc { get; set; }
        public List<ApiBrakeDiscWearMeasurementItemModel> BrakeDiscWearMeasurementItems { get; set; }
    }
    public class ApiBrakeDiscWearMeasurementCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Mirrors ApiBrakeDiscModel member for member, with pad types in place of disc types.
    /// </summary>
    public class ApiBrakePadModel: ApiEntityModel {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                    return Parameters["Name"].ToString();
                else
                    return "Name value not available";
            }
        }
        public List<ApiBrakePadWearMeasurementModel> BrakePadWearMeasurements { get; set; }
        public BrakePadAssociations Associations { get; set; }
    }
    /// <summary>
    /// Pad version of the four-scope link grouping.
    /// </summary>
    public class BrakePadAssociations
    {
        public List<ApiEventBrakePadModel> AssociatedEvents { get; set; }
        public List<ApiEventCarBrakePadModel> AssociatedEventCars { get; set; }
        public List<ApiChampionshipBrakePadModel> AssociatedChampionships { get; set; }
        public List<ApiCarBrakePadModel> AssociatedCars { get; set; }
    }
    public class ApiEventBrakePadModel: ApiEntityModel
    {
        public ApiBrakePadModel BrakePad { get; set; }
    }
    public class ApiEventBrakePadCollectionItemModel: ApiEntityModel {   }
    public class ApiEventCarBrakePadModel: ApiEntityModel
    {
        public ApiBrakePadModel BrakePad { get; set; }
    }
    public class ApiEventCarBrakePadCollectionItemModel: ApiEntityModel {   }
    public class ApiChampionshipBrakePadModel: ApiEntityModel
    {
        public ApiBrakePadModel BrakePad { get; set; }
    }
    public class ApiChampionshipBrakePadCollectionItemModel: ApiEntityModel {   }
    public class ApiCarBrakePadModel: ApiEntityModel
    {
        public ApiBrakePadModel BrakePad { get; set; }
    }
    public class ApiCarBrakePadCollectionItemModel: ApiEntityModel {   }
    public class ApiBrakePadCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Name-only specification, like the disc specification.
    /// </summary>
    public class ApiBrakePadSpecificationModel: ApiEntityModel {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                    return Parameters["Name"].ToString();
                else
                    return "Name value not available";
            }
        }
    }
    public class ApiBrakePadSpecificationCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Carries a reference to its parent pad measurement, unlike the empty CollectionItem class
    /// that follows.
    /// </summary>
    public class ApiBrakePadWearMeasurementItemModel: ApiEntityModel
    {
        public ApiBrakePadWearMeasurementModel BrakePadWearMeasurement { get; set; }
    }
    /// <summary>
    /// Middle level of the pad, measurement and item chain, with a link up and a list down.
    /// </summary>
    public class ApiBrakePadWearMeasurementModel: ApiEntityModel
    {
        public ApiBrakePadModel BrakePad { get; set; }
        public List<ApiBrakePadWearMeasurementItemModel> BrakePadWearMeasurementItems { get; set; }
    }
    public class ApiBrakePadWearMeasurementCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Brake set with a Name and scope links, but unlike discs and pads it has no wear measurement
    /// list.
    /// </summary>
    public class ApiBrakeSetModel: ApiEntityModel {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                    return Parameters["Name"].ToString();
                else
                    return "Name value not available";
            }
        }
        public BrakeSetAssociations Associations { get; set; }
    }
    /// <summary>
    /// Brake set version of the four-scope link grouping.
    /// </summary>
    public class BrakeSetAssociations
    {
        public List<ApiEventBrakeSetModel> AssociatedEvents { get; set; }
        public List<ApiEventCarBrakeSetModel> AssociatedEventCars { get; set; }
        public List<ApiChampionshipBrakeSetModel> AssociatedChampionships { get; set; }
        public List<ApiCarBrakeSetModel> AssociatedCars { get; set; }
    }
    public class ApiEventBrakeSetModel: ApiEntityModel
    {
        public ApiBrakeSetModel BrakeSet { get; set; }
    }
    public class ApiEventBrakeSetCollectionItemModel: ApiEntityModel {   }
    public class ApiEventCarBrakeSetModel: ApiEntityModel
    {
        public ApiBrakeSetModel BrakeSet { get; set; }
    }
    public class ApiEventCarBrakeSetCollectionItemModel: ApiEntityModel {   }
    public class ApiChampionshipBrakeSetModel: ApiEntityModel
    {
        public ApiBrakeSetModel BrakeSet { get; set; }
    }
    public class ApiChampionshipBrakeSetCollectionItemModel: ApiEntityModel {   }
    public class ApiCarBrakeSetModel: ApiEntityModel
    {
        public ApiBrakeSetModel BrakeSet { get; set; }
    }
    public class ApiCarBrakeSetCollectionItemModel: ApiEntityModel {   }
    public class ApiBrakeSetCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Wear sheet tied to an event, a car and the event-car data, each a separate reference that
    /// may be null.
    /// </summary>
    public class ApiBrakeWearSheetModel: ApiEntityModel {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                    return Parameters["Name"].ToString();
                else
                    return "Name value not available";
            }
        }
        public ApiEventModel Event { get; set; }
        public ApiCarModel Car { get; set; }
        public ApiEventCarDataModel EventCarData { get; set; }
    }
    public class ApiBrakeWearSheetCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Manufacturer with its car models; each ApiCarModelModel points back through CarManufacturer,
    /// forming a two-way link.
    /// </summary>
    public class ApiCarManufacturerModel: ApiEntityModel {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                    return Parameters["Name"].ToString();
                else
                    return "Name value not available";
            }
        }
        public List<ApiCarModelModel> CarModels { get; set; }
    }
    public class ApiCarManufacturerCollectionItemModel: ApiEntityModel {   }
    public class ApiCarCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Car model type with no link to ApiCarModel despite the similar name; it belongs to a
    /// manufacturer.
    /// </summary>
    public class ApiCarModelModel: ApiEntityModel {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                    return Parameters["Name"].ToString();
                else
                    return "Name value not available";
            }
        }
        public ApiCarManufacturerModel CarManufacturer { get; set; }
    }
    public class ApiCarModelCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Name-only model with no links.
    /// </summary>
    public class ApiCategoryModel: ApiEntityModel {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                    return Parameters["Name"].ToString();
                else
                    return "Name value not available";
            }
        }
    }
    public class ApiCategoryCollectionItemModel: ApiEntityModel {   }
    public class ApiChampionshipCollectionItemModel: ApiEntityModel {   }
    /// <summary>
    /// Item inside a change-formatter grouping, with a reference up to that grouping.
    /// </summary>
    public class ApiChangeFormatterGroupingItemModel: ApiEntityModel {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                    return Parameters["Name"].ToString();
                else
                    return "Name value not available";
            }
        }
        /// <summary>
        /// Set to the owning grouping, and stays null for an item built on its own.
        /// </summary>
        public ApiChangeFormatterGroupingModel ChangeFormatterGrouping { get; set; }
    }
    /// <summary>
    /// Holds its items and a reference to a profile; the items point back through
    /// ChangeFormatterGrouping, so the two form a loop.
    /// </summary>
    public class ApiChangeFormatterGroupingModel: ApiEntityModel {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                    return Parameters["Name"].ToString();
                else
                    return "Name value not available";
            }
        }
        public ApiChangeFormatterProfileModel ChangeFormatterProfile { get; set; }
        public List<ApiChangeFormatterGroupingItemModel> ChangeFormatterGroupingItems { get; set; }
    }
    /// <summary>
    /// Mapped grouping item with the same shape as the grouping item, but pointing at the mapped
    /// grouping type.
    /// </summary>
    public class ApiChangeFormatterMappedGroupingItemModel: ApiEntityModel {
        public string Name
        {
            get
            {
                if (Parameters.ContainsKey("Name"))
                    return Parameters["Name"].ToString();
                else
                    return "Name value not available";
            }
        }
        public ApiChangeFormatterMappedGroupingModel ChangeFormatterMappedGrouping { get; set; }
    }
}
