using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using System;
using System.Collections.Generic;
using System.Linq;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Math;

namespace Quaneren.Conversion.Dxf.Dxf
{
  /// <summary>
  /// Converts drawing entities into DXF objects by looking up a conversion action by exact runtime
  /// type, so a subclass of a registered type has no entry of its own.
  /// </summary>
  public class EntityToDxfConversionFunctions
  {
    /// <summary>
    /// Maps each process type to its DXF layers; the layer for an entity is chosen from this map by
    /// DxfUtilities.GetDxfLayerFromEntity.
    /// </summary>
    Dictionary<ProcessType, List<DxfLayerProperties>> _layerMap;
    /// <summary>
    /// Keyed on the concrete entity type; each action receives the entity as the base Entity type
    /// and checks the cast itself.
    /// </summary>
    private readonly Dictionary<Type, Action<Entity, LengthUnits, WW.Cad.Model.Tables.DxfBlock, ToolReferenceMap, DxfExportOptions>> _conversionDictionary =
      new Dictionary<Type, Action<Entity, LengthUnits, WW.Cad.Model.Tables.DxfBlock, ToolReferenceMap, DxfExportOptions>>();
    
    #region public members

    /// <summary>
    /// Initializes a new instance.
    /// Upon creation the instance will subscribe to all of the Type-Action pairs to be used for converting artifacts.
    /// </summary>
    /// <param name="lectraFormat">Determines if lectra format or normal format.</param>
    public EntityToDxfConversionFunctions(bool lectraFormat)
    {
      // The conversion actions are registered before the layer map exists, but none of them runs
      // until a caller invokes one after construction.
      InitConversionDictionary();
      InitLayerMap(lectraFormat);
    }

    /// <summary>
    /// Returns the live dictionary, so callers can add or replace conversion actions on this
    /// instance.
    /// </summary>
    public Dictionary<Type, Action<Entity, LengthUnits, WW.Cad.Model.Tables.DxfBlock, ToolReferenceMap, DxfExportOptions>> ConversionDictionary
    {
      get { return _conversionDictionary; }
    }

    #endregion

    #region private methods

    /// <summary>
    /// Initializes the dictionary of Type-Action pairs.
    /// </summary>
    private void InitConversionDictionary()
    {
      // Dictionary.Add throws on a duplicate key, so each entity type may be registered only once.
      _conversionDictionary.Add(typeof(ArcEntity), ConvertFromArc);
      _conversionDictionary.Add(typeof(BarcodeEntity), ConvertFromBarcode);
      _conversionDictionary.Add(typeof(BezierEntity), ConvertFromBezier);
      _conversionDictionary.Add(typeof(BezierGroupEntity), ConvertFromBezierGroup);
      _conversionDictionary.Add(typeof(CircleEntity), ConvertFromCircle);
      _conversionDictionary.Add(typeof(EllipseEntity), ConvertFromEllipse);
      _conversionDictionary.Add(typeof(LineEntity), ConvertFromLine);
      _conversionDictionary.Add(typeof(NotchPrimitive), ConvertFromNotch);
      _conversionDictionary.Add(typeof(PointEntity), ConvertFromPoint);
      _conversionDictionary.Add(typeof(PolyEntity), ConvertFromPolyline);
      _conversionDictionary.Add(typeof(RectangleEntity), ConvertFromRectangle);
      _conversionDictionary.Add(typeof(SplineEntity), ConvertFromSpline);
      _conversionDictionary.Add(typeof(TextEntity), ConvertFromText);
    }

