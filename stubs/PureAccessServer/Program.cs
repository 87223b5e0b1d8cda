// Stand-in for the access-control cloud that PANRServ talks to; it is not the real service.
// It answers the REST calls of PureAccessDao over HTTPS with Basic auth from PureAccessServer.json
// (held in memory), and serves STOMP 1.2 over the websocket at /websocket/secure. A door command
// (PUT /api/v2/accesspoints/commands) changes the access point and is published as an activity
// MESSAGE on /topic/tenant-{id}-access-points-activity. A JSON line typed on standard input,
// {"topic":"access-points-alert","body":{...}}, is published on /topic/tenant-{id}-{topic}
// (a topic that starts with "/" is taken as the whole destination).
// Start: dotnet run --project stubs/PureAccessServer -- --port 8443 [--data file.json]
// At first start it makes a self-signed certificate for localhost and 127.0.0.1 and writes it
// beside the program as PureAccessServer.pfx and PureAccessServer.crt (for Mono's cert-sync).
using System.Collections.Concurrent;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
int port = builder.Configuration.GetValue("port", 8443);
string dataPath = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "PureAccessServer.json");
JsonObject data = JsonNode.Parse(File.ReadAllText(dataPath))!.AsObject();
X509Certificate2 certificate = LoadOrMakeCertificate(AppContext.BaseDirectory);
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, l => l.UseHttps(certificate)));

var app = builder.Build();
app.UseWebSockets();
var sessions = new ConcurrentDictionary<StompSession, bool>();
long messageId = 0, activityId = 0;
JsonObject login = data["login"]!.AsObject();
JsonObject tenant = data["tenant"]!.AsObject();
long tenantId = (long)tenant["Id"]!;
JsonArray users = data["users"]!.AsArray();
JsonArray accessPoints = data["accessPoints"]!.AsArray();

// Every call carries Basic auth with the login of the data file.
app.Use(async (ctx, next) =>
{
    string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{login["username"]}:{login["password"]}"));
    if (ctx.Request.Headers.Authorization.ToString() != expected)
    {
        Console.WriteLine($"401 {ctx.Request.Method} {ctx.Request.Path}");
        ctx.Response.StatusCode = 401;
        ctx.Response.Headers.WWWAuthenticate = "Basic realm=\"PureAccess\"";
        await ctx.Response.WriteAsJsonAsync(new { errorMessage = "Bad credentials" });
        return;
    }
    Console.WriteLine($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString}");
    await next();
});

app.MapPost("/api/v0/authentication/pingPureAccessForPanrServ", () => Results.Text(login["userId"]!.ToString()));

app.MapGet("/api/v0/activedirectory/getTenantForActiveDirectoryByUser", () => Results.Json(new JsonObject { ["Id"] = tenantId, ["Name"] = tenant["Name"]!.ToString() }));

app.MapGet("/api/v2/users", (HttpRequest req) =>
{
    bool images = IncludeImages(req);
    var ids = req.Query["userIds"].SelectMany(v => (v ?? "").Split(',')).Select(v => long.TryParse(v, out long id) ? id : -1).Where(id => id >= 0).ToList();
    lock (data)
        return Results.Json(new JsonArray(users.Where(u => ids.Count == 0 || ids.Contains((long)u!["Id"]!))
            .Skip(QueryInt(req, "offset", 0)).Take(QueryInt(req, "limit", 500)).Select(u => UserJson(u!, images)).ToArray()));
});

app.MapGet("/api/v2/users/{id:long}", (long id, HttpRequest req) =>
{
    lock (data)
    {
        var user = users.FirstOrDefault(u => (long)u!["Id"]! == id);
        return user == null ? NotFound($"user {id} not found") : Results.Json(UserJson(user, IncludeImages(req)));
    }
});

app.MapGet("/api/v2/accesspoints", (HttpRequest req) =>
{
    lock (data)
        return Results.Json(new JsonArray(accessPoints.Skip(QueryInt(req, "offset", 0)).Take(QueryInt(req, "limit", 500)).Select(a => AccessPointJson(a!)).ToArray()));
});

