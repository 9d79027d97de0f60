// Stand-in for MAUI's Android platform services: secure storage kept in a file, connectivity that the
// device switches, and handlers whose MauiContext answers alerts and prompts on the device's screen.
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace AndroidStub;

/// <summary>
/// Values are kept as plain JSON text in the file at the path, unlike MAUI's Android secure
/// storage, which encrypts them.
/// </summary>
sealed class DeviceSecureStorage(string path) : ISecureStorage
{
    static readonly object fileLock = new();

    // Android's secure storage answers on a worker thread.
    public Task<string> GetAsync(string key) => Task.Run(() => Read().GetValueOrDefault(key));

    public Task SetAsync(string key, string value) => Task.Run(() => Change(values => values[key] = value));

    public bool Remove(string key)
    {
        var removed = false;
        Change(values => removed = values.Remove(key));
        return removed;
    }

    public void RemoveAll() => Change(values => values.Clear());

    Dictionary<string, string> Read()
    {
        lock (fileLock)
            return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new();
    }

    void Change(Action<Dictionary<string, string>> change)
    {
        lock (fileLock)
        {
            var values = Read();
            change(values);
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }
    }
}

sealed class DeviceConnectivity : IConnectivity
{
    bool online = true;

    public bool Online
    {
        get => online;
        set
        {
            online = value;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
        }
    }

    public NetworkAccess NetworkAccess => online ? NetworkAccess.Internet : NetworkAccess.None;

    public IEnumerable<ConnectionProfile> ConnectionProfiles => online ? [ConnectionProfile.WiFi] : [];

    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
}

/// <summary>
/// The services of the device's MauiContext: the alert and prompt delegates that MAUI asks for,
/// and the app's own services for the rest.
/// </summary>
sealed class DeviceServices(IServiceProvider services, AndroidDevice device) : IKeyedServiceProvider
{
    public object GetService(Type serviceType) => services.GetService(serviceType);

    public object GetKeyedService(Type serviceType, object serviceKey) => serviceKey switch
    {
        "Microsoft.Maui.Controls.DisplayAlert" => (Func<Page, AlertArguments, Task<bool>>)((_, alert) => device.ShowAlert(alert)),
        "Microsoft.Maui.Controls.DisplayPrompt" => (Func<Page, PromptArguments, Task<string>>)((_, prompt) => device.ShowPrompt(prompt)),
        _ => (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey)
    };

    public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service {serviceType} for key {serviceKey}.");
}

sealed class PageHandler() : ViewHandler<IView, object>(new PropertyMapper<IView, PageHandler>())
{
    /// <summary>
    /// The platform view is a bare object here, where MAUI's Android page handler creates a real
    /// Android view.
    /// </summary>
    protected override object CreatePlatformView() => new object();
}

sealed class WindowHandler() : ElementHandler<IElement, object>(new PropertyMapper<IElement, WindowHandler>())
{
    protected override object CreatePlatformElement() => new object();
}
