/*
 * Callback signatures for download and upload completion and progress. Each one also hands back
 * the HttpClientContainer and a tag object, so a shared handler can tell transfers apart.
 */
using System;
using System.Net.Http.Headers;

namespace BeldeVel.Core.NETStandard.Http {
    public delegate void DownloadCompletedContainerHandler(eTransferCompletedStatus status, HttpClientContainer container, object tag, Exception? exception);

    public delegate void UploadCompletedContainerHandler(eTransferCompletedStatus status, HttpResponseHeaders? responseHeaders, HttpClientContainer container, object tag, Exception? exception);

    public delegate void DownloadProgressChangedContainerHandler(int progress, HttpClientContainer container, object tag);

    /// <summary>
    /// Upload progress reports a byte count, while download progress reports an int progress value.
    /// </summary>
    public delegate void UploadProgressChangedContainerHandler(long bytesProcessed, HttpClientContainer container, object tag);
}
