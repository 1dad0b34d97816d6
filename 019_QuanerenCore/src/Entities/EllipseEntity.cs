/*
 * Wraps an Ellipse2d as a closed curve entity, while the CurveEntity base holds the layers, seam,
 * dynamic entities and extension styles. Most changes go through the ten-argument With, which
 * builds a new entity and fills each null argument from this one. Transform, Reverse and the
 * data-member setters instead replace _geometry in place. The constructors and Transform call
 * UpdateNotchesFromGeometryChange after the geometry is set. Extension requests are handed to a
 * BezierGroupEntity built from the ellipse's Bezier form, so those results are no longer ellipses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core.Entities
{
	[Serializable]
	[DataContract(Name = "Ellipse", Namespace = "http://contracts.example/xml/entities")]
	[DebuggerDisplay("{DebuggerDisplay,nq}")]
	[Obfuscation(Exclude = true)]
	public class EllipseEntity : CurveEntity
	{
		#region Variables

		/// <summary>
		/// Not a data member itself. Data-contract deserialization runs no constructor, so this
		/// starts null and is rebuilt by the Center, A, B, Rotation and Direction setters.
		/// </summary>
		private Ellipse2d _geometry;

		[DataMember(Name = "StartAngle", IsRequired = false)]
		private double _startAngleDeprecated;

		[DataMember(Name = "SweepAngle", IsRequired = false)]
		private double _sweepAngleDeprecated;

		#endregion

		#region Constructors and Initializers
		/// <summary>
		/// UpdateNotchesFromGeometryChange runs only after both the base state and _geometry are
		/// assigned.
		/// </summary>
		public EllipseEntity(
			Layer layer,
			ReadOnlyCollection<Layer> secondaryLayers,
			Ellipse2d ellipse,
			Seam seam,
			ReadOnlyCollection<DynamicEntity> dynamicEntities,
			ExtensionStyleContainer extensionStyles = null,
			int order = -1,
			Guid? persistentId = null,
			string partTemplateId = null,
			bool excludeFromPerimeter = false
			)
			: base(layer, secondaryLayers, seam, dynamicEntities, extensionStyles, order, persistentId, partTemplateId, excludeFromPerimeter)
		{
			_geometry = ellipse;
			UpdateNotchesFromGeometryChange();
		}

		/// <summary>
		/// An ellipse without dynamic entities, and without a seam unless one is given.
		/// </summary>
		public EllipseEntity(
			Layer layer,
			ReadOnlyCollection<Layer> secondaryLayers,
			Ellipse2d ellipse,
			Seam seam = null,
			bool excludeFromPerimeter = false
			)
			: this(layer, secondaryLayers, ellipse, seam, EmptyDynamicEntityCollection, excludeFromPerimeter: excludeFromPerimeter)
		{
		}

		/// <summary>
		/// Takes the source's Ellipse2d reference as is, without the Clone call that
		/// MakeClonedEntity makes.
		/// </summary>
		public EllipseEntity(EllipseEntity source)
			: base(source)
		{
			_geometry = source.Geometry;
			UpdateNotchesFromGeometryChange();
		}
		#endregion

		#region Public Properties

		public Ellipse2d Geometry
		{
			get { return _geometry; }
		}

		public EllipseEntity WithGeometry(Ellipse2d geometry)
		{
			// Every argument except geometry is null, so the new entity keeps all of this entity's
			// other values.
			return With(null, null, geometry, null, null, null, null, null, null, null);
		}

		public override Curve2d Curve
		{
			get { return _geometry; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Compares the entity for equality with tolerance.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <param name="tolerance">Tolerance</param>
		/// <returns></returns>
		public override bool EqualWithTolerance(ContinuousEntity other, double tolerance = .011)
		{
			// Only another EllipseEntity can match, so a curve of another type with the same shape
			// gives false.
			var o = other as EllipseEntity;
			return o != null && _geometry.EqualWithTolerance(o._geometry, tolerance);
		}

		public override bool IsClosed
		{
			get { return true; }
		}

		public override RectangularBounds GetBounds()
		{
			return Curve.GetBounds();
		}

		public override Entity Clone()
		{
			// Keeps the current PersistentId, whereas Entity.Copy passes a fresh Guid to
			// MakeClonedEntity.
			return MakeClonedEntity(PersistentId);
		}

		protected override Entity MakeClonedEntity(Guid persistentId)
		{
			// A null seam reaches With as null and falls back to _seam, which is then also null.
			return With(persistentId: persistentId, geometry: (Ellipse2d)Geometry.Clone(), seam: Seam?.Clone());
		}

		public override bool Transform(ITransform2d tm)
		{
			// The entity is updated in place even when the result is not exact. The return value
			// only reports whether the transform was exact.
			var result = Geometry.Transform(tm);
			_geometry = (Ellipse2d)result.Result;
			UpdateNotchesFromGeometryChange();
			RaisePropertyChanged();
			return result.IsExact;
		}

		[DataMember]
		public Point2d Center
		{
			get { return _geometry.Center; }
			set
			{
				// With no geometry yet, the unset parts default to axes 1 and 1, rotation 0 and
				// counterclockwise. This lets the setters run in any order during deserialization.
				// For example, setting Center and then A = 5 gives an ellipse at Center with A =
				// 5, B = 1 and rotation 0.
				_geometry = _geometry == null
					? new Ellipse2d(value, 1, 1, 0, CircularDirection.Counterclockwise)
					: new Ellipse2d(value, _geometry.A, _geometry.B, _geometry.Rotation, _geometry.Direction);
			}
		}

		[DataMember]
		public double A
		{
			get { return _geometry.A; }
			set
			{
				_geometry = _geometry == null
					? new Ellipse2d(default(Point2d), value, 1, 0, CircularDirection.Counterclockwise)
					: new Ellipse2d(_geometry.Center, value, _geometry.B, _geometry.Rotation, _geometry.Direction);
			}
		}

		[DataMember]
		public double B
		{
			get { return _geometry.B; }
			set
			{
				_geometry = _geometry == null
					? new Ellipse2d(default(Point2d), 1, value, 0, CircularDirection.Counterclockwise)
					: new Ellipse2d(_geometry.Center, _geometry.A, value, _geometry.Rotation, _geometry.Direction);
			}
		}

		[DataMember]
		public double Rotation
		{
			get { return _geometry.Rotation; }
			set
			{
				// Only the branch with an existing geometry passes the value through
				// ConstrainAngle; the null branch stores the value as given.
				_geometry = _geometry == null
					? new Ellipse2d(default(Point2d), 1, 1, value, CircularDirection.Counterclockwise)
					: new Ellipse2d(_geometry.Center, _geometry.A, _geometry.B, DoubleExtensions.ConstrainAngle(value, true), _geometry.Direction);
			}
		}

		[DataMember]
		public CircularDirection Direction
		{
			get { return _geometry.Direction; }
			set
			{
				_geometry = _geometry == null
					? new Ellipse2d(default(Point2d), 1, 1, 0, value)
					: new Ellipse2d(_geometry.Center, _geometry.A, _geometry.B, _geometry.Rotation, value);
			}
		}

		public override Line2d GetPerpendicularLineAtPoint(Point2d point, double length)
		{
			return Geometry.GetPerpendicularLineAtPoint(point, length);
		}

		public override void Reverse()
		{
			_geometry = (Ellipse2d)_geometry.Reverse();
			// A seam is reversed only when its start and end styles differ, since with equal
			// styles the reversed seam would match the original.
			if (HasSeam && _seam.StartStyle != _seam.EndStyle)
			{
				_seam = _seam.Reverse();
			}
			// Receives the full arc length of the already reversed ellipse.
			ReverseDynamicEntities(_geometry.GetArcLength());
		}

		public override void ReverseForFlip()
		{
			// Only the dynamic entities are reversed; the geometry and seam stay as they are.
			ReverseDynamicEntities(_geometry.GetArcLength());
		}

		public override ContinuousEntity GetSeamEntity()
		{
			if (HasSeam)
			{
				// With a seam, the result is a SplineEntity of the ellipse expanded by the seam
				// width. It sits on the seam's layer and has an empty seam and no dynamic
				// entities.
				var expanded = Geometry.Expand(Seam.Width);
				return new SplineEntity(Seam.Layer, SecondaryLayers, expanded, Entities.Seam.EmptySeam, new DynamicEntityCollection().AsReadOnly(), ExtensionStyles, persistentId: null, excludeFromPerimeter: ExcludeFromPerimeter);
			}
			// Without a seam, an ellipse with the same geometry and data is returned, but the
			// PersistentId is not passed on.
			return new EllipseEntity(Layer, SecondaryLayers, _geometry, _seam, DynamicEntities, ExtensionStyles, Order);
		}

		public override ContinuousEntity WithHeelExtension(double extensionLength)
		{
			// An ellipse is converted to a BezierGroupEntity that carries every entity value,
			// including PersistentId, and that group is extended instead.
			return new BezierGroupEntity(
				Layer,
				SecondaryLayers,
				Geometry.AsBezierGroup,
				Seam,
				DynamicEntities,
				ExtensionStyles,
				Order,
				PersistentId,
				PartTemplateId,
				ExcludeFromPerimeter
				).WithHeelExtension(extensionLength);
		}

		public override ContinuousEntity WithToeExtension(double extensionLength)
		{
			return new BezierGroupEntity(
				Layer,
				SecondaryLayers,
				Geometry.AsBezierGroup,
				Seam,
				DynamicEntities,
				ExtensionStyles,
				Order,
				PersistentId,
				PartTemplateId,
				ExcludeFromPerimeter
				).WithToeExtension(extensionLength);
		}

		public override ContinuousEntity WithExtensions(double heelExtension, double toeExtension)
		{
			return new BezierGroupEntity(
				Layer,
				SecondaryLayers,
				Geometry.AsBezierGroup,
				Seam,
				DynamicEntities,
				ExtensionStyles,
				Order,
				PersistentId,
				PartTemplateId,
				ExcludeFromPerimeter
				).WithExtensions(heelExtension, toeExtension);
		}

		protected override bool IsValidWithMinimum(double minimumLength)
		{
			// Both semi-axes must reach the minimum. With the 0.0195 from Entity.IsValid, A = 5
			// and B = 0.01 is invalid.
			return A >= minimumLength && B >= minimumLength;
		}

		#endregion

		#region Utility Methods

		public override Entity With(
			Layer layer = null,
			ReadOnlyCollection<Layer> secondaryLayers = null,
			int? order = null,
			Guid? persistentId = null,
			string partTemplateId = null
			)
		{
			// Geometry, seam, dynamic entities and the other ellipse-specific values are carried
			// over unchanged.
			return With(layer, secondaryLayers, Geometry, _seam, DynamicEntities, ExtensionStyles, order, persistentId, partTemplateId, ExcludeFromPerimeter);
		}

		public override ContinuousEntity With(
			Layer layer = null,
			Seam seam = null,
			ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
			bool? excludeFromPerimeter = null,
			ExtensionStyleContainer extensionStyles = null,
			Guid? persistentId = null
			)
		{
			// The null layer is resolved here; every other null argument is resolved by the full
			// With.
			return With(layer ?? Layer, SecondaryLayers, Geometry, seam, dynamicEntities, extensionStyles, Order, persistentId, PartTemplateId, excludeFromPerimeter);
		}

		public EllipseEntity With(
			Layer layer = null,
			ReadOnlyCollection<Layer> secondaryLayers = null,
			Ellipse2d geometry = null,
			Seam seam = null,
			ReadOnlyCollection<DynamicEntity> dynamicEntities = null,
			ExtensionStyleContainer extensionStyles = null,
			int? order = null,
			Guid? persistentId = null,
			string partTemplateId = null,
			bool? excludeFromPerimeter = null
			)
		{
			// Each null argument falls back to this entity's value, so no field can be cleared to
			// null through With.
			return new EllipseEntity(
				layer ?? Layer,
				secondaryLayers ?? SecondaryLayers,
				geometry ?? Geometry,
				seam ?? _seam,
				dynamicEntities ?? DynamicEntities,
				extensionStyles ?? ExtensionStyles,
				order ?? Order,
				persistentId ?? PersistentId,
				partTemplateId ?? PartTemplateId,
				excludeFromPerimeter ?? ExcludeFromPerimeter
				);
		}
		#endregion
	}
}
