/*
 * Updates one JSON import file by sending updateModel as a JSON body with PUT to
 * JsonImportFiles/{id}, after rejecting a null or empty account or file id with ArgumentException,
 * and returns only whether the status code was a success; no query string is added.
 */
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core;
using BeldeVel.Core.Enums;
using BeldeVel.Core.Helpers;
using BeldeVel.Core.Serialization;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient : IApiClient
	{
		public async Task<bool> UpdateJsonImportFile(string accountId, string jsonImportFileId, UpdateModel updateModel)
		{
			if (string.IsNullOrEmpty(accountId) || string.IsNullOrEmpty(jsonImportFileId))
				throw new ArgumentException("Required parameter(s) cannot be null or empty: accountId, jsonImportFileId");
			var url = "JsonImportFiles/" + jsonImportFileId;

			var response = await SendRequestWithJsonContent(
				accountId: accountId,
				method: HttpMethod.Put,
				requestUri: url,
				bodyObject: updateModel
				);

			return response.IsSuccessStatusCode;
		}
	}
}
