/*
 * File operators that take a file object from the operand stack, or for currentfile from the
 * context, and delegate reading, flushing or closing to it. The reads push the data and then a
 * boolean on top. For read, readstring and readhexstring that boolean is derived here from the
 * returned byte value or string length, and for readline from ReadLine's return value. Operand
 * order matters: the string buffer sits above the file, so it is popped first.
 */
using Quaneren.Conversion.PostScript.Models;

namespace Quaneren.Conversion.PostScript.Operators
{
    #region CurrentFileOperator

    [BuiltInOperator( "currentfile" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class CurrentFileOperator : FileOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // Pushes the file object the context holds as CurrentFile; nothing is popped.
            postScriptContext.Push( postScriptContext.CurrentFile );
        }
    }

    #endregion //CurrentFileOperator
    
    #region ReadOperator

    [BuiltInOperator( "read" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class ReadOperator : FileOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // Read returns an int, and only 0 to 255 counts as a byte. Any other value pushes just
            // false, with no byte beneath it.
            int nRead = postScriptContext.PopFile().Read();

            bool bResult = nRead >= 0 && nRead <= 255;

            if ( bResult )
            {
                postScriptContext.Push( nRead );
            }

            postScriptContext.Push( bResult );
        }
    }

    #endregion //ReadOperator
    
    #region ReadHexStringOperator

    [BuiltInOperator( "readhexstring" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class ReadHexStringOperator : FileOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            PostScriptString psString = postScriptContext.PopString();
            PostScriptString readString = postScriptContext.PopFile().ReadHexString( psString );
            // Success means the whole buffer was filled: a 10-byte string that receives 6 bytes
            // yields false. The shorter string is still pushed under the boolean.
            bool readOK = readString.Length == psString.Length;

            postScriptContext.Push( readString );
            postScriptContext.Push( readOK );
        }
    }

    #endregion //ReadHexStringOperator

    #region ReadStringOperator

    [BuiltInOperator( "readstring" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class ReadStringOperator : FileOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            PostScriptString psString = postScriptContext.PopString();
            PostScriptString readString = postScriptContext.PopFile().ReadString( psString );
            // Same rule as readhexstring: true only when the returned string is as long as the
            // buffer popped from the stack.
            bool readOK = readString.Length == psString.Length;

            postScriptContext.Push( readString );
            postScriptContext.Push( readOK );
        }
    }

    #endregion //ReadStringOperator
    #region ReadLineOperator

    [BuiltInOperator( "readline" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class ReadLineOperator : FileOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            PostScriptString psString = postScriptContext.PopString();
            PostScriptString psResultString;
            // ReadLine's return value is negated before being pushed, so the boolean on top is
            // true exactly when ReadLine returned false. The out string is pushed in either case.
            bool bResult = !postScriptContext.PopFile().ReadLine( psString, out psResultString );

            postScriptContext.Push( psResultString );
            postScriptContext.Push( bResult );
        }
    }

    #endregion //ReadLineOperator
    #region FlushFileOperator

    [BuiltInOperator( "flushfile" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class FlushFileOperator : FileOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // Pops the file and flushes it; nothing is pushed.
            postScriptContext.PopFile().Flush();
        }
    }

    #endregion //FlushFileOperator

    #region CloseFileOperator

    [BuiltInOperator( "closefile" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class CloseFileOperator : FileOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // Pops the file and closes it; nothing is pushed.
            postScriptContext.PopFile().Close();
        }
    }

    #endregion //CloseFileOperator
}
