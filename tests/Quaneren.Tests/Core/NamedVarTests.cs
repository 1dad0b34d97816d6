/*
 * Checks through reflection that a delegated item of double? answers GetS<double> with the
 * unwrapped value. Both generic types are internal to the Core assembly.
 */
using System;
using System.Reflection;
using Quaneren.Core;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class NamedVarTests
    {
        /// <summary>
        /// Matches the item-call signature and ignores its arguments, so the only value that can
        /// come through is 4.5.
        /// </summary>
        private static double? PointX(object obj, object item) => 4.5;

        [Fact]
        public void APointComponentItemGivesItsValueAsAScalar()
        {
            // The ".x" entry of a Point2d property is such a delegated item; GetScalar reads it through GetS<double>.
            var assembly = typeof(Layer).Assembly;
            // Binds the static PointX to the closed generic delegate type, which requires the
            // signatures to match.
            var call = Delegate.CreateDelegate(assembly.GetType("Quaneren.Core.NamedVarItemCall`1").MakeGenericType(typeof(double?)),
                typeof(NamedVarTests).GetMethod(nameof(PointX), BindingFlags.NonPublic | BindingFlags.Static));
            var item = Activator.CreateInstance(assembly.GetType("Quaneren.Core.NamedVarDelegatedItem`1").MakeGenericType(typeof(double?)), call, null);

            // GetS is generic, so it is closed over double before Invoke. The boxed result must
            // equal 4.5.
            var scalar = item.GetType().GetMethod("GetS").MakeGenericMethod(typeof(double)).Invoke(item, new object[] { null });

            Assert.Equal(4.5, scalar);
        }
    }
}
