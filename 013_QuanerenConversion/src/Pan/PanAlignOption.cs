/*
 * Holds a panel alignment setting: a target name, an angle kept in radians (ToString shows it
 * through ToDegrees), and the panel names.
 */
using System.Collections.Generic;
using Quaneren.Core.Mathematics;

namespace Quaneren.Conversion.Pan {
    public struct PanAlignOption {
        public string _alignTo;
        public double _angle;
        public List<string> _panels;

        public PanAlignOption(string alignTo, double angle, List<string> panels) {
            _alignTo = alignTo;
            _angle = angle;
            _panels = panels;
        }

        public override string ToString() {
            return $"Align angle: {_angle.ToDegrees()} align to {_alignTo}. {_panels.Count} panels";
        }
    }
}
