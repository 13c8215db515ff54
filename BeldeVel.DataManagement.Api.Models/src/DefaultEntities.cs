/*
 * Gives typed views over a generic entity shape in which every value lives in a name-keyed
 * Parameters dictionary and child lists live in Collections. Subclasses add navigation links, such
 * as championship to events, event to cars and sessions, and event car to drivers. They also add
 * read-only properties that pull one named value out of Parameters. Parameters must be set before
 * any of these helpers run, since each one reads it directly.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCarModel : ApiEntityModel
    {
        /// <summary>
        /// Returns the "Number" value through ToString, so a numeric value of 12 reads as "12";
        /// without that key it returns fixed placeholder text instead of null or an exception.
        /// </summary>
        public string Number
        {
            get
            {
                if (Parameters.ContainsKey("Number"))
                    return Parameters["Number"].ToString();
                else
                    return "Number value not available";
            }
        }
    }
    public class ApiChampionshipModel:ApiEntityModel
    {
        public List<ApiEventModel> Events { get; set; }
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

    public class ApiCustomPropertyDefinitionModel : ApiEntityModel
    {
        /// <summary>
        /// Pairs such as ParameterDefinitions and CustomPropertyDescriptions share an element type
        /// but are separate lists, so setting one does not fill the other.
        /// </summary>
        public List<ApiCustomPropertyDescriptionModel> ParameterDefinitions { get; set; }
        public List<ApiCustomPropertyPartDescriptionModel> PartParameterDefinitions { get; set; }
        public List<ApiCustomPropertyAssemblyDescriptionModel> AssemblyParameterDefinitions { get; set; }
        public List<ApiCustomPropertyMathParameterModel> MathParameterDefinitions { get; set; }
        public List<ApiCustomPropertyCollectionModel> CollectionParameterDefinitions { get; set; }
        public List<ApiCustomPropertyAttachedFileModel> CustomPropertyAttachedFiles { get; set; }
        public List<ApiParameterDefinitionGroupingModel> ParameterDefinitionGroupings { get; set; }
        public List<ApiCustomPropertyDescriptionModel> CustomPropertyDescriptions { get; set; }
        public List<ApiCustomPropertyPartDescriptionModel> CustomPropertyPartDescriptions { get; set; }
        public List<ApiCustomPropertyMathParameterModel> CustomPropertyMathParameters { get; set; }
        public List<ApiCustomPropertyAssemblyDescriptionModel> CustomPropertyAssemblyDescriptions { get; set; }
        public List<ApiCustomPropertyCollectionModel> CustomPropertyCollections { get; set; }
        public List<ApiCustomPropertyActionParameterModel> CustomPropertyActionParameters { get; set; }
        public List<ApiCustomPropertyActionTriggerModel> CustomPropertyActionTriggers { get; set; }
    }

    public class ApiEntityModel
    {
        public string Id { get; set; }
        public string DefinitionId { get; set; }
        /// <summary>
        /// Values are untyped, and the typed subclasses and helpers decide how a named value is
        /// read.
        /// </summary>
        public Dictionary<string, object> Parameters { get; set; }
        /// <summary>
        /// Maps a collection name to its items, and each item is itself a full entity model.
        /// </summary>
        public Dictionary<string, List<ApiEntityModel>> Collections { get; set; }
        public List<ApiAttachmentInfoModel> AttachedFiles { get; set; }

        /// <summary>
        /// Looks the name up and casts directly. A missing key throws KeyNotFoundException and a
        /// non-string value throws InvalidCastException, unlike the Name properties, which fall
        /// back to placeholder text.
        /// </summary>
        public string GetStringParameter(string name)
        {
            return (string)Parameters[name];
        }
    }

    public class ApiAttachmentInfoModel
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public Dictionary<string, object> Parameters { get; set; }
    }

    public class ApiEventModel : ApiEntityModel
    {
        public List<ApiEventCarModel> Cars { get; set; }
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
        /// Back-reference to the owning championship, which lists its events in turn, so an event
        /// graph can loop back on itself.
        /// </summary>
        public ApiChampionshipModel Championship { get; set; }
        public List<ApiSessionModel> Sessions { get; set; }
        public List<ApiEventsTyreSpecificationsModel> EventsTyreSpecifications { get; set; }
    }
    public class ApiEventCarModel : ApiEntityModel
    {
        public List<ApiEventCarDriverModel> Drivers { get; set; }
        /// <summary>
        /// Returns null when there is no "Car" parameter; otherwise the stored value must already
        /// be an ApiCarModel instance, or the cast throws.
        /// </summary>
        public ApiCarModel GetApiCarModel()
        {
            if (!Parameters.ContainsKey("Car"))
                return null;

            return (ApiCarModel)Parameters["Car"];
        }
        public ApiEventModel Event { get; set; }
    }
}
