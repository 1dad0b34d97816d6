using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Workflow.Data.Configuration;
using Workflow.IssueSystem;
using Workflow.Orders;
using Workflow.Orders.Issues;
using Xunit;

namespace Quaneren.Tests.Workflow
{
    public class OrderFileTests
    {
        /// <summary>
        /// A configuration holding these column layouts. Config's constructors fall back to the
        /// default product folder of the application container, which holds a WPF window and can't
        /// load under Mono, so the layouts are set on an uninitialized instance.
        /// </summary>
        private static Config ConfigWith(params ColumnConfiguration[] columnConfigurations)
        {
            var config = (Config)FormatterServices.GetUninitializedObject(typeof(Config));
            typeof(Config).GetField("_columnConfigurations", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(config, new List<ColumnConfiguration>(columnConfigurations));
            return config;
        }

        /// <summary>
        /// The order file's headers pick the column configuration that knows them all; a file
        /// missing one of that configuration's required columns is refused as a whole (not
        /// cancelled, no order).
        /// </summary>
        [Fact]
        public void OrderCsvIsReadAgainstTheColumnConfigurationItsHeadersMatch()
        {
            var web = new ColumnConfiguration("Web", false, new[]
            {
                new ColumnItem("Code", ColumnType.ProductIdColumn),
                new ColumnItem("Amount", ColumnType.RequiredProductPropertyColumn),
            });
            var shop = new ColumnConfiguration("Shop", true, new[]
            {
                new ColumnItem("Id", ColumnType.ProductIdColumn),
                new ColumnItem("Qty", ColumnType.RequiredProductPropertyColumn),
                new ColumnItem("Colour", ColumnType.TextReplacementColumn),
            });

            var fileName = Path.Combine(Path.GetTempPath(), "order-" + Guid.NewGuid().ToString("N") + ".csv");
            try
            {
                File.WriteAllText(fileName, "Id,Colour\r\nTENT-1,red\r\nTENT-2,blue\r\n");

                var result = Order.OpenOrder(null, fileName, ConfigWith(web, shop), out var columnConfiguration);

                Assert.Same(shop, columnConfiguration);
                Assert.False(result.Canceled);
                Assert.Null(result.Order);
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// Processing adds issues from its worker threads; an enumeration already under way goes on
        /// over the issues it started with.
        /// </summary>
        [Fact]
        public void ProcessingIssuesEnumerateWhileAnotherThreadAddsOne()
        {
            var issues = new IssueCollection(null) { new FileMissingIssue("TENT-1", "a.awu") };

            using (var enumerator = issues.GetEnumerator())
            {
                Assert.True(enumerator.MoveNext());
                Task.Run(() => issues.Add(new FileMissingIssue("TENT-2", "b.awu"))).Wait();

                Assert.False(enumerator.MoveNext());
            }
            Assert.Equal(2, issues.Count);
        }
    }
}
