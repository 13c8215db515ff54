using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.Core;
using BeldeVel.Core.Enums;
using BeldeVel.Core.Helpers;
using BeldeVel.Core.Serialization;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient : IApiClient
	{
	}
}
