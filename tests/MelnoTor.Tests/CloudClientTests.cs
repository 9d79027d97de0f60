/*
 * Drives the app through AppTest and its fake cloud, where Cloud.Answer replaces a reply and
 * Cloud.Requests records each request. The last three tests use the real HTTP stack instead: Proxy
 * takes over HttpClient's default proxy, so the first request line and each destination can be
 * read with no server answering.
 */
using System.Net;
using System.Net.Sockets;
using System.Web;
using MelnoTor.Helpers;
using MelnoTor.Models;
using MelnoTor.Services;

namespace MelnoTor.Tests;

public class CloudClientTests : AppTest
{
    SchedulerViewModel Scheduler => (SchedulerViewModel)CurrentPage.BindingContext;

    // The calls run off the UI thread, as a caller with no UI would make them.
    static T Off<T>(Func<Task<T>> call) => Task.Run(call).GetAwaiter().GetResult();

    [Fact]
    public void AGetOfflineOrWithANullBodyGivesAnEmptyResultAndAPushNotice()
    {
        Cloud.Add(new AppointmentDto { ProviderName = "Ana" });
        Start();
        Do("back", "offline", "tap Week View");
        Assert.Empty(Scheduler.myWeekView.DataStorage.AppointmentItems);
        Assert.Equal(["https://demo.gposdev.example/12/api/: [GET] Not connected to internet"], Pushes.Messages);

        // A body of literal JSON null deserializes to no object, which the client reports with a
        // push notice.
        Cloud.Answer = request => new HttpResponseMessage { Content = new StringContent("null") };
        Do("online", "tap Week View");
        Assert.Empty(Scheduler.myWeekView.DataStorage.AppointmentItems);
        Assert.EndsWith("[GET] return object is null", Pushes.Messages[^1]);
    }

    [Fact]
    public void APostCountsOnlyCreatedAsSuccess()
    {
        Start();
        var cloud = DependencyService.Get<IPrinozoCloudService>();
        Assert.StartsWith("{", Off(() => cloud.PostNewAppointmentAsync(new AppointmentDto())));

        // With 200 OK instead of Created, the result is the body after the four-colon prefix the
        // assertion expects.
        Cloud.Answer = request => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("taken") };
        Assert.Equal("::::taken", Off(() => cloud.PostNewAppointmentAsync(new AppointmentDto())));
    }

    [Fact]
    public void ARequestThatFailsIsTriedAgain()
    {
        Start();
        var failures = 1;
        // The decrement happens after the comparison: the first request sees 1 and throws, and the
        // second sees 0 and returns null. The providers then arrive, so exactly two providers
        // requests are recorded.
        Cloud.Answer = request => failures-- > 0 ? throw new HttpRequestException("reset") : null;

        var providers = Off(() => DependencyService.Get<IPrinozoCloudService>().GetProvidersAsync());

        Assert.Equal("Ana", providers[0].Name);
        Assert.Equal(2, Cloud.Requests.Count(x => x.Path == "providers"));
    }

    [Fact]
    public void RemindersAreAskedForAndTheServersTextReturned()
    {
        Start();
        Cloud.Answer = request => FakeCloud.Json("2 appointment reminders sent");

        Assert.Equal("2 appointment reminders sent", Off(() => new PrinozoCloudService().SendAppointmentRemindersAsync()));
        // The path is unescaped before comparing, so the check does not depend on how the query
        // was encoded.
        Assert.Equal("appointments?smsUser=<SMS_USER>", Uri.UnescapeDataString(Cloud.Requests[^1].Path));
    }

    [Fact]
    public void ACallRightAfterTheServiceIsBuiltWaitsForTheClientOfTheSavedSettings()
    {
        Start("""{"HostServer":"demo","StoreId":"12"}""");
        // With the shared client cleared, the service must build its own, and the proxy created
        // next is in place before that happens.
        App.httpClient = null;
        using var proxy = new Proxy();

        Application.Current.Dispatcher.Dispatch(async () => await new PrinozoCloudService().GetProvidersAsync());
        Device.WaitUntilIdle();

        // An HTTPS request through a proxy opens with CONNECT host:port, which shows the host the
        // saved settings led to.
        Assert.Equal("CONNECT demo.storecloud.example:443 HTTP/1.1", proxy.FirstLine());
    }

    [Fact]
    public void APushNoticeGoesToPushoverWithItsTextEscaped()
    {
        using var proxy = new Proxy();
        // The task is discarded, not awaited; FirstLine waits up to ten seconds for the request to
        // reach the proxy.
        _ = new PushOverService().PushMessageAsync("Nails & Spa #12: 3+ retries");

        Assert.Equal("CONNECT api.pushover.net:443 HTTP/1.1", proxy.FirstLine());
        // The CONNECT line carries only the host and port, so the escaped message is read from the
        // query of the destination GetProxy recorded.
        Assert.Equal("Nails & Spa #12: 3+ retries", HttpUtility.ParseQueryString(proxy.Destinations[0].Query)["message"]);
    }

    /// <summary>
    /// HttpClient's default proxy, on this machine: it notes each request's address and reads the
    /// first line that reaches it, then refuses all.
    /// </summary>
    sealed class Proxy : IWebProxy, IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        /// </summary>
        readonly TcpListener listener = new(IPAddress.Loopback, 0);
        readonly IWebProxy defaultProxy = HttpClient.DefaultProxy;
        readonly Task<string> firstLine;
        readonly Uri address;
        public readonly List<Uri> Destinations = new();

        public Proxy()
        {
            listener.Start();
            address = new Uri($"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}");
            HttpClient.DefaultProxy = this;
            // Accepts only the first connection, then stops listening so later ones are refused,
            // and returns the first line sent on it.
            firstLine = Task.Run(async () =>
            {
                using var connection = await listener.AcceptTcpClientAsync();
                listener.Stop();
                return await new StreamReader(connection.GetStream()).ReadLineAsync();
            });
        }

        /// <summary>
        /// Returns null after ten seconds with no request, so the assertion fails instead of
        /// hanging.
        /// </summary>
        public string FirstLine() => firstLine.Wait(TimeSpan.FromSeconds(10)) ? firstLine.Result : null;

        public Uri GetProxy(Uri destination)
        {
            Destinations.Add(destination);
            return address;
        }

        public bool IsBypassed(Uri host) => false;

        public ICredentials Credentials { get; set; }

        public void Dispose()
        {
            // Puts back the proxy saved at construction for later tests.
            HttpClient.DefaultProxy = defaultProxy;
            listener.Stop();
        }
    }
}
