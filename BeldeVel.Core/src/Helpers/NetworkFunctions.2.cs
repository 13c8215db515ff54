/*
 * Checks whether a URL answers and moves files over HTTP, either unchanged through WebClient's own
 * file transfer or LZ4-compressed on the fly. Reachability checks share one static HttpClient
 * built by the static constructor, and its one-minute Timeout is the upper bound that
 * ValidateTimeoutInput puts on per-call timeouts. Each transfer creates a new PatientWebClient,
 * which adds the caller's headers and a long per-request timeout to every request it makes.
 * Compressed transfers open the raw request or response stream, then encode or decode it inside
 * the open-completed handler and raise WebClient's progress and completion events themselves. The
 * event-based methods subscribe HandleTransferCompleted last, so each client disposes itself once
 * its transfer ends.
 */
using K4os.Compression.LZ4.Streams;
using System;
using System.Threading.Tasks;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;

namespace BeldeVel.Core.Helpers
{
    public static class NetworkFunctions
    {
        /// <summary>
        /// Created once by the static constructor and shared by every reachability check; nothing
        /// here replaces or disposes it.
        /// </summary>
        private static HttpClient _httpClient;
        public static HttpClient GlobalHttpClient
        {
            get
            {
                return _httpClient;
            }
        }

        #region static constructor
        static NetworkFunctions()
        {
            // Pooled connections are retired after two minutes, so the long-lived shared client
            // opens fresh connections from time to time and picks up changed DNS entries.
            var socketsHandler = new SocketsHttpHandler()
            {
                PooledConnectionLifetime = TimeSpan.FromMinutes(2)
            };
            _httpClient = new HttpClient(socketsHandler);
            // One minute. Requests without their own token fail after this, and it caps the
            // timeoutSeconds that ValidateTimeoutInput accepts.
            _httpClient.Timeout = new TimeSpan(0, 1, 0);
            _httpClient.DefaultRequestHeaders.Add("accept", "*/*");
        }
        #endregion

        #region check URL is reachable

        /// <summary>
        /// Returns true if URL is reachable.  Returns false if would throw exception
        /// </summary>
        /// <param name="aURL"></param>
        /// <returns></returns>
        public static bool IsURLReachable(string aURL)
        {
            try
            {
                // The request runs on the thread pool, so its continuations do not need the
                // caller's synchronization context, and blocking here with Wait cannot deadlock on
                // it. Any failure arrives wrapped in an AggregateException and becomes false
                // below. This includes a non-success status, which GetStringAsync turns into an
                // exception.
                Task.Run(async () => await _httpClient.GetStringAsync(aURL)).Wait();
                return true;
            }
            catch (Exception ex) { return false; }
        }

        /// <summary>
        /// Returns true if URL is reachable.  Returns false if would throw exception
        /// </summary>
        /// <param name="aURL"></param>
        /// <returns></returns>
        public static async Task<bool> IsURLReachableAsync(string aURL)
        {
            // Passing null keeps the shared client's one-minute timeout.
            return await IsURLReachableAsync(aURL, null);
        }

