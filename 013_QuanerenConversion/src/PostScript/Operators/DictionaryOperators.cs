/*
 * Implements the PostScript dictionary operators over the dictionary stack kept by
 * PostScriptContext. Creation and named-dictionary operators push a dictionary, and begin and end
 * push and pop the dictionary stack. def, store, load, where and known resolve keys in the current
 * dictionary, in one popped dictionary, or through context-wide Lookup across the stack. Operands
 * are popped top first, so the last-written operand is read first.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Quaneren.Conversion.PostScript.Models;

namespace Quaneren.Conversion.PostScript.Operators
{
    /// <summary>
    /// Empty base that groups the dictionary operators; it adds no behavior to Operator.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class DictionaryOperator : Operator
    {
    }

    [Obfuscation(Exclude = true)]
    public abstract class NamedDictionaryOperator : DictionaryOperator
    {
        /// <summary>
        /// Pushes whatever dictionary the subclass returns, without popping anything; subclasses
        /// only choose which of the context's dictionaries that is.
        /// </summary>
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.Push(GetDictionary(postScriptContext));
        }

        public abstract PostScriptDictionary GetDictionary(PostScriptContext postScriptContext);
    }

    [BuiltInOperator("cleardictstack")]
    [Obfuscation(Exclude = true)]
    public class ClearDictionaryStackOperator : DictionaryOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.ClearDictionaryStack();
        }
    }

    [BuiltInOperator("dictstack")]
    [Obfuscation(Exclude = true)]
    public class GetDictionaryStackOperator : DictionaryOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // Pops a caller-supplied array and exposes its first Count slots as a subarray. It
            // copies each dictionary into that subarray in the order of the Dictionaries list,
            // then pushes the subarray rather than a new array.
            var dictianries = postScriptContext.Dictionaries;
            var subArray = new PostScriptSubArray(postScriptContext.PopArray(), 0, dictianries.Count);
            for (var i = 0; i < dictianries.Count; i++)
                subArray[i] = dictianries[i];
            postScriptContext.Push(subArray);
        }
    }

    [BuiltInOperator("dict")]
    [Obfuscation(Exclude = true)]
    public class CreateDictionaryOperator : DictionaryOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // The popped count is passed straight to the PostScriptDictionary constructor as its
            // size.
            var maxLength = postScriptContext.PopNonNegativeInteger();
            postScriptContext.Push(new PostScriptDictionary(maxLength));
        }
    }

    [BuiltInOperator("userdict")]
    [Obfuscation(Exclude = true)]
    public class UserDictionaryOperator : NamedDictionaryOperator
    {
        public override PostScriptDictionary GetDictionary(PostScriptContext postScriptContext)
        {
            return postScriptContext.UserDict;
        }
    }

    [BuiltInOperator("internaldict")]
    [Obfuscation(Exclude = true)]
    public class InternalDictionaryOperator : DictionaryOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // Only the one accepted integer yields a dictionary, and each such call returns a new,
            // empty, read-only dictionary. Any other value throws a PostScriptParseException
            // quoting the received number.
            var int32 = postScriptContext.PopNonNegativeInteger();
            if (int32 == 1183615869)
            {
                var dict = new PostScriptDictionary();
                dict.IsReadOnly = true;
                postScriptContext.Push(dict);
                return;
            }
            throw new PostScriptParseException("Expected 1183615869, got \"" + int32.ToString(CultureInfo.InvariantCulture) + "\"");
        }
    }


    [BuiltInOperator("systemdict")]
    [Obfuscation(Exclude = true)]
    public class SystemDictionaryOperator : NamedDictionaryOperator
    {
        public override PostScriptDictionary GetDictionary(PostScriptContext postScriptContext)
        {
            return postScriptContext.SystemDict;
        }
    }

    [BuiltInOperator("globaldict")]
    [Obfuscation(Exclude = true)]
    public class GlobalDictionaryOperator : NamedDictionaryOperator
    {
        public override PostScriptDictionary GetDictionary(PostScriptContext postScriptContext)
        {
            return postScriptContext.GlobalDict;
        }
    }

    [BuiltInOperator("currentdict")]
    [Obfuscation(Exclude = true)]
    public class CurrentDictionaryOperator : DictionaryOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.Push(postScriptContext.CurrentDictionary);
        }
    }

    [BuiltInOperator("begin")]
    [Obfuscation(Exclude = true)]
    public class BeginOperator : DictionaryOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // Pops a dictionary operand and makes it the current dictionary by pushing it onto the
            // dictionary stack; end undoes this through PopDictionary.
            postScriptContext.PushDictionary(postScriptContext.PopDict());
        }
    }

    [BuiltInOperator("end")]
    [Obfuscation(Exclude = true)]
    public class EndOperator : DictionaryOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.PopDictionary();
        }
    }

    [BuiltInOperator("where")]
    [Obfuscation(Exclude = true)]
    public class WhereOperator : DictionaryOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // Searches the whole dictionary stack through Lookup; the found value itself is
            // discarded.
            var key = postScriptContext.Pop();
            PostScriptDictionary dict;
            var obj = postScriptContext.Lookup(key, out dict);
            if (obj == null)
            {
                // Not found leaves a single false. Found leaves the owning dictionary with true
                // above it, so the boolean is always on top.
                postScriptContext.Push(new PostScriptBool(false));
                return;
            }
            postScriptContext.Push(dict);
            postScriptContext.Push(new PostScriptBool(true));
        }
    }

    [BuiltInOperator("known")]
    [Obfuscation(Exclude = true)]
    public class KnownOperator : DictionaryOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // The key is on top and the dictionary below, as in "dict /key known". Only that one
            // dictionary is searched, and a null lookup result counts as unknown.
            var key = postScriptContext.Pop();
            var dict = postScriptContext.PopDict();
            var obj = dict.Lookup(key);
            postScriptContext.Push(new PostScriptBool(obj != null));
        }
    }

    [BuiltInOperator("def")]
    [Obfuscation(Exclude = true)]
    public class DefineOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // The value is on top and the key below, as in "/key value def". Push takes the value
            // first and the key second, and always writes into the current dictionary.
            var value = postScriptContext.Pop();
            var key = postScriptContext.Pop();
            postScriptContext.CurrentDictionary.Push(value, key);
        }
    }

    [BuiltInOperator("undef")]
    [Obfuscation(Exclude = true)]
    public class UndefineOperator : DictionaryOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // The key is on top and the dictionary below; the key is removed from that popped
            // dictionary only, with no search through the dictionary stack.
            var key = postScriptContext.Pop();
            var dict = postScriptContext.PopDict();
            dict.Remove(key);
        }
    }

    [BuiltInOperator("load")]
    [Obfuscation(Exclude = true)]
    public class LoadOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // The key must be a name; its value is looked up through the dictionary stack and
            // pushed.
            var key = postScriptContext.PopName();
            postScriptContext.Push(postScriptContext.Lookup(key));
        }
    }

    [BuiltInOperator("store")]
    [Obfuscation(Exclude = true)]
    public class StoreOperator : DictionaryOperator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            var value = postScriptContext.Pop();
            var key = postScriptContext.Pop();
            PostScriptDictionary dict;
            // If the key already exists anywhere on the dictionary stack, its value is replaced in
            // the dictionary that holds it; otherwise a new entry goes into the current
            // dictionary. For example, say a key is defined only in userdict and another
            // dictionary has been begun on top. store then updates userdict, while def would add
            // the key to the top dictionary.
            if (postScriptContext.Lookup(key, out dict) == null)
            {
                postScriptContext.CurrentDictionary.Push(value, key);
            }
            else
            {
                dict.Push(value, key);
            }
        }
    }

    [BuiltInOperator("maxlength")]
    [Obfuscation(Exclude = true)]
    public class MaxLengthOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            var dict = postScriptContext.PopDict();
            // Reports the Capacity of the dictionary's List, not its number of entries.
            postScriptContext.Push(dict.List.Capacity);
        }
    }
}
