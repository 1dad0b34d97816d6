namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Text
{
  using System;
  using System.Reflection;
  using System.Windows;

  using Core;
  using Quaneren.Core.Entities;
  using Quaneren.Core.Geometry;
  using Geometry = Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Geometry;
  using Quaneren.Core.Mathematics;

  using PatternEditing.DataSources;
  using Resources = Quaneren.Presentation.Core.Properties.Resources;

  using VisualModel;

  /// <summary>
  /// Text element geometry.
  /// </summary>
  [Obfuscation(Exclude = true)]
  public class TextGeometry : Geometry
  {
    /// <summary>
    /// Values are copied from the entity once, at construction, so the getters show the state when
    /// the panel was built, not after a later replace.
    /// </summary>
    private readonly string _text;
    private readonly double _centerX;
    private readonly double _centerY;
    private readonly double _height;
    private readonly double _rotation;

    /// <summary>
    /// Initializes a new instance of the <see cref="TextGeometry"/> class.
    /// </summary>
    /// <param name="host">Tool host.</param>
    /// <param name="visual">Entity visual.</param>
    public TextGeometry(IToolHost host, EntityVisual visual)
      : base(host, visual)
    {
      // Throws InvalidCastException if the visual does not hold a TextEntity.
      var entity = (TextEntity)Visual.Entity;

      _text = entity.Text;
      _centerX = entity.Center.X;
      _centerY = entity.Center.Y;
      _height = entity.Height;
      _rotation = entity.Rotation;
    }

    /// <summary>
    /// Changes text value.
    /// </summary>
    /// <param name="text">Text value.</param>
    private void ChangeText(string text)
    {
      // Blank wording is refused with an error box and nothing is recorded, so no empty undo step
      // is created.
      if (string.IsNullOrWhiteSpace(text))
      {
        UniformMessageBox.ShowError(Resources.InvalidText, MessageBoxButton.OK);

        return;
      }

      var source = new SimpleValueSource<string>(Visual, text);

      // Record and Stop bracket the replace so it becomes a single undo step under the given
      // header.
      Host.UndoRedo.Record();
      // The static factory receives only the source as state, so the new text travels inside it
      // together with the visual.
      Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithText, AddToHost);
      Host.UndoRedo.Stop(Resources.ChangedTextTextUndoHeader);
    }

    /// <summary>
    /// Makes text entity with new text.
    /// </summary>
    /// <param name="state">Source.</param>
    /// <returns>Text entity with new text.</returns>
    private static Entity MakeEntityWithText(object state)
    {
      var source = (SimpleValueSource<string>)state;

      var entity = (TextEntity)source.Visual.Entity;

      return entity.With(textString: source.Value);
    }

    /// <summary>
    /// Gets or sets text.
    /// </summary>
    public string Text
    {
      get { return _text; }
      set { this.ChangeText(value); }
    }

    /// <summary>
    /// Changes text center.
    /// </summary>
    /// <param name="x">X coordinate.</param>
    /// <param name="y">Y coordinate.</param>
    private void ChangeCenter(double? x, double? y)
    {
      // A null coordinate keeps the value captured at construction, so editing X alone leaves Y as
      // it was shown.
      var point = new Point2d(
        x ?? _centerX,
        y ?? _centerY);

      var source = new PointSource(Visual, point);

      Host.UndoRedo.Record();
      // Resolves to the static ChangeCenter(object) overload, since only that one fits the
      // factory's signature.
      Host.PatternManager.Replace(Visual.Entity, source, ChangeCenter, AddToHost);
      Host.UndoRedo.Stop(Resources.ChangedTextCenterUndoHeader);
    }

    /// <summary>
    /// Changes text center.
    /// </summary>
    /// <param name="state">Point source.</param>
    /// <returns>New text entity.</returns>
    private static Entity ChangeCenter(object state)
    {
      var source = (PointSource)state;

      var entity = (TextEntity)source.Visual.Entity;

      return entity.WithCenter(source.Point);
    }

    /// <summary>
    /// Gets or sets X value of the text center.
    /// </summary>
    public double CenterX
    {
      get { return _centerX; }
      set { this.ChangeCenterX(value); }
    }

    /// <summary>
    /// Changes text center X value.
    /// </summary>
    /// <param name="x">X value.</param>
    private void ChangeCenterX(double x)
    {
      this.ChangeCenter(x, null);
    }

    /// <summary>
    /// Gets or sets Y value of the text center.
    /// </summary>
    public double CenterY
    {
      get { return _centerY; }
      set { this.ChangeCenterY(value); }
    }

    /// <summary>
    /// Changes text center Y value.
    /// </summary>
    /// <param name="y">Y value.</param>
    private void ChangeCenterY(double y)
    {
      this.ChangeCenter(null, y);
    }

    /// <summary>
    /// Changes text height.
    /// </summary>
    /// <param name="height">Text height.</param>
    private void ChangeHeight(double? height)
    {
      // Callers always pass a value here; a null would reuse the height captured at construction.
      var source = new SimpleValueSource<double>(Visual, height ?? _height);

      Host.UndoRedo.Record();
      Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithHeight, AddToHost);
      Host.UndoRedo.Stop(Resources.ChangedTextHeightUndoHeader);
    }

    /// <summary>
    /// Make text entity with new height.
    /// </summary>
    /// <param name="state">Source.</param>
    /// <returns>Text entity with new height.</returns>
    private static Entity MakeEntityWithHeight(object state)
    {
      var source = (SimpleValueSource<double>)state;

      var entity = (TextEntity)source.Visual.Entity;

      return entity.With(height: source.Value);
    }

    /// <summary>
    /// Gets or sets text height.
    /// </summary>
    public double Height
    {
      get { return _height; }
      // Heights below 0.02 are raised to 0.02, so zero or a negative entry becomes 0.02 rather
      // than a degenerate text.
      set { this.ChangeHeight(Math.Max(0.02, value)); }
    }

    /// <summary>
    /// Changes text rotation.
    /// </summary>
    /// <param name="rotation">Text rotation angle.</param>
    private void ChangeRotation(double? rotation)
    {
      // Stays null when no angle is given, so the captured rotation is used as is.
      double? angle = null;

      if (rotation.HasValue)
      {
        // The entered angle is normalised by ConstrainAngle before it is stored.
        angle = rotation.Value.ConstrainAngle(true);
      }

      // Only the angle is read back in MakeEntityWithRotation; the zero point passed here is not
      // used there.
      var source = new RotateSource(Visual, Point2d.Zero, angle ?? _rotation);

      Host.UndoRedo.Record();
      Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithRotation, AddToHost);
      Host.UndoRedo.Stop(Resources.ChangedTextAngleUndoHeader);
    }

    /// <summary>
    /// Changes entity rotation.
    /// </summary>
    /// <param name="state">Rotation.</param>
    /// <returns>New text entity.</returns>
    private static Entity MakeEntityWithRotation(object state)
    {
      var source = (RotateSource)state;

      var entity = (TextEntity)source.Visual.Entity;

      return entity.WithRotation(source.Angle);
    }

    /// <summary>
    /// Gets or sets text rotation.
    /// </summary>
    public double Rotation
    {
      get { return _rotation; }
      set { this.ChangeRotation(value); }
    }
  }
}
