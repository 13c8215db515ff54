/*
 * Math channel models: constants, flat model expressions and channels. Each is filed under a data
 * analysis folder and reads its Name from the inherited Parameters, falling back to fixed text
 * when the key is absent.
 */
using NodaTime;
using BeldeVel.Domain;

namespace BeldeVel.DataManagement.Api.Models
{
    public class ApiMathChannelConstantModel : ApiEntityModel
    {
        #region Additional Properties

        public string Name
        {
            get
            {
                // Looks up "Name" on every read and returns its text, or "Name value not
                // available" when Parameters lacks that key.
                var name = Parameters.ContainsKey("Name")
                              ? Parameters["Name"].ToString()
                              : "Name value not available";

                return name;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The same folder reference appears on all three classes, so any of them can be placed in
        /// the same folder tree.
        /// </summary>
        public ApiDataAnalysisFolderModel DataAnalysisFolder { get; set; }

        #endregion
    }

    public class ApiMathChannelFlatModelExpressionModel : ApiEntityModel
    {
        #region Additional Properties

        public string Name
        {
            get
            {
                var name = Parameters.ContainsKey("Name")
                              ? Parameters["Name"].ToString()
                              : "Name value not available";

                return name;
            }
        }

        #endregion

        #region Properties

        public ApiDataAnalysisFolderModel DataAnalysisFolder { get; set; }

        #endregion
    }

    public class ApiMathChannelModel : ApiEntityModel
    {
        #region Additional Properties

        public string Name
        {
            get
            {
                var name = Parameters.ContainsKey("Name")
                              ? Parameters["Name"].ToString()
                              : "Name value not available";

                return name;
            }
        }

        #endregion

        #region Properties

        public ApiDataAnalysisFolderModel DataAnalysisFolder { get; set; }

        #endregion
    }
}
