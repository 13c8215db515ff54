/*
 * Stand-in for the data-management (DM) REST server that the REST client of part 004 (ApiClient) talks to; the real
 * server can't be had. Written from the requests the client builds: one generic in-memory store of entity JSON per
 * account (the AccountId header) and route kind (the first path segment), plus the few routes that compute.
 *   Start: dotnet DmRestServer.dll --port 5000     (listens on 127.0.0.1 only)
 * - Auth: an ApiKey header holding a GUID or "guid|guid", or "Authorization: Bearer <token>"; anything else gets 401.
 * - Entities {Id, DefinitionId, Parameters, Collections, AttachedFiles}: GET/POST {E} (query keys such as eventId are
 *   stored as parameters EventId and filter lists), GET/PUT/DELETE {E}/{id}, PUT {E}/UpdateOrder, {E}/Search,
 *   {E}/ByName/{n}, {E}/ByNumber/{n}; UpdateModel ParameterUpdates, CollectionUpdateModels and *AssociationsTo*
 *   (kept as Associations.Associated{Scope}s links). A *Datas record (GET {E}Datas?eventId=..) is one per parent.
 * - Collections: {E}/{id}/Collections[/{name}[/{item}]] with ?itemId=, ?index= (padding), ?isClearCollection=.
 * - Attachments: {E}/{id}[/Collections/{n}/{item}]/Attachments: POST prepares and answers an upload Url on /_blob/{id};
 *   the PUT there must be an LZ4 frame; "ServerAttachedFileState"=2 is refused until the blob has come; GET of the
 *   SignedURL returns the stored LZ4 body.
 * - Computed: Accounts/GetAll, AccountOptions/{a}, Definitions/ByType|SetupForEventCar, EventCars (+/Load),
 *   EventCarDrivers, Setups/Bulk|JsonExport|EvaluateExpressions, Laps/BulkUpdate|GetBulkExpressions,
 *   RunSheets/GetBulkExpressions, IssueLists/ResetKey, Mileage/*. Not served: Graphs/*, RunSheets/ClearKpis.
 * - A GET of a championship, event, event car or track configuration carries its children as the client's models read
 *   them (Events; Sessions and Cars; Drivers; TrackSectorDefinitions and TrackSpeedTrapDefinitions). A Laps/BulkUpdate
 *   entry without ItemId updates the run's lap with its StintLapNumber, or adds it (the DMI's Api link sends laps so).
 * - Mileage: a run is a RunSheets entity (EventId, SessionId, CarId, TyreSetId); its laps are Laps entities linked by
 *   RunId (LapTime in seconds); a lap is as long as the Length (m) of the event's DefaultTrackConfigurationId. A part
 *   item or assembly iteration runs on the cars (and events) of its associations; a tyre set on the runs naming it.
 */
using System.Globalization;
using K4os.Compression.LZ4.Streams;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

int port = 5000;
for (int i = 0; i + 1 < args.Length; i++)
    if (args[i] == "--port") port = int.Parse(args[i + 1], CultureInfo.InvariantCulture);

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
var app = builder.Build();
app.Run(new DmStore().Handle);
app.Start();
Console.WriteLine($"DmRestServer listening on http://127.0.0.1:{port}");
app.WaitForShutdown();

class DmStore
{
    const StringComparison IgnoreCase = StringComparison.OrdinalIgnoreCase;
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
    static readonly string[] NotFilters = ["accountId", "parametersToInclude", "definitionId", "index"];
    static readonly string[] Control = ["CopyFromId", "LastModifiedTimeMaxAllowedValue"];
    static readonly string[] Modes = ["Account", "Championship", "Event", "Car", "EventCar", "Session"];

    readonly object _gate = new();
    readonly Dictionary<string, Dictionary<string, List<JObject>>> _data = [];
    readonly Dictionary<string, (JObject Att, byte[]? Blob)> _files = [];
    readonly Dictionary<string, string> _users = [];
    readonly HashSet<string> _mileageQueued = [];

    record Reply(int Status, JToken? Body = null, byte[]? Raw = null);

