/*
 * Represents one editable handle on an entity visual: its position, the property it edits, its
 * cursor, snapping and priority data, and the render descriptions that draw it. Editing behavior
 * is passed in as delegates: a translation method run by Translate, a default figure builder and
 * keyed alternatives that are returned as geometry factories, and an entity builder.
 * OverridePosition sets a temporary position that replaces the constructor position until
 * RestorePosition. Extra render descriptions can be attached under a lock, and SetPosition moves
 * the main shape together with those extras.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using SharpDX;
using SharpDX.Direct2D1;
using Geometry = SharpDX.Direct2D1.Geometry;

namespace Quaneren.Presentation.Pattern
{
  [DebuggerDisplay("{DebuggerDisplay,nq}")]
  public class GeometryPoint : IInteractivePoint
  {
    public GeometryPoint(EntityVisualBuilder parentVisual, Enum property, GeometryPointType pointType, Point2d position, System.Windows.Input.Cursor cursor, RenderDescription renderDescription, RenderDescription displayLineRenderDescription = null, GeometryPointTranslationMethod translationMethod = null, GeometryPointBuildFigureMethod buildFigureMethod = null, GeometryPointBuildEntityMethod buildEntityMethod = null, IDictionary<object, GeometryPointBuildFigureMethod> otherBuildFigureMethods = null, GeometryPointMutationSource mutationSource = null, int priority = -1, int pointIndex = -1, string pointLabel = null, Func<Entity, double> tangentAngleFunction = null, bool canSnap = true, Vector2? viewSpaceDisplacement = null)
    {
      ParentVisual = parentVisual;
      Property = property;
      PointType = pointType;
      _position = position;
      // Falls back to the arrow cursor.
      Cursor = cursor ?? System.Windows.Input.Cursors.Arrow;
      // The main render description is required; null throws when the point is constructed.
      RenderDescription = renderDescription ?? throw new NullReferenceException(nameof(renderDescription));
      DisplayLineRenderDescription = displayLineRenderDescription;
      TranslationMethod = translationMethod;
      BuildFigureMethod = buildFigureMethod;
      BuildEntityMethod = buildEntityMethod;
      // The caller's map is copied into a new dictionary, so later changes to that map do not
      // reach this point.
      OtherBuildFigureMethods = otherBuildFigureMethods != null ? 
        new ReadOnlyDictionary<object, GeometryPointBuildFigureMethod>(otherBuildFigureMethods.ToDictionary(p => p.Key, p => p.Value)) : 
        null;
      MutationSource = mutationSource;
      Priority = priority;
      PointIndex = pointIndex;
      PointLabel = pointLabel;
      _tangentAngleFunction = tangentAngleFunction;
      CanSnap = canSnap;
      // A null displacement becomes zero.
      ViewSpaceDisplacement = viewSpaceDisplacement ?? Vector2.Zero;
    }

    private readonly Func<Entity, double> _tangentAngleFunction;

    private Point2d? _positionOverride;
    private readonly Point2d _position;

    /// <summary>
    /// Tangent angle cache, filled on first read.
    /// </summary>
    private double? _tangentAngle;

    private readonly object _lock = new object();

    private readonly List<RenderDescription> _additionalRenderDescriptions = new List<RenderDescription>();

    public EntityVisualBuilder ParentVisual { get; }
    public Enum Property { get; }
    public GeometryPointType PointType { get; }
    
    /// <summary>
    /// The override wins while it is set: after OverridePosition((3, 4)), Position is (3, 4) until
    /// RestorePosition.
    /// </summary>
    public Point2d Position => _positionOverride ?? _position;
    
    public bool HasPositionTValue => false;
    public int Priority { get; }
    public int PointIndex { get; }
    public string PointLabel { get; }

    /// <summary>
    /// Always -1, which matches HasPositionTValue being false.
    /// </summary>
    public double PositionTValue { get; } = -1;

    public double TangentAngle
    {
      get
      {
        // The first read with a function evaluates it on the parent entity and caches the result,
        // so later changes to the entity are not reflected. Without a function, the result is 0
        // and nothing is cached.
        if (_tangentAngle != null)
          return _tangentAngle.Value;

        if (_tangentAngleFunction == null)
          return 0;

        _tangentAngle = _tangentAngleFunction(ParentVisual.Entity);

        return _tangentAngle.Value;
      }
    }

    public bool CanSnap { get; }
    public System.Windows.Input.Cursor Cursor { get; }
    public RenderDescription RenderDescription { get; }
    public RenderDescription DisplayLineRenderDescription { get; }

    public IEnumerable<RenderDescription> RenderDescriptions
    {
      get
      {
        yield return RenderDescription;

        if (DisplayLineRenderDescription != null)
          yield return DisplayLineRenderDescription;

        // The lock is held while the caller enumerates the extras, including across each yield.
        lock (_lock)
        {
          foreach (var d in _additionalRenderDescriptions)
          {
            yield return d;
          }
        }
      }
    }

    public IEnumerable<RenderDescription> HoverDetectableRenderDescriptions
    {
      get
      {
        yield return RenderDescription;
      }
    }

    public IEnumerable<RenderDescription> AdditionalRenderDescriptions
    {
      get
      {
        lock (_lock)
        {
          return _additionalRenderDescriptions;
        }
      }
    }
    
    public bool IsVisible
    {
      get
      {
        // True if any description is visible; the setter applies the value to all of them, extras
        // included.
        return RenderDescriptions.Any(d => d.IsVisible);
      }

      set
      {
        RenderDescriptions.ForEach(d => d.IsVisible = value);
      }
    }

    public Vector2 ViewSpaceDisplacement { get; }

    public GeometryPointTranslationMethod TranslationMethod { get; }
    public GeometryPointBuildFigureMethod BuildFigureMethod { get; }
    public ReadOnlyDictionary<object, GeometryPointBuildFigureMethod> OtherBuildFigureMethods { get; }
    
    public GeometryPointBuildEntityMethod BuildEntityMethod { get; }
    public GeometryPointMutationSource MutationSource { get; }
    
    public GeometryPoint GetRelatedGeometryPoint(Enum property)
    {
      // First throws if no sibling point has this property; Equals compares the boxed enum values.
      return ParentVisual.GeometryPoints.First(p => p.Property.Equals(property));
    }

    public void Translate(Vector2 position)
    {
      // Does nothing when no translation method was supplied.
      TranslationMethod?.Invoke(this, position);
    }

    public Func<Geometry> GetBuildGeometryFunction(Point2d point, object builderKey = null)
    {
      // A keyed builder takes precedence when its key is found; otherwise the default builder is
      // used, and null is returned when neither exists. The returned function calls the builder
      // with MutationSource and the captured point each time it is invoked.
      if (builderKey != null && OtherBuildFigureMethods != null && OtherBuildFigureMethods.TryGetValue(builderKey, out var method))
        return () => method(MutationSource, point);
      
      if (BuildFigureMethod != null)
        return () => BuildFigureMethod(MutationSource, point);
      
      return null;
    }

    public void SetPosition(Vector2 position)
    {
      // Only a shape element is moved; any other main element is left in place.
      if (RenderDescription.Element is ShapeElement shape)
        shape.TranslateScaled(position);

      lock (_lock)
      {
        foreach (var d in _additionalRenderDescriptions)
        {
          var element = d.Element;

          // Ellipses and rectangles move like the main shape, text gets a plain translation, and
          // bypass, geometry and bitmap elements stay where they are. Any other element type
          // throws ArgumentOutOfRangeException.
          switch (element)
          {
            case BypassElement _:
            case GeometryElement _:
              break;
            case EllipseElement _:
            case RectangleElement _:
              if (d.Element is ShapeElement s)
                s.TranslateScaled(position);
              break;
            case BitmapElement _:
              break;
            case TextElement t:
              t.Transform = Matrix3x2.Translation(position);
              break;
            default:
              throw new ArgumentOutOfRangeException();
          }
        }
      }
    }

    public void SetPositionWithDelta(Vector2 delta)
    {
      // Moves only the main shape, to the current Position plus delta: Position (10, 10) with
      // delta (1, -2) gives (11, 8). Position and the extras are unchanged.
      if (RenderDescription.Element is ShapeElement shape)
        shape.TranslateScaled(Position.ToVector2() + delta);
    }

    public void AddAdditionalRenderDescriptions(params RenderDescription[] renderDescriptions)
    {
      lock (_lock)
      {
        _additionalRenderDescriptions.AddRange(renderDescriptions);
      }
    }
    
    public void RemoveAdditionalRenderDescriptions(params RenderDescription[] renderDescriptions)
    {
      lock (_lock)
      {
        // Removes the first occurrence of each description; any not in the list are ignored.
        renderDescriptions.ForEach(d => _additionalRenderDescriptions.Remove(d));
      }
    }

    public void OverridePosition(Point2d position)
    {
      _positionOverride = position;
    }

    public void RestorePosition()
    {
      _positionOverride = null;
    }

    public override string ToString()
    {
      // Reading TangentAngle here can compute and cache it. The angle is shown in radians and also
      // in degrees after constraining.
      return $"- Property: {Property}\n" +
             $"- Point Type: {PointType}\n" +
             $"- Position: {Position:F3}\n" +
             $"- Priority: {Priority}\n" +
             $"- Point Index: {PointIndex}\n" +
             $"- Point Label: {PointLabel}\n" +
             $"- Tangent Angle: {TangentAngle:F3} ({TangentAngle.ToDegrees().ConstrainAngle():F1}°)\n" +
             $"- Can Snap: {CanSnap}";
    }
  }
}