app.MapGet("/api/v2/accesspoints/status", (HttpRequest req) =>
{
    var ids = req.Query["accessPointIds"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToList();
    lock (data)
        return Results.Json(new JsonArray(accessPoints.Where(a => ids.Contains((long)a!["Id"]!)).Select(a => StatusJson(a!)).ToArray()));
});

app.MapGet("/api/v2/accesspoints/{id:long}", (long id) =>
{
    lock (data)
    {
        var accessPoint = FindAccessPoint(id);
        return accessPoint == null ? NotFound($"access point {id} not found") : Results.Json(AccessPointJson(accessPoint));
    }
});

// Body: [{"id":11,"command":"admit"}], command admit, unlock, lockdown or setnormal.
app.MapPut("/api/v2/accesspoints/commands", async (HttpRequest req) =>
{
    JsonArray commands = (await JsonNode.ParseAsync(req.Body))!.AsArray();
    var published = new List<(string, JsonObject)>();
    var statuses = new JsonArray();
    lock (data)
    {
        // All commands are checked before any of them changes a door.
        foreach (var command in commands)
        {
            if (FindAccessPoint((long)command!["id"]!) == null)
                return NotFound($"access point {command["id"]} not found");
            if (LockStatusAfter(command["command"]!.ToString(), "") == null)
                return Results.Json(new { errorMessage = $"unknown command {command["command"]}" }, statusCode: 400);
        }
        foreach (var command in commands)
        {
            long id = (long)command!["id"]!;
            string name = command["command"]!.ToString();
            var accessPoint = FindAccessPoint(id)!;
            string lockStatus = LockStatusAfter(name, accessPoint["LockStatus"]!.ToString())!;
            string now = DateTime.UtcNow.ToString("o");
            accessPoint["LockStatus"] = lockStatus;
            accessPoint["LastCommand"] = name;
            accessPoint["UpdatedTime"] = now;
            if (name == "admit")
                accessPoint["LastOpenStatusTime"] = now;
            statuses.Add(StatusJson(accessPoint));
            Console.WriteLine($"access point {id} ({accessPoint["Name"]}): {name}, LockStatus {lockStatus}");
            published.Add(("access-points-activity", new JsonObject
            {
                ["Id"] = ++activityId, ["EventType"] = name, ["AccessPointId"] = id, ["AccessPointName"] = accessPoint["Name"]!.ToString(),
                ["UserId"] = (long)login["userId"]!, ["DisplayName"] = login["displayName"]!.ToString(),
                ["CredentialValue"] = "Remote Unlock", ["CredentialLabel"] = "Remote Unlock-Web User", ["CredentialType"] = "Remote",
                ["CredentialValid"] = true, ["IsBadge"] = false, ["ToggleUnlock"] = name == "unlock", ["ToggleLock"] = name == "lockdown",
                ["TenantId"] = tenantId, ["Time"] = now, ["CTime"] = now, ["UTime"] = now, ["TimezoneId"] = tenant["TimezoneId"]?.ToString()
            }));
        }
    }
    foreach (var (topic, body) in published)
        await Publish(topic, body);
    return Results.Json(statuses, statusCode: 202);
});

app.Map("/websocket/secure", async (HttpContext ctx) =>
{
    if (!ctx.WebSockets.IsWebSocketRequest)
    {
        ctx.Response.StatusCode = 400;
        return;
    }
    var session = new StompSession(await ctx.WebSockets.AcceptWebSocketAsync());
    sessions[session] = true;
    Console.WriteLine("websocket opened");
    try
    {
        await session.Run();
    }
    catch (Exception e) when (e is WebSocketException or OperationCanceledException)
    {
    }
    sessions.TryRemove(session, out _);
    Console.WriteLine("websocket closed");
});

// Standard input: one JSON line {"topic":"...","body":{...}} per message.
new Thread(() =>
{
    string? line;
    while ((line = Console.ReadLine()) != null)
    {
        if (line.Trim().Length == 0)
            continue;
        try
        {
            var message = JsonNode.Parse(line)!.AsObject();
            string topic = message["topic"]!.ToString();
            var body = message["body"]!.AsObject();
            // Like the cloud's own events, a typed activity or alert gets the current time (and an
            // activity the tenant's time zone) when it has none.
            if (topic.EndsWith("access-points-activity") || topic.EndsWith("access-points-alert"))
                body["CTime"] ??= DateTime.UtcNow.ToString("o");
            if (topic.EndsWith("access-points-activity"))
                body["TimezoneId"] ??= tenant["TimezoneId"]?.ToString();
            // A connection change typed by hand is also kept as the access point's state.
            if (topic.EndsWith("access-points-connected") && body["AccessPointId"] != null && body["IsConnected"] != null)
                lock (data)
                {
                    var accessPoint = FindAccessPoint((long)body["AccessPointId"]!);
                    if (accessPoint != null)
                        accessPoint["IsConnected"] = (bool)body["IsConnected"]!;
                }
            Publish(topic, body).Wait();
        }
        catch (Exception e)
        {
            Console.WriteLine("not published: " + e.Message + " (type {\"topic\":\"access-points-alert\",\"body\":{...}})");
        }
    }
}) { IsBackground = true }.Start();

Console.WriteLine($"PureAccessServer (stand-in) on https://127.0.0.1:{port}, websocket wss://127.0.0.1:{port}/websocket/secure, tenant {tenantId}, data {dataPath}");
app.Run();

async Task Publish(string topic, JsonObject body)
{
    string destination = topic.StartsWith('/') ? topic : $"/topic/tenant-{tenantId}-{topic}";
    string json = body.ToJsonString();
    int count = 0;
    foreach (var session in sessions.Keys)
        foreach (var (subscriptionId, subscribed) in session.Subscriptions)
            if (subscribed == destination)
            {
                count++;
                await session.Send($"MESSAGE\nsubscription:{subscriptionId}\nmessage-id:{Interlocked.Increment(ref messageId)}\ndestination:{destination}\ncontent-type:application/json\ncontent-length:{Encoding.UTF8.GetByteCount(json)}\n\n{json}\0");
            }
    Console.WriteLine($"published to {count} subscription(s): {destination} {json}");
}

// An admit lets one person through: the door keeps its lock state.
static string? LockStatusAfter(string command, string lockStatus) => command switch { "admit" => lockStatus, "unlock" => "Unlocked", "lockdown" => "Lockdown", "setnormal" => "Locked", _ => null };

JsonNode? FindAccessPoint(long id) => accessPoints.FirstOrDefault(a => (long)a!["Id"]! == id);

static IResult NotFound(string message)
{
    Console.WriteLine("404 " + message);
    return Results.Json(new { errorMessage = message }, statusCode: 404);
}

// RestSharp sends the flag as "True".
static bool IncludeImages(HttpRequest req) => string.Equals(req.Query["includeImages"], "true", StringComparison.OrdinalIgnoreCase);

static int QueryInt(HttpRequest req, string name, int defaultValue) => int.TryParse(req.Query[name], out int value) ? value : defaultValue;

static JsonObject UserJson(JsonNode user, bool images)
{
    var json = user.DeepClone().AsObject();
    if (!images)
        json.Remove("UserImage");
    return json;
}

static JsonObject AccessPointJson(JsonNode a) => Pick(a, "Id", "Name", "Model", "MacAddress", "OpenStatus", "LockStatus", "IsConnected", "LastCommand");

static JsonObject StatusJson(JsonNode a)
{
    var json = Pick(a, "State", "LockStatus", "OpenStatus", "LastOpenStatusTime", "IsConnected", "LastConnectedTime", "CreatedTime", "UpdatedTime", "LastCommand");
    json["AccessPointId"] = a["Id"]!.DeepClone();
    return json;
}

static JsonObject Pick(JsonNode a, params string[] names)
{
    var json = new JsonObject();
    foreach (string name in names)
        if (a[name] != null)
            json[name] = a[name]!.DeepClone();
    return json;
}

static X509Certificate2 LoadOrMakeCertificate(string folder)
{
    string pfx = Path.Combine(folder, "PureAccessServer.pfx");
    if (!File.Exists(pfx))
    {
        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName("localhost");
        names.AddIpAddress(IPAddress.Loopback);
        // Mono matches the host against DNS names only, so 127.0.0.1 stands there too.
        names.AddDnsName("127.0.0.1");
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.KeyCertSign, true));
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        using var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
        File.WriteAllBytes(pfx, made.Export(X509ContentType.Pfx));
        string crt = Path.Combine(folder, "PureAccessServer.crt");
        File.WriteAllText(crt, made.ExportCertificatePem() + "\n");
        Console.WriteLine($"made certificate {crt}; let Mono trust it: cert-sync --user {crt}");
    }
    return X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
}

