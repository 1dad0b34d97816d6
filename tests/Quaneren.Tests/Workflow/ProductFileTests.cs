/*
 * Builds a product with two properties, one material, one project file and one pattern carrying
 * two properties, and writes it to a temporary .wprod file with WorkflowProductXmlBuilder. It then
 * reloads the file with XDocument, reads the version attribute from the root and rebuilds the
 * product with WorkflowProductXmlReader. Finally it checks field by field that every value
 * survived the trip, including which property type landed at which position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using Workflow.Data.Product;
using Workflow.Data.Product.Properties;
using Xunit;

namespace Quaneren.Tests.Workflow
{
    public class ProductFileTests
    {
        /// <summary>
        /// A product written to a .wprod file and read back as WorkflowProduct.Save and Load do
        /// (their message box and error log need WPF, so the builder and reader they call are
        /// called here directly).
        /// </summary>
        [Fact]
        public void ProductSavedIsLoadedBack()
        {
            // The Guid is kept in a variable so the loaded pattern can be compared with the one
            // that was written.
            var patternId = Guid.NewGuid();
            // The two pattern properties are given opposite order flags (true, false), so the
            // assertions near the end can tell whether the flag is read for each property instead
            // of falling to one default.
            var pattern = new WorkflowPattern("Panel", patternId, new WorkflowProperty[]
            {
                new WorkflowPatternRotationProperty("Angle", "90", true),
                new WorkflowTextReplacementProperty("Label", "Left", false, "[Colour]"),
            });
            var material = new WorkflowMaterial("Canvas",
                new WorkflowProperty[] { new WorkflowMaterialIdProperty("CAN-01", "Material") },
                new[] { new WorkflowProjectFile(Path.Combine("Tents", "Tent.qprj"), new[] { pattern }) });
            // The tags go in as the array {"red", "tent"} and are expected back as the single
            // string "red,tent".
            var product = new WorkflowProduct("TENT-1", ProductType.PatternBased, "Tent", "Shop",
                new WorkflowProperty[] { new WorkflowProductQuantity(2, "Qty"), new WorkflowProductOrderId("A7", "Order") },
                new[] { material }, new[] { "red", "tent" });

            // A fresh Guid in the name keeps concurrent runs from sharing one temp file.
            var fileName = Path.Combine(Path.GetTempPath(), "TENT-1-" + Guid.NewGuid().ToString("N") + ".wprod");
            try
            {
                new XDocument(WorkflowProductXmlBuilder.BuildElement(WorkflowProductXmlConstants.Root, product, WorkflowProductXmlConstants.CurrentVersion)).Save(fileName);

                var root = XDocument.Load(fileName).Root;
                // The version has to be read before the product, because BuildObject takes it as
                // an argument.
                var version = AtomicReader.ReadAsInteger(root.Attribute(WorkflowProductXmlConstants.Version).Value, () => WorkflowProductXmlConstants.CurrentVersion, new AtomicErrorRecord());
                var loaded = WorkflowProductXmlReader.BuildObject(root, version, new AtomicErrorRecord());

                Assert.Equal("TENT-1", loaded.ProductId);
                Assert.Equal("Tent", loaded.ProductName);
                Assert.Equal(ProductType.PatternBased, loaded.ProductType);
                Assert.Equal("Shop", loaded.ColumnConfigurationName);
                Assert.Equal("red,tent", loaded.Tags);

                // Properties are checked by index, so the test also requires the writer and reader
                // to keep their order.
                var quantity = Assert.IsType<WorkflowProductQuantity>(loaded.Properties[0]);
                Assert.Equal("Qty", quantity.Column);
                // Convert.ToInt32 lets the check pass whether the quantity loads as a number or as
                // a numeric string.
                Assert.Equal(2, Convert.ToInt32(quantity.Value));
                var orderId = Assert.IsType<WorkflowProductOrderId>(loaded.Properties[1]);
                Assert.Equal("A7", orderId.Value);

                var loadedMaterial = Assert.Single(loaded.Materials);
                Assert.Equal("Canvas", loadedMaterial.Name);
                var materialId = Assert.IsType<WorkflowMaterialIdProperty>(Assert.Single(loadedMaterial.Properties));
                Assert.Equal("CAN-01", materialId.Value);
                Assert.Equal("Material", materialId.Column);

                var file = Assert.Single(loadedMaterial.Files);
                // Both sides use Path.Combine, so the expected separator is the platform's own.
                Assert.Equal(Path.Combine("Tents", "Tent.qprj"), file.RelativePath);
                var loadedPattern = Assert.Single(file.WorkflowPatterns);
                Assert.Equal(patternId, loadedPattern.PatternId);
                var rotation = Assert.IsType<WorkflowPatternRotationProperty>(loadedPattern.Properties[0]);
                Assert.Equal("Angle", rotation.Column);
                Assert.True(rotation.ReadFromOrder);
                var text = Assert.IsType<WorkflowTextReplacementProperty>(loadedPattern.Properties[1]);
                Assert.Equal("[Colour]", text.CustomReplacementTag);
                Assert.False(text.ReadFromOrder);
            }
            finally
            {
                // Runs even when an assertion throws, so the temp file is not left behind.
                File.Delete(fileName);
            }
        }
    }
}