    public async Task Handle(HttpContext ctx)
    {
        var req = ctx.Request;
        var target = ctx.Features.Get<IHttpRequestFeature>()!.RawTarget.Split('?', 2);
        var segments = target[0].Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
        var query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var pair in (target.Length > 1 ? target[1] : "").Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var kv = pair.Split('=', 2);
            query[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
        }
        var ms = new MemoryStream();
        await req.Body.CopyToAsync(ms);
        var raw = ms.ToArray();
        Reply reply;
        try
        {
            if (segments[0] == "_blob")
                lock (_gate) reply = Blob(req.Method, segments.ElementAtOrDefault(1) ?? "", raw);
            else if (User(req) is not string user)
                reply = new(401);
            else
            {
                string account = req.Headers["AccountId"].ToString();
                if (account == "" && query.TryGetValue("accountId", out var a)) account = a;
                var body = raw.Length == 0 ? [] : JToken.Parse(System.Text.Encoding.UTF8.GetString(raw)) as JObject ?? [];
                lock (_gate) reply = Dispatch(req.Method, segments, query, body, account, user, $"http://{req.Host}");
            }
        }
        catch (JsonException) { reply = new(400); }
        ctx.Response.StatusCode = reply.Status;
        if (reply.Raw != null)
        {
            ctx.Response.ContentType = "application/octet-stream";
            await ctx.Response.Body.WriteAsync(reply.Raw);
        }
        else if (reply.Body != null)
        {
            ctx.Response.ContentType = "application/json";
            await ctx.Response.WriteAsync(reply.Body.ToString(Formatting.None));
        }
    }

    /// <summary>The caller's user id, one per valid key or token; null when the request carries no valid credentials.</summary>
    string? User(HttpRequest req)
    {
        var key = req.Headers["ApiKey"].ToString();
        var auth = req.Headers.Authorization.ToString();
        bool valid = key != ""
            ? key.Split('|') is { Length: <= 2 } parts && parts.All(p => Guid.TryParse(p, out _))
            : auth.StartsWith("Bearer ", StringComparison.Ordinal) && auth.Length > 7;
        if (!valid) return null;
        var who = key != "" ? key.Split('|')[0] : auth;
        return _users.TryGetValue(who, out var id) ? id : _users[who] = Guid.NewGuid().ToString();
    }

    Reply Dispatch(string method, string[] segments, Dictionary<string, string> query, JObject body, string account, string user, string host)
    {
        string Q(string k) => query.TryGetValue(k, out var v) ? v : "";
        switch (segments)
        {
            case ["Accounts", "GetAll"]:
                return new(200, new JArray(_data.Keys.Where(k => k != "").Select(k =>
                    new JObject { ["Id"] = k, ["Name"] = Find(k, "AccountOptions", k)?["Parameters"]?["Name"] })));
            case ["AccountOptions", var acc]:
                var options = Find(acc, "AccountOptions", acc);
                if (options == null) Kind(acc, "AccountOptions").Add(options = NewEntity(acc));
                if (method == "PUT") Apply(options, body);
                return new(200, Out(options, query));
            case ["Definitions", "ByType", var type]:
                return new(200, new JArray(AllOf(account, "Definitions").Where(d => Str(d, "CustomPropertyDefinitionType") == type).Select(d => Out(d, query))));
            case ["Definitions", "SetupForEventCar"]:
                var setupDef = Find(account, "Definitions", Str(EventCar(account, Q("eventId"), Q("carId")), "SetupDefinitionId") ?? "");
                return setupDef == null ? new(404) : new(200, Out(setupDef, query));
            case ["Definitions", var defId] when method == "PUT":
                return UpdateDefinition(Find(account, "Definitions", defId), body);
            case ["EventCars"] when method == "POST":
                if (Find(account, "Events", Q("eventId")) == null || Find(account, "Cars", Q("carId")) == null) return new(404);
                if (EventCar(account, Q("eventId"), Q("carId")) != null) return new(409);
                return new(200, Out(Create(account, "EventCars", query, body), query));
            case ["EventCars", "Load"]:
                var eventCar = EventCar(account, Q("eventId"), Q("carId"));
                return eventCar == null ? new(404) : new(200, Out(eventCar, query));
            case ["EventCarDrivers"] when method == "POST":
                if (EventCar(account, Q("eventId"), Q("carId")) == null || Find(account, "Drivers", Q("driverId")) == null) return new(404);
                if (Kind(account, "EventCarDrivers").Any(d => Linked(d, query.Where(p => p.Key != "accountId")))) return new(409);
                return new(200, Out(Create(account, "EventCarDrivers", query, body), query));
            case ["Setups", "Bulk"]:
                var eventIds = Q("eventIds").Split(',', StringSplitOptions.RemoveEmptyEntries);
                var carIds = Q("carIds").Split(',', StringSplitOptions.RemoveEmptyEntries);
                return new(200, new JObject
                {
                    ["Setups"] = new JArray(Kind(account, "Setups").Where(x => eventIds.Contains(Str(x, "EventId")) && carIds.Contains(Str(x, "CarId"))
                        && (Str(x, "Name") ?? "").Contains(Q("filter"), IgnoreCase)).Select(x => Out(x, query)))
                });
            case ["Setups", "JsonExport", var setupId]:
                var setup = Find(account, "Setups", setupId);
                var profile = Find(account, "JsonExportProfiles", Q("jsonProfileId"));
                return setup == null || profile == null ? new(404) : new(200, ExportNode(account, setup, (string)profile["Id"]!));
            case ["Setups", "EvaluateExpressions", var setupId]:
                var evaluated = Find(account, "Setups", setupId);
                return evaluated == null ? new(404) : new(200, Evaluate(evaluated, body));
            case ["Laps", "BulkUpdate"] when method == "PUT":
                var laps = LapsOf(account, Q("runId"));
                var updates = (body["EntityUpdateModels"] as JArray ?? []).OfType<JObject>().ToList();
                // An update without ItemId names its lap by its StintLapNumber parameter: that lap of the run, else a new one.
                var targets = updates.Select(u => u["ItemId"] is { Type: JTokenType.String } ? laps.FirstOrDefault(l => (string?)l["Id"] == (string?)u["ItemId"]) : []).ToList();
                if (targets.Contains(null)) return new(400);
                for (int i = 0; i < updates.Count; i++) Apply(targets[i]!.HasValues ? targets[i]! : LapByNumber(account, query, updates[i]), updates[i]);
                return new(200);
            case ["Laps", "GetBulkExpressions"]:
                return new(200, new JObject
                {
                    ["EntityResults"] = new JObject(LapsOf(account, Q("runId")).Select(l => new JProperty((string)l["Id"]!, new JArray(Evaluate(l, body)))))
                });
            case ["RunSheets", "GetBulkExpressions"]:
                var run = Find(account, "RunSheets", Q("runId"));
                return run == null ? new(404) : new(200, new JObject { ["EntityResults"] = new JObject { [Q("runId")] = new JArray(Evaluate(run, body)) } });
            case ["IssueLists", "ResetKey", var listId] when method == "PUT":
                var issueList = Find(account, "IssueLists", listId);
                if (issueList == null) return new(404);
                if (Q("key") == "") Params(issueList).Remove("Key"); else Params(issueList)["Key"] = Q("key");
                return new(200);
            case ["Mileage", var what]:
                return Mileage(account, what, body);
        }
        return Generic(method, segments, query, body, account, user, host);
    }

