using Quaneren.Conversion.PostScript.Models;
using Quaneren.Conversion.PostScript.Procedures;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Quaneren.Conversion.PostScript.Operators
{
    [BuiltInOperator("image", undefinedResult: true)]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ImageOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            //The image operator processes a full sized sample image
            //Stack should be populated with width height bits-per-component and imagematrix  
            //if the operator is passed an image dictionary the values will be pulled into the stack and parsed out below
            PostScriptObject dataSourceObject = postScriptContext.Pop();
            PostScriptDictionary dict;
            List<PostScriptFile> dataSource;

            // The dictionary form pushes Width, Height, BitsPerComponent and ImageMatrix in
            // operand order, so the pops below read both forms the same way.
            if (dataSourceObject is PostScriptDictionary)
            {
                dict = dataSourceObject as PostScriptDictionary;
                postScriptContext.Push(dict.Lookup("Width")); // The number of columns in the image, equal to the number of sample in each row,
                postScriptContext.Push(dict.Lookup("Height")); // Height   The number of rows in the image.
                postScriptContext.Push(dict.Lookup("BitsPerComponent")); // Number of bits per component.
                postScriptContext.Push(dict.Lookup("ImageMatrix")); // Matrix   Transformation from image space to user space.
                dataSourceObject = dict.Lookup("DataSource");
            }

            if (dataSourceObject is PostScriptFile)
            {
                dataSource = new List<PostScriptFile> { dataSourceObject as PostScriptFile };
            }
            else if (dataSourceObject is PostScriptString)
            {
                // String and procedure sources are wrapped as files so that every source is read
                // through the same Read loop.
                dataSource = new List<PostScriptFile> { new PostScriptFileFromString(dataSourceObject as PostScriptString, -1, new PostScriptString("")) };
            }
            else if (dataSourceObject is PostScriptProcedure)
            {
                dataSource = new List<PostScriptFile> { new PostScriptFileFromProc(dataSourceObject as PostScriptProcedure, -1, new PostScriptString(""),postScriptContext) };
            }
            else if (dataSourceObject is PostScriptObjectArray)
            {
                PostScriptObjectArray objArray = dataSourceObject as PostScriptObjectArray;
                // An array gives one source per element, and each element must be a file, string
                // or procedure.
                dataSource = new List<PostScriptFile>(objArray.Length);
                for (int index = 0; index < objArray.Length; index++)
                {
                    dataSourceObject = objArray[index];
                    if (dataSourceObject is PostScriptFile)
                    {
                        dataSource.Add(dataSourceObject as PostScriptFile);
                    }
                    else if (dataSourceObject is PostScriptString)
                    {
                        dataSource.Add(new PostScriptFileFromString(dataSourceObject as PostScriptString, -1, new PostScriptString("")));
                    }
                    else if (dataSourceObject is PostScriptProcedure)
                    {
                        dataSource.Add(new PostScriptFileFromProc(dataSourceObject as PostScriptProcedure, -1, new PostScriptString(""),postScriptContext));
                    }
                    else
                    {
                        throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected file|string|proc for multi data source\nGot {0}.", dataSourceObject));
                    }
                }
            }
            else
            {
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected file|string|proc|array for data source\nGot {0}.", dataSourceObject));
            }
            
            // With as, an operand that is not a matrix gives null instead of an error.
            PostScriptMatrix imageMatrix = postScriptContext.Pop() as PostScriptMatrix;
            // Numeric operands are truncated toward zero by the int casts.
            int bitsPerComponent = (int)postScriptContext.PopNumber().DoubleValue;
            int height = (int)postScriptContext.PopNumber().DoubleValue;
            int width = (int)postScriptContext.PopNumber().DoubleValue;
            // This is the byte count for the whole image. Example: width 10 and 8 bits per
            // component give 80 bits, which is 10 bytes per row; with height 5 that is 50 bytes.
            int bitsPerRow = (int)Math.Ceiling(width * bitsPerComponent / 8.0) * height;

            try
            {
                // Each source is read up to the full count, or until Read returns a negative value
                // at end of data. Nothing is drawn.
                foreach (PostScriptFile file in dataSource)
                {
                    for (int index = 0; index < bitsPerRow; index++)
                    {
                        if (file.Read() < 0)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                //just abort this image operation if something goes wrong
                //ignoring the input lets the image customer move on.
                //an exception means a rare issue in the image we're skipping, or a normal error with the image, so there's nothing we can do anyway.
            }
            
        }
    }
    [BuiltInOperator("imagemask", undefinedResult: true)]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ImageMaskOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            //Interprets sample data and conditionally renders portions of the current color in the image at a given location
            //Removes the operands but does not cause any changes in rendering.
            PostScriptObject dataSourceObject = postScriptContext.Pop();
            // In the operand form the operands are width height polarity matrix datasource. After
            // the data source, the two operands below it are dropped.
            if (!(dataSourceObject is PostScriptDictionary))//if the last stack item is a data dictionary it is already parsed out
            {
                postScriptContext.Pop(2);
                int height = (int)postScriptContext.PopNumber().DoubleValue;
                int width = (int)postScriptContext.PopNumber().DoubleValue;
                PostScriptFile file = dataSourceObject as PostScriptFile;
                // Sources that are not files are left unread.
                if (file != null)
                {
                    // Each row is rounded up to whole bytes. Example: width 10 is 2 bytes per row,
                    // so height 3 reads 6 bytes.
                    int byteCount = (int)Math.Ceiling(width / 8.0) * height;
                    for (int index = 0; index < byteCount; index++)
                    {
                        if (file.Read() < 0)
                        {
                            break;
                        }
                    }
                }
            }
        }
    }
    //the infill variations are for detecting if a certian point is in the fill space or not
    //since we draw the image to a canvas there's no way to parse if we're in or between fills
    [BuiltInOperator("infill", undefinedResult: true)]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class InFillOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // A number on top means the x y form, so one more operand is removed. Anything else is
            // taken as a single path operand. The result is always true.
            if(postScriptContext.Pop() is PostScriptNumber)
            {
                postScriptContext.Pop();
            }
            postScriptContext.Push(true);
        }
    }
    [BuiltInOperator("ineofill", undefinedResult: true)]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class InEoFillOperator : DrawOperator //eo =Even Odd
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            if (postScriptContext.Pop() is PostScriptNumber)
            {
                postScriptContext.Pop();
            }
            postScriptContext.Push(true);
        }
    }
    [BuiltInOperator("inueofill", undefinedResult: true)]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class InUeoFillOperator : DrawOperator //ue = Even odd within a user path, opposed to the current path
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // The user path is removed first, and then the point or second path below it.
            postScriptContext.Pop();
            if (postScriptContext.Pop() is PostScriptNumber)
            {
                postScriptContext.Pop();
            }
            postScriptContext.Push(true);
        }
    }
    [BuiltInOperator("inufill", undefinedResult: true)]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class InUFillOperator : DrawOperator //u = within user path, as opposed to with the current path
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // The user path is removed first, and then the point or second path below it.
            postScriptContext.Pop();
            if (postScriptContext.Pop() is PostScriptNumber)
            {
                postScriptContext.Pop();
            }
            postScriptContext.Push(true);
        }
    }
    [BuiltInOperator("instroke", undefinedResult: true)]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class InStrokeOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            if (postScriptContext.Pop() is PostScriptNumber)
            {
                postScriptContext.Pop();
            }
            postScriptContext.Push(true); 
        }
    }
    [BuiltInOperator("inustroke", undefinedResult: true)]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class InUStrokeOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // An optional matrix on top is followed by the user path. The same point-or-path check
            // then applies to the next operand.
            if (postScriptContext.Pop() is PostScriptMatrix)
            {
                postScriptContext.Pop();
            }
            if (postScriptContext.Pop() is PostScriptNumber)
            {
                postScriptContext.Pop();
            }
            postScriptContext.Push(true); 
        }
    }
    [BuiltInOperator("rectclip", undefinedResult: true)]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RectangleClipOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // The number form takes x y width height, so three more operands are removed. Any
            // other operand is removed on its own. Clipping is never changed.
            if (postScriptContext.Pop() is PostScriptNumber)
            {
                postScriptContext.Pop(3);
            }
        }
    }


    [BuiltInOperator("reversepath")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ReversePathOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.CurrentGraphics.ReversePath();
        }
    }
    [BuiltInOperator("currentgstate")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class CurrentGraphicsStateOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // The popped state object is filled from the current state and pushed back, so the
            // caller gets the same object it supplied.
            PostScriptGraphicsState gstate = postScriptContext.PopGraphic();
            gstate.Set(postScriptContext.CurrentGraphics.CurrentState);
            postScriptContext.Push(gstate);
        }
    }
    [BuiltInOperator("setgstate")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class SetGraphicsStateOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            PostScriptGraphicsState gstate = postScriptContext.PopGraphic();
            // The popped object itself becomes the current state.
            postScriptContext.CurrentGraphics.CurrentState = gstate;
        }
    }
    [BuiltInOperator("ustroke", undefinedResult:true)]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class UserStrokeOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            //spot used when scaling the lienwidth
            PostScriptMatrix pathTransformMatrix = null;
            // The matrix operand is optional. Anything else is pushed back so that uappend
            // consumes it as the user path.
            PostScriptObject matrixOrProc = postScriptContext.Pop();
            if(matrixOrProc is PostScriptMatrix)
            {
                pathTransformMatrix = matrixOrProc as PostScriptMatrix;
            }
            else
            {
                postScriptContext.Push(matrixOrProc);
            }

            // The state read before the path is cleared is assigned back once the stroke is done.
            PostScriptGraphicsState gstate = postScriptContext.CurrentGraphics.CurrentState;
            postScriptContext.CurrentGraphics.NewPath();
            postScriptContext.Execute(new PostScriptName("uappend"));
            if(pathTransformMatrix != null)
            {
                // The optional matrix is concatenated after the path has been appended, so it
                // affects the stroke but not the path coordinates.
                postScriptContext.CurrentGraphics.CurrentMatrix.Transform.PushMatrix(pathTransformMatrix.Transform.Data);
                postScriptContext.CurrentGraphics.CurrentMatrix.Transform.PostMultiply();
                //set matrix to the stored matrix before stroking
                //this should impact the stroke withe the path matrix
            }
            postScriptContext.CurrentGraphics.Stroke();
            postScriptContext.CurrentGraphics.CurrentState = gstate;
        }
    }
    [BuiltInOperator("ustrokepath", undefinedResult: true)]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class UserStrokePathOperator : DrawOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            
            // The operands are a user path and an optional matrix on top. The path is not changed.
            if(postScriptContext.Pop() is PostScriptMatrix)
            {
                postScriptContext.Pop();
            }
        }
    }
}
