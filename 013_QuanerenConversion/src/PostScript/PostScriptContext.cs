/*
 * Holds the whole state of a PostScript interpreter: the operand stack, the execution stack, the
 * dictionary stack, the graphics state stack and a stack of scanners. The constructor keeps only
 * script paths that exist. It then builds systemdict from every type in the assembly marked with
 * BuiltInOperatorAttribute, loads the scripts while systemdict is the only dictionary on the
 * stack, freezes it, and adds globaldict and userdict above it. Execute drains the execution stack
 * one object at a time, and each object works on the operand stack through the typed Pop helpers.
 * Name lookup searches the dictionary stack from top to bottom. An exit is signalled by
 * PostScriptExitException and recorded in a flag that DidExit reads once.
 */
using Quaneren.Conversion.PostScript.Graphics;
using Quaneren.Conversion.PostScript.Models;
using Quaneren.Conversion.PostScript.Procedures;
using Quaneren.Conversion.PostScript.Operators;
using Quaneren.Core.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

//Reference: PostScript Language Reference Manual 3rd Edition

namespace Quaneren.Conversion.PostScript
{
    public class PostScriptContext
    {
        #region Variables
        /// <summary>
        /// Holds only the paths that existed when ScriptPaths was assigned in the constructor.
        /// </summary>
        private List<string> _strScriptPaths;
        /// <summary>
        /// Scanners nest; the one on top supplies CurrentScanner and CurrentFile.
        /// </summary>
        private readonly Stack<PostScriptScanner> _scannerStack = new Stack<PostScriptScanner>();

        /// <summary>
        /// Maps each value that was in the three base dictionaries at the end of initialization
        /// back to its key. Execute uses it to label PostScriptDefineProcedure entries in the
        /// recent-executions log.
        /// </summary>
        private readonly SortedList _storedProcedureDebugReference = new SortedList();

        /// <summary>
        /// Filled in InitializeDictionaries with one instance per attribute key; a key that appears
        /// twice makes Dictionary.Add throw during construction.
        /// </summary>
        private readonly Dictionary<string, Operator> _postScriptOperators = new Dictionary<string, Operator>();

        private readonly Stack<PostScriptObject> _executionStack = new Stack<PostScriptObject>();

        /// <summary>
        /// Holds strings for the last 50 executed objects at most; AddToRecentExecutionsQueue drops
        /// the oldest.
        /// </summary>
        private readonly Queue _executionQueue = new Queue();

        /// <summary>
        /// Set when an exit exception is caught in Execute; cleared only by reading DidExit or by
        /// Clear.
        /// </summary>
        private bool _didExit;
        #endregion

        #region General Initialization
        /// <summary>
        /// The order matters: ScriptPaths must be assigned before InitializeDictionaries, because
        /// that method loads every script in it.
        /// </summary>
        public PostScriptContext(PostScriptGraphics g, List<string> strScriptPaths)
        {
            CurrentGraphics = g;
            ScriptPaths = strScriptPaths;
            InitializeDictionaries();
        }

        #endregion
        #region Current Scanner

        /// <summary>
        /// Null when no scanner has been pushed, and CurrentFile is then null as well.
        /// </summary>
        public PostScriptScanner CurrentScanner => _scannerStack.Count > 0 ? _scannerStack.Peek() : null;

        public void PushScanner(PostScriptScanner scanner)
        {
            _scannerStack.Push(scanner);
        }

        /// <summary>
        /// Stack.Pop throws InvalidOperationException on an empty scanner stack, not
        /// PostScriptParseException.
        /// </summary>
        public PostScriptScanner PopScanner()
        {
            return _scannerStack.Pop();
        }
        #endregion
        #region Graphics State Stack
        private readonly Stack<PostScriptGraphicsState> _graphicsStack = new Stack<PostScriptGraphicsState>();
        public Stack<PostScriptGraphicsState> GraphicsStack => _graphicsStack;

        public void PushGraphics(PostScriptGraphicsState g)
        {
            GraphicsStack.Push(g);
        }

