/*
 * Pastes patterns from the clipboard at the pointer on Ctrl+V. It reads a
 * ClipboardPatternContainer and shifts the patterns so their common area is centred on the
 * pointer's canvas position. It duplicates them against the project's layers and tools, rebuilds
 * background photos from the container's file paths, and passes them to AddPatterns with a paste
 * report. CurrentState stays CommittingChanges until the ChangesCompleted event, whose one-shot
 * handler resets it to None.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;

using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Rendering.Extensions;


namespace Quaneren.Presentation.Project.Actions
{
    public sealed class PastePatterns : Action
    {
        public PastePatterns(IEditor editor)
            : base(editor)
        { }

        public override string Id { get { return "PastePatterns"; } }

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id,
                                                    Key.V,
                                                    KeyState.Down,
                                                    false,
                                                    new Key[] { Key.LeftCtrl, Key.RightCtrl },
                                                    ModifierKeyState.One);
            }
        }

        /// <summary>
        /// Unsubscribes itself first, so each paste resets the state once and handlers do not pile
        /// up across pastes.
        /// </summary>
        private void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            ChangesCompleted -= Editor_ChangesCompleted;
            CurrentState = new None();
        }

        public override void Execute(ProfileData data)
        {
            // A paste while busy, or with no matching container on the clipboard, returns before
            // any state is changed.
            if (IsBusy)
            {
                return;
            }

            var container = ClipboardEx.GetContainerFromClipboard<ClipboardPatternContainer>(CopyPatterns.ClipboardFormat);

            if (container is null)
            {
                return;
            }

            CurrentState = new CommittingChanges();

            var patternArea = new RectangularBounds(container.Patterns.Select(p => p.Location));

            // Example: patterns at (0, 0) and (10, 20) with an area centre of (5, 10), and a
            // pointer that maps to canvas point (100, 100), give a displacement of (95, 90). The
            // pattern at (10, 20) then lands at (105, 110).
            Point2d displacement =
                    (Canvas.Viewer.GetCanvasPoint(InputEventManager.TrackedPoint.ToVector2()) -
                        patternArea.Center.ToVector2()).ToPoint2d();

            var importedPatterns = LayerUtilities.DuplicatePatternsWithExistingLayers(
                                        container.Patterns,
                                        container.ToolReferenceMap,
                                        ProjectDefinition.ToolMap,
                                        ProjectDefinition.ToolCollection)
                                             .Select(p =>
                                             {
                                                 BackgroundPhoto backgroundPhoto;
                                                 // Each duplicated entry's key is looked up for photo
                                                 // file paths. If found, the photo keeps the copied
                                                 // visibility, scale, location and rotation but
                                                 // points to those files; otherwise the pasted
                                                 // pattern gets no background photo.
                                                 if (container.TryGetBackgroundPhotoFilePaths(p.Key, out var filePaths))
                                                 {
                                                     backgroundPhoto = new BackgroundPhoto(
                                                                           filePaths.ImageFileName,
                                                                           p.Value.BackgroundPhoto.IsVisible,
                                                                           p.Value.BackgroundPhoto.ScaleFactor,
                                                                           p.Value.BackgroundPhoto.ScaleDistance,
                                                                           p.Value.BackgroundPhoto.Location,
                                                                           p.Value.BackgroundPhoto.ImageRotation,
                                                                           filePaths.ProjectFileName);
                                                 }
                                                 else
                                                 {
                                                     backgroundPhoto = null;
                                                 }

                                                 return p.Value.With(
                                                         location: p.Value.Location + displacement,
                                                         backgroundPhoto: backgroundPhoto);
                                             })
                                             .ToReadOnly();

            // The handler is attached before AddPatterns so a completion raised during that call
            // is not missed, which would leave the state in CommittingChanges.
            ChangesCompleted += Editor_ChangesCompleted;

            AddPatterns(
                    importedPatterns,
                    container.PatternGroups,
                    new PastePatternsReport(importedPatterns));
        }
    }
}
