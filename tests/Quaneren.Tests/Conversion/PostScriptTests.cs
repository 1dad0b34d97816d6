using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quaneren.Conversion.PostScript;
using Quaneren.Conversion.PostScript.Models;
using Quaneren.Conversion.PostScript.Procedures;
using Xunit;

namespace Quaneren.Tests.Conversion
{
    /// <summary>
    /// The PostScript scanner. The interpreter itself (PostScriptContext) finds its operators by
    /// reflecting over every type of the assembly, which fails under Mono because the assembly
    /// holds WPF dialogs, so paths are followed here up to the objects the scanner hands on.
    /// </summary>
    public class PostScriptTests
    {
        private static List<PostScriptObject> Scan(string source)
        {
            var scanner = new PostScriptScanner(null, new StringReader(source));
            var objects = new List<PostScriptObject>();
            PostScriptObject obj;
            while ((obj = scanner.GetNextObject()) != null)
            {
                objects.Add(obj);
            }
            return objects;
        }

        [Fact]
        public void PathProgramScansIntoNumbersNamesProceduresAndStrings()
        {
            var objects = Scan("%!PS-Adobe-3.0 EPSF-3.0\n/m {moveto} bind def\n" +
                               "newpath 0 0 m 100.5 -2e1 lineto 16#1F 0 rlineto closepath\n" +
                               "(a (nested) \\(string\\)\\101) <48 49 7> <~87cURDZ~> stroke");

            Assert.Equal(new[] { "/m", "{moveto}", "bind", "def", "newpath", "0", "0", "m", "100.5", "-20", "lineto", "31", "0", "rlineto",
                "closepath", "(a (nested) (string)A)", "(HIp)", "(Hello)", "stroke" }, objects.Select(Describe));
            Assert.IsType<PostScriptInteger>(objects[11]);
            Assert.False(((PostScriptName)objects[0]).IsExecutable);
            Assert.True(((PostScriptName)objects[2]).IsExecutable);
        }

        [Fact]
        public void UnterminatedProcedureIsAnError()
        {
            var scanner = new PostScriptScanner(null, new StringReader("{ 0 0 moveto"));

            var e = Assert.Throws<PostScriptParseException>(() => scanner.GetNextObject());
            Assert.Equal("EOF!", e.Message);
        }

        private static string Describe(PostScriptObject obj)
        {
            switch (obj)
            {
                case PostScriptPushProcedure push:
                    return "{" + string.Join(" ", ((PostScriptDefineProcedure)push.Value).Commands.Select(Describe)) + "}";
                default:
                    return obj.ToString();
            }
        }
    }
}
