/*
 * Builds the MAUI app. It turns on DevExpress controls, sets App as the application, registers
 * four font files under aliases, and adds compatibility effects. It then registers the edit page
 * and view model as scoped services and the cloud service as a single shared instance in the app's
 * service container.
 */
using Microsoft.Extensions.Logging;
using DevExpress.Maui;
using MelnoTor.Services;
using MelnoTor.Helpers;
using MelnoTor.Models;
using Microsoft.Maui.Controls.Compatibility.Hosting;

namespace MelnoTor
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseDevExpress()
                .UseMauiApp<App>()
                .ConfigureFonts(fonts =>
                {
                    // The first argument is the font file and the second is the alias that styles
                    // use to refer to it.
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("univia-pro-regular.ttf", "Univia-Pro");
                    fonts.AddFont("roboto-bold.ttf", "Roboto-Bold");
                    fonts.AddFont("roboto-regular.ttf", "Roboto");
                })
                .ConfigureEffects(effects =>
                {
                    // Compatibility effects are looked for in every assembly loaded into the
                    // current domain at this point.
                    effects.AddCompatibilityEffects(AppDomain.CurrentDomain.GetAssemblies());
                });
            
            builder.Services.AddScoped<EditAppointmentPage>();
            builder.Services.AddScoped<EditAppointmentViewModel>();
            builder.Services.AddSingleton<IPrinozoCloudService, PrinozoCloudService>();
            return builder.Build();
        }
    }
}
