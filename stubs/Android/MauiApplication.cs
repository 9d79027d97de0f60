// Stand-in for MAUI's Android application and activity: what they do when Android creates them.
using Android.OS;
using Android.Runtime;
using AndroidStub;
using Microsoft.Extensions.DependencyInjection;

namespace Microsoft.Maui;

public abstract class MauiApplication : IPlatformApplication
{
    /// <summary>
    /// The handle and ownership are ignored here, whereas MAUI's Android application passes them to
    /// Android's Application base for its Java peer.
    /// </summary>
    protected MauiApplication(nint handle, JniHandleOwnership ownership)
    {
    }

    public static MauiApplication Current { get; private set; }

    public IServiceProvider Services { get; private set; }

    public IApplication Application { get; private set; }

    protected abstract MauiApp CreateMauiApp();

    public virtual void OnCreate()
    {
        AndroidDevice.Start();
        Services = CreateMauiApp().Services;
        Current = this;
        IPlatformApplication.Current = this;
        Application = Services.GetRequiredService<IApplication>();
    }
}

public class MauiAppCompatActivity
{
    // Public here, so that the host (example/) can call it as Android does.
    public virtual void OnCreate(Bundle savedInstanceState)
    {
        var context = new MauiContext(new DeviceServices(MauiApplication.Current.Services, AndroidDevice.Current));
        var window = MauiApplication.Current.Application.CreateWindow(new ActivationState(context));
        ((Element)window).Handler = Handler(new WindowHandler(), context);
        window.Created();
        window.Activated();
        var shell = (Shell)((Window)window).Page;
        shell.Handler = Handler(new PageHandler(), context);
        AndroidDevice.Current.Show(shell);
    }

    static T Handler<T>(T handler, IMauiContext context) where T : IElementHandler
    {
        handler.SetMauiContext(context);
        return handler;
    }
}
