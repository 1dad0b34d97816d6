/*
 * save and restore capture dictionary-stack entries and put them back through a PostScriptSave
 * object carried on the operand stack. save copies each non-null dictionary from the top of the
 * context's dictionary stack down to index 2, top first. restore pops that object and writes the
 * copies back bottom-up, starting at index 2. The two lowest dictionary slots are never copied or
 * replaced, and no other context data is captured.
 */
using System.Collections.Generic;
using Quaneren.Conversion.PostScript.Models;

namespace Quaneren.Conversion.PostScript.Operators
{
    [BuiltInOperator( "save" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class SaveOperator : Operator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            PostScriptSave ps = new PostScriptSave();

            // Slots 0 and 1 are skipped. Each stored entry is d.Copy(), not the live dictionary,
            // and the list ends up ordered top of stack first.
            for ( int i = postScriptContext.Dictionaries.Count - 1; i >= 2; i-- )
            {
                PostScriptDictionary d = postScriptContext.Dictionaries[i];
                if ( d != null )
                {
                    ps.DictionaryStack.Add( d.Copy() as PostScriptDictionary );
                }
            }

            postScriptContext.Push( ps );

            ImportLog.WriteLine( @"Saved state" );
        }
    }

    [BuiltInOperator( "restore" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class RestoreOperator : Operator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            PostScriptObject obj = postScriptContext.Pop();
            // Any other operand type throws PostScriptParseException, and the popped object is not
            // pushed back.
            if ( !( obj is PostScriptSave ) )
            {
                throw new PostScriptParseException( string.Format( @"Expected saveobject, Got ""{0}""", obj ) );
            }
            PostScriptSave ps = obj as PostScriptSave;

            // j starts at the last saved entry, which came from index 2. With three saved copies
            // and a stack of six dictionaries, slots 2, 3 and 4 receive them and slot 5 keeps its
            // current dictionary.
            int j = ps.DictionaryStack.Count - 1;
            // Walks bottom-up from index 2, the reverse of save's order, so saved entry j returns to
            // its slot even when dictionaries were begun since; it stops when the saved list runs out.
            for ( int i = 2; i < postScriptContext.Dictionaries.Count; i++ )
            {
                if ( j < 0 )
                {
                    break;
                }
                postScriptContext.Dictionaries[i] = ps.DictionaryStack[j--];
            }

            ImportLog.WriteLine( @"Restored state" );
        }
    }

    /// <summary>
    /// Operand-stack object that carries the dictionary copies from save to restore; apart from
    /// Dump logging, it only holds them and reports its type name.
    /// </summary>
    [System.Reflection.Obfuscation( Exclude = true )]
    public class PostScriptSave : PostScriptObject
    {
        private List< PostScriptDictionary > _alDictionaryStack;

        public override bool IsReadOnly { get; set; }

        public override void Dump()
        {
            ImportLog.WriteLine( @"saveobject" );
        }

        /// <summary>
        /// Created on first access, so a save object with nothing captured still returns an empty,
        /// usable list.
        /// </summary>
        public List< PostScriptDictionary > DictionaryStack => _alDictionaryStack ?? (_alDictionaryStack = new List< PostScriptDictionary >());

        public override string GetPostScriptTypeName => @"saveobject";

        public override bool IsExecutable { get; set; }
    }
}
