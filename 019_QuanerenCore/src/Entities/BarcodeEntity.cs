/*
 * Models a square barcode of side Height, centered on Center and turned by Rotation, which can
 * also print its text to the right of the square. Geometry is built lazily in three cached layers.
 * TextPrimitives renders the text, RelativeTextPrimitives shifts copies of it beside the square,
 * and Primitives joins a closed outline of the square with those copies when PrintWithText is set.
 * Transform clears every cache so the next read rebuilds from the new height. The With methods,
 * clones and conversions each build a new entity from the current values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using Quaneren.Core.Properties;

namespace Quaneren.Core.Entities
{
  [Serializable]
  [Obfuscation(Exclude = true)]
  [DataContract(Name = "Barcode", Namespace = "http://quaneren.example/xml/entities")]
  [DebuggerDisplay("{DebuggerDisplay,nq}")]
  public class BarcodeEntity : DiscreteEntity, IDiscreteTextEntity
  {
    /// <summary>
    /// Gap between the right edge of the square and the text. GetRelativeTextPrimitives scales it
    /// by Height / 0.5, while LowerLeftText adds it unscaled.
    /// </summary>
    public const double TextPadding = 0.125;
      
    /// <summary>
    /// Never null or whitespace after construction, because the constructor wraps a placeholder in
    /// angle brackets.
    /// </summary>
    [DataMember(Name = "Text")] private readonly string _text;

    /// <summary>
    /// Not readonly because Transform rescales it on resize transforms. It is both the side of the
    /// square and the text height passed to TextEntity.GetPrimitives.
    /// </summary>
    [DataMember (Name = "Height")]
    private double _height;

    [DataMember (Name = "PrintWithText")]
    private readonly bool _printWithText;

      /// <summary>
      /// Text rendered by TextEntity.GetPrimitives. It stays null until TextPrimitives is first
      /// read, and Transform resets it.
      /// </summary>
      [DataMember]
      private ReadOnlyCollection<ContinuousEntity> _textPrimitives;

      /// <summary>
      /// Cloned text primitives shifted beside the square, filled by RelativeTextPrimitives.
      /// </summary>
      [DataMember]
      private ReadOnlyCollection<ContinuousEntity> _relativeTextPrimitives;

      /// <summary>
      /// The outline plus, when printing with text, the shifted text, filled by Primitives.
      /// </summary>
      [DataMember]
      private ReadOnlyCollection<ContinuousEntity> _primitives;

      public BarcodeEntity(
      Layer layer,
      ReadOnlyCollection<Layer> secondaryLayers,
      Point2d center,
      double rotation,
      string text,
      double height = 0.5,
      bool printWithText = false,
      int order = -1,
      Guid? persistentId = null,
      string partTemplateId = null)
      : base(layer, secondaryLayers, center, rotation, order, persistentId, partTemplateId)
    {
        // Null or whitespace text becomes "<" + Resources.EmptyText + ">", so the entity always
        // has something to render.
        this._text = string.IsNullOrWhiteSpace(text) ? ("<" + Resources.EmptyText + ">") : text;
      this._height = height;
      this._printWithText = printWithText;
    }

    /// <summary>
    /// Copies every value, including the persistent id, and carries over the caches so the copy
    /// does not rebuild them.
    /// </summary>
    public BarcodeEntity(BarcodeEntity entity)
      : this(entity.Layer, entity.SecondaryLayers, entity.Center, entity.Rotation, entity.Text, entity.Height, entity.PrintWithText, entity.Order, new Guid?(entity.PersistentId), entity.PartTemplateId)
    {
      // Each cache is a new ReadOnlyCollection wrapped around the source's collection, so both
      // entities share the same primitive objects. A null cache stays null and is rebuilt on first
      // read. The base absolute-primitive and bounds caches are carried the same way.
      this._textPrimitives = entity._textPrimitives != null ? new ReadOnlyCollection<ContinuousEntity>((IList<ContinuousEntity>) entity._textPrimitives) : (ReadOnlyCollection<ContinuousEntity>) null;
      this._relativeTextPrimitives = entity._relativeTextPrimitives != null ? new ReadOnlyCollection<ContinuousEntity>((IList<ContinuousEntity>) entity._relativeTextPrimitives) : (ReadOnlyCollection<ContinuousEntity>) null;
      this._primitives = entity._primitives != null ? new ReadOnlyCollection<ContinuousEntity>((IList<ContinuousEntity>) entity._primitives) : (ReadOnlyCollection<ContinuousEntity>) null;
      this._absolutePrimitives = entity._absolutePrimitives != null ? new ReadOnlyCollection<ContinuousEntity>((IList<ContinuousEntity>) entity._absolutePrimitives) : (ReadOnlyCollection<ContinuousEntity>) null;
      this._bounds = entity._bounds != null ? new RectangularBounds((IEnumerable<Point2d>) entity._bounds) : (RectangularBounds) null;
    }

    public override Entity Clone() => new BarcodeEntity(this);

    /// <summary>
    /// Works like the copy constructor but gives the clone the supplied persistent id. The object
    /// initializer can set the private caches because it runs inside this class.
    /// </summary>
    protected override Entity MakeClonedEntity(Guid persistentId) => new BarcodeEntity(this.Layer, this.SecondaryLayers, this.Center, this.Rotation, this.Text, this.Height, this.PrintWithText, this.Order, new Guid?(persistentId), this.PartTemplateId)
    {
      _textPrimitives = this._textPrimitives != null ? new ReadOnlyCollection<ContinuousEntity>((IList<ContinuousEntity>) this._textPrimitives) : (ReadOnlyCollection<ContinuousEntity>) null,
      _relativeTextPrimitives = this._relativeTextPrimitives != null ? new ReadOnlyCollection<ContinuousEntity>((IList<ContinuousEntity>) this._relativeTextPrimitives) : (ReadOnlyCollection<ContinuousEntity>) null,
      _primitives = this._primitives != null ? new ReadOnlyCollection<ContinuousEntity>((IList<ContinuousEntity>) this._primitives) : (ReadOnlyCollection<ContinuousEntity>) null,
      _absolutePrimitives = this._absolutePrimitives != null ? new ReadOnlyCollection<ContinuousEntity>((IList<ContinuousEntity>) this._absolutePrimitives) : (ReadOnlyCollection<ContinuousEntity>) null,
      _bounds = this._bounds != null ? new RectangularBounds((IEnumerable<Point2d>) this._bounds) : (RectangularBounds) null
    };

    public string Text => _text;

      public double GetTextHeight()
    {
      return this._height;
    }

    public double Height => _height;

    /// <summary>
    /// This entity supplies no printed font, and its scale factor is always (1, 1).
    /// </summary>
    public Font PrintedFont => (Font) null;

      public Point2d PrintedScaleFactor => new Point2d(1.0, 1.0);

      /// <summary>
      /// Returns TextAndBarcode when PrintWithText is set, and Barcode otherwise.
      /// </summary>
      public PrintLayout PrintLayout => !this._printWithText ? PrintLayout.Barcode : PrintLayout.TextAndBarcode;

      public bool PrintWithText => _printWithText;

      /// <summary>
      /// Each corner property offsets ±Height/2 from the center and maps the offset through
      /// GetAbsolutePoint. With Height 0.5, Center (10, 20) and Rotation 0, LowerLeft is (9.75,
      /// 19.75) and UpperRight is (10.25, 20.25).
      /// </summary>
      public Point2d LowerLeft
    {
      get
      {
        return this.GetAbsolutePoint(new Point2d(-this.Height / 2.0, -this.Height / 2.0));
      }
    }

    public Point2d UpperLeft
    {
      get
      {
        return this.GetAbsolutePoint(new Point2d(-this.Height / 2.0, this.Height / 2.0));
      }
    }

    public Point2d LowerRight
    {
      get
      {
        return this.GetAbsolutePoint(new Point2d(this.Height / 2.0, -this.Height / 2.0));
      }
    }

    public Point2d UpperRight
    {
      get
      {
        return this.GetAbsolutePoint(new Point2d(this.Height / 2.0, this.Height / 2.0));
      }
    }

    /// <summary>
    /// The local offset is (Height/2 + TextPadding, -Height/2). With Height 0.5 that is (0.375,
    /// -0.25) before rotation and translation.
    /// </summary>
    public Point2d LowerLeftText
    {
      get
      {
        return this.GetAbsolutePoint(new Point2d(this.Height / 2.0 + BarcodeEntity.TextPadding, -this.Height / 2.0));
      }
    }

    /// <summary>
    /// Builds a new transform on every call, rotating by Rotation and translating by Center, then
    /// applies it to the given local offset.
    /// </summary>
    private Point2d GetAbsolutePoint(Point2d vector)
    {
      Transform2d transform2d = new Transform2d();
      transform2d.Rotate(this.Rotation);
      transform2d.Translate(this.Center);
      Point2d point2d = transform2d.Transform(vector);
      return point2d;
    }

    /// <summary>
    /// Five points relative to the center, in the order upper-left, upper-right, lower-right,
    /// lower-left and back to upper-left. Repeating the first point lets the polyline in
    /// GetPrimitives close the square. The points are yielded anew on each enumeration.
    /// </summary>
    public IEnumerable<Point2d> BarcodeBoundingPoints
    {
      get
      {
        yield return new Point2d(-this.Height / 2.0, this.Height / 2.0);
        yield return new Point2d(this.Height / 2.0, this.Height / 2.0);
        yield return new Point2d(this.Height / 2.0, -this.Height / 2.0);
        yield return new Point2d(-this.Height / 2.0, -this.Height / 2.0);
        yield return new Point2d(-this.Height / 2.0, this.Height / 2.0);
      }
    }

    /// <summary>
    /// The same five points in drawing coordinates, computed on each enumeration and never cached.
    /// </summary>
    public IEnumerable<Point2d> BarcodeBoundingPointsAbsolute => (this.BarcodeBoundingPoints.Select(new Func<Point2d, Point2d>(this.GetAbsolutePoint)));

      /// <summary>
      /// Built once from the text, height and layer, then cached until Transform clears it. Because
      /// the sequence is copied into a list, later reads return the same objects.
      /// </summary>
      public IEnumerable<ContinuousEntity> TextPrimitives => _textPrimitives ?? (_textPrimitives = ((TextEntity.GetPrimitives(_text, _height, Layer)).ToList<ContinuousEntity>().AsReadOnly()));

       /// <summary>
       /// First translates by half the width and half the height of the text's bounds. It then
       /// moves right by Height/2 plus the scaled padding and down by Height/2.
       /// </summary>
       private IEnumerable<ContinuousEntity> GetRelativeTextPrimitives()
    {
      RectangularBounds rectangularBounds = new RectangularBounds((IEnumerable<Entity>) this.TextPrimitives);
      Transform2d transform2d = new Transform2d();
      transform2d.Translate((rectangularBounds.Max.X - rectangularBounds.Min.X) / 2.0, (rectangularBounds.Max.Y - rectangularBounds.Min.Y) / 2.0);
      // Scales the padding with the height. Height 1.0 gives a scale of 2, so the second move is
      // (0.5 + 0.25, -0.5) = (0.75, -0.5).
      double num = this.Height / 0.5;
      transform2d.Translate(this.Height / 2.0 + BarcodeEntity.TextPadding * num, -this.Height / 2.0);
      foreach (ContinuousEntity continuousEntity in this.TextPrimitives)
      {
        // Transforms a clone so the cached TextPrimitives keep their original positions.
        ContinuousEntity entity = (ContinuousEntity) continuousEntity.Clone();
        entity.Transform((ITransform2d) transform2d);
        yield return entity;
      }
    }

    /// <summary>
    /// Materialized into a list on first read, so the deferred iterator runs only once per cache
    /// lifetime.
    /// </summary>
    public IEnumerable<ContinuousEntity> RelativeTextPrimitives => _relativeTextPrimitives ?? (_relativeTextPrimitives = (GetRelativeTextPrimitives().ToList().AsReadOnly()));

    /// <summary>
    /// Yields the square outline on the entity's layer, with no secondary layers, an empty seam,
    /// order -1 and no persistent id. It uses the same local frame as BarcodeBoundingPoints. The
    /// shifted text follows only when PrintWithText is set.
    /// </summary>
    private IEnumerable<ContinuousEntity> GetPrimitives()
    {
      yield return (ContinuousEntity) new PolyEntity(this.Layer, ContinuousEntity.EmptySecondaryLayerCollection, (IEnumerable<Point2d>) this.BarcodeBoundingPoints, Seam.EmptySeam, ContinuousEntity.EmptyDynamicEntityCollection, (ContinuousEntity.ExtensionStyleContainer) null, -1, new Guid?(), (string) null, false);
      if (!this.PrintWithText)
      {
        yield break;
      }
      else
      {
        foreach (ContinuousEntity continuousEntity in this.RelativeTextPrimitives)
        {
          yield return continuousEntity;
        }
      }
    }

    public override IEnumerable<ContinuousEntity> Primitives => _primitives ?? (_primitives = (GetPrimitives().ToList().AsReadOnly()));

      /// <summary>
      /// The base transform runs first. The height is rescaled only for resize transforms, then
      /// every cache is dropped, including the base absolute primitives and bounds, because they
      /// were built from the old height and placement. The method always returns true.
      /// </summary>
      public override bool Transform(ITransform2d tm)
    {
      base.Transform(tm);
      if (tm.IsResizeTransform())
        this._height = tm.Resize(this._height);
      this._textPrimitives = (ReadOnlyCollection<ContinuousEntity>) null;
      this._relativeTextPrimitives = (ReadOnlyCollection<ContinuousEntity>) null;
      this._primitives = (ReadOnlyCollection<ContinuousEntity>) null;
      this._absolutePrimitives = (ReadOnlyCollection<ContinuousEntity>) null;
      this._bounds = (RectangularBounds) null;
      return true;
    }

    /// <summary>
    /// Validity depends on the text alone. Neither minimumLength nor the height is checked.
    /// </summary>
    protected override bool IsValidWithMinimum(double minimumLength) => !string.IsNullOrWhiteSpace(this._text);

    /// <summary>
    /// Changes only layer, secondary layers, order, persistent id or template id. Null arguments
    /// keep the current values.
    /// </summary>
    public override Entity With(
      Layer layer = null,
      ReadOnlyCollection<Layer> secondaryLayers = null,
      int? order = null,
      Guid? persistentId = null,
      string partTemplateId = null)
    {
      return this.With(layer, (IEnumerable<Layer>) secondaryLayers, new Point2d?(), new double?(), (string) null, new double?(), new bool?(), order, persistentId, partTemplateId);
    }

    /// <summary>
    /// These center and rotation variants go through the full With, so each result keeps this
    /// entity's persistent id and starts with empty caches.
    /// </summary>
    public override DiscreteEntity With(Point2d? center = null, double? rotation = null) => this.With(null, null, center, rotation, null, new double?(), new bool?(), new int?(), new Guid?(), null);

    public override DiscreteEntity WithCenter(Point2d center) => this.With(null, null, new Point2d?(center), new double?(), null, new double?(), new bool?(), new int?(), new Guid?(), null);

    public override DiscreteEntity WithRotation(double rotation) => this.With(null, null, new Point2d?(), new double?(rotation), null, new double?(), new bool?(), new int?(), new Guid?(), null);

    /// <summary>
    /// Builds a new entity from the supplied values, using the current ones for the rest. Caches
    /// are not carried over, so geometry is rebuilt on first read. secondaryLayers is used only
    /// when it is a ReadOnlyCollection&lt;Layer&gt;; any other sequence, such as a List, is
    /// ignored. Empty text is not null, so it reaches the constructor and becomes the placeholder.
    /// </summary>
    public BarcodeEntity With(
      Layer layer = null,
      IEnumerable<Layer> secondaryLayers = null,
      Point2d? center = null,
      double? rotation = null,
      string text = null,
      double? height = null,
      bool? printWithText = null,
      int? order = null,
      Guid? persistentId = null,
      string partTemplateId = null)
    {
      return new BarcodeEntity(layer ?? this.Layer, secondaryLayers is ReadOnlyCollection<Layer> readOnlyCollection ? readOnlyCollection : this.SecondaryLayers, center ?? this.Center, rotation ?? this.Rotation, text ?? this.Text, height ?? this.Height, printWithText ?? this.PrintWithText, order ?? this.Order, new Guid?(persistentId ?? this.PersistentId), partTemplateId ?? this.PartTemplateId);
    }

    /// <summary>
    /// Converts to a text entity on the given layer with the same placement, text, height and
    /// order. The persistent id is kept unless one is supplied.
    /// </summary>
    public TextEntity ToTextEntity(Layer layer, Guid? persistentId = null) => new TextEntity(layer, this.SecondaryLayers, this.Center, this.Rotation, this.Text, this.Height, 0.0, this.Order, new Guid?(persistentId ?? this.PersistentId), this.PartTemplateId);

    /// <summary>
    /// Uses Arial at size Height * 72, so Height 0.5 gives size 36, with a (1, 1) scale factor.
    /// </summary>
    public FontEntity ToFontEntity(Layer layer, Guid? persistentId = null) => new FontEntity(layer, this.SecondaryLayers, this.Center, this.Rotation, this.Text, new Font("Arial", (float) (this.Height * 72.0)), new Point2d(1.0, 1.0), true, null, this.Order, new Guid?(persistentId ?? this.PersistentId), this.PartTemplateId);
  }
}
