/*
 * Builds the title, description, image name and details text of an OperationReport for edits to
 * text and font entities and for their conversion into text, font, barcode, point or geometric
 * entities. Each constructor settles on a TextGeometryReportType, an entity count and any old and
 * new values, and passes them through GetTitle, GetDescription and GetImageName. It then fills
 * Details either from per-entity property lines or from EntityReportHelpers' identification list
 * over two entity lists. The three helpers switch on the same report types: a count of one or less
 * selects a single-entity resource string, and a higher count selects a many-entity string built
 * from the new value and the count. The four properties are get-only and are set once, inside the
 * constructors, so a built report does not change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Text
{
    /// <summary>
    /// One class serves every text-related operation, and the constructor overload decides which
    /// inputs are recorded. Single-entity overloads pass a count of 1, list overloads pass a list
    /// count, and conversion overloads fix the report type themselves.
    /// </summary>
    public class TextGeometryReport : OperationReport
    {
        /// <summary>
        /// Reports a property change on one TextEntity. The count is fixed at 1, so the helpers
        /// take their single-entity branches, which use both oldValue and newValue. For
        /// MaintainAspectRatio, newValue must be a boxed bool, because all three helpers unbox it
        /// and throw on null or on another type.
        /// </summary>
        public TextGeometryReport(TextEntity oldEntity, Object oldValue, TextEntity newEntity, Object newValue, TextGeometryReportType reportType)
            : base(null, null)
        {
            // Title is computed first. A report type the switch does not list throws
            // ArgumentOutOfRangeException here, so the constructor fails before any other property
            // is set.
            this.Title = this.GetTitle(reportType, 1, oldValue, newValue);
            this.Description = this.GetDescription(reportType, 1, oldValue, newValue);
            this.ImageName = this.GetImageName(reportType, newValue);
            // Details holds two blocks, old entity then new, each headed by its PersistentId and a
            // colon, with String.Empty passed between them as a separator entry. The line labelled
            // Points carries the entity's Text. Lengths use three decimals, so a height of 2.5
            // shows as 2.500.
            this.Details = EntityReportHelpers.BuildLineSeparatedAggregate(
                $"{oldEntity.PersistentId}:",
                $"Points: {oldEntity.Text}",
                $"Height: {oldEntity.Height:F3}",
                $"Rotation: {oldEntity.Rotation:F3}",
                String.Empty,
                $"{newEntity.PersistentId}:",
                $"Points: {newEntity.Text}",
                $"Height: {newEntity.Height:F3}",
                $"Rotation: {newEntity.Rotation:F3}");
        }

        /// <summary>
        /// FontEntity counterpart of the constructor above. The old block lists Width between text
        /// and height, while the new block lists only text, height and rotation.
        /// </summary>
        public TextGeometryReport(FontEntity oldEntity, Object oldValue, FontEntity newEntity, Object newValue, TextGeometryReportType reportType)
            : base(null, null)
        {
            this.Title = this.GetTitle(reportType, 1, oldValue, newValue);
            this.Description = this.GetDescription(reportType, 1, oldValue, newValue);
            this.ImageName = this.GetImageName(reportType, newValue);
            this.Details = EntityReportHelpers.BuildLineSeparatedAggregate(
                $"{oldEntity.PersistentId}:",
                $"Points: {oldEntity.Text}",
                $"Width: {oldEntity.Width:F3}",
                $"Height: {oldEntity.Height:F3}",
                $"Rotation: {oldEntity.Rotation:F3}",
                String.Empty,
                $"{newEntity.PersistentId}:",
                $"Points: {newEntity.Text}",
                $"Height: {newEntity.Height:F3}",
                $"Rotation: {newEntity.Rotation:F3}");
        }

        /// <summary>
        /// Reports one property change applied to a list of entities. oldValue is passed as null,
        /// so only the plural branches' new value and count reach the texts.
        /// </summary>
        public TextGeometryReport(IList<Entity> oldEntities, IList<Entity> newEntities, Object newValue, TextGeometryReportType reportType)
            : base(null, null)
        {
            // Math.Max forces the count to at least 2, so the many-entity strings are always
            // chosen. A list of 0 or 1 entities is reported as 2, and a list of 5 as 5. Only
            // oldEntities is counted; newEntities feeds nothing but Details.
            var entityCount = Math.Max(2, oldEntities.Count);

            this.Title = this.GetTitle(reportType, entityCount, null, newValue);
            this.Description = this.GetDescription(reportType, entityCount, null, newValue);
            this.ImageName = this.GetImageName(reportType, newValue);
            // Details comes from BuildEntityIdentificationList over both lists with String.Empty
            // as its first argument, not from per-property lines.
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(String.Empty, oldEntities, newEntities);
        }

        #region Conversion Reports

        /// <summary>
        /// In the conversion overloads, each report type is fixed by the overload and both values
        /// are null. The conversion cases in GetTitle, GetDescription and GetImageName never read
        /// the values, so the nulls are harmless there.
        /// </summary>
        public TextGeometryReport(TextEntity oldEntity, FontEntity newEntity)
            : base(null, null)
        {
            this.Title = this.GetTitle(TextGeometryReportType.ConvertToFont, 1, null, null);
            this.Description = this.GetDescription(TextGeometryReportType.ConvertToFont, 1, null, null);
            this.ImageName = this.GetImageName(TextGeometryReportType.ConvertToFont, null);
            // Conversion details add Center, which is given the F3 format string, and list Text
            // rather than rotation, so the two blocks can be compared across entity kinds.
            this.Details = EntityReportHelpers.BuildLineSeparatedAggregate(
                $"{oldEntity.PersistentId}:",
                $"Center: {oldEntity.Center:F3}",
                $"Text: {oldEntity.Text}",
                $"Height: {oldEntity.Height:F3}",
                String.Empty,
                $"{newEntity.PersistentId}:",
                $"Center: {newEntity.Center:F3}",
                $"Text: {newEntity.Text}",
                $"Height: {newEntity.Height:F3}");
        }

        /// <summary>
        /// Reverse of the constructor above, from FontEntity to TextEntity, under ConvertToText.
        /// Width appears only in the old block, which comes from the FontEntity.
        /// </summary>
        public TextGeometryReport(FontEntity oldEntity, TextEntity newEntity)
            : base(null, null)
        {
            this.Title = this.GetTitle(TextGeometryReportType.ConvertToText, 1, null, null);
            this.Description = this.GetDescription(TextGeometryReportType.ConvertToText, 1, null, null);
            this.ImageName = this.GetImageName(TextGeometryReportType.ConvertToText, null);
            this.Details = EntityReportHelpers.BuildLineSeparatedAggregate(
                $"{oldEntity.PersistentId}:",
                $"Center: {oldEntity.Center:F3}",
                $"Text: {oldEntity.Text}",
                $"Width: {oldEntity.Width:F3}",
                $"Height: {oldEntity.Height:F3}",
                String.Empty,
                $"{newEntity.PersistentId}:",
                $"Center: {newEntity.Center:F3}",
                $"Text: {newEntity.Text}",
                $"Height: {newEntity.Height:F3}");
        }

        /// <summary>
        /// Text to barcode. The new block adds PrintWithText, shown through its own ToString,
        /// before the height.
        /// </summary>
        public TextGeometryReport(TextEntity oldEntity, BarcodeEntity newEntity)
            : base(null, null)
        {
            this.Title = this.GetTitle(TextGeometryReportType.ConvertToBarcode, 1, null, null);
            this.Description = this.GetDescription(TextGeometryReportType.ConvertToBarcode, 1, null, null);
            this.ImageName = this.GetImageName(TextGeometryReportType.ConvertToBarcode, null);
            // Details is assigned without the this. prefix here, but it is the same get-only
            // property the other overloads set.
            Details = EntityReportHelpers.BuildLineSeparatedAggregate(
                $"{oldEntity.PersistentId}:",
                $"Center: {oldEntity.Center:F3}",
                $"Text: {oldEntity.Text}",
                $"Height: {oldEntity.Height:F3}",
                String.Empty,
                $"{newEntity.PersistentId}:",
                $"Center: {newEntity.Center:F3}",
                $"Text: {newEntity.Text}",
                $"Print With Text: {newEntity.PrintWithText}",
                $"Height: {newEntity.Height:F3}");
        }

        /// <summary>
        /// Batch conversion to barcodes. The count is oldEntities.Count with no minimum of 2, so a
        /// one-element list gets the single-entity title. An empty list does too, since 0 also
        /// satisfies count &lt;= 1.
        /// </summary>
        public TextGeometryReport(IList<TextEntity> oldEntities, IList<BarcodeEntity> newEntities)
            : base(null, null)
        {
            // Both texts count only the old list, so a conversion that yields a different number
            // of new entities still reports the source count.
            this.Title = this.GetTitle(TextGeometryReportType.ConvertToBarcode, oldEntities.Count, null, null);
            this.Description = this.GetDescription(TextGeometryReportType.ConvertToBarcode, oldEntities.Count, null, null);
            this.ImageName = this.GetImageName(TextGeometryReportType.ConvertToBarcode, null);
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(String.Empty, oldEntities, newEntities);
        }

        /// <summary>
        /// FontEntity to barcode. The old block includes Width, and the new block adds
        /// PrintWithText as in the text-to-barcode overload.
        /// </summary>
        public TextGeometryReport(FontEntity oldEntity, BarcodeEntity newEntity)
            : base(null, null)
        {
            this.Title = this.GetTitle(TextGeometryReportType.ConvertToBarcode, 1, null, null);
            this.Description = this.GetDescription(TextGeometryReportType.ConvertToBarcode, 1, null, null);
            this.ImageName = this.GetImageName(TextGeometryReportType.ConvertToBarcode, null);
            Details = EntityReportHelpers.BuildLineSeparatedAggregate(
                $"{oldEntity.PersistentId}:",
                $"Center: {oldEntity.Center:F3}",
                $"Text: {oldEntity.Text}",
                $"Width: {oldEntity.Width:F3}",
                $"Height: {oldEntity.Height:F3}",
                String.Empty,
                $"{newEntity.PersistentId}:",
                $"Center: {newEntity.Center:F3}",
                $"Text: {newEntity.Text}",
                $"Print With Text: {newEntity.PrintWithText}",
                $"Height: {newEntity.Height:F3}");
        }

        /// <summary>
        /// Batch FontEntity-to-barcode conversion, counted and detailed the same way as the
        /// TextEntity batch overload.
        /// </summary>
        public TextGeometryReport(IList<FontEntity> oldEntities, IList<BarcodeEntity> newEntities)
            : base(null, null)
        {
            this.Title = this.GetTitle(TextGeometryReportType.ConvertToBarcode, oldEntities.Count, null, null);
            this.Description = this.GetDescription(TextGeometryReportType.ConvertToBarcode, oldEntities.Count, null, null);
            this.ImageName = this.GetImageName(TextGeometryReportType.ConvertToBarcode, null);
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(String.Empty, oldEntities, newEntities);
        }

        /// <summary>
        /// Text to point. The point block shows the point's Label under the Text heading and its
        /// Radius with three decimals in place of a height.
        /// </summary>
        public TextGeometryReport(TextEntity oldEntity, PointEntity newEntity)
            : base(null, null)
        {
            this.Title = this.GetTitle(TextGeometryReportType.ConvertToPoint, 1, null, null);
            this.Description = this.GetDescription(TextGeometryReportType.ConvertToPoint, 1, null, null);
            this.ImageName = this.GetImageName(TextGeometryReportType.ConvertToPoint, null);
            // The old and new blocks differ in their last line: the text entity gives Height and
            // the point gives Radius, both formatted F3.
            this.Details = EntityReportHelpers.BuildLineSeparatedAggregate(
                $"{oldEntity.PersistentId}:",
                $"Center: {oldEntity.Center:F3}",
                $"Text: {oldEntity.Text}",
                $"Height: {oldEntity.Height:F3}",
                String.Empty,
                $"{newEntity.PersistentId}:",
                $"Center: {newEntity.Center:F3}",
                $"Text: {newEntity.Label}",
                $"Radius: {newEntity.Radius:F3}");
        }

        /// <summary>
        /// Batch text-to-point conversion. A one-element or empty list selects the single-entity
        /// strings.
        /// </summary>
        public TextGeometryReport(IList<TextEntity> oldEntities, IList<PointEntity> newEntities)
            : base(null, null)
        {
            this.Title = this.GetTitle(TextGeometryReportType.ConvertToPoint, oldEntities.Count, null, null);
            this.Description = this.GetDescription(TextGeometryReportType.ConvertToPoint, oldEntities.Count, null, null);
            this.ImageName = this.GetImageName(TextGeometryReportType.ConvertToPoint, null);
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(String.Empty, oldEntities, newEntities);
        }

        /// <summary>
        /// FontEntity to point. Same shape as the text-to-point overload plus the font's Width
        /// line.
        /// </summary>
        public TextGeometryReport(FontEntity oldEntity, PointEntity newEntity)
            : base(null, null)
        {
            this.Title = this.GetTitle(TextGeometryReportType.ConvertToPoint, 1, null, null);
            this.Description = this.GetDescription(TextGeometryReportType.ConvertToPoint, 1, null, null);
            this.ImageName = this.GetImageName(TextGeometryReportType.ConvertToPoint, null);
            this.Details = EntityReportHelpers.BuildLineSeparatedAggregate(
                $"{oldEntity.PersistentId}:",
                $"Center: {oldEntity.Center:F3}",
                $"Text: {oldEntity.Text}",
                $"Width: {oldEntity.Width:F3}",
                $"Height: {oldEntity.Height:F3}",
                String.Empty,
                $"{newEntity.PersistentId}:",
                $"Center: {newEntity.Center:F3}",
                $"Text: {newEntity.Label}",
                $"Radius: {newEntity.Radius:F3}");
        }

        /// <summary>
        /// Batch FontEntity-to-point conversion, with the count taken from the old list.
        /// </summary>
        public TextGeometryReport(IList<FontEntity> oldEntities, IList<PointEntity> newEntities)
            : base(null, null)
        {
            this.Title = this.GetTitle(TextGeometryReportType.ConvertToPoint, oldEntities.Count, null, null);
            this.Description = this.GetDescription(TextGeometryReportType.ConvertToPoint, oldEntities.Count, null, null);
            this.ImageName = this.GetImageName(TextGeometryReportType.ConvertToPoint, null);
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(String.Empty, oldEntities, newEntities);
        }

        /// <summary>
        /// One source entity turned into several ContinuousEntity results. The source is wrapped in
        /// a one-element array so the list-based identification helper can be reused, and the count
        /// stays 1 however many results there are.
        /// </summary>
        public TextGeometryReport(TextEntity oldEntity, IList<ContinuousEntity> newEntities)
            : base(null, null)
        {
            this.Title = this.GetTitle(TextGeometryReportType.ConvertToGeometricElements, 1, null, null);
            this.Description = this.GetDescription(TextGeometryReportType.ConvertToGeometricElements, 1, null, null);
            this.ImageName = this.GetImageName(TextGeometryReportType.ConvertToGeometricElements, null);
            // new[] { oldEntity } is a TextEntity[], which the helper receives as its old-entity
            // list.
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(String.Empty, new[] { oldEntity }, newEntities);
        }

        /// <summary>
        /// FontEntity version of the geometric-element conversion, wrapping the single source the
        /// same way.
        /// </summary>
        public TextGeometryReport(FontEntity oldEntity, IList<ContinuousEntity> newEntities)
            : base(null, null)
        {
            this.Title = this.GetTitle(TextGeometryReportType.ConvertToGeometricElements, 1, null, null);
            this.Description = this.GetDescription(TextGeometryReportType.ConvertToGeometricElements, 1, null, null);
            this.ImageName = this.GetImageName(TextGeometryReportType.ConvertToGeometricElements, null);
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(String.Empty, new[] { oldEntity }, newEntities);
        }

        /// <summary>
        /// Batch text-to-font conversion. The count from oldEntities selects the single or plural
        /// ConvertToFont strings.
        /// </summary>
        public TextGeometryReport(IList<TextEntity> oldEntities, IList<FontEntity> newEntities)
            : base(null, null)
        {
            this.Title = this.GetTitle(TextGeometryReportType.ConvertToFont, oldEntities.Count, null, null);
            this.Description = this.GetDescription(TextGeometryReportType.ConvertToFont, oldEntities.Count, null, null);
            this.ImageName = this.GetImageName(TextGeometryReportType.ConvertToFont, null);
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(String.Empty, oldEntities, newEntities);
        }

        /// <summary>
        /// Batch font-to-text conversion under ConvertToText. It mirrors the overload above with
        /// the element types swapped.
        /// </summary>
        public TextGeometryReport(IList<FontEntity> oldEntities, IList<TextEntity> newEntities)
            : base(null, null)
        {
            this.Title = this.GetTitle(TextGeometryReportType.ConvertToText, oldEntities.Count, null, null);
            this.Description = this.GetDescription(TextGeometryReportType.ConvertToText, oldEntities.Count, null, null);
            this.ImageName = this.GetImageName(TextGeometryReportType.ConvertToText, null);
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(String.Empty, oldEntities, newEntities);
        }

        /// <summary>
        /// The only list overload where the caller picks the report type, used with FontEntity on
        /// both sides. The count is not clamped, and both values are null. MaintainAspectRatio
        /// would throw when that null is unboxed, and value-based types render their values as
        /// empty text, since String.Format writes null arguments as nothing.
        /// </summary>
        public TextGeometryReport(ReadOnlyCollection<FontEntity> oldEntities, IList<FontEntity> newEntities, TextGeometryReportType reportType)
            : base(null, null)
        {
            // With a one-element collection, the single-entity branch is taken even though no old
            // or new value is available.
            this.Title = this.GetTitle(reportType, oldEntities.Count, null, null);
            this.Description = this.GetDescription(reportType, oldEntities.Count, null, null);
            this.ImageName = this.GetImageName(reportType, null);
            // Details lists identifiers from both collections, whatever report type was chosen.
            this.Details = EntityReportHelpers.BuildEntityIdentificationList(String.Empty, oldEntities, newEntities);
        }

        #endregion

        /// <summary>
        /// The four overrides are get-only auto-properties, so they can be assigned only inside the
        /// constructors.
        /// </summary>
        public override string Title { get; }

        public override string Description { get; }

        /// <summary>
        /// An image name such as Lock, Scale or ConvertToElement, chosen by GetImageName from the
        /// report type.
        /// </summary>
        public override String ImageName { get; }

        /// <summary>
        /// Multi-line text: per-property blocks for single-entity reports, or an identification
        /// list for list-based ones.
        /// </summary>
        public override String Details { get; }

        #region Helpers

        /// <summary>
        /// Picks a resource format string by report type and count, and fills it with values
        /// converted by the As* helpers or GetLimitedString. Single-entity strings get the old and
        /// new values; many-entity strings get the new value followed by the count.
        /// </summary>
        public String GetTitle(TextGeometryReportType reportType, Int32 entityCount, Object oldValue, Object newValue)
        {
            switch (reportType)
            {
                case TextGeometryReportType.Text:
                    // Texts are cut to 6 characters each in the single form and 14 in the plural
                    // form. For example, "Hello World" becomes "Hello ..." in the single title.
                    return entityCount <= 1 
                         ? String.Format(Resources.ChangeSingleTextReportTitle, GetLimitedString(oldValue?.ToString() ?? String.Empty, 6), GetLimitedString(newValue?.ToString() ?? String.Empty, 6))
                         : String.Format(Resources.ChangeManyTextReportTitle, GetLimitedString(newValue, 14), entityCount);
                case TextGeometryReportType.Center:
                    // The single-entity title shows only the new point. A Point2d of (1, 2)
                    // appears as (1.000, 2.000).
                    return entityCount <= 1 
                         ? String.Format(Resources.ChangeSingleTextCenterReportTitle, this.AsPoint2d(newValue))
                         : String.Format(Resources.ChangeManyTextCenterReportTitle, this.AsPoint2d(newValue), entityCount);
                case TextGeometryReportType.Width:
                    // Lengths are shown with three decimals when the value is a Double, for
                    // example 12.5 as 12.500; any other type falls back to its ToString.
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextWidthReportTitle, this.AsDoubleLength(oldValue), this.AsDoubleLength(newValue))
                         : String.Format(Resources.ChangeManyTextWidthReportTitle, this.AsDoubleLength(newValue), entityCount);
                case TextGeometryReportType.Height:
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextHeightReportTitle, this.AsDoubleLength(oldValue), this.AsDoubleLength(newValue))
                         : String.Format(Resources.ChangeManyTextHeightReportTitle, this.AsDoubleLength(newValue), entityCount);
                case TextGeometryReportType.Rotation:
                    // Rotation values go through AsDoubleAngle, so they appear in degrees with one
                    // decimal and a degree sign, for example 30.0°.
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextRotationReportTitle, this.AsDoubleAngle(oldValue), this.AsDoubleAngle(newValue))
                         : String.Format(Resources.ChangeManyTextRotationReportTitle, this.AsDoubleAngle(newValue), entityCount);
                case TextGeometryReportType.MaintainAspectRatio:
                    // A nested conditional: the count first selects single or many, then the boxed
                    // bool newValue selects the lock or unlock wording. Only the many-entity
                    // variants take the count.
                    return entityCount <= 1
                         ? (bool) newValue
                         ? Resources.MaintainSingleTextAspectRatioReportTitle
                         : Resources.UnlockSingleTextAspectRatioReportTitle
                         : (bool) newValue
                         ? String.Format(Resources.MaintainManyTextAspectRatioReportTitle, entityCount)
                         : String.Format(Resources.UnlockManyTextAspectRatioReportTitle, entityCount);
                case TextGeometryReportType.FontFamilyName:
                    // Font names are truncated like text, to 6 characters in the single form and
                    // 14 in the plural form.
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextFontReportTitle, GetLimitedString(oldValue, 6), GetLimitedString(newValue, 6))
                         : String.Format(Resources.ChangeManyTextFontReportTitle, GetLimitedString(newValue, 14), entityCount);
                case TextGeometryReportType.FontSize:
                    // Font sizes are passed uncovered, so String.Format renders them with their
                    // own ToString and no fixed decimals.
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextFontSizeReportTitle, oldValue, newValue)
                         : String.Format(Resources.ChangeManyTextFontSizeReportTitle, newValue, entityCount);
                case TextGeometryReportType.FontBold:
                    // Bold, italic, underline and strikeout share the same style resource strings,
                    // so their titles differ only through the old and new values passed in.
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextFontStyleReportTitle, GetLimitedString(oldValue, 6), GetLimitedString(newValue, 6))
                         : String.Format(Resources.ChangeManyTextFontStyleReportTitle, GetLimitedString(newValue, 14), entityCount);
                case TextGeometryReportType.FontItalic:
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextFontStyleReportTitle, GetLimitedString(oldValue, 6), GetLimitedString(newValue, 6))
                         : String.Format(Resources.ChangeManyTextFontStyleReportTitle, GetLimitedString(newValue, 14), entityCount);
                case TextGeometryReportType.FontUnderline:
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextFontStyleReportTitle, GetLimitedString(oldValue, 6), GetLimitedString(newValue, 6))
                         : String.Format(Resources.ChangeManyTextFontStyleReportTitle, GetLimitedString(newValue, 14), entityCount);
                case TextGeometryReportType.FontStrikeout:
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextFontStyleReportTitle, GetLimitedString(oldValue, 6), GetLimitedString(newValue, 6))
                         : String.Format(Resources.ChangeManyTextFontStyleReportTitle, GetLimitedString(newValue, 14), entityCount);
                case TextGeometryReportType.ScaleFactorX:
                    // X and Y scaling reuse the length formatter, so a factor of 1.25 shows as
                    // 1.250.
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleFontXScalingReportTitle, this.AsDoubleLength(oldValue), this.AsDoubleLength(newValue))
                         : String.Format(Resources.ChangeManyFontXScalingReportTitle, this.AsDoubleLength(newValue), entityCount);
                case TextGeometryReportType.ScaleFactorY:
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleFontYScalingReportTitle, this.AsDoubleLength(oldValue), this.AsDoubleLength(newValue))
                         : String.Format(Resources.ChangeManyFontYScalingReportTitle, this.AsDoubleLength(newValue), entityCount);
                case TextGeometryReportType.ScaleFactor:
                    // No values or count are substituted, so this title reads the same whatever
                    // factors changed and however many entities were involved.
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleFontScaleFactorsReportTitle)
                         : String.Format(Resources.ChangeManyFontScaleFactorsReportTitle);
                case TextGeometryReportType.ConvertToCharacters:
                    // Conversion titles return the single-entity resource directly without
                    // formatting; only the plural form inserts the count.
                    return entityCount <= 1
                         ? Resources.ConvertSingleTextToCharacterElementsReportTitle
                         : String.Format(Resources.ConvertManyTextToCharacterElementsReportTitle, entityCount);
                case TextGeometryReportType.ConvertToGeometricElements:
                    return entityCount <= 1
                         ? Resources.ConvertSingleTextToGeometricElementsReportTitle
                         : String.Format(Resources.ConvertManyTextToGeometricElementsReportTitle, entityCount);
                case TextGeometryReportType.ConvertToText:
                    return entityCount <= 1
                         ? Resources.ChangeSingleTextToQuanerenFontReportTitle
                         : String.Format(Resources.ChangeManyTextToQuanerenFontReportTitle, entityCount);
                case TextGeometryReportType.ConvertToFont:
                    return entityCount <= 1
                         ? Resources.ChangeSingleTextToSystemFontReportTitle
                         : String.Format(Resources.ChangeManyTextToSystemFontReportTitle, entityCount);
                case TextGeometryReportType.ConvertToBarcode:
                    return entityCount <= 1
                         ? Resources.ConvertSingleTextToBarcodeReportTitle
                         : String.Format(Resources.ConvertManyTextToBarcodeReportTitle, entityCount);
                case TextGeometryReportType.ConvertToPoint:
                    return entityCount <= 1
                         ? Resources.ConvertSingleTextToPointReportTitle
                         : String.Format(Resources.ConvertManyTextToPointReportTitle, entityCount);
                default:
                    // Any report type not listed above throws, and every constructor calls
                    // GetTitle first.
                    throw new ArgumentOutOfRangeException(nameof(reportType), reportType, null);
            }
        }

        /// <summary>
        /// Mirrors GetTitle case for case with description resources. Descriptions pass text, font
        /// name and font style values whole, without GetLimitedString truncation, so they can be
        /// longer than the titles.
        /// </summary>
        public String GetDescription(TextGeometryReportType reportType, Int32 entityCount, Object oldValue, Object newValue)
        {
            switch (reportType)
            {
                case TextGeometryReportType.Text:
                    // Unlike the title, the raw old and new texts go in uncut, for example the
                    // full "Hello World".
                    return entityCount <= 1 
                         ? String.Format(Resources.ChangeSingleTextReportDescription, oldValue, newValue)
                         : String.Format(Resources.ChangeManyTextReportDescription, newValue, entityCount);
                case TextGeometryReportType.Center:
                    // Unlike the title, the single-entity description includes both the old and
                    // the new point.
                    return entityCount <= 1 
                         ? String.Format(Resources.ChangeSingleTextCenterReportDescription, this.AsPoint2d(oldValue), this.AsPoint2d(newValue))
                         : String.Format(Resources.ChangeManyTextCenterReportDescription, this.AsPoint2d(newValue), entityCount);
                case TextGeometryReportType.Width:
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextWidthReportDescription, this.AsDoubleLength(oldValue), this.AsDoubleLength(newValue))
                         : String.Format(Resources.ChangeManyTextWidthReportDescription, this.AsDoubleLength(newValue), entityCount);
                case TextGeometryReportType.Height:
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextHeightReportDescription, this.AsDoubleLength(oldValue), this.AsDoubleLength(newValue))
                         : String.Format(Resources.ChangeManyTextHeightReportDescription, this.AsDoubleLength(newValue), entityCount);
                case TextGeometryReportType.Rotation:
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextRotationReportDescription, this.AsDoubleAngle(oldValue), this.AsDoubleAngle(newValue))
                         : String.Format(Resources.ChangeManyTextRotationReportDescription, this.AsDoubleAngle(newValue), entityCount);
                case TextGeometryReportType.MaintainAspectRatio:
                    // The same bool unboxing as in GetTitle, so a null or non-bool newValue throws
                    // here too.
                    return entityCount <= 1
                         ? (bool) newValue
                         ? Resources.MaintainSingleTextAspectRatioReportDescription
                         : Resources.UnlockSingleTextAspectRatioReportDescription
                         : (bool) newValue
                         ? String.Format(Resources.MaintainManyTextAspectRatioReportDescription, entityCount)
                         : String.Format(Resources.UnlockManyTextAspectRatioReportDescription, entityCount);
                case TextGeometryReportType.FontFamilyName:
                    // Font names are passed whole, unlike the truncated title strings.
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextFontReportDescription, oldValue, newValue)
                         : String.Format(Resources.ChangeManyTextFontReportDescription, newValue, entityCount);
                case TextGeometryReportType.FontSize:
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextFontSizeReportDescription, oldValue, newValue)
                         : String.Format(Resources.ChangeManyTextFontSizeReportDescription, newValue, entityCount);
                case TextGeometryReportType.FontBold:
                    // The four font style types share these description strings, as they do in
                    // GetTitle.
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextFontStyleReportDescription, oldValue, newValue)
                         : String.Format(Resources.ChangeManyTextFontStyleReportDescription, newValue, entityCount);
                case TextGeometryReportType.FontItalic:
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextFontStyleReportDescription, oldValue, newValue)
                         : String.Format(Resources.ChangeManyTextFontStyleReportDescription, newValue, entityCount);
                case TextGeometryReportType.FontUnderline:
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextFontStyleReportDescription, oldValue, newValue)
                         : String.Format(Resources.ChangeManyTextFontStyleReportDescription, newValue, entityCount);
                case TextGeometryReportType.FontStrikeout:
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleTextFontStyleReportDescription, oldValue, newValue)
                         : String.Format(Resources.ChangeManyTextFontStyleReportDescription, newValue, entityCount);
                case TextGeometryReportType.ScaleFactorX:
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleFontXScalingReportDescription, this.AsDoubleLength(oldValue), this.AsDoubleLength(newValue))
                         : String.Format(Resources.ChangeManyFontXScalingReportDescription, this.AsDoubleLength(newValue), entityCount);
                case TextGeometryReportType.ScaleFactorY:
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleFontYScalingReportDescription, this.AsDoubleLength(oldValue), this.AsDoubleLength(newValue))
                         : String.Format(Resources.ChangeManyFontYScalingReportDescription, this.AsDoubleLength(newValue), entityCount);
                case TextGeometryReportType.ScaleFactor:
                    // Like the title, the description takes no values or count.
                    return entityCount <= 1
                         ? String.Format(Resources.ChangeSingleFontScaleFactorsReportDescription)
                         : String.Format(Resources.ChangeManyFontScaleFactorsReportDescription);
                case TextGeometryReportType.ConvertToCharacters:
                    // Conversion descriptions follow the title pattern: a plain resource for one
                    // entity, and the count formatted in for many.
                    return entityCount <= 1
                         ? Resources.ConvertSingleTextToCharacterElementsReportDescription
                         : String.Format(Resources.ConvertManyTextToCharacterElementsReportDescription, entityCount);
                case TextGeometryReportType.ConvertToGeometricElements:
                    return entityCount <= 1
                         ? Resources.ConvertSingleTextToGeometricElementsReportDescription
                         : String.Format(Resources.ConvertManyTextToGeometricElementsReportDescription, entityCount);
                case TextGeometryReportType.ConvertToText:
                    return entityCount <= 1
                         ? Resources.ChangeSingleTextToQuanerenFontReportDescription
                         : String.Format(Resources.ChangeManyTextToQuanerenFontReportDescription, entityCount);
                case TextGeometryReportType.ConvertToFont:
                    return entityCount <= 1
                         ? Resources.ChangeSingleTextToSystemFontReportDescription
                         : String.Format(Resources.ChangeManyTextToSystemFontReportDescription, entityCount);
                case TextGeometryReportType.ConvertToBarcode:
                    return entityCount <= 1
                         ? Resources.ConvertSingleTextToBarcodeReportDescription
                         : String.Format(Resources.ConvertManyTextToBarcodeReportDescription, entityCount);
                case TextGeometryReportType.ConvertToPoint:
                    return entityCount <= 1
                         ? Resources.ConvertSingleTextToPointReportDescription
                         : String.Format(Resources.ConvertManyTextToPointReportDescription, entityCount);
                default:
                    // Unknown types throw ArgumentOutOfRangeException here as well, matching
                    // GetTitle and GetDescription.
                    throw new ArgumentOutOfRangeException(nameof(reportType), reportType, null);
            }
        }

        /// <summary>
        /// Maps each report type to a fixed image name. The value is read only for
        /// MaintainAspectRatio, so every other case accepts null.
        /// </summary>
        public String GetImageName(TextGeometryReportType reportType, Object value)
        {
            switch (reportType)
            {
                case TextGeometryReportType.Text:
                    return "Text";
                case TextGeometryReportType.Center:
                    return "IncrementalMove";
                case TextGeometryReportType.Rotation:
                    return "RotateCCW";
                case TextGeometryReportType.Width:
                    return "HorizontalDrag";
                case TextGeometryReportType.Height:
                    return "VerticalDrag";
                case TextGeometryReportType.MaintainAspectRatio:
                    // The value is unboxed to bool: true gives Lock and false gives Unlock. A null
                    // or non-bool value throws.
                    return (bool) value ? "Lock" : "Unlock";
                case TextGeometryReportType.FontFamilyName:
                    // The font family, size and style changes all share the TextElement image.
                    return "TextElement";
                case TextGeometryReportType.FontSize:
                    return "TextElement";
                case TextGeometryReportType.FontBold:
                    return "TextElement";
                case TextGeometryReportType.FontItalic:
                    return "TextElement";
                case TextGeometryReportType.FontUnderline:
                    return "TextElement";
                case TextGeometryReportType.FontStrikeout:
                    return "TextElement";
                case TextGeometryReportType.ScaleFactorX:
                    // All three scaling types share the Scale image.
                    return "Scale";
                case TextGeometryReportType.ScaleFactorY:
                    return "Scale";
                case TextGeometryReportType.ScaleFactor:
                    return "Scale";
                case TextGeometryReportType.ConvertToCharacters:
                    // Every conversion type shares ConvertToElement, so conversions are
                    // distinguished only by their title and description.
                    return "ConvertToElement";
                case TextGeometryReportType.ConvertToGeometricElements:
                    return "ConvertToElement";
                case TextGeometryReportType.ConvertToText:
                    return "ConvertToElement";
                case TextGeometryReportType.ConvertToFont:
                    return "ConvertToElement";
                case TextGeometryReportType.ConvertToBarcode:
                    return "ConvertToElement";
                case TextGeometryReportType.ConvertToPoint:
                    return "ConvertToElement";
                default:
                    throw new ArgumentOutOfRangeException(nameof(reportType), reportType, null);
            }
        }


        /// <summary>
        /// The value's text, cut to at most <paramref name="maxLength"/> characters with "..." after it
        /// when longer.
        /// </summary>
        private static String GetLimitedString(Object value, Int32 maxLength)
        {
            // A null value becomes an empty string, so the length check below always has text to
            // measure.
            var text = value?.ToString() ?? String.Empty;
            // With a maxLength of 6, "Arial" (5 characters) is returned unchanged, while
            // "Helvetica" becomes "Helvet...", which is 9 characters long because the suffix is
            // added after the cut.
            return text.Length <= maxLength ? text : text.Substring(0, maxLength) + "...";
        }

        private String AsPoint2d(Object value)
        {
            // Formats a Point2d as two coordinates with three decimals, for example (3.5, -1) as
            // (3.500, -1.000). Other values use their ToString, and null stays null.
            return value is Point2d point ? $"({point.X:F3}, {point.Y:F3})" : value?.ToString();
        }

        private String AsDoubleLength(Object value)
        {
            // A Double is shown with three decimals, for example 0.1 as 0.100. Any other type
            // falls back to its ToString, so a boxed Int32 such as 7 shows as 7.
            return value is Double length ? length.ToString("F3") : value?.ToString();
        }

        /// <summary>
        /// Angles are kept in radians and shown in degrees.
        /// </summary>
        private String AsDoubleAngle(Object value)
        {
            // ToDegrees is applied before formatting with one decimal and the degree sign
            // (U+00B0). Non-Double values fall back to their ToString, and null stays null.
            return value is Double angle ? $"{angle.ToDegrees():F1}\u00B0" : value?.ToString();
        }

        #endregion
    }
}