// One websocket client speaking STOMP 1.2: CONNECT/STOMP, SUBSCRIBE, UNSUBSCRIBE, DISCONNECT, heart-beats.
class StompSession(WebSocket ws)
{
    public ConcurrentDictionary<string, string> Subscriptions { get; } = new();
    readonly SemaphoreSlim sending = new(1, 1);

    public async Task Send(string frame)
    {
        await sending.WaitAsync();
        try
        {
            if (ws.State == WebSocketState.Open)
                await ws.SendAsync(Encoding.UTF8.GetBytes(frame), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        finally
        {
            sending.Release();
        }
    }

    public async Task Run()
    {
        var buffer = new byte[8192];
        var text = new StringBuilder();
        using var stop = new CancellationTokenSource();
        try
        {
            while (ws.State == WebSocketState.Open)
            {
                var result = await ws.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                    break;
                }
                text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                if (!result.EndOfMessage)
                    continue;
                // A message may hold several NUL-ended frames; lone line ends are heart-beats.
                string all = text.ToString();
                text.Clear();
                int end;
                while ((end = all.IndexOf('\0')) >= 0)
                {
                    string frame = all[..end].TrimStart('\r', '\n');
                    all = all[(end + 1)..];
                    if (frame.Length > 0 && !await Handle(frame, stop))
                        return;
                }
                text.Append(all.TrimStart('\r', '\n'));
            }
        }
        finally
        {
            stop.Cancel();
        }
    }

    async Task<bool> Handle(string frame, CancellationTokenSource stop)
    {
        var lines = frame.Split('\n');
        string command = lines[0].TrimEnd('\r');
        var headers = new Dictionary<string, string>();
        foreach (var line in lines.Skip(1).TakeWhile(l => l.TrimEnd('\r').Length > 0))
        {
            int colon = line.IndexOf(':');
            if (colon > 0)
                headers.TryAdd(line[..colon], line[(colon + 1)..].TrimEnd('\r'));
        }
        Console.WriteLine($"STOMP {command} {string.Join(" ", headers.Select(h => h.Key + ":" + h.Value))}");
        switch (command)
        {
            case "CONNECT":
            case "STOMP":
                if (headers.TryGetValue("accept-version", out var versions) && !versions.Split(',').Contains("1.2"))
                {
                    await Send("ERROR\nversion:1.2\ncontent-type:text/plain\n\nSupported protocol versions are 1.2\0");
                    return false;
                }
                // heart-beat cx,cy from the client: this side sends every max(cy, 10000) ms when cy > 0.
                var beat = headers.GetValueOrDefault("heart-beat", "0,0").Split(',');
                int wanted = beat.Length == 2 && int.TryParse(beat[1], out int cy) ? cy : 0;
                await Send("CONNECTED\nversion:1.2\nheart-beat:10000,0\nserver:PureAccessServer-stand-in/1.0\n\n\0");
                if (wanted > 0)
                    _ = HeartBeats(Math.Max(wanted, 10000), stop.Token);
                break;
            case "SUBSCRIBE":
                Subscriptions[headers["id"]] = headers["destination"];
                break;
            case "UNSUBSCRIBE":
                Subscriptions.TryRemove(headers["id"], out _);
                break;
            case "DISCONNECT":
                if (headers.TryGetValue("receipt", out var disconnectReceipt))
                    await Send($"RECEIPT\nreceipt-id:{disconnectReceipt}\n\n\0");
                await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                return false;
            default:
                await Send($"ERROR\ncontent-type:text/plain\n\nUnsupported frame {command}\0");
                return true;
        }
        if (headers.TryGetValue("receipt", out var receipt))
            await Send($"RECEIPT\nreceipt-id:{receipt}\n\n\0");
        return true;
    }

    async Task HeartBeats(int milliseconds, CancellationToken token)
    {
        try
        {
            while (!token.IsCancellationRequested)
            {
                await Task.Delay(milliseconds, token);
                await Send("\n");
            }
        }
        catch (Exception)
        {
        }
    }
}
