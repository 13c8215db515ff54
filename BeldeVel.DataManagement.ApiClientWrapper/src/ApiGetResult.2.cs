/*
 * Carries the outcome of a GET call: the value read, whether it worked, the HTTP status and an
 * optional message, all set once in the constructor and read-only after.
 */
using System.Net;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
    public class ApiGetResult<T>
    {

        public ApiGetResult(T returnValue, bool success, HttpStatusCode statusCode, string message = null)
        {
            ReturnValue = returnValue;
            Success = success;
            StatusCode = statusCode;
            Message = message;
        }

        public bool Success { get; }

        public string Message { get; }

        public HttpStatusCode StatusCode { get; }

        public T ReturnValue { get; }
    }
}
