/*
 * Sends PUT requests that change the collections of a lap track status marker. Each method builds
 * a relative URL under LapTrackStatusMarkers/{id}/Collections and adds one query parameter through
 * BuildUrlParameters. It then sends the UpdateModel as JSON through SendRequestWithJsonContent
 * with the caller's account id. Each returns only whether the response status was a success, and
 * the response body is never read.
 */
using BeldeVel.DataManagement.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BeldeVel.Core.Helpers;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient
	{
		/// <summary>
		/// Selects the item by position: the index goes in the query string rather than in the
		/// path, alongside the collection name segment.
		/// </summary>
		public async Task<bool> CreateOrUpdateLapTrackStatusMarkerCollectionItemWithPadding(string accountId, string lapTrackStatusMarkerId, string collectionName, UpdateModel updateModel, int index)
		{
			string url = $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}/Collections/{collectionName}";

			Dictionary<string, string> paramLookup = new Dictionary<string, string>();

			paramLookup.Add("index", index.ToStringInvariant());

			string urlParameters = BuildUrlParameters(null, paramLookup);
			// The query is appended only when BuildUrlParameters returns text, so an empty result
			// leaves the bare path.
			if (!string.IsNullOrEmpty(urlParameters))
				url = url + "?" + urlParameters;

			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		/// <summary>
		/// Same route as the index-based method, but the item is chosen by itemId in the query
		/// instead of by position.
		/// </summary>
		public async Task<bool> UpdateLapTrackStatusMarkerCollectionItem(string accountId, string lapTrackStatusMarkerId, string collectionName, UpdateModel updateModel, string itemId)
		{
			string url = $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}/Collections/{collectionName}";

			Dictionary<string, string> paramLookup = new Dictionary<string, string>();

			paramLookup.Add("itemId", itemId);

			string urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = url + "?" + urlParameters;

			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}

		public async Task<bool> UpdateLapTrackStatusMarkerCollection(string accountId, string lapTrackStatusMarkerId, UpdateModel updateModel, bool isClearCollection = true)
		{
			string url = $"LapTrackStatusMarkers/{lapTrackStatusMarkerId}/Collections";

			Dictionary<string, string> paramLookup = new Dictionary<string, string>();

			// bool.ToString gives "True" or "False", so the query carries a capitalised value, and
			// the default true is sent whenever the caller omits the argument.
			paramLookup.Add("isClearCollection", isClearCollection.ToString());


			string urlParameters = BuildUrlParameters(null, paramLookup);
			if (!string.IsNullOrEmpty(urlParameters))
				url = url + "?" + urlParameters;
			HttpResponseMessage response = await SendRequestWithJsonContent(accountId, HttpMethod.Put, url, updateModel);
			return response.IsSuccessStatusCode;
		}
	}
}
