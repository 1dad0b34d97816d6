using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SharpDX;
using Drawing = System.Drawing;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extensions;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Builders;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Snapping;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using Resources = Quaneren.Presentation.Core.Properties.Resources;
using PatternResources = Quaneren.Presentation.Pattern.Properties.Resources;

namespace Quaneren.Presentation.Pattern.Tools.Creating {
	/// <summary>
	/// Represents a <see cref="CreationTool"/> used to create <see cref="Barcode"/> instances in an <see cref="ApertureEditor"/>.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class BarcodeCreationTool : CreationTool {
		private double _restoreHeight = 0;

		private readonly List<RenderDescription> _previewRenderDescriptions = new List<RenderDescription>();
		private bool _ignoreFocusingPanelContentOnce = false;
		private BarcodeCreationToolSettings _settings = null;

		#region Public Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="BarcodeCreationTool"/> class.
		/// </summary>
		public BarcodeCreationTool(IEditor editor)
			: base(editor, "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/create-tools/texts?section=barcode") {
			// Apply profiles.
			ProfileManager.AddProfiles(this.FocusPanelContentProfiles, this.FocusPanelContent);

			// Initialize our members.
			_text = Settings.IsClearingTextOnCreation ? String.Empty : Settings.Text;
			_printWithText = Settings.PrintWithText;
			_height = Settings.Height;
			_rotation = Settings.Rotation;
			_tangentToElement = Settings.TangentToElement;
			_isClearingTextOnCreation = Settings.IsClearingTextOnCreation;
			_isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
			// Obtain the bitmap used for previewing.
			this.GetAvailablePlottingTools(typeof(BarcodeEntity), this.SettingsSource.PatternEditorSettings.LastBarcodeEntityPlottingToolReference);
			// The bitmap must exist before the preview is built; the preview build returns early
			// until the tool is initialized.
			BuildBarcodeImage();
			BuildPreviewVisual(this.View.IsMouseOver);
			// Set initial visual position.
			if(this.View.IsMouseOver) {
				SetCenterPoint(this.InputEventManager.TrackedCanvasPoint.ToPoint2d());
			}
			// Enable continuous rendering.
			this.Canvas.EnableContinuousRendering(true);
			// Notify that we will start creating.
			this.IsCreating = true;
		}

		#endregion

		#region IEditingTool Methods

		/// <summary>
		/// Resets this <see cref="BarcodeCreationTool"/> instance to its default state.
		/// </summary>
		public override void Cleanup() {
			// An axis drag still in progress must remove its guide and go idle before the base
			// cleanup runs.
			if(this.CurrentState is AxisDrag) {
				this.RemoveAxisGuideVisual();
				Idle();
			}

			if(this.SnapController.Mode != null) {
				this.SnapController.Disable();
			}
			// Disable continuous rendering.
			this.Canvas.EnableContinuousRendering(false);
			// Remove our render description.
			this.Canvas.RemoveRenderDescriptions(_previewRenderDescriptions, true);
			this.RemoveTangentGuideLine();
			// Persist current settings.
			this.SettingsSource.PatternEditorSettings.LastBarcodeEntityPlottingToolReference = this.SettingsSource.ToolCollection.GetToolReference(this.SelectedPlottingTool);
			this.Settings.Text = _text;
			this.Settings.PrintWithText = _printWithText;
			this.Settings.Height = _height;
			this.Settings.Rotation = _rotation;
			this.Settings.TangentToElement = _tangentToElement;
			this.Settings.IsClearingTextOnCreation = _isClearingTextOnCreation;
			// This is read through the property, while the other values come straight from the
			// fields.
			this.Settings.IsAutomaticallyClosing = this.IsAutomaticallyClosing;
			base.Cleanup();
		}

		#endregion

		#region ICreationTool Members

