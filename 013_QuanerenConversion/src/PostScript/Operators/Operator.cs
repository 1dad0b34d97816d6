/*
 * Base class for every built-in operator. It reports the type name "operatortype" and is always
 * read-only and executable, with both setters ignoring assignments.
 */
using System.Reflection;

namespace Quaneren.Conversion.PostScript.Operators
{
    [Obfuscation(Exclude = true)]
    public abstract class Operator : Models.PostScriptObject
    {
        public override string GetPostScriptTypeName
        {
            get { return "operatortype"; }
        }

        public override bool IsReadOnly
        {
            get { return true; }
            set { }
        }

        public override bool IsExecutable
        {
            get { return true; }
            set { }
        }

        /// <summary>
        /// Writes the operator's BuiltInOperator keys to the import log inside a BeginDump/EndDump
        /// pair, separated by "|" when a class carries more than one.
        /// </summary>
        public override void Dump()
        {
            ImportLog.BeginDump();
            var i = 0;
            foreach (BuiltInOperatorAttribute p in GetType().GetCustomAttributes(typeof(BuiltInOperatorAttribute), true))
            {
                if (i++ > 0)
                    ImportLog.Write("|");
                ImportLog.Write(p.Key);
            }
            ImportLog.EndDump();
        }
    }
}
