/*
 * Runs an interactive tool that places a QR-coded barcode entity, either at a free point or offset
 * beside the edge of a hit line, poly or curve entity. The constructor loads the text and height
 * from the stored settings, and Cleanup writes them back. Each property setter rebuilds the
 * preview through MakePreview, which swaps the host preview entity and regenerates the QR bitmap
 * shown in the panel. EnterCreation fixes the position and angle, and may resize the barcode to
 * fit a seam. Enter, or Accept, runs EndKeyNavigation, which validates the values through
 * MakeSource and adds the entity inside one undo record.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using QRCoder;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Texts.Barcode
{
  /// <summary>
  /// Supplies an interactive tool for the creation of barcode entities.
  /// </summary>
  [Obfuscation(Exclude = true)]
  public sealed class Tool : CreationTool
  {
    #region Constructors

    /// <summary>
    /// Constructs an object to manage the state of the tool used to create a barcode entity.
    /// </summary>
    /// <param name="host">An object managing the host environment for the tool.</param>
    /// <param name="branch">An object describing the input branch for the tool.</param>
    public Tool(IToolHost host, Branch branch) : base(host, branch)
    {
      // When no settings are stored, the field defaults stay in place: a height of 0.5 and null
      // text.
      var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
      if (settings == null)
        return;

      _text = settings.Text;

      _height = settings.Height;
      // The angle is always reset here. It is only set again by EnterCreation or the Angle setter.
      _angle = 0;
    }

    #endregion

    #region Public Properties

    public string Text
    {
      get => _text;
      set
      {
        Set(() => Text, ref _text, value);
        MakePreview();
      }
    }

    public Bitmap BarcodeImage
    {
      get => _barcodeImage;
      set => Set(() => BarcodeImage, ref _barcodeImage, value);
    }

    public double Height
    {
      get => _height;
      set
      {
        // Values below the minimum plottable height are raised to that minimum before they are
        // stored, so CanAccept's height check passes after any edit made here.
        var height = value;
        if (height < Quaneren.Core.Vals.MinPlottingTextHeight)
          height = Quaneren.Core.Vals.MinPlottingTextHeight;

        Set(() => Height, ref _height, height);
        MakePreview();
      }
    }

    public string HeightRestriction
    {
      get
      {
        // Builds a label such as "Min Height: " followed by the minimum converted from native
        // units into display units, formatted for length, then the units label.
        var lengthUnits = ((IPresentationUnitSettings)Host.EditingSource.SettingsSource).LengthUnitsLabel;

        var restrictionStringBuilder = new System.Text.StringBuilder();
        restrictionStringBuilder.Append("Min Height: ");
        restrictionStringBuilder.Append(LengthConverter.FromNative(Quaneren.Core.Vals.MinPlottingTextHeight).ToString(Converters.LengthUnitsConverter.GetFormat()));
        restrictionStringBuilder.Append(" ");
        restrictionStringBuilder.Append(lengthUnits);

        return restrictionStringBuilder.ToString();
      }
    }

    public bool PrintWithText
    {
      get => _printWithText;
      set
      {
        Set(() => PrintWithText, ref _printWithText, value);
        MakePreview();
      }
    }

    public double Angle
    {
      get => _angle;
      set
      {
        Set(() => Angle, ref _angle, value);
        MakePreview();
      }
    }

    public double CenterX
    {
      get => _centerX;
      set
      {
        var val = value;
        Set(() => CenterX, ref _centerX, val);

        // The first coordinate entered while not yet creating starts creation at the current
        // centre. EnterCreation then replaces both centre fields with the chosen point. Later
        // edits move only this axis of LastCreatedPoint.
        if (!IsCreating)
          EnterCreation(new Point2d(_centerX, _centerY));
        else
          LastCreatedPoint = new Point2d(val, LastCreatedPoint.Y);

        MakePreview();
      }
    }

    public double CenterY
    {
      get => _centerY;
      set
      {
        var val = value;
        Set(() => CenterY, ref _centerY, val);
        
        if (!IsCreating)
          EnterCreation(new Point2d(_centerX, _centerY));
        else
          LastCreatedPoint = new Point2d(LastCreatedPoint.X, val);

        MakePreview();
      }
    }

    #endregion

    #region Private Properties

    #region ITool Members

    public override string Name => Quaneren.Presentation.Core.Properties.Resources.BarcodeCreationTool;

    public override string Description => Quaneren.Presentation.Core.Properties.Resources.BarcodeCreationToolDescription;

    public override object View
    {
      get
      {
        // Creates the panel on first access and reuses it afterwards. EnterCreation focuses a text
        // box on this cached panel.
        var view = _view;
        if (view == null)
        {
          view = new ToolPanelView { DataContext = this };
          _view = view;
        }
        return view;
      }
    }

    public override string ImageName => "Barcode";

    #endregion

    #endregion

    #region Protected Methods

    /// <summary>
    /// The barcode needs no clicked points beyond the start of creation, so the sequence is empty.
    /// </summary>
    protected override System.Collections.Generic.IEnumerable<Point2d> GetCreationPoints()
    {
      yield break;
    }

    /// <summary>
    /// Acceptance needs the height at or above the minimum, non-empty text, and creation already
    /// started.
    /// </summary>
    protected override bool CanAccept()
    {
      if (_height < Quaneren.Core.Vals.MinPlottingTextHeight)
        return false;

      return !string.IsNullOrEmpty(_text) && IsCreating;
    }

    protected override Entity MakeEntity(object state)
    {
      // The state object is the BarcodeSource passed to the pattern manager or built in
      // MakePreview. The entity gets an empty read-only list of reference layers.
      var plySource = (BarcodeSource)state;

      return new BarcodeEntity(plySource.Layer, new System.Collections.Generic.List<Layer>().AsReadOnly(), plySource.Center, plySource.Angle, plySource.Text, plySource.Height, plySource.PrintWithText);
    }

    /// <summary>
    /// Always removes the previous preview first, so at most one preview entity stays on the host.
    /// </summary>
    private void MakePreview()
    {
      ClearPreviewVisual();
      // only display QR code preview when there is actual content there
      Entity entity = string.IsNullOrWhiteSpace(_text)
        ? MakeBoundingBoxPreviewVisual(_height, _angle)
        :MakeEntity(new BarcodeSource(GetLayer(), _text, LastCreatedPoint, _height, _printWithText, _angle));

      // The QR bitmap is encoded with error correction level Q at 10 pixels per module. With blank
      // text the image is cleared, matching the square placeholder preview.
      if (!string.IsNullOrWhiteSpace(_text))
      {
        QRCodeGenerator qrCodeGenerator = new QRCodeGenerator();
        var dataForQrCode = qrCodeGenerator.CreateQrCode(_text, QRCodeGenerator.ECCLevel.Q);
        var qrCode = new QRCoder.QRCode(dataForQrCode);
        BarcodeImage = qrCode.GetGraphic(10);
      }
      else
        BarcodeImage = null;

      _previewVisual = Host.AddPreview(entity);
    }

    // Sets the preview visual to null if the visual exists
    private void ClearPreviewVisual()
    {
      if (_previewVisual == null)
        return;

      Host.RemovePreview(_previewVisual);
      _previewVisual = null;
    }

    // Makes a square poly entity of the given height that stands in for the barcode
    private Entity MakeBoundingBoxPreviewVisual(double height, double angle)
    {
      // The square is centred on the origin with a side equal to the height. For example, a height
      // of 0.5 gives corners at ±0.25. It is then transformed by the angle and LastCreatedPoint.
      var layer = GetLayer();
      var noRefs = new System.Collections.Generic.List<Layer>().AsReadOnly();
      var seam = new Seam(layer, 0.0, SeamStyle.Extend);
      var emptyCollection = new DynamicEntityCollection().AsReadOnly();
      var boundingBox = new RectangularBounds(new System.Collections.Generic.List<Point2d>
      {
        new Point2d(-height / 2, height / 2),
        new Point2d(height / 2, height / 2),
        new Point2d(height / 2, -height / 2),
        new Point2d(-height / 2, -height / 2)
      });
      
      var poly2d = boundingBox.AsPoly;
      var transform = new Transform2d();
      transform.Rotate(angle);
      transform.Translate(LastCreatedPoint);

      // The transform result is cast to Poly2d, since a polygon transformed this way is treated as
      // staying a polygon.
      var tResult = poly2d.Transform(transform);
      var transformedPoly2d = (Poly2d)tResult.Result;

      return new PolyEntity(layer, noRefs, transformedPoly2d, seam, emptyCollection);
    }

    protected override void EnterCreation(Point2d point)
    {
      // IsCreating is set before anything else, so the CenterX and CenterY setters and CanAccept
      // see that creation has started.
      IsCreating = true;
      var visual = GetVisualFromClick();

      // Position barcode at a free point
      if (visual == null)
      {
        LastCreatedPoint = point;
        _angle = 0;
      }
      // Position barcode along a an edge of an entity if hit earlier
      else
      {
        var desiredTextHeight = _height;
        // Make the barcode 80% of the seam width when the entity has a seam
        if (visual.Entity is ContinuousEntity continuousEntity && continuousEntity.HasSeam)
        {
          // For example, a seam width of 0.4 gives a barcode height of 0.32. Raising the change
          // updates the panel, because the field is written directly rather than through the
          // Height setter.
          desiredTextHeight = continuousEntity.Seam.Width * 0.8;
          _height = desiredTextHeight;
          RaisePropertyChanged(() => Height);
        }

        // The tangent at the clicked point gives the angle and the side the seam offset goes to
        var tangentVector = visual.Entity.As<LineEntity, Point2d?>(e => e.StartVector) ??
                            visual.Entity.As<PolyEntity, Point2d?>(e => e.Geometry.GetSegment(e.Geometry.ClosestSegment(point)).V.Unit()) ??
                            visual.Entity.As<CurveEntity, Point2d?>(e => e.Curve.TangentAtT(e.Curve.GetClosestTval(point))) ?? Point2d.Zero;
        // The angle comes from the tangent vector. When none of the three entity kinds matches,
        // the tangent falls back to Point2d.Zero and the angle is taken from that.
        LastCreatedPoint = GetVisualPoint(visual, point, tangentVector, desiredTextHeight);
        _angle = tangentVector.Angle;
      }
      
      Host.DeselectAll();
      Host.ValidateProcessTool(ElementType);

      // The centre fields are written directly and then announced, so the setters' EnterCreation
      // logic is not re-entered.
      _centerX = LastCreatedPoint.X;
      _centerY = LastCreatedPoint.Y;
      RaisePropertyChanged(() => CenterX);
      RaisePropertyChanged(() => CenterY);
      RaisePropertyChanged(() => Angle);

      MakePreview();
      // Snapping is turned off once the point is fixed.
      DisableSnappingMode(null);

      // Allows text input without mouse click
      _view.TextTextBox.Focus();
    }

    private EntityVisual GetVisualFromClick()
    {
      // An entity under the cursor wins if IsContinuous accepts it. Otherwise the snap point is
      // used, but only when snapping is on and the last created point lies within 0.001 of the
      // last canvas snap point.
      var transformActionList = new System.Collections.Generic.List<EntityVisual>();
      var visual = Host.HitTestVisual(transformActionList);
      if (visual != null && IsContinuous(visual))
        return visual;

      // Hit test for an entity near the new text
      if (!LastCreatedPoint.IsWithinCircle(LastCanvasSnapPoint, 0.001) ||
          SnappingScheme == SnappingScheme.None)
        return null;

      visual = GetVisualFromSnapPoint(LastCanvasSnapPoint);

      return visual != null && IsContinuous(visual) ? visual : null;
    }

    private static Point2d GetVisualPoint(EntityVisual visual, Point2d point, Point2d tangentVector, double textHeight)
    {
      // Non-continuous entities keep the clicked point. Continuous ones snap to their closest
      // curve point, or to the clicked point if none of the three kinds matched.
      if (!(visual.Entity is ContinuousEntity continuousEntity))
        return point;

      var closestPoint = continuousEntity.As<LineEntity, Point2d?>(e => e.ClosestCurvePoint(point)) ??
                         continuousEntity.As<PolyEntity, Point2d?>(e => e.ClosestCurvePoint(point)) ??
                         continuousEntity.As<CurveEntity, Point2d?>(e => e.ClosestCurvePoint(point));

      var tempClosestPoint = closestPoint ?? point;

      if (!continuousEntity.HasSeam)
        return tempClosestPoint;

      // The centre is pushed off the curve along the tangent turned by -π/2. With a seam width of
      // 0.4 and a height of 0.3, the offset is (0.4+0.3)/2 = 0.35. With a height of 0.5 it is
      // 0.4+0.5+0.32 = 1.22.
      var normalizedVerticalOffset = textHeight < continuousEntity.Seam.Width
        ? (continuousEntity.Seam.Width + textHeight) / 2
        : continuousEntity.Seam.Width + textHeight + 0.8 * continuousEntity.Seam.Width;

      return tempClosestPoint + tangentVector.Rotate(-Math.PI / 2) * normalizedVerticalOffset;
    }

    public override void Cleanup()
    {
      // Each value is written back only when its Update flag is set, then the settings are saved.
      // The preview is removed before the base cleanup runs.
      var settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
      if (settings != null)
      {
        if (settings.TextUpdate)
          settings.Text = _text;
        if (settings.HeightUpdate)
          settings.Height = Height;
        if (settings.PrintWithTextUpdate)
          settings.PrintWithText = _printWithText;
        Host.EditingSource.SettingsSource.Save();
      }

      ClearPreviewVisual();
      base.Cleanup();
    }

    /// <summary>
    /// Returns null after showing an error when the text is blank or the height lies outside 0.01
    /// to 0.5. Callers must then stop.
    /// </summary>
    private BarcodeSource MakeSource()
    {
      if (string.IsNullOrWhiteSpace(Text))
      {
        UniformMessageBox.ShowError(Quaneren.Presentation.Core.Properties.Resources.InvalidText, MessageBoxButton.OK);
        return null;
      }

      // The barcode is created at the preview angle.
      var angle = _angle;

      if (_height < 0.01 || _height > 0.5)
      {
        UniformMessageBox.ShowError(Quaneren.Presentation.Core.Properties.Resources.InvalidTextHeight, MessageBoxButton.OK);
        return null;
      }

      return new BarcodeSource(GetLayer(), Text, LastCreatedPoint, _height, _printWithText, angle);
    }

    protected override void AddToHost(object state, Entity entity)
    {
      // The text is cleared through Set rather than the Text setter, so no new preview is built
      // for the empty text before the stale one is removed.
      Set(() => Text, ref _text, "");
      ClearPreviewVisual();
      Host.AddVisual(entity, true);
    }

    protected override System.Collections.Generic.IEnumerable<GeometryHandle> MutationHandles
    {
      get { yield break; }
    }

    /// <summary>
    /// Ends creation first, then validates the tool for barcode entities. If MakeSource fails,
    /// nothing is recorded for undo.
    /// </summary>
    private void EndKeyNavigation()
    {
      ExitCreation(Point2d.Zero);

      Host.ValidateProcessTool(typeof (BarcodeEntity));

      var barcodeSource = MakeSource();
      if (barcodeSource == null) 
        return;

      // Record and Stop bracket the add, so the new entity is undone as one step under the barcode
      // label. Selection is queued on the dispatcher to run after the add completes.
      Host.UndoRedo.Record();
      Host.PatternManager.Add(barcodeSource, MakeEntity, AddToHost);
      Host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.CreatedBarcodeElement);

      // Select the new entity
      Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));
    }

    protected override void KeyDown(KeyEventArgs e)
    {
      // Only Enter and Escape are handled. Other keys are left unhandled.
      switch (e.Key)
      {
        case Key.Enter:
          EndKeyNavigation();
          e.Handled = true;
          break;

        case Key.Escape:
          Cancel(null);
          e.Handled = true;
          break;
      }
    }

    protected override void Accept()
    {
      // just want to exit creation and add the barcode in the right place, not change
      // into the Select tool.
      base.Accept();
      EndKeyNavigation();
    }


    public override Type ElementType => typeof(BarcodeEntity);

    #endregion

    #region Private Fields

    private Quaneren.Presentation.Core.VisualModel.EntityVisual _previewVisual;
    private string _text;
    private Bitmap _barcodeImage;
    private bool _printWithText;
    private double _angle;
    private double _centerX;
    private double _centerY;
    private ToolPanelView _view;
    private double _height = 0.5;

    #endregion
  }
}
