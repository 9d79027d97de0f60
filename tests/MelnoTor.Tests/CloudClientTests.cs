using System.Net;
using System.Net.Sockets;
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
        Assert.StartsWith("{", Off(() => cloud.PostNewAppoimentAsync(new AppointmentDto())));

        Cloud.Answer = request => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("taken") };
        Assert.Equal("::::taken", Off(() => cloud.PostNewAppoimentAsync(new AppointmentDto())));
    }

    [Fact]
    public void ARequestThatFailsIsTriedAgain()
    {
        Start();
        var failures = 1;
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
        Assert.Equal("appointments?smsUser=<SMS_USER>", Uri.UnescapeDataString(Cloud.Requests[^1].Path));
    }

    [Fact]
    public void APushNoticeGoesToPushover()
    {
        var proxy = new TcpListener(IPAddress.Loopback, 0);
        proxy.Start();
        var defaultProxy = HttpClient.DefaultProxy;
        HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{((IPEndPoint)proxy.LocalEndpoint).Port}");
        try
        {
            _ = new PushOverService().PushMessageAsync("down");
            using var connection = proxy.AcceptTcpClient();
            Assert.Equal("CONNECT api.pushover.net:443 HTTP/1.1", new StreamReader(connection.GetStream()).ReadLine());
        }
        finally
        {
            HttpClient.DefaultProxy = defaultProxy;
            proxy.Stop();
        }
    }
}
