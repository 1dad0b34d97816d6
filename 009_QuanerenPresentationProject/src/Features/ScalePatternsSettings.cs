/*
 * Persisted settings for pattern scaling: a factor that defaults to 1.5 and two flags that default
 * to false. Each value has a backing field and a property whose setter goes through the base Set.
 * Each also has a static AtomicElement that ties the backing field's name and default to a
 * version-1 XML name, a reader and a builder.
 */
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Project.Features
{
	public class ScalePatternsSettings : SettingsBase
	{
		public static readonly double FactorDefault = 1.5;
		/// <summary>
		/// nameof( _factor ) takes the backing field's name, so renaming the field changes the name
		/// this element is given.
		/// </summary>
		public static readonly AtomicElement<double> FactorElement = new AtomicElement<double>( nameof( _factor ),
			FactorDefault,
			new AtomicVersion<double>( 1,
				ScalePatternsSettingsXml.Constants.V0001.Factor,
				AtomicReader.ReadAsDouble,
				AtomicBuilder.BuildAsIs ) );

		private double _factor = FactorDefault;

		public double Factor
		{
			get => _factor;
			set => Set( () => Factor, ref _factor, value );
		}

		public static readonly bool ScaleDynamicEntitiesDefault = false;
		/// <summary>
		/// Built the same way as FactorElement, but the value is read as a boolean.
		/// </summary>
		public static readonly AtomicElement<bool> ScaleDynamicEntitiesElement =
			new AtomicElement<bool>( nameof( _scaleDynamicEntities ),
				ScaleDynamicEntitiesDefault,
				new AtomicVersion<bool>( 1,
					ScalePatternsSettingsXml.Constants.V0001.ScaleDynamicEntities,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs ) );

		private bool _scaleDynamicEntities = ScaleDynamicEntitiesDefault;

		public bool ScaleDynamicEntities
		{
			get => _scaleDynamicEntities;
			set => Set( () => ScaleDynamicEntities, ref _scaleDynamicEntities, value );
		}

		public static readonly bool ScalePatternLocationsDefault = false;
		public static readonly AtomicElement<bool> ScalePatternLocationsElement =
			new AtomicElement<bool>( nameof( _scalePatternLocations ),
				ScalePatternLocationsDefault,
				new AtomicVersion<bool>( 1,
					ScalePatternsSettingsXml.Constants.V0001.ScalePatternLocations,
					AtomicReader.ReadAsBoolean,
					AtomicBuilder.BuildAsIs ) );

		private bool _scalePatternLocations = ScalePatternLocationsDefault;

		public bool ScalePatternLocations
		{
			get => _scalePatternLocations;
			set => Set( () => ScalePatternLocations, ref _scalePatternLocations, value );
		}
	}
}
