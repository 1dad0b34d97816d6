/*
 * Converts the selected circles into point entities placed at each circle's center, on the layer
 * mapped to a chosen plotting tool. Each point gets either that circle's own radius or one radius
 * entered by the user. The selection behaviors call OnSelectedChanged, which closes the tool as
 * soon as the selection stops being a non-empty set of acceptable circles. The Radius and
 * PointTool setters refresh Accept's enabled state and the preview, but nothing is drawn until
 * ShowPreviewCommand sets _isPreviewing. Radius and point tool are loaded from ToolSettings in the
 * constructor and written back in Cleanup.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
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

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.CircleToPoint
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : ContentTool
    {
        /// <summary>
        /// Set by ShowPreview and cleared by HidePreview and Accept; Preview adds entities only
        /// while it is true.
        /// </summary>
        bool _isPreviewing;
        /// <summary>
        /// Built from PointTools and used to convert between a ToolReference and a plotting tool in
        /// both directions; it stays unset when no settings are found.
        /// </summary>
        ToolCollection _localTools;
        ToolPanelView _view;
        bool _useCircleRadius;
        double _radius;
        ToolReference _pointTool;
        Quaneren.Core.Plotting.Tool _selectedTool;

        public override string Name => Resources.CircleToPointTool;
        public override string Description => Resources.CircleToPointToolDescription;
        /// <summary>
        /// Created on first access and bound to this tool as its data context.
        /// </summary>
        public override object View => _view ?? (_view = new ToolPanelView { DataContext = this });
        public override string ImageName => "CircleToPoint";

        public Tool(IToolHost host, Branch branch)
            : base(host, branch)
        {
            VisualInstance visualInstance = new VisualInstance(host.StickyInterval);
            HandleInstance handleInstance = new HandleInstance(host.StickyInterval);

            InitializeBehavior(new Select(host, visualInstance, handleInstance));
            InitializeBehavior(new SelectAll(host));
            InitializeBehavior(new Multiselect(host, visualInstance, OnSelectedChanged));
            InitializeBehavior(new SelectLinked(host, visualInstance, OnSelectedChanged));
            InitializeBehavior(new MarqueeSelect(host, visualInstance, handleInstance, OnSelectedChanged));
            InitializeBehavior(new DeselectAll(host, () => OnCloseRequested(new CloseToolEventArgs(false))));

            // Without settings the method returns early, leaving _pointTool null, so CanAccept
            // stays false until a point tool is chosen.
            ToolSettings s = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            if (s is null) return;

            _pointTool = s.PointTool;
            _radius = s.Radius;

            PointTools = s.PointTools;
            // Must exist before the next line, which resolves the stored reference through it.
            _localTools = new ToolCollection(PointTools);
            _selectedTool = _localTools.GetTool(PointTool);
        }

        /// <summary>
        /// Keeps the tool open only while something is selected and every selected entity passes
        /// AreSelectedEntitiesAcceptable; otherwise it asks to close.
        /// </summary>
        void OnSelectedChanged()
        {
            if (Host.Visuals.SelectedInteractable.Any() && AreSelectedEntitiesAcceptable()) return;

            OnCloseRequested(new CloseToolEventArgs(true));
        }


        /// <summary>
        /// RadiusEnabled is derived from this flag, so its change notification is raised here too.
        /// </summary>
        public bool UseCircleRadius
        {
            get => _useCircleRadius;
            set
            {
                Set(() => UseCircleRadius, ref _useCircleRadius, value);
                RaisePropertyChanged(() => RadiusEnabled);
            }
        }

        public bool RadiusEnabled => !_useCircleRadius;

        /// <summary>
        /// Zero or negative input is ignored and the previous value kept, e.g. setting -2 while the
        /// radius is 5 leaves 5.
        /// </summary>
        public double Radius
        {
            get => _radius;
            set
            {
                if (value <= 0) return;

                Set(() => Radius, ref _radius, value);
                AcceptCommand.RaiseCanExecuteChanged();
                Preview();
            }
        }

        public ToolReference PointTool
        {
            get => _pointTool;
            set
            {
                // A null reference is ignored, so the last valid point tool stays chosen.
                if (value == null) return;

                Set(() => PointTool, ref _pointTool, value);
                AcceptCommand.RaiseCanExecuteChanged();
                Preview();
            }
        }

        /// <summary>
        /// True only for a non-empty selection made entirely of circles, none of which is in the
        /// cached perimeter; two circles with one of them in Perimeter give false, and no cache
        /// skips the perimeter test.
        /// </summary>
        bool AreSelectedEntitiesAcceptable()
        {
            Entity[] selectedEntities = Host.GetSelected().ToArray();

            if (selectedEntities.Length == 0 || !selectedEntities.All(entity => entity is CircleEntity))
                return false;

            if (Host.EntityGroupResultCache is null)
                return true;

            return selectedEntities.All(entity => !Host.EntityGroupResultCache.Perimeter.Contains(entity));
        }

        /// <summary>
        /// A non-null choice is mapped back to a reference and routed through PointTool, which also
        /// refreshes Accept and the preview.
        /// </summary>
        public Quaneren.Core.Plotting.Tool SelectedTool
        {
            get => _selectedTool;
            set
            {
                Set(() => SelectedTool, ref _selectedTool, value);

                if (value != null)
                    PointTool = _localTools.GetToolReference(_selectedTool);
            }
        }


        public IEnumerable<Quaneren.Core.Plotting.Tool> PointTools { get; private set; }

        /// <summary>
        /// When each circle's own radius is used, the entered radius is not checked.
        /// </summary>
        protected override bool CanAccept()
        {
            if (!UseCircleRadius && Radius <= 0) return false;

            if (PointTool == null) return false;

            return AreSelectedEntitiesAcceptable();
        }

        /// <summary>
        /// The preview is cleared and the flag reset before any conversion, so later Preview calls
        /// draw nothing; if the point tool has no layer, the method returns with nothing changed.
        /// </summary>
        protected override void Accept()
        {
            base.Accept();

            ClearPreview();
            _isPreviewing = false;

            Layer pointLayer = Host.ToolMap.GetLayer(_localTools.GetTool(PointTool));
            if (pointLayer == null) return;

            // The selection is read into an array before any Replace call, so replacing entities
            // cannot disturb the enumeration.
            CircleToPointSource[] sources = Host.Visuals.SelectedInteractable.Select(v =>
            {
                return new CircleToPointSource
                (
                    v,
                    pointLayer,
                    ((CircleEntity)v.Entity).Center,
                    UseCircleRadius ? new NonnegativeDouble(((CircleEntity)v.Entity).Radius) : new NonnegativeDouble(Radius)
                );
            }).ToArray();

            // Record and Stop bracket every replacement, so the whole conversion undoes as one
            // step.
            Host.UndoRedo.Record();

            foreach (CircleToPointSource p in sources)
            {
                Host.PatternManager.Replace(p.Visual.Entity, p, GetPointEntity, AddToHost);
            }

            Host.UndoRedo.Stop(Resources.CircleToPointElementsUndoHeader);

            // The close is posted to the dispatcher, so it runs after Accept has returned.
            Host.Dispatcher.BeginInvoke(new Action<CloseToolEventArgs>(OnCloseRequested), new CloseToolEventArgs(true));
        }

        /// <summary>
        /// Only values whose update flags are set are written back before the settings are saved;
        /// base cleanup runs last.
        /// </summary>
        public override void Cleanup()
        {
            ToolSettings s = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();

            if (s != null)
            {
                if (s.RadiusUpdate) s.Radius = Radius;
                if (s.PointToolUpdate) s.PointTool = PointTool;
                Host.EditingSource.SettingsSource.Save();
            }

            base.Cleanup();
        }

        public override void Cancel(ProfileData data)
        {
            Host.PatternManager.Cancel();
            Host.DeselectAll();
            Host.FocusView();
            OnCloseRequested(new CloseToolEventArgs(false));
        }

        /// <summary>
        /// Factory passed to Replace and reused by Preview: it builds the point at source.Point on
        /// source.Layer and keeps the circle's secondary layers, order and part template id. It
        /// returns null when the entity is no longer a circle.
        /// </summary>
        static Entity GetPointEntity(object state)
        {
            CircleToPointSource source = (CircleToPointSource)state;

            if (source.Visual.Entity is CircleEntity circle)
            {
                return new PointEntity
                (
                    source.Layer,
                    circle.SecondaryLayers,
                    source.Point,
                    0,
                    source.Radius,
                    "",
                    circle.Order,
                    null,
                    circle.PartTemplateId
                );
            }

            return null;
        }

        #region Preview

        /// <summary>
        /// Returns without drawing when the inputs are not acceptable, and also after base.Preview
        /// when previewing is off.
        /// </summary>
        protected override void Preview()
        {
            if (!CanAccept()) return;

            base.Preview();

            if (!_isPreviewing) return;

            Layer pointLayer = Host.ToolMap.GetLayer(_localTools.GetTool(PointTool));
            if (pointLayer == null) return;

            Entity[] converted = Host.Visuals.SelectedInteractable.Select(v =>
            {
                return GetPointEntity(new CircleToPointSource
                (
                    v,
                    pointLayer,
                    ((CircleEntity)v.Entity).Center,
                    UseCircleRadius ? new NonnegativeDouble(((CircleEntity)v.Entity).Radius) : new NonnegativeDouble(Radius)
                ));
            }).ToArray();

            foreach (Entity p in converted)
            {
                // GetPointEntity yields null for non-circles, so such entries are skipped.
                if (p is null)
                    continue;

                AddPreviewEntity(p);
            }
        }


        void ShowPreview()
        {
            _isPreviewing = true;
            Preview();
        }

        RelayCommand _showPreviewCommand;
        public RelayCommand ShowPreviewCommand => _showPreviewCommand ?? (_showPreviewCommand = new RelayCommand(ShowPreview, false));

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
