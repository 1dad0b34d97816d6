/*
 * Writes a project zip with Templates\BasicData and Templates\Variables entries and checks what
 * TemplatesEngineFileUtility.ExtractVariables returns. Measured variables and variables that
 * depend on them are dropped. In the first test, basic data comes back as Width alone. With the
 * second argument set, text basic data is kept once per name regardless of case.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Serialization;
using Templates.Engine.IO;
using Templates.Engine.Variables;
using Xunit;
using ValueType = Templates.Engine.Variables.ValueType;

namespace Quaneren.Tests.TemplatesEngine
{
    public class TemplateFileVariablesTests : IDisposable
    {
        /// <summary>
        /// A fresh temporary path per instance; Dispose deletes the file after each test.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".project");

        public void Dispose()
        {
            File.Delete(_file);
        }

        /// <summary>
        /// A project archive written on Windows keeps its template entries as "Templates\...".
        /// </summary>
        private void WriteTemplateFile(VariableCollection basicData, VariableCollection variables)
        {
            using (var zip = ZipFile.Open(_file, ZipArchiveMode.Create))
            {
                // The backslash stays in the entry name, so the reader meets Windows-style entry
                // paths on every platform.
                using (var stream = zip.CreateEntry(@"Templates\BasicData").Open())
                    Operations.Write(basicData, stream);
                using (var stream = zip.CreateEntry(@"Templates\Variables").Open())
                    Operations.Write(variables, stream);
            }
        }

        [Fact]
        public void VariablesOfATemplateFileAreExtractedWithoutMeasuredOnesAndTheirDependants()
        {
            WriteTemplateFile(
                new VariableCollection
                {
                    new Variable("Width", "254", false, ValueType.Length, LengthUnits.Millimeters),
                    new Variable("Label", "", false, ValueType.Text, LengthUnits.Inches)
                },
                new VariableCollection
                {
                    new Variable("Height", "Width*2", false, ValueType.Length, LengthUnits.Millimeters),
                    new Variable("Seam", Guid.NewGuid().ToString(), true, ValueType.Measured, LengthUnits.Inches),
                    new Variable("Hem", "Seam+1", true, ValueType.Length, LengthUnits.Inches)
                });

            var extracted = TemplatesEngineFileUtility.ExtractVariables(_file);

            var width = Assert.Single(extracted.BasicData);
            Assert.Equal("Width", width.Name);
            // 254 millimetres is 10 inches, the value NativeValue reports.
            Assert.Equal(10.0, width.NativeValue, 9);
            // Height depends only on Width and keeps its expression; Seam is measured and Hem uses
            // Seam, so both are gone.
            Assert.Equal(new[] { "Height" }, extracted.Variables.Select(v => v.Name));
            Assert.Equal("Width*2", extracted.Variables[0].Expression);
        }

        [Fact]
        public void TextBasicDataIsKeptOnlyOncePerNameWhenPreserved()
        {
            WriteTemplateFile(
                new VariableCollection
                {
                    new Variable("Label", "A", false, ValueType.Text, LengthUnits.Inches),
                    new Variable("LABEL", "B", false, ValueType.Text, LengthUnits.Inches)
                },
                new VariableCollection());

            var extracted = TemplatesEngineFileUtility.ExtractVariables(_file, true);

            var label = Assert.Single(extracted.BasicData);
            // Label and LABEL clash when case is ignored; the first, with expression A, is the one
            // kept.
            Assert.Equal("A", label.Expression);
        }
    }
}