    Reply Generic(string method, string[] segments, Dictionary<string, string> query, JObject body, string account, string user, string host)
    {
        var list = Kind(account, segments[0]);
        var filters = query.Where(p => !NotFilters.Contains(p.Key, StringComparer.OrdinalIgnoreCase));
        switch (segments.Length, method)
        {
            case (1, "GET") when segments[0].EndsWith("Datas") && filters.Any():
                // A data record (EventDatas, SessionDatas, EventCarDatas...) is one per parent: made when first asked for.
                return new(200, Out(list.FirstOrDefault(e => Linked(e, filters)) ?? Create(account, segments[0], query, []), query));
            case (1, "GET"):
                return new(200, new JArray(list.Where(e => Linked(e, filters)).Select(e => Nest(account, segments[0], e, query))));
            case (1, "POST"):
                return new(200, Out(Create(account, segments[0], query, body), query));
            case (2, "PUT") when segments[1] == "UpdateOrder":
                var ids = (body["Ids"] as JArray ?? []).Select(x => (string?)x).ToList();
                var ordered = list.OrderBy(e => ids.IndexOf((string?)e["Id"]) is var i && i >= 0 ? i : int.MaxValue).ToList();
                list.Clear();
                list.AddRange(ordered);
                return new(200);
            case (2, _) when segments[1] == "Search":
                var mode = body["AssociatedModelSearchMode"] is { Type: JTokenType.Integer } m ? Modes[(int)m] : (string?)body["AssociatedModelSearchMode"] ?? "Account";
                var keys = mode == "EventCar" ? new[] { "EventId", "CarId" } : mode == "Account" ? [] : [mode + "Id"];
                var wanted = keys.Select(k => new KeyValuePair<string, string>(k, (string?)body[k] ?? "")).ToList();
                return new(200, new JArray(list.Where(e => Linked(e, wanted)).Select(e => Out(e, query))));
            case (3, "GET") when segments[1] is "ByName" or "ByNumber":
                return new(200, new JArray(list.Where(e => Str(e, segments[1][2..]) == segments[2] && Linked(e, filters)).Select(e => Out(e, query))));
        }
        var entity = list.FirstOrDefault(x => (string?)x["Id"] == segments[1]);
        if (entity == null) return new(404);
        if (segments.Length == 2)
        {
            switch (method)
            {
                case "GET": return new(200, Nest(account, segments[0], entity, query));
                case "PUT": Apply(entity, body); return new(200);
                case "DELETE":
                    list.Remove(entity);
                    foreach (var id in entity.SelectTokens("$..AttachedFiles[*].Id")) _files.Remove((string)id!);
                    return new(200);
            }
            return new(405);
        }
        if (segments[2] == "Attachments") return Attachments(method, entity, segments[3..], query, body, account, user, host);
        if (segments[2] != "Collections") return new(404);
        if (segments.Length == 3)
        {
            if (method != "PUT") return new(405);
            Apply(entity, body, string.Equals(query.GetValueOrDefault("isClearCollection"), "True", IgnoreCase));
            return new(200);
        }
        var items = Coll(entity, segments[3]);
        if (segments.Length == 4)
        {
            switch (method)
            {
                case "POST":
                    var added = NewItem();
                    Apply(added, body);
                    items.Insert((int?)body["Index"] is int at && at >= 0 && at <= items.Count ? at : items.Count, added);
                    return new(200, added);
                case "PUT" when query.TryGetValue("itemId", out var itemId):
                    var updated = items.OfType<JObject>().FirstOrDefault(x => (string?)x["Id"] == itemId);
                    if (updated == null) return new(404);
                    Apply(updated, body);
                    return new(200);
                case "PUT" when int.TryParse(query.GetValueOrDefault("index"), out var index) && index >= 0:
                    while (items.Count <= index) items.Add(NewItem());
                    Apply((JObject)items[index], body);
                    return new(200);
                case "DELETE":
                    var byId = (body["ItemIdsToRemove"] as JArray ?? []).Select(x => (string?)x).ToList();
                    var byIndex = (body["IndexesToRemove"] as JArray ?? []).Select(x => (int)x).ToList();
                    var keep = items.Where((x, i) => !byIndex.Contains(i) && !byId.Contains((string?)x["Id"])).ToList();
                    foreach (var gone in items.Except(keep).SelectMany(x => x.SelectTokens("$..AttachedFiles[*].Id"))) _files.Remove((string)gone!);
                    items.ReplaceAll(keep);
                    return new(200);
            }
            return new(400);
        }
        var item = items.OfType<JObject>().FirstOrDefault(x => (string?)x["Id"] == segments[4]);
        if (item == null || segments.Length < 6 || segments[5] != "Attachments") return new(404);
        return Attachments(method, item, segments[6..], query, body, account, user, host);
    }

