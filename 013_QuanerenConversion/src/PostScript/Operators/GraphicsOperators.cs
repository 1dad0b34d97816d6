/*
 * Matrix and coordinate-transform operators that read or change the current matrix of the
 * context's graphics state, or work on matrix objects passed on the stack. Each matrix wraps a
 * Transform with its own stack. An operator pushes a translation, scale, rotation or matrix onto
 * it and calls PostMultiply to combine that entry with the matrix. For a temporary inverse, it
 * pushes a copy, calls Inverse, and later calls Pop. translate, rotate, transform, dtransform,
 * itransform and idtransform accept an optional matrix on top; a number there is pushed back and
 * the current matrix is used. Without a matrix operand, translate and rotate change the current
 * matrix in place and push nothing.
 */
using System.Globalization;
using Quaneren.Conversion.PostScript.Models;
using Quaneren.Core.Geometry;

namespace Quaneren.Conversion.PostScript.Operators
{
    #region MatrixOperator

    /// <summary>
    /// Common base for the matrix operators; it adds nothing to Operator beyond grouping them.
    /// </summary>
    [System.Reflection.Obfuscation( Exclude = true )]
    public abstract class MatrixOperator : Operator
    {
        #region Constructors

        protected MatrixOperator()
        {
        }

        #endregion //Constructors
    }

    #endregion //MatrixOperator

    #region NewMatrixOperator

    [BuiltInOperator( "matrix" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class NewMatrixOperator : MatrixOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // Pushes a newly constructed PostScriptMatrix, so each call allocates a separate
            // object.
            postScriptContext.Push( new PostScriptMatrix() );
        }
    }

    #endregion //NewMatrixOperator

    #region InitializeMatrixOperatpr

    [BuiltInOperator( "initmatrix" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class InitializeMatrixOperatpr : MatrixOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // Assigns the graphics state's DefaultMatrix object to CurrentMatrix directly, without
            // building a new matrix the way setmatrix does.
            postScriptContext.CurrentGraphics.CurrentMatrix = postScriptContext.CurrentGraphics.DefaultMatrix;
        }
    }

    #endregion //InitializeMatrixOperatpr

    #region IdentifyMatrixOperator

    [BuiltInOperator( "identmatrix" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class IdentifyMatrixOperator : MatrixOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // The operand matrix is reset in place with Init, and the same object is pushed back,
            // so other references to it see the change.
            PostScriptMatrix matrix = postScriptContext.PopMatrix();

            matrix.Init();

            postScriptContext.Push( matrix );
        }
    }

    #endregion IdentifyMatrixOperator

    #region DefaultMatrixOperator

    [BuiltInOperator( "defaultmatrix" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class DefaultMatrixOperator : MatrixOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // Copies the default matrix into the caller's matrix through Set and returns that
            // operand. The graphics state's own matrix object is not placed on the stack.
            PostScriptMatrix matrix = postScriptContext.PopMatrix();

            matrix.Set( postScriptContext.CurrentGraphics.DefaultMatrix );

            postScriptContext.Push( matrix );
        }
    }

    #endregion //DefaultMatrixOperator

    #region CurrentMatrixOperator

    [BuiltInOperator( "currentmatrix" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class CurrentMatrixOperator : MatrixOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // Same pattern as defaultmatrix with the current matrix: the operand object, not the
            // graphics state's matrix, is what gets pushed.
            PostScriptMatrix matrix = postScriptContext.PopMatrix();

            matrix.Set( postScriptContext.CurrentGraphics.CurrentMatrix );

            postScriptContext.Push( matrix );
        }
    }

    #endregion //CurrentMatrixOperator

    #region SetMatrixOperator

    [BuiltInOperator( "setmatrix" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class SetMatrixOperator : MatrixOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // A new matrix is filled from the popped operand and installed, so the graphics state
            // holds a different object from the one the program passed.
            PostScriptMatrix matrix = new PostScriptMatrix();

            matrix.Set( postScriptContext.PopMatrix() );

            postScriptContext.CurrentGraphics.CurrentMatrix = matrix;
        }
    }

    #endregion //SetMatrixOperator

    #region TranslateMatrixOperator

    [BuiltInOperator( "translate" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class TranslateMatrixOperator : MatrixOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            PostScriptMatrix matrix;

            // The top operand is popped to inspect it. A matrix selects the form tx ty matrix
            // translate. A number is pushed back so it can be read as ty below, and the current
            // matrix is changed instead. Any other type throws PostScriptParseException.
            PostScriptObject secondOperand = postScriptContext.Pop();
            // Records which form was used, because only the matrix form pushes its result back.
            bool bResult = secondOperand is PostScriptMatrix;
            if ( secondOperand is PostScriptMatrix )
            {
                matrix = secondOperand as PostScriptMatrix;
            }
            else if ( secondOperand is PostScriptNumber )
            {
                postScriptContext.Push( secondOperand );
                matrix = postScriptContext.CurrentGraphics.CurrentMatrix;
            }
            else
            {
                throw new PostScriptParseException( string.Format( CultureInfo.InvariantCulture, "Expected matrix | number, Got: \"{0}\"!",
                                                                    secondOperand ) );
            }

            // ty is on top and popped first: 10 20 translate pops y = 20, then x = 10.
            double y = postScriptContext.PopDouble();
            double x = postScriptContext.PopDouble();
            Point2d point = new Point2d( x, y );
            // The step goes before the matrix (in user space), as PostScript composes.
            matrix.Transform.PushTranslate( point );
            matrix.Transform.PostMultiply();

            if ( bResult )
            {
                postScriptContext.Push( matrix );
            }
        }
    }

