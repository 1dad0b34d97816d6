/*
 * Builds flat textured WPF 3D meshes: a grid of points in the z=0 plane with two triangles per
 * grid cell and texture coordinates from a callback or from the point positions. The multi variant
 * splits that grid into one GeometryModel3D per cell, each painted with only the cropped part of
 * the bitmap under the cell's texture bounds, using GetQuads, GetMinMax, GetSubImage and
 * MapToSubImage together. Sources that are not bitmaps use a single model with the whole image as
 * brush. Both variants add a white ambient light so the diffuse material is lit evenly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using Quaneren.Mathematics;

namespace Quaneren.UI.Wpf
{
    public static class Wpf3DTools
    {
        #region Private methods

        /// <summary>
        /// Vertices are stored column by column, so vertex (ix, iy) has index ix*dotCountY+iy.
        /// Spacing comes from width and height, or from dotCountWidth and dotCountHeight when both
        /// are non-zero; e.g. width 100 with dotCountX 5 gives a step of 25. Each count needs at
        /// least two points to form a cell.
        /// </summary>
        private static MeshGeometry3D BuildTriangleMeshGeometry(int dotCountX, int dotCountY,
            double width, double height, double dotCountWidth, double dotCountHeight,
            ImageSource source, Func<int, int, Point> coordSource)
        {
            double _dotStepX = width / (dotCountX - 1);
            double _dotStepY = height / (dotCountY - 1);
            if (dotCountHeight != 0 && dotCountWidth != 0)
            {
                _dotStepX = dotCountWidth / (dotCountX - 1);
                _dotStepY = dotCountHeight / (dotCountY - 1);
            }
            
            
            MeshGeometry3D mesh = new MeshGeometry3D();
            Point3DCollection positions = new Point3DCollection();
            PointCollection txtCoords = new PointCollection();
            Int32Collection triangleIndices = new Int32Collection();

            Point3D[] curLine = null;
            Point3D[] prevLine = null;
            for (int ix = 0; ix < dotCountX; ix++)
            {
                double x = _dotStepX * ix;

                curLine = new Point3D[dotCountY];

                for (int iy = 0; iy < dotCountY; ++iy)
                {
                    double y = _dotStepY * iy;

                    curLine[iy] = new Point3D(x, y, 0);
                    positions.Add(curLine[iy]);
                    // Without a callback the texture coordinate is the vertex's own x and y, in
                    // the same units as the positions.
                    if (coordSource != null)
                        txtCoords.Add(coordSource(ix, iy));
                    else
                        txtCoords.Add(new Point(x, y));
                }


                // From the second column on, each pair of neighbouring rows between the previous
                // and current column forms one cell of two triangles, six indices. With dotCountY
                // 3 and ix 1, prevQuad is 0 and curQuad is 3, so iy 1 adds 1,0,3 and 3,4,1.
                if (prevLine != null)
                {
                    int prevQuad = (ix - 1) * dotCountY;
                    int curQuad = prevQuad + dotCountY;
                    for (int iy = 1; iy < dotCountY; ++iy)
                    {
                        triangleIndices.Add(prevQuad + iy);
                        triangleIndices.Add(prevQuad + iy - 1);
                        triangleIndices.Add(curQuad + iy - 1);

                        triangleIndices.Add(curQuad + iy - 1);
                        triangleIndices.Add(curQuad + iy);
                        triangleIndices.Add(prevQuad + iy);
                    }
                }

                prevLine = curLine;
            }

            mesh.Positions = positions;
            mesh.TriangleIndices = triangleIndices;
            mesh.TextureCoordinates = txtCoords;

            return mesh;
        }

        #endregion

        public static Visual3D BuildTriangleMeshPlaneMulti(int sizeX, int sizeY, double width, double height,
            double tableWidth, double tableHeight, ImageSource source, Func<int, int, Point> coordSource)
        {
            // GetSubImage crops a BitmapSource, so other image sources get one model with the
            // whole image.
            if (!(source is BitmapSource))
                return BuildTriangleMeshPlaneSingle(sizeX, sizeY, width, height, tableWidth, tableHeight, source, coordSource);

            MeshGeometry3D imageMesh = BuildTriangleMeshGeometry(sizeX, sizeY, width, height, tableWidth, tableHeight, source, coordSource);

            ModelVisual3D visual = new ModelVisual3D();
            Model3DGroup group = new Model3DGroup();

            foreach (GeometryModel3D subMesh in GetSubMeshs(imageMesh, source as BitmapSource))
                group.Children.Add(subMesh);


            group.Children.Add(new AmbientLight(Colors.White));
            visual.Content = group;
            return visual;
        }


        /// <summary>
        /// Returns a shift by -Min, moving texture coordinates into the cropped image's frame; with
        /// Min (40, 20), point (50, 30) maps to (10, 10).
        /// </summary>
        public static Func<Point, Point> MapToSubImage(MinMax mm)
        {
            Vector v = new Vector(mm.Min.X, mm.Min.Y);
            return p => (p - v);
        }

        /// <summary>
        /// Pixel rectangle from Min rounded down to Max rounded up, so fractional bounds are
        /// covered whole; Min (2.5, 3) and Max (7.2, 9) give x 2, y 3, width 6, height 6.
        /// </summary>
        public static BitmapSource GetSubImage(BitmapSource source, MinMax mm)
        {
            int minX = (int)Math.Floor(mm.Min.X);
            int minY = (int)Math.Floor(mm.Min.Y);
            Int32Rect r = new Int32Rect(minX, minY,
                (int)Math.Ceiling(mm.Max.X) - minX, (int)Math.Ceiling(mm.Max.Y) - minY);
            return new CroppedBitmap(source, r);
        }

        /// <summary>
        /// Groups triangle indices six at a time, matching the two triangles per cell from
        /// BuildTriangleMeshGeometry; a trailing group of fewer than six is never yielded.
        /// </summary>
        public static IEnumerable<Int32Collection> GetQuads(Int32Collection indicies)
        {
            int i = 0;
            Int32Collection tri = new Int32Collection();
            foreach (var q in indicies)
            {
                tri.Add(q);
                if (++i == 6)
                {
                    yield return tri;
                    tri = new Int32Collection();
                    i = 0;
                }
            }
        }

        /// <summary>
        /// Bounds of the texture coordinates at the given indices, built by MinMax from Point2d
        /// values.
        /// </summary>
        public static MinMax GetMinMax(PointCollection points, IEnumerable<int> indicies)
        {
            return new MinMax(indicies.Select(i => new {i, p = points[i]}).Select(a => new Point2d(a.p.X, a.p.Y)));
        }

        /// <summary>
        /// Yields one model per cell: the cell's six indices, a texture coordinate list in which
        /// that cell's corners are moved into the crop's frame, and a material made from only the
        /// cropped part of the image.
        /// </summary>
        public static IEnumerable<GeometryModel3D> GetSubMeshs(MeshGeometry3D mesh, BitmapSource image)
        {
            foreach (var quads in GetQuads(mesh.TriangleIndices))
            {
                MinMax mm = GetMinMax(mesh.TextureCoordinates, quads);
                Func<Point, Point> move = MapToSubImage(mm);
                BitmapSource subImage = GetSubImage(image, mm);

                // Every cell copies the full texture coordinate and shares the full position list,
                // but only its own indices are drawn, so only its four corners are shifted, each once.
                PointCollection normCoords = new PointCollection(mesh.TextureCoordinates);
                foreach (var i in quads.Distinct())
                    normCoords[i] = move(normCoords[i]);

                MeshGeometry3D imageMesh = new MeshGeometry3D();
                imageMesh.TriangleIndices = quads;
                imageMesh.TextureCoordinates = normCoords;
                imageMesh.Positions = mesh.Positions;

                GeometryModel3D subMesh = new GeometryModel3D();
                subMesh.Geometry = imageMesh;
                subMesh.Material = new DiffuseMaterial(new ImageBrush(subImage) { ViewportUnits = BrushMappingMode.Absolute, Viewport = new Rect(mm.Min.X, mm.Min.Y, mm.Width, mm.Height) });

                yield return subMesh;
            }

        }

        #region Trash

        /// <summary>
        /// One model textured with the whole source, its brush viewport spanning width by height in
        /// absolute units.
        /// </summary>
        public static Visual3D BuildTriangleMeshPlaneSingle(
            int sizeX, int sizeY, double width, double height,
            double tableWidth, double tableHeight, ImageSource source,
            Func<int, int, Point> coordSource)
        {
            MeshGeometry3D imageMesh = BuildTriangleMeshGeometry(sizeX, sizeY, width, height, tableWidth, tableHeight, source, coordSource);
            GeometryModel3D geom = new GeometryModel3D();
            geom.Geometry = imageMesh;
            geom.Material = new DiffuseMaterial(new ImageBrush(source) { ViewportUnits = BrushMappingMode.Absolute, Viewport = new Rect(0, 0, width, height) });

            ModelVisual3D visual = new ModelVisual3D();
            Model3DGroup group = new Model3DGroup();
            group.Children.Add(geom);
            group.Children.Add(new AmbientLight(Colors.White));
            visual.Content = group;
            return visual;
        }
        #endregion

    }
}
