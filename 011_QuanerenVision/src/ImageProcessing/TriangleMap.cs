/*
 * Serializable dictionary from point lists to point lists, keyed by list reference.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core.Geometry;


namespace Quaneren.Vision.ImageProcessing
{
    [Serializable]
    public class TriangleMap : Dictionary<List<Point2d>, List<Point2d>> { };
}
