using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace MelnoTor.Effects;

/// <summary>
/// Tints an image. Setting TintColor attaches the effect to the element; a platform effect
/// exported as "MelnoTor.TintEffect" does the drawing.
/// </summary>
public class TintEffect : RoutingEffect
{
	public static readonly BindableProperty TintColorProperty =
		BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(TintEffect), null, propertyChanged: OnTintColorChanged);

	public TintEffect() : base("MelnoTor.TintEffect")
	{
	}

	public static Color GetTintColor(BindableObject view) => (Color)view.GetValue(TintColorProperty);

	public static void SetTintColor(BindableObject view, Color value) => view.SetValue(TintColorProperty, value);

	static void OnTintColorChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is Element element && !element.Effects.OfType<TintEffect>().Any())
		{
			element.Effects.Add(new TintEffect());
		}
	}
}
