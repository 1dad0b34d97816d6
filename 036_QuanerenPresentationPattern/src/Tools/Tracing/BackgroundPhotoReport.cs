/*
 * Describes a background photo change for the undo/redo history: a title, a description, and a
 * Details text listing each property as "Name: old -> new". One constructor compares two photos,
 * another compares two add/remove undo records and adds their background ids, and a third records
 * only an interpolation mode. Every report names the same image and marks the data model as
 * changed.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Data;

namespace Quaneren.Presentation.Pattern.Tools.Tracing
{
    public class BackgroundPhotoReport : OperationReport
    {
        public BackgroundPhotoReport(string title, string description, Quaneren.Core.Imaging.BackgroundPhoto oldBackgroundPhoto, Quaneren.Core.Imaging.BackgroundPhoto newBackgroundPhoto) : base()
        {
            Title = title;
            Description = description;
            
            // Property names come from nameof, so renaming a property renames its line. Numbers
            // use F3, so a ScaleFactor going from 1.5 to 2 reads "ScaleFactor: 1.500 -> 2.000".
            // Both photos are dereferenced and must not be null.
            Details = $"{nameof(Quaneren.Core.Imaging.BackgroundPhoto.FileName)}: {oldBackgroundPhoto.FileName} -> {newBackgroundPhoto.FileName}\n" +
                $"{nameof(Quaneren.Core.Imaging.BackgroundPhoto.ScaleDistance)}: {oldBackgroundPhoto.ScaleDistance:F3} -> {newBackgroundPhoto.ScaleDistance:F3}\n" +
                $"{nameof(Quaneren.Core.Imaging.BackgroundPhoto.ScaleFactor)}: {oldBackgroundPhoto.ScaleFactor:F3} -> {newBackgroundPhoto.ScaleFactor:F3}\n" +
                $"{nameof(Quaneren.Core.Imaging.BackgroundPhoto.ImageRotation)}: {oldBackgroundPhoto.ImageRotation:F3} -> {newBackgroundPhoto.ImageRotation:F3}\n" +
                $"{nameof(Quaneren.Core.Imaging.BackgroundPhoto.IsVisible)}: {oldBackgroundPhoto.IsVisible} -> {newBackgroundPhoto.IsVisible}\n" +
                $"{nameof(Quaneren.Core.Imaging.BackgroundPhoto.Location)}: {oldBackgroundPhoto.Location:F3} -> {newBackgroundPhoto.Location:F3}";
        }

        public BackgroundPhotoReport(string title, string description, AddRemoveBackgroundPhotoUndoData oldBackgroundPhotoData, AddRemoveBackgroundPhotoUndoData newBackgroundPhotoData) : base()
        {
            Title = title;
            Description = description;

            // Some shortcuts
            Quaneren.Core.Imaging.BackgroundPhoto oldBackgroundPhoto = oldBackgroundPhotoData.BackgroundPhoto;
            Quaneren.Core.Imaging.BackgroundPhoto newBackgroundPhoto = newBackgroundPhotoData.BackgroundPhoto;

            // Same layout as the photo-to-photo report, led by a BackgroundId line; both undo
            // records and the photos inside them must not be null.
            Details = $"{nameof(AddRemoveBackgroundPhotoUndoData.BackgroundId)}: {oldBackgroundPhotoData.BackgroundId} -> {newBackgroundPhotoData.BackgroundId}\n" +
                $"{nameof(Quaneren.Core.Imaging.BackgroundPhoto.FileName)}: {oldBackgroundPhoto.FileName} -> {newBackgroundPhoto.FileName}\n" +
                $"{nameof(Quaneren.Core.Imaging.BackgroundPhoto.ScaleDistance)}: {oldBackgroundPhoto.ScaleDistance:F3} -> {newBackgroundPhoto.ScaleDistance:F3}\n" +
                $"{nameof(Quaneren.Core.Imaging.BackgroundPhoto.ScaleFactor)}: {oldBackgroundPhoto.ScaleFactor:F3} -> {newBackgroundPhoto.ScaleFactor:F3}\n" +
                $"{nameof(Quaneren.Core.Imaging.BackgroundPhoto.ImageRotation)}: {oldBackgroundPhoto.ImageRotation:F3} -> {newBackgroundPhoto.ImageRotation:F3}\n" +
                $"{nameof(Quaneren.Core.Imaging.BackgroundPhoto.IsVisible)}: {oldBackgroundPhoto.IsVisible} -> {newBackgroundPhoto.IsVisible}\n" +
                $"{nameof(Quaneren.Core.Imaging.BackgroundPhoto.Location)}: {oldBackgroundPhoto.Location:F3} -> {newBackgroundPhoto.Location:F3}";
        }

        public BackgroundPhotoReport(string title, string description, BackgroundPhotoInterpolationMode mode) : base()
        {
            Title = title;
            Description = description;

            // Only the chosen mode is shown, with no old value.
            Details = $"Interpolation Mode: {mode}";
        }

        public override string Title { get; }

        public override string Description { get; }

        public override string ImageName => "BackgroundTool";

        public override string Details { get; }

        /// <summary>
        /// Fixed at true for all three kinds of report, including a change of interpolation mode
        /// alone.
        /// </summary>
        public override bool IsDataModelChanged => true;
    }
}
