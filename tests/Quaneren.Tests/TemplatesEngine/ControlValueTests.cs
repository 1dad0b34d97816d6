/*
 * Tests MeasuredLengthManager and template extenders on a small VariableCollection: Width is a
 * plain length, Seam is a measured length keyed by a GUID, and Hem is an expression on Seam.
 * Control values must follow changed variables or fall back to the extender's own value. Extenders
 * added in the editor must stretch a rectangle when variables are applied. A measured length must
 * stay private to its pattern until published, with other patterns' reads blocking until then. A
 * length not yet measured must throw.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Extenders;
using Templates.Engine.Exceptions;
using Templates.Engine.Settings;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;
using Xunit;
using ValueType = Templates.Engine.Variables.ValueType;

namespace Quaneren.Tests.TemplatesEngine
{
    public class ControlValueTests
    {
        private readonly Guid _seamId = Guid.NewGuid();
        private readonly Guid _patternA = Guid.NewGuid();
        private readonly Guid _patternB = Guid.NewGuid();

        private VariableCollection MakeVariables()
        {
            var variables = new VariableCollection
            {
                new Variable("Width", "4", false, ValueType.Length, LengthUnits.Inches),
                new Variable("Seam", _seamId.ToString(), true, ValueType.Measured, LengthUnits.Inches),
                new Variable("Hem", "Seam*2", true, ValueType.Length, LengthUnits.Inches)
            };
            variables.EvaluateVariables();
            return variables;
        }

        private static Extender MakeExtender(string variableName, double value = 0)
        {
            return new Extender(Guid.NewGuid(), Guid.NewGuid(), ControlPositionerType.Horizontal, ControlDirection.Right, variableName, value);
        }

        [Fact]
        public void ControlsTakeTheValuesOfTheirChangedVariables()
        {
            var variables = MakeVariables();
            // The lower-case name still finds Width; With replaces its expression, and the
            // collection is evaluated again so 6.5 takes effect before the manager is built.
            variables.SetVariableByNameInsensitive("width", variables[0].With(expression: "6.5", usesMeasured: false));
            variables.EvaluateVariables();
            var measuredLengths = new MeasuredLengthManager(variables);

            Assert.Equal(6.5, measuredLengths.GetControlValue(_patternA, MakeExtender("Width")), 9);
            // With an empty variable name, the control uses the value given to the extender, here
            // 2.
            Assert.Equal(2.0, measuredLengths.GetControlValue(_patternA, MakeExtender("", 2)), 9);
        }

        [Fact]
        public void ExtendersCreatedInTheEditorStretchTheirPatternWhenVariablesAreApplied()
        {
            var rectangle = new Pattern(new Entity[] { new PolyEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers,
                new[] { new Point2d(0, 0), new Point2d(4, 0), new Point2d(4, 2), new Point2d(0, 2), new Point2d(0, 0) }) },
                PerimeterType.Derived, Point2d.Zero, 0, "Piece");
            var pattern = new TemplatePattern(rectangle, new TemplateSettings(true));
            // The corners, about the pattern's centre.
            TemplatePoint At(double x, double y) => pattern.TemplatePoints.Values.Single(p => p.Point == new Point2d(x, y));

            // Width extenders along the bottom and top edges, each added to a copy of the pattern
            // as TemplatesEditor.FinishControlCreation adds the control its creation tool made.
            foreach (var (start, end) in new[] { (At(-2, -1), At(2, -1)), (At(-2, 1), At(2, 1)) })
            {
                var extender = new Extender(start.Id, end.Id, ControlPositionerType.Horizontal,
                    EngineUtilities.GetControlDirection(start, end, ControlPositionerType.Horizontal), "Width", 4, 0, true);
                // Each control goes onto a fresh clone, so every pass works on a new pattern
                // object.
                pattern = pattern.CloneTemplatePattern();
                pattern.AddControl(extender, addToPattern: true);
            }
            var variables = new VariableCollection { new Variable("Width", "6.5", false, ValueType.Length, LengthUnits.Inches) };
            variables.EvaluateVariables();

            // Applied to a copy, as the editor's Template.ApplyVariables applies them.
            var applied = pattern.CloneTemplatePattern().ApplyVariables(variables, new EngineSettings(true, true, true), new MeasuredLengthManager(variables), new ToolMap());

            // Width 4 becomes 6.5 while height stays 2, so both extenders stretched only
            // horizontally.
            Assert.Equal(6.5, applied.GetBounds().Width, 9);
            Assert.Equal(2.0, applied.GetBounds().Height, 9);
        }

        [Fact]
        public void AMeasuredLengthReachesOtherPatternsOnlyOncePublished()
        {
            var variables = MakeVariables();
            var measuredLengths = new MeasuredLengthManager(variables);
            measuredLengths.TryAdd(_patternA, _seamId, 3.5, PermissionLevel.Internal);

            // Pattern A sees its own Seam of 3.5, so Hem = Seam*2 = 7.0; pattern B gets null while
            // the length is internal.
            Assert.Equal(7.0, measuredLengths.GetVariableValue(_patternA, "Hem", variables));
            Assert.Null(measuredLengths.GetVariableValue(_patternB, "Hem", variables));

            // Reading Hem for pattern B on another task blocks; 100 ms later it must still be
            // waiting.
            var waiting = Task.Run(() => measuredLengths.GetControlValue(_patternB, MakeExtender("Hem")));
            Thread.Sleep(100);
            Assert.False(waiting.IsCompleted);

            // Publishing without an entity makes the length public; the blocked read then
            // completes, with 0.0 as its value.
            measuredLengths.TryUpdateWithNoEntity(_patternA, _seamId, PermissionLevel.Public);

            Assert.True(waiting.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(0.0, waiting.Result, 9);
        }

        [Fact]
        public void APatternCannotUseALengthItHasNotMeasuredYet()
        {
            var measuredLengths = new MeasuredLengthManager(MakeVariables());
            // A null length is registered, so pattern A knows Seam but has no number for it yet.
            measuredLengths.TryAdd(_patternA, _seamId, null, PermissionLevel.Internal);

            Assert.Throws<TemplatesEngineException>(() => measuredLengths.GetControlValue(_patternA, MakeExtender("Seam")));
        }
    }
}
