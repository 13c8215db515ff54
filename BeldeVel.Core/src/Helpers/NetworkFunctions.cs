/*
 * Checks whether URLs answer and moves files over HTTP, either unchanged or LZ4-compressed on the
 * fly. Reachability checks share one HttpClient, which the static constructor sets up, while each
 * transfer gets a new WebClient subclass that adds the caller's headers and a long request
 * timeout. Compressed transfers open the raw request or response stream. Inside the completion
 * handler they encode or decode it and raise WebClient's progress and completion events
 * themselves. Every event-based transfer also subscribes a handler that disposes the client when
 * it finishes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BeldeVel.Core.Logging;
using K4os.Compression.LZ4.Streams;
using NLog;

namespace BeldeVel.Core.Helpers;

public static class NetworkFunctions
{
    private static readonly ExtendedLogger _logger = LogManager.LogFactory.GetCurrentClassLogger<ExtendedLogger>();

    public static HttpClient GlobalHttpClient { get; }

    static NetworkFunctions()
    {
        GlobalHttpClient = new HttpClient(
#if NET
            new SocketsHttpHandler
            {
                PooledConnectionLifetime = TimeSpan.FromMinutes(2),
            });
#else
            new HttpClientHandler());
#endif

        GlobalHttpClient.Timeout = new TimeSpan(0, 1, 0);
        GlobalHttpClient.DefaultRequestHeaders.Add("accept", "*/*");
    }

    /// <summary>
    /// Blocking check: any failure gives false after a Trace entry, including a non-success status
    /// (GetStringAsync throws for it) and the one-minute timeout. The request runs on the thread
    /// pool through Task.Run, so waiting on it here never needs the caller's synchronization
    /// context.
    /// </summary>
    public static bool IsURLReachable(string aURL)
    {
        try
        {
            Task.Run(async () =>
                await GlobalHttpClient.GetStringAsync(aURL)).GetAwaiter().GetResult();
            return true;
        }
        catch (Exception exception)
        {
            _logger.Trace(exception, "{D3D5E914-6A07-4FEA-AF8B-01A448F04293}", "URL not reachable: {AUrl}", aURL);
            return false;
        }
    }

    public static async Task<bool> IsURLReachableAsync(string aURL)
    {
        return await IsURLReachableAsync(aURL, null);
    }

    /// <summary>
    /// Validation sits outside the try, so an out-of-range timeout throws instead of returning
    /// false. With a timeout, the token cancels the GET after that many seconds and the
    /// cancellation is caught like any other failure, and EnsureSuccessStatusCode makes 4xx and 5xx
    /// fail too. Without one, the client's one-minute timeout applies.
    /// </summary>
    public static async Task<bool> IsURLReachableAsync(string aURL, int? timeoutSeconds)
    {
        ValidateTimeoutInput(timeoutSeconds);

        try
        {
            if(timeoutSeconds is not null)
            {
                using var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds.Value));
                using var response = await GlobalHttpClient.GetAsync(aURL, tokenSource.Token);
                response.EnsureSuccessStatusCode();
            }
            else
            {
                await GlobalHttpClient.GetStringAsync(aURL);
            }
            return true;
        }
        catch (Exception exception)
        {
            _logger.Trace(exception, "{DB51AB12-1C44-4192-AF69-1A3E9ED8FA09}", "URL not reachable: {AUrl}, timeout: {TimeoutSeconds}", aURL, timeoutSeconds);
            return false;
        }
    }

    /// <summary>
    /// Null passes. Otherwise the value must lie between 1 and the shared client's Timeout of 60
    /// seconds: 60 passes, while 61 and 0 throw, since the client would time out before a longer
    /// token fired.
    /// </summary>
    private static void ValidateTimeoutInput(int? timeoutSeconds)
    {
        if (!timeoutSeconds.HasValue)
        {
            return;
        }
        if (timeoutSeconds <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(timeoutSeconds), timeoutSeconds, $"The parameter {nameof(timeoutSeconds)} must be larger than 0.");
        }
        if(timeoutSeconds > GlobalHttpClient.Timeout.TotalSeconds)
        {
            throw new ArgumentOutOfRangeException(nameof(timeoutSeconds), timeoutSeconds, $"The parameter {nameof(timeoutSeconds)} must be smaller than the timeout of the global http-client instance (which is {GlobalHttpClient.Timeout.TotalSeconds}s).");
        }
    }

    /// <summary>
    /// Returns at once with the running client. The caller's completion handler is subscribed
    /// before HandleTransferCompleted and runs first, so it sees the client before disposal but
    /// must not use it afterwards. Requests keep PatientWebClient's 20-minute default timeout.
    /// </summary>
    public static WebClient DownloadFileWithProgress(
        string aURL,
        string aTargetFile,
        DownloadProgressChangedEventHandler aHandleProgressChanged,
        AsyncCompletedEventHandler aHandleDownloadFinished,
        List<KeyValuePair<string, string>>? headers = null)
    {
        var client = new PatientWebClient(headers);
        client.DownloadProgressChanged += aHandleProgressChanged;
        client.DownloadFileCompleted += aHandleDownloadFinished;
        client.DownloadFileCompleted += HandleTransferCompleted;
        client.DownloadFileAsync(new Uri(aURL), aTargetFile);
        return client;
    }

    public static WebClient DownloadFileWithProgressAndCompression(
        string aURL,
        string aTargetFile,
        DownloadProgressChangedEventHandler aHandleProgressChanged,
        AsyncCompletedEventHandler aHandleDownloadFinished,
        List<KeyValuePair<string, string>>? headers = null)
    {
        var client = new PatientWebClientWithStreams(new Uri(aURL), aTargetFile, headers);
        client.DownloadProgressChanged += aHandleProgressChanged;
        client.DownloadFileCompleted += aHandleDownloadFinished;
        client.DownloadFileCompleted += HandleTransferCompleted;
        client.StartDownload();
        return client;
    }

    /// <summary>
    /// Passes a 5-minute timeout, 300,000 ms per request, instead of the 20-minute default.
    /// </summary>
    public static WebClient UploadFileWithProgress(
        string targetUrl,
        string sourceFile,
        UploadProgressChangedEventHandler handleUploadProgressChanged,
        UploadFileCompletedEventHandler handleUploadFinished,
        List<KeyValuePair<string, string>>? headers = null)
    {
        var client = new PatientWebClient(headers, 5);
        client.UploadProgressChanged += handleUploadProgressChanged;
        client.UploadFileCompleted += handleUploadFinished;
        client.UploadFileCompleted += HandleTransferCompleted;
        client.UploadFileAsync(new Uri(targetUrl), "PUT", sourceFile);
        return client;
    }

    public static WebClient UploadFileWithProgressAndCompression(
        string targetUrl,
        string sourceFile,
        UploadProgressChangedEventHandler handleUploadProgressChanged,
        UploadFileCompletedEventHandler handleUploadFinished,
        List<KeyValuePair<string, string>>? headers = null)
    {
        var client = new PatientWebClientWithStreams(new Uri(targetUrl), sourceFile, headers, 5);
        client.UploadProgressChanged += handleUploadProgressChanged;
        client.UploadFileCompleted += handleUploadFinished;
        client.UploadFileCompleted += HandleTransferCompleted;
        client.StartUpload();
        return client;
    }

    /// <summary>
    /// Awaitable form with no events and the 20-minute default timeout. Failures while writing the
    /// compressed data return false, while failures opening the request or the source file
    /// propagate as exceptions.
    /// </summary>
    public static async Task<bool> UploadFileWithProgressAndCompressionAsync(
        this string targetUrl,
        string sourceFile,
        List<KeyValuePair<string, string>>? headers = null)
    {
        using var client = new PatientWebClientWithStreams(new Uri(targetUrl), headers);
        return await client.StartUploadAsync(sourceFile);
    }

    /// <summary>
    /// Fits both download and upload events because UploadFileCompletedEventArgs derives from
    /// AsyncCompletedEventArgs; it is always subscribed last, so it runs after the caller's
    /// handler.
    /// </summary>
    private static void HandleTransferCompleted(object sender, AsyncCompletedEventArgs e)
    {
        ((WebClient)sender).Dispose();
    }

    private class PatientWebClient : WebClient
    {
        private readonly List<KeyValuePair<string, string>> _headers = [];
        private readonly int _timeoutMinutes = 20;

        public PatientWebClient() { }

        public PatientWebClient(IEnumerable<KeyValuePair<string, string>>? headers)
        {
            if (headers != null) _headers.AddRange(headers);
        }

        public PatientWebClient(IEnumerable<KeyValuePair<string, string>>? headers, int timeoutMinutes)
        {
            _timeoutMinutes = timeoutMinutes;

            if (headers != null)
            {
                _headers.AddRange(headers);
            }
        }

        /// <summary>
        /// Adds the stored headers to every request WebClient creates and converts minutes to
        /// milliseconds, e.g. 20 gives 20 * 60 * 1000 = 1,200,000.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri uri)
        {
            var request = base.GetWebRequest(uri);

            foreach (var kvp in _headers)
            {
                // .NET Framework refuses User-Agent in Headers: it must go through the property.
                if (kvp.Key == "User-Agent" && request is HttpWebRequest http) http.UserAgent = kvp.Value;
                else request.Headers.Add(kvp.Key, kvp.Value);
            }

            request.Timeout = _timeoutMinutes * 60 * 1000;

            return request;
        }
    }

    /// <summary>
    /// _targetFile is the local file: the destination for StartDownload and the source for
    /// StartUpload; StartUploadAsync takes its file as an argument and leaves the field null.
    /// </summary>
    private class PatientWebClientWithStreams : PatientWebClient
    {
        private readonly Uri _address;
        private readonly string? _targetFile;

        public PatientWebClientWithStreams(Uri address)
        {
            _address = address;
        }

        public PatientWebClientWithStreams(Uri address, string targetFile)
        {
            _address = address;
            _targetFile = targetFile;
        }

        public PatientWebClientWithStreams(Uri address, IEnumerable<KeyValuePair<string, string>>? headers)
            : base(headers)
        {
            _address = address;
        }

        public PatientWebClientWithStreams(Uri address, string targetFile, IEnumerable<KeyValuePair<string, string>>? headers)
            : base(headers)
        {
            _address = address;
            _targetFile = targetFile;
        }

        public PatientWebClientWithStreams(Uri address, string targetFile, IEnumerable<KeyValuePair<string, string>>? headers, int timeoutMinutes)
            : base(headers, timeoutMinutes)
        {
            _address = address;
            _targetFile = targetFile;
        }

        public void StartDownload()
        {
            OpenReadCompleted += PatientWebClientWithStreams_OpenReadCompleted;
            OpenReadAsync(_address);
        }

        public void StartUpload()
        {
            OpenWriteCompleted += PatientWebClientWithStreams_OpenWriteCompleted;
            OpenWriteAsync(_address, "PUT");
        }

        public async Task<bool> StartUploadAsync(string filePath)
        {
#if NET
            await using var sourceStream = File.OpenRead(filePath);
#else
            using var sourceStream = File.OpenRead(filePath);
#endif
            var networkStream = await OpenWriteTaskAsync(_address, "PUT");

            return WriteToNetworkStream(networkStream, sourceStream, false, false);
        }

        /// <summary>
        /// Compresses sourceStream into networkStream through an LZ4 encoder, in chunks of a
        /// twentieth of the source length but at least 1 byte, so a 1,000,000-byte file uses a
        /// 50,000-byte buffer. The loop stops after the first read that returns 0, so an empty file
        /// makes one empty write. Disposing the encoder finishes the compressed output, and
        /// throwException chooses between rethrowing and returning false.
        /// </summary>
        private bool WriteToNetworkStream(Stream networkStream, Stream sourceStream, bool reportProgress, bool throwException)
        {
            try
            {
                using (var output = LZ4Stream.Encode(networkStream))
                {
                    var totalLength = sourceStream.Length;
                    var bufferLength = (int)Math.Max(Math.Min((totalLength / 10) / 2, int.MaxValue), 1);
                    var buffer = new byte[bufferLength];
                    var bytesRead = 0;
                    var totalRead = 0L;

                    do
                    {
                        bytesRead = sourceStream.Read(buffer, 0, bufferLength);
                        output.Write(buffer, 0, bytesRead);

                        if (reportProgress)
                        {
                            totalRead += bytesRead;
                            var progress = (int)((totalRead / (double)totalLength) * 100);

                            // Built through its non-public constructor by reflection. Only the
                            // percentage is set, while the token is null and the byte counts are
                            // 0, so handlers should read ProgressPercentage alone.
                            var progressArg = (UploadProgressChangedEventArgs)typeof(UploadProgressChangedEventArgs).GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new Type[] { typeof(int), typeof(object), typeof(long), typeof(long), typeof(long), typeof(long) }, null)
                                .Invoke(new object[] { progress, null, 0, 0, 0, 0 });

                            OnUploadProgressChanged(progressArg);
                        }
                    }
                    while (bytesRead > 0);
                }

                return true;
            }
            catch (Exception)
            {
                if (throwException)
                {
                    throw;
                }
                return false;
            }
        }

        /// <summary>
        /// On error or cancellation, the upload completion is raised with that error and flag, and
        /// nothing is sent. Otherwise the whole file is compressed inside this handler with
        /// throwException true, so a failure lands in the catch and becomes the completion's Error.
        /// Every path ends by raising UploadFileCompleted, which also disposes the client.
        /// </summary>
        private void PatientWebClientWithStreams_OpenWriteCompleted(object sender, OpenWriteCompletedEventArgs e)
        {
            try
            {
                if (e.Cancelled || e.Error != null)
                {
                    var completedArgs = (UploadFileCompletedEventArgs)typeof(UploadFileCompletedEventArgs).GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new Type[] { typeof(byte[]), typeof(Exception), typeof(bool), typeof(object) }, null)
                                .Invoke(new object[] { null, e.Error, e.Cancelled, e.UserState });

                    OnUploadFileCompleted(completedArgs);

                    return;
                }

                using (var sourceStream = File.OpenRead(_targetFile))
                {
                    WriteToNetworkStream(e.Result, sourceStream, true, true);
                }

                OnUploadFileCompleted(GetUploadFileCompletedEventArgs(null, e.UserState));
            }
            catch (Exception ex)
            {
                OnUploadFileCompleted(GetUploadFileCompletedEventArgs(ex, e.UserState));
            }
        }

        private UploadFileCompletedEventArgs GetUploadFileCompletedEventArgs(Exception error, object userState)
        {
            return (UploadFileCompletedEventArgs)typeof(UploadFileCompletedEventArgs).GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new Type[] { typeof(byte[]), typeof(Exception), typeof(bool), typeof(object) }, null)
                .Invoke(new object[] { null, error, false, userState });
        }

        /// <summary>
        /// Takes the server's Content-Length, the compressed size, as both the basis of the buffer
        /// size and the progress total; without a usable header, as in a chunked reply, the buffer is
        /// one memory page and the progress stays 0. The target file is created or overwritten
        /// before decoding starts.
        /// Each chunk's decoded byte count divided by 1.666 is added to the count. With
        /// Content-Length 600,000 the buffer is 30,000 bytes and a full chunk adds 18,007, about 3
        /// percent, and the result is capped at 100.
        /// </summary>
        private void PatientWebClientWithStreams_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            try
            {
                if (e.Cancelled || e.Error != null)
                {
                    OnDownloadFileCompleted(new AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));

                    return;
                }

                long.TryParse(ResponseHeaders["Content-Length"], out var totalLength);

                var bufferLength = totalLength > 0 ? (int)Math.Max(Math.Min((totalLength / 10) / 2, int.MaxValue), 1) : Environment.SystemPageSize;

                var buffer = new byte[bufferLength];

                var totalReadBytes = 0L;

                using (var fs = File.Create(_targetFile))
                {
                    using (var input = LZ4Stream.Decode(e.Result))
                    {
                        int bytesRead;

                        do
                        {
                            bytesRead = input.Read(buffer, 0, bufferLength);
                            fs.Write(buffer, 0, bytesRead);

                            totalReadBytes += (int)(bytesRead / 1.666);

                            var progress = totalLength > 0 ? Math.Min((int)((totalReadBytes / (double)totalLength) * 100), 100) : 0;

                            var progressArg = (DownloadProgressChangedEventArgs)typeof(DownloadProgressChangedEventArgs).GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new Type[] { typeof(int), typeof(object), typeof(long), typeof(long) }, null)
                                .Invoke(new object[] { progress, null, 0, 0 });

                            OnDownloadProgressChanged(progressArg);
                        }
                        while (bytesRead > 0);
                    }
                }

                OnDownloadFileCompleted(new AsyncCompletedEventArgs(null, false, e.UserState));
            }
            catch (Exception ex)
            {
                OnDownloadFileCompleted(new AsyncCompletedEventArgs(ex, false, e.UserState));
            }
        }
    }
}
