/*
 * Edits a rectangle's start point, width, height and rotation from a property panel. The
 * constructor copies these values from the visual's RectangleEntity into fields, and the getters
 * return those fields. A setter does not store its value. It calls a Change method that opens an
 * undo record and asks the pattern manager to replace the current entity, passing a state object
 * and a static factory. The Change method then closes the record with a localized header. Each
 * factory rebuilds the entity through With, passing null for every argument except the one being
 * changed.
 */
using System;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.VisualModel;
using Point2d = Quaneren.Core.Geometry.Point2d;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Rectangle
{
  using Properties = Quaneren.Presentation.Core.Properties;

  [Obfuscation(Exclude = true, StripAfterObfuscation = true)]
  public class RectangleGeometry : Geometry {
    #region Constructors

    public RectangleGeometry(IToolHost host, EntityVisual visual) : base(host, visual) {
      RectangleEntity entity = (RectangleEntity)visual.Entity;

      _startX = entity.A.X;
      _startY = entity.A.Y;
      _width = entity.Width;
      _height = entity.Height;
      // Stored in constrained form, matching how MakeEntityWithRotation writes rotation back.
      _rotation = entity.Rotation.ConstrainAngle(true);
    }

    #endregion

    #region Protected Methods

    private static Entity MakeEntityWithStart(object state) {
      PointSource source = (PointSource)state;
      // Only the fifth With argument, the start point, is set. The `as` with `?.` yields null when
      // the visual's entity is not a RectangleEntity.
      return (source.Visual.Entity as RectangleEntity)?.With(
        null,
        null,
        null,
        null,
        source.Point,
        null,
        null,
        null,
        null,
        null,
        null,
        null,
        null,
        null);
    }

    private void ChangeStart(double x, double y) {
      PointSource source = new PointSource(Visual, new Point2d(x, y));
      // Record and Stop bracket the Replace so the change is captured under the given undo header.
      Host.UndoRedo.Record();
      Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithStart, AddToHost);
      Host.UndoRedo.Stop(Properties.Resources.ChangedRectangleStartUndoHeader);
    }
    private void ChangeStartX(double x) {
      // Reuses the cached Y so only the X coordinate of the start point changes.
      ChangeStart(x, _startY);
    }

    private double _startX;

    public double StartX {
      get { return _startX; }
      set {
        ChangeStartX(value);
      }
    }

    private void ChangeStartY(double y) {
      ChangeStart(_startX, y);
    }

    private double _startY;

    public double StartY {
      get { return _startY; }
      set {
        ChangeStartY(value);
      }
    }
    #region Overridden Methods (Simple Values)

    private static Entity MakeEntityWithWidth(object state) {
      SimpleValueSource<double> source = (SimpleValueSource<double>)state;
      RectangleEntity entity = (RectangleEntity)source.Visual.Entity;
      // The sixth argument carries the new width, wrapped in PositiveDouble.
      return entity.With(
        null,
        null,
        null,
        null,
        null,
        new PositiveDouble(source.Value),
        null,
        null,
        null,
        null,
        null,
        null,
        null,
        null);
    }


    private void ChangeWidth(double width) {
      SimpleValueSource<double> source = new SimpleValueSource<double>(Visual, width);
      Host.UndoRedo.Record();
      Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithWidth, AddToHost);
      Host.UndoRedo.Stop(Properties.Resources.ChangedRectangleWidthUndoHeader);
    }


    private double _width;

    public double Width {
      get { return _width; }
      set {
        // Clamps small or negative input to 0.02 before any entity is built. For example, 0.005 or
        // -3 become 0.02, while 1.5 passes through unchanged.
        ChangeWidth(Math.Max(0.02, value));
      }
    }

    private static Entity MakeEntityWithHeight(object state) {
      SimpleValueSource<double> source = (SimpleValueSource<double>)state;
      RectangleEntity entity = (RectangleEntity)source.Visual.Entity;
      // The seventh argument carries the new height, also wrapped in PositiveDouble.
      return entity.With(
        null,
        null,
        null,
        null,
        null,
        null,
        new PositiveDouble(source.Value),
        null,
        null,
        null,
        null,
        null,
        null,
        null);
    }

    private void ChangeHeight(double height) {
      SimpleValueSource<double> source = new SimpleValueSource<double>(Visual, height);
      Host.UndoRedo.Record();
      Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithHeight, AddToHost);
      Host.UndoRedo.Stop(Properties.Resources.ChangedRectangleHeightUndoHeader);
    }


    private double _height;

    public double Height {
      get { return _height; }
      set {
        ChangeHeight(Math.Max(0.02, value));
      }
    }

    private static Entity MakeEntityWithRotation(object state) {
      SimpleValueSource<double> source = (SimpleValueSource<double>)state;
      RectangleEntity entity = (RectangleEntity)source.Visual.Entity;
      // Rotation is the eighth argument and is constrained here, so a typed value is normalized
      // the same way as in the constructor.
      return entity.With(
        null,
        null,
        null,
        null,
        null,
        null,
        null,
        source.Value.ConstrainAngle(true),
        null,
        null,
        null,
        null,
        null,
        null);
    }

    private void ChangeRotation(double rotation) {
      SimpleValueSource<double> source = new SimpleValueSource<double>(Visual, rotation);
      Host.UndoRedo.Record();
      Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithRotation, AddToHost);
      Host.UndoRedo.Stop(Properties.Resources.ChangedRectangleRotationUndoHeader);
    }

    private readonly double _rotation;

    public double Rotation {
      get { return _rotation; }
      set { ChangeRotation(value); }
    }
    #endregion

    #endregion
  }
}