    #endregion //TranslateMatrixOperator

    #region ScaleOperator

    [BuiltInOperator( "scale" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class ScaleOperator : MatrixOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // Always changes the current graphics matrix: PopPoint takes the two scale factors as
            // one point, and nothing is pushed.
            postScriptContext.CurrentGraphics.CurrentMatrix.Transform.PushScale( postScriptContext.PopPoint() );
            postScriptContext.CurrentGraphics.CurrentMatrix.Transform.PostMultiply();
        }
    }

    #endregion //ScaleOperator

    #region RotateMatrixOperator

    [BuiltInOperator( "rotate" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class RotateMatrixOperator : MatrixOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            PostScriptMatrix matrix;

            // Same operand dispatch as translate: a matrix on top is rotated and returned, while a
            // number is pushed back and the current matrix is rotated in place.
            PostScriptObject secondOperand = postScriptContext.Pop();
            bool bResult = secondOperand is PostScriptMatrix;
            if ( secondOperand is PostScriptMatrix )
            {
                matrix = secondOperand as PostScriptMatrix;
            }
            else if ( secondOperand is PostScriptNumber )
            {
                postScriptContext.Push( secondOperand );
                matrix = postScriptContext.CurrentGraphics.CurrentMatrix;
            }
            else
            {
                throw new PostScriptParseException( string.Format( CultureInfo.InvariantCulture, "Expected matrix | number, Got: \"{0}\"!",
                                                                    secondOperand ) );
            }

            double rad = postScriptContext.PopDouble();
            // The operand is in degrees and is converted with deg * pi / 180 before the rotation
            // is applied, e.g. 90 becomes about 1.5708.
            matrix.Transform.PushRotate( rad * System.Math.PI / 180.0 );
            matrix.Transform.PostMultiply();

            if ( bResult )
            {
                postScriptContext.Push( matrix );
            }
        }
    }

    #endregion //RotateMatrixOperator

    #region ConcatOperator

    [BuiltInOperator( "concat" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class ConcatOperator : MatrixOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // Pops the operand matrix and changes the graphics state's current matrix directly;
            // nothing is pushed.
            PostScriptMatrix matrix1 = postScriptContext.PopMatrix();
            PostScriptMatrix matrix2 = postScriptContext.CurrentGraphics.CurrentMatrix;

            // Pushing the operand onto the transform's stack and postmultiplying applies it before
            // the existing current matrix.
            matrix2.Transform.PushMatrix( matrix1.Transform.Data );
            matrix2.Transform.PostMultiply();
        }
    }

    #endregion //ConcatOperator

    #region ConcatMatrixOperator

    [BuiltInOperator( "concatmatrix" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class ConcatMatrixOperator : MatrixOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // matrix1 is the topmost operand, so for m1 m2 m3 concatmatrix it is m3, while matrix2
            // and matrix3 are m2 and m1.
            PostScriptMatrix matrix1 = postScriptContext.PopMatrix();
            PostScriptMatrix matrix2 = postScriptContext.PopMatrix();
            PostScriptMatrix matrix3 = postScriptContext.PopMatrix();

            // Both operand matrices are pushed onto the first popped matrix, which is then
            // postmultiplied and returned.
            matrix1.Transform.PushMatrix( matrix2.Transform.Data );
            matrix1.Transform.PushMatrix( matrix3.Transform.Data );
            matrix1.Transform.PostMultiply();

            postScriptContext.Push( matrix1 );
        }
    }

    #endregion //ConcatMatrixOperator

    #region TransformOperator

    [BuiltInOperator( "transform" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class TransformOperator : MatrixOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            PostScriptMatrix matrix;

            PostScriptObject secondOperand = postScriptContext.Pop();
            // Same optional-matrix dispatch as translate, but the matrix is only read, never
            // changed.
            if ( secondOperand is PostScriptMatrix )
            {
                matrix = secondOperand as PostScriptMatrix;
            }
            else if ( secondOperand is PostScriptNumber )
            {
                postScriptContext.Push( secondOperand );
                matrix = postScriptContext.CurrentGraphics.CurrentMatrix;
            }
            else
            {
                throw new PostScriptParseException( string.Format( CultureInfo.InvariantCulture, "Expected matrix | number, Got: \"{0}\"!",
                                                                    secondOperand ) );
            }

            // y is popped first because it is on top. The transformed coordinates are pushed x
            // then y as plain doubles.
            double y = postScriptContext.PopDouble();
            double x = postScriptContext.PopDouble();
            Point2d point = matrix.Transform.Transform( x, y );

            postScriptContext.Push( point.X );
            postScriptContext.Push( point.Y );
        }
    }

