using System;

namespace Quaneren.MotionControl.Engine.Utilities
{
    public static class MathConstants
    {
        public const double HALF_PI = Math.PI / 2;
    }
}