    /// <summary>
    /// Creates the mapping of ProcessType to List&lt;DxfLayerProperties&gt;. This mapping determines where the data is placed in the DXF file. 
    /// </summary>
    /// <param name="lectraFormat">Determines if lectra format or normal format.</param>
    private void InitLayerMap(bool lectraFormat)
    {
      _layerMap = new Dictionary<ProcessType, List<DxfLayerProperties>>();
      // The cutter format uses numbered layer names; creases are internal lines there, on the
      // marking layer.
      if (lectraFormat)
      {
        // Cut Layer 1
        _layerMap[ProcessType.Cut] = new List<DxfLayerProperties>
        {
          new DxfLayerProperties("1", EntityColors.Red),
          new DxfLayerProperties("11", EntityColors.Purple)
        };
        // Mark, Inkjet, Print and Crease share this one list instance, so changing it changes all.
        _layerMap[ProcessType.Mark] = new List<DxfLayerProperties>
        {
          new DxfLayerProperties("8", EntityColors.Green)
         };
        // Same list reference as Mark, not a copy.
        _layerMap[ProcessType.Inkjet] = _layerMap[ProcessType.Mark];
        _layerMap[ProcessType.Print] = _layerMap[ProcessType.Mark];
        _layerMap[ProcessType.Crease] = _layerMap[ProcessType.Mark];
        _layerMap[ProcessType.Drill] = new List<DxfLayerProperties>
        {
          new DxfLayerProperties("13", EntityColors.Brown)
        };
        _layerMap[ProcessType.Punch] = new List<DxfLayerProperties>
        {
          new DxfLayerProperties("15", EntityColors.Cyan)
        };
        _layerMap[ProcessType.Notch] = new List<DxfLayerProperties>
        {
          new DxfLayerProperties("4", EntityColors.Indigo)
        };
        // Reference Layer 14
        _layerMap[ProcessType.Reference] = new List<DxfLayerProperties>
        {
          new DxfLayerProperties("14", EntityColors.Yellow)
        };
        // Returning here keeps the normal-format entries below from overwriting the cutter-format
        // layers.
        return;
      }
      _layerMap[ProcessType.Cut] = new List<DxfLayerProperties>
      {
        new DxfLayerProperties("CUT1", EntityColors.Red),
        new DxfLayerProperties("CUT2", EntityColors.Purple)
      };
      _layerMap[ProcessType.Mark] = new List<DxfLayerProperties>
      {
        new DxfLayerProperties("PLOT", EntityColors.Green)
      };
      // In the normal format only Inkjet shares Mark's list; Print gets its own layer.
      _layerMap[ProcessType.Inkjet] = _layerMap[ProcessType.Mark];
      _layerMap[ProcessType.Print] = new List<DxfLayerProperties>
      {
        new DxfLayerProperties("PRINT", EntityColors.LightGreen)
      };
      _layerMap[ProcessType.Drill] = new List<DxfLayerProperties>
      {
        new DxfLayerProperties("DRILL", EntityColors.Brown)
      };
      _layerMap[ProcessType.Punch] = new List<DxfLayerProperties>
      {
        new DxfLayerProperties("PUNCH", EntityColors.Cyan)
      };

      _layerMap[ProcessType.Notch] = new List<DxfLayerProperties>
      {
        new DxfLayerProperties("NOTCH", EntityColors.Indigo)
      };

      _layerMap[ProcessType.Crease] = new List<DxfLayerProperties>
      {
        new DxfLayerProperties("CREASE", EntityColors.GreenYellow)
      };

      _layerMap[ProcessType.Reference] = new List<DxfLayerProperties>
      {
        new DxfLayerProperties("REFERENCE", EntityColors.Yellow)
      };
    }

    /// <summary>
    /// This conversion algorithm turns an ArcEntity into a DXF Arc.
    /// </summary>
    /// <param name="entity">The entity to convert.</param>
    /// <param name="units">The source units of the artifact.</param>
    /// <param name="dxfEntities">A DXF block that the entities are added to. The DXF utilizes a hierarchy of objects to represent itself, 
    /// and this parameter writes to a smaller component of the hierarchy.</param>
    /// <param name="toolMap">A map containing the tool that will be used by the entity.</param>
    private void ConvertFromArc(Entity entity, LengthUnits units, WW.Cad.Model.Tables.DxfBlock dxfEntities, ToolReferenceMap toolMap, DxfExportOptions options)
    {
      // Every converter throws when given the wrong entity type, because a wrong dictionary entry
      // would otherwise be silently ignored.
      if (!(entity is ArcEntity arcEntity)) throw new InvalidOperationException("Entity must be an ArcEntity.");

      // Arcs shorter than 0.01 native units are dropped and not exported.
      if (arcEntity.GetArcLength() < 0.01) return;

      double sweepAngle = arcEntity.SweepAngle;
      double startAngle = arcEntity.StartAngle;
      double endAngle = startAngle + sweepAngle;
      // A counterclockwise arc with a negative sweep is flipped so the DXF arc runs from the
      // smaller angle to the larger. Example: start 90 and sweep -30 gives start 60 and end 90.
      if (arcEntity.Direction == CircularDirection.Counterclockwise && sweepAngle < 0)
      {
        startAngle += sweepAngle;
        endAngle = arcEntity.StartAngle;
      }
      DxfArc arc = new DxfArc(Utilities.ToPoint3D(arcEntity.Center, units), Utilities.FromNative(arcEntity.Radius, units), startAngle, endAngle);
      DxfUtilities.GetDxfLayerFromEntity(arcEntity, toolMap, arc, _layerMap);
      dxfEntities.Entities.Add(arc);
    }

