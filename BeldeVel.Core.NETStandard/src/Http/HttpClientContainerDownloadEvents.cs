/*
 * Delegate shapes for reporting how a transfer ended, with headers and any exception, and for
 * reporting its byte progress.
 */
using System;
using System.Net.Http.Headers;

namespace BeldeVel.Core.NETStandard.Http {
    public delegate void TransferCompletedHandler(eTransferCompletedStatus status, HttpResponseHeaders responseHeaders, Exception exception);

    public delegate void ProgressChangedHandler(long totalBytes, long bytesProcessed, int progress);
}
