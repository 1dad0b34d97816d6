/*
 * A property-sheet view model over a fixed selection of font entities. Each getter combines one
 * value from all selected entities through ConsolidationHelper. Each setter builds replacement
 * entities with the entity's With* methods and hands them to the editor, paired with a
 * TextGeometryReport that names the changed property. The commands convert the selection into
 * text, character, geometric, barcode or point entities, or reset scaling, through
 * Editor.ReplaceEntities or ConsolidationHelper.SetValue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Elements.Text;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using FontStyle = System.Drawing.FontStyle;

namespace Quaneren.Presentation.Pattern.Elements.Font
{
	[Obfuscation(Exclude = true)]
	public class ConsolidatedFontGeometry : ConsolidatedElementGeometry
	{
		/// <summary>
		/// Every entity must be a FontEntity: Cast fails during ToList on any other type. The
		/// null-conditional makes the collection null only when entities itself is null, which is
		/// then reported as ArgumentNullException.
		/// </summary>
		public ConsolidatedFontGeometry(IEditor editor, IEnumerable<Entity> entities) : base(editor)
		{
			var readOnlyCollection = entities?.Cast<FontEntity>().ToList().AsReadOnly();
			if (readOnlyCollection == null)
				throw new ArgumentNullException(nameof(entities));

			Entities = readOnlyCollection;
		}

		public ReadOnlyCollection<FontEntity> Entities { get; }

		public string Text
		{
			get => ConsolidationHelper.GetText(Entities, e => e.Text);
			set
			{
				// Blank or whitespace input is rejected without editing; raising PropertyChanged
				// makes a bound field read the getter again and show the current text.
				if (string.IsNullOrWhiteSpace(value))
				{
					RaisePropertyChanged(() => Text);
					return;
				}

				ConsolidationHelper.SetText(
					Editor,
					Entities,
					value,
					e => e.Text,
					e => e.WithText(value),
					(o, n) => new TextGeometryReport(o, n, value, TextGeometryReportType.Text));
			}
		}

		#region Position

		public string CenterX
		{
			get => ConsolidationHelper.GetLength(
				Entities,
				e => e.Center.X);

			set
			{
				// Passing the new value as x and null as y changes only X. The report records the
				// new center of the first replacement entity, so the replacement list must not be
				// empty.
				ConsolidationHelper.SetPoint(
					Editor,
					Entities,
					value,
					null,
					e => e.Center,
					(e, p) => e.WithCenter(p),
					(o, n) => new TextGeometryReport(o, n, ((FontEntity)n[0]).Center, TextGeometryReportType.Center));
			}
		}

		public string CenterY
		{
			get => ConsolidationHelper.GetLength(
				Entities,
				e => e.Center.Y);

			set
			{
				// Mirror of CenterX: x is null and only Y takes the typed value.
				ConsolidationHelper.SetPoint(
					Editor,
					Entities,
					null,
					value,
					e => e.Center,
					(e, p) => e.WithCenter(p),
					(o, n) => new TextGeometryReport(o, n, ((FontEntity)n[0]).Center, TextGeometryReportType.Center));
			}
		}
		#endregion

		#region Dimension

		public string Width
		{
			get => ConsolidationHelper.GetLength(
				Entities,
				e => e.Width);

			set
			{
				ConsolidationHelper.SetLength(
					Editor,
					Entities,
					value,
					null,
					null,
					IsEqual,
					e => e.Width,
					(e, l) => e.WithWidth(l),
					(o, n) => new TextGeometryReport(o, n, value, TextGeometryReportType.Width));
			}
		}

		public string WidthHintText =>
			Ellipsis;

		public string Height
		{
			get => ConsolidationHelper.GetLength(
				Entities,
				e => e.Height);

			set
			{
				// Unlike Width, a callback returning 0.5 for every entity fills the fourth
				// argument of SetLength.
				ConsolidationHelper.SetLength(
					Editor,
					Entities,
					value,
					e => 0.5,
					null,
					IsEqual,
					e => e.Height,
					(e, l) => e.WithHeight(l),
					(o, n) => new TextGeometryReport(o, n, value, TextGeometryReportType.Height));
			}
		}
		#endregion

		public string Rotation
		{
			get => ConsolidationHelper.GetAngle(
				Entities, 
				e => e.Rotation);

			// Only the fourth slot of the twelve-argument With is filled; the rotation goes there,
			// just as the scale factor uses the seventh slot and MaintainAspectRatio the eighth.
			set => ConsolidationHelper.SetAngle(
				Editor,
				Entities,
				value,
				IsEqual,
				e => e.Rotation,
				(e, r) => e.With(null, null, null, r, null, null, null, null, null, null, null, null),
				(o, n) => new TextGeometryReport(o, n, value, TextGeometryReportType.Rotation),
				false,
				true);
		}

		public bool? MaintainAspectRatio
		{
			get => ConsolidationHelper.GetBoolean(
				Entities, 
				e => e.MaintainAspectRatio);

			// An indeterminate (null) checkbox value becomes false through default(bool), so
			// clearing a mixed state writes false to every entity.
			set => ConsolidationHelper.SetValue(
				Editor,
				Entities,
				e => e.With(null, null, null, null, null, null, null, value ?? default(bool), null, null, null, null),
				(o, n) => new TextGeometryReport(o, n, value ?? default(bool), TextGeometryReportType.MaintainAspectRatio));
		}

		/// <summary>
		/// The getter is constant because every entity here is a font entity. Setting true does
		/// nothing. Setting false replaces each FontEntity with a TextEntity on the layer
		/// GetSupportedLayer picks for it, in a single ReplaceEntities call with one report.
		/// </summary>
		public bool IsUsingSystemFont
		{
			get => true;
			set
			{
				if (value)
					return;

				// "Downgrade" FontEntity collection to TextEntity collection.
				var entities = Entities.Cast<Entity>().ToList().AsReadOnly();
				var newEntities = Entities.Select(e => e.ToTextEntity(TextGeometry.GetSupportedLayer<TextEntity>(Editor.EditingSource, e))).Cast<Entity>().ToList().AsReadOnly();
				var report = new TextGeometryReport(Entities.ToList().AsReadOnly(), newEntities.Cast<TextEntity>().ToList().AsReadOnly());
				Editor.ReplaceEntities(entities, newEntities, report, false, true);
			}
		}

		public bool IsUsingSystemFontThreeState => false;

		public Visibility FontPropertiesVisibility => Visibility.Visible;

		public IEnumerable<string> FontFamilyNames
		{
			get
			{
				// Ellipsis comes first so that the placeholder passed to GetText by
				// FontFamilyName's getter is also a selectable item.
				yield return Ellipsis;

				foreach (var fontFamilyName in Editor.FontFamilyNames)
					yield return fontFamilyName;
			}
		}

		public string FontFamilyName
		{
			get => ConsolidationHelper.GetText(Entities, e => e.Font.Name, Ellipsis);
			set
			{
				// Picking the Ellipsis placeholder changes nothing. The edit is also skipped when
				// the first entity has no visual in the editor's EntityVisuals map; First throws
				// if the selection is empty.
				if (value == Ellipsis) return;
				if(!((IEditor) Editor).EntityVisuals.ContainsKey(Entities.First())) return;
				ConsolidationHelper.SetText(
					Editor,
					Entities,
					value,
					e => e.Font.Name,
					e => e.WithFontFamilyName(value),
					(o, n) => new TextGeometryReport(o, n, value, TextGeometryReportType.FontFamilyName));
			}
		}

		public string FontSize
		{
			get => ConsolidationHelper.GetLength(
				Entities,
				e => e.Font.SizeInPoints);

			// The size is read in points and stored as float, so the typed double is narrowed
			// before WithFontSize.
			set => ConsolidationHelper.SetLength(
				Editor,
				Entities,
				value,
				null,
				null,
				IsEqual,
				e => e.Font.SizeInPoints,
				(e, s) => e.WithFontSize((float)s),
				(o, n) => new TextGeometryReport(o, n, value, TextGeometryReportType.FontSize));
		}

		#region Font Style
		/// <summary>
		/// Sets or clears one flag and keeps the others: with Bold|Italic, flag Italic and v false,
		/// the style becomes Bold. A null value clears the flag, but the report still receives the
		/// original nullable value.
		/// </summary>
		private void ChangeFontStyle(bool? value, FontStyle flag, TextGeometryReportType reportType)
		{
			var v = value ?? default(bool);
			ConsolidationHelper.SetValue(
				Editor,
				Entities,
				e => e.WithFontStyle(v ? e.Font.Style | flag
										: e.Font.Style & ~flag),
				(o, n) => new TextGeometryReport(o, n, value, reportType));
		}

		/// <summary>
		/// Each of the four style properties reads its own FontStyle flag with HasFlag and writes
		/// through ChangeFontStyle.
		/// </summary>
		public bool? IsFontBold
		{
			get => ConsolidationHelper.GetBoolean(
				Entities,
				e => e.Font.Style.HasFlag(FontStyle.Bold));

			set
			{
				ChangeFontStyle(value, FontStyle.Bold, TextGeometryReportType.FontBold);
			}
		}

		public bool? IsFontItalic
		{
			get => ConsolidationHelper.GetBoolean(
				Entities,
				e => e.Font.Style.HasFlag(FontStyle.Italic));

			set
			{
				ChangeFontStyle(value, FontStyle.Italic, TextGeometryReportType.FontItalic);
			}
		}

		public bool? IsFontUnderline
		{
			get => ConsolidationHelper.GetBoolean(
				Entities,
				e => e.Font.Style.HasFlag(FontStyle.Underline));

			set
			{
				ChangeFontStyle(value, FontStyle.Underline, TextGeometryReportType.FontUnderline);
			}
		}

		public bool? IsFontStrikeout
		{
			get => ConsolidationHelper.GetBoolean(
				Entities,
				e => e.Font.Style.HasFlag(FontStyle.Strikeout));

			set
			{
				ChangeFontStyle(value, FontStyle.Strikeout, TextGeometryReportType.FontStrikeout);
			}
		}
		#endregion

		#region Scale
		public string ScaleFactorX
		{
			get => ConsolidationHelper.GetLength(
				Entities,
				e => e.ScaleFactor.X);

			// Each entity keeps its own Y factor; only X is replaced, one entity at a time.
			set => ConsolidationHelper.SetLength(
				Editor, 
				Entities,
				value,
				null,
				null,
				IsEqual,
				e => e.ScaleFactor.X,
				(e, x) => e.With(null, null, null, null, null, null, new Point2d(x, e.ScaleFactor.Y), null, null, null, null, null),
				(o, n) => new TextGeometryReport(o, n, value, TextGeometryReportType.ScaleFactorX));
		}

		public string ScaleFactorY
		{
			get => ConsolidationHelper.GetLength(
				Entities,
				e => e.ScaleFactor.Y);

			// Each entity keeps its own X factor; only Y is replaced.
			set => ConsolidationHelper.SetLength(
				Editor,
				Entities,
				value,
				null,
				null,
				IsEqual,
				e => e.ScaleFactor.Y,
				(e, y) => e.With(null, null, null, null, null, null, new Point2d(e.ScaleFactor.X, y), null, null, null, null, null),
				(o, n) => new TextGeometryReport(o, n, value, TextGeometryReportType.ScaleFactorY));
		}

		/// <summary>
		/// When any entity is off 1, every entity is rewritten to (1, 1), including those already
		/// at 1, as one replacement with one report.
		/// </summary>
		private void ResetScaling()
		{
			if (!CanResetScaling()) return;

			var newEntities = Entities.Select(e => e.With(null, null, null, null, null, null, new Point2d(1, 1), null, null, null, null, null)).ToList();
			var report = new TextGeometryReport(Entities, newEntities, TextGeometryReportType.ScaleFactor);
			Editor.ReplaceEntities(Entities.ToReadOnly(), newEntities.ToReadOnly(), report, false, true);
		}

		/// <summary>
		/// A factor counts as changed when it differs from 1 by more than float.Epsilon; for
		/// example, X = 1 and Y = 2 gives true. This also serves as the command's CanExecute.
		/// </summary>
		private bool CanResetScaling() => Entities.Any(e => Math.Abs(e.ScaleFactor.X - 1) > float.Epsilon
																|| Math.Abs(e.ScaleFactor.Y - 1) > float.Epsilon);

		private RelayCommand _resetScalingCommand;
		/// <summary>
		/// Each command is created on first access and cached in its field, so bindings receive the
		/// same instance every time.
		/// </summary>
		public RelayCommand ResetScalingCommand => _resetScalingCommand ?? (_resetScalingCommand = new RelayCommand(ResetScaling, CanResetScaling));
		#endregion



		private void ConvertToCharacters()
		{
			var original = Entities.Cast<Entity>().ToList().AsReadOnly();
			// The character entities produced for each selected entity are joined in selection
			// order into one replacement list.
			var copied = Entities.SelectMany(e => e.ToCharacterEntities()).ToList().AsReadOnly();
			var report = new TextGeometryReport(original, copied, null, TextGeometryReportType.ConvertToCharacters);
			Editor.ReplaceEntities(original, copied, report, false, true);
		}

		private RelayCommand _convertToCharactersCommand;
		public RelayCommand ConvertToCharactersCommand => _convertToCharactersCommand ?? (_convertToCharactersCommand = new RelayCommand(ConvertToCharacters));

		/// <summary>
		/// The command is hidden when every entity's text is already one character long.
		/// </summary>
		public Visibility ConvertToCharactersVisibility => Entities.All(e => e.Text.Length == 1) ? Visibility.Collapsed : Visibility.Visible;

		private void ConvertToGeometricElements()
		{
			var original = Entities.Cast<Entity>().ToList().AsReadOnly();
			// GetValidCopiedPrimitives reports through hidden whether some primitives were left
			// out. The warning is shown first, and the replacement still goes ahead after it.
			var copied = FontGeometry.GetValidCopiedPrimitives(Entities, out var hidden);
			var report = new TextGeometryReport(original, copied, null, TextGeometryReportType.ConvertToGeometricElements);
			if (hidden) UniformMessageBox.ShowWarning(Editor.EditingSource.EditorWindow, Properties.Resources.ConvertFontToElementsInvalidPrimitivesMessage, MessageBoxButton.OK, null);
			Editor.ReplaceEntities(original, copied, report, false, true);
		}

		private RelayCommand _convertToGeometricElementsCommand;
		public RelayCommand ConvertToGeometricElementsCommand =>
			_convertToGeometricElementsCommand ?? (_convertToGeometricElementsCommand = new RelayCommand(ConvertToGeometricElements));

		private void ConvertToBarcode()
		{
			// The barcode layer is chosen for each entity separately through GetSupportedLayer.
			ConsolidationHelper.SetValue(
				Editor,
				Entities,
				e => e.ToBarcodeEntity(TextGeometry.GetSupportedLayer<BarcodeEntity>(Editor.EditingSource, e), null),
				(o, n) => new TextGeometryReport(o, n, null, TextGeometryReportType.ConvertToBarcode));
		}

		private RelayCommand _convertToBarcodeCommand;
		public RelayCommand ConvertToBarcodeCommand =>
			_convertToBarcodeCommand ?? (_convertToBarcodeCommand = new RelayCommand(ConvertToBarcode));

		private Entity ToPoint(FontEntity entity)
		{
			// The point's top reference is the height of the bounds of the font's primitives,
			// wrapped in NonnegativeDouble with 1e-05 as its second argument.
			var topReference = new NonnegativeDouble(new RectangularBounds(entity.Primitives).Height, 1e-05);
			// Center, rotation, text, order, secondary layers and both ids carry over, so the
			// point keeps the source entity's placement and identity.
			return new PointEntity(TextGeometry.GetSupportedLayer<PointEntity>(Editor.EditingSource, entity), entity.SecondaryLayers, entity.Center, entity.Rotation, topReference, entity.Text, entity.Order, entity.PersistentId, entity.PartTemplateId);
		}

		private void ConvertToPoint()
		{
			// ToPoint is passed as a method group, which converts each entity in the selection.
			ConsolidationHelper.SetValue(
				Editor,
				Entities,
				ToPoint,
				(o, n) => new TextGeometryReport(o, n, null, TextGeometryReportType.ConvertToPoint));
		}

		private RelayCommand _convertToPointCommand;
		public RelayCommand ConvertToPointCommand =>
			_convertToPointCommand ?? (_convertToPointCommand = new RelayCommand(ConvertToPoint));
	}
}
