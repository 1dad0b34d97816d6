using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;

using QuanerenCore = Quaneren.Core.Plotting;
using PatternCore = Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
	[Obfuscation(Exclude = true)]
	public sealed class CircleToPointTool : EditingTool
    {
        /// <summary>
        /// The int.MaxValue initialization count puts no limit on how many simultaneous
        /// initializations the tool accepts.
        /// </summary>
        public CircleToPointTool(IEditor editor)
            : base
            (
                editor,
                "https://help.vendor.example/docs/patternsmith-11/pattern-editor/design-tab/action-tools/circle-to-points/",
                EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DeselectUnusableEntityTypes | EditingToolFlags.AllowEntitySelection | EditingToolFlags.DimUnusableEntityTypes,//flags,
                int.MaxValue,//simultaneousInitializationCount
                SelectionVisibilityFlags.AllExceptSnapPoints
            )
        {
            // Settings must be loaded before the fields below are copied from it, or those reads
            // would have nothing to read.
            Settings = GetSettings<CircleToPointToolSettings>(true);
            this.SelectionAssistant.InstallDefaultSelectionActions(this);
            SelectionCenterPoint.IsEnabled = false;

            InstallAction(new CutEntities(editor, false));
            InstallAction(new CopyEntities(editor, false));
            InstallAction(new PasteEntities(editor, false));
            InstallAction(new ClearPseudoClipboard(editor, false));
            InstallAction(new RemoveEntities(editor));
            InstallAction(new BreakAtCorners(editor));

			// Only tools whose process type the settings list as circle-type or point-type are
			// offered, so each picker shows just the tools that fit its conversion direction.
			AvailableCircleTools = EditingSource.ToolCollection.Where(t => CircleToPointToolSettings.CircleProcessTypes.Contains(t.ProcessType)).ToList().AsReadOnly();
            AvailablePointTools = EditingSource.ToolCollection.Where(t => CircleToPointToolSettings.PointProcessTypes.Contains(t.ProcessType)).ToList().AsReadOnly();

            // Assigning the backing fields, not the properties, avoids a preview rebuild and a
            // CanExecute notification for every setting restored here. The one explicit rebuild at
            // the end then covers them all.
            _isConvertingCircles = Settings.IsConvertingCircles;
            _overridePointRadius = Settings.OverridePointRadius;
            _pointRadius = Settings.PointRadius;
            _pointRotation = Settings.PointRotation;
            _selectedPointTool = Settings.PointTool;

            _isConvertingPoints = Settings.IsConvertingPoints;
            _overrideCircleRadius = Settings.OverrideCircleRadius;
            _circleRadius = Settings.CircleRadius;
            _selectedCircleTool = Settings.CircleTool;

            _isShowingPreview = Settings.IsShowingPreview;
            _isShowingOriginal = Settings.IsShowingOriginal;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;

            // This call returns at once unless the tool is initialized, so it only draws a preview
            // when the tool comes up already initialized.
            RebuildVisualPreview();
        }

        /// <summary>
        /// Holds the conversions drawn by the last preview, with the original as key and its
        /// replacement as value. It is null whenever the preview is stale or was not drawn, and
        /// Accept then regenerates the entities.
        /// </summary>
        private Dictionary<Entity, Entity> _generatedEntityCache;
        private bool _isConvertingCircles;
        private bool _overridePointRadius;
        private double _pointRadius;
        private double _pointRotation;
        private PatternCore.Tool _selectedPointTool;
        private bool _isConvertingPoints;
        private bool _overrideCircleRadius;
        private double _circleRadius;
        private PatternCore.Tool _selectedCircleTool;

        /// <summary>
        /// The current field values are written back so the next instance of the tool starts from
        /// them. This must happen before base.Cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            Settings.IsConvertingCircles = _isConvertingCircles;
            Settings.OverridePointRadius = _overridePointRadius;
            Settings.PointRadius = _pointRadius;
            Settings.PointRotation = _pointRotation;
            Settings.PointTool = _selectedPointTool;

            Settings.IsConvertingPoints = _isConvertingPoints;
            Settings.OverrideCircleRadius = _overrideCircleRadius;
            Settings.CircleRadius = _circleRadius;
            Settings.CircleTool = _selectedCircleTool;

            Settings.IsShowingPreview = _isShowingPreview;
            Settings.IsShowingOriginal = _isShowingOriginal;
            Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;

            base.Cleanup();
        }

        #region Tool interface implementation

        /// <summary>
        /// Points are always usable once a group result and an editable pattern exist. A circle is
        /// usable only if it is not on the perimeter, or if the pattern's perimeter is open.
        /// </summary>
        protected override bool IsEntityTypeUsable(Entity entity)
        {
            // With no group result or no editable pattern there is no perimeter to test against,
            // so nothing is usable.
            if (EntityGroupResult == null || EditingSource.EditablePattern == null)
            {
                return false;
            }
            else if (entity is PointEntity || (entity is CircleEntity && (!EntityGroupResult.Perimeter.Contains(entity) || !EntityGroupResult.PerimeterIsClosed)))
			{
				return true;
			}
            return false;      
        }

        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            return new SelectionAssistantConfiguration()
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                EntityDetectionRange = GetSettings<SelectorToolSettings>(true).EntityDetectionRange,
                FilterFunction = IsEntityTypeUsable,
                DetectInteractivePoints = false
            };
        }

        #endregion

        #region Resource Tags

        /// <summary>
        /// This is a resource tag. Only its reference identity matters, so it must stay a single
        /// shared instance.
        /// </summary>
        public static readonly object ConversionSizingGroup = new object();

        #endregion

        #region Tool Settings properties

        public override string Name { get { return Quaneren.Presentation.Core.Properties.Resources.CircleToPointTool; } }

        public override string Description { get { return Quaneren.Presentation.Core.Properties.Resources.CircleToPointToolDescription; } }

        public override string ImageName { get { return "CircleToPoint"; } }

        /// <summary>
        /// Show the Original visibility of this tools when active
        /// </summary>
        public override Visibility IsShowingOriginalVisibility { get { return Visibility.Visible; } }

        public CircleToPointToolSettings Settings { get; private set; }

        /// <summary>
        /// Identifies if the selected circles will be converted
        /// </summary>
        public bool IsConvertingCircles
        {
            get
            {
                return _isConvertingCircles;
            }
            set
            {
                Set(() => IsConvertingCircles, ref _isConvertingCircles, value);
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Identifies if the circle radius of the shape to create will be overrided with a value from this tool or will 
        /// be obtained from the selected shape
        /// </summary>
        public bool OverridePointRadius
        {
            get
            {
                return _overridePointRadius;
            }
            set
            {
                Set(() => OverridePointRadius, ref _overridePointRadius, value);
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// The radius that will be used to generate point shapes from existing circles
        /// </summary>
        public double PointRadius
        {
            get
            {
                return _pointRadius;
            }
            set
            {
                // Values below 0.0195 are rejected. Raising PropertyChanged without storing
                // anything makes the bound control read the old value back. For example, typing
                // 0.01 over 0.5 shows 0.5 again.
                if(value < 0.0195)
                {
                    RaisePropertyChanged(() => PointRadius);
                    return;
                }

                Set(() => PointRadius, ref _pointRadius, value);
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Specifies the rotation in degrees between 0 and 360 that points created with this tool should have
        /// </summary>
        public double PointRotation
        {
            get
            {
                return _pointRotation;
            }
            set
            {
                Set(() => PointRotation, ref _pointRotation, value);
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Specifies the list of the available point tools that can be selected to create point shapes from existing circles
        /// </summary>
        public ReadOnlyCollection<PatternCore.Tool> AvailablePointTools { get; }

        /// <summary>
        /// Specifies the point tool that will be assigned to the layer of the point to create from existing circle
        /// </summary>
        public PatternCore.Tool SelectedPointTool
        {
            get 
            {
                // When no tool is chosen, the first available tool of the Point process type
                // becomes the default and is cached. First throws InvalidOperationException if no
                // such tool is available.
                return _selectedPointTool ?? (_selectedPointTool = AvailablePointTools.First(t => t.ProcessType == PatternCore.ProcessType.Drill));
            }
            set
            {
                Set(() => SelectedPointTool, ref _selectedPointTool, value);
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Identifies if the selected points will be converted into circles
        /// </summary>
        public bool IsConvertingPoints
        {
            get
            {
                return _isConvertingPoints;
            }
            set
            {
                Set(() => IsConvertingPoints, ref _isConvertingPoints, value);
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// Identifies if the point radius of the shape to create will be overrided with a value from this tool or will 
        /// be obtained from the selected shape
        /// </summary>
        public bool OverrideCircleRadius
        {
            get
            {
                return _overrideCircleRadius;
            }
            set
            {
                Set(() => OverrideCircleRadius, ref _overrideCircleRadius, value);
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        /// <summary>
        /// The radius that will be used to generate circle shapes from existing points
        /// </summary>
        public double CircleRadius
        {
            get
            {
                return _circleRadius;
            }
            set
            {
                // This is the same 0.0195 floor as PointRadius: smaller input is refused and the
                // editor reverts to the stored radius.
                if (value < 0.0195)
                {
                    RaisePropertyChanged(() => CircleRadius);
                    return;
                }

                Set(() => CircleRadius, ref _circleRadius, value);
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }
        
        /// <summary>
        /// Specifies the list of the available circle tools that can be selected to create circle shapes from existing points
        /// </summary>
        public ReadOnlyCollection<PatternCore.Tool> AvailableCircleTools { get; }

        /// <summary>
        /// Specifies the circle tool that will be assigned to the layer of the circle to create from existing point
        /// </summary>
        public PatternCore.Tool SelectedCircleTool
        {
            get
            {
                // When no tool is chosen, the first available tool of the Circle process type
                // becomes the default and is cached. First throws if there is none.
                return _selectedCircleTool ?? (_selectedCircleTool = AvailableCircleTools.First(t => t.ProcessType == PatternCore.ProcessType.Cut));
            }
            set
            {
                Set(() => SelectedCircleTool, ref _selectedCircleTool, value);
                AcceptCommand.RaiseCanExecuteChanged();
                RebuildVisualPreview();
            }
        }

        #endregion

        #region Circle to Point Conversion Support

        /// <summary>
        /// Converts a circle entity in a point entity based on the given parameters
        /// </summary>
        /// <param name="parameters">circle to point conversion parameters</param>
        /// <returns>the converted point entity</returns>
        private static Entity ConvertCircleToPoint(CircleToPointToolParameters parameters)
        {
            // The cast is valid because ConvertEntity only sends CircleEntity instances here.
            CircleEntity target = (CircleEntity)parameters.Entity;

            // Fiducial layers are dropped from the carried-over secondary layers. The rotation is
            // passed through ConstrainAngle, and the radius is wrapped as a NonnegativeDouble with
            // a 1e-05 tolerance. Order and part template are kept, so the point replaces the
            // circle in place.
            return new PointEntity(parameters.PointLayer, target.SecondaryLayers.Where(l => !(l is FiducialLayer)).ToList().AsReadOnly(), target.Center, parameters.PointRotation.ConstrainAngle(true), new NonnegativeDouble(parameters.OverrideCircleRadius ? parameters.PointRadius : target.Radius, 1e-05), order: target.Order, persistentId: null, partTemplateId: target.PartTemplateId);
        }

        /// <summary>
        /// Converts a point entity in a circle entity based on the given parameters
        /// </summary>
        /// <param name="parameters">point to circle conversion parameters</param>
        /// <returns>the converted circle entity</returns>
        private static Entity ConvertPointToCircle(CircleToPointToolParameters parameters)
        {
            // The cast is valid because ConvertEntity only sends PointEntity instances here.
            PointEntity target = (PointEntity)parameters.Entity;

            // The new circle keeps every secondary layer. It runs counterclockwise, carries a
            // round seam at 0 on the point layer, and starts with no dynamic entities. Order and
            // part template are copied from the point.
            return new CircleEntity(parameters.CircleLayer, target.SecondaryLayers, new Circle2d(target.Center, parameters.OverridePointRadius ? parameters.CircleRadius : (double)target.Radius, CircularDirection.Counterclockwise), new Seam(parameters.PointLayer, 0), new ReadOnlyCollection<DynamicEntity>(new List<DynamicEntity>()), order: target.Order, persistentId: null, partTemplateId: target.PartTemplateId);
        }

        /// <summary>
        /// Generate either a point target entity from a circle target entity or viceversa, depending on the parameters
        /// </summary>
        /// <param name="parameters">circle and point conversion parameters</param>
        /// <returns>the converted target entity or null if no conversion was required</returns>
        private static Entity ConvertEntity(CircleToPointToolParameters parameters)
        {
            // This returns null when the entity's type or its direction is not enabled, and
            // callers drop those entries.
            Entity target = parameters.Entity;
            if (target is CircleEntity && parameters.IsConvertingCircles)
            {
                return ConvertCircleToPoint(parameters);
            }
            else if (target is PointEntity && parameters.IsConvertingPoints)
            {
                return ConvertPointToCircle(parameters);
            }
            return null;
        }

        /// <summary>
        /// Build a new CircleToPointToolParameters with the current selected parameters from this tool instance
        /// </summary>
        /// <returns>the new object with the selected parameters</returns>
        private CircleToPointToolParameters GetParameters()
        {
            return new CircleToPointToolParameters(EditingSource.ToolMap.GetLayer(_selectedCircleTool), EditingSource.ToolMap.GetLayer(_selectedPointTool), _isConvertingCircles, _isConvertingPoints, _overrideCircleRadius, _circleRadius, _overridePointRadius, _pointRadius, _pointRotation);
        }

        /// <summary>
        /// Generates a dictionary of the converted entities from the selected entities
        /// </summary>
        /// <returns>a dictionary with the selected entity as a key and the converted entity as a value</returns>
        private Dictionary<Entity, Entity> GetSelectedEntitiesConverted()
        {
            CircleToPointToolParameters processingParameters = GetParameters();
            // Each selected entity gets one entry, and entities that convert to null are left out.
            // ToDictionary throws if the same entity appears twice, so the selection must hold
            // distinct entities.
            return (from entity in GetSelectedEntities<Entity>()
                                select new { OldEntity = entity, NewEntity = ConvertEntity(processingParameters.WithEntity(entity)) } into element
                                where element.NewEntity != null
                                select element).ToDictionary(element => element.OldEntity, element => element.NewEntity);
        }
        #endregion

        #region Visual creation

        protected override void RebuildVisualPreview()
        {
            // The cache is cleared first so that any early exit or failed check below leaves no
            // stale conversions for Accept to reuse.
            _generatedEntityCache = null;
            if (!IsInitialized)
            {
                return;
            }

            // Originals hidden by an earlier preview are shown again first. Otherwise changing a
            // setting or the selection would leave some shapes hidden for good.
            RestoreHiddenEntities(false);
            if (IsShowingPreview && CanAccept())
            {
                if (!IsShowingOriginal)
                {
                    // Only originals that this preview actually replaces are hidden, which is
                    // those of a direction that is enabled.
                    IEnumerable<EntityVisual> entitiesToHide = from entity in GetSelectedEntities<Entity>()
                         select entity into selectedEntity
                         where ((selectedEntity is CircleEntity) && _isConvertingCircles) || ((selectedEntity is PointEntity) && _isConvertingPoints)
                         select GetEntityVisual(selectedEntity) into entityVisual
                         where entityVisual != null
                         select entityVisual;
                    foreach (EntityVisual entityVisual in entitiesToHide)
                    {
                       ChangeEntityVisibility(entityVisual, false, false);
                    }
                }

                // generate and keep the converted entities to use on accept, avoiding regeneration
                _generatedEntityCache = GetSelectedEntitiesConverted();

                // The entities drawn here are the same instances Accept inserts, so the preview
                // matches the result exactly.
                Canvas.RequestChanges(new Parameters.RebuildVisualPreviewParameter(GetVisualDataSource(), _generatedEntityCache.Values, PreviewBuildOptions, true, true, 1f, true));
            }
            else
            {
                // When the preview is off or nothing can be accepted, any earlier preview is torn
                // down.
                Canvas.RequestChanges(new Parameters.DestroyVisualPreviewParameter());
            }
        }

        protected override bool CheckHidingVisualPreviewGeometryPoints { get { return true; } }

        /// <summary>
        /// Center points of circles and points are hidden in the preview, and every other geometry
        /// point stays visible.
        /// </summary>
        protected override bool ShouldVisualPreviewGeometryPointBeHidden(Entity entity, GeometryPoint geometryPoint)
        {
            if (entity is CircleEntity || entity is PointEntity)
            {
                return geometryPoint.PointType == GeometryPointType.Center;
            }
            return false;
        }

        #endregion

        #region Editing Commands

        protected override void Accept(ProfileData data = null)
        {
            if (CanAccept())
            {
                // generate the entities if was not generated before ore we don't have valid cache
                Dictionary<Entity, Entity> entitiesConverted = _generatedEntityCache ?? GetSelectedEntitiesConverted();
                // With nothing to convert, the method returns without calling ReplaceEntities.
                if (!entitiesConverted.Values.Any())
                {
                    return;
                }

                // do the replacement
                ReadOnlyCollection<Entity> oldEntities = entitiesConverted.Keys.ToReadOnly();
                ReadOnlyCollection<Entity> newEntities = entitiesConverted.Values.ToReadOnly();

                // The report records the parameters current at accept time, together with the
                // replaced and new entities.
                CircleToPointToolReport report = new CircleToPointToolReport(oldEntities, newEntities, GetParameters());
                // The old and new collections come from the same dictionary, so their orders match
                // pair by pair.
                ReplaceEntities(oldEntities, newEntities, report, false, true);
            }
        }

        protected override bool CanAccept()
        {
            // When the tool is idle and both directions are on, a selection holding only one of
            // the two kinds is still enough.
            if(IsIdle && _isConvertingPoints && _isConvertingCircles)
            {
                return CanConvertPoints() || CanConvertCircles();
            }
            else if (_isConvertingPoints)
            {
                return CanConvertPoints();
            }
            else if (_isConvertingCircles)
            {
                return CanConvertCircles();
            }
            return false;
        }

        /// <summary>
        /// Determines whether points can be converted
        /// </summary>
        private bool CanConvertPoints()
        {
            // The selection must contain at least one point, and a circle tool must be resolvable,
            // which reading SelectedCircleTool triggers by default.
            return (!_overridePointRadius || _circleRadius > 0) && SelectedCircleTool != null &&
                this.GetSelectedEntities<Entity>().Any(e => e is PointEntity);
        }

        /// <summary>
        /// Determines whether circles can be converted
        /// </summary>
        private bool CanConvertCircles()
        {
            // The selection must contain at least one circle, and a point tool must be resolvable,
            // with the same lazy default as SelectedPointTool.
            return (!_overrideCircleRadius || _pointRadius > 0) && SelectedPointTool != null && 
                this.GetSelectedEntities<Entity>().Any(e => e is CircleEntity);
        }

        #endregion

        #region Help Text

        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("Tab", Properties.Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Properties.Resources.ActivateSelectorHelpText);
        }

        #endregion
    }
}
