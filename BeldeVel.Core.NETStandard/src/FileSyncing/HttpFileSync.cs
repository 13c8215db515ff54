/*
 * HTTP implementation of AbstractFileSync on WebClient. It reads the manifest as a string from
 * dirInfo.json under the remote root and streams each file straight into a local file.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace BeldeVel.Core.NETStandard.FileSyncing
{
    public class HttpFileSync : AbstractFileSync
    {
        /// <summary>
        /// Takes the remote root first and the local path second, the reverse of the base
        /// constructor.
        /// </summary>
        public HttpFileSync(string remoteRepositoryStartingDirectory, string localRepositoryPath) : base(localRepositoryPath, remoteRepositoryStartingDirectory)
        {
        }

        protected override async Task DownloadFile(string url, string filePath)
        {
            using (WebClient client = new WebClient())
            {
                using (Stream responseStream = await client.OpenReadTaskAsync(url))
                using (Stream outFile = File.Create(filePath))
                {
                    await responseStream.CopyToAsync(outFile);
                    outFile.Close();
                }
            }
        }

        protected override async Task<string> GetDirInfoJsonString()
        {
            using (var client = new WebClient())
            {
                // TrimEnd removes every trailing slash, so exactly one '/' separates the root from
                // the manifest name.
                return await client.DownloadStringTaskAsync(_remoteRepositoryStartingDirectory.TrimEnd('/') + "/" + "dirInfo.json");
            }
        }
    }
}
