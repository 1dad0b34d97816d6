/*
 * Arithmetic, math and random-number operators for the PostScript interpreter, each registered
 * under its PostScript name through BuiltInOperator and run through Execute with the shared
 * context. Each Execute pops its operands from the context's operand stack, top first, so the
 * right-hand operand comes off before the left one. Every operator except srand then pushes one
 * result. Seventeen of the operators read doubles and wrap the result with
 * PostScriptNumber.FromValue; idiv and mod pop integers, and rand and rrand push ints directly.
 * rand, srand and rrand share static generator state held in SeededRandOperator, so a seed set by
 * any context affects every context in the process.
 */
using System;
using Quaneren.Conversion.PostScript.Models;

namespace Quaneren.Conversion.PostScript.Operators
{
    #region IntegerDivisionOperator

    [BuiltInOperator( "idiv" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class IntegerDivisionOperator : Operator
    {
        /// <summary>
        /// The divisor is on top and is popped first: for 7 2 idiv, num2 is 2 and num1 is 7, giving
        /// 3. A zero divisor makes C# integer division throw DivideByZeroException.
        /// </summary>
        public override void Execute( PostScriptContext postScriptContext )
        {
            int num2 = postScriptContext.PopInteger();
            int num1 = postScriptContext.PopInteger();
            // Integer division truncates toward zero: -7 idiv
            // 2 gives -3, not -4.
            postScriptContext.Push( num1 / num2 );
        }
    }

    #endregion IntegerDivisionOperator

    #region DoubleDivisionInteger

    [BuiltInOperator( "div" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class DoubleDivisionInteger : Operator
    {
        /// <summary>
        /// Both operands are read as doubles, so the quotient is never truncated: 7 2 div gives 3.5
        /// even for integer operands. A zero divisor yields infinity or NaN under IEEE rules
        /// instead of throwing.
        /// </summary>
        public override void Execute( PostScriptContext postScriptContext )
        {
            double num2 = postScriptContext.PopDouble();
            double num1 = postScriptContext.PopDouble();
            postScriptContext.Push( PostScriptNumber.FromValue( ( num1 / num2 ) ) );
        }
    }

    #endregion //DoubleDivisionInteger

    #region AddOperator

    [BuiltInOperator( "add" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class AddOperator : Operator
    {
        /// <summary>
        /// Operands are added as doubles whatever their PostScript type, so 2 3 add hands 5.0 to
        /// FromValue, which decides the resulting number type.
        /// </summary>
        public override void Execute( PostScriptContext postScriptContext )
        {
            double num2 = postScriptContext.PopDouble();
            double num1 = postScriptContext.PopDouble();
            postScriptContext.Push( PostScriptNumber.FromValue( ( num1 + num2 ) ) );
        }
    }

    #endregion //AddOperator

    #region SubtractOperator

    [BuiltInOperator( "sub" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class SubtractOperator : Operator
    {
        /// <summary>
        /// num1 is the deeper operand, so 10 3 sub computes 10 - 3 = 7; swapping the two pops would
        /// negate every result.
        /// </summary>
        public override void Execute( PostScriptContext postScriptContext )
        {
            double num2 = postScriptContext.PopDouble();
            double num1 = postScriptContext.PopDouble();
            postScriptContext.Push( PostScriptNumber.FromValue( ( num1 - num2 ) ) );
        }
    }

    #endregion SubtractOperator

    #region MultiplyOperator

    [BuiltInOperator( "mul" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class MultiplyOperator : Operator
    {
        /// <summary>
        /// The product is formed as a double, so 100000 100000 mul gives 1e10 to FromValue without
        /// int overflow.
        /// </summary>
        public override void Execute( PostScriptContext postScriptContext )
        {
            double num2 = postScriptContext.PopDouble();
            double num1 = postScriptContext.PopDouble();
            postScriptContext.Push( PostScriptNumber.FromValue( ( num1 * num2 ) ) );
        }
    }

    #endregion //MultiplyOperator

    #region ModulusOperator

    [BuiltInOperator( "mod" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class ModulusOperator : Operator
    {
        /// <summary>
        /// C#'s % takes the sign of the dividend: -7 3 mod gives -1 and 7 -3 mod gives 1. A zero
        /// divisor throws DivideByZeroException.
        /// </summary>
        public override void Execute( PostScriptContext postScriptContext )
        {
            int num2 = postScriptContext.PopInteger();
            int num1 = postScriptContext.PopInteger();
            postScriptContext.Push( PostScriptNumber.FromValue( ( num1 % num2 ) ) );
        }
    }

    #endregion //ModulusOperator

    #region AbsoluteValueOperator

    [BuiltInOperator( "abs" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class AbsoluteValueOperator : Operator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            double num = postScriptContext.PopDouble();
            postScriptContext.Push( PostScriptNumber.FromValue( Math.Abs( num ) ) );
        }
    }

    #endregion //AbsoluteValueOperator

    #region NegationOperator

    [BuiltInOperator( "neg" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class NegationOperator : Operator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            double num = postScriptContext.PopDouble();
            postScriptContext.Push( PostScriptNumber.FromValue( -num ) );
        }
    }

    #endregion //NegationOperator

    #region CeilingOperator

    [BuiltInOperator( "ceiling" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class CeilingOperator : Operator
    {
        /// <summary>
        /// Math.Ceiling moves toward positive infinity: 2.1 gives 3 and -2.1 gives -2.
        /// </summary>
        public override void Execute( PostScriptContext postScriptContext )
        {
            double num = postScriptContext.PopDouble();
            postScriptContext.Push( PostScriptNumber.FromValue( Math.Ceiling( num ) ) );
        }
    }

    #endregion //CeilingOperator

    #region FloorOperator

    [BuiltInOperator( "floor" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class FloorOperator : Operator
    {
        /// <summary>
        /// Math.Floor moves toward negative infinity: 2.9 gives 2 and -2.1 gives -3.
        /// </summary>
        public override void Execute( PostScriptContext postScriptContext )
        {
            double num = postScriptContext.PopDouble();
            postScriptContext.Push( PostScriptNumber.FromValue( Math.Floor( num ) ) );
        }
    }

    #endregion FloorOperator

    #region RoundOperator

    [BuiltInOperator( "round" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class RoundOperator : Operator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            double num = postScriptContext.PopDouble();
            // Halves round upward, so 2.5 gives 3 and -2.5 gives -2.
            postScriptContext.Push( PostScriptNumber.FromValue( Math.Floor( num + 0.5 ) ) );
        }
    }

    #endregion RoundOperator

    #region TruncateOperator

    [BuiltInOperator( "truncate" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class TruncateOperator : Operator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            double val = postScriptContext.PopDouble();
            // Positive values are floored and all others go through Math.Ceiling, which drops the
            // fraction toward zero: 2.7 gives 2, -2.7 gives -2, and 0 stays 0.
            if ( val > 0.0 )
            {
                postScriptContext.Push( PostScriptNumber.FromValue( Math.Floor( val ) ) );
            }
            else
            {
                postScriptContext.Push( PostScriptNumber.FromValue( Math.Ceiling( val ) ) );
            }
        }
    }

    #endregion //TruncateOperator

    #region ArcTangentOperator

    [BuiltInOperator( "atan" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class ArcTangentOperator : Operator //num den atan angle
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // The denominator is on top and is popped into num, and the numerator goes into num2.
            // Thus 1 0 atan evaluates Math.Atan2(1, 0) for 90, and 0 -1 atan gives 180.
            double num = postScriptContext.PopDouble();
            double num2 = postScriptContext.PopDouble();
            // Math.Atan2 takes (y, x), so num is the first argument; the angle is converted to
            // degrees from 0 to 360.
            double angle = Math.Atan2( num2, num ) * 180.0 / Math.PI;
            // After conversion Atan2 gives -180 to 180 degrees, and negative angles are shifted by
            // 360: -1 0 atan first yields -90 and is pushed as 270.
            if ( angle < 0.0 )
            {
                angle += 360.0;
            }
            postScriptContext.Push( PostScriptNumber.FromValue( angle ) );
        }
    }

    #endregion //ArcTangentOperator

    #region CosineOperator

    [BuiltInOperator( "cos" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class CosineOperator : Operator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            double num = postScriptContext.PopDouble();
            // The operand is in degrees and converted to radians for Math.Cos.
            postScriptContext.Push( PostScriptNumber.FromValue( Math.Cos( num * Math.PI / 180.0 ) ) );
        }
    }

    #endregion CosineOperator

    #region SineOperator

    [BuiltInOperator( "sin" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class SineOperator : Operator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            double num = postScriptContext.PopDouble();
            // The operand is in degrees and converted to radians for Math.Sin.
            postScriptContext.Push( PostScriptNumber.FromValue( Math.Sin( num * Math.PI / 180.0 ) ) );
        }
    }

    #endregion //SineOperator

    #region LogOperator

    [BuiltInOperator( "log" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class LogOperator : Operator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // Base-10 logarithm: 100 log gives 2. Math.Log10 returns negative infinity for zero
            // and NaN for negative operands.
            double num = postScriptContext.PopDouble();
            postScriptContext.Push( PostScriptNumber.FromValue( Math.Log10( num ) ) );
        }
    }

    #endregion //LogOperator

    #region NaturalLogOperator

    [BuiltInOperator( "ln" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class NaturalLogOperator : Operator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // Natural logarithm through Math.Log: 1 ln gives 0. Zero and negative operands give
            // negative infinity and NaN, as with log.
            double num = postScriptContext.PopDouble();
            postScriptContext.Push( PostScriptNumber.FromValue( Math.Log( num ) ) );
        }
    }

    #endregion //NaturalLogOperator

    #region ExponentialOperator

    [BuiltInOperator( "exp" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class ExponentialOperator : Operator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // Pops a single operand and pushes e raised to it, so 1 exp gives about 2.71828.
            double x = postScriptContext.PopDouble();
            postScriptContext.Push( PostScriptNumber.FromValue( Math.Exp( x ) ) );
        }
    }

    #endregion //ExponentialOperator

    #region SquareRootOperator

    [BuiltInOperator( "sqrt" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class SquareRootOperator : Operator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // Math.Sqrt returns NaN for a negative operand rather than throwing, and that NaN is
            // passed on to FromValue.
            double num = postScriptContext.PopDouble();
            
            postScriptContext.Push( PostScriptNumber.FromValue( Math.Sqrt( num ) ) );
        }
    }

    #endregion //SquareRootOperator

    #region RandomOperator

    [BuiltInOperator( "rand" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class RandomOperator : Operator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // Draws from the shared static generator. The upper bound of Next is exclusive, so
            // results run from 0 to int.MaxValue - 1.
            postScriptContext.Push( SeededRandOperator.Rand.Next( 0, int.MaxValue ) );
        }
    }

    #endregion RandomOperator

    #region SeededRandomOperator

    [BuiltInOperator( "srand" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class SeededRandOperator : Operator
    {
        /// <summary>
        /// -1 marks the seed as not chosen yet, and the Seed getter replaces it with
        /// Environment.TickCount on first read. A seed of -1 set by srand is replaced the same way
        /// on the next read.
        /// </summary>
        static int _nSeed = -1;

        /// <summary>
        /// Built lazily from Seed and then reused, so consecutive rand calls continue one sequence.
        /// </summary>
        public static Random Rand
        {
            get
            {
                _rand = _rand ?? new Random( Seed );
                return _rand;
            }
        }

        public static int Seed
        {
            get
            {
                if ( _nSeed == -1 )
                {
                    _nSeed = Environment.TickCount;
                }

                return _nSeed;
            }
            // Nulling the cached generator forces Rand to rebuild from the new seed. Without that
            // reset, srand would leave the old sequence running.
            set
            {
                _nSeed = value;
                _rand = null;
            }
        }

        /// <summary>
        /// Cached generator, null before the first use of Rand and again after each Seed
        /// assignment.
        /// </summary>
        private static Random _rand;

        public override void Execute( PostScriptContext postScriptContext )
        {
            // The seed is popped as an integer and nothing is pushed; the next rand begins a fresh
            // sequence from it.
            Seed = postScriptContext.PopInteger();
        }
    }

    #endregion //SeededRandomOperator

    #region StateOfRandomOperator

    [BuiltInOperator( "rrand" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class StateOfRandomOperator : Operator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // Pushes the seed, not the generator's position, so rand calls made since srand do not
            // change the value. If no seed was chosen yet, reading Seed here fixes the
            // TickCount-based seed as a side effect.
            postScriptContext.Push( new PostScriptInteger( SeededRandOperator.Seed ) );
        }
    }

    #endregion //StateOfRandomOperator
}
