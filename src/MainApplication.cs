/*
 * Android application entry point that hands app construction to MauiProgram.CreateMauiApp,
 * forwarding the JNI handle to the base class.
 */
using Android.App;
using Android.Runtime;

namespace MelnoTor;

[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(nint handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
