/*
 * Drives interactive creation of an ellipse entity, either by mouse clicks and handle dragging or
 * by typing a center and two axis lengths into the panel's text boxes. The nullable center and
 * radius fields are the shared state. Mouse-driven paths write these fields directly and raise
 * change notifications. The string properties bound to the panel parse the typed text, store it in
 * the fields and then move the matching handle of the in-progress visual. EnterCreation seeds the
 * fields. ExitCreation, reached through a click sequence or through Accept, either discards the
 * visual or records it for undo and adds the entity through the pattern manager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.GeometryBuilders.Conics;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Conics.Ellipse
{
	[Obfuscation(Exclude = true)]
	public sealed class Tool : CreationTool
	{
		private ToolPanelView _view;
		/// <summary>
		/// A null coordinate means no center is known yet; GetCenter then yields null and Accept
		/// does nothing.
		/// </summary>
		private double? _centerX, _centerY;
		/// <summary>
		/// A and B are semi-axis lengths; null comes from an empty text box, and Accept rejects
		/// null, zero or negative values.
		/// </summary>
		private double? _radiusA, _radiusB;

		#region Construction
		public Tool(IToolHost host, Inputs.Branch branch)
			: base(host, branch)
		{
		}
		#endregion
		#region Properties
		/// <summary>
		/// Gets the Name of the creation tool.
		/// </summary>
		public override string Name
		{
			get { return Resources.EllipseCreationTool; }
		}

		/// <summary>
		/// Gets the Description of the creation tool.
		/// </summary>
		public override string Description
		{
			get { return Resources.EllipseCreationToolDescription; }
		}

		/// <summary>
		/// Gets the Type of the Entity subject to creation.
		/// </summary>
		public override Type ElementType
		{
			get { return typeof(EllipseEntity); }
		}

		/// <summary>
		/// Gets the view that represents the current mutation tool.
		/// </summary>
		public override Object View
		{
			// Created lazily with the tool as its DataContext, so the panel's bindings reach
			// CenterX, RadiusA and the other public properties. Focus dereferences _view, so View
			// must have been read before Focus runs.
			get { return _view ?? (_view = new ToolPanelView { DataContext = this }); }
		}

		/// <summary>
		/// 获取图标名称。
		/// </summary>
		public override string ImageName
		{
			get { return "Ellipse"; }
		}
		#endregion
		#region Helpers
		#region Rectangle data
		/// <summary>
		/// Returns null unless both coordinates are set, so a half-typed center cannot be accepted.
		/// </summary>
		private Point2d? GetCenter()
		{
			if (!_centerX.HasValue || !_centerY.HasValue)
				return null;

			return new Point2d(_centerX.Value, _centerY.Value);
		}
		private void SetCenter(Point2d point)
		{
			_centerX = point.X;
			_centerY = point.Y;

			RaisePropertyChanged(() => CenterX);
			RaisePropertyChanged(() => CenterY);
		}
		/// <summary>
		/// A is checked before B, so when both are invalid only the A error box is shown; each
		/// failure also makes Accept return early.
		/// </summary>
		private Point2d? GetRadius()
		{
			if (!_radiusA.HasValue || _radiusA.Value <= 0)
			{
				UniformMessageBox.ShowError(Resources.InvalidAAxis, MessageBoxButton.OK);
				return null;
			}
			if (!_radiusB.HasValue || _radiusB.Value <= 0)
			{
				UniformMessageBox.ShowError(Resources.InvalidBAxis, MessageBoxButton.OK);
				return null;
			}

			return new Point2d(_radiusA.Value, _radiusB.Value);
		}
		private void SetRadius(Point2d radius)
		{
			_radiusA = radius.X;
			_radiusB = radius.Y;

			RaisePropertyChanged(() => RadiusA);
			RaisePropertyChanged(() => RadiusB);
		}
		#endregion
		#endregion
		#region Event Handlers
		#region ToolBase
		///<inheritdoc/>
		public override void Focus()
		{
			// When the tool is idle, it clears the selection and both radius fields so the next
			// entry starts from the center boxes.
			base.Focus();

			if (IsCreating)
			{
				_view.RadiusATextBox.Focus();
			}
			else
			{
				_view.CenterXTextBox.Focus();

				Host.DeselectAll();
				RadiusA = "";
				RadiusB = "";
				RaisePropertyChanged(() => IsRadiusEnabled);
			}

		}
		#endregion
		#region CreationTool
		/// <inheritdoc />
		protected override IEnumerable<Point2d> GetCreationPoints()
		{
			// Seeds the creation visual as center, an A point MinimumRadius to the right and a B
			// point MinimumRadius below (negative Y). This is the same center, A, B order that
			// MakeEntity reads.
			yield return InitialCreationPoint;
			yield return InitialCreationPoint + new Point2d(EllipseHandleBuilder.MinimumRadius, 0);
			yield return InitialCreationPoint - new Point2d(0, EllipseHandleBuilder.MinimumRadius);
		}

		/// <inheritdoc/>
		protected override Entity MakeEntity(Object state)
		{
			// Points[0] is the center; A and B are the distances from it to Points[1] and
			// Points[2]. Rotation is 0 and the direction counterclockwise.
			var source = (CoordinateCreationSource)state;
			var ellipse = new Ellipse2d(source.Points[0], source.Points[0].DistanceTo(source.Points[1]), source.Points[0].DistanceTo(source.Points[2]), 0, CircularDirection.Counterclockwise);
			return new EllipseEntity(source.Layer, new List<Layer>().AsReadOnly(), ellipse, null, new DynamicEntityCollection().AsReadOnly(), null);
		}

		private IEnumerable<Point2d> GetEllipsePoints()
		{
			// Reads the current handle positions in the center, A, B order that MakeEntity
			// expects.
			var centerHandle = Visual.Handles.GetHandle(EllipseHandleProperty.Center);
			var aHandle = Visual.Handles.GetHandle(EllipseHandleProperty.A);
			var bHandle = Visual.Handles.GetHandle(EllipseHandleProperty.B);

			yield return centerHandle.Point;
			yield return aHandle.Point;
			yield return bHandle.Point;
		}

		/// <inheritdoc/>
		protected override void EnterCreation(Point2d point)
		{
			base.EnterCreation(point);

			// Starts every new ellipse with both axes at MinimumRadius, matching the seeded
			// creation points.
			SetCenter(point);
			SetRadius(new Point2d(EllipseHandleBuilder.MinimumRadius, EllipseHandleBuilder.MinimumRadius));
			RaisePropertyChanged(() => IsRadiusEnabled);
		}

		/// <inheritdoc/>
		protected override void ExitCreation(Point2d point)
		{
			base.ExitCreation(point);

			// Compares the distance from the center to (center + A, center + B), that is sqrt(A² +
			// B²), with MinimumRadius. For A = 3 and B = 4 the distance is 5, so the ellipse is
			// discarded only if MinimumRadius exceeds 5. Missing axes also discard the visual.
			if (!_radiusA.HasValue || !_radiusB.HasValue
				|| InitialCreationPoint.DistanceTo(GetRadiusPoint(InitialCreationPoint, _radiusA.Value, _radiusB.Value)) < EllipseHandleBuilder.MinimumRadius)
			{
				Host.RemoveVisual(Visual);
				Visual = null;
				RaisePropertyChanged(() => IsRadiusEnabled);
			}
			else
			{
				// The visual is recorded before the entity is added, and Stop closes the undo step
				// under the created-ellipse label. Visual is cleared in both branches, so the tool
				// is idle afterwards.
				var source = GetSource(GetEllipsePoints());
				Host.UndoRedo.Record(new[] { Visual });
				Host.PatternManager.Add(source, MakeEntity, AddToHost);
				Host.UndoRedo.Stop(Resources.CreatedEllipseElement);

				Visual = null;
				RaisePropertyChanged(() => IsRadiusEnabled);
			}
		}

		/// <summary>
		/// Returns the corner point offset by both axes, used only for the size check in
		/// ExitCreation.
		/// </summary>
		private static Point2d GetRadiusPoint(Point2d center, double radiusA, double radiusB)
		{
			return new Point2d(center.X + radiusA, center.Y + radiusB);
		}

		/// <inheritdoc/>
		protected override IEnumerable<GeometryHandle> MutationHandles
		{
			get
			{
				// No visual: the tool is not in creation
				if (Visual == null) yield break;
				// Only the A and B handles are offered for mutation, so the center cannot be
				// dragged during creation.
				yield return Visual.Handles.GetHandle(EllipseHandleProperty.A);
				yield return Visual.Handles.GetHandle(EllipseHandleProperty.B);
			}
		}

		/// <inheritdoc/>
		protected override void ConstrainedMutate(Inputs.ProfileData obj)
		{
			MutateVisual(obj);
		}

		/// <inheritdoc/>
		protected override void ConstrainedClick(Inputs.ProfileData obj)
		{
			var point = Host.TrackedPosition;
			if (IsCreating)
			{
				// The first click enters creation at the canvas position of the tracked point.
				// Later clicks pass both the raw and the canvas positions to ContinueCreation.
				ContinueCreation(point, Host.CanvasManager.GetPosition(point));
			}
			else
			{
				EnterCreation(Host.CanvasManager.GetPosition(point));
			}
		}

		/// <inheritdoc/>
		protected override bool ForceVisualMutation(Point point)
		{
			var result = base.ForceVisualMutation(point);

			// Update Radius
			var lastMutationPoint = GetLastMutationPoint();
			// Writes the fields directly instead of going through the RadiusA and RadiusB setters,
			// which would push the values back into the handles through the Revise methods.
			var radiusA = Math.Abs(lastMutationPoint.X - InitialCreationPoint.X);
			var radiusB = Math.Abs(lastMutationPoint.Y - InitialCreationPoint.Y);
			_radiusA = radiusA;
			_radiusB = radiusB;
			RaisePropertyChanged(() => RadiusA);
			RaisePropertyChanged(() => RadiusB);

			return result;
		}
		#endregion
		#region SelectionTool
		///<inheritdoc/>
		protected override void TrackPosition(Inputs.ProfileData data)
		{
			base.TrackPosition(data);

			if (!IsCreating)
			{
				// While idle with nothing selected, the center boxes follow the cursor.
				if (!Host.Visuals.SelectedInteractable.Any())
				{
					SetCenter(GetLastMutationPoint());
				}
			}
		}

		///<inheritdoc/>
		protected override void Deselect(Inputs.ProfileData data)
		{
			base.Deselect(data);

			if (IsCreating)
			{
				// During creation, a deselect applies the clicked point to the visual. Otherwise
				// the tool resets to idle with the center following the cursor.
				ForceVisualMutation(Host.ClickedPoint);
			}
			else
			{
				TrackPosition(data);
				RadiusA = "";
				RadiusB = "";
				RaisePropertyChanged(() => IsRadiusEnabled);
			}
		}
		#endregion
		#region MutationTool
		///<inheritdoc/>
		protected override bool SnapHandle()
		{
			var mutationResult = base.SnapHandle();

			// Mutation
			if (mutationResult)
			{
				// A successful handle snap updates the axes. Without one, an idle tool moves the
				// displayed center to the last mutation point.
				SetRadius(GetLastMutationRadius());
			}
			else
			{
				if (!IsCreating)
				{
					SetCenter(GetLastMutationPoint());
				}
			}

			return mutationResult;
		}

		private Point2d GetLastMutationRadius()
		{ 
			var lastMutationPoint = GetLastMutationPoint();
			// The axes are absolute offsets from the creation center. For a center at (10,5) and a
			// last point at (13,1), the result is A = 3 and B = 4.
			var radiusA = Math.Abs(lastMutationPoint.X - InitialCreationPoint.X);
			var radiusB = Math.Abs(lastMutationPoint.Y - InitialCreationPoint.Y);
			return new Point2d(radiusA, radiusB);
		}


		private void EnableSnappingInCreation()
		{
			// Refreshes the axis boxes from the current drag position.
			var radius = GetLastMutationRadius();
			_radiusA = radius.X;
			_radiusB = radius.Y;
			RaisePropertyChanged(() => RadiusA);
			RaisePropertyChanged(() => RadiusB);
		}

		private void EnableSnappingOutCreation()
		{
			// Goes through the setters, so the empty strings null both axes.
			RadiusA = "";
			RadiusB = "";
			RaisePropertyChanged(() => IsRadiusEnabled);
		}

		///<inheritdoc/>
		protected override void EnableSnappingMode(Inputs.ProfileData data)
		{
			base.EnableSnappingMode(data);

			//Creation
			if (IsCreating)
			{
				EnableSnappingInCreation();
			}
			//Mutation
			else
			{
				EnableSnappingOutCreation();
			}
		}

		private void DisableSnappingInCreation()
		{
			var radius = GetLastMutationRadius();
			_radiusA = radius.X;
			_radiusB = radius.Y;
			RaisePropertyChanged(() => RadiusA);
			RaisePropertyChanged(() => RadiusB);
		}

		private void DisableSnappingOutCreation()
		{
			if (Host.Visuals.SelectedInteractable.Count() == 1)
			{
				// With exactly one selection, the panel shows that ellipse's center and axes; a
				// selected non-ellipse leaves all fields unchanged. Any other selection count only
				// moves the center to the last mutation point.
				var entity = Host.Visuals.SelectedInteractable.First().Entity as EllipseEntity;
				if (entity == null)
					return;

				_centerX = entity.Center.X;
				_centerY = entity.Center.Y;
				_radiusA = entity.A;
				_radiusB = entity.B;

				RaisePropertyChanged(() => CenterX);
				RaisePropertyChanged(() => CenterY);
				RaisePropertyChanged(() => RadiusA);
				RaisePropertyChanged(() => RadiusB);
				RaisePropertyChanged(() => IsRadiusEnabled);
			}
			else
			{
				var center = GetLastMutationPoint();
				_centerX = center.X;
				_centerY = center.Y;
				RaisePropertyChanged(() => CenterX);
				RaisePropertyChanged(() => CenterY);

				RaisePropertyChanged(() => IsRadiusEnabled);
			}
		}

		///<inheritdoc/>
		protected override void DisableSnappingMode(Inputs.ProfileData data)
		{
			base.DisableSnappingMode(data);

			//Creation
			if (IsCreating)
			{
				DisableSnappingInCreation();
			}
			//Mutation
			else
			{
				DisableSnappingOutCreation();
			}
		}

		#endregion
		#endregion
		#region XAML Bindings
		private void ReviseVisualCenter()
		{
			if (!IsCreating || Visual == null)
				return;

			if (!_centerX.HasValue || !_centerY.HasValue)
				return;

			// Applies a typed center to the visual only during creation, and only once both
			// coordinates exist.
			var handle = Visual.Handles.GetHandle(EllipseHandleProperty.Center);
			var point = new Point2d(_centerX.Value, _centerY.Value);
			handle.InvokeVisualMutator(point);
		}

		public string CenterX
		{
			get { return _centerX.HasValue ? _centerX.Value.ToString(CultureInfo.InvariantCulture) : ""; }
			set
			{
				// Empty text counts as 0. Parsing uses the invariant culture with thousands
				// separators, so "1,234.5" becomes 1234.5. Text that fails to parse leaves the
				// field unchanged.
				if (String.IsNullOrEmpty(value))
					value = "0";

				double val;
				if (Double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
				{
					_centerX = val;
					RaisePropertyChanged(() => CenterX);
					if (_centerX.HasValue && _centerY.HasValue)
					{
						// Keeping InitialCreationPoint in step makes later radius derivations
						// measure from the typed center.
						InitialCreationPoint = new Point2d(_centerX.Value, _centerY.Value);
					}
					ReviseVisualCenter();
				}

				if (!IsCreating)
				{
					// Typing X while idle starts creation, using 0 for a Y that has not been
					// entered yet.
					EnterCreation(new Point2d(_centerX ?? 0, _centerY ?? 0));
				}
			}
		}

		public string CenterY
		{
			get { return _centerY.HasValue ? _centerY.Value.ToString(CultureInfo.InvariantCulture) : ""; }
			set
			{
				if (String.IsNullOrEmpty(value))
					value = "0";

				double val;
				if (Double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
				{
					_centerY = val;
					RaisePropertyChanged(() => CenterY);

					if (_centerX.HasValue && _centerY.HasValue)
					{
						InitialCreationPoint = new Point2d(_centerX.Value, _centerY.Value);
					}
					ReviseVisualCenter();
				}
			}
		}

		private void ReviseVisualRadiusA()
		{
			if (!IsCreating || Visual == null)
				return;

			if (!_radiusA.HasValue || !_centerX.HasValue || !_centerY.HasValue)
				return;

			// The A handle sits right of the center. For a center at (10,5) and A = 3, it moves to
			// (13,5).
			var point = new Point2d(_centerX.Value + _radiusA.Value, _centerY.Value);
			var handle = Visual.Handles.GetHandle(EllipseHandleProperty.A);
			handle.InvokeVisualMutator(point);
		}

		public string RadiusA
		{
			get { return _radiusA.HasValue ? _radiusA.Value.ToString(CultureInfo.InvariantCulture) : ""; }
			set
			{
				// Empty text clears the axis so Accept reports it as invalid; text that fails to
				// parse is ignored.
				if (String.IsNullOrEmpty(value))
				{
					_radiusA = null;
				}
				else
				{
					double val;
					if (Double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
					{
						_radiusA = val;
						RaisePropertyChanged(() => RadiusA);
						ReviseVisualRadiusA();
					}
				}
			}
		}

		private void ReviseVisualRadiusB()
		{
			if (!IsCreating || Visual == null)
				return;

			if (!_radiusB.HasValue || !_centerX.HasValue || !_centerY.HasValue)
				return;

			// The B handle sits below the center, matching GetCreationPoints. For a center at
			// (10,5) and B = 4, it moves to (10,1).
			var point = new Point2d(_centerX.Value, _centerY.Value - _radiusB.Value);
			var handle = Visual.Handles.GetHandle(EllipseHandleProperty.B);
			handle.InvokeVisualMutator(point);
		}

		public string RadiusB
		{
			get { return _radiusB.HasValue ? _radiusB.Value.ToString(CultureInfo.InvariantCulture) : ""; }
			set
			{
				if (String.IsNullOrEmpty(value))
				{
					_radiusB = null;
				}
				else
				{
					double val;
					if (Double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
					{
						_radiusB = val;
						RaisePropertyChanged(() => RadiusB);
						ReviseVisualRadiusB();
					}
				}
			}
		}


		///<summary>True if the radius panel is enabled, false otherwise.</summary>
		public bool IsRadiusEnabled
		{
			// The panel is enabled only while creating, with snapping active and at least one
			// interactable selected.
			get { return SnappingScheme != SnappingScheme.None && Host.Visuals.SelectedInteractable.Any() && IsCreating; }
		}

		#endregion
		#region Operations
		///<inheritdoc/>
		protected override void KeyDown(KeyEventArgs e)
		{
			// Escape cancels and Return accepts. Marking the event handled stops further
			// processing of these keys; other keys are left untouched.
			if (e.Key == Key.Escape)
			{
				Cancel(null);
				e.Handled = true;
			}
			else if (e.Key == Key.Return)
			{
				Accept();
				e.Handled = true;
			}
		}

		///<inheritdoc/>
		protected override bool CanAccept()
		{
			return IsCreating;
		}

		///<inheritdoc/>
		protected override void Accept()
		{
			// Both values must validate before ExitCreation runs; on failure the error box has
			// already been shown.
			var center = GetCenter();
			var radius = GetRadius();
			if (center == null || radius == null)
				return;

			ExitCreation(center.Value);

			// The radius reset is queued on the dispatcher, so it runs after the current input
			// handling has finished.
			Host.Dispatcher.BeginInvoke(new Action(() =>
			{
				RadiusA = "";
				RadiusB = "";
				RaisePropertyChanged(() => IsRadiusEnabled);
			}), DispatcherPriority.Normal);
		}
		#endregion
	}
}
