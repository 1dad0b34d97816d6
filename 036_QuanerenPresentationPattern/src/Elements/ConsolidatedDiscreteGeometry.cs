using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Pattern.Elements.Text;

namespace Quaneren.Presentation.Pattern.Elements
{
	/// <summary>
	/// Consolidated element geometry data for multiple discrete elements.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class ConsolidatedDiscreteGeometry : ConsolidatedElementGeometry
	{
		#region fields ==================================================================

		/// <summary>
		/// The convert to barcode command <see cref="RelayCommand" />.
		/// </summary>
		private RelayCommand _convertToBarcodeCommand;

		/// <summary>
		/// The convert to text command <see cref="RelayCommand" />.
		/// </summary>
		private RelayCommand _convertToTextCommand;

		/// <summary>
		/// The convert to point command <see cref="RelayCommand" />.
		/// </summary>
		private RelayCommand _convertToPointCommand;

		#endregion ======================================================================

		#region constructors ============================================================

		/// <summary>
		/// Initializes a new instance of the <see cref="ConsolidatedDiscreteGeometry"/> class.
		/// </summary>
		/// <param name="editor">The editor.</param>
		/// <param name="entities">The discrete entities to consolidate.</param>
		/// <exception cref="ArgumentNullException">entities is null.</exception>
		public ConsolidatedDiscreteGeometry(IEditor editor, IEnumerable<Entity> entities)
			: base(editor)
		{
			// Cast is lazy, so a null sequence yields null here and a non-discrete entity throws
			// InvalidCastException during ToList; the list is copied once so later changes to the
			// caller's collection are not seen.
			var checkedEntities = entities?.Cast<DiscreteEntity>().ToList().AsReadOnly();
			if (checkedEntities is null) throw new ArgumentNullException(nameof(entities));
			Entities = checkedEntities;
		}

		#endregion ======================================================================

		#region properties ==============================================================

		/// <summary>
		/// Gets the discrete entities.
		/// </summary>
		/// <value>The discrete entities.</value>
		public ReadOnlyCollection<DiscreteEntity> Entities { get; }

		#endregion ======================================================================

		#region TextCommonEntity ========================================================

		/// <summary>
		/// Gets the text value from the specified discrete entity.
		/// Any entity type not supported will return <see cref="string.Empty"/>.
		/// </summary>
		/// <param name="entity">The discrete entity.</param>
		/// <returns>The text or <see cref="string.Empty"/>.</returns>
		private static string GetTextFromDiscrete(DiscreteEntity entity)
		{
			switch (entity)
			{
				case PointEntity pointEntity: return pointEntity.Label;
				case BarcodeEntity barcodeEntity: return barcodeEntity.Text;
				case TextEntity textEntity: return textEntity.Text;
				case FontEntity fontEntity: return fontEntity.Text;
				default: return string.Empty;
			}
		}

		/// <summary>
		/// Returns a new discrete entity with the specified text value.
		/// Any entity type not supported will throw an <see cref="ArgumentOutOfRangeException"/>.
		/// </summary>
		/// <param name="entity">The original entity.</param>
		/// <param name="value">The new text value.</param>
		/// <returns>The new discrete entity.</returns>
		/// <exception cref="ArgumentOutOfRangeException">entity is <see cref="ArgumentOutOfRangeException"/>.</exception>
		private static Entity WithText(DiscreteEntity entity, string value)
		{
			switch (entity)
			{
				case PointEntity pointEntity: return pointEntity.With(label: value);
				case BarcodeEntity barcodeEntity: return barcodeEntity.With(text: value);
				case TextEntity textEntity: return textEntity.With(textString: value);
				case FontEntity fontEntity: return fontEntity.WithText(value);
				default: throw new ArgumentOutOfRangeException(nameof(entity));
			}
		}

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public string Text
		{
			get
			{
				return ConsolidationHelper.GetText(Entities, GetTextFromDiscrete);
			}

			set
			{
				var undoItems = new List<Entity>();
				var redoItems = new List<Entity>();
				foreach (var entity in Entities)
				{
					// Entities whose text already matches ordinally are skipped, so setting the
					// same text adds no undo step for them.
					if (string.CompareOrdinal(GetTextFromDiscrete(entity), value) == 0) continue;
					// A blank or whitespace value is applied only to points, clearing their label;
					// barcode, text and font entities keep their text because they are skipped
					// here.
					if (string.IsNullOrWhiteSpace(value) &&
						(entity is BarcodeEntity || entity is TextEntity || entity is FontEntity)) continue;
					undoItems.Add(entity);
					redoItems.Add(WithText(entity, value));
				}
				// Nothing changed, so no replace call and no empty undo step is recorded.
				if (redoItems.Count == 0) return;
				// Old and new entities are passed as parallel lists in the same order, so undo
				// restores each original in its place.
				Editor.ReplaceEntities(undoItems.AsReadOnly(), redoItems.AsReadOnly(), new TextGeometryReport(undoItems, redoItems, value, TextGeometryReportType.Text));
			}
		}

		#endregion ======================================================================

		#region TextEntity ==============================================================

		/// <summary>
		/// Gets or sets the center x-coordinate.
		/// </summary>
		/// <value>The center x-coordinate.</value>
		public string CenterX
		{
			get
			{
				return ConsolidationHelper.GetLength(Entities, e => e.Center.X);
			}

			set
			{
				// Only the x value is given and y is null, so each entity keeps its own y while x
				// is set.
				ConsolidationHelper.SetPoint(Editor, Entities, value, null, e => e.Center,
					(e, p) => e.With(center: p), (o, n) => new TextGeometryReport(o, n, ((DiscreteEntity)n[0]).Center, TextGeometryReportType.Center));
			}
		}

		/// <summary>
		/// Gets or sets the center y-coordinate.
		/// </summary>
		/// <value>The center y-coordinate.</value>
		public string CenterY
		{
			get
			{
				return ConsolidationHelper.GetLength(Entities, e => e.Center.Y);
			}

			set
			{
				// Mirror of CenterX: x is null so each entity keeps its own x.
				ConsolidationHelper.SetPoint(Editor, Entities, null, value, e => e.Center,
					(e, p) => e.With(center: p), (o, n) => new TextGeometryReport(o, n, ((DiscreteEntity)n[0]).Center, TextGeometryReportType.Center));
			}
		}

		/// <summary>
		/// Gets or sets the rotation.
		/// </summary>
		/// <value>The rotation.</value>
		public string Rotation
		{
			get
			{
				return ConsolidationHelper.GetAngle(Entities, e => e.Rotation);
			}

			set
			{
				// IsEqual is handed to the helper as the angle comparison, so the helper can leave
				// out entities already at the given rotation.
				ConsolidationHelper.SetAngle(Editor, Entities, value, IsEqual, e => e.Rotation,
					(e, r) => e.With(rotation: r), (o, n) => new TextGeometryReport(o, n, ((DiscreteEntity)n[0]).Rotation, TextGeometryReportType.Rotation));
			}
		}

		#endregion ======================================================================

		#region ConvertToBarcode ========================================================

		/// <summary>
		/// Creates and returns a new barcode entity from the specified discrete entity.
		/// Any entity type not supported or convertible will return null.
		/// </summary>
		/// <param name="entity">The original entity.</param>
		/// <returns>The new <see cref="BarcodeEntity"/> or null.</returns>
		private Entity ToBarcode(DiscreteEntity entity)
		{
			switch (entity)
			{
				case TextEntity textEntity: return textEntity.ToBarcodeEntity(TextGeometry.GetSupportedLayer<BarcodeEntity>(Editor.EditingSource, textEntity));
				case FontEntity fontEntity: return fontEntity.ToBarcodeEntity(TextGeometry.GetSupportedLayer<BarcodeEntity>(Editor.EditingSource, fontEntity));
				// Returning null marks the entity as left unchanged by the conversion rather than
				// replaced.
				case BarcodeEntity _: return null; // already a barcode, do not convert
				case PointEntity pointEntity: // POINT can only be converted if it has a label
					if (string.IsNullOrWhiteSpace(pointEntity.Label)) return null;
					// The barcode reuses the point radius as its size and keeps the order,
					// persistent id and part template id, so the converted element keeps the same
					// identity and place in the pattern.
					return new BarcodeEntity(TextGeometry.GetSupportedLayer<BarcodeEntity>(Editor.EditingSource, pointEntity), pointEntity.SecondaryLayers, pointEntity.Center, pointEntity.Rotation, pointEntity.Label, pointEntity.Radius, true, pointEntity.Order, pointEntity.PersistentId, pointEntity.PartTemplateId);
				default: return null;
			}
		}

		/// <summary>
		/// Converts the selected elements into a barcodes.
		/// </summary>
		private void ConvertToBarcode()
		{
			// ToBarcode returns null for entities that stay as they are; the helper receives it as
			// the per-entity converter, so a mixed selection converts only the eligible members.
			ConsolidationHelper.SetValue(Editor, Entities, ToBarcode,
				(o, n) => new TextGeometryReport(o, n, null, TextGeometryReportType.ConvertToBarcode));
		}

		/// <summary>
		/// Gets the convert to barcode command <see cref="RelayCommand" />.
		/// </summary>
		/// <value>The convert to barcode command.</value>
		public RelayCommand ConvertToBarcodeCommand => _convertToBarcodeCommand ?? (_convertToBarcodeCommand = new RelayCommand(ConvertToBarcode));

		#endregion ======================================================================

		#region ConvertToText ===========================================================

		/// <summary>
		/// Creates and returns a new text entity from the specified discrete entity.
		/// Any entity type not supported or convertible will return null.
		/// </summary>
		/// <param name="entity">The original entity.</param>
		/// <returns>The new <see cref="TextEntity"/> or null.</returns>
		private Entity ToText(DiscreteEntity entity)
		{
			switch (entity)
			{
				case FontEntity fontEntity: return fontEntity.ToTextEntity(TextGeometry.GetSupportedLayer<TextEntity>(Editor.EditingSource, fontEntity));
				case BarcodeEntity barcodeEntity: return barcodeEntity.ToTextEntity(TextGeometry.GetSupportedLayer<TextEntity>(Editor.EditingSource, barcodeEntity));
				case TextEntity _: return null; // already a text, do not convert
				case PointEntity pointEntity: // POINT can only be converted if it has a label
					if (string.IsNullOrWhiteSpace(pointEntity.Label)) return null;
					// The label becomes the text, and the point radius is passed in the same
					// argument position as in the barcode conversion; the 0 argument is fixed for
					// every converted point.
					return new TextEntity(TextGeometry.GetSupportedLayer<TextEntity>(Editor.EditingSource, pointEntity), pointEntity.SecondaryLayers, pointEntity.Center, pointEntity.Rotation, pointEntity.Label, pointEntity.Radius, 0, pointEntity.Order, pointEntity.PersistentId, pointEntity.PartTemplateId);
				default: return null;
			}
		}

		/// <summary>
		/// Converts the selected elements into text.
		/// </summary>
		private void ConvertToText()
		{
			ConsolidationHelper.SetValue(Editor, Entities, ToText,
				(o, n) => new TextGeometryReport(o, n, null, TextGeometryReportType.ConvertToText));
		}

		/// <summary>
		/// Gets the convert to text command <see cref="RelayCommand" />.
		/// </summary>
		/// <value>The convert to text command.</value>
		public RelayCommand ConvertToTextCommand => _convertToTextCommand ?? (_convertToTextCommand = new RelayCommand(ConvertToText));

		#endregion ======================================================================

		#region ConvertToPoint ==========================================================

		/// <summary>
		/// Creates and returns a new point entity from the specified discrete entity.
		/// Any entity type not supported or convertible will return null.
		/// </summary>
		/// <param name="entity">The original entity.</param>
		/// <returns>The new <see cref="PointEntity"/> or null.</returns>
		private Entity ToPoint(DiscreteEntity entity)
		{
			switch (entity)
			{
				// Height is wrapped with 1e-05 as the second argument to NonnegativeDouble, and
				// the text becomes the point label, so converting back to text or barcode keeps
				// the string.
				case TextEntity textEntity: return new PointEntity(TextGeometry.GetSupportedLayer<PointEntity>(Editor.EditingSource, textEntity), textEntity.SecondaryLayers, textEntity.Center, textEntity.Rotation, new NonnegativeDouble(textEntity.Height, 1e-05), textEntity.Text, textEntity.Order, textEntity.PersistentId, textEntity.PartTemplateId);
				case FontEntity fontEntity: return new PointEntity(TextGeometry.GetSupportedLayer<PointEntity>(Editor.EditingSource, fontEntity), fontEntity.SecondaryLayers, fontEntity.Center, fontEntity.Rotation, new NonnegativeDouble(fontEntity.Height, 1e-05), fontEntity.Text, fontEntity.Order, fontEntity.PersistentId, fontEntity.PartTemplateId);
				case BarcodeEntity barcodeEntity: return new PointEntity(TextGeometry.GetSupportedLayer<PointEntity>(Editor.EditingSource, barcodeEntity), barcodeEntity.SecondaryLayers, barcodeEntity.Center, barcodeEntity.Rotation, new NonnegativeDouble(barcodeEntity.Height, 1e-05), barcodeEntity.Text, barcodeEntity.Order, barcodeEntity.PersistentId, barcodeEntity.PartTemplateId);
				// Points and any other discrete type return null, so they are left as they are.
				default: return null;
			}
		}

		/// <summary>
		/// Converts the selected elements into a point.
		/// </summary>
		private void ConvertToPoint()
		{
			// Labels are carried over whatever their content, unlike the reverse conversions,
			// which skip points with a blank label.
			ConsolidationHelper.SetValue(Editor, Entities, ToPoint,
				(o, n) => new TextGeometryReport(o, n, null, TextGeometryReportType.ConvertToPoint));
		}

		/// <summary>
		/// Gets the convert to point command <see cref="RelayCommand" />.
		/// </summary>
		/// <value>The convert to point command.</value>
		public RelayCommand ConvertToPointCommand => _convertToPointCommand ?? (_convertToPointCommand = new RelayCommand(ConvertToPoint));

		#endregion ======================================================================
	}
}