    Reply Attachments(string method, JObject owner, string[] rest, Dictionary<string, string> query, JObject body, string account, string user, string host)
    {
        var files = owner["AttachedFiles"] as JArray ?? (JArray)(owner["AttachedFiles"] = new JArray());
        JObject Model(JToken f) => new()
        {
            ["Id"] = f["Id"], ["FileName"] = f["Parameters"]!["FileName"], ["SignedURL"] = $"{host}/_blob/{f["Id"]}",
            ["ServerAttachedFileState"] = f["Parameters"]!["ServerAttachedFileState"]
        };
        switch (rest.Length, method)
        {
            case (0, "POST"):
                var group = (string?)body["CustomPropertyAttachedFileName"] ?? "";
                if ((bool?)body["IfSingleOverwriteExisting"] == true)
                    foreach (var old in files.Where(f => (string?)f["Type"] == group).ToList()) { _files.Remove((string)old["Id"]!); old.Remove(); }
                var id = Guid.NewGuid().ToString();
                var att = new JObject
                {
                    ["Id"] = id, ["Type"] = group,
                    ["Parameters"] = new JObject { ["FileName"] = body["FileName"], ["ServerAttachedFileState"] = "0", ["UserId"] = user }
                };
                files.Add(att);
                _files[id] = (att, null);
                return new(200, new JObject { ["AttachedFileId"] = id, ["Url"] = $"{host}/_blob/{id}", ["AccountId"] = account, ["UserId"] = user, ["UseCompression"] = true });
            case (0, "GET"):
                var wanted = query.GetValueOrDefault("attachmentsIds", "").Split(',');
                return new(200, new JArray(files.Where(f => wanted.Contains((string?)f["Id"])).Select(Model)));
            case (1, "GET"):
                return new(200, new JArray(files.Where(f => (string?)f["Type"] == rest[0]).Select(Model)));
        }
        var file = files.OfType<JObject>().FirstOrDefault(f => (string?)f["Id"] == rest.ElementAtOrDefault(0));
        if (file == null || rest.Length != 1) return new(404);
        if (method == "DELETE")
        {
            file.Remove();
            _files.Remove(rest[0]);
            return new(200);
        }
        if (method != "PUT") return new(405);
        bool confirms = (body["ParameterUpdates"] as JArray ?? []).Any(u => (string?)u["Name"] == "ServerAttachedFileState" && (string?)u["Value"] == "2");
        if (confirms && _files[rest[0]].Blob == null) return new(409);
        Apply(file, body);
        return new(200);
    }