		/// <summary>
		/// Gets the name of this <see cref="ICreationTool"/> instance.
		/// </summary>
		public override string Name {
			get {
				return Resources.BarcodeCreationTool;
			}
		}

		/// <summary>
		/// Gets the description of this <see cref="ICreationTool"/> instance.
		/// </summary>
		public override string Description {
			get {
				return Resources.BarcodeCreationToolDescription;
			}
		}

		/// <summary>
		/// Gets the name of the embedded resource describing an image representing this <see cref="ICreationTool"/> instance.
		/// </summary>
		public override string ImageName {
			get {
				return @"Barcode";
			}
		}

		/// <summary>
		/// Gets the <see cref="System.Type"/> of <see cref="Entity"/> this <see cref="ICreationTool"/> instance can create.
		/// </summary>
		public override Type ElementType {
			get {
				return typeof(BarcodeEntity);
			}
		}

		/// <summary>
		/// The settings object is created on first use and cached for later reads.
		/// </summary>
		public BarcodeCreationToolSettings Settings => _settings ?? (_settings = GetSettings<BarcodeCreationToolSettings>());

		#endregion

		#region ICreationTool Properties

		/// <summary>
		/// Gets a value indicating whether this <see cref="ICreationTool"/> instance should use bitmap rendering for its created visual.
		/// </summary>
		public override bool IsUsingBitmapRenderingInCreation {
			get {
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="ICreationTool" /> instance should use continuous rendering for its created visual.
		/// </summary>
		public override bool IsUsingContinuousRenderingInCreation {
			get {
				return true;
			}
		}

		/// <summary>
		/// Gets a value indicating whether changes should be undoable when this <see cref="IEditingTool"/> instance is mainly in a processing state.
		/// </summary>
		public override bool PreventUndoWhenCreating {
			get {
				return false;
			}
		}

		#endregion

		#region BarcodeCreationTool Properties

		private string _text;

		/// <summary>
		/// Gets or sets the text to encode into a <see cref="BarcodeEntity"/> instance.
		/// </summary>
		/// <value>
		/// The text to encode into a <see cref="BarcodeEntity"/> instance.
		/// </value>
		public string Text {
			get {
				return _text;
			}
			set {
				this.Set(() => this.Text, ref _text, value);
				// Re-encode the barcode bitmap.
				this.BuildBarcodeImage();
				this.BuildPreviewVisual(true);
			}
		}

		private double _height;

		private static double GetMinimumHeight(Tool tool) {
			// Dispensing tools allow half the minimum height of other process types; CanAccept and
			// OnSelectedPlottingToolChanged use the same limits.
			return tool.ProcessType == ProcessType.Reference ? 0.0625 : 0.125;
		}

		/// <summary>
		/// Gets the height, in document user unit, of the <see cref="BarcodeEntity"/> instances being created.
		/// </summary>
		/// <value>
		/// The height, in document user unit, of the <see cref="BarcodeEntity"/> instances being created.
		/// </value>
		public double Height {
			get {
				return _height;
			}
			set {
				var layer = this.GetSelectedPlottingLayer();
				// With no layer or plotting tool the value is dropped, but bindings are still
				// notified so the edit box shows the old height again.
				if(layer == null) {
					RaisePropertyChanged(() => this.Height);
					return;
				}
				var tool = GetPlottingTool(layer);
				if(tool == null) {
					RaisePropertyChanged(() => this.Height);
					return;
				}
				// Example: asking for 0.05 with a dispensing tool gives 0.0625, and with any other
				// tool gives 0.125.
				var height = Math.Max(value, GetMinimumHeight(tool));
				this.Set(() => this.Height, ref _height, height);
				this.BuildPreviewVisual(isVisible: true);
			}
		}

		private double _rotation;

		/// <summary>
		/// Gets the rotation, in radians, of the <see cref="BarcodeEntity"/> instances being created.
		/// </summary>
		/// <value>
		/// The rotation, in radians, of the <see cref="BarcodeEntity"/> instances being created.
		/// </value>
		public double Rotation {
			get {
				return _rotation;
			}
			set {
				this.Set(() => this.Rotation, ref _rotation, value);
				this.BuildPreviewVisual(isVisible: true);
			}
		}

		private bool _tangentToElement;

		/// <summary>
		/// Gets a value indicating whether modern tangent pattern are applied during the <see cref="BarcodeEntity"/> creation.
		/// </summary>
		/// <value><see langword="true"/> if modern tangent pattern are applied; otherwise, <see langword="false"/>.</value>
		public bool TangentToElement {
			get {
				return _tangentToElement;
			}
			set {
				this.Set(() => this.TangentToElement, ref _tangentToElement, value);
			}
		}

		private bool _printWithText;

		/// <summary>
		/// Gets a value indicating whether the barcode will be printed with a text containing its content or not.
		/// </summary>
		/// <value><see langword="true"/> if the barcode will be printed with a text containing its content; otherwise, <see langword="false"/>.</value>
		public bool PrintWithText {
			get {
				return _printWithText;
			}
			set {
				this.Set(() => this.PrintWithText, ref _printWithText, value);
				this.BuildPreviewVisual(isVisible: true);
			}
		}

		private bool _isClearingTextOnCreation;

		/// <summary>
		/// Gets a value indicating whether the text content is cleared or not on barcode creation.
		/// </summary>
		/// <value><see langword="true"/> if the text content is cleared on barcode creation; otherwise, <see langword="false"/>.</value>
		public bool IsClearingTextOnCreation {
			get {
				return _isClearingTextOnCreation;
			}
			set {
				this.Set(() => this.IsClearingTextOnCreation, ref _isClearingTextOnCreation, value);
			}
		}

		private double _centerX;

		/// <summary>
		/// Gets or sets the geometric center, along the x-axis of the canvas, of the <see cref="BarcodeEntity"/> instances being created.
		/// </summary>
		/// <value>
		/// The geometric center, along the x-axis of the canvas, of the <see cref="BarcodeEntity"/> instances being created.
		/// </value>
		public double CenterX {
			get {
				return _centerX;
			}
			set {
				SetCenterPoint(new Point2d(value, this._centerY));
			}
		}

		private double _centerY;

		/// <summary>
		/// Gets or sets the geometric center, along the y-axis of the canvas, of the <see cref="BarcodeEntity"/> instances being created.
		/// </summary>
		/// <value>
		/// The geometric center, along the y-axis of the canvas, of the <see cref="BarcodeEntity"/> instances being created.
		/// </value>
		public double CenterY {
			get {
				return _centerY;
			}
			set {
				SetCenterPoint(new Point2d(this._centerX, value));
			}
		}

		/// <summary>
		/// Gets the geometric center, in canvas space, of the <see cref="BarcodeEntity"/> instances being created.
		/// </summary>
		/// <value>
		/// The geometric center, in canvas space, of the <see cref="BarcodeEntity"/> instances being created.
		/// </value>
		public Point2d Center => new Point2d(this._centerX, this._centerY);

		private Drawing.Bitmap _barcodeImage;

		/// <summary>
		/// Gets or sets the <see cref="Drawing.Bitmap"/> image representing the <see cref="BarcodeEntity"/> instances being created.
		/// </summary>
		/// <value>
		/// The <see cref="Drawing.Bitmap"/> image representing the <see cref="BarcodeEntity"/> instances being created.
		/// </value>
		public Drawing.Bitmap BarcodeImage {
			get {
				return _barcodeImage;
			}
			set {
				this.Set(() => this.BarcodeImage, ref _barcodeImage, value);
			}
		}

		#endregion

		#region Private Methods

		private void BuildBarcodeImage() {
			if(String.IsNullOrWhiteSpace(_text)) {
				this.BarcodeImage = null;
				return;
			}
			this.BarcodeImage = BarcodeImageUtility.GenerateQrCodeBitmap(_text, true);
		}

		private Entity BuildPolyEntity(Point2d center, double size, Layer layer) {
			// Builds a closed square of side size, centred on the origin; the fifth point repeats
			// the first to close the outline.
			var half = size / 2;
			var points = new List<Point2d>();
			points.Add(new Point2d(-half, half));
			points.Add(new Point2d(half, half));
			points.Add(new Point2d(half, -half));
			points.Add(new Point2d(-half, -half));
			points.Add(new Point2d(-half, half));

			Transform2d transform = new Transform2d();
			transform.Rotate(_rotation);
			transform.Translate(center);
			var polyTransformResult = new Poly2d(points).Transform(transform);
			// This square outline stands in for the barcode when the text is empty, so the cursor
			// still shows the mark's footprint.
			return new PolyEntity(layer, new List<Layer>().AsReadOnly(), (Poly2d) polyTransformResult.Result, null, new DynamicEntityCollection().AsReadOnly(), null);

		}

		private Entity BuildEntity(Point2d position, double rotation) {
			var layer = this.GetSelectedPlottingLayer();
			if(layer == null) {
				return null;
			}
			// Empty or whitespace text gives a square poly entity instead of a barcode;
			// ExitCreation ignores anything that is not a BarcodeEntity.
			if(string.IsNullOrWhiteSpace(_text)) {
				return BuildPolyEntity(position, _height, layer);
			}

			var barcode = new BarcodeEntity(layer, new List<Layer>().AsReadOnly(), position, rotation, _text, _height, _printWithText);

			return barcode;
		}

		protected override Entity BuildEntity(IList<Point2d> points) {
			return this.BuildEntity(points[0], this._rotation.ConstrainAngle());
		}

		private Matrix3x2 GetTransform() {
			// Rotation is applied before translation, so the mark turns about its own centre and
			// then moves to the centre point.
			return Matrix3x2.Rotation((float)this._rotation) * Matrix3x2.Translation((float)this._centerX, (float)this._centerY);
		}

		private IEnumerable<RenderDescription> GetRenderDescriptions(Entity entity) {
			// The entity's layer must have an entry in the tool map, or the indexer lookup fails.
			Tool tool = this.EditingSource.ToolMap[entity.Layer];
			Matrix3x2 transform = GetTransform();
			switch(entity) {
				case PolyEntity polyEntity: {
					var geometry = new GeometryElement(PolylineBuilder.Make(polyEntity), Brushes.Tools[tool]);
					geometry.SetTransform(transform);
					yield return new RenderDescription(geometry) {
						ZOrder = PatternRenderingZOrders.Mark
					};
					yield break;
				}
				case BarcodeEntity barcodeEntity: {
					var descriptions = BarcodeBuilder.Make(barcodeEntity, this.EditingSource.ToolMap, transform, Brushes.Tools[tool], PatternRenderingZOrders.Mark);
					foreach(var description in descriptions) {
						yield return description;
					}
					yield break;
				}
			}
		}

		private void BuildPreviewVisual(bool isVisible) {
			// Wait until the tool is initialized.
			if(!this.IsInitialized || this.EditingSource.ToolMap == null) {
				return;
			}
			// Build the new RenderDescriptions.

			var entity = BuildEntity(Point2d.Zero, 0);
			if(entity == null) {
				return;
			}
			var renderDescriptions = GetRenderDescriptions(entity).ToList();
			// Replace render descriptions in view.
			renderDescriptions.ForEach(d => {
				d.IsVisible = isVisible;
				d.Element.Opacity = DiscreteEntityDimmingOpacity;
				d.Flags = RenderDescriptionFlags.None;
			});
			// The first build adds the new descriptions to the canvas and then fills the list
			// below; later builds swap the old descriptions for the new ones on the canvas
			// before the list is refilled.
			if(!_previewRenderDescriptions.Any()) {
				this.Canvas.AddRenderDescriptions(renderDescriptions);
			} else {
				this.Canvas.ReplaceRenderDescriptions(_previewRenderDescriptions, renderDescriptions);
				_previewRenderDescriptions.Clear();
			}
			// The canvas and this list share the same description objects, so SetCenterPoint can
			// move the preview by changing transforms alone.
			_previewRenderDescriptions.AddRange(renderDescriptions);
		}

		private void SetCenterPoint(Point2d point) {
			var (transformedPoint, transformedHeight, tangentRotation) = GetTextLayout(point, _height);

			// While snapping, the preview sits exactly on the snapped point and ignores the offset
			// from the text layout; the layout's height and rotation are still used.
			if(this.SnapController.Mode != null) {
				transformedPoint = point;
			}
			Set(() => this.CenterX, ref _centerX, transformedPoint.X);
			Set(() => this.CenterY, ref _centerY, transformedPoint.Y);
			// The rotation follows the element tangent only when tangent mode is on and the view
			// has keyboard focus; with no tangent found it falls back to 0, not to the previous
			// rotation.
			Set(() => this.Rotation, ref _rotation, _tangentToElement && this.View.IsKeyboardFocused ? tangentRotation ?? 0 : _rotation);
			var entity = this.SelectionAssistant.ClosestEntity;
			if(entity?.HasSeam() == true) {
				// Re-sizes to the seam layout only when the two heights differ by more than 0.0195
				// units, so tiny layout differences don't reset Height on every mouse move.
				if(Math.Abs(_height - transformedHeight) > .0195) {
					// Saves the user's height only on the first seam adjustment; a zero here means
					// nothing is saved, so a saved height of exactly zero could never be restored.
					if(_restoreHeight == 0) {
						_restoreHeight = Height;
					}
					// Going through the Height setter clamps to the tool minimum and rebuilds the
					// preview, so the transform update below is skipped by the early return.
					Height = transformedHeight;
					return;
				}
			} else if(_restoreHeight != 0) {
				// Leaving a seam element brings back the height saved before the seam adjustment
				// and clears the marker, so the next seam starts a new save.
				Height = _restoreHeight;
				_restoreHeight = 0;
				return;
			}
			var transform = GetTransform();
			foreach(var renderDescription in _previewRenderDescriptions) {
				switch(renderDescription.Element) {
					case GeometryElement geometry:
						geometry.SetTransform(transform);
						break;
					case BitmapElement bitmap:
						bitmap.Transform = transform;
						break;
				}
			}
		}

		public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration() {
			return new SelectionAssistantConfiguration {
				AssistantMode = SelectionAssistantMode.DetectionOnly,
				DetectInteractivePoints = false,
				EntityDetectionRange = GetSettings<SelectorToolSettings>().EntityDetectionRange,
				DefaultCursor = this.DefaultCursor,
				CursorOnEntityDetection = this.DefaultCursor
			};
		}

		#endregion

		#region FocusPanelContent Tool State

		private void FocusPanelContent(ProfileData data) {
			if(_ignoreFocusingPanelContentOnce) {
				_ignoreFocusingPanelContentOnce = false;
				return;
			}
			if(this.CurrentState is AxisDrag) {
				this.RemoveAxisGuideVisual();
				Idle();
			}

			if(this.SnapController.Mode != null) {
				this.SnapController.Disable();
				// After snapping is turned off, continuous rendering is switched on again, the
				// same as in DisableSnapping.
				this.Canvas.EnableContinuousRendering(true);
			}
			this.Focus();
		}

		public IEnumerable<Profile> FocusPanelContentProfiles {
			get {
				// LMB
				yield return new MouseProfile("FocusPanelContent", MouseEvent.MouseDown, MouseButton.Left);
				// LMB & Control
				yield return new ModifierMouseProfile("FocusPanelContent", MouseEvent.MouseDown, MouseButton.Left, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
				// LMB & Shift
				yield return new ModifierMouseProfile("FocusPanelContent", MouseEvent.MouseDown, MouseButton.Left, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
			}
		}

		#endregion

		#region Tool Behaviors

		protected override void UpdateCreation(ProfileData data = null) {
			base.UpdateCreation(data);
			// The preview may be built hidden when the mouse is outside the view; the first update
			// shows it again.
			if(_previewRenderDescriptions.Any() && !_previewRenderDescriptions[0].IsVisible) {
				_previewRenderDescriptions.ForEach(d => d.IsVisible = true);
			}
			// Panning or an unfocused view must not move the mark, or the preview would follow the
			// view instead of the cursor.
			if(this.CurrentState is Pan || !this.View.IsKeyboardFocused) {
				return;
			}
			SetCenterPoint(LastMutationCanvasPoint);
			this.UpdateTangentGuideLine(_height);
		}

		protected override void EnableSnapping() {
			if(!IsSnappingEnabled || this.SnapController.Mode != null) {
				return;
			}
			this.SnapController.Enable(new CursorPointMode(ModifierFlags.Ctrl));
			SetCenterPoint(this.SnapController.TargetCanvasPosition);
			if(TangentToElement) {
				this.AddTangentGuideLine(_height);
			}
		}
		protected override void DisableSnapping() {
			if(this.SnapController.Mode == null) {
				return;
			}
			this.SnapController.Disable();
			this.Canvas.EnableContinuousRendering(true);
			this.SelectionAssistant.ClearDetectionState();
			if(this.View.IsKeyboardFocused) {
				SetCenterPoint(this.InputEventManager.TrackedCanvasPoint.ToPoint2d());
			}
			SetCursor(DefaultCursor);
			this.RemoveTangentGuideLine();
		}

		protected override void EnableAxisDragging() {
			this.LastCreatedPoint = this.InputEventManager.TrackedCanvasPoint.ToPoint2d();
			this.AddAxisGuideVisual(this.LastCreatedPoint);
			this.SnapController.Enable(new CursorPointMode(ModifierFlags.Ctrl));
			SetCenterPoint(this.LastMutationCanvasPoint);
			this.CurrentState = new AxisDrag();
		}
		protected override void DisableAxisDragging() {
			if(!(this.CurrentState is AxisDrag)) {
				return;
			}
			this.RemoveAxisGuideVisual();
			this.SnapController.Disable();
			this.Canvas.EnableContinuousRendering(true);
			Idle();
			SetCenterPoint(this.LastMutationCanvasPoint);
		}

		protected override void OnSelectedPlottingToolChanged() {
			base.OnSelectedPlottingToolChanged();
			if(this.SelectedPlottingTool == null) {
				return;
			}
			// Raises the height straight to the new tool's minimum, skipping the Height setter,
			// which would look the tool up again through the layer.
			this.Set(() => this.Height, ref _height, Math.Max(_height, GetMinimumHeight(this.SelectedPlottingTool)));
			this.BuildPreviewVisual(true);
		}

		protected override void View_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
			base.View_GotKeyboardFocus(sender, e);
			if(!this.View.IsMouseOver) {
				return;
			}
			if(Mouse.LeftButton == MouseButtonState.Pressed || Mouse.RightButton == MouseButtonState.Pressed) {
				// The click that gave focus also fires the FocusPanelContent profile; this flag
				// makes that handler skip one call so the focus doesn't jump to the panel.
				_ignoreFocusingPanelContentOnce = true;
			}
			this.SelectionAssistant.Detect();
			SetCenterPoint(this.LastMutationCanvasPoint);
		}

		protected override void View_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) {
			base.View_LostKeyboardFocus(sender, e);
			this.SelectionAssistant.ClosestEntity = null;
			this.RemoveTangentGuideLine();
		}

		protected override void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e) {
			base.Editor_ChangesCompleted(sender, e);
			// Focus our view again.
			this.View?.Focus();
			if(this.IsAutomaticallyClosing) {
				return;
			}
			// Re-start axis dragging if shift is/was pressed.
			if(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) {
				// If Shift is held when a change completes, axis dragging resumes so the next mark
				// follows the same axis.
				this.CurrentState = new AxisDrag();
			}
		}

		protected override void EnterCreation(Point2d point, bool isCreatingVisualPreview = true) {
			// Move the preview visual to represent entity creation.
			SetCenterPoint(point);
			// Refresh the visual preview to be sure it is properly visible.
			this.RebuildVisualPreview();
		}

		protected override void ContinueCreation(Point2d point) {
			EnterCreation(point);
		}

		protected override void ExitCreation(Point2d point) {
			// While busy, a commit is allowed only from snap-cursor or axis-drag state.
			if(this.IsBusy && !(this.CurrentState is SnapCursor) && !(this.CurrentState is AxisDrag)) {
				return;
			}
			// Make sure we don't create an empty Barcode instance.
			Set(() => this.Text, ref _text, this._text.Trim());
			if(String.IsNullOrWhiteSpace(this._text)) {
				return;
			}
			// Build an entity.
			if(!(this.BuildEntity(new List<Point2d>() { new Point2d(this._centerX, this._centerY) }) is BarcodeEntity barcodeEntity)) {
				return;
			}
			// Create a Barcode report.
			var report = new BarcodeCreationToolReport(barcodeEntity);
			// Create the Barcode.
			this.AddEntity(barcodeEntity, report, false, this.IsAutomaticallyClosing);
			if(this._isClearingTextOnCreation) {
				Set(() => this.Text, ref _text, String.Empty);
			}
			// Verify that snapping is disabled, if enabled, re-enable it (should be if not in automatically closing mode).
			if(this.IsAutomaticallyClosing || this.SnapController.Mode == null) {
				return;
			}
			// Snapping is switched off now and back on in a queued dispatch, after the entity has
			// been added, so the snap controller picks up the new element as a target.
			this.IsSnappingEnabled = false;
			this.Canvas.QueueDispatch(() => {
				this.IsSnappingEnabled = true;
				this.SnapController.Enable(new CursorPointMode(ModifierFlags.Ctrl));
				SetCenterPoint(LastMutationCanvasPoint);
			});
		}

		protected override void EndCreation(ProfileData data) { }

		public override void Cancel(ProfileData data = null) {
			this.IsCreating = false;
			this.OnCloseRequested(new CloseToolEventArgs(EditingToolClosedBy.Cancel, true));
		}

		protected override bool CanAccept() {
			var layer = this.GetSelectedPlottingLayer();
			if(layer == null) {
				return false;
			}
			var tool = GetPlottingTool(layer);
			if(tool == null) {
				return false;
			}
			// Accepting needs non-blank text and a height at or above the minimum for the current
			// tool.
			return !String.IsNullOrWhiteSpace(_text) && _height >= GetMinimumHeight(tool);
		}

		protected override void Accept(ProfileData data = null) {
			ExitCreation(Point2d.Zero);
		}
		protected override IEnumerable<object> GetHelpTextItems() {
			yield return new HelpTextItem("LMB", PatternResources.BarcodeCreationToolHelpTextForLmb);
			yield return new HelpTextItem("Ctrl", PatternResources.BarcodeCreationToolHelpTextForCtrl, ModifierFlags.Ctrl);
			yield return new HelpTextItem("Shift", PatternResources.BarcodeCreationToolHelpTextForShift, ModifierFlags.Shift);
			yield return new HelpTextItem("Tab", PatternResources.FocusPropertiesHelpText);
			yield return new HelpTextItem("Esc", PatternResources.CancelElementCreationHelpText);
		}
		#endregion
	}
}
