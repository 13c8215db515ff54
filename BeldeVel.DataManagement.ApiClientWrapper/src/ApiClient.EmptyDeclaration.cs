using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.Client.Authentication;
using Newtonsoft.Json;
using NodaTime.Serialization.JsonNet;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using BeldeVel.Core.Interface;

namespace BeldeVel.DataManagement.ApiClientWrapper
{
	public partial class ApiClient : IDisposable, IApiClient
	{
	}
}