        public PostScriptGraphicsState PopGraphics()
        {
            if (GraphicsStack.Count == 0)
                throw new PostScriptParseException("Nothing to pop off of the graphics stack!");
            return GraphicsStack.Pop();
        }
        #endregion
        #region Current File & Stream Shortcuts
        public PostScriptFile CurrentFile => CurrentScanner?.CurrentFile;
        #endregion
        #region Scripts
        public List<string> ScriptPaths
        {
            get { return _strScriptPaths; }

            // Copies only the paths that exist on disk and logs the rest, so the getter can return
            // fewer paths than were passed in.
            private set
            {
                _strScriptPaths = new List<string>();
                foreach (string p in value)
                {
                    if (File.Exists(p))
                        _strScriptPaths.Add(p);
                    else
                        ImportLog.WriteLine("Script File Not Found: " + p);
                }
            }
        }
        #endregion
        #region Graphics Interface
        public PostScriptGraphics CurrentGraphics { get; set; }
        #endregion
        #region Dictionaries
        /// <summary>
        /// Indices 0, 1 and 2 are always systemdict, globaldict and userdict once construction
        /// finishes. While scripts load, only index 0 exists, so GlobalDict and UserDict would
        /// throw ArgumentOutOfRangeException at that stage.
        /// </summary>
        public List<PostScriptDictionary> Dictionaries { get; private set; }

        public PostScriptDictionary SystemDict => Dictionaries[0];

        public PostScriptDictionary GlobalDict => Dictionaries[1];

        public PostScriptDictionary UserDict => Dictionaries[2];

        /// <summary>
        /// The last entry in the list is the top of the dictionary stack.
        /// </summary>
        public PostScriptDictionary CurrentDictionary => Dictionaries[Dictionaries.Count - 1];

        public void PushDictionary(PostScriptDictionary dict)
        {
            Dictionaries.Add(dict);
        }

        public PostScriptDictionary PopDictionary()
        {
            // The three base dictionaries can never be popped.
            if (Dictionaries.Count <= 3)
                throw new PostScriptParseException("Cannot Pop userdict!");

            PostScriptDictionary toReturn = CurrentDictionary;
            Dictionaries.RemoveAt(Dictionaries.Count - 1);
            return toReturn;
        }
        /// <summary>
        /// This method will remove all of the dictionaries above the system, global and user dictionaries.
        /// </summary>
        public void ClearDictionaryStack()
        {
            // Has the same effect on dictionaries as the RemoveRange in Clear, but leaves the
            // operand and execution stacks alone.
            while (Dictionaries.Count > 3)
                Dictionaries.RemoveAt(Dictionaries.Count - 1);
        }

        #region Dictionary Initialization
        private void InitializeDictionaries()
        {
            Dictionaries = new List<PostScriptDictionary>();
            List<PostScriptDictionary> dictList = new List<PostScriptDictionary>
            {
                new PostScriptDictionary(),  //0. System Dictionary
                new PostScriptDictionary(),  //1. Global Dictionary
                new PostScriptDictionary()   //2. User Dictionary
            };

            // Built-in operators are found only in this assembly.
            Assembly assembly = Assembly.GetExecutingAssembly();
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Types that cannot be loaded here (the assembly's WPF dialogs, where WPF is
                // missing) are skipped; the operators are among those that load.
                types = ex.Types.Where(t => t != null).ToArray();
            }
            foreach (Type type in types)
            {
                // Each attribute registers one key, so a type carrying several attributes is
                // registered under each of them. The cast requires the type to derive from
                // Operator.
                foreach (BuiltInOperatorAttribute attr in type.GetCustomAttributes(typeof(BuiltInOperatorAttribute), true))
                {
                    _postScriptOperators.Add(attr.Key, (Operator)assembly.CreateInstance(type.FullName));
                    // A second, separate instance is created for systemdict, so the operator table
                    // and systemdict hold different objects. Types that are not PostScriptObject
                    // appear only in the operator table.
                    PostScriptObject obj = assembly.CreateInstance(type.FullName) as PostScriptObject;
                    if (obj != null)
                        dictList[0].Push(obj, attr.Key);
                }
            }

            // Empty dictionaries that give scripts names they can refer to.
            dictList[0].Push(new PostScriptDictionary(), "statusdict");
            dictList[0].Push(new PostScriptDictionary(), "serverdict");
            dictList[0].Push(new PostScriptDictionary(), "errordict");
            dictList[0].Push(new PostScriptDictionary(), "$error");
            dictList[0].Push(new PostScriptDictionary(), "currentpagedevice");
            dictList[0].Push(PostScriptNull.Null, "null");
            dictList[0].Push(new PostScriptInteger(2), "languagelevel");

            // Each successfully loaded script path is appended to this text on its own line, and
            // the result becomes systemdict's product entry.
            var productStr = "Quaneren PS (" + assembly.FullName + ")";
            // During script loading CurrentDictionary is systemdict, and systemdict is not yet
            // read-only.
            Dictionaries.Add(dictList[0]); //Push the system dictionary in preparation for script loading.
            // A single scanner is reused for every script.
            PostScriptScanner scanner = new PostScriptScanner(this, null);
            foreach (var script in ScriptPaths)
            {
                ImportLog.WriteLine("Loading: \"" + script + "\"");
                StreamReader reader = new StreamReader(script);
                // Only scripts whose Load returns true are added to the product string.
                if (scanner.Load(reader))
                    productStr += "\n" + script;
            }
            // Throws away operands, execution entries and the exit flag left over from the
            // scripts. Clear trims only above three dictionaries, so with just systemdict present
            // the dictionary stack stays as it is.
            Clear();
            dictList[0].Push(new PostScriptString(productStr), "product");
            dictList[0].Push(new PostScriptString("3"), "version");
            dictList[0].Push(new PostScriptInteger(0), "revision");
            // Set only after the scripts and the product, version and revision entries are in
            // place.
            dictList[0].IsReadOnly = true;
            //These are defaults.
            Dictionaries.Add(dictList[1]);  //Push and Keep the Global dictionary
            Dictionaries.Add(dictList[2]);  //Push and Keep the User dictionary
            // Captures only what the dictionaries hold at this moment; definitions made later are
            // not added. If one value sits under two keys, the key enumerated last wins.
            foreach (DictionaryEntry item in dictList.SelectMany(dict => dict.List.Cast<DictionaryEntry>()))
            {
                _storedProcedureDebugReference[item.Value] = item.Key;
            }
        }
        #endregion
        #endregion
        #region Executions

