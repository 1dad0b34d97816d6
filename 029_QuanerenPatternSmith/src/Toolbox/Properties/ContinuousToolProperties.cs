/*
 * Base properties model for continuous tools that holds an editable default maximum speed, seeded
 * from the tool and clamped on every later assignment to a range exposed to the view and its
 * tooltip.
 */
using System.Linq.Expressions;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Properties;
using Resources = Quaneren.PatternSmith.Properties.Resources;

namespace Quaneren.PatternSmith.Toolbox.Properties
{
	/// <summary>
	/// Base class for continuous tools, provides default maximum speed.
	/// </summary>
	public abstract class ContinuousToolProperties : CommonToolProperties
	{
		private double _defaultMaxSpeed;

		protected ContinuousToolProperties(ContinuousTool tool)
			: base(tool)
		{
			// Copied straight into the field, so an out-of-range tool value is kept until the
			// property is set.
			_defaultMaxSpeed = tool.DefaultMaximumSpeed;
		}

		// Units are in mms/sec.
		public double DefaultMaxSpeed
		{
			get
			{
				return _defaultMaxSpeed;
			}
			
			set
			{
				// Clamps rather than rejects, so 0.05 is stored as 0.1.
				Set(() => DefaultMaxSpeed, ref _defaultMaxSpeed, value.MinMax(MinimumDefaultMaxSpeed, MaximumDefaultMaxSpeed));
			}
		}
		public double MinimumDefaultMaxSpeed
		{
			get
			{
				return 0.1;
			}
		}

		public virtual double MaximumDefaultMaxSpeed
		{
			get
			{
				// 1.0 / 0.0f is positive infinity, so subclasses that don't override this have no
				// upper clamp.
				return 1.0 / 0.0f;
			}
		}

		public virtual string DefaultMaxSpeedToolTip
		{
			get
			{
				// The unlimited label stands in for the infinite maximum.
				return string.Format(ToolTips.AcceptableRange,
					AppSettings.Default.LengthConverter.FromNative(MinimumDefaultMaxSpeed).ToString(
						LengthUnitsConverter.GetFormat(null)), Resources.UnlimitedLabel,
					AppSettings.Default.LengthPerSecondUnitsLabel);
			}
		}
	}
}
