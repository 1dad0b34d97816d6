/*
 * Builds a Config without running its constructors, sets its private fields by reflection and
 * writes it to config.xml through ConfigXmlBuilder. It then reads the file back into a second
 * uninitialized Config by applying every public static AtomicElement field of Config to the root
 * element. The paths, destinations and column configuration queries of the loaded instance must
 * match what was written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Quaneren.Core.Serialization;
using Workflow.Data.Configuration;
using Xunit;

namespace Quaneren.Tests.Workflow
{
    public class ConfigFileTests
    {
        /// <summary>
        /// Config's constructors fall back to the default product folder of the application
        /// container, which holds a WPF window and can't load under Mono: the configuration is an
        /// uninitialized instance whose fields are set, and read back by its atomic elements as
        /// AtomicReader.BuildObject does after constructing it.
        /// </summary>
        private static Config NewConfig() => (Config)FormatterServices.GetUninitializedObject(typeof(Config));

        /// <summary>
        /// GetField returns null for a name that does not match a private instance field, and
        /// SetValue then throws. So a renamed field fails the test at this step.
        /// </summary>
        private static void Set(Config config, string field, object value) =>
            typeof(Config).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(config, value);

        [Fact]
        public void ConfigWrittenToConfigXmlIsReadBack()
        {
            var folder = Path.Combine(Path.GetTempPath(), "workflow-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var config = NewConfig();
                Set(config, "_patternPath", Path.Combine(folder, "Patterns"));
                Set(config, "_productIdPath", Path.Combine(folder, "Products"));
                Set(config, "_orderPath", Path.Combine(folder, "Orders"));
                // An uninitialized instance holds null in every field, so each field the test
                // relies on is given a value here.
                Set(config, "_fileTags", new FileNaming());
                Set(config, "_destinations", new List<Destination>());
                Set(config, "_columnConfigurations", new List<ColumnConfiguration>
                {
                    new ColumnConfiguration("Shop", true, new[]
                    {
                        new ColumnItem("Id", ColumnType.ProductIdColumn),
                        new ColumnItem("Qty", ColumnType.RequiredProductPropertyColumn),
                        new ColumnItem("Angle", ColumnType.PatternRotationalParameterColumn),
                    }),
                });

                var fileName = Path.Combine(folder, "config.xml");
                new XDocument(ConfigXmlBuilder.BuildElement(ConfigXmlConstants.Root, config, ConfigXmlConstants.CurrentVersion)).Save(fileName);

                var root = XDocument.Load(fileName).Root;
                // The version written by the builder is read from the root attribute and passed to
                // each element, so reading follows the same version as writing.
                var version = int.Parse(root.Attribute(ConfigXmlConstants.Version).Value);
                var loaded = NewConfig();
                var record = new AtomicErrorRecord();
                // Only public static fields are scanned. The type test skips any of them that are
                // not atomic elements.
                foreach (var field in typeof(Config).GetFields(BindingFlags.Static | BindingFlags.Public))
                {
                    if (field.GetValue(null) is AtomicElement element)
                    {
                        element.SetValue(root, loaded, version, record);
                    }
                }

                Assert.Equal(Path.Combine(folder, "Patterns"), loaded.PatternPath);
                Assert.Equal(Path.Combine(folder, "Products"), loaded.ProductIdPath);
                Assert.Equal(Path.Combine(folder, "Orders"), loaded.OrderPath);
                Assert.Empty(loaded.Destinations);

                var columns = Assert.Single(loaded.ColumnConfigurations);
                Assert.Equal("Shop", columns.Name);
                Assert.True(columns.IsDefault);
                Assert.Equal("Id", columns.GetProductIdColumn());
                // The product id column counts as required together with Qty, while the rotation
                // column is not required.
                Assert.Equal(new[] { "Id", "Qty" }, columns.GetRequiredColumnList());
                Assert.Equal(new[] { "Angle" }, columns.GetColumnListByType(ColumnType.PatternRotationalParameterColumn));
            }
            finally
            {
                // The folder is deleted in finally, so it goes even when an assertion fails.
                Directory.Delete(folder, true);
            }
        }
    }
}
