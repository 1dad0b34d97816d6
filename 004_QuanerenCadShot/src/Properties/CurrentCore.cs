// The old generation's geometry types that are the current Core's under another name (see
// 003_QuanerenUI/src/OldCore/CurrentCore.cs); Core is referenced under the alias CurrentCore.
extern alias CurrentCore;

global using Point2d = CurrentCore::Quaneren.Core.Geometry.Point2d;
global using Line2d = CurrentCore::Quaneren.Core.Geometry.Line2d;
global using MinMax = CurrentCore::Quaneren.Core.Geometry.RectangularBounds;
