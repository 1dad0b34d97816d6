using Quaneren.Core.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using geometry = Quaneren.Core.Geometry;
using math = Quaneren.Core.Mathematics;
using static System.Math;


namespace Quaneren.Core.PatternOptimizationEngine
{
    /// <summary>
    /// Marks the interior points where the local radius jumps sharply and the neighbouring segment
    /// lengths differ a lot, then splits each outline there.
    /// </summary>
    public class TransitionFinder
    {
        public static void Find(TargetSetCollection targetSetCollection, AutomaticReplacementConfiguration config)
        {
            if (config == null)
                return;

            // Will store all the points to be broken at
            List<int> pointsToBreak = new List<int>();

            // How far away the Chamfers can be to not be removed -- Note: this config setting is shared
            double hardCornerOffset = config.Breakpoints.HardCorners.ShortestFeatureLength;

            // Radius ratios are taken as larger over smaller, so this limit is meant to be at
            // least 1.
            double localRadiusRatio = config.Breakpoints.Transitions.MinLocalRadiusRatio;

            double lineLengthRatio = config.Breakpoints.Transitions.MinSegmentLengthRatio;

            // For each TargetSet from POFA
            for (int i = 0; i < targetSetCollection.Count; i++)
            {
                if (targetSetCollection[i] is TargetSetPoly targetSetPoly)
                {
                    if (targetSetPoly.TargetEntity is PolyEntity entity)
                    {
                        geometry.Poly2d geometry = new geometry.Poly2d(entity.Geometry);

                        // For each point on curve (except 0 and 1)
                        for (int j = 1; j < geometry.Count - 1; j++)
                        {
                            // Gather points to compare
                            geometry.Point2d p0 = geometry[j - 1];
                            geometry.Point2d p1 = geometry[j];
                            geometry.Point2d p2 = geometry[j + 1];

                                                // -------------------------------------------------------

                            // Radii of curves -- Defaulted to 1000
                            double segmentLengthP0toP1 = 1000;
                            double segmentLengthP1toP2 = 1000;

                            // Is on Start End End conditions
                            bool onStart = j == 1;
                            // At the first and last interior points there is no outer neighbour,
                            // so that side's ratio is forced to 0 and only the other side counts.
                            bool onEnd = j == geometry.Count - 2;

                            // If the point is on the end of a curve, keep the radius at 0
                            geometry.Point2d pStart = onStart ? Geometry.Point2d.Zero : geometry[j - 2];

                            // Since onEnd is only 2 off on 0 and 1 index basis
                            geometry.Point2d pEnd = onEnd ? Geometry.Point2d.Zero : geometry[j + 2];

                            // Center points to calculate curves
                            geometry.Point2d pc_start = onStart ? Geometry.Point2d.Zero : Geometry.Arc2d.ThreePointCenter(pStart, p0, p1);
                            geometry.Point2d pc_mid = Geometry.Arc2d.ThreePointCenter(p0, p1, p2);
                            // If the point is on the end of a curve, keep the radius at 0
                            geometry.Point2d pc_end = onEnd ? Geometry.Point2d.Zero : Geometry.Arc2d.ThreePointCenter(p1, p2, pEnd);

                            // Update radii
                            segmentLengthP0toP1 = onStart ? 1000 : p0.DistanceTo(pc_start);

                            double radiusOfCurve_P1_Up = p1.DistanceTo(pc_mid);

                            segmentLengthP1toP2 = onEnd ? 1000 : p2.DistanceTo(pc_end);

                            // Fixes negatives of radius
                            double maxRadius = radiusOfCurve_P1_Up > segmentLengthP1toP2 ? radiusOfCurve_P1_Up / segmentLengthP1toP2 : segmentLengthP1toP2 / radiusOfCurve_P1_Up;
                            // If is on end then should be 0
                            maxRadius = onEnd ? 0 : maxRadius;


                            // Same larger-over-smaller ratio for the radius on the start side.
                            // Example: radii 2 and 8 give 4 either way round.
                            double radiusRatioLower = radiusOfCurve_P1_Up > segmentLengthP0toP1 ? radiusOfCurve_P1_Up / segmentLengthP0toP1 : segmentLengthP0toP1 / radiusOfCurve_P1_Up;
                            radiusRatioLower = onStart ? 0 : radiusRatioLower;
                            double maxLocalRadiusRatio = Max(maxRadius, radiusRatioLower);

                            // If it is not hard to plot in both directions, continue on
                            double distP0P1 = p0.DistanceTo(p1);
                            double distP1P2 = p1.DistanceTo(p2);

                            // Min Length Config
                            // Max Radius Ratio Config

                            double minLineLength = distP0P1 / distP1P2;

                            // The length ratio is tested in both directions, so with a limit of 3
                            // a ratio above 3 or below 1/3 qualifies.
                            if ((minLineLength > lineLengthRatio || minLineLength < 1.0 / lineLengthRatio) && maxLocalRadiusRatio > localRadiusRatio)
                            {
                                // At least one adjoining segment must be longer than the shortest
                                // feature length, so short chamfers are not split off.
                                if (distP1P2 > hardCornerOffset || distP0P1 > hardCornerOffset)
                                {
                                    // Add accordingly
                                    pointsToBreak.Add(j);
                                }
                            }
                        }

                        // Gather entities
                        IEnumerable<ContinuousEntity> resultEntities = entity.Split(pointsToBreak.ToArray()).Result;

                        // Push out split ups
                        foreach (var item in resultEntities)
                        {
                            // The split can yield line pieces; they are turned into two-point
                            // polys so every result has the same type.
                            PolyEntity polyEntity;

                            // Convert to PolyEntity
                            if (item is LineEntity resultEntity)
                            {
                                List<geometry.Point2d> points = new List<geometry.Point2d> { resultEntity.A, resultEntity.B };
                                polyEntity = new PolyEntity(item.Layer, item.SecondaryLayers, points, item.Seam, item.DynamicEntities);
                            }
                            else
                            {
                                polyEntity = (PolyEntity)item;
                            }

                            targetSetPoly.ReturnPolyEntities.Add(polyEntity);
                            targetSetPoly.ReturnPolys.Add(polyEntity.Geometry);
                        }

                        // Clear split up points
                        pointsToBreak.Clear();
                    }
                }
            }
        }
    }
}
