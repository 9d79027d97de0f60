// Stand-in for the store's cloud API (https://{HostServer}.<domain>/{StoreId}/api/) and for Pushover.
// It listens on 127.0.0.1 as the HTTP proxy that the app is given: each CONNECT, whatever its host, is
// piped to this server's own HTTPS endpoint, whose certificate it makes at start.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;

const int ProxyPort = 5580;
const int HttpsPort = 5581;
string[] hostNames = ["*.store-cloud.example", "*.gposdev.example", "*.storecloud.example", "api.pushover.net"];

var certificate = MakeCertificate();
File.WriteAllText("storecloud.pem", certificate.ExportCertificatePem());

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, HttpsPort, listen => listen.UseHttps(certificate)));
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();

var store = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "store.json")));
var appointments = new List<JsonObject>();
foreach (var seed in store["appointments"].AsArray().Select(x => x.AsObject().DeepClone().AsObject()))
{
    var start = DateTime.Today.AddDays((int)seed["InDays"]) + TimeSpan.Parse((string)seed["At"]);
    seed["StartTime"] = start;
    seed["EndTime"] = start.AddMinutes((int)seed["Minutes"]);
    seed.Remove("InDays");
    seed.Remove("At");
    seed.Remove("Minutes");
    seed["Id"] = appointments.Count + 1;
    Store(seed);
    appointments.Add(seed);
}

app.MapGet("/{storeId}/api/providers", () => Results.Json(store["providers"]));
app.MapGet("/{storeId}/api/categories", () => Results.Json(store["categories"]));

app.MapGet("/{storeId}/api/appointments", (HttpRequest request) =>
{
    lock (appointments)
    {
        if (request.Query.ContainsKey("smsUser"))
        {
            var due = appointments.Where(x => Time(x, "StartTime") >= DateTime.Now && Time(x, "StartTime") < DateTime.Now.AddHours(24)
                && (string)x["Status"] is "New" or "Confirmed").ToList();
            due.ForEach(x => x["Status"] = "Reminded");
            return Results.Json($"{due.Count} appointment reminders sent");
        }
        var from = DateTime.Parse(request.Query["startDate"], CultureInfo.InvariantCulture);
        var to = DateTime.Parse(request.Query["endDate"], CultureInfo.InvariantCulture);
        return Results.Json(appointments.Where(x => Time(x, "StartTime") >= from && Time(x, "StartTime") <= to).ToList());
    }
});

app.MapGet("/{storeId}/api/appointments/{id:int}", (int id) =>
{
    lock (appointments)
        return appointments.Find(x => (int)x["Id"] == id) is { } found ? Results.Json(found) : Results.NotFound();
});

app.MapPost("/{storeId}/api/appointments", (JsonObject appointment) =>
{
    lock (appointments)
    {
        appointment["Id"] = appointments.Select(x => (int)x["Id"]).DefaultIfEmpty().Max() + 1;
        appointment["Status"] ??= "New";
        Store(appointment);
        appointments.Add(appointment);
        return Results.Created($"appointments/{appointment["Id"]}", appointment);
    }
});

app.MapPut("/{storeId}/api/appointments", (JsonObject appointment) =>
{
    lock (appointments)
    {
        var index = appointments.FindIndex(x => (int)x["Id"] == (int)appointment["Id"]);
        if (index < 0)
            return Results.NotFound();
        Store(appointment);
        appointments[index] = appointment;
        return Results.Json(appointment);
    }
});

// Token, user and message are bound from the query string, and every token and user gets status 1,
// whereas Pushover answers an invalid token or user with status 0 and an error.
app.MapPost("/1/messages.json", (string token, string user, string message) =>
{
    Console.WriteLine($"PUSHOVER to {user}: {message}");
    return Results.Json(new { status = 1, request = Guid.NewGuid().ToString() });
});

_ = Task.Run(RunProxy);
Console.WriteLine($"StoreCloud: proxy on http://127.0.0.1:{ProxyPort}, certificate in {Path.GetFullPath("storecloud.pem")}");
app.Run();

// The app sends times in UTC; they are kept and answered in this machine's local time, as the app shows them.
static DateTime Time(JsonObject appointment, string name)
{
    var time = appointment[name].GetValue<DateTime>();
    return time.Kind == DateTimeKind.Utc ? time.ToLocalTime() : time;
}

static void Store(JsonObject appointment)
{
    appointment["StartTime"] = DateTime.SpecifyKind(Time(appointment, "StartTime"), DateTimeKind.Unspecified);
    appointment["EndTime"] = DateTime.SpecifyKind(Time(appointment, "EndTime"), DateTimeKind.Unspecified);
}

X509Certificate2 MakeCertificate()
{
    using var key = RSA.Create(2048);
    var request = new CertificateRequest("CN=StoreCloud stand-in", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    var names = new SubjectAlternativeNameBuilder();
    foreach (var name in hostNames)
        names.AddDnsName(name);
    request.CertificateExtensions.Add(names.Build());
    request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
    using var made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
    return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
}

async Task RunProxy()
{
    var listener = new TcpListener(IPAddress.Loopback, ProxyPort);
    listener.Start();
    while (true)
        _ = Tunnel(await listener.AcceptTcpClientAsync());
}

static async Task Tunnel(TcpClient client)
{
    using (client)
    {
        var stream = client.GetStream();
        var head = new StringBuilder();
        var one = new byte[1];
        while (!head.ToString().EndsWith("\r\n\r\n") && await stream.ReadAsync(one) == 1)
            head.Append((char)one[0]);
        if (!head.ToString().StartsWith("CONNECT "))
        {
            await stream.WriteAsync("HTTP/1.1 405 Method Not Allowed\r\nContent-Length: 0\r\n\r\n"u8.ToArray());
            return;
        }
        await stream.WriteAsync("HTTP/1.1 200 Connection established\r\n\r\n"u8.ToArray());
        using var server = new TcpClient();
        await server.ConnectAsync(IPAddress.Loopback, HttpsPort);
        var upstream = server.GetStream();
        await Task.WhenAny(stream.CopyToAsync(upstream), upstream.CopyToAsync(stream));
    }
}
