using System;

namespace Quaneren.Mathematics
{
    /// <summary>Curvature as a fraction: Num / Denom is the curvature and Denom / Num the radius.</summary>
    [Serializable]
    public struct RoCValue
    {
        public double Num;
        public double Denom;

        public RoCValue(double num, double denom)
        {
            Num = num;
            Denom = denom;
        }

        public double Curvature
        {
            get { return Num / Denom; }
        }

        public double RadiusOfCurvature
        {
            get { return Denom / Num; }
        }
    }
}