    /// <summary>The presigned storage URL: PUT keeps an LZ4 frame (400 if it is none), GET gives it back.</summary>
    Reply Blob(string method, string id, byte[] raw)
    {
        if (!_files.TryGetValue(id, out var f)) return new(404);
        if (method == "GET") return f.Blob == null ? new(404) : new(200, Raw: f.Blob);
        if (method != "PUT") return new(405);
        try
        {
            using var decoded = LZ4Stream.Decode(new MemoryStream(raw));
            var plain = new MemoryStream();
            decoded.CopyTo(plain);
            f.Att["Parameters"]!["FileSize"] = plain.Length.ToString(Invariant);
        }
        catch (Exception) { return new(400); }
        f.Att["Parameters"]!["ServerAttachedFileState"] = "1";
        _files[id] = (f.Att, raw);
        return new(200);
    }

    Reply UpdateDefinition(JObject? definition, JObject body)
    {
        if (definition == null) return new(404);
        foreach (var (from, to) in new[] { ("ParametersToAdd", "ParameterDefinitions"), ("MathParametersToAdd", "MathParameterDefinitions") })
        {
            var defs = definition[to] as JArray ?? (JArray)(definition[to] = new JArray());
            foreach (var p in (body[from] as JArray ?? []).OfType<JObject>())
                defs.Add(new JObject
                {
                    ["Id"] = Guid.NewGuid().ToString(),
                    ["Parameters"] = new JObject(p.Properties().Where(x => x.Value.Type != JTokenType.Null).Select(x => new JProperty(x.Name, x.Value.ToString())))
                });
        }
        var deleted = (body["ParametersToDelete"] as JArray ?? []).Select(x => (string?)x["Id"]).ToList();
        foreach (var d in definition.SelectTokens("$.*ParameterDefinitions[*]").Where(d => deleted.Contains((string?)d["Id"])).ToList()) d.Remove();
        return new(200);
    }

    Reply Mileage(string account, string what, JObject body)
    {
        bool computed = _mileageQueued.Contains(account);
        string now = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", Invariant);
        switch (what)
        {
            case "Compute":
                _mileageQueued.Add(account);
                return new(200, new JObject { ["Result"] = "AddedToQueue" });
            case "Status":
                int events = Kind(account, "Events").Count;
                return new(200, new JObject { ["Status"] = computed ? "Completed" : "NotFound", ["Version"] = "1.0.1", ["CompletedEvents"] = computed ? events : 0, ["TotalEvents"] = events });
            case "All":
                var all = new JObject { ["RetrievedAt"] = now, ["AccountId"] = account, ["Status"] = computed ? "Completed" : "NotFound", ["Version"] = "1.0.1" };
                if (computed)
                {
                    all["PartItemMileages"] = new JArray(Kind(account, "PartItems").Select(i => ItemMileage(account, i)));
                    all["AssemblyIterationMileages"] = new JArray(Kind(account, "AssemblyIterations").Select(i => ItemMileage(account, i)));
                }
                return new(200, all);
            case "PartItems" or "AssemblyIterations" or "Tyres":
                var ids = (body[what == "Tyres" ? "TyreIds" : what[..^1] + "Ids"] as JArray ?? []).Select(x => (string?)x).ToList();
                var found = Kind(account, what == "Tyres" ? "TyreSets" : what).Where(e => ids.Contains((string?)e["Id"])).ToList();
                if (found.Count == 0) return new(200);
                return new(200, new JArray(found.Select(e => what != "Tyres" ? ItemMileage(account, e) : TyreMileage(account, e))));
        }
        return new(404);
    }

