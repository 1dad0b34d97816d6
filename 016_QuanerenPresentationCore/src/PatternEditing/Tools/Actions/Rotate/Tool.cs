/*
 * Rotates the selected entities either about the center of their combined bounds or each about its
 * own bounds center. The stored angle goes through GetAngle, which treats magnitudes under 0.001
 * as no angle, disabling Accept and the preview. Preset and preview commands take strings in
 * degrees and convert them to radians, while Angle is passed to the transform unconverted.
 * Accepting replaces every selected entity inside one undo step and then closes the tool through
 * the dispatcher. Angle and the centroid choice are loaded from ToolSettings and saved back in
 * Cleanup.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Rotate
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : ContentTool
    {
        /// <summary>
        /// Only the Angle setter consults this flag; ShowPreview sets it and HidePreview clears it.
        /// </summary>
        bool _isPreviewing;
        ToolPanelView _view;
        double _angle;

        public override string Name => Resources.RotateTool;
        public override string Description => Resources.RotateToolDescription;
        public override object View => _view ?? (_view = new ToolPanelView {DataContext = this});
        public override string ImageName => "IncrementalRotate";

        public Tool(IToolHost host, Branch branch)
            : base(host, branch)
        {
            VisualInstance visualInstance = new VisualInstance(host.StickyInterval);
            HandleInstance handleInstance = new HandleInstance(host.StickyInterval);

            // Kept in locals because Commit receives both behaviors; the predicates always return
            // true.
            Behaviors.Rotate rotate = new Behaviors.Rotate(host, handleInstance, () => true);
            RelativeRotate relativeRotate = new RelativeRotate(host, () => true);

            InitializeBehavior(new Select(host, visualInstance, handleInstance));
            InitializeBehavior(new SelectAll(host));
            InitializeBehavior(new Multiselect(host, visualInstance, OnSelectedChanged));
            InitializeBehavior(new SelectLinked(host, visualInstance, OnSelectedChanged));
            InitializeBehavior(new MarqueeSelect(host, visualInstance, handleInstance, OnSelectedChanged));
            InitializeBehavior(new DeselectAll(host, () => OnCloseRequested(new CloseToolEventArgs(false))));
            InitializeBehavior(rotate);
            InitializeBehavior(relativeRotate);
            InitializeBehavior(new Commit(host, rotate, relativeRotate));

            ToolSettings s = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            if (s is null) return;

            _angle = s.Angle;
            // IsRotatingAboutCentroid is an auto-property, so this assignment raises no change
            // notification.
            IsRotatingAboutCentroid = s.RotateAboutCentroids;
        }

        /// <summary>
        /// Only values whose update flags are set are written back before saving; base cleanup runs
        /// last.
        /// </summary>
        public override void Cleanup()
        {
            ToolSettings s = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            if (s != null)
            {
                if (s.AngleUpdate) s.Angle = _angle;
                if (s.RotateAboutCentroidsUpdate) s.RotateAboutCentroids = IsRotatingAboutCentroid;
                Host.EditingSource.SettingsSource.Save();
            }

            base.Cleanup();
        }

        /// <summary>
        /// MultipleEntitiesSelected is computed from the selection, so it is re-raised on every
        /// change; an empty selection closes the tool.
        /// </summary>
        void OnSelectedChanged()
        {
            RaisePropertyChanged(() => MultipleEntitiesSelected);

            if (Host.Visuals.SelectedInteractable.Any()) return;

            OnCloseRequested(new CloseToolEventArgs(true));
        }

        public override void Cancel(ProfileData data)
        {
            Host.PatternManager.Cancel();
            Host.DeselectAll();
            Host.FocusView();
            OnCloseRequested(new CloseToolEventArgs(false));
        }

        #region Accept + Preview

        /// <summary>
        /// 0.0005 and -0.0009 give null, while -0.5 is returned as is.
        /// </summary>
        double? GetAngle() => Math.Abs(_angle) < .001 ? null : (double?) _angle;

        /// <summary>
        /// The transform shifts the center to the origin, rotates, then shifts back, so the clone
        /// turns about that center; with center (10,0), the point (11,0) is rotated as (1,0) and
        /// moved back by (10,0).
        /// </summary>
        static Entity GetRotatedEntity(object state)
        {
            RotateSourceAboutCentroid source = (RotateSourceAboutCentroid) state;
            Entity entity = source.Visual.Entity.Clone();

            Point2d center = source.RotateAboutCentroid ? entity.GetBounds().Center : source.Center;
            Transform2d transform = new Transform2d();
            transform.Translate(-center);
            transform.Rotate(source.Angle);
            transform.Translate(center);

            entity.Transform(transform);

            return entity;
        }

        /// <summary>
        /// Same rotation as GetRotatedEntity, except that a continuous entity's preview copy is
        /// rebuilt with an empty read-only dynamic entity collection before it is transformed.
        /// </summary>
        static Entity GetPreviewRotatedEntity(object state)
        {
            RotateSourceAboutCentroid source = (RotateSourceAboutCentroid) state;

            Entity entity = source.Visual.Entity.Clone();

            if (entity is ContinuousEntity c)
                entity = c.With(null, null, new DynamicEntityCollection().AsReadOnly(), default);

            Point2d center = source.RotateAboutCentroid ? entity.GetBounds().Center : source.Center;
            Transform2d transform = new Transform2d();
            transform.Translate(-center);
            transform.Rotate(source.Angle);
            transform.Translate(center);

            entity.Transform(transform);

            return entity;
        }

        /// <summary>
        /// Returns Point2d.Zero when each entity will use its own bounds center, or when nothing is
        /// selected; otherwise it returns the center of the bounds enclosing every selected entity.
        /// </summary>
        Point2d GetCenter()
        {
            if (IsRotatingAboutCentroid) return Point2d.Zero;

            if (!Host.Visuals.SelectedInteractable.Any()) return Point2d.Zero;

            return new RectangularBounds(Host.Visuals.SelectedInteractable.Select(v => v.Entity)).Center;
        }

        /// <summary>
        /// Draws for the given angle without checking _isPreviewing or the near-zero threshold.
        /// </summary>
        void Preview(double angle)
        {
            base.Preview();

            Point2d center = GetCenter();

            Entity[] rotated = Host.Visuals.SelectedInteractable.Select(v =>
            {
                return GetPreviewRotatedEntity(new RotateSourceAboutCentroid(v, center, angle, IsRotatingAboutCentroid));
            }).ToArray();

            foreach (Entity p in rotated)
            {
                AddPreviewEntity(p);
            }
        }

        protected override void Preview()
        {
            double? angle = GetAngle();
            if (!angle.HasValue) return;

            Preview(angle.Value);
        }

        /// <summary>
        /// The sources are snapshotted before any replacement, and the preview visuals are handed
        /// to the undo recording.
        /// </summary>
        void Rotate(double angle)
        {
            Point2d center = GetCenter();

            RotateSourceAboutCentroid[] sources = Host.Visuals.SelectedInteractable.Select(v =>
            {
                return new RotateSourceAboutCentroid(v, center, angle, IsRotatingAboutCentroid);
            }).ToArray();

            Host.UndoRedo.Record(PreviewVisuals);

            foreach (RotateSourceAboutCentroid p in sources)
            {
                Host.PatternManager.Replace(p.Visual.Entity, p, GetRotatedEntity, AddToHost);
            }

            Host.UndoRedo.Stop(Resources.RotatedElementsUndoHeader);

            Host.Dispatcher.BeginInvoke(new Action<CloseToolEventArgs>(OnCloseRequested), new CloseToolEventArgs(true));
        }

        /// <summary>
        /// A near-zero angle returns after base.Accept without rotating anything.
        /// </summary>
        protected override void Accept()
        {
            base.Accept();

            double? angle = GetAngle();
            if (!angle.HasValue) return;

            Rotate(angle.Value);
        }

        protected override bool CanAccept() => GetAngle().HasValue;

        #endregion


        public double Angle
        {
            get => _angle;
            set
            {
                Set(() => Angle, ref _angle, value);
                AcceptCommand.RaiseCanExecuteChanged();
                // The preview is refreshed only while ShowPreview has turned previewing on.
                if (_isPreviewing) Preview();
            }
        }

        public bool MultipleEntitiesSelected => Host.Visuals.SelectedInteractable.Count() > 1;

        public bool IsRotatingAboutCentroid { get; set; }

        #region Rotate Preset
        /// <summary>
        /// The preset is parsed with the current culture as degrees, e.g. "90" becomes π/2, and is
        /// applied at once without changing Angle or passing through GetAngle; unparsable text does
        /// nothing.
        /// </summary>
        void Rotate(string preset)
        {
            if (!double.TryParse(preset, out double value)) return;

            Rotate(CallabexMath.ToRadians(value));

            Host.FocusView();
        }

        RelayCommand<string> _presetRotateCommand;
        public RelayCommand<string> PresetRotateCommand => _presetRotateCommand ?? (_presetRotateCommand = new RelayCommand<string>(Rotate, false));
        #endregion

        #region Layer Preview

        /// <summary>
        /// Unparsable text falls back to the stored Angle; a parsed value is read as degrees and
        /// previewed directly.
        /// </summary>
        void ShowPreview(string value)
        {
            _isPreviewing = true;

            if (!double.TryParse(value, out double angle))
            {
                Preview();
                return;
            }

            Preview(CallabexMath.ToRadians(angle));
        }

        RelayCommand<string> _showPreviewCommand;
        public RelayCommand<string> ShowPreviewCommand => _showPreviewCommand ?? (_showPreviewCommand = new RelayCommand<string>(ShowPreview, false));

        /// <summary>
        /// Clears the drawn entities and stops Angle changes from redrawing them.
        /// </summary>
        void HidePreview()
        {
            ClearPreview();
            _isPreviewing = false;
        }

        RelayCommand _hidePreviewCommand;
        public RelayCommand HidePreviewCommand => _hidePreviewCommand ?? (_hidePreviewCommand = new RelayCommand(HidePreview, false));
        #endregion
    }
}
