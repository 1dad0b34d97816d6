/*
 * Carries out reverse Polish formula operations on a stack of UnitValues. Each operation pops its
 * operands through Unary or Binary, applies a function to their Values, and pushes the result
 * tagged with the units of the first operand. Plain doubles pushed onto the stack take the units
 * given at construction. Operands must be pushed in formula order, so the second operand is on top
 * when an operation runs.
 */
using System;
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Mathematics;
using Templates.Engine.Utilities;

namespace Templates.Engine.Variables.Expressions
{
    /// <summary>
    /// The operand stack of the reverse Polish formula evaluator. Every operation pops its operands
    /// and pushes its result; comparisons and logic give 1 for true and 0 for false. Angles are in
    /// radians except for the functions whose names end in D, which use degrees.
    /// </summary>
    internal class RpnStack
    {
        private readonly Stack<UnitValue> _stack = new Stack<UnitValue>();
        private readonly LengthUnits _units;

        /// <summary>
        /// Plain numbers pushed on the stack are taken to be in the formula's units.
        /// </summary>
        public RpnStack(LengthUnits units)
        {
            _units = units;
        }

        public int Count => _stack.Count;

        public void Push(double value)
        {
            _stack.Push(new UnitValue(value, _units));
        }

        public void Push(UnitValue value)
        {
            _stack.Push(value);
        }

        /// <summary>
        /// Popping an empty Stack&lt;T&gt; throws InvalidOperationException, so an operation with
        /// too few operands fails here.
        /// </summary>
        public UnitValue Pop()
        {
            return _stack.Pop();
        }

        #region Arithmetic

        public void Add() => Binary((a, b) => a + b);

        public void Subtract() => Binary((a, b) => a - b);

        public void Multiply() => Binary((a, b) => a * b);

        public void Divide() => Binary((a, b) => a / b);

        /// <summary>
        /// Uses the C# remainder on doubles, whose sign follows the dividend: -7 % 3 gives -1.
        /// </summary>
        public void Modulo() => Binary((a, b) => a % b);

        /// <summary>
        /// The deeper operand is the base: push 2, push 3, Pow gives 8.
        /// </summary>
        public void Pow() => Binary(Math.Pow);

        public void Abs() => Unary(Math.Abs);

        public void Sqr() => Unary(a => a * a);

        public void Sqrt() => Unary(Math.Sqrt);

        /// <summary>
        /// Since the operands are doubles, 1 / 0 gives positive infinity instead of throwing.
        /// </summary>
        public void Invert() => Unary(a => 1 / a);

        /// <summary>
        /// Ln is the natural logarithm, while Log is base 10: Log of 100 gives 2.
        /// </summary>
        public void Ln() => Unary(Math.Log);

        public void Log() => Unary(Math.Log10);

        public void Fact() => Unary(EngineUtilities.Factorial);

        /// <summary>
        /// Interior angle of a regular polygon with the popped number of sides.
        /// </summary>
        public void Iang(bool degrees) => Unary(sides => EngineUtilities.InternalAngle(sides, degrees));

        public void RadiusFromArea() => Unary(area => Math.Sqrt(area / Math.PI));

        public void RadiusFromCircumference() => Unary(circumference => circumference / (2 * Math.PI));

        #endregion Arithmetic

        #region Trigonometry

        public void Sin() => Unary(Math.Sin);

        public void Cos() => Unary(Math.Cos);

        public void Tan() => Unary(Math.Tan);

        /// <summary>
        /// The D variants convert the input from degrees before applying the function: SinD of 30
        /// gives 0.5.
        /// </summary>
        public void SinD() => Unary(a => Math.Sin(a.ToRadians()));

        public void CosD() => Unary(a => Math.Cos(a.ToRadians()));

        public void TanD() => Unary(a => Math.Tan(a.ToRadians()));

        public void Asin() => Unary(Math.Asin);

        public void Acos() => Unary(Math.Acos);

        public void Atan() => Unary(Math.Atan);

        /// <summary>
        /// The inverse D variants convert the result to degrees instead: AsinD of 1 gives 90.
        /// </summary>
        public void AsinD() => Unary(a => Math.Asin(a).ToDegrees());

        public void AcosD() => Unary(a => Math.Acos(a).ToDegrees());

        public void AtanD() => Unary(a => Math.Atan(a).ToDegrees());

        public void Sinh() => Unary(Math.Sinh);

        public void Cosh() => Unary(Math.Cosh);

        public void Tanh() => Unary(Math.Tanh);

        public void SinhD() => Unary(a => Math.Sinh(a.ToRadians()));

        public void CoshD() => Unary(a => Math.Cosh(a.ToRadians()));

        public void TanhD() => Unary(a => Math.Tanh(a.ToRadians()));

        #endregion Trigonometry

        #region Comparison and logic

        public void GreaterThan() => Binary((a, b) => Truth(a > b));

        public void LessThan() => Binary((a, b) => Truth(a < b));

        public void GreaterThanOrEqual() => Binary((a, b) => Truth(a >= b));

        public void LessThanOrEqual() => Binary((a, b) => Truth(a <= b));

        /// <summary>
        /// Equality allows any difference below Constants.TinyTolerance, while the ordering
        /// comparisons above compare exactly.
        /// </summary>
        public void Equal() => Binary((a, b) => Truth(Math.Abs(a - b) < Constants.TinyTolerance));

        public void NotEqual() => Binary((a, b) => Truth(Math.Abs(a - b) >= Constants.TinyTolerance));

        /// <summary>
        /// Both operands are already popped, so there is no short-circuiting. Any nonzero value
        /// counts as true.
        /// </summary>
        public void And() => Binary((a, b) => Truth(IsTrue(a) && IsTrue(b)));

        public void Or() => Binary((a, b) => Truth(IsTrue(a) || IsTrue(b)));

        public void Not() => Unary(a => Truth(!IsTrue(a)));

        /// <summary>
        /// condition ? whenTrue : whenFalse, with the three operands pushed in that order.
        /// </summary>
        public void Condition()
        {
            // Operands come off in the reverse of the order they were pushed.
            var whenFalse = Pop();
            var whenTrue = Pop();
            var condition = Pop();
            // The result keeps the chosen operand's own units, not those of the condition.
            Push(IsTrue(condition.Value) ? whenTrue : whenFalse);
        }

        #endregion Comparison and logic

        /// <summary>
        /// Values of magnitude zero or double.Epsilon count as false, and so does NaN, because any
        /// comparison with NaN is false.
        /// </summary>
        private static bool IsTrue(double value) => Math.Abs(value) > double.Epsilon;

        private static double Truth(bool value) => value ? 1 : 0;

        private void Unary(Func<double, double> operation)
        {
            var a = Pop();
            Push(new UnitValue(operation(a.Value), a.OriginalUnits));
        }

        private void Binary(Func<double, double, double> operation)
        {
            // The right operand is popped first because it was pushed last: push 5, push 2,
            // Subtract gives 3, in the units of the 5.
            var b = Pop();
            var a = Pop();
            Push(new UnitValue(operation(a.Value, b.Value), a.OriginalUnits));
        }
    }
}
