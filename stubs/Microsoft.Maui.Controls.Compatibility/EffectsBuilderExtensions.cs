// Stand-in for Microsoft.Maui.Controls.Compatibility's effect registration: registers the
// [ExportEffect]s of the given assemblies under their [ResolutionGroupName].
using System.Reflection;
using Microsoft.Maui.Controls.Internals;

namespace Microsoft.Maui.Controls.Compatibility.Hosting;

public static class EffectsBuilderExtensions
{
    public static IEffectsBuilder AddCompatibilityEffects(this IEffectsBuilder builder, params Assembly[] assemblies)
    {
        foreach (var assembly in assemblies)
        {
            var effects = assembly.GetCustomAttributes<ExportEffectAttribute>().ToArray();
            if (effects.Length > 0)
                Registrar.RegisterEffects(assembly.GetCustomAttribute<ResolutionGroupNameAttribute>()?.ShortName ?? assembly.FullName, effects);
        }
        return builder;
    }
}
