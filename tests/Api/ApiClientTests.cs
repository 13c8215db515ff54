/*
 * Checks the API client end to end against a local HttpListener that answers exactly two requests.
 * Paths under /Events/ get the canned event JSON and any other path gets the mileages JSON. Each
 * request's raw URL and its AccountId and ApiKey headers are recorded. The test then asserts on
 * how the query string is encoded, on the headers and on the deserialised models, including
 * $type-driven car models and NodaTime instants.
 */
using System.Net;
using System.Text;
using BeldeVel.DataManagement.Api.Models;
using BeldeVel.DataManagement.ApiClientWrapper;
using BeldeVel.DataManagement.Client.Authentication;
using BeldeVel.Tests.Core;
using NodaTime;
using Xunit;
using AuthenticationManager = BeldeVel.DataManagement.Client.Authentication.AuthenticationManager;

namespace BeldeVel.Tests.Api;

public class ApiClientTests
{
    /// <summary>
    /// Canned event reply whose $type fields are expected to produce an ApiEventCarModel for the
    /// car entry, with the nested Car (Id c7) returned by GetApiCarModel.
    /// </summary>
    private const string EventReply =
        "{\"$type\":\"Event\",\"Id\":\"e1\",\"Parameters\":{\"Name\":\"Race\"},\"Cars\":[{\"$type\":\"EventsCars\",\"Id\":\"ec1\"," +
        "\"Parameters\":{\"Car\":{\"$type\":\"Car\",\"Id\":\"c7\",\"Parameters\":{\"Number\":\"7\"}}}}]}";

    /// <summary>
    /// Canned mileages reply whose ISO-8601 UTC strings must come back as NodaTime Instants, as
    /// asserted at the end.
    /// </summary>
    private const string MileagesReply =
        "{\"RetrievedAt\":\"2024-06-15T14:00:00Z\",\"AccountId\":\"acc1\",\"Status\":1,\"PartItemMileages\":[{\"Id\":\"p1\",\"Name\":\"Gearbox\"," +
        "\"SessionCars\":[{\"SessionId\":\"s1\",\"EndDate\":\"2024-06-14T18:30:00Z\",\"NumberOfLaps\":12}]}],\"AssemblyIterationMileages\":[]}";

    [Fact]
    public async Task RequestCarriesAccountKeyAndOptionsAndReplyIsReadWithNodaTimeAndTypeNames()
    {
        int port = SocketTests.FreePort();

        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        var requests = new List<(string Url, string AccountId, string ApiKey)>();
        var serving = Task.Run(async () =>
        {
            // Serves exactly two requests, one per client call, so a third call would get no
            // answer.
            for (int i = 0; i < 2; i++)
            {
                var context = await listener.GetContextAsync();
                requests.Add((context.Request.RawUrl, context.Request.Headers["AccountId"], context.Request.Headers["ApiKey"]));
                // Routes by path only, so the query string never changes which reply is sent.
                var body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath.StartsWith("/Events/") ? EventReply : MileagesReply);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });

        var key = Guid.NewGuid().ToString();
        using var client = new ApiClient(new AuthenticationManager(eAuthenticationMode.ApiKey, key), new ApiClientConfig($"http://127.0.0.1:{port}") { SslEnabled = false });
        var options = new ApiGetOptions
        {
            ParametersToInclude = new List<string> { "Name", "Number" },
            AdditionalUrlParameters = new Dictionary<string, string> { { "championshipId", "ch1" }, { "runName", "R&D 1+2" } }
        };

        var eventResult = await client.GetEventById("acc1", "e1", options);
        var mileagesResult = await client.GetAllMileages("acc1");
        // Awaiting the serving task after both calls makes sure requests holds both entries before
        // it is read.
        await serving;

        // The list parameter is joined with a comma, sent as %2C, and in "R&D 1+2" the &, space
        // and + become %26, %20 and %2B, so none of them is read as a query separator.
        Assert.Equal("/Events/e1?parametersToInclude=Name%2CNumber&championshipId=ch1&runName=R%26D%201%2B2", requests[0].Url);
        Assert.All(requests, r => Assert.Equal(("acc1", key), (r.AccountId, r.ApiKey)));

        Assert.True(eventResult.Success);
        Assert.Equal("Race", eventResult.ReturnValue.Name);
        var eventCar = Assert.IsType<ApiEventCarModel>(Assert.Single(eventResult.ReturnValue.Cars));
        Assert.Equal("c7", eventCar.GetApiCarModel().Id);

        Assert.True(mileagesResult.Success);
        Assert.Equal(Instant.FromUtc(2024, 6, 15, 14, 0), mileagesResult.ReturnValue.RetrievedAt);
        Assert.Equal(Instant.FromUtc(2024, 6, 14, 18, 30), mileagesResult.ReturnValue.PartItemMileages[0].SessionCars[0].EndDate);
    }
}