        public Stack<PostScriptObject> ExecutionStack => _executionStack;

        /// <summary>
        /// Returns a copy that lists the top of the stack first, and leaves the stack as it was.
        /// For bottom A, B, top C it pops C, B, A into the list and then pushes A, B, C back.
        /// </summary>
        public List<PostScriptObject> ExecutionStackArray
        {
            get
            {
                List<PostScriptObject> toReturn = new List<PostScriptObject>();
                while (ExecutionStack.Count > 0)
                    toReturn.Add(ExecutionStack.Pop());

                for (int i = toReturn.Count - 1; i >= 0; i--)
                    ExecutionStack.Push(toReturn[i]);

                return toReturn;
            }
        }

        /// <summary>
        /// Null between objects and after Execute returns.
        /// </summary>
        public PostScriptObject CurrentlyExecuting { get; private set; }

        private void AddToRecentExecutionsQueue(string str)
        {
            _executionQueue.Enqueue(str);
            if (_executionQueue.Count > 50)
                _executionQueue.Dequeue();
        }
        public IEnumerable RecentExecutions => _executionQueue;

        public void Execute(PostScriptObject obj)
        {
            Execute(obj, false);
        }

        public void ExecuteWithExitCheck(PostScriptObject obj)
        {
            Execute(obj, true);
        }

        /// <summary>
        /// minStack records the depth on entry, and the loop runs until everything this call pushed
        /// has been consumed, including objects pushed by obj.Execute through PushExec. A nested
        /// Execute made by an operator therefore drains only its own part. For example, at depth 4
        /// obj is pushed (5); if it pushes two procedures (6), the loop continues until the depth
        /// is back to 4.
        /// </summary>
        private void Execute(PostScriptObject obj, bool checkForExit)
        {
            int minStack = ExecutionStack.Count;
            ExecutionStack.Push(obj);
            while (ExecutionStack.Count > minStack)
            {
                try
                {
                    CurrentlyExecuting = ExecutionStack.Pop();
                    // Null entries are popped and skipped.
                    if (CurrentlyExecuting != null)
                    {
                        string debug_ref = "";
                        // Only stored procedures get a name label, found through the reverse map
                        // built at initialization.
                        if (CurrentlyExecuting is PostScriptDefineProcedure)
                        {
                            object reference = _storedProcedureDebugReference[CurrentlyExecuting];
                            if (reference != null)
                                debug_ref = " (" + reference + ")";
                        }
                        AddToRecentExecutionsQueue(CurrentlyExecuting.ToString() + debug_ref);
                        CurrentlyExecuting.Execute(this);
                    }

                    // After an inner call has caught an exit, every enclosing call made with
                    // checkForExit discards its remaining entries. The flag is not reset here, so
                    // the unwinding continues outward until something reads DidExit.
                    if (checkForExit)
                    {
                        if (_didExit)
                        {
                            while (ExecutionStack.Count > minStack)
                                ExecutionStack.Pop();
                        }
                    }
                    CurrentlyExecuting = null;
                }
                catch (PostScriptExitException)
                {
                    _didExit = true;
                    while (ExecutionStack.Count > minStack)
                        ExecutionStack.Pop();
                    break;
                }
                catch (PostScriptParseException)
                {
                    while (ExecutionStack.Count > minStack)
                        ExecutionStack.Pop();
                    throw;
                }
            }
            CurrentlyExecuting = null;
        }

