/*
 * Abstract base for editor elements: each subclass states its ElementType, whether it may have
 * multiple instances, and whether it can be removed.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Imaging;

namespace Quaneren.CadShotVision.Presentation
{
	/// <summary>
	/// An element.
	/// </summary>
	public abstract class CadShotElement : Element
	{
		#region Construction

		protected CadShotElement(Point2d location)
			: base(location)
		{ }

		#endregion

		#region Properties

		public abstract bool CanHaveMultipleInstances { get; }

		public abstract bool CanBeRemoved { get; }

		public abstract ElementType ElementType { get; }

		#endregion
	}
}
