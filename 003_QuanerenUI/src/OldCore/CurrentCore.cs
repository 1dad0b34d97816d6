// The old generation's geometry types that are the current Core's under another name: the old
// Quaneren.Mathematics code uses these (Core is referenced under the alias CurrentCore, so that the
// old Quaneren.Core model here does not meet the current one of the same names).
extern alias CurrentCore;

global using Point2d = CurrentCore::Quaneren.Core.Geometry.Point2d;
global using Line2d = CurrentCore::Quaneren.Core.Geometry.Line2d;
global using Point3d = CurrentCore::Quaneren.Core.Geometry.Point3d;
global using Line3d = CurrentCore::Quaneren.Core.Geometry.Line3d;
global using Point2dConverter = CurrentCore::Quaneren.Core.Geometry.Point2dConverter;

global using Vals = CurrentCore::Quaneren.Mathematics.Vals;
global using MinMax = CurrentCore::Quaneren.Core.Geometry.RectangularBounds;
global using UserData = CurrentCore::Quaneren.Core.UserData;
global using IRectangularBoundsProvider = CurrentCore::Quaneren.Core.Geometry.IRectangularBoundsProvider;
