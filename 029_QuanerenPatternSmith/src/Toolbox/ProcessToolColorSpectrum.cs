/*
 * Builds a fixed palette of HSL colors for tools: 10 hues × 4 saturations × 5 lightnesses, 200
 * colors in all, built on first read and reused.
 */
namespace Quaneren.PatternSmith.Toolbox
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using Quaneren.Core;

	public static class ProcessToolColorSpectrum
	{
		public static readonly int MaximumHues = 10;
		public static readonly int MaximumSaturations = 4;
		public static readonly int MaximumLights = 5;

		public static readonly int MaximumColors = MaximumHues * MaximumSaturations * MaximumLights;

		public static readonly ReadOnlyCollection<double> LightnessValues = new ReadOnlyCollection<double>(new[]
		{
			0.7,
			0.6,
			0.5,
			0.4,
			0.3
		});

		public static readonly ReadOnlyCollection<double> SaturationValues = new ReadOnlyCollection<double>(new[]
		{
			1.0,
			0.8,
			0.6,
			0.4
		});

		/// <summary>
		/// Lightness is the outer loop and hue the inner one, so index = light*40 + saturation*10 +
		/// hue. For example, index 57 gives lightness 0.6, saturation 0.8 and hue 0.7. Hue steps
		/// from 0 to 0.9, so 1.0 never repeats 0.
		/// </summary>
		private static IEnumerable<HSLColor> MakeColorSpectrum()
		{
			for (var lightIndex = 0; lightIndex < MaximumLights; lightIndex++)
			{
				var lightness = LightnessValues[lightIndex];
				for (var saturationIndex = 0; saturationIndex < MaximumSaturations; saturationIndex++)
				{
					var saturation = SaturationValues[saturationIndex];
					for (var hueIndex = 0; hueIndex < MaximumHues; hueIndex++)
					{
						var hue = 1.0 / MaximumHues * hueIndex;
						yield return new HSLColor(hue, saturation, lightness);
					}
				}
			}
		}

		private static ReadOnlyCollection<HSLColor> _availableColors;

		public static ReadOnlyCollection<HSLColor> AvailableColors => _availableColors ?? (_availableColors = MakeColorSpectrum().ToList().AsReadOnly());
	}
}
