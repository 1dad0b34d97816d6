/*
 * Abstract base for entities, holding the layer, secondary layers, draw order, persistent id and
 * part template id, all as data-contract members. Subclasses supply bounds, transforms, validity
 * and cloning. Copy and Clone differ in the id handed to MakeClonedEntity: Copy always passes a
 * new Guid. GetDerivedTypes feeds the KnownType attribute so that subclasses deserialize through
 * this contract.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Entities
{
	[Serializable]
	[DataContract(Namespace = "http://contracts.example/xml/entities")]
    [KnownType("GetDerivedTypes")]
	[Obfuscation(Exclude = true)]
	public abstract class Entity : ObservableObject, IRectangularBoundsProvider
	{
		#region Variables

		[DataMember(Name = "Layer")]
		private readonly Layer _layer;
		/// <summary>
		/// Equals -1073741824, so about a billion can be added to or subtracted from it without
		/// overflow.
		/// </summary>
		public static readonly int PerimeterStartOrder = Int32.MinValue / 2;

		/// <summary>
		/// Distance within which the end points of two entities count as joined.
		/// </summary>
		public const double JoinTolerance = 0.011;

		[DataMember(Name = "Order")]
		private readonly int _order;

		/// <summary>
		/// Not readonly, so OnDeserialized can replace a missing list.
		/// </summary>
		[DataMember(Name = "SecondaryLayers")]
		private List<Layer> _secondaryLayers;

		[DataMember(Name = "BackgroundPhotoLocation", IsRequired = false)]
		private Point2d _backgroundPhotoLocation;

		[DataMember(Name = "TemplateId")]
		private Guid _persistentId;

		[DataMember(Name = "PartTemplateId")]
		private string _partTemplateId;
		#endregion

		#region Constructors and Initializers

		/// <summary>
		/// Supplies the known types for serialization. Only assemblies already loaded whose name
		/// contains "Quaneren" are scanned, so an entity type in an assembly not yet loaded will
		/// not be known.
		/// </summary>
		internal static IEnumerable<Type> GetDerivedTypes()
		{
			Type myType = typeof(Entity);
			return AppDomain.CurrentDomain.GetAssemblies().Where(r => r.GetName().Name.Contains("Quaneren")).ToList()
				.SelectMany(s => s.GetTypes())
				.Where(p => myType.IsAssignableFrom(p) && p != myType);
		}

		protected Entity(
			Layer layer,
			ReadOnlyCollection<Layer> secondaryLayers,
			int order = -1,
			Guid? persistentId = null,
			string partTemplateId = null)
		{
			// A null argument becomes an empty list, so SecondaryLayers never returns null for a
			// constructed entity.
			if (secondaryLayers == null)
			{
				secondaryLayers = new List<Layer>().AsReadOnly();
			}

			_layer = layer;
			// ToList copies the items, so later changes to the caller's collection do not reach
			// this entity.
			_secondaryLayers = secondaryLayers.ToList();
			_order = order;
			_persistentId = persistentId ?? Guid.NewGuid();
			_partTemplateId = partTemplateId;
		}

		protected Entity(Entity ent)
			: this(ent.Layer, ent.SecondaryLayers, ent.Order, ent.PersistentId, ent.PartTemplateId)
		{
		}
		#endregion

		#region Public Properties

		public Layer Layer
		{
			get { return _layer; }
		}

		public int Order
		{
			get { return _order; }
		}

		public ReadOnlyCollection<Layer> SecondaryLayers
		{
			// Each call wraps the live list in a new read-only view.
			get { return _secondaryLayers.AsReadOnly(); }
		}

		internal Point2d BackgroundPhotoLocation
		{
			get { return _backgroundPhotoLocation; }
		}

		public Guid PersistentId
		{
			get
			{
				// An empty id, as left by data lacking TemplateId, is replaced on first read and
				// kept afterwards.
				if (_persistentId == Guid.Empty)
				{
					_persistentId = Guid.NewGuid();
				}
				return _persistentId;
			}
		}

		public string PartTemplateId
		{
			get { return _partTemplateId; }
		}
		#endregion

		#region Public Methods
		public bool IsValid()
		{
			return IsValidWithMinimum(.0195);
		}

		protected abstract bool IsValidWithMinimum(double minimumLength);

		public virtual Entity Copy()
		{
			// A new Guid gives the copy its own identity; Clone keeps the current one.
			return MakeClonedEntity(Guid.NewGuid());
		}

		public abstract Entity With(
			Layer layer = null,
			ReadOnlyCollection<Layer> secondaryLayers = null,
			int? order = null,
			Guid? persistentId = null,
			string partTemplateId = null);

		public abstract Entity Clone();
		protected abstract Entity MakeClonedEntity(Guid persistentId);

		public virtual Entity[] GetTransformedEntities(ITransform2d tm)
		{
			// The original stays untouched, and the exactness result of Transform is discarded.
			var cloned = Clone();
			cloned.Transform(tm);
			return new[] { cloned };
		}

		public abstract bool Transform(ITransform2d tm);

		[OnDeserialized]
		void OnDeserialized(StreamingContext c)
		{
			// Deserialization runs no constructor, so data lacking SecondaryLayers would otherwise
			// leave this null.
			if (_secondaryLayers == null)
			{
				_secondaryLayers = new List<Layer>();
			}
		}

		public abstract RectangularBounds GetBounds();

		public virtual bool IsUsingLayer(Layer layer)
		{
			// Only the primary layer is compared, using ==; secondary layers are ignored here.
			return Layer == layer;
		}
		#endregion
	}
}
