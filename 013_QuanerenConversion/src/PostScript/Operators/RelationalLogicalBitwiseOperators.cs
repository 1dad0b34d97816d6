/*
 * Implements the PostScript comparison, boolean and bitwise operators. Each pops its right-hand
 * operand first (objectA) and its left-hand one second (objectB), so results read as B op A. and,
 * or and xor share BitwiseAndBoolCompatibleOperator, which pops two operands and dispatches on
 * whether both are booleans or both are integers. not overrides that Execute to take a single
 * operand.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace Quaneren.Conversion.PostScript.Operators
{
    [BuiltInOperator("eq")]
    [Obfuscation(Exclude = true)]
    public class EqualOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            var objectA = postScriptContext.Pop();
            var objectB = postScriptContext.Pop();
            // Two names compare by their Value, so names built separately with the same text are
            // equal. Other pairs fall back to static object.Equals, which calls objectB's Equals
            // override.
            if (objectA is Models.PostScriptName && objectB is Models.PostScriptName)
            {
                var nameA = (objectA as Models.PostScriptName);
                var nameB = (objectB as Models.PostScriptName);
                postScriptContext.Push(nameB.Value == nameA.Value);
            }
            else
            {
                postScriptContext.Push(new Models.PostScriptBool(Equals(objectB, objectA)));
            }
        }
    }

    [BuiltInOperator("ne")]
    [Obfuscation(Exclude = true)]
    public class NotEqualOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            var objectA = postScriptContext.Pop();
            var objectB = postScriptContext.Pop();
            // Mirrors eq: names compare by Value, and everything else is the negation of
            // object.Equals, so ne is always the opposite of eq for the same operands.
            if (objectA is Models.PostScriptName && objectB is Models.PostScriptName)
            {
                var nameA = (objectA as Models.PostScriptName);
                var nameB = (objectB as Models.PostScriptName);
                postScriptContext.Push(nameB.Value != nameA.Value);
            }
            else
            {
                postScriptContext.Push(new Models.PostScriptBool(!Equals(objectB, objectA)));
            }
        }
    }

    [BuiltInOperator("gt")]
    [Obfuscation(Exclude = true)]
    public class GreaterThanOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            var objectA = postScriptContext.Pop();
            var objectB = postScriptContext.Pop();
            // Relies on comparison operators defined on the operand types; with "2 1 gt", objectB
            // is 2 and objectA is 1, so true is pushed.
            postScriptContext.Push(new Models.PostScriptBool(objectB > objectA));
        }
    }

    [BuiltInOperator("ge")]
    [Obfuscation(Exclude = true)]
    public class GreaterThanOrEqualOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            var objectA = postScriptContext.Pop();
            var objectB = postScriptContext.Pop();
            postScriptContext.Push(new Models.PostScriptBool(objectB >= objectA));
        }
    }

    [BuiltInOperator("lt")]
    [Obfuscation(Exclude = true)]
    public class LessThanOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            var objectA = postScriptContext.Pop();
            var objectB = postScriptContext.Pop();
            // Same operand order as gt: "1 2 lt" compares 1 < 2 and pushes true.
            postScriptContext.Push(new Models.PostScriptBool(objectB < objectA));
        }
    }

    [BuiltInOperator("le")]
    [Obfuscation(Exclude = true)]
    public class LessThanOrEqualOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            var objectA = postScriptContext.Pop();
            var objectB = postScriptContext.Pop();
            postScriptContext.Push(new Models.PostScriptBool(objectB <= objectA));
        }
    }

    [BuiltInOperator("true")]
    [Obfuscation(Exclude = true)]
    public class TrueOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // Each call pushes a new boolean object rather than a shared instance.
            postScriptContext.Push(new Models.PostScriptBool(true));
        }
    }

    [BuiltInOperator("false")]
    [Obfuscation(Exclude = true)]
    public class FalseOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.Push(new Models.PostScriptBool(false));
        }
    }

    [BuiltInOperator("bitshift")]
    [Obfuscation(Exclude = true)]
    public class BitShiftOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // The shift count is on top and the value below, as in "value count bitshift".
            var numShifts = postScriptContext.PopInteger();
            var integer = postScriptContext.PopInteger();

            // Positive counts shift left and negative counts shift right by their magnitude: "1 3
            // bitshift" gives 8 and "8 -2 bitshift" gives 2. A zero count pushes the value back
            // unchanged.
            if (numShifts > 0)
                postScriptContext.Push(new Models.PostScriptInteger(integer << numShifts));
            else if (numShifts < 0)
                postScriptContext.Push(new Models.PostScriptInteger(integer >> Math.Abs(numShifts)));
            else
                postScriptContext.Push(new Models.PostScriptInteger(integer));
        }
    }

    [Obfuscation(Exclude = true)]
    public abstract class BitwiseAndBoolCompatibleOperator : Operator
    {
        /// <summary>
        /// Name used only in the error message when the operand types don't match.
        /// </summary>
        protected abstract string OpName { get; }

        protected abstract void ExecBool(PostScriptContext postScriptContext, Models.PostScriptBool boolA,
            Models.PostScriptBool boolB);

        protected abstract void ExecInt(PostScriptContext postScriptContext, Models.PostScriptInteger integerA,
            Models.PostScriptInteger integerB);

        public override void Execute(PostScriptContext postScriptContext)
        {
            // Booleans are tried before integers; a mixed pair, such as a boolean with an integer,
            // matches neither and throws.
            var objectA = postScriptContext.Pop();
            var objectB = postScriptContext.Pop();

            var boolB = objectB as Models.PostScriptBool;
            var boolA = objectA as Models.PostScriptBool;
            if (boolB != null && boolA != null)
            {
                // The deeper operand objectB is passed as the first argument, so in the overrides
                // the parameter named boolA or integerA holds the left-hand operand.
                ExecBool(postScriptContext, boolB, boolA);
                return;
            }

            var integerB = objectB as Models.PostScriptInteger;
            var integerA = objectA as Models.PostScriptInteger;
            if (integerB != null && integerA != null)
            {
                ExecInt(postScriptContext, integerB, integerA);
                return;
            }

            throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Operator \"{0}\" not defined for objects {1} and {2}",
                OpName, objectB, objectA));
        }
    }

    [BuiltInOperator("not")]
    [Obfuscation(Exclude = true)]
    public class NotOperator : BitwiseAndBoolCompatibleOperator
    {
        protected override string OpName
        {
            get { return "not"; }
        }

        /// <summary>
        /// Overrides the two-operand Execute to pop a single operand, and passes null as the second
        /// argument, which neither of its Exec methods reads.
        /// </summary>
        public override void Execute(PostScriptContext postScriptContext)
        {
            var objectA = postScriptContext.Pop();

            var boolA = objectA as Models.PostScriptBool;
            if (boolA != null)
            {
                ExecBool(postScriptContext, boolA, null);
                return;
            }

            var integerA = objectA as Models.PostScriptInteger;
            if (integerA != null)
            {
                ExecInt(postScriptContext, integerA, null);
                return;
            }

            throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Operator \"{0}\" not defined for object {1}",
                OpName, objectA));
        }

        protected override void ExecInt(PostScriptContext postScriptContext, Models.PostScriptInteger integerA,
            Models.PostScriptInteger integerB)
        {
            // Bitwise complement of the integer, so 5 becomes -6 and 0 becomes -1.
            postScriptContext.Push(new Models.PostScriptInteger(~integerA.Value));
        }

        protected override void ExecBool(PostScriptContext postScriptContext, Models.PostScriptBool boolA,
            Models.PostScriptBool boolB)
        {
            postScriptContext.Push(new Models.PostScriptBool(!boolA.Value));
        }
    }

    [BuiltInOperator("and")]
    [Obfuscation(Exclude = true)]
    public class AndOperator : BitwiseAndBoolCompatibleOperator
    {
        protected override string OpName
        {
            get { return "and"; }
        }

        protected override void ExecInt(PostScriptContext postScriptContext, Models.PostScriptInteger integerA,
            Models.PostScriptInteger integerB)
        {
            // Bitwise on integers, for example 12 and 10 gives 8.
            postScriptContext.Push(new Models.PostScriptInteger(integerA.Value & integerB.Value));
        }

        protected override void ExecBool(PostScriptContext postScriptContext, Models.PostScriptBool boolA,
            Models.PostScriptBool boolB)
        {
            postScriptContext.Push(new Models.PostScriptBool(boolA.Value && boolB.Value));
        }
    }

    [BuiltInOperator("or")]
    [Obfuscation(Exclude = true)]
    public class OrOperator : BitwiseAndBoolCompatibleOperator
    {
        protected override string OpName
        {
            get { return "or"; }
        }

        protected override void ExecInt(PostScriptContext postScriptContext, Models.PostScriptInteger integerA,
            Models.PostScriptInteger integerB)
        {
            // Bitwise on integers, for example 12 or 10 gives 14.
            postScriptContext.Push(new Models.PostScriptInteger(integerA.Value | integerB.Value));
        }

        protected override void ExecBool(PostScriptContext postScriptContext, Models.PostScriptBool boolA,
            Models.PostScriptBool boolB)
        {
            postScriptContext.Push(new Models.PostScriptBool(boolA.Value || boolB.Value));
        }
    }

    [BuiltInOperator("xor")]
    [Obfuscation(Exclude = true)]
    public class ExclusiveOrOperator : BitwiseAndBoolCompatibleOperator
    {
        protected override string OpName
        {
            get { return "xor"; }
        }

        protected override void ExecInt(PostScriptContext postScriptContext, Models.PostScriptInteger integerA,
            Models.PostScriptInteger integerB)
        {
            // 12 xor 10 gives 6; on booleans the result is true only when exactly one operand is
            // true.
            postScriptContext.Push(new Models.PostScriptInteger(integerA.Value ^ integerB.Value));
        }

        protected override void ExecBool(PostScriptContext postScriptContext, Models.PostScriptBool boolA,
            Models.PostScriptBool boolB)
        {
            postScriptContext.Push(new Models.PostScriptBool(boolA.Value ^ boolB.Value));
        }
    }
}
