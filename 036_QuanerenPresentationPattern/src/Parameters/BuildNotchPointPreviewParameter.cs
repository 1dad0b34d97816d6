using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;

namespace Quaneren.Presentation.Pattern.Parameters
{
	/// <summary>
	/// Used to build the presentation of notch and notch label points to be added to the geometry point visuals
	/// when in geometry edit mode.
	/// </summary>
	/// <seealso cref="EntityVisualBuildOptions.NotchPoints"/>
	/// <seealso cref="EntityVisualBuildOptions.NotchLabelPoints"/>
	/// <seealso cref="EntityVisualBuildOptions.GeometryPoints"/>
	public class BuildNotchPointPreviewParameter
	{
		public BuildNotchPointPreviewParameter(CancellationToken cancellationToken, float labelPadding, int labelBrush, int notchBrush, int backgroundBrush, ContinuousEntity entity, params Notch[] notches)
		{
			CancellationToken = cancellationToken;
			LabelPadding = labelPadding;
			LabelBrush = labelBrush;
			NotchBrush = notchBrush;
			BackgroundBrush = backgroundBrush;
			// Entity is the only argument checked for null.
			Entity = entity ?? throw new ArgumentNullException(nameof(entity));
			// Because of params, callers can list notches inline. Passing none gives an empty
			// list, while an explicit null array throws from ToList.
			Notches = notches.ToList().AsReadOnly();
		}

		public CancellationToken CancellationToken { get; }

		public float LabelPadding { get; }

		public int LabelBrush { get; }

		public int NotchBrush { get; }

		public int BackgroundBrush { get; }

		public ContinuousEntity Entity { get; }

		public ReadOnlyCollection<Notch> Notches { get; }
	}
}
