using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.MotionControl.Engine.ElementGeneration;
using Quaneren.MotionControl.Engine.Elements;
using Quaneren.Plotting.Drivers;
using Xunit;

namespace Quaneren.Tests.Plotting
{
    public class CallabexTableControllerCommandProviderTests
    {
        /// <summary>
        /// The notch and slit detection of the pass generation, on a motion copy whose elements
        /// end with tool down, tool up, turn, tool down. The detection reads no provider state.
        /// </summary>
        [Fact]
        public void CopyEndingWithDownUpTurnDownIsASlit()
        {
            var elements = new List<MotionElement>
            {
                new MotionElement(new Command(2, 0)),
                new MotionElement(new Command(1, 0)),
                new MotionElement(new StopAndTurn(0.5, 0)),
                new MotionElement(new Command(2, 0)),
            };
            var provider = FormatterServices.GetUninitializedObject(typeof(CallabexTableControllerCommandProvider));
            var args = new object[] { elements, 0, null, null, null };

            var covered = (int)typeof(CallabexTableControllerCommandProvider)
                .GetMethod("CanBeReplacedWithNotch", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(provider, args);

            Assert.Equal(2, covered);
            Assert.Equal("slit", args[2]);
        }
    }
}
