/*
 * Moves the selected entities by a typed X/Y offset. GetOffset turns the two offset fields into a
 * translation and treats a near-zero pair as no move; GetTranslatedEntities then clones each
 * selected entity and shifts it by that translation. Each offset change refreshes the accept
 * command and rebuilds a canvas preview from those clones, and a selection change destroys the
 * preview. Accept builds fresh clones and passes them, with the originals, the offset and optional
 * background-photo displacement actions, to ReplaceEntities inside a MoveToolReport. The offsets
 * and option flags are loaded from MoveToolSettings in the constructor and written back in
 * Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Entities = Quaneren.Core.Entities;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class MoveTool : EditingTool
    {
        /// <summary>
        /// Offsets in drawing units. The public setters keep the accept state and the preview in
        /// step with these fields.
        /// </summary>
        private double _xOffset;
        private double _yOffset;
        private bool _isMovingBackgroundPhoto;

        // Constructors =======================================================

        public MoveTool(IEditor editor) :
            base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/move/",
                EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.AllowEntitySelection,
                int.MaxValue, SelectionVisibilityFlags.GeometryPointsExceptHandles)
        {
            Settings = GetSettings<MoveToolSettings>(true);

            SelectionAssistant.InstallDefaultSelectionActions(this);

            SelectionCenterPoint.IsEnabled = false;

            // Each InstallAction registers an editing action with this tool. ThinTool installs the
            // same set.
            InstallAction(new CutEntities(editor, false));
            InstallAction(new CopyEntities(editor, false));
            InstallAction(new PasteEntities(editor, false));
            InstallAction(new ClearPseudoClipboard(editor, false));
            InstallAction(new RemoveEntities(editor));

            InstallAction(new BreakAtCorners(editor));

            InstallAction(new FlipEntitiesHorizontal(editor));
            InstallAction(new FlipEntitiesVertical(editor));

            // The fields are seeded from the saved settings, so a new tool instance starts with
            // the offset and options left by the previous one.
            _xOffset = Settings.OffsetX;
            _yOffset = Settings.OffsetY;

            _isMovingBackgroundPhoto = Settings.IsMovingBackgroundPhoto;

            _isShowingPreview = Settings.IsShowingPreview;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;

            // Runs only after every field is seeded, so a first preview uses the saved offset. It
            // returns early while IsInitialized is false.
            RebuildVisualPreview();
        }

        public override void Cleanup()
        {
            // Writes the working values back before base.Cleanup runs, and the next constructor
            // reads them again.
            Settings.OffsetX = _xOffset;
            Settings.OffsetY = _yOffset;

            Settings.IsMovingBackgroundPhoto = _isMovingBackgroundPhoto;

            Settings.IsShowingPreview = _isShowingPreview;
            Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;

            base.Cleanup();
        }

        // IEditingTool =======================================================

        public override string Name => Resources.MoveTool;

        public override string Description => Resources.MoveToolDescription;

        public override string ImageName => "IncrementalMove";

        // Properties =========================================================

        public MoveToolSettings Settings { get; }

        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            // Entities are detected but not picked by assistant-driven interaction. The detection
            // range comes from the selector tool's settings, and interactive points are ignored.
            return new SelectionAssistantConfiguration
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                EntityDetectionRange = GetSettings<Selectors.SelectorToolSettings>(true).EntityDetectionRange,
                DetectInteractivePoints = false
            };
        }

        // XOffset ------------------------------------------------------------

        public double XOffset
        {
            get { return _xOffset; }
            set
            {
                // CanAccept depends on the offset, so the accept command must re-query it after
                // every change. Otherwise the button could stay enabled at zero offset or disabled
                // after a valid one.
                Set(() => XOffset, ref _xOffset, value);

                AcceptCommand.RaiseCanExecuteChanged();

                RebuildVisualPreview();
            }
        }

        // YOffset ------------------------------------------------------------

        public double YOffset
        {
            get { return _yOffset; }
            set
            {
                Set(() => YOffset, ref _yOffset, value);

                AcceptCommand.RaiseCanExecuteChanged();

                RebuildVisualPreview();
            }
        }

        // IsMovingBackgroundPhoto --------------------------------------------

        public bool IsMovingBackgroundPhoto
        {
            get { return _isMovingBackgroundPhoto; }
            // This flag does not affect the preview. It is read only in Accept.
            set { Set(() => IsMovingBackgroundPhoto, ref _isMovingBackgroundPhoto, value); }
        }

        /// <summary>
        /// True only while the background photo editor holds an image. Without an image, Accept
        /// ignores IsMovingBackgroundPhoto.
        /// </summary>
        public bool IsMovingBackgroundPhotoEnabled => BackgroundPhotoEditor.HasImage;

        private Point2d? GetOffset()
        {
            // Both components must be under 0.01 in magnitude for the result to be null. For
            // example, (0.005, -0.003) gives null, while (0.005, 2) gives (0.005, 2) and keeps the
            // small X component.
            return (Math.Abs(_xOffset) < 0.01 &&
                Math.Abs(_yOffset) < 0.01 ?
                    new Point2d?() :
                    new Point2d(_xOffset, _yOffset));
        }

        private static Entities.Entity GetTranslatedEntity(Entities.Entity entity, Point2d offset)
        {
            // Use a copy of the entity so we don't modify the original entities.

            var resultEntity = entity.Clone();

            // Move the entity.

            var transform = new Transform2d();
            // A fresh pure-translation transform is built for each entity and applied to the
            // clone, not to the original.
            transform.Translate(offset);

            resultEntity.Transform(transform);

            return resultEntity;
        }

        /// <summary>
        /// Lazily evaluated, and empty when there is no usable offset. Every enumeration produces
        /// new clones, so callers materialize it once.
        /// </summary>
        private IEnumerable<Entities.Entity> GetTranslatedEntities(IEnumerable<Entities.Entity> entities)
        {
            var offset = GetOffset();

            if (!offset.HasValue)
            {
                yield break;
            }

            foreach (var entity in entities)
            {
                yield return GetTranslatedEntity(entity, offset.Value);
            }
        }

        protected override void RebuildVisualPreview()
        {
            // The cache is cleared first, so even the early return below leaves no stale clones
            // behind.
            GeneratedEntityCache = null;

            if (!IsInitialized)
            {
                return;
            }

            // CanAccept folds in the idle state, a non-empty selection and a non-zero offset, so
            // the preview shows exactly when Accept would do something.
            if (IsShowingPreview && CanAccept())
            {
                // ToReadOnly forces the lazy sequence once, so the cache and the preview parameter
                // share the same set of clones.
                GeneratedEntityCache = GetTranslatedEntities(GetSelectedEntities<Entities.Entity>()).ToReadOnly();

                Canvas.RequestChanges(
                    new RebuildVisualPreviewParameter(GetVisualDataSource(), GeneratedEntityCache, PreviewBuildOptions, true, true));
            }
            else
            {
                Canvas.RequestChanges(new DestroyVisualPreviewParameter());
            }
        }

        /// <summary>
        /// The old preview is torn down before the base handler deals with the new selection, so
        /// translated clones of the previous selection are not left drawn.
        /// </summary>
        protected override void Editor_SelectedChanged(object sender, EventArgs e)
        {
            // Destroy any visual preview if the selection has changed.

            Canvas.RequestChanges(new DestroyVisualPreviewParameter());

            base.Editor_SelectedChanged(sender, e);
        }

        protected override void Accept(ProfileData data = null)
        {
            if (!CanAccept())
            {
                return;
            }

            // The selection is materialized once, so the report and ReplaceEntities receive the
            // same originals.
            var entities = GetSelectedEntities<Entities.Entity>().ToReadOnly();

            // CanAccept has just passed, so GetOffset has a value here. The Zero fallback only
            // unwraps the nullable.
            var offset = GetOffset() ?? Point2d.Zero;
            // Fresh clones are generated rather than reusing GeneratedEntityCache.
            var generatedEntities = GetTranslatedEntities(entities).ToList().AsReadOnly();

            // The photo moves only when an image exists and the option is on.
            var movingBackgroundPhoto = BackgroundPhotoEditor.HasImage && _isMovingBackgroundPhoto;

            // The report receives two actions that shift the photo by -offset and by +offset
            // respectively. Both are null when the photo is not moving.
            var report = new MoveToolReport(
                entities, generatedEntities, offset,
                movingBackgroundPhoto ? () => BackgroundPhotoEditor.DisplaceImage(-offset) : (System.Action) null,
                movingBackgroundPhoto ? () => BackgroundPhotoEditor.DisplaceImage(offset) : (System.Action) null);

            ReplaceEntities(entities, generatedEntities, report);
        }

        protected override bool CanAccept()
        {
            return IsIdle && GetSelectedEntities<Entities.Entity>().Any() &&
                GetOffset().HasValue;
        }

        // Internals ==========================================================

        protected override IEnumerable<object> GetHelpTextItems()
        {
            // Each help item pairs a key name with its resource text.
            yield return new HelpTextItem("Tab", Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Properties.Resources.ActivateSelectorHelpText);
        }
    }
}