    #endregion //TransformOperator

    #region DistanceTransformOperator

    [BuiltInOperator( "dtransform" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class DistanceTransformOperator : MatrixOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            PostScriptMatrix matrix;

            PostScriptObject secondOperand = postScriptContext.Pop();
            if ( secondOperand is PostScriptMatrix )
            {
                matrix = secondOperand as PostScriptMatrix;
            }
            else if ( secondOperand is PostScriptNumber )
            {
                postScriptContext.Push( secondOperand );
                matrix = postScriptContext.CurrentGraphics.CurrentMatrix;
            }
            else
            {
                throw new PostScriptParseException( string.Format( CultureInfo.InvariantCulture, "Expected matrix | number, Got: \"{0}\"!",
                                                                    secondOperand ) );
            }

            double y = postScriptContext.PopDouble();
            double x = postScriptContext.PopDouble();
            Point2d point = matrix.Transform.Transform( x, y );

            // Transforming the origin gives the matrix's translation part, and subtracting it
            // leaves only the linear part. With a matrix that only translates by (10, 20), 3 4
            // dtransform maps to (13, 24) and pushes 3 4.
            Point2d trans = matrix.Transform.Transform( 0, 0 );

            postScriptContext.Push( point.X - trans.X );
            postScriptContext.Push( point.Y - trans.Y );
        }
    }

    #endregion //DistanceTransformOperator

    #region InverseTransformOperator

    [BuiltInOperator( "itransform" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class InverseTransformOperator : MatrixOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            PostScriptMatrix matrix;

            PostScriptObject secondOperand = postScriptContext.Pop();
            if ( secondOperand is PostScriptMatrix )
            {
                matrix = secondOperand as PostScriptMatrix;
            }
            else if ( secondOperand is PostScriptNumber )
            {
                postScriptContext.Push( secondOperand );
                matrix = postScriptContext.CurrentGraphics.CurrentMatrix;
            }
            else
            {
                throw new PostScriptParseException( string.Format( CultureInfo.InvariantCulture, "Expected matrix | number, Got: \"{0}\"!",
                                                                    secondOperand ) );
            }
            
            double y = postScriptContext.PopDouble();
            double x = postScriptContext.PopDouble();

            // Pushes a copy of the matrix's own data and inverts it for this lookup only. The Pop
            // after the results are pushed removes that entry; leaving it out would keep the
            // inversion on the matrix, which may be the current graphics matrix.
            matrix.Transform.PushMatrix( matrix.Transform.Data );
            matrix.Transform.Inverse();

            Point2d point = matrix.Transform.Transform( x, y );
            postScriptContext.Push( point.X );
            postScriptContext.Push( point.Y );

            matrix.Transform.Pop();
        }
    }

    #endregion InverseTransformOperator

    #region InverseDistanceTransformOperator

    [BuiltInOperator( "idtransform" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class InverseDistanceTransformOperator : MatrixOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            PostScriptMatrix matrix;

            PostScriptObject secondOperand = postScriptContext.Pop();
            if ( secondOperand is PostScriptMatrix )
            {
                matrix = secondOperand as PostScriptMatrix;
            }
            else if ( secondOperand is PostScriptNumber )
            {
                postScriptContext.Push( secondOperand );
                matrix = postScriptContext.CurrentGraphics.CurrentMatrix;
            }
            else
            {
                throw new PostScriptParseException( string.Format( CultureInfo.InvariantCulture, "Expected matrix | number, Got: \"{0}\"!",
                                                                    secondOperand ) );
            }

            double y = postScriptContext.PopDouble();
            double x = postScriptContext.PopDouble();

            // Uses the same temporary inverse as itransform, then subtracts the image of the
            // origin so translation drops out, as dtransform does in the forward direction.
            matrix.Transform.PushMatrix( matrix.Transform.Data );
            matrix.Transform.Inverse();

            Point2d vPoint = matrix.Transform.Transform( x, y );
            Point2d zero = matrix.Transform.Transform( 0, 0 );

            postScriptContext.Push( vPoint.X - zero.X );
            postScriptContext.Push( vPoint.Y - zero.Y );

            matrix.Transform.Pop();
        }
    }

    #endregion //InverseDistanceTransformOperator

    #region InvertMatrixOperator

    [BuiltInOperator( "invertmatrix" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class InvertMatrixOperator : MatrixOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // The top operand receives the result and the one below is the source: for m1 m2
            // invertmatrix, matrix is m2 and matrix2 is m1. The source data is pushed onto the
            // result's transform stack and inverted there, and the result object is pushed back.
            PostScriptMatrix matrix = postScriptContext.PopMatrix();
            PostScriptMatrix matrix2 = postScriptContext.PopMatrix();

            matrix.Transform.PushMatrix( matrix2.Transform.Data );
            matrix.Transform.Inverse();
            postScriptContext.Push( matrix );
        }
    }

    #endregion //InvertMatrixOperator
}