    /// <summary>
    /// This conversion algorithm turns a CircleEntity into a DXF Circle.
    /// </summary>
    /// <param name="entity">The entity to convert.</param>
    /// <param name="units">The source units of the artifact.</param>
    /// <param name="dxfEntities">A DXF block that the entities are added to. The DXF utilizes a hierarchy of objects to represent itself, 
    /// and this parameter writes to a smaller component of the hierarchy.</param>
    /// <param name="toolMap">A map containing the tool that will be used by the entity.</param>
    private void ConvertFromCircle(Entity entity, LengthUnits units, WW.Cad.Model.Tables.DxfBlock dxfEntities, ToolReferenceMap toolMap, DxfExportOptions options)
    {
      if (!(entity is CircleEntity circleEntity)) throw new InvalidOperationException("Entity must be a CircleEntity.");

      DxfCircle circle = new DxfCircle(Utilities.ToPoint2D(circleEntity.Center, units), Utilities.FromNative(circleEntity.Radius, units));
      DxfUtilities.GetDxfLayerFromEntity(circleEntity, toolMap, circle, _layerMap);
      // The zero-size check comes after layer assignment, so a circle under 0.01 in diameter still
      // gets its layer set but is never added to the block.
      if (circleEntity.Radius * 2.0 < 0.01) return;
      dxfEntities.Entities.Add(circle);
    }

    /// <summary>
    /// This conversion algorithm turns an EllipseEntity into a DXF Ellipse or Spline, depending on the properties of the Ellipse.
    /// </summary>
    /// <param name="entity">The entity to convert.</param>
    /// <param name="units">The source units of the artifact.</param>
    /// <param name="dxfEntities">A DXF block that the entities are added to. The DXF utilizes a hierarchy of objects to represent itself, 
    /// and this parameter writes to a smaller component of the hierarchy.</param>
    /// <param name="toolMap">A map containing the tool that will be used by the entity.</param>
    private void ConvertFromEllipse(Entity entity, LengthUnits units, WW.Cad.Model.Tables.DxfBlock dxfEntities, ToolReferenceMap toolMap, DxfExportOptions options)
    {
      if (!(entity is EllipseEntity ellipseEntity)) throw new InvalidOperationException("Entity must be an EllipseEntity.");
      // An ellipse with either axis below 0.01 is skipped entirely.
      if (ellipseEntity.A < 0.01 || ellipseEntity.B < 0.01) return;

      // A DXF ellipse needs its major axis to be the one given and a ratio of at most 1. When A is
      // shorter than B, the shape is approximated by a closed spline through a polygon with 0.01
      // tolerance.
      if (ellipseEntity.A < ellipseEntity.B)
      {
        Spline2d spline = new Spline2d(ellipseEntity.GetPoly(new Core.Mathematics.PositiveDouble(0.01)).Points, true);
        var splineEntity = new SplineEntity(ellipseEntity.Layer, ellipseEntity.SecondaryLayers, spline, ellipseEntity.Seam, ellipseEntity.DynamicEntities);
        ConvertFromSpline(splineEntity, units, dxfEntities, toolMap, options);
      }
      else
      {
        // Convert the Ellispe to A DxfEllipse.
        Point2d rotatedAxis = RotatePoint(new Point2d(ellipseEntity.A, 0d), ellipseEntity.Rotation);
        // The major-axis vector is A along the x axis, rotated by Rotation and converted to output
        // units.
        Vector3D majorAxis = new Vector3D(Utilities.ToPoint3D(rotatedAxis, units));
        // Ratio of minor to major axis, kept at or below 1 by the branch above. Example: A=4 and
        // B=2 give 0.5.
        double ratio = ellipseEntity.B / ellipseEntity.A;
        DxfEllipse dxfEntity = new DxfEllipse(Utilities.ToPoint3D(ellipseEntity.Center, units), majorAxis, ratio);
        DxfUtilities.GetDxfLayerFromEntity(ellipseEntity, toolMap, dxfEntity, _layerMap);
        dxfEntities.Entities.Add(dxfEntity);
      }
    }