        /// <summary>
        /// Reading this clears the flag, so a second read returns false unless another exit happens
        /// in between.
        /// </summary>
        public bool DidExit
        {
            get
            {
                bool toReturn = _didExit;
                _didExit = false;
                return toReturn;
            }
        }

        /// <summary>
        /// An object pushed during an Execute loop runs next, before anything already on the stack
        /// below it.
        /// </summary>
        public void PushExec(PostScriptObject obj)
        {
            ExecutionStack.Push(obj);
        }
        #endregion
        #region Clear
        /// <summary>
        /// Resets the operand and execution stacks, the exit flag and any dictionaries above the
        /// three base ones. The graphics stack and the scanners are left untouched.
        /// </summary>
        public void Clear()
        {
            ObjectStack.Clear();
            ExecutionStack.Clear();
            _didExit = false;
            if (Dictionaries.Count > 3)
                Dictionaries.RemoveRange(3, Dictionaries.Count - 3);
        }
        #endregion
        #region Stack Functions
        private readonly Stack<PostScriptObject> _objectStack = new Stack<PostScriptObject>();

        public Stack<PostScriptObject> ObjectStack => _objectStack;

        /// <summary>
        /// Pops until a mark has been removed or the stack is empty; the mark itself is consumed.
        /// Calling it on an empty stack makes Stack.Pop throw.
        /// </summary>
        public void ClearToMark()
        {
            PostScriptMark f = null;
            while (f == null)
            {
                f = ObjectStack.Pop() as PostScriptMark;
                if (ObjectStack.Count == 0)
                    break;
            }
        }

        /// <summary>
        /// Counts the objects above the nearest mark and restores the stack. For bottom mark, 1,
        /// top 2 it pops three objects and returns 3 − 1 = 2. With no mark it returns the full
        /// depth: for a stack of 1, 2 it returns 1 + 2 − 1 = 2. An empty stack gives 0.
        /// </summary>
        public int CountToMark()
        {
            if (ObjectStack.Count == 0)
                return 0;

            int toReturn = 0;
            var temp = new Stack<PostScriptObject>();
            PostScriptMark f = null;
            while (f == null)
            {
                if (ObjectStack.Count == 0)
                {
                    toReturn = 1;
                    break;
                }

                var o = ObjectStack.Pop();
                f = o as PostScriptMark;
                temp.Push(o);
            }
            toReturn += temp.Count - 1;

            // temp holds the popped objects in reverse, so popping it restores their original
            // order.
            while (temp.Count > 0)
                ObjectStack.Push(temp.Pop());

            return toReturn;
        }

        public void Push(bool b)
        {
            ObjectStack.Push(new PostScriptBool(b));
        }

        public void Push(int n)
        {
            ObjectStack.Push(new PostScriptInteger(n));
        }

        /// <summary>
        /// The number type is chosen by PostScriptNumber.FromValue.
        /// </summary>
        public void Push(double d)
        {
            ObjectStack.Push(PostScriptNumber.FromValue(d));
        }

        public void Push(PostScriptObject obj)
        {
            ObjectStack.Push(obj);
        }

        /// <summary>
        /// Pushes the last element first, so objs[0] ends on top. This mirrors Pop(int), which
        /// returns the top first, so Push(Pop(n)) restores the stack. Pop(0) returns null, which
        /// this method cannot take.
        /// </summary>
        public void Push(List<PostScriptObject> objs)
        {
            for (int i = objs.Count - 1; i >= 0; i--)
                Push(objs[i]);
        }
        public int StackCount => ObjectStack.Count;

