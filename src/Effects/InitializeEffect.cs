using System.Linq;
using Microsoft.Maui.Controls;

namespace MelnoTor.Effects;

/// <summary>
/// Platform set-up of the element it is on. Setting Init to true attaches the effect; a platform
/// effect exported as "MelnoTor.InitializeEffect" does the work.
/// </summary>
public class InitializeEffect : RoutingEffect
{
	public static readonly BindableProperty InitProperty =
		BindableProperty.CreateAttached("Init", typeof(bool), typeof(InitializeEffect), false, propertyChanged: OnInitChanged);

	public InitializeEffect() : base("MelnoTor.InitializeEffect")
	{
	}

	public static bool GetInit(BindableObject view) => (bool)view.GetValue(InitProperty);

	public static void SetInit(BindableObject view, bool value) => view.SetValue(InitProperty, value);

	static void OnInitChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is Element element && (bool)newValue && !element.Effects.OfType<InitializeEffect>().Any())
		{
			element.Effects.Add(new InitializeEffect());
		}
	}
}