    /// <summary>
    /// Standard 2D rotation about the origin by angle in radians, as used by Math.Sin and Math.Cos.
    /// </summary>
    private Point2d RotatePoint(Point2d startPoint, double angle)
    {
      double x = startPoint.X;
      double y = startPoint.Y;
      double sinA = Math.Sin(angle);
      double cosA = Math.Cos(angle);
      double newX = (x * cosA) - (y * sinA);
      double newY = (x * sinA) + (y * cosA);
      return new Point2d(newX, newY);
    }
    
    /// <summary>
    /// This conversion algorithm turns a LineEntity into a DXF Line.
    /// </summary>
    /// <param name="entity">The entity to convert.</param>
    /// <param name="units">The source units of the artifact.</param>
    /// <param name="dxfEntities">A DXF block that the entities are added to. The DXF utilizes a hierarchy of objects to represent itself,
    /// and this parameter writes to a smaller component of the hierarchy.</param>
    /// <param name="toolMap">A map containing the tool that will be used by the entity.</param>
    private void ConvertFromLine(Entity entity, LengthUnits units, WW.Cad.Model.Tables.DxfBlock dxfEntities, ToolReferenceMap toolMap, DxfExportOptions options)
    {
      if (!(entity is LineEntity lineEntity)) throw new InvalidOperationException("Entity must be a LineEntity.");

      DxfLine line = new DxfLine(Utilities.ToPoint2D(lineEntity.Start, units), Utilities.ToPoint2D(lineEntity.End, units));
      DxfUtilities.GetDxfLayerFromEntity(lineEntity, toolMap, line, _layerMap);
      dxfEntities.Entities.Add(line);
    }

    private void ConvertFromNotch(Entity entity, LengthUnits units, WW.Cad.Model.Tables.DxfBlock dxfEntities, ToolReferenceMap toolMap, DxfExportOptions options)
    {
      if (!(entity is NotchPrimitive notchEntity)) throw new InvalidOperationException("Entity must be a NotchPrimitive.");

      // A notch is written as a single straight line from Start to End, and notches shorter than
      // 0.01 are dropped.
      if (notchEntity.GetArcLength() < 0.01) return;

      DxfLine line = new DxfLine(Utilities.ToPoint2D(notchEntity.Start, units), Utilities.ToPoint2D(notchEntity.End, units));
      DxfUtilities.GetDxfLayerFromEntity(notchEntity, toolMap, line, _layerMap);
      dxfEntities.Entities.Add(line);
    }

    /// <summary>
    /// This conversion algorithm turns a PointEntity into a DXF Point.
    /// </summary>
    /// <param name="entity">The entity to convert.</param>
    /// <param name="units">The source units of the artifact.</param>
    /// <param name="dxfEntities">A DXF block that the entities are added to. The DXF utilizes a hierarchy of objects to represent itself,
    /// and this parameter writes to a smaller component of the hierarchy.</param>
    /// <param name="toolMap">A map containing the tool that will be used by the entity.</param>
    private void ConvertFromPoint(Entity entity, LengthUnits units, WW.Cad.Model.Tables.DxfBlock dxfEntities, ToolReferenceMap toolMap, DxfExportOptions options)
    {
      if (!(entity is PointEntity pointEntity)) throw new InvalidOperationException("Entity must be a PointEntity.");
      // The point radius is stored as DXF thickness. The Yellow colour given here can be replaced
      // by the layer assignment on the next line.
      WW.Cad.Model.Entities.DxfPoint dxfPoint = new WW.Cad.Model.Entities.DxfPoint(EntityColors.Yellow, Utilities.ToPoint2D(pointEntity.Center, units)) { Thickness = Utilities.FromNative(pointEntity.Radius, units) };
      DxfUtilities.GetDxfLayerFromEntity(pointEntity, toolMap, dxfPoint, _layerMap);
      dxfEntities.Entities.Add(dxfPoint);
    }

    /// <summary>
    /// This conversion algorithm turns a PolyEntity into a DXF Polyline.
    /// </summary>
    /// <param name="entity">The entity to convert.</param>
    /// <param name="units">The source units of the artifact.</param>
    /// <param name="dxfEntities">A DXF block that the entities are added to. The DXF utilizes a hierarchy of objects to represent itself,
    /// and this parameter writes to a smaller component of the hierarchy.</param>
    /// <param name="toolMap">A map containing the tool that will be used by the entity.</param>
    private void ConvertFromPolyline(Entity entity, LengthUnits units, WW.Cad.Model.Tables.DxfBlock dxfEntities, ToolReferenceMap toolMap, DxfExportOptions options)
    {
      if (!(entity is PolyEntity polyEntity)) throw new InvalidOperationException("Entity must be a PolyEntity.");

      DxfPolyline2D dxfEntity = new DxfPolyline2D(polyEntity.Points.Select(point => Utilities.ToPoint2D(point, units)));
      // Rectangles also reach this method as polylines, so this closure flag applies to them too.
      dxfEntity.Closed = polyEntity.IsClosed;
      DxfUtilities.GetDxfLayerFromEntity(polyEntity, toolMap, dxfEntity, _layerMap);
      dxfEntities.Entities.Add(dxfEntity);
    }

