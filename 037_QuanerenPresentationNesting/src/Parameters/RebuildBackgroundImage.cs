/*
 * Pairs a nest with the background visual to rebuild and passes the shared dependencies to the
 * base parameter; neither argument is null-checked.
 */
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core.Editors.Imaging;

namespace Quaneren.Presentation.Nesting.Parameters
{
	public sealed class RebuildBackgroundImage : Parameter
	{
		public RebuildBackgroundImage(VisualBuildingDependencies visualBuildingDependencies, Nest nest, BackgroundVisual backgroundVisual) : base(visualBuildingDependencies)
		{
			Nest = nest;
			BackgroundVisual = backgroundVisual;
		}

		public Nest Nest { get; }

		public BackgroundVisual BackgroundVisual { get; }
	}
}
