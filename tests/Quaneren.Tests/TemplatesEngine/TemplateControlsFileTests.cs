/*
 * Builds a ControlCollection with one control of each family: an extender and an angle constraint
 * among the two-point controls, a radius adjuster, an expander, an array modifier and no
 * enhancers. It writes the collection through Operations into a memory stream, reads it back, and
 * compares key fields to show each kind survives with its concrete type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Quaneren.Core.Serialization;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Controls.Constraints;
using Templates.Engine.Controls.Enhancers;
using Templates.Engine.Controls.Expanders;
using Templates.Engine.Controls.Extenders;
using Templates.Engine.Controls.Modifiers;
using Xunit;

namespace Quaneren.Tests.TemplatesEngine
{
    public class TemplateControlsFileTests
    {
        [Fact]
        public void ControlsOfEveryKindComeBackFromTheTemplateFile()
        {
            // Three point ids are shared across the controls, so the checks can tell which id
            // landed in which field.
            Guid a = Guid.NewGuid(), b = Guid.NewGuid(), c = Guid.NewGuid();
            var controls = new ControlCollection(
                new TwoPointControlCollection
                {
                    new Extender(a, b, ControlPositionerType.Vertical, ControlDirection.Down, "Height", 3, 0.5),
                    new AngleConstraint(b, a, c, "Corner", 90)
                },
                new List<Adjuster> { new RadiusAdjuster(c, AdjusterPlacement.Secondary, "Round", 2) },
                new List<Expander> { new Expander(0.25f, ControlDirection.Left, "Grow", 1) },
                new List<Enhancer>(),
                new List<Modifier> { new ArrayModifier(a, 0.5, "Rows", 2, "", 3, "Gap", 1, "", 1) });

            ControlCollection read;
            using (var stream = new MemoryStream())
            {
                Operations.Write(controls, stream);
                // Rewinds so Read starts at the beginning of what Write produced.
                stream.Position = 0;
                read = Operations.Read<ControlCollection>(stream);
            }

            var extender = Assert.IsType<Extender>(read.TwoPointControls[0]);
            Assert.Equal((a, b, "Height", 3.0, 0.5, ControlDirection.Down), (extender.StartPointId, extender.EndPointId, extender.VariableName, extender.Value, extender.Offset, extender.Direction));
            var angle = Assert.IsType<AngleConstraint>(read.TwoPointControls[1]);
            // The constraint was built with b, a, c; the adjacent points read back are a and c.
            Assert.Equal((a, c, "Corner"), (angle.AdjacentPoint1, angle.AdjacentPoint2, angle.VariableName));
            var radius = Assert.IsType<RadiusAdjuster>(Assert.Single(read.Adjusters));
            Assert.Equal((c, AdjusterPlacement.Secondary, 2.0), (radius.ElementId, radius.Placement, radius.Value));
            Assert.Equal(ControlDirection.Left, Assert.Single(read.Expanders).Direction);
            var array = Assert.IsType<ArrayModifier>(Assert.Single(read.Modifiers));
            Assert.Equal(("Rows", 3.0, "Gap", 0.5), (array.RowsVariableName, array.ColumnsValue, array.XSpacingVariableName, array.Angle));
            // Gap is the modifier's spacing variable, so the collection read back reports it as in
            // use.
            Assert.True(read.AnyControlsUseVariable("Gap"));
        }
    }
}
