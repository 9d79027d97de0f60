// Stand-in for DevExpress.Maui's builder extension: the stand-in controls need no handlers.
namespace DevExpress.Maui;

public static class MauiAppBuilderExtensions
{
    public static MauiAppBuilder UseDevExpress(this MauiAppBuilder builder) => builder;
}
