/*
 * Builds the undo/redo report entries for barcode edits. Each constructor fills the four get-only
 * overrides once: title, description, image key and a details text. The single-entity form lists
 * the old and new barcode values. The multi-entity form uses an identification list built from
 * both sequences. The barcode-to-text form uses the text-conversion title and the Text image.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements.Barcode
{
    public class BarcodeGeometryReport : OperationReport
    {
        public BarcodeGeometryReport(BarcodeEntity oldEntity, BarcodeEntity newEntity)
        {
            Title = Resources.ChangeBarcodeUndoTitle;
            Description = Resources.ChangeBarcodeUndoDescription;
            ImageName = "Barcode";
            // Center, height and rotation are formatted with F3, so a height of 0.5 prints as
            // 0.500. An empty line separates the old block from the new one.
            Details = $"{oldEntity.PersistentId}:\n" +
                      $"Center: {oldEntity.Center:F3}\n" +
                      $"Text: {oldEntity.Text}\n" +
                      $"Print With Text: {oldEntity.PrintWithText}\n" +
                      $"Height: {oldEntity.Height:F3}\n" +
                      $"Rotation: {oldEntity.Rotation:F3}\n\n" +
                      $"{newEntity.PersistentId}:\n" +
                      $"Center: {newEntity.Center:F3}\n" +
                      $"Text: {newEntity.Text}\n" +
                      $"Print With Text: {newEntity.PrintWithText}\n" +
                      $"Height: {newEntity.Height:F3}\n" +
                      $"Rotation: {newEntity.Rotation:F3}";
        }

        public BarcodeGeometryReport(IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
        {
            Title = Resources.ChangeBarcodeUndoTitle;
            Description = Resources.ChangeBarcodeUndoDescription;
            ImageName = "Barcode";
            Details = EntityReportHelpers.BuildEntityIdentificationList("", oldEntities, newEntities);
        }

        /// <summary>
        /// The new entity is a TextEntity, so its block has no Print With Text line.
        /// </summary>
        public BarcodeGeometryReport(BarcodeEntity oldEntity, TextEntity newEntity)
        {
            Title = Resources.ChangeBarcodeToTextUndoTitle;
            Description = Resources.ChangeBarcodeToTextUndoDescription;
            ImageName = "Text";
            Details = $"{oldEntity.PersistentId}:\n" +
                      $"Center: {oldEntity.Center:F3}\n" +
                      $"Text: {oldEntity.Text}\n" +
                      $"Print With Text: {oldEntity.PrintWithText}\n" +
                      $"Height: {oldEntity.Height:F3}\n" +
                      $"Rotation: {oldEntity.Rotation:F3}\n\n" +
                      $"{newEntity.PersistentId}:\n" +
                      $"Center: {newEntity.Center:F3}\n" +
                      $"Text: {newEntity.Text}\n" +
                      $"Height: {newEntity.Height:F3}\n" +
                      $"Rotation: {newEntity.Rotation:F3}";
        }

        /// <summary>
        /// These are assigned only in the constructors, so a report never changes after it is
        /// created.
        /// </summary>
        public override string Title { get; }

        public override string Description { get; }

        public override string ImageName { get; }

        public override string Details { get; }
    }
}