    JObject ItemMileage(string account, JObject item)
    {
        var links = Links(item).Where(a => Str(a, "CarId") != null).ToList();
        var runs = Kind(account, "RunSheets").Where(r => links.Any(a => Str(a, "CarId") == Str(r, "CarId") && (Str(a, "EventId") is not string ev || ev == Str(r, "EventId"))));
        var initial = Record(Num(item, "InitialLaps"), Num(item, "InitialMileage"), Num(item, "InitialHours"));
        var total = (JObject)initial.DeepClone();
        var sessionCars = new JArray();
        foreach (var g in runs.GroupBy(r => (Str(r, "SessionId"), Str(r, "CarId"), Str(r, "EventId"))))
        {
            var rec = Record(0, 0, 0);
            foreach (var r in g) Add(rec, RunFigures(account, r));
            Add(total, rec);
            rec["SessionId"] = g.Key.Item1;
            rec["CarId"] = g.Key.Item2;
            rec["CarNumber"] = Str(Find(account, "Cars", g.Key.Item2 ?? ""), "Number");
            rec["EventId"] = g.Key.Item3;
            sessionCars.Add(rec);
        }
        return new JObject { ["Id"] = item["Id"], ["Name"] = Str(item, "Name"), ["Initial"] = initial, ["Total"] = total, ["SessionCars"] = sessionCars };
    }

    JObject TyreMileage(string account, JObject tyreSet)
    {
        var total = Record(0, 0, 0);
        foreach (var r in Kind(account, "RunSheets").Where(r => Str(r, "TyreSetId") == (string?)tyreSet["Id"])) Add(total, RunFigures(account, r));
        return new JObject
        {
            ["Id"] = tyreSet["Id"], ["Name"] = Str(tyreSet, "Name"), ["Barcode"] = Str(tyreSet, "Barcode"),
            ["NumberOfLaps"] = total["NumberOfLaps"], ["Mileage"] = total["MileageMeters"]
        };
    }

    JObject RunFigures(string account, JObject run)
    {
        var laps = LapsOf(account, (string)run["Id"]!);
        var ev = Find(account, "Events", Str(run, "EventId") ?? "");
        double length = Num(Find(account, "TrackConfigurations", Str(ev, "DefaultTrackConfigurationId") ?? ""), "Length");
        return Record(laps.Count, laps.Count * length, laps.Sum(l => Num(l, "LapTime")) / 3600.0);
    }

    static JObject Record(double laps, double meters, double hours) =>
        new() { ["NumberOfLaps"] = laps, ["MileageMeters"] = meters, ["TimeUsedHours"] = hours, ["IsPredictive"] = false };

    static void Add(JObject to, JObject from)
    {
        foreach (var k in new[] { "NumberOfLaps", "MileageMeters", "TimeUsedHours" }) to[k] = (double)to[k]! + (double)from[k]!;
    }

    JObject ExportNode(string account, JObject setup, string parentId)
    {
        var o = new JObject();
        foreach (var node in Kind(account, "JsonExportNodes").Where(n => Str(n, "ParentId") == parentId))
        {
            var name = Str(node, "Name") ?? (string)node["Id"]!;
            var children = ExportNode(account, setup, (string)node["Id"]!);
            o[name] = children.HasValues ? children : Params(setup).GetValue(Str(node, "ParameterName") ?? name, IgnoreCase)?.DeepClone() ?? JValue.CreateNull();
        }
        return o;
    }

    static JObject Evaluate(JObject entity, JObject body) => new()
    {
        ["ExpressionResults"] = new JArray((body["Expressions"] as JArray ?? []).OfType<JObject>().Select(x =>
        {
            var r = new JObject { ["Name"] = x["Name"], ["ReturnUnit"] = x["ReturnUnit"], ["IsValid"] = false, ["ReturnType"] = "Double" };
            try
            {
                var v = new Expression((string?)x["Expression"] ?? "", Params(entity)).Parse();
                r["Result"] = v is double d ? d.ToString("R", Invariant) : JsonConvert.ToString((string)v);
                r["ReturnType"] = v is double ? "Double" : "String";
                r["IsValid"] = true;
            }
            catch (FormatException) { }
            return r;
        }))
    };

    JObject Create(string account, string kind, Dictionary<string, string> query, JObject body)
    {
        var list = Kind(account, kind);
        var e = NewEntity(Guid.NewGuid().ToString());
        var copy = (string?)body["CopyFromId"] is string copyId ? list.FirstOrDefault(x => (string?)x["Id"] == copyId)
            : (bool?)body["CopyFromLast"] == true ? list.LastOrDefault() : null;
        if (copy != null)
        {
            e["Parameters"] = copy["Parameters"]!.DeepClone();
            if ((bool?)body["CopyAll"] == true) e["Collections"] = copy["Collections"]!.DeepClone();
        }
        if (query.TryGetValue("definitionId", out var definitionId)) e["DefinitionId"] = definitionId;
        foreach (var (k, v) in query)
            if (!NotFilters.Contains(k, StringComparer.OrdinalIgnoreCase)) Params(e)[char.ToUpperInvariant(k[0]) + k[1..]] = v;
        foreach (var p in body.Properties())
            if (p.Value.Type == JTokenType.String && !Control.Contains(p.Name)) Params(e)[p.Name] = p.Value;
        Apply(e, body);
        list.Insert((int?)body["Index"] is int at && at >= 0 && at <= list.Count ? at : list.Count, e);
        return e;
    }

