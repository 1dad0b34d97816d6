/*
 * Executable PostScript procedures share the type name "arraytype" and report themselves
 * executable, ignoring any value assigned to IsExecutable.
 */
using System.Reflection;
using Quaneren.Conversion.PostScript.Models;

namespace Quaneren.Conversion.PostScript.Procedures
{
    [Obfuscation(Exclude = true)]
    public abstract class PostScriptProcedure : PostScriptObject
    {
        public override string GetPostScriptTypeName
        {
            get { return "arraytype"; }
        }

        public override bool IsExecutable { get => true; set { } }
	}
}