        public PostScriptObject Pop()
        {
            if (ObjectStack.Count == 0)
                throw new PostScriptParseException("Missing Object on Stack!");
            return ObjectStack.Pop();
        }

        /// <summary>
        /// The result lists the top of the stack first. n of zero gives null, not an empty list. If
        /// fewer than n objects are present, the objects already popped are lost when Pop throws.
        /// </summary>
        public List<PostScriptObject> Pop(int n)
        {
            if (n == 0)
                return null;

            if (n < 0)
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected non-negative integer, got {0}", n));

            List<PostScriptObject> toReturn = new List<PostScriptObject>(n);
            for (int i = 0; i < n; i++)
                toReturn.Add(Pop());
            return toReturn;
        }

        /// <summary>
        /// Accepts a matrix object or any six-element array, whose elements are converted one by
        /// one through GetDoubleArray.
        /// </summary>
        public PostScriptMatrix PopMatrix()
        {
            if (ObjectStack.Count == 0)
                throw new PostScriptParseException("Missing Matrix on Stack!");
            var obj = ObjectStack.Pop();
            if (obj == null)
                throw new PostScriptParseException("Missing Matrix on Stack!");
            if (obj is PostScriptMatrix matrix)
                return matrix;
            if (obj is PostScriptObjectArray array && array.Length == 6)
                return new PostScriptMatrix(GetDoubleArray(array));
            throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected Matrix, Got: \"{0}\"!", obj));
        }

        public PostScriptFile PopFile()
        {
            if (ObjectStack.Count == 0)
                throw new PostScriptParseException("Missing File on Stack!");
            var obj = ObjectStack.Pop();
            if (obj == null)
                throw new PostScriptParseException("Missing File on Stack!");
            if (!(obj is PostScriptFile file))
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected File, Got: \"{0}\"!", obj));
            return file;
        }

        public PostScriptName PopName()
        {
            if (ObjectStack.Count == 0)
                throw new PostScriptParseException("Missing Name on Stack!");
            var obj = ObjectStack.Pop();
            if (obj == null)
                throw new PostScriptParseException("Missing Name on Stack!");
            if (!(obj is PostScriptName name))
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected Name, Got: \"{0}\"!", obj));
            return name;
        }

        /// <summary>
        /// A non-number does not throw: it is logged and replaced by integer 1. PopInteger,
        /// PopPositiveInteger, PopChar, PopDouble and PopDoubles all inherit this, so for example
        /// PopPositiveInteger on a name returns 1.
        /// </summary>
        public PostScriptNumber PopNumber()
        {
            if (ObjectStack.Count == 0)
                throw new PostScriptParseException("Missing Number on Stack!");
            var obj = ObjectStack.Pop();
            if (obj == null)
                throw new PostScriptParseException("Missing Number on Stack!");
            var number = obj as PostScriptNumber;
            if (number == null)
            {
                ImportLog.WriteLine(string.Format(CultureInfo.InvariantCulture, "ERROR PostScriptContext:PopNumber " + "Expected Number, Got: \"{0}\"! Proceeding with returning PostScriptInteger 1", obj));
                return new PostScriptInteger(1);
            }

            return number;
        }

        public PostScriptString PopString()
        {
            if (ObjectStack.Count == 0)
                throw new PostScriptParseException("Missing string on Stack!");
            var obj = ObjectStack.Pop();
            if (obj == null)
                throw new PostScriptParseException("Missing string on Stack!");
            if (!(obj is PostScriptString toReturn))
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected string, Got: \"{0}\"!", obj));
            return toReturn;
        }

        /// <summary>
        /// A number is accepted as a boolean: any value whose magnitude exceeds 1e-12 becomes true,
        /// and 0 becomes false.
        /// </summary>
        public bool PopBoolean()
        {
            if (ObjectStack.Count == 0)
                throw new PostScriptParseException("Missing Boolean on Stack!");
            var obj = ObjectStack.Pop();
            if (obj == null)
                throw new PostScriptParseException("Missing Boolean on Stack!");
            if (obj is PostScriptNumber number)
                obj = new PostScriptBool(Math.Abs(number.DoubleValue - 0) > 0.000000000001);
            if (!(obj is PostScriptBool b1))
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected Boolean, Got: \"{0}\"!", obj));
            return b1.Value;
        }

        public PostScriptGraphicsState PopGraphic()
        {
            if (ObjectStack.Count == 0)
                throw new PostScriptParseException("Missing Graphics State on Stack!");
            var obj = ObjectStack.Pop();
            if (obj == null)
                throw new PostScriptParseException("Missing Graphics State on Stack!");
            if (!(obj is PostScriptGraphicsState state))
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected Graphics State, Got: \"{0}\"!", obj));
            return state;
        }

        /// <summary>
        /// A NamedDictionaryOperator is resolved into its dictionary through GetDictionary.
        /// </summary>
        public PostScriptDictionary PopDict()
        {
            if (ObjectStack.Count == 0)
                throw new PostScriptParseException("Missing Dictionary on Stack!");
            var obj = ObjectStack.Pop();
            if (obj == null)
                throw new PostScriptParseException("Missing Dictionary on Stack!");
            if (!(obj is PostScriptDictionary dict))
            {
                var dictOp = obj as NamedDictionaryOperator;
                if (!(obj is NamedDictionaryOperator))
                    throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected Dictionary, Got: \"{0}\"!", obj));
                return dictOp.GetDictionary(this);
            }

            return dict;
        }

        /// <summary>
        /// Only PostScriptInteger passes, so a real such as 2.0 is rejected even though its value
        /// is whole.
        /// </summary>
        public int PopInteger()
        {
            PostScriptNumber n = PopNumber();
            var i = n as PostScriptInteger;
            if (!(n is PostScriptInteger))
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected Int, Got: \"{0}\"!", n));
            return i.Value;
        }

        public int PopNonNegativeInteger()
        {
            PostScriptNumber n = PopNumber();
            var i = n as PostScriptInteger;
            if (!(n is PostScriptInteger))
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected Int, Got: \"{0}\"!", n));
            if (i.Value < 0)
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected Non-negative Integer, Got \"{0}\"!", n));
            return i.Value;
        }

        /// <summary>
        /// Accepts integers 0 to 255 only and casts them straight to char.
        /// </summary>
        public char PopChar()
        {
            PostScriptNumber n = PopNumber();
            if (!(n is PostScriptInteger i))
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected Char, Got: \"{0}\"!", n));
            if (i.Value < 0 || i.Value > 255)
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected Char (int in [0 255], Got \"{0}\"!", n));
            return (char)i.Value;
        }

        public int PopPositiveInteger()
        {
            PostScriptNumber n = PopNumber();
            var i = n as PostScriptInteger;
            if (!(n is PostScriptInteger))
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected Int, Got: \"{0}\"!", n));
            if (i.Value <= 0)
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected Positive Integer, Got \"{0}\"!", n));
            return i.Value;
        }

        public double PopDouble()
        {
            return PopNumber().DoubleValue;
        }

        /// <summary>
        /// Fills the array from the end, so it holds values in the order they were pushed. For 10
        /// 20 on the stack, 20 goes to index 1 and 10 to index 0, giving {10, 20}.
        /// </summary>
        public double[] PopDoubles(int n)
        {
            var toReturn = new double[n];
            for (int i = 0; i < n; i++)
                toReturn[n - i - 1] = PopDouble();

            return toReturn;
        }

        /// <summary>
        /// X is the value that was pushed first.
        /// </summary>
        public Point2d PopPoint()
        {
            double[] dbls = PopDoubles(2);
            return new Point2d(dbls[0], dbls[1]);
        }

        /// <summary>
        /// An array is wrapped in a new PostScriptDefineProcedure each time. That object is not in
        /// the debug map, so its executions are logged without a name.
        /// </summary>
        public PostScriptProcedure PopProcedure()
        {
            if (ObjectStack.Count == 0)
                throw new PostScriptParseException("Missing Procedure on Stack!");
            var obj = ObjectStack.Pop();
            if (obj == null)
                throw new PostScriptParseException("Missing Procedure on Stack!");
            if (!(obj is PostScriptProcedure toReturn))
            {
                var arrayObj = obj as PostScriptObjectArray;
                if (!(obj is PostScriptObjectArray))
                    throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected Procedure Array, Got: \"{0}\"!", obj));
                toReturn = new PostScriptDefineProcedure(arrayObj.Objects);
            }
            return toReturn;
        }

        /// <summary>
        /// The null object is returned as a C# null, which callers must handle.
        /// </summary>
        public PostScriptObjectArray PopArray()
        {
            if (ObjectStack.Count == 0)
                throw new PostScriptParseException("Missing Array on Stack!");
            var obj = ObjectStack.Pop();
            if (obj == null)
                throw new PostScriptParseException("Missing Array on Stack!");
            if (obj == PostScriptNull.Null)
                return null;
            if (!(obj is PostScriptObjectArray toReturn))
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected Array, Got: \"{0}\"!", obj));
            return toReturn;
        }

        /// <summary>
        /// Pops n objects and pushes them back rotated j places toward the top. For a b c with n=3,
        /// j=1, objs is [c,b,a] and temp becomes [c,a,b], pushed from index 0, which leaves c a b.
        /// A j of −1 turns into 2 (giving b c a), and a j of 4 turns into 1.
        /// </summary>
        public void Roll(int n, int j)
        {
            if (n < 0)
                throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "Expected non-negative integer, got {0}", n));
            // Checked before anything is popped, so a short stack is left untouched.
            if (n > ObjectStack.Count)
                throw new PostScriptParseException("Missing Object on Stack!");
            if (n == 0)
                return;

            List<PostScriptObject> objs = new List<PostScriptObject>(n);
            for (int i = 0; i < n; i++)
                objs.Add(ObjectStack.Pop());
            //Makes negative values nice and non-negative...
            j %= n;
            if (j < 0)
                j += n;

            PostScriptObject[] temp = new PostScriptObject[n];
            for (int i = 0; i < n; i++)
                temp[(i + j) % n] = objs[n - 1 - i];

            for (int i = n - 1; i >= 0; i--)
                ObjectStack.Push(temp[n - 1 - i]);
        }
        #endregion

        #region Convenient Lookups

        public PostScriptObject Lookup(string str)
        {
            return Lookup(str, out PostScriptDictionary _);
        }

        /// <summary>
        /// Searches from the top of the dictionary stack down, so a dictionary pushed later shadows
        /// the same key in lower ones, including systemdict. A null from a dictionary's Lookup
        /// counts as not found, and dictFound stays null when nothing matches.
        /// </summary>
        public PostScriptObject Lookup(string str, out PostScriptDictionary dictFound)
        {
            dictFound = null;
            for (int i = Dictionaries.Count - 1; i >= 0; i--)
            {
                var dict = Dictionaries[i];
                if (dict == null)
                    continue;
                var t = dict.Lookup(str);
                if (t == null)
                    continue;

                dictFound = dict;
                return t;
            }
            return null;
        }

        public PostScriptObject Lookup(PostScriptObject objKey)
        {
            return Lookup(objKey, out PostScriptDictionary _);
        }

        /// <summary>
        /// Same top-down search as the string overload, with the key given as an object.
        /// </summary>
        public PostScriptObject Lookup(PostScriptObject objKey, out PostScriptDictionary dictFound)
        {
            dictFound = null;
            for (int i = Dictionaries.Count - 1; i >= 0; i--)
            {
                var dict = Dictionaries[i];
                if (dict == null)
                    continue;
                var t = dict.Lookup(objKey);
                if (t == null)
                    continue;

                dictFound = dict;
                return t;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Each element goes through the operand stack so that PopDouble's conversion applies to
        /// it, including the substitute value 1 for non-numbers. The net depth of the operand stack
        /// is unchanged.
        /// </summary>
        private double[] GetDoubleArray(PostScriptObjectArray array)
        {
            double[] toReturn = new double[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                Push(array[i]);
                toReturn[i] = PopDouble();
            }
            return toReturn;
        }

        /// <summary>
        /// Empties the operand stack as it prints, numbering entries from 0 at the top.
        /// Dictionaries are written with ToString instead of Dump.
        /// </summary>
        public void DumpStack()
        {
            int c = 0;
            if (StackCount == 0)
                return;
            ImportLog.WriteLine("Stack Dump:");
            while (StackCount != 0)
            {
                var p = Pop();
                ImportLog.Write(string.Format(CultureInfo.InvariantCulture, "{0,3}: ", c++));
                if (p == null)
                    ImportLog.Write("<null>");
                else if (p is PostScriptDictionary)
                    ImportLog.Write(p.ToString());
                else
                    p.Dump();
                ImportLog.WriteLine("");
            }
            ImportLog.WriteLine("");
            ImportLog.WriteLine("");
            ImportLog.WriteLine("");
        }
    }
}
