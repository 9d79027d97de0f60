/*
 * Gives each test a freshly started app whose screen output goes to a StringWriter, whose secure
 * storage lives in a temp file unique to the test, and whose HTTP and push calls land in in-memory
 * fakes. A test calls Start once, optionally with saved settings JSON. It then drives the device
 * with Do and checks Screen, CurrentPage, Saved, Cloud.Requests and Pushes.Messages. Start
 * overwrites the static AndroidDevice settings, App.httpClient and the DependencyService
 * registration, so tests cannot share a process in parallel, and the assembly attribute turns
 * parallel runs off. Dispose deletes the storage file.
 */
using Android.Runtime;
using AndroidStub;
using MelnoTor.Models;
using MelnoTor.Services;
using Newtonsoft.Json;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelnoTor.Tests;

/// <summary>
/// Starts the app as example/ does, on a fresh device whose cloud answers come from FakeCloud
/// through App.httpClient.
/// </summary>
public abstract class AppTest : IDisposable
{
    protected readonly FakeCloud Cloud = new();
    protected readonly PushRecorder Pushes = new();
    protected readonly StringWriter Screen = new();
    protected readonly string StorageFile = Path.Combine(Path.GetTempPath(), $"device-{Guid.NewGuid()}.json");
    protected AndroidDevice Device;

    protected void Start(string savedSettings = null)
    {
        // The settings are written before the device starts, so its secure storage finds them as
        // if kept from an earlier run.
        if (savedSettings != null)
            File.WriteAllText(StorageFile, savedSettings);
        // StorageFile is read by the device constructor that OnCreate runs, so these must be set
        // before OnCreate.
        AndroidDevice.StorageFile = StorageFile;
        AndroidDevice.Output = Screen;
        // It is registered before the app starts, so a DependencyService lookup of
        // IPushOverService gets the recorder.
        DependencyService.RegisterSingleton<IPushOverService>(Pushes);
        // This replaces the static client, so requests the app sends through it are answered in
        // memory by Cloud and never reach the network.
        App.httpClient = new HttpClient(Cloud) { BaseAddress = new Uri("https://demo.gposdev.example/12/api/") };
        new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
        new MainActivity().OnCreate(null);
        Device = AndroidDevice.Current;
    }

    protected void Do(params string[] commands)
    {
        foreach (var command in commands)
            Device.Do(command);
    }

    protected Page CurrentPage => Shell.Current.CurrentPage;

    /// <summary>
    /// Only the storage file is deleted; the static device settings stay as they are until the next
    /// Start.
    /// </summary>
    public void Dispose() => File.Delete(StorageFile);

    /// <summary>
    /// Reads the storage file back as a map of key to string value; if nothing was ever saved, the
    /// file is missing and this throws.
    /// </summary>
    protected Dictionary<string, string> Saved() =>
        JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(StorageFile));
}

public sealed class PushRecorder : IPushOverService
{
    public readonly List<string> Messages = new();

    public Task PushMessageAsync(string message, string userKey = null, string api_Token = null)
    {
        Messages.Add(message);
        return Task.CompletedTask;
    }
}

/// <summary>
/// The store's cloud API in memory, as App.httpClient's handler. Answer, when set, answers first.
/// </summary>
public sealed class FakeCloud : HttpMessageHandler
{
    public readonly List<AppointmentDto> Appointments = new();
    public readonly List<(string Method, string Path, string Body)> Requests = new();
    public Func<HttpRequestMessage, HttpResponseMessage> Answer;
    public List<ProviderDto> Providers = new() { new() { Id = 7, Name = "Ana" }, new() { Id = 9, Name = "" } };
    public List<CategoryDto> Categories = new();

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The body is read before routing so that Requests logs it; a request without content logs
        // null.
        var body = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
        var path = request.RequestUri.PathAndQuery.Split("/api/")[1];
        Requests.Add((request.Method.Method, path, body));
        // If Answer returns null, the request falls through to the default routing, so a test can
        // override only some requests.
        if (Answer?.Invoke(request) is { } answer)
            return answer;
        // Routing drops the query, so GET appointments?startDate=... returns every stored
        // appointment unfiltered. An unknown id answers 200 with null. Any method other than GET
        // or POST replaces the stored appointment whose Id matches the body's.
        return (request.Method.Method, path.Split('?')[0]) switch
        {
            ("GET", "providers") => Json(Providers),
            ("GET", "categories") => Json(Categories),
            ("GET", "appointments") => Json(Appointments),
            ("GET", var one) => Json(Appointments.Find(x => $"appointments/{x.Id}" == one)),
            ("POST", _) => Json(Add(Appointment(body)), System.Net.HttpStatusCode.Created),
            _ => Json(Appointments[Appointments.FindIndex(x => x.Id == Appointment(body).Id)] = Appointment(body))
        };
    }

    public AppointmentDto Add(AppointmentDto appointment)
    {
        // The Id is the count plus one, e.g. 3 when two are already stored, and Status becomes New
        // when the body had none.
        appointment.Id = Appointments.Count + 1;
        appointment.Status ??= "New";
        Appointments.Add(appointment);
        return appointment;
    }

    /// <summary>
    /// DateTimeZoneHandling.Local turns UTC times in the JSON into local ones, so stored
    /// appointments hold local times.
    /// </summary>
    public static AppointmentDto Appointment(string json) =>
        JsonConvert.DeserializeObject<AppointmentDto>(json, new JsonSerializerSettings { DateTimeZoneHandling = DateTimeZoneHandling.Local });

    public static HttpResponseMessage Json(object value, System.Net.HttpStatusCode status = System.Net.HttpStatusCode.OK) =>
        new(status) { Content = new StringContent(JsonConvert.SerializeObject(value)) };
}
