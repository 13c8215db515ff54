/*
 * Entity model whose Name is looked up in the inherited Parameters map on every read, plus a
 * settable data analysis folder reference.
 */
namespace BeldeVel.DataManagement.Api.Models
{
    /* Generated File */
    public class ApiMathChannelFlatModelExpressionModel : ApiEntityModel
    {
        public string Name
        {
            get
            {
                // Checking the key first means a missing "Name" returns a fixed message instead of
                // reaching the indexer.
                if (Parameters.ContainsKey("Name"))
                {
                    return Parameters["Name"].ToString();
                }
                else return "Name value not available";
            }
        }
        public ApiDataAnalysisFolderModel DataAnalysisFolder { get; set; }
    }
}
