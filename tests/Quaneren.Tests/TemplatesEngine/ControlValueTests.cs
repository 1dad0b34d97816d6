using System;
using System.Threading;
using System.Threading.Tasks;
using Quaneren.Core;
using Templates.Engine;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Extenders;
using Templates.Engine.Exceptions;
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
            variables.SetVariableByNameInsensitive("width", variables[0].With(expression: "6.5", usesMeasured: false));
            variables.EvaluateVariables();
            var measuredLengths = new MeasuredLengthManager(variables);

            Assert.Equal(6.5, measuredLengths.GetControlValue(_patternA, MakeExtender("Width")), 9);
            Assert.Equal(2.0, measuredLengths.GetControlValue(_patternA, MakeExtender("", 2)), 9);
        }

        [Fact]
        public void AMeasuredLengthReachesOtherPatternsOnlyOncePublished()
        {
            var variables = MakeVariables();
            var measuredLengths = new MeasuredLengthManager(variables);
            measuredLengths.TryAdd(_patternA, _seamId, 3.5, PermissionLevel.Internal);

            Assert.Equal(7.0, measuredLengths.GetVariableValue(_patternA, "Hem", variables));
            Assert.Null(measuredLengths.GetVariableValue(_patternB, "Hem", variables));

            var waiting = Task.Run(() => measuredLengths.GetControlValue(_patternB, MakeExtender("Hem")));
            Thread.Sleep(100);
            Assert.False(waiting.IsCompleted);

            measuredLengths.TryUpdateWithNoEntity(_patternA, _seamId, PermissionLevel.Public);

            Assert.True(waiting.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(0.0, waiting.Result, 9);
        }

        [Fact]
        public void APatternCannotUseALengthItHasNotMeasuredYet()
        {
            var measuredLengths = new MeasuredLengthManager(MakeVariables());
            measuredLengths.TryAdd(_patternA, _seamId, null, PermissionLevel.Internal);

            Assert.Throws<TemplatesEngineException>(() => measuredLengths.GetControlValue(_patternA, MakeExtender("Seam")));
        }
    }
}