    /// <summary>Applies an UpdateModel: parameter updates, collection updates (after clearing, if asked) and association changes.</summary>
    static void Apply(JObject e, JObject body, bool clear = false)
    {
        foreach (var u in body["ParameterUpdates"] as JArray ?? [])
            if ((string?)u["Name"] is string name)
            {
                if (u["Value"] is null or { Type: JTokenType.Null }) Params(e).Remove(name);
                else Params(e)[name] = (string?)u["Value"];
            }
        if (body["CollectionUpdateModels"] is JObject collections)
            foreach (var c in collections.Properties())
            {
                var items = Coll(e, c.Name, clear);
                foreach (var u in (c.Value as JArray ?? []).OfType<JObject>())
                {
                    var item = items.OfType<JObject>().FirstOrDefault(x => u["ItemId"] is { Type: JTokenType.String } && (string?)x["Id"] == (string?)u["ItemId"]);
                    if (item == null) items.Add(item = NewItem());
                    Apply(item, u);
                }
            }
        foreach (var p in body.Properties().Where(p => p.Name.Contains("AssociationsTo") && p.Value is JArray { Count: > 0 }).ToList())
        {
            // EventCarAssociationsToAdd [{EventId, CarId, ParameterUpdates}] keeps links under Associations.AssociatedEventCars.
            var scopes = e["Associations"] as JObject ?? (JObject)(e["Associations"] = new JObject());
            var scope = "Associated" + p.Name[..p.Name.IndexOf("AssociationsTo", StringComparison.Ordinal)] + "s";
            var links = scopes[scope] as JArray ?? (JArray)(scopes[scope] = new JArray());
            foreach (var a in p.Value.OfType<JObject>())
            {
                var ids = a.Properties().Where(x => x.Name.EndsWith("Id") && x.Value.Type == JTokenType.String).ToList();
                var link = links.OfType<JObject>().FirstOrDefault(x => ids.All(i => Str(x, i.Name) == (string?)i.Value));
                if (p.Name.EndsWith("ToRemove")) link?.Remove();
                else
                {
                    if (link == null) links.Add(link = new JObject { ["Id"] = Guid.NewGuid().ToString(), ["Parameters"] = new JObject(ids.Select(i => new JProperty(i.Name, i.Value))) });
                    Apply(link, a);
                }
            }
        }
    }

    static readonly (string Parent, string Property, string Kind, string Key)[] Children =
    [
        ("Championships", "Events", "Events", "ChampionshipId"), ("Events", "Sessions", "Sessions", "EventId"),
        ("Events", "Cars", "EventCars", "EventId"), ("EventCars", "Drivers", "EventCarDrivers", "EventId"),
        ("TrackConfigurations", "TrackSectorDefinitions", "TrackSectorDefinitions", "TrackConfigurationId"),
        ("TrackConfigurations", "TrackSpeedTrapDefinitions", "TrackSpeedTrapDefinitions", "TrackConfigurationId")
    ];

    /// <summary>The entity with the children the client's models carry: a championship its Events, an event its Sessions and
    /// Cars (its event cars, each with its Drivers), a track configuration its sector and speed trap definitions.</summary>
    JObject Nest(string account, string kind, JObject e, Dictionary<string, string> query)
    {
        var o = Out(e, query);
        foreach (var c in Children.Where(c => c.Parent == kind))
            o[c.Property] = new JArray(Kind(account, c.Kind).Where(x => kind == "EventCars"
                ? Str(x, "EventId") == Str(e, "EventId") && Str(x, "CarId") == Str(e, "CarId")
                : Str(x, c.Key) == (string?)e["Id"]).Select(x => Nest(account, c.Kind, x, [])));
        return o;
    }

    JObject LapByNumber(string account, Dictionary<string, string> query, JObject update)
    {
        var number = (update["ParameterUpdates"] as JArray ?? []).FirstOrDefault(u => (string?)u["Name"] == "StintLapNumber")?["Value"];
        return LapsOf(account, query["runId"]).FirstOrDefault(l => number != null && Str(l, "StintLapNumber") == (string?)number)
            ?? Create(account, "Laps", query, []);
    }

    static IEnumerable<JObject> Links(JObject e) => (e["Associations"] as JObject)?.Properties().SelectMany(p => p.Value.OfType<JObject>()) ?? [];