    /// <summary>
    /// This conversion algorithm turns a RectangleEntity into a DXF Polyline.
    /// </summary>
    /// <param name="entity">The entity to convert.</param>
    /// <param name="units">The source units of the artifact.</param>
    /// <param name="dxfEntities">A DXF block that the entities are added to. The DXF utilizes a hierarchy of objects to represent itself,
    /// and this parameter writes to a smaller component of the hierarchy.</param>
    /// <param name="toolMap">A map containing the tool that will be used by the entity.</param>
    private void ConvertFromRectangle(Entity entity, LengthUnits units, WW.Cad.Model.Tables.DxfBlock dxfEntities, ToolReferenceMap toolMap, DxfExportOptions options)
    {
      if (!(entity is RectangleEntity rectEntity)) throw new InvalidOperationException("Entity must be a RectangleEntity.");
      // The rectangle is exported through its polygon form, so it takes that polygon's layer and
      // closure.
      ConvertFromPolyline(rectEntity.AsPoly, units, dxfEntities, toolMap, options);
    }

    /// <summary>
    /// This conversion algorithm turns a SplineEntity into a DXF Spline.
    /// This method also checks to see if the SplineEntity converts into a pure Line, and in that case calls the ConvertFromLine method.
    /// </summary>
    /// <param name="entity">The entity to convert.</param>
    /// <param name="units">The source units of the artifact.</param>
    /// <param name="dxfEntities">A DXF block that the entities are added to. The DXF utilizes a hierarchy of objects to represent itself,
    /// and this parameter writes to a smaller component of the hierarchy.</param>
    /// <param name="toolMap">A map containing the tool that will be used by the entity.</param>
    private void ConvertFromSpline(Entity entity, LengthUnits units, WW.Cad.Model.Tables.DxfBlock dxfEntities, ToolReferenceMap toolMap, DxfExportOptions options)
    {
      if (!(entity is SplineEntity splineEntity)) throw new InvalidOperationException("Entity must be a SplineEntity.");
      WW.Cad.Model.Entities.DxfSpline dxfEntity;
      // Only a short spline that is also straight within 0.01 becomes a line. A long straight
      // spline stays a spline.
      if (splineEntity.GetArcLength() < 0.1 && splineEntity.IsLine(0.01))
      {
        var lineEntity = new LineEntity(splineEntity.Layer, splineEntity.SecondaryLayers, splineEntity.Start, splineEntity.End, splineEntity.Seam, splineEntity.DynamicEntities);
        ConvertFromLine(lineEntity, units, dxfEntities, toolMap, options);
        return;
      }
      dxfEntity = new WW.Cad.Model.Entities.DxfSpline()
      {
        Degree = 3,
        IsLinear = true,
        IsPlanar = true,
        FitTolerance = 0.01,
        KnotTolerance = 0.01,
        ControlPointTolerance = 0.01,
        Closed = splineEntity.IsClosed
      };

      // The spline's control points are written as DXF fit points. Degree and tolerances are
      // fixed, so the spline's own knots are not carried over.
      foreach (Point2d point in splineEntity.Geometry.ControlPoints)
      {
        dxfEntity.FitPoints.Add(Utilities.ToPoint3D(point, units));
      }

      DxfUtilities.GetDxfLayerFromEntity(splineEntity, toolMap, dxfEntity, _layerMap);
      dxfEntities.Entities.Add(dxfEntity);
    }

