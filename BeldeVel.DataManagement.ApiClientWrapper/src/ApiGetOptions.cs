/*
 * Holds caller options for get requests; the profile get methods pass it to BuildUrlParameters
 * along with their own query dictionary, and both lists default to null.
 */
using System.Collections.Generic;
using BeldeVel.Core;
using BeldeVel.Core.Units;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Api.Models.Lists;
using BeldeVel.DataManagement.Api.Models.TransferObjects;
using Newtonsoft.Json;
using NodaTime;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public class ApiGetOptions
	{
		public List<string> ParametersToInclude { get; set; }
		public Dictionary<string, string> AdditionalUrlParameters { get; set; }
	}
}