    List<JObject> Kind(string account, string kind)
    {
        if (!_data.TryGetValue(account, out var kinds)) _data[account] = kinds = [];
        if (!kinds.TryGetValue(kind, out var list)) kinds[kind] = list = [];
        return list;
    }

    IEnumerable<JObject> AllOf(string account, string kind) =>
        account != "" ? Kind(account, kind) : _data.Values.SelectMany(k => k.TryGetValue(kind, out var l) ? l : []);

    JObject? Find(string account, string kind, string id) => Kind(account, kind).FirstOrDefault(x => (string?)x["Id"] == id);

    JObject? EventCar(string account, string eventId, string carId) =>
        Kind(account, "EventCars").FirstOrDefault(x => Str(x, "EventId") == eventId && Str(x, "CarId") == carId);

    List<JObject> LapsOf(string account, string runId) => Kind(account, "Laps").Where(l => Str(l, "RunId") == runId).ToList();

    static JObject NewEntity(string id) => new() { ["Id"] = id, ["Parameters"] = new JObject(), ["Collections"] = new JObject(), ["AttachedFiles"] = new JArray() };

    static JObject NewItem() => new() { ["Id"] = Guid.NewGuid().ToString(), ["Parameters"] = new JObject(), ["AttachedFiles"] = new JArray() };

    static JObject Params(JObject e) => e["Parameters"] as JObject ?? (JObject)(e["Parameters"] = new JObject());

    static JArray Coll(JObject e, string name, bool clear = false)
    {
        var collections = e["Collections"] as JObject ?? (JObject)(e["Collections"] = new JObject());
        if (clear || collections[name] is not JArray items) collections[name] = items = new JArray();
        return items;
    }

    static string? Str(JObject? e, string key) =>
        e == null ? null : key.Equals("Id", IgnoreCase) ? (string?)e["Id"] : (string?)Params(e).GetValue(key, IgnoreCase);

    static double Num(JObject? e, string key) =>
        double.TryParse(Str(e, key), NumberStyles.Float, Invariant, out var d) ? d : 0;

    /// <summary>True when the entity's parameters, or one of its associations, hold every key/value pair.</summary>
    static bool Linked(JObject e, IEnumerable<KeyValuePair<string, string>> pairs) =>
        pairs.All(p => Str(e, p.Key) == p.Value)
        || Links(e).Any(a => pairs.All(p => Str(a, p.Key) == p.Value));

    static JObject Out(JObject e, Dictionary<string, string> query)
    {
        var o = (JObject)e.DeepClone();
        if (query.TryGetValue("parametersToInclude", out var include) && include != "")
            foreach (var p in Params(o).Properties().ToList())
                if (!include.Split(',').Contains(p.Name, StringComparer.OrdinalIgnoreCase)) p.Remove();
        return o;
    }
}

/// <summary>Evaluates an expression of numbers and parameter names with + - * / and brackets; a lone text parameter gives its text.</summary>
class Expression(string text, JObject parameters)
{
    int _at;

    public object Parse()
    {
        var v = Sum();
        Skip();
        if (_at < text.Length) throw new FormatException();
        return v;
    }

    object Sum()
    {
        var v = Term();
        while (true)
        {
            Skip();
            if (At('+')) v = Num(v) + Num(Term());
            else if (At('-')) v = Num(v) - Num(Term());
            else return v;
        }
    }

    object Term()
    {
        var v = Unary();
        while (true)
        {
            Skip();
            if (At('*')) v = Num(v) * Num(Unary());
            else if (At('/')) v = Num(v) / Num(Unary());
            else return v;
        }
    }

    object Unary()
    {
        Skip();
        if (At('-')) return -Num(Unary());
        if (At('('))
        {
            var v = Sum();
            Skip();
            return At(')') ? v : throw new FormatException();
        }
        int start = _at;
        while (_at < text.Length && (char.IsLetterOrDigit(text[_at]) || text[_at] is '_' or '.')) _at++;
        var token = text[start.._at];
        if (token == "") throw new FormatException();
        if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
        var value = (string?)(parameters.GetValue(token, StringComparison.OrdinalIgnoreCase) ?? throw new FormatException()) ?? "";
        return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : value;
    }

    static double Num(object v) => v is double d ? d : throw new FormatException();

    bool At(char c)
    {
        if (_at < text.Length && text[_at] == c) { _at++; return true; }
        return false;
    }

    void Skip()
    {
        while (_at < text.Length && char.IsWhiteSpace(text[_at])) _at++;
    }
}
