/*
 * Implements the sync base class's two download hooks against one S3 bucket. One hook fetches the
 * directory index JSON stored under the remote starting directory, and the other streams a single
 * object into a local file. A single client is built in the constructor from the access key,
 * secret key and region, and both methods use it for every request.
 */
using System.Diagnostics;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using BeldeVel.Core.NETStandard.Logging;
using NLog;

namespace BeldeVel.Core.NETStandard.FileSyncing;

public class S3FileSync
    : AbstractFileSync
{
    private static readonly ExtendedLogger _logger = LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();

    private readonly string _bucketName;
    private readonly string _accessKey;
    private readonly string _secretKey;
    private readonly RegionEndpoint _endpoint;
    private readonly AmazonS3Client _client;

    public S3FileSync(
        string localRepositoryPath,
        string remoteRepositoryStartingDirectory,
        string accessKey,
        string secretKey,
        string bucketName,
        RegionEndpoint endpoint
    )
        : base(localRepositoryPath, remoteRepositoryStartingDirectory)
    {
        _accessKey = accessKey;
        _secretKey = secretKey;
        _bucketName = bucketName;
        _endpoint = endpoint;

        AWSCredentials awsCredentials = new BasicAWSCredentials(_accessKey, _secretKey);
        _client = new AmazonS3Client(awsCredentials, _endpoint);
    }

    /// <summary>
    /// The url is used as the object key inside the configured bucket, and the body is written to
    /// filePath, which File.Create creates or truncates. The stopwatch only feeds the closing debug
    /// log.
    /// </summary>
    protected override async Task DownloadFile(string url, string filePath)
    {
        var stopWatch = Stopwatch.StartNew();

        _logger.DebugExt("{0C1AD297-6295-462A-BB4A-BFE98D8BD603}", $"Starting to download {url}.");

        var getObjectRequest = new GetObjectRequest
        {
            BucketName = _bucketName,
            Key = url,
        };

        // The local file is opened only after GetObjectAsync returns, so a missing key or a
        // network failure throws before any file is created. The response stays open until the
        // copy finishes.
        using (var response = await _client.GetObjectAsync(getObjectRequest))
        {
            using var responseStream = response.ResponseStream;
            using FileStream outFile = File.Create(filePath);
            await responseStream.CopyToAsync(outFile);
            outFile.Close();
        }

        _logger.DebugExt(
            "{58838BCE-FCC8-46EF-8E0D-AB4E5F14D89E}",
            $"Finished downloading {url} in {stopWatch.Elapsed.TotalSeconds} seconds"
        );
    }

    protected override async Task<string> GetDirInfoJsonString()
    {
        // The index always has the same name under the starting directory, so a starting directory
        // of "repo" reads the key "repo/dirInfo.json". The title and content type are only
        // printed, and the caller gets the whole body as one string.
        var getObjectRequest = new GetObjectRequest
        {
            BucketName = _bucketName,
            Key = _remoteRepositoryStartingDirectory + "/dirInfo.json",
        };

        using GetObjectResponse? response = await _client.GetObjectAsync(getObjectRequest);

        using Stream responseStream = response.ResponseStream;
        using var reader = new StreamReader(responseStream);
        var title = response.Metadata["x-amz-meta-title"];
        var contentType = response.Headers["Content-Type"];

        Console.WriteLine("Object metadata, Title: " + title);
        Console.WriteLine("Content type: " + contentType);

        return reader.ReadToEnd();
    }
}
