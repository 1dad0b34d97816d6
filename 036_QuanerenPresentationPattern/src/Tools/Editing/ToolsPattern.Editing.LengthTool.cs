using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Core.Patterns;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
	/// <summary>
	/// A pattern editing tool that allows the user to change the length of a selected entity.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public sealed class LengthTool : EditingTool
	{
		private Dictionary<Entity, Entity> _generatedEntityCache;

		private const double MinimumLength = 0.0195;
		private const double MaximumLength = 12000d;
		private const double MinimumLengthPercent = 0.01;
		private const double MaximumLengthPercent = 1000d;

		public LengthTool(IEditor editor) : base(editor, "https://help.docs.example/pattern-editor/design-tab/edit-tools/length/", EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DeselectUnusableEntityTypes | EditingToolFlags.AllowEntitySelection | EditingToolFlags.DimUnusableEntityTypes, int.MaxValue, SelectionVisibilityFlags.GeometryPointsExceptHandles)
		{
			Settings = GetSettings<LengthToolSettings>(true);

			SelectionAssistant.InstallDefaultSelectionActions(this);

			SelectionCenterPoint.IsEnabled = false;

			InstallAction(new CutEntities(editor, false));
			InstallAction(new CopyEntities(editor, false));
			InstallAction(new PasteEntities(editor, false));
			InstallAction(new ClearPseudoClipboard(editor, false));
			InstallAction(new RemoveEntities(editor));
			InstallAction(new BreakAtCorners(editor));
			InstallAction(new FlipEntitiesHorizontal(editor));
			InstallAction(new FlipEntitiesVertical(editor));

			//make a local copy of the settings to be modified by the user
			_length = Settings.Length;
			_lengthUnits = Settings.LengthUnits;
			_isExtendingEnd = Settings.IsExtendingEnd;
			_isStayingConnected = Settings.IsStayingConnected;
			_isShowingPreview = Settings.IsShowingPreview;
			_isAutomaticallyClosing = Settings.IsAutomaticallyClosing;

			//do an initial build...the length will be whatever was in the settings
			//RebuildVisualPreview will only preview if there was already a previewable state
			RebuildVisualPreview();
		}
		public override void Cleanup()
		{
			//copy local modified settings back to the settings
			Settings.Length = _length;
			Settings.LengthUnits = _lengthUnits;
			Settings.IsExtendingEnd = _isExtendingEnd;
			Settings.IsStayingConnected = _isStayingConnected;
			Settings.IsShowingPreview = _isShowingPreview;
			Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;

			base.Cleanup();
		}

		public override string Name
		{
			get { return Core.Properties.Resources.LengthTool; }
		}
		public override string Description
		{
			get { return Core.Properties.Resources.LengthToolDescription; }
		}
		public override string ImageName
		{
			get { return "Length"; }
		}

		public LengthToolSettings Settings { get; }

		/// <summary>
		/// Gets the sum of the lengths of the currently selected entities.
		/// </summary>
		public double TotalLength
		{
			get { return GetSelectedEntities<ContinuousEntity>().Sum(e => e.GetArcLength()); }
		}

		/// <summary>
		/// Gets or sets the absolute length or percentage to change the selected entity to.
		/// </summary>
		/// <remarks>
		/// This is in the format we want the user to see.
		/// It may need to be adjusted for internal calculation and project storage.
		/// </remarks>
		public string Length
		{
			get
			{
				return _length;
			}
			set
			{
				//call this through the property setter because we need to notify other properties
				//that also depend on these changes.
				Set(() => Length, ref _length, DistanceUnitsUtilities.ReFormatBasedOnDistanceUnits(value, LengthUnits));
				AcceptCommand.RaiseCanExecuteChanged();
				RebuildVisualPreview();
			}
		}
		private string _length;

		/// <summary>
		/// Gets or sets the units used by the <see cref="Length"/>.
		/// If this changes, the <see cref="Length"/> text value needs to be converted as well.
		/// </summary>
		public DistanceUnits LengthUnits
		{
			get
			{
				return _lengthUnits;
			}
			set
			{
				var oldUnits = _lengthUnits;
				//call this first so we don't try to do a conversion to the existing units
				Set(() => LengthUnits, ref _lengthUnits, value);
				//now convert the text
				Set(() => Length, ref _length, DistanceUnitsUtilities.GetReformattedDistance(_length, oldUnits, _lengthUnits, GetSelectedEntities<ContinuousEntity>().ToList()));
				RaisePropertyChanged(() => LengthUnitsToolTip);
				AcceptCommand.RaiseCanExecuteChanged();
				RebuildVisualPreview();
			}
		}
		private DistanceUnits _lengthUnits;

		public string LengthUnitsToolTip
		{
			// Any units other than inches are shown with the percent tooltip.
			get { return _lengthUnits != DistanceUnits.Native ? Core.Properties.Resources.Percent : ((IPresentationUnitSettings)SettingsSource).LengthUnitsToolTip; }
		}

		/// <summary>
		/// Gets or sets the end point of the active geometry of the selected entity that is being modified.
		/// </summary>
		public bool IsExtendingEnd
		{
			get
			{
				return _isExtendingEnd;
			}
			set
			{
				Set(() => IsExtendingEnd, ref _isExtendingEnd, value);
				RebuildVisualPreview();
			}
		}
		private bool _isExtendingEnd;

		/// <summary>
		/// Gets or sets whether the selected entity should stay connected
		/// to the neighboring entity at the scaled point.
		/// </summary>
		public bool IsStayingConnected
		{
			get
			{
				// Reads false whenever the selection is not exactly one entity, while the stored
				// choice is kept for when a single entity is selected again.
				return (_isStayingConnected && IsStayingConnectedEnabled);
			}
			set
			{
				Set(() => IsStayingConnected, ref _isStayingConnected, value);
				RebuildVisualPreview();
			}
		}
		private bool _isStayingConnected;

		/// <summary>
		/// Gets whether this tools <see cref="IsStayingConnected"/> can be turned on and off.
		/// When the length tool is given multiple entities to work on, stay connected cannot be toggled
		/// </summary>
		public bool IsStayingConnectedEnabled
		{
			get { return GetSelectedEntities<ContinuousEntity>().Count() == 1; }
		}

		/// <summary>
		/// Gets whether the type is usable by this tool.
		/// </summary>
		/// <param name="entity">The entity being asked about.</param>
		/// <returns>true if the type is usable; otherwise false.</returns>
		protected override bool IsEntityTypeUsable(Entity entity)
		{
			return entity is ContinuousEntity;
		}
		public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
		{
			return new SelectionAssistantConfiguration()
			{
				AssistantMode = SelectionAssistantMode.DetectionOnly,
				EntityDetectionRange = GetSettings<SelectorToolSettings>(true).EntityDetectionRange,
				FilterFunction = IsEntityTypeUsable,
				DetectInteractivePoints = false //don't want to be able to hit generated preview points
			};
		}
		protected override void UndoRedoManager_Redid(object sender, UndoRedoEventArgs e)
		{
			base.UndoRedoManager_Redid(sender, e);

			// Undo and redo change the entities' geometry without changing the selection, so the
			// total has to be raised here.
			RaisePropertyChanged(() => TotalLength);
		}
		protected override void UndoRedoManager_Undid(object sender, UndoRedoEventArgs e)
		{
			base.UndoRedoManager_Undid(sender, e);

			RaisePropertyChanged(() => TotalLength);
		}
		protected override void Editor_SelectedChanged(object sender, EventArgs e)
		{
			// These depend on the selection, so they are raised before the base handler runs.
			RaisePropertyChanged(() => TotalLength);
			RaisePropertyChanged(() => IsStayingConnected);
			RaisePropertyChanged(() => IsStayingConnectedEnabled);

			base.Editor_SelectedChanged(sender, e);
		}
		protected override void Editor_CurrentStateChanged(object sender, StateEventArgs e)
		{
			base.Editor_CurrentStateChanged(sender, e);

			var state = e.CurrentState;
			//came out of committing changes but we are not changing any entities! -> no changed need to be recognized
			if (state is Core.Editors.States.None && e.PreviousState is CommittingChanges && !IsAutomaticallyClosing)
			{
				//totalLength didn't change, but just in case
				RaisePropertyChanged(() => TotalLength);
			}
		}
		private static Point2d GetScalePoint(ContinuousEntity entity, bool isExtendingStart)
		{
			return (isExtendingStart) ? entity.End : entity.Start;
		}
		private static bool IsEntityConnectedToPoint(ContinuousEntity entity, Point2d point)
		{
			return entity.Start.IsWithinCircle(point, 0.001) || entity.End.IsWithinCircle(point, 0.001);
		}

		private Dictionary<Entity, Entity> GetConnectedScaledEntities(ContinuousEntity entity)
		{
			var ret = new Dictionary<Entity, Entity>();

			//even though we just checked this, we just do it AGAIN to get the scalar that we will use
			double scalar = EntityHelpers.GetScalar(entity, _length, _lengthUnits);
			// A scalar that equals 1 means the typed length matches the current one, so nothing is
			// scaled and the caller falls back to plain scaling, which also skips this entity.
			if (Math.Abs(scalar - 1.0f) < float.Epsilon)
			{
				return ret;
			}

			//get the point to connect the scaled entity to
			var connectionPoint = (_isExtendingEnd) ? entity.End : entity.Start;


			//we need to get the unselected entities that are connected to the entities we are going to scale
			//  to make sure we are only trying to run this on one entity 
			var connectedEntities = GetUnselectedEntities<ContinuousEntity>()
				.Where(e => IsEntityConnectedToPoint(e, connectionPoint))
				.ToList();

			//can only make an entity be stay connected when there is one and only one entity connected
			if (connectedEntities.Count != 1)
			{
				return ret;
			}

			//scale the selected entity so we can use it to calculate the point to bring the neighboring circle out to
			var transform = EntityHelpers.GetScaleTransform(GetScalePoint(entity, false), scalar);

			//get the circle of the selected entity's end point we are manipulating
			var scaledEntity = (ContinuousEntity)((Entity)entity).Clone();
			((Entity)scaledEntity).Transform(transform);

			//this is the new distance between the points of the selected entity we want to keep connected
			double newRadius = (scaledEntity.End - scaledEntity.Start).Abs();
			//scaledEntity.Start should be the center/unmanipulated point
			var selectedEntityCircle = new Circle2d(_isExtendingEnd ?  entity.Start : entity.End, newRadius, CircularDirection.Counterclockwise);


			//get the curves from the entities...we only deal with arcs and lines, not curves
			//the following runs on the one entity connected in the array of connected entities
			//get the circle of the single connected entity, whatever it is arc or line
			var connectedCurve = connectedEntities[0];
			// The neighbour is treated by its chord, so an arc keeps its end-to-end distance
			// rather than its arc length as it pivots about its far end.
			double connectedRadius = connectedCurve.Start.DistanceTo(connectedCurve.End);
			// The slightly larger tolerance of 0.011 decides which end of the neighbour touches
			// the connection point; its other end becomes the pivot centre.
			var connectedCurveCircle = new Circle2d((connectedCurve.Start.IsWithinCircle(connectionPoint, 0.011)) ? connectedCurve.End : connectedCurve.Start ,
				connectedRadius, CircularDirection.Counterclockwise);

			//get th etangent circles hit tvals points
			var intersectionTvals = selectedEntityCircle.GetIntersectionTvals(connectedCurveCircle, 0.001, ContinuousGeometry.IntersectionStyle.Strict);
			//if these aren't connectable we want to return empty
			if (intersectionTvals.Count == 0 || intersectionTvals.Any(double.IsNaN))
			{
				return ret;
			}

			Point2d intersectionPoint;
			//only have one intersection point so we can get the epoint directly
			if (intersectionTvals.Count == 1)
			{
				intersectionPoint = selectedEntityCircle.AtT(intersectionTvals[0]);
			}
			//have many possibilities lets pick the correct one
			else
			{
				// With two intersections the one nearer the current connection point is kept,
				// which is the smaller move for both pieces. For example, points 0.2 and 3.5 away
				// from it give the 0.2 one.
				var point1 = selectedEntityCircle.AtT(intersectionTvals[0]);
				var point2 = selectedEntityCircle.AtT(intersectionTvals[1]);
				double distanceOne = connectionPoint.DistanceTo(point1);
				double distanceTwo = connectionPoint.DistanceTo(point2);
				intersectionPoint = (distanceOne < distanceTwo) ? point1 : point2;


				//get the center of the arc
				var noneModifiedPoint = (connectedCurve.Start.IsWithinCircle(connectionPoint, 0.011)) ? connectedCurve.Start : connectedCurve.End;

				bool isStartAdjusting = connectedCurve.Start.IsWithinCircle(connectionPoint, 0.011);
				var newConnectEntityTranslate = intersectionPoint - noneModifiedPoint;
				ret.Add(connectedCurve, EntityHelpers.GetScaledEntity(connectedCurve, noneModifiedPoint, isStartAdjusting, newConnectEntityTranslate));
			}

			// The selected entity's moving end is shifted by the same offset, so both pieces meet
			// at the intersection point.
			var newSelectedEntityTranslate = intersectionPoint - connectionPoint;
			var selectedEntityScaleCenter = (_isExtendingEnd) ? entity.End : entity.Start;
			ret.Add(entity, EntityHelpers.GetScaledEntity(entity, selectedEntityScaleCenter, !_isExtendingEnd, newSelectedEntityTranslate));

			return ret;
		}
		private Dictionary<Entity, Entity> GetScaledSelectedEntities()
		{
			var selectedList = GetSelectedEntities<ContinuousEntity>().ToList();
			// Staying connected applies only to a single selection, and an empty result falls back
			// to plain scaling.
			if (IsStayingConnected && selectedList.Count == 1)
			{
				var connectedScaledEntities = GetConnectedScaledEntities(selectedList[0]);
				if (connectedScaledEntities.Count > 0)
				{
					return connectedScaledEntities;
				}
			}

			//we are not stauing connected but we build what              
			var ret = new Dictionary<Entity, Entity>();

			foreach (var selectedEntity in selectedList)
			{
				double scalar = EntityHelpers.GetScalar(selectedEntity, _length, _lengthUnits);
				if (Math.Abs(scalar - 1.0f) < float.Epsilon)
				{
					//no change needs to occur
					continue;
				}

				// With IsExtendingEnd the start is passed as the fixed point, so the end moves;
				// otherwise the end stays and the start moves.
				var scaleTransform = EntityHelpers.GetScaleTransform(GetScalePoint(selectedEntity, !_isExtendingEnd), scalar);

				// The scaled entity is a clone; the originals stay in the document until Accept
				// replaces them using this map's keys.
				var scaledEntity = ((Entity)selectedEntity).Clone();
				scaledEntity.Transform(scaleTransform);
				ret.Add(selectedEntity, scaledEntity);
			}

			return ret;
		}

		protected override void RebuildVisualPreview()
		{
			//now that the preview doesn't work this way, we need to reset the cache if they choose to turn off the IsShowingPreview
			_generatedEntityCache = null;

			// The constructor calls this before initialization, and nothing is drawn until then.
			if (!IsInitialized)
			{
				return;
			}

			if (IsShowingPreview && CanAccept())
			{
				_generatedEntityCache = GetScaledSelectedEntities();
				if (_generatedEntityCache.Count > 0)
				{
					Canvas.RequestChanges(new RebuildVisualPreviewParameter(GetVisualDataSource(), _generatedEntityCache.Values, PreviewBuildOptions, true, true, 1.0f, true));

					return; //no reason to destroy the prenotch because we are rebuilding instead
				}
				//falls through and destroys the preview
			}

			Canvas.RequestChanges(new DestroyVisualPreviewParameter());
		}
		protected override void Accept(ProfileData data = null)
		{
			if (!CanAccept())
			{
				return;
			}

			// Reuses the previewed entities when present so the committed result matches what was
			// shown.
			var generatedEntityCache = _generatedEntityCache ?? GetScaledSelectedEntities();

			// An empty map means every entity already has the requested length, so no undoable
			// change is recorded.
			if (generatedEntityCache.Count == 0)
			{
				return;
			}

			ReplaceEntities(generatedEntityCache.Keys.ToReadOnly(), generatedEntityCache.Values.ToReadOnly(),
				new LengthToolReport(generatedEntityCache, _length, _lengthUnits, ((IPresentationUnitSettings)EditingSource.SettingsSource).LengthUnitsLabel, _isStayingConnected), false, true);
		}
		protected override bool CanAccept()
		{
			if (IsBusy || !GetSelectedEntities<ContinuousEntity>().Any())
			{
				return false;
			}

			double lengthScalar = DistanceUnitsUtilities.GetValueBasedOnDistanceUnits(_length, _lengthUnits);

			// Inches must lie in 0.0195 to 12000 and percentages in 0.01 to 1000, bounds included;
			// any other unit is never accepted.
			switch (_lengthUnits)
			{
				case DistanceUnits.Native:
					return (lengthScalar >= MinimumLength && lengthScalar <= MaximumLength);
				case DistanceUnits.Percentage:
					return (lengthScalar >= MinimumLengthPercent && lengthScalar <= MaximumLengthPercent);
				default:
					return false;
			}
		}

		protected override IEnumerable<object> GetHelpTextItems()
		{
			yield return new HelpTextItem("Tab", Resources.FocusPropertiesHelpText, null);
			yield return new HelpTextItem("Esc", Resources.ActivateSelectorHelpText, null);
		}

		public static readonly object SwitchSizeGroup = new Object();
	}
}
