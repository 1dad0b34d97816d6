/*
 * Parses short PDF content streams with the generated lexer and parser, then checks three things:
 * each statement's rule and operand texts, that a statement short of an operand becomes an error
 * node while its neighbours still parse, and that PdfStreamVisitor reads fractional operands alike
 * under a comma-decimal culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Antlr4.Runtime;
using Quaneren.Conversion;
using Quaneren.Conversion.Pdf;
using Quaneren.Conversion.Pdf.Antlr;
using Quaneren.Conversion.Pdf.Dialog;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Xunit;

namespace Quaneren.Tests.Conversion
{
    /// <summary>
    /// The content-stream lexer and parser generated from PdfStreamLexer.g4 / PdfStreamParser.g4,
    /// read as PdfImporter reads a page: one statement per operator, each its operands followed
    /// by the operator, which the path visitor takes from the statement's children.
    /// </summary>
    public class PdfContentStreamTests
    {
        private static PdfStreamParser.ContentContext Parse(string content)
        {
            using (var stream = new MemoryStream(Encoding.ASCII.GetBytes(content)))
            {
                var lexer = new PdfStreamLexer(new AntlrInputStream(stream));
                // Removing the listeners only silences syntax-error output; the parser's default
                // recovery still runs, which leaves the bad statement as an error child.
                lexer.RemoveErrorListeners();
                var parser = new PdfStreamParser(new CommonTokenStream(lexer));
                parser.RemoveErrorListeners();
                return parser.content();
            }
        }

        /// <summary>
        /// Each statement as its rule name and children texts.
        /// </summary>
        private static string[] Statements(PdfStreamParser.ContentContext content)
        {
            // A statement whose first child is a rule context shows as its rule name and child
            // texts, so "0 0 m" gives "m:0,0,m". Anything else shows as "error:" plus its text,
            // which GetText joins without spaces, giving "error:10l".
            return content.stat()
                .Select(s => s.GetChild(0) is ParserRuleContext r
                    ? PdfStreamParser.ruleNames[r.RuleIndex] + ":" + string.Join(",", r.children.Select(c => c.GetText()))
                    : "error:" + s.GetText())
                .ToArray();
        }

        [Fact]
        public void PathOperatorsParseIntoStatements()
        {
            var content = Parse("q 1 0 0 1 10 20 cm\n0 0 m 10.5 0 l 10 10 5 5 0 10 c h f*\nQ\n" +
                                "/OC /MC0 BDC 0 0 5 -5 re S EMC % comment\n" +
                                "BT /F1 12 Tf (a \\) b) Tj [(x) -20 (y)] TJ ET BI /W 1 /H 1 ID xy EI 1 0 0 RG");

            // S parses under rule sCap and Q under rule q, and the inline image from ID to EI
            // stays one token.
            Assert.Equal(new[]
            {
                "q:q", "cm:1,0,0,1,10,20,cm", "m:0,0,m", "l:10.5,0,l", "c:10,10,5,5,0,10,c", "h:h", "f:f*", "q:Q",
                "bdc:/OC,/MC0,BDC", "re:0,0,5,-5,re", "sCap:S", "emc:EMC",
                "bt:BT", "tf:/F1,12,Tf", "tj:(a \\) b),Tj", "tj:[(x)-20(y)],TJ", "et:ET", "bi:BI,/W,1,/H,1,ID xy EI", "rg:1,0,0,RG"
            }, Statements(content));
        }

        [Fact]
        public void FractionalOperandsReadTheSameWhereTheDecimalSeparatorIsAComma()
        {
            var tools = new ToolCollection { new CuttingTool("Knife") };
            var layers = new Dictionary<string, PdfLayerItem> { { "", new PdfLayerItem(true, "", false, tools, null) } };
            var visitor = new PdfStreamVisitor(new ImportLayers(tools), layers, new PdfImportOptions());
            visitor.Reset();

            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so a culture-sensitive parse of "0.5"
            // there would not give one half.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                visitor.Visit(Parse("1 0 0 1 0.5 0 cm 0 0 m 1.5 0 l S"));
            }
            finally
            {
                // Restoring in finally keeps a failed visit from leaving the thread's culture
                // changed for later tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            var line = Assert.IsType<LineEntity>(Assert.Single(visitor.CorePaths));
            // The cm matrix shifts x by 0.5, so "0 0 m" lands at (0.5, 0) and "1.5 0 l" at (2, 0);
            // S then strokes this into the single line entity.
            Assert.Equal(new[] { 0.5, 0, 2, 0 }, new[] { line.A.X, line.A.Y, line.B.X, line.B.Y });
        }

        [Fact]
        public void StatementWithMissingOperandIsSkipped()
        {
            // Here "10 l" has one operand where l takes two, so only that statement fails.
            var content = Parse("0 0 m 10 l 5 5 l S");

            var statements = Statements(content);
            Assert.Equal(new[] { "m:0,0,m", "l:5,5,l", "sCap:S" }, statements.Where(s => !s.StartsWith("error:")));
            Assert.Contains("error:10l", statements);
        }
    }
}
