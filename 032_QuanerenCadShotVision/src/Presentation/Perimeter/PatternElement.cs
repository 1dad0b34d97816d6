using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Imaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.CadShotVision.Presentation.Perimeter
{
	/// <summary>
	/// An element that wraps a pattern.
	/// </summary>
	public sealed class PatternElement : IdElement
	{
		#region Properties

		/// <summary>
		/// The pattern
		/// </summary>
		public Quaneren.Core.Pattern Pattern { get; }

		/// <summary>
		/// 	The elements that make up the exterior perimeter of the pattern.
		/// </summary>
		public ReadOnlyCollection<ContinuousEntity> Perimeter { get; }

		/// <summary>
		/// The elements that make up the interior of the pattern (cutouts).
		/// </summary>
		public ReadOnlyCollection<ContinuousEntity> Internals { get; }

		/// <summary>
		/// Returns a read only list of all of the outline entities of the pattern.
		/// </summary>
		public IReadOnlyCollection<ContinuousEntity> AllPerimeterEntities => Perimeter.Concat(Internals).ToList();
		#endregion

		#region Inherited Element

		/// <summary>
		/// <see cref="CadShotElement.ElementType"/>
		/// </summary>
		public override ElementType ElementType => ElementType.Pattern;

		/// <summary>
		/// Patterns can have multiple instances.
		/// </summary>
		public override bool CanHaveMultipleInstances => true;

		/// <summary>
		/// Patterns cannot be removed.
		/// </summary>
		public override bool CanBeRemoved => false;

		#endregion

		#region Construction

		/// <summary>
		/// Creates the element.
		/// </summary>
		public PatternElement(Quaneren.Core.Pattern pattern)
		  : base(pattern.Location, pattern.PersistentId)
		{
			// The perimeter and internals are captured once here, so later edits to the pattern
			// are not reflected in this element.
			Pattern = pattern;
			var perimeterResult = pattern.GetPerimeterResult(new PerimeterPathOptions());
			Perimeter = perimeterResult.Perimeter;
			// Only continuous internal entities are kept; any other internal entity kinds are
			// dropped.
			Internals = new ReadOnlyCollection<ContinuousEntity>(perimeterResult.Internals.OfType<ContinuousEntity>().ToList());
		}

		#endregion

		#region Methods

		/// <summary>
		/// <see cref="Element.With(Point2d)"/>
		/// </summary>
		public override Element With(Point2d location)
		{
			// A pattern element's location is fixed, so any attempt to relocate it throws.
			throw new InvalidOperationException("Patterns cannot change location.");
		}

		#endregion
	}
}