    /// <summary>
    /// Takes a BezierEntity and converts it to a Spline, then calls the ConvertFromSpline method.
    /// </summary>
    /// <param name="entity">The entity to convert.</param>
    /// <param name="units">The source units of the artifact.</param>
    /// <param name="dxfEntities">A DXF block that the entities are added to. The DXF utilizes a hierarchy of objects to represent itself,
    /// and this parameter writes to a smaller component of the hierarchy.</param>
    /// <param name="toolMap">A map containing the tool that will be used by the entity.</param>
    private void ConvertFromBezier(Entity entity, LengthUnits units, WW.Cad.Model.Tables.DxfBlock dxfEntities, ToolReferenceMap toolMap, DxfExportOptions options)
    {
      if (!(entity is BezierEntity bezierEntity)) throw new InvalidOperationException("Entity must be BezierEntity.");
      // A single Bezier is wrapped in a one-element group so it can use the group's spline
      // conversion with 0.01 tolerance.
      Spline2d spline = new BezierGroup2d(new List<Bezier2d> { bezierEntity.Geometry }).AsSpline(new Core.Mathematics.PositiveDouble(0.01));
      var splineEntity = new SplineEntity(bezierEntity.Layer, bezierEntity.SecondaryLayers, spline, bezierEntity.Seam, bezierEntity.DynamicEntities);
      ConvertFromSpline(splineEntity, units, dxfEntities, toolMap, options);
    }

    /// <summary>
    /// Takes a BezierGroupEntity and converts it into a SplineEntity, and calls the ConvertFromSpline method.
    /// </summary>
    /// <param name="entity">The entity to convert.</param>
    /// <param name="units">The source units of the artifact.</param>
    /// <param name="dxfEntities">A DXF block that the entities are added to. The DXF utilizes a hierarchy of objects to represent itself,
    /// and this parameter writes to a smaller component of the hierarchy.</param>
    /// <param name="toolMap">A map containing the tool that will be used by the entity.</param>
    private void ConvertFromBezierGroup(Entity entity, LengthUnits units, WW.Cad.Model.Tables.DxfBlock dxfEntities, ToolReferenceMap toolMap, DxfExportOptions options)
    {
      if (!(entity is BezierGroupEntity bezierEntity)) throw new InvalidOperationException("Entity must be BezierGroupEntity.");
      Spline2d spline = bezierEntity.Geometry.AsSpline(new Core.Mathematics.PositiveDouble(0.01));
      var splineEntity = new SplineEntity(bezierEntity.Layer, bezierEntity.SecondaryLayers, spline, bezierEntity.Seam, bezierEntity.DynamicEntities);
      ConvertFromSpline(splineEntity, units, dxfEntities, toolMap, options);
    }

    /// <summary>
    /// This conversion algorithm turns a TextEntity into a DXF Text.
    /// </summary>
    /// <param name="entity">The entity to convert.</param>
    /// <param name="units">The source units of the artifact.</param>
    /// <param name="dxfEntities">A DXF block that the entities are added to. The DXF utilizes a hierarchy of objects to represent itself,
    /// and this parameter writes to a smaller component of the hierarchy.</param>
    /// <param name="toolMap">A map containing the tool that will be used by the entity.</param>
    private void ConvertFromText(Entity entity, LengthUnits units, WW.Cad.Model.Tables.DxfBlock dxfEntities, ToolReferenceMap toolMap, DxfExportOptions options)
    {
      if (!(entity is TextEntity textEntity)) throw new InvalidOperationException("Entity must be TextEntity.");
      Point3D lowerLeftCorner = Utilities.ToPoint3D(textEntity.LowerLeftCorner, units);
      
      DxfText text = new DxfText(textEntity.Text, lowerLeftCorner, Utilities.FromNative(textEntity.Height, units)) { Rotation = textEntity.Rotation };

      DxfUtilities.GetDxfLayerFromEntity(textEntity, toolMap, text, _layerMap);
      dxfEntities.Entities.Add(text);
    }

    /// <summary>
    /// Static and takes no layer from the map, so barcode text goes on whatever default layer the
    /// DXF library uses. Only the human-readable text is exported, with a fixed thickness of 0.4.
    /// </summary>
    private static void ConvertFromBarcode(Entity entity, LengthUnits units, WW.Cad.Model.Tables.DxfBlock dxfEntities, ToolReferenceMap toolMap, DxfExportOptions options)
    {
      if (!(entity is BarcodeEntity barcodeEntity)) throw new InvalidOperationException("Entity must be BarcodeEntity.");
      Point3D lowerLeftCorner = Utilities.ToPoint3D(barcodeEntity.LowerLeftText, units);

      DxfText text = new DxfText(barcodeEntity.Text, lowerLeftCorner, Utilities.FromNative(barcodeEntity.Height, units)) { Rotation = barcodeEntity.Rotation, Thickness = 0.4 };

      dxfEntities.Entities.Add(text);
    }

    #endregion
  }
}
