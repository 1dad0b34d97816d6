/*
 * Holds the settings for element generation in one object whose values cannot change after
 * construction. The constructor only copies its arguments and does not check them, so negative
 * distances or radii are passed on as given.
 */
namespace Quaneren.MotionControl.Engine.ElementGeneration
{
    public class ElementGeneratorConfig
    {
        /// <summary>
        /// The fillet arguments come as closeness then minimum radius, the reverse of the property
        /// order, so positional callers must follow this order. If the last three arguments are
        /// left out, discrete entities are plotted, Beziers are not subdivided and tool delays are
        /// left out.
        /// </summary>
        public ElementGeneratorConfig(double linearPulseDistance, 
            bool enableFillets, 
            double filletCloseness, 
            double filletMinimumRadius, 
            double drillElementKeepOnDistance, 
            bool plotDiscreteEntities = true, 
            bool subdivideBeziers = false, 
            bool includeToolDelays = false)
        {
            LinearPulseDistance = linearPulseDistance;
            EnableFillets = enableFillets;
            FilletCloseness = filletCloseness;
            FilletMinimumRadius = filletMinimumRadius;
            DrillElementKeepOnDistance = drillElementKeepOnDistance;
            PlotDiscreteEntities = plotDiscreteEntities;
            SubdivideBeziers = subdivideBeziers;
            IncludeToolDelays = includeToolDelays;
        }

        public double LinearPulseDistance { get; }
        public bool EnableFillets { get; }
        public double FilletMinimumRadius { get; }
        public double FilletCloseness { get; }
        public double DrillElementKeepOnDistance { get; }
        public bool PlotDiscreteEntities { get; }
        public bool SubdivideBeziers { get; }
        public bool IncludeToolDelays { get; }
    }
}
