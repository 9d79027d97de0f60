// The start: does what Android does when the app is launched, then hands the console to the device.
using Android.Runtime;
using AndroidStub;
using MelnoTor;

var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
application.OnCreate();
new MainActivity().OnCreate(null);
AndroidDevice.Current.Run(Console.In);
