/*
 * Exercises the template engine's formula interpreter and variable collections. The Evaluate
 * helper asks for a length result named Result in inches from the given variables. Theories trace
 * precedence, functions, comparisons and casts through it. Facts evaluate global variables after
 * basic data, rename an evaluated variable, and check the errors for unknown names, division by
 * zero and variables defined through each other, plus the validity check.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core;
using Templates.Engine.Exceptions;
using Templates.Engine.Variables;
using Templates.Engine.Variables.Expressions;
using Xunit;
using ValueType = Templates.Engine.Variables.ValueType;

namespace Quaneren.Tests.TemplatesEngine
{
    public class FormulaTests
    {
        private static double Evaluate(string formula, params Variable[] variables)
        {
            // Each call passes a new empty results dictionary, so no earlier evaluation feeds the
            // next.
            return FormulaInterpreter.Evaluate("Result", formula, LengthUnits.Inches, ValueType.Length,
                new VariableCollection(variables), new Dictionary<string, EvaluationResult>()).Value;
        }

        /// <summary>
        /// Traces: 10-4-3 is (10-4)-3 = 3; 2^3*2 is 8*2 = 16; (2&gt;1)&amp;(3!=3) is true and
        /// false, giving 0; (ft)2 is 2 feet, 24 in an inches result.
        /// </summary>
        [Theory]
        [InlineData("2+3*4", 14)]
        [InlineData("(2+3)*4", 20)]
        [InlineData("10-4-3", 3)]
        [InlineData("2^3*2", 16)]
        [InlineData("-3+5", 2)]
        [InlineData("7%4", 3)]
        [InlineData("sqrt(16)+sqr(3)", 13)]
        [InlineData("cosd(60)*4", 2)]
        [InlineData("iangd(6)", 120)]
        [InlineData("5>3?10:20", 10)]
        [InlineData("5<=3?10:20", 20)]
        [InlineData("(2>1)&(3!=3)", 0)]
        [InlineData("(ft)2", 24)]
        public void FormulasFollowOperatorPrecedenceFunctionsAndCasts(string formula, double expected)
        {
            Assert.Equal(expected, Evaluate(formula), 9);
        }

        /// <summary>
        /// With Width at 3: -Width*2 = -6; -(2+3)+4 = -1; (ft)sqrt(4)+1 casts only the 2 to 24
        /// inches, then adds 1 for 25.
        /// </summary>
        [Theory]
        [InlineData("-Width*2", -6)]
        [InlineData("-(2+3)+4", -1)]
        [InlineData("2*-sqrt(16)", -8)]
        [InlineData("(ft)sqrt(4)+1", 25)]
        public void SignsAndCastsApplyToTheVariableGroupOrFunctionTheyPrecede(string formula, double expected)
        {
            Assert.Equal(expected, Evaluate(formula, new Variable("Width", "3", false, ValueType.Length, LengthUnits.Inches)), 9);
        }

        [Fact]
        public void GlobalVariablesAreEvaluatedFromBasicDataInTheirOwnUnits()
        {
            var basicData = new VariableCollection { new Variable("Width", "254", false, ValueType.Length, LengthUnits.Millimeters) };
            var globals = new VariableCollection
            {
                new Variable("Half", "Width/2", false, ValueType.Length, LengthUnits.Millimeters),
                new Variable("Corner", "Half>100?Half:0", false, ValueType.Length, LengthUnits.Millimeters)
            };

            basicData.EvaluateVariables();
            // Globals take the evaluated basic data, so the basic data must be evaluated first.
            globals.EvaluateVariables(basicData.GetEvaluatedResults());

            // Lengths are held in inches: 254 mm is 10 in, half of it 5 in.
            Assert.Equal(10.0, basicData[0].NativeValue, 9);
            Assert.Equal(5.0, globals.GetVariableValueByName("Half"), 9);
            // Half is 127 in its own millimetres, so 127>100 picks Half, held as 5 in.
            Assert.Equal(5.0, globals.GetVariableValueByName("Corner"), 9);
        }

        [Fact]
        public void ARenamedFormulaVariableKeepsItsEvaluatedValue()
        {
            var half = new Variable("Half", "Width/2", 5.0, null, ValueType.Length, LengthUnits.Inches, false);

            // No Width exists here, so the kept 5.0 comes from the original, not from evaluating
            // again.
            var renamed = half.With(name: "Middle");

            Assert.True(renamed.HasValue);
            Assert.Equal("Width/2", renamed.Expression);
            Assert.Equal(5.0, renamed.NativeValue, 9);
        }

        [Fact]
        public void AnUnknownVariableIsAnEngineError()
        {
            // Only Height is given, so Width cannot be resolved.
            Assert.Throws<TemplatesEngineException>(() => Evaluate("Width*2", new Variable("Height", "1", false, ValueType.Length, LengthUnits.Inches)));
        }

        [Fact]
        public void DivisionByZeroIsRejected()
        {
            // 2-2 is zero, so the quotient is not finite.
            Assert.Throws<NotFiniteNumberException>(() => Evaluate("1/(2-2)"));
        }

        [Fact]
        public void VariablesDefinedThroughEachOtherAreRejected()
        {
            var variables = new VariableCollection
            {
                new Variable("A", "B+1", false, ValueType.Length, LengthUnits.Inches),
                new Variable("B", "A+1", false, ValueType.Length, LengthUnits.Inches)
            };

            // A needs B and B needs A, so neither can be evaluated.
            Assert.Throws<RecursiveDefinitionException>(() => variables.EvaluateVariables());
        }

        [Fact]
        public void ExpressionCheckFindsUnknownAndCircularVariables()
        {
            var variables = new VariableCollection
            {
                new Variable("A", "B+1", false, ValueType.Length, LengthUnits.Inches),
                new Variable("B", "2", false, ValueType.Length, LengthUnits.Inches)
            };

            Assert.Equal(ExpressionValidityResultType.VariableNotFound,
                FormulaInterpreter.CheckExpressionValidity("C*2", "D", ValueType.Length, variables, out _).Type);
            // A already depends on B, so giving B the expression A*2 closes a loop.
            Assert.Equal(ExpressionValidityResultType.CircularReference,
                FormulaInterpreter.CheckExpressionValidity("A*2", "B", ValueType.Length, variables, out _).Type);
        }
    }
}
