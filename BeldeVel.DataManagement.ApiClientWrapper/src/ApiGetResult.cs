/*
 * Defines the result wrapper that the client's get and add calls return: an immutable record of a
 * success flag, HTTP status code, message and deserialized value, all set once through the
 * constructor.
 */
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using BeldeVel.DataManagement.Client.Exceptions.Authentication;
using BeldeVel.Core;
using BeldeVel.Core.Serialization;
using BeldeVel.Core.Helpers;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public class ApiGetResult<T>
	{
		public ApiGetResult(T returnValue, bool success, HttpStatusCode statusCode, string message)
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
