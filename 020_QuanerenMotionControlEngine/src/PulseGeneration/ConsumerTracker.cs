/*
 * Tracks one consumer's running totals across pulse generation: elapsed time, X/Y displacement,
 * pulse count and heading. The heading is kept within -π to π; for example, assigning 4 stores 4 −
 * 2π ≈ -2.283. Reset zeroes everything.
 */
using System;

namespace Quaneren.MotionControl.Engine.PulseGeneration
{
    internal class ConsumerTracker
    {
        public double TotalConsumerTime { get; set; }

        private double _currentTheta;
        public double CurrentTheta
        {
            get => _currentTheta;
            set
            {
                while (value > Math.PI) value -= 2*Math.PI;
                while (value < -Math.PI) value += 2*Math.PI;
                _currentTheta = value;
            }
        }

        public double TotalXDisplacement { get; set; }
        public double TotalYDisplacement { get; set; }
        public int TotalPulseCount { get; set; }

        public void Reset()
        {
            TotalConsumerTime = 0;
            // Writes the field directly; zero is already in range, so the normalising setter is
            // not needed.
            _currentTheta = 0;
            TotalXDisplacement = 0;
            TotalYDisplacement = 0;
            TotalPulseCount = 0;
        }
    }
}
