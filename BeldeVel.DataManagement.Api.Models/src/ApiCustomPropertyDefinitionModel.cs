/*
 * Custom property definition entity made of twelve nullable lists covering parameter descriptions,
 * part, assembly, math and collection parameters, attached-file properties and parameter
 * groupings.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiCustomPropertyDefinitionModel : ApiEntityModel
    {
        /// <summary>
        /// These five lists share element types with five CustomProperty lists below (for example,
        /// ParameterDefinitions with CustomPropertyDescriptions); they are separate properties, and
        /// nothing here keeps them in step.
        /// </summary>
        public List<ApiCustomPropertyDescriptionModel>? ParameterDefinitions { get; set; }
        public List<ApiCustomPropertyPartDescriptionModel>? PartParameterDefinitions { get; set; }
        public List<ApiCustomPropertyAssemblyDescriptionModel>? AssemblyParameterDefinitions { get; set; }
        public List<ApiCustomPropertyMathParameterModel>? MathParameterDefinitions { get; set; }
        public List<ApiCustomPropertyCollectionModel>? CollectionParameterDefinitions { get; set; }
        /// <summary>
        /// This list and ParameterDefinitionGroupings have no matching pair among the other lists.
        /// </summary>
        public List<ApiCustomPropertyAttachedFileModel>? CustomPropertyAttachedFiles { get; set; }
        public List<ApiParameterDefinitionGroupingModel>? ParameterDefinitionGroupings { get; set; }
        public List<ApiCustomPropertyDescriptionModel>? CustomPropertyDescriptions { get; set; }
        public List<ApiCustomPropertyPartDescriptionModel>? CustomPropertyPartDescriptions { get; set; }
        public List<ApiCustomPropertyMathParameterModel>? CustomPropertyMathParameters { get; set; }
        public List<ApiCustomPropertyAssemblyDescriptionModel>? CustomPropertyAssemblyDescriptions { get; set; }
        public List<ApiCustomPropertyCollectionModel>? CustomPropertyCollections { get; set; }
    }
}