        /// <summary>
        /// Returns true if URL is reachable.  Returns false if would throw exception
        /// </summary>
        /// <param name="aURL"></param>
        /// <returns></returns>
        public static async Task<bool> IsURLReachableAsync(string aURL, int? timeoutSeconds)
        {
            // This runs outside the try, so a bad timeout throws to the caller instead of being
            // swallowed as false.
            ValidateTimeoutInput(timeoutSeconds);
            try
            {
                if (timeoutSeconds is not null)
                {
                    // The token fires after timeoutSeconds, and the resulting cancellation
                    // exception is caught below and reported as unreachable.
                    using var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds.Value));
                    using var response = await _httpClient.GetAsync(aURL, tokenSource.Token);
                    // GetAsync returns normally for 4xx and 5xx replies, so this call is what
                    // makes them count as unreachable.
                    response.EnsureSuccessStatusCode();
                }
                else
                {
                    // GetStringAsync throws on a non-success status itself, so no separate status
                    // check is needed.
                    await _httpClient.GetStringAsync(aURL);
                }
                return true;
            }
            catch (Exception ex) { return false; }
        }

        /// <summary>
        /// Null means no per-call timeout and passes. Otherwise, with the 60-second client timeout,
        /// values 1 through 60 pass, while 0, negatives and 61 throw.
        /// </summary>
        private static void ValidateTimeoutInput(int? timeoutSeconds)
        {
            if (timeoutSeconds is null)
            {
                return;
            }
            if (timeoutSeconds is <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(timeoutSeconds), timeoutSeconds, $"The parameter {nameof(timeoutSeconds)} must be larger than 0.");
            }
            // A token longer than the client's Timeout could never fire first, so such values are
            // refused.
            if (timeoutSeconds > _httpClient.Timeout.TotalSeconds)
            {
                throw new ArgumentOutOfRangeException(nameof(timeoutSeconds), timeoutSeconds, $"The parameter {nameof(timeoutSeconds)} must be smaller than the timeout of the global http-client instance (which is {_httpClient.Timeout.TotalSeconds}s).");
            }
        }
        #endregion
        #region file download

        /// <summary>
        /// Returns at once with the running client, and its requests keep the 20-minute default
        /// timeout.
        /// </summary>
        public static WebClient DownloadFileWithProgress(string aURL, string aTargetFile, DownloadProgressChangedEventHandler aHandleProgressChanged, AsyncCompletedEventHandler aHandleDownloadFinished, List<KeyValuePair<string, string>> headers = null)
        {
            var webClient = new PatientWebClient(headers);
            webClient.DownloadProgressChanged += aHandleProgressChanged;
            webClient.DownloadFileCompleted += aHandleDownloadFinished;
            // Subscribed after the caller's handler, so the caller's handler runs first and sees
            // the client before it is disposed.
            webClient.DownloadFileCompleted += HandleTransferCompleted;
            webClient.DownloadFileAsync(new Uri(aURL), aTargetFile);
            return webClient;
        }

        public static WebClient DownloadFileWithProgressAndCompression(string aURL, string aTargetFile, DownloadProgressChangedEventHandler aHandleProgressChanged, AsyncCompletedEventHandler aHandleDownloadFinished, List<KeyValuePair<string, string>> headers = null)
        {
            // Nothing is requested until StartDownload, which subscribes the decoding handler and
            // opens the response stream.
            var webClient = new PatientWebClientWithStreams(new Uri(aURL), aTargetFile, headers);
            webClient.DownloadProgressChanged += aHandleProgressChanged;
            webClient.DownloadFileCompleted += aHandleDownloadFinished;
            webClient.DownloadFileCompleted += HandleTransferCompleted;
            webClient.StartDownload();
            return webClient;
        }

        /// <summary>
        /// Uploads a file to the specified URL using an HTTP PUT (overrides the WebClient.UploadFileAsync method which uses our POST)
        /// </summary>
        /// <param name="targetUrl">Full target URL of the storage or service endpoint we want to PUT to</param>
        /// <param name="sourceFile">Disk path to the source file we want to upload (from us/to service)</param>
        /// <param name="handleUploadProgressChanged">Event Handler for progress of upload process</param>
        /// <param name="handleUploadFinished">Event handler for completion of upload process</param>
        public static WebClient UploadFileWithProgress(
            string targetUrl,
            string sourceFile,
            UploadProgressChangedEventHandler handleUploadProgressChanged,
            UploadFileCompletedEventHandler handleUploadFinished,
            List<KeyValuePair<string, string>> headers = null)
        {
            // GetWebRequest turns five minutes into 300,000 ms per request.
            var webClient = new PatientWebClient(headers, timeoutMinutes: 5);
            webClient.UploadProgressChanged += handleUploadProgressChanged;
            webClient.UploadFileCompleted += handleUploadFinished;
            webClient.UploadFileCompleted += HandleTransferCompleted;
            // WebClient's own file upload, with the method set to PUT.
            webClient.UploadFileAsync(new Uri(targetUrl), "PUT", sourceFile);
            return webClient;
        }

        public static WebClient UploadFileWithProgressAndCompression(
            string targetUrl,
            string sourceFile,
            UploadProgressChangedEventHandler handleUploadProgressChanged,
            UploadFileCompletedEventHandler handleUploadFinished,
            List<KeyValuePair<string, string>> headers = null)
        {
            // Here _targetFile holds the source file that the open-write handler later reads.
            var webClient = new PatientWebClientWithStreams(new Uri(targetUrl), sourceFile, headers, timeoutMinutes: 5);
            webClient.UploadProgressChanged += handleUploadProgressChanged;
            webClient.UploadFileCompleted += handleUploadFinished;
            webClient.UploadFileCompleted += HandleTransferCompleted;
            webClient.StartUpload();
            return webClient;
        }

        /// <summary>
        /// Has no events and keeps the 20-minute default timeout. Failures while compressing return
        /// false, while failures opening the source file or the request stream propagate as
        /// exceptions.
        /// </summary>
        public static async Task<bool> UploadFileWithProgressAndCompressionAsync(
            string targetUrl,
            string sourceFile,
            List<KeyValuePair<string, string>> headers = null)
        {
            // Disposed when the method returns, after StartUploadAsync has finished writing.
            using var webClient = new PatientWebClientWithStreams(new Uri(targetUrl), headers);
            return await webClient.StartUploadAsync(sourceFile);
        }
        #endregion

        #region private helpers for progress handling
        //as soon as a file transfer is finished the WebClient object is not required anymore and can be disposed
        private static void HandleTransferCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
        }
        #endregion

        #region helper to set headers on webclient

        /// <summary>
        /// The timeout is 20 minutes unless the two-argument constructor sets another.
        /// </summary>
        private class PatientWebClient : WebClient
        {
            /// <summary>
            /// Filled by copying the caller's pairs at construction, so later changes to the
            /// caller's list do not reach the requests.
            /// </summary>
            private List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
            private readonly int _timeoutMinutes = 20;

            public PatientWebClient() : base()
            {
            }

            public PatientWebClient(IEnumerable<KeyValuePair<string, string>> headers) : base()
            {
                if (headers is not null)
                {
                    _headers.AddRange(headers);
                }
            }

            /// <param name="timeoutMinutes">how many minutes until the transfer should be aborted</param>
            public PatientWebClient(IEnumerable<KeyValuePair<string, string>> headers, int timeoutMinutes) : base()
            {
                _timeoutMinutes = timeoutMinutes;
                if (headers is not null)
                {
                    _headers.AddRange(headers);
                }
            }

            /// <summary>
            /// WebClient calls this for each request it creates, so every transfer, including
            /// OpenRead and OpenWrite, gets the stored headers and timeout.
            /// </summary>
            protected override WebRequest GetWebRequest(Uri uri)
            {
                var request = base.GetWebRequest(uri);

                foreach (var item in _headers)
                {
                    request.Headers.Add(item.Key, item.Value);
                }

                // Converts minutes to milliseconds: 20 gives 20 * 60 * 1000 = 1,200,000 and 5
                // gives 300,000.
                request.Timeout = _timeoutMinutes * 60 * 1000;
                return request;
            }
        }

        /// <summary>
        /// _targetFile is the download destination for StartDownload and the upload source for
        /// StartUpload. StartUploadAsync takes its file as an argument and leaves the field null.
        /// </summary>
        private class PatientWebClientWithStreams : PatientWebClient
        {
            private Uri _address;
            private string _targetFile;

            #region constructors

            public PatientWebClientWithStreams(Uri address) : base()
            {
                _address = address;
            }

            public PatientWebClientWithStreams(Uri address, string targetFile) : base()
            {
                _address = address;
                _targetFile = targetFile;
            }

            public PatientWebClientWithStreams(Uri address, IEnumerable<KeyValuePair<string, string>> headers) : base(headers)
            {
                _address = address;
            }

            public PatientWebClientWithStreams(Uri address, string targetFile, IEnumerable<KeyValuePair<string, string>> headers) : base(headers)
            {
                _address = address;
                _targetFile = targetFile;
            }

            /// <param name="timeoutMinutes">how many minutes until the transfer should be aborted</param>
            public PatientWebClientWithStreams(Uri address, string targetFile, IEnumerable<KeyValuePair<string, string>> headers, int timeoutMinutes) : base(headers, timeoutMinutes)
            {
                _address = address;
                _targetFile = targetFile;
            }
            #endregion

            public void StartDownload()
            {
                // Subscribed before opening, so the stream handler is in place when the response
                // stream arrives.
                OpenReadCompleted += PatientWebClientWithStreams_OpenReadCompleted;
                OpenReadAsync(_address);
            }

            public void StartUpload()
            {
                // Opens the request stream with PUT;
                // PatientWebClientWithStreams_OpenWriteCompleted writes the whole body later.
                OpenWriteCompleted += PatientWebClientWithStreams_OpenWriteCompleted;
                OpenWriteAsync(_address, "PUT");
            }

            public async Task<bool> StartUploadAsync(string filePath)
            {
                using var fileStream = File.OpenRead(filePath);
                var networkStream = await OpenWriteTaskAsync(_address, "PUT");
                {
                    // No progress events are raised, and a failure while writing returns false
                    // instead of throwing.
                    return WriteToNetworkStream(networkStream, fileStream, false, false);
                }
            }

            /// <summary>
            /// Compresses the source into the network stream in chunks and can raise upload
            /// progress after each one. throwException decides between rethrowing a failure and
            /// returning false.
            /// </summary>
            private bool WriteToNetworkStream(Stream networkStream, Stream sourceStream, bool reportProgress, bool throwException)
            {
                try
                {
                    var fileSize = sourceStream.Length;
                    // A twentieth of the source length, at least 1 and at most int.MaxValue. A
                    // 1,000,000-byte file gives a 50,000-byte buffer, and an empty file gives 1.
                    int bufferSize = (int)Math.Max(Math.Min(fileSize / 10 / 2, int.MaxValue), 1); //FileSize / 10 (steps) / 2 (Factor because 10% = 20% w/ compression)
                    byte[] buf = new byte[bufferSize];
                    int read = 0;
                    long progress = 0;

                    //we are stingy so we want to load big files progressively into the ram
                    using (var lz4Stream = LZ4Stream.Encode(networkStream))
                    {
                        // The loop stops after the first read that returns 0, so it always ends
                        // with one zero-length write.
                        do
                        {
                            read = sourceStream.Read(buf, 0, bufferSize);
                            lz4Stream.Write(buf, 0, read);

                            //Set custom progress eventargs
                            if (reportProgress)
                            {
                                progress += read;
                                // Percent of the uncompressed source read so far; 250,000 of
                                // 1,000,000 bytes gives 25.
                                int percentageProgress = (int)((double)progress / fileSize * 100);
                                // This event-args type has no public constructor, so it is built
                                // through its non-public one by reflection. Only the percentage is
                                // set, while the user state is null and the byte counts are 0, so
                                // handlers should read ProgressPercentage alone.
                                var eventArgs = (UploadProgressChangedEventArgs)typeof(UploadProgressChangedEventArgs).GetConstructor(
                                    BindingFlags.NonPublic | BindingFlags.Instance,
                                    null,
                                    new Type[] { typeof(int), typeof(object), typeof(long), typeof(long), typeof(long), typeof(long) },
                                    null)
                                    .Invoke(new object[] { percentageProgress, null, 0, 0, 0, 0 });

                                OnUploadProgressChanged(eventArgs);
                            }

                        } while (read > 0);
                    }
                    // Reached only after the encoder has been disposed, which writes out the end
                    // of the compressed data.
                    return true;
                }
                catch (Exception)
                {
                    // Set to true on the event-based path, where the caller's catch turns the
                    // exception into the completion's Error.
                    if (throwException)
                    {
                        throw;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            #region events and eventhandler : startUpload
            /// <summary>
            /// Runs once the request stream is open or opening has failed. Every path raises
            /// UploadFileCompleted, and that event also runs HandleTransferCompleted, which
            /// disposes the client.
            /// </summary>
            private void PatientWebClientWithStreams_OpenWriteCompleted(object sender, OpenWriteCompletedEventArgs e)
            {
                try
                {
                    // Nothing is sent in this case; the completion carries the original error and
                    // cancellation flag.
                    if (e.Cancelled || e.Error is not null)
                    {
                        var eventArgs = (UploadFileCompletedEventArgs)typeof(UploadFileCompletedEventArgs).GetConstructor(
                            BindingFlags.NonPublic | BindingFlags.Instance,
                            null,
                            new Type[] { typeof(byte[]), typeof(Exception), typeof(bool), typeof(object) },
                            null)
                            .Invoke(new object[] { null, e.Error, e.Cancelled, e.UserState });

                        OnUploadFileCompleted(eventArgs);
                        return;
                    }

                    using (var fileStream = File.OpenRead(_targetFile))
                    {
                        // throwException is true, so any failure reaches the catch below. The
                        // return value can be ignored because success is reached only without an
                        // exception.
                        WriteToNetworkStream(e.Result, fileStream, true, true);
                    }

                    OnUploadFileCompleted(GetUploadFileCompletedEventArgs(null, e.UserState));
                }
                catch (Exception ex)
                {
                    OnUploadFileCompleted(GetUploadFileCompletedEventArgs(ex, e.UserState));
                }
            }

            /// <summary>
            /// Builds completion args through the non-public constructor, with no result bytes and
            /// cancelled set to false.
            /// </summary>
            private UploadFileCompletedEventArgs GetUploadFileCompletedEventArgs(Exception error, object userState)
            {
                return (UploadFileCompletedEventArgs)typeof(UploadFileCompletedEventArgs).GetConstructor(
                            BindingFlags.NonPublic | BindingFlags.Instance,
                            null,
                            new Type[] { typeof(byte[]), typeof(Exception), typeof(bool), typeof(object) },
                            null)
                            .Invoke(new object[] { null, error, false, userState });
            }
            #endregion

            #region events and eventhandler : startDownload
            /// <summary>
            /// Decodes the compressed response into _targetFile while raising progress, and raises
            /// DownloadFileCompleted on every path.
            /// </summary>
            private void PatientWebClientWithStreams_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
            {
                try
                {
                    if (e.Cancelled || e.Error is not null)
                    {
                        OnDownloadFileCompleted(new AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
                        return;
                    }

                    // Content-Length is the compressed size. A missing or unparsable header, as in
                    // a chunked reply, leaves fileSize at 0.
                    long.TryParse(ResponseHeaders["Content-Length"], out long fileSize);
                    // With a known length the buffer is a twentieth of it and at least 1 byte;
                    // without one it is a single memory page.
                    int bufferSize = fileSize > 0 ? (int)Math.Max(Math.Min(fileSize / 10 / 2, int.MaxValue), 1) : Environment.SystemPageSize; //FileSize / 10 (steps) / 2 (Factor because seems to work better)
                    byte[] buf = new byte[bufferSize];
                    int read = 0;
                    long progress = 0;

                    //we are stingy so we want to load big files progressively into the ram
                    using (var fileStream = File.Create(_targetFile))
                    {
                        // The target file has already been created or emptied just above, before
                        // any data is decoded.
                        using (var lz4Stream = LZ4Stream.Decode(e.Result))
                        {
                            do
                            {
                                read = lz4Stream.Read(buf, 0, bufferSize);
                                fileStream.Write(buf, 0, read);

                                //Code is based on experience so that the progress appears linear
                                progress += (int)(read / 1.666);
                                // Each decoded chunk is divided by 1.666 and counted against the
                                // compressed length. With Content-Length 600,000 the buffer is
                                // 30,000 bytes, and a full chunk adds 18,007, about 3 percent. The
                                // result is capped at 100 and stays 0 without a length.
                                var percent = fileSize > 0 ? Math.Min((int)(((double)progress / fileSize) * 100), 100) : 0;

                                var eventArgs = (DownloadProgressChangedEventArgs)typeof(DownloadProgressChangedEventArgs).GetConstructor(
                                    BindingFlags.NonPublic | BindingFlags.Instance,
                                    null,
                                    new Type[] { typeof(int), typeof(object), typeof(long), typeof(long) },
                                    null)
                                    .Invoke(new object[] { percent, null, 0, 0 });

                                OnDownloadProgressChanged(eventArgs);

                            } while (read > 0);
                        }
                    }
                    // Reached only after both streams are disposed, so the file is complete when
                    // the caller's handler runs.
                    OnDownloadFileCompleted(new AsyncCompletedEventArgs(error: null, cancelled: false, userState: e.UserState));
                }
                catch (Exception ex)
                {
                    // Any failure while reading, decoding or writing is delivered as the
                    // completion's Error instead of being thrown out of WebClient's callback.
                    OnDownloadFileCompleted(new AsyncCompletedEventArgs(ex, false, e.UserState));
                }
            }
            #endregion
        }
        #endregion
    }
}
