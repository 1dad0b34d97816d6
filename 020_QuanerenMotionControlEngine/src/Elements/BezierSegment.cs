using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Quaneren.MotionControl.Engine.Utilities;

namespace Quaneren.MotionControl.Engine.Elements
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class BezierSegment : Element
    {
        // My inverse kinematics can change virtual axis motion in the overall buffer and not keep all of the
        // virtual axis within the bounds.  I have no way of knowing ahead of time how much will change because of
        // the coupled axes.  "Simple" geometries clamp does not contain an inverse kinematic solution. The steering
        // wheel changes based only on the tool's current position (great), whereas the Bezier has many solutions
        // based on the motion vector of interest at the moment (not great).  With respect to course buffers, this
        // all just equates to velocity clamping attempts.  Try a few times every time until we either succeed or
        // give up by going back to zero velocity.
        //
        private const int VelocityClampingTries = 4;

        /// <summary>
        /// For constant velocity buffers, we can fiddle with it in a good way.
        /// </summary>
        private const int ConstantVelocityAdjustmentTries = 4;

        private const double ConcaveUpMaxVelocityFactor = 0.95;

        /// <summary>
        /// The min acceleration section length needs to be at least as long as the max desired acceleration section.
        /// </summary>
        private const double TwoZoneMinAccelLengthFraction = 0.05;

        /// <summary>
        /// This is the max allowed acceleration section.  It has a very strong effect on cycle time.  We do not want the
        /// max acceleration or deceleration lengths to be more than this big of a fraction of the total full acceleration length.
        /// </summary>
        private const double TwoZoneMaxAccelLengthFraction = 0.7;

        /// <summary>
        /// For calculation quick reasons, we look at moving across 10% of the length of the curve vs. 100% of the
        /// length of the curve to figure out how much acceleration to allow through this tool profile.
        /// </summary>
        private const double ReducedAccelCalculationLengthFraction = 0.1;

        private readonly BezierTangentVector[] _tangentVectors;
        private readonly double              _length;

        public BezierSegment(BezierTangentVector[] tangentVectors, double arcLength, double maxCurvature, int toolIndex, double nextElementAngleChange)
            : base(toolIndex, nextElementAngleChange)
        {
            _tangentVectors = tangentVectors;
            _length = arcLength;
            // A maxCurvature of zero gives an infinite radius.
            Radius = 1 / maxCurvature;
        }

        public override double GetLength(ConsumerType type) { return _length; }
        public override double Radius { get; }
        public override ConsumerType[] SupportedTypes => new [] { ConsumerType.Gantry };

        internal override ThetaChange ThetaChangeType => ThetaChange.Dependent;
        public BezierTangentVector[] TangentVectors => _tangentVectors;

        protected override double GetMaximumExitVelocity(ToolProfile tool)
        {
            // The exit limit comes from the radius at the last vector, lowered by 5% for
            // decreasing concave-up curves.
            double vMax = Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[_tangentVectors.Length - 1].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Both);

            var shape = GetCurveShape(tool);
            if (shape.Type == BezierVelocityCurveType.DecreasingConcaveUp)
            {
                vMax *= ConcaveUpMaxVelocityFactor;
            }
            return vMax;
        }

        protected override double GetMaximumEntryVelocity(MotionSettings settings, MotionConsumer consumer, Dictionary<ConsumerType, double> endVelocities)
        {
            ToolProfile tool = consumer.GetProfile(ToolIndex);

            // Exit velocity needs to be clamped as well.
            double maxExitVelocity = GetMaximumExitVelocity(tool);
            // Writes the clamped exit velocity back into the shared dictionary, so callers see the
            // reduced value.
            if (maxExitVelocity < endVelocities[consumer.Type])
            {
                endVelocities[consumer.Type] = maxExitVelocity;
            }

            // 1) Can we instantaneously get to the velocity we pass back?
            double maxVelocity = Utilities.Utilities.GetMaxLinearEntryVelocity(tool, _length, _tangentVectors[0].RadiusOfCurvature, endVelocities[consumer.Type], out _);
            if (maxVelocity < endVelocities[consumer.Type])
            {
                // MaxVelocity needs to be increased until it passes.  Bump up the entry velocity
                // and MaxVelocity together by which amount this one is off.
                //
                double maxAcceleration = Utilities.Utilities.GetLengthLimitedAcceleration(tool, tool.MaxAcceleration, _length);
                // v_end² − 2aL is the squared lowest entry speed that still reaches v_end within
                // the length. For example, 10² − 2·20·2 = 20, about 4.47.
                double velocityLimitSquared = endVelocities[consumer.Type] * endVelocities[consumer.Type] - 2 * maxAcceleration * _length;
                if (velocityLimitSquared >= 0)
                {
                    double velocityLimit = Math.Sqrt(velocityLimitSquared);
                    if (velocityLimit >= maxVelocity)
                    {
                        // What velocity delta are we short of the target that we can instantaneously achieve?
                        double dV = endVelocities[consumer.Type] - velocityLimit;
                        // Raises the target by the amount the limit falls short, so entry and
                        // target move up together.
                        endVelocities[consumer.Type] = maxVelocity + dV;
                    }
                }
            }

            // 2) Evaluate the final velocity curve.  It needs to have a low enough entry velocity to not exceed max velocity.
            var shape = GetCurveShape(tool);
            double v0 = endVelocities[consumer.Type];
            if (shape.Type == BezierVelocityCurveType.Constant)
            {
                // Short circuit.  Clamping is trivial.
            }
            else if (shape.Type == BezierVelocityCurveType.IncreasingConcaveUp && maxVelocity < v0)
            {
                // It's roughly a solved problem at this point.
                // We need to allow for a bigger accel length than a long buffer allows in order to obtain enough entry velocity.
                // This is ideal case for the lower velocity curve.  We can't ever get much faster than this anyway.
                //
                maxVelocity *= ConcaveUpMaxVelocityFactor;
                // Up to 10 tries are allowed here because entry clamping happens once per element,
                // not inside the profile bisection.
                if (ClampEndVelocityToIncreasingConcaveUpCurve(tool, shape, maxVelocity, v0, _length, out double vVirtual, out _, 10))
                {
                    endVelocities[consumer.Type] = vVirtual;
                }
            }
            else if (shape.Type == BezierVelocityCurveType.DecreasingConcaveUp && maxVelocity > v0)
            {
                // Get the virtual axis to slow down enough such that the accel length will land velocity on the clamped max velocity.
                if (ClampInitialVelocityToDecreasingConcaveUpCurve(tool, shape, maxVelocity, v0, _length, out double vVirtual, out _, 10))
                {
                    maxVelocity = vVirtual;
                }
            }

            // The return value is the entry velocity; endVelocities may have been changed as a
            // side effect.
            return maxVelocity;
        }

        internal override Dictionary<ConsumerType, VelocityProfile> GetVelocityProfiles(MotionSettings settings, Dictionary<ConsumerType, double> initialVelocities, Dictionary<ConsumerType, double> endVelocities, Dictionary<ConsumerType, double> combinedElementLengths)
        {
            var profiles = new Dictionary<ConsumerType, VelocityProfile>();

            foreach (ConsumerType type in SupportedTypes)
            {
                MotionConsumer consumer = settings.GetConsumer(type);
                if (consumer != null)
                {
                    ToolProfile tool = consumer.GetProfile(ToolIndex);
                    double maximumAcceleration = tool.MaxAcceleration;
                    double maximumDeceleration = tool.MaxDeceleration;
                    maximumAcceleration = Utilities.Utilities.GetLengthLimitedAcceleration(tool, maximumAcceleration, _length);
                    maximumDeceleration = Utilities.Utilities.GetLengthLimitedAcceleration(tool, maximumDeceleration, _length);

                    // Constant velocity curve segments can create profiles as normal.
                    // Since none of the velocities change along the curve, then it's not a special rule.
                    //
                    var shape = GetCurveShape(tool);
                    VelocityProfile profile = GetProfile(settings, tool, shape, initialVelocities[type], endVelocities[type], maximumAcceleration, maximumDeceleration);

                    profiles.Add(type, profile);
                }
            }

            return profiles;
        }

        /// <summary>
        /// Builds the accel / constant-velocity / decel profile along the curve. Whenever the
        /// boundaries or velocities do not fit, it falls back to TryCreateTwoZoneProfile.
        /// </summary>
        private VelocityProfile GetProfile(MotionSettings settings, ToolProfile tool, BezierVelocityCurveShape shape, double initialVelocity, double endVelocity, double maxAcceleration, double maxDeceleration)
        {
            // A constant curvature limit means the base-class straight-line profile applies
            // unchanged.
            if (shape.Type == BezierVelocityCurveType.Constant)
            {
                return GetVelocityProfile(settings, tool, initialVelocity, endVelocity, maxAcceleration, maxDeceleration, _length);
            }

            // Acceleration and deceleration vs. distance along the curve.
            // Acceleration sections are determined by which positions along the curve will determine the enter/exit velocities.
            //
            AccelerateToMaxCurveVelocity(tool, initialVelocity, maxAcceleration, out int accelEndIndex);
            DecelerateToMaxCurveVelocity(tool, endVelocity, maxDeceleration, out int decelStartIndex);

            int lastTangentIndex = _tangentVectors.Length - 1;
            // Minimum constant-velocity span, counted in tangent intervals. For example, a
            // fraction of 0.1 over 40 intervals gives 4.
            int minCVSectionCount = (int)Math.Ceiling(settings.MinimumConstantVelocityFraction * lastTangentIndex);
            double accel = maxAcceleration;
            double decel = maxDeceleration;
            if (IsIncreasing(shape.Type))
            {
                // Curve is concave up.  The highest curvature is last, and it has a greater or equal magnitude to the first curvature.
                // If the first accel section is at the beginning (doing so is best), then we can alter the accel/decel shape without anything else changing.
                // For constant velocity buffers, we can also alter the max velocity attained to an extent also.  Altering this does not necessarily help accel/decel time.
                // If considering the accel shape exclusively helps cycle time, then we should do it.
                // The two zone case is still used and is never considered harmful.
                ///////////////////////////////////
                //
                // Speed Profile == "||\\".
                // 
                // If decel occurs morethan 10% of the way to the end of the buffer and accelerated more than 10% of the way from the beginning,
                // don't consider it.  We need to reduce max velocity in the middle.  Extend the low accel zone now.
                //
                // I'm trying to limit the extent that we have to do this potentially convergence-heavy process.
                if (accelEndIndex == 0 || (double)accelEndIndex / lastTangentIndex < ReducedAccelCalculationLengthFraction)
                {
                    // o If an low velocity acceleration section is possible (buffer begins with accel), then it will go through the local min of the curvature (hopefully).
                    // o We want to use the max velocity of the lowest curvature over the whole buffer because the actual max velocity curve can be defined at
                    //   the end of the buffer but overlap such that the max velocity of a segment in the middle exceeds the minimum velocity at the end.
                    //   This way, we know that the acceleration will not reach the ramped max velocity unless the accel length is about a whole buffer.
                    //
                    int xVelocityValue;
                    // Without a zero-slope region the lowest acceleration limit is taken at the
                    // last, high-curvature vector.
                    if (shape.ZeroSlopeStartIndex == -1)
                    {
                        xVelocityValue = _tangentVectors.Length - 1; // The lowest velocity possible over the buffer is at the high curvature end.
                    }
                    else
                    {
                        xVelocityValue = shape.ZeroSlopeStartIndex;
                    }
                    double xVelocityValue2 = Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[xVelocityValue].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Acceleration);
                    double x2 = _tangentVectors[xVelocityValue].Displacement;

                    // Assuming we reach either xVelocityValue2 or maxAcceleration, what max accel do we need?
                    double xAccelerationValue = Utilities.Utilities.GetAcceleration(initialVelocity, xVelocityValue2, x2);

                    // If the high acceleration is more, then we should allow the acceleration to go through the rest of the buffer.
                    // If it's still not enough, then just use max acceleration to stop at the end of the buffer.
                    if (maxAcceleration <= xAccelerationValue)
                    {
                        if (xVelocityValue < lastTangentIndex)
                        {
                            // Allow accel through the end of the buffer and see what we get.
                            xVelocityValue = lastTangentIndex;
                            x2 = _length;
                            xVelocityValue2 = Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[xVelocityValue].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Acceleration);
                            xAccelerationValue = Utilities.Utilities.GetAcceleration(initialVelocity, xVelocityValue2, x2);
                        }
                        if (maxAcceleration <= xAccelerationValue)
                        {
                            // OK, fine.  Just limit the velocity reached by this acceleration segment to the lowest value possible to hit the max desired acceleration.
                            xAccelerationValue = maxAcceleration;
                            xVelocityValue2 = Utilities.Utilities.GetAccelerationEndVelocity(initialVelocity, xAccelerationValue, x2);
                        }
                    }

                    if (shape.Type == BezierVelocityCurveType.IncreasingConcaveUp)
                    {
                        // If we have a max accel section that goes all the way from the beginning to the end, then we're back
                        // to concave up and we should evaluate this again.  We need to clamp the velocity all over again in this case.
                        //
                        ClampEndVelocityToIncreasingConcaveUpCurve(tool, shape, initialVelocity, xVelocityValue2, x2, out _, out accel, ConstantVelocityAdjustmentTries);

                        // When the limit at the chosen index is below the limit at the end, the
                        // curve is not monotonic. The accel end is moved to just before the first
                        // point the ramp would overrun.
                        if (xVelocityValue < lastTangentIndex && Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[xVelocityValue].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Acceleration) < Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[_tangentVectors.Length - 1].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Acceleration))
                        {
                            // It needs to go away because the curve is not monotonically increasing...  It's now lower towards the end of the buffer.
                            for (int i = xVelocityValue + 1; i < _tangentVectors.Length - 1; i++)
                            {
                                double reachable = Utilities.Utilities.GetAccelerationEndVelocity(initialVelocity, accel, _tangentVectors[i].Displacement);
                                double maxVelocity = Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[i].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Acceleration);
                                if (reachable >= maxVelocity)
                                {
                                    accelEndIndex = i - 1;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // We still want the max accel in the generalized two zone search.
                            accelEndIndex = xVelocityValue;
                        }
                    }
                    else
                    {
                        // For the concave-down increasing case the reduced acceleration is taken
                        // directly, with no clamping pass.
                        accel = xAccelerationValue;
                        accelEndIndex = xVelocityValue;
                    }
                }
                ///////////////////////////////////
            }
            ///////////////////////////////////
            //
            // Speed Profile == "//\\"
            // Here we know that the deceleration is increasing as well.  We still need to evaluate the deceleration curve reductions.
            // In this form, we just mirror the accel decision process off the end of the buffer.
            //
            if (!IsIncreasing(shape.Type))
            {
                // Mirror of the acceleration test, measured in intervals from the end of the
                // buffer.
                if (decelStartIndex == lastTangentIndex || (double)GetDecelerationSections(decelStartIndex) / lastTangentIndex < ReducedAccelCalculationLengthFraction)
                {
                    int xVelocityValue;
                    if (shape.ZeroSlopeEndIndex == -1)
                    {
                        xVelocityValue = 0; // The lowest velocity possible over the buffer is at the high curvature end.
                    }
                    else
                    {
                        xVelocityValue = shape.ZeroSlopeEndIndex;
                    }
                    double xVelocityValue2 = Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[xVelocityValue].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Deceleration);
                    // Deceleration distances are measured back from the end of the curve, hence
                    // _length minus the displacement.
                    double x2 = _length - _tangentVectors[xVelocityValue].Displacement;

                    // Assuming we reach either xVelocityValue2 or maxAcceleration, what max accel do we need?
                    double xAccelerationValue = Utilities.Utilities.GetAcceleration(endVelocity, xVelocityValue2, x2);

                    // If the high acceleration is more, then we should allow the acceleration to go through the rest of the buffer.
                    // If it's still not enough, then just use max acceleration to stop at the end of the buffer.
                    if (maxDeceleration <= xAccelerationValue)
                    {
                        if (xVelocityValue > 0)
                        {
                            // Allow accel through the end of the buffer and see what we get.
                            xVelocityValue = 0;
                            x2 = _length;
                            xVelocityValue2 = Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[xVelocityValue].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Deceleration);
                            xAccelerationValue = Utilities.Utilities.GetAcceleration(endVelocity, xVelocityValue2, x2);
                        }
                        if (maxDeceleration <= xAccelerationValue)
                        {
                            // OK, fine.  Just limit the velocity reached by this acceleration segment to the lowest value possible to hit the max desired acceleration.
                            xAccelerationValue = maxDeceleration;
                            xVelocityValue2 = Utilities.Utilities.GetAccelerationEndVelocity(endVelocity, xAccelerationValue, x2);
                        }
                    }

                    if (shape.Type == BezierVelocityCurveType.DecreasingConcaveUp)
                    {
                        // If we have a max accel section that goes all the way from the beginning to the end, then we're back
                        // to concave up and we should evaluate this again.  We need to clamp the velocity all over again in this case.
                        //
                        ClampInitialVelocityToDecreasingConcaveUpCurve(tool, shape, xVelocityValue2, endVelocity, x2, out _, out decel, ConstantVelocityAdjustmentTries);

                        if (xVelocityValue > 0 && Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[xVelocityValue].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Deceleration) < Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[0].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Deceleration))
                        {
                            // It needs to go away because the curve is not monotonically increasing...  It's now lower towards the end of the buffer.
                            for (int i = xVelocityValue - 1; i > 0; i--)
                            {
                                double reachable = Utilities.Utilities.GetAccelerationEndVelocity(endVelocity, decel, _length - _tangentVectors[i].Displacement);
                                double maxVelocity = Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[i].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Deceleration);
                                if (reachable >= maxVelocity)
                                {
                                    decelStartIndex = i + 1;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // We still want the max accel in the generalized two zone search.
                            decelStartIndex = xVelocityValue;
                        }
                    }
                    else
                    {
                        decel = xAccelerationValue;
                        decelStartIndex = xVelocityValue;
                    }
                }
            }
            ///////////////////////////////////

            // If this buffer is a bad fit, we want to expand it so that it can fit the generalized two zone profile.
            if (accelEndIndex == 0 || decelStartIndex == lastTangentIndex)
            {
                return TryCreateTwoZoneProfile(tool, shape, initialVelocity, endVelocity, maxAcceleration, maxDeceleration, minCVSectionCount, decelStartIndex, accelEndIndex);
            }

            // Step 4
            // Correct the tangent vector locations to meet the minimum constant velocity percentage.
            // I only observed this when I was considering offsets of 15% and only for the constant radius curve.  When constant, we
            // might end up with low low enough total velocities such that we don't reach the 2 zone minimum and end up with a one
            // zone solution.  We need to expand the buffer bigger if so.  I need to look at this everywhere else.  This is the only one
            // it caused me trouble in though.
            if (decelStartIndex < accelEndIndex)
            {
                int decelerationSections = GetDecelerationSections(decelStartIndex);
                if (decelerationSections < accelEndIndex)
                {
                    accelEndIndex = decelStartIndex;
                    if (accelEndIndex - minCVSectionCount >= decelerationSections)
                    {
                        accelEndIndex -= minCVSectionCount;
                    }
                }
                else if (decelerationSections > accelEndIndex)
                {
                    decelStartIndex = accelEndIndex;
                    if (GetDecelerationSections(decelStartIndex + minCVSectionCount) >= accelEndIndex)
                    {
                        decelStartIndex += minCVSectionCount;
                    }
                }
            }
            // Widens the constant-velocity span one interval per side. Boundaries stop at index 1
            // and at Length-2, and the loop exits when both limits are reached even if the span is
            // still short.
            while (decelStartIndex - accelEndIndex < minCVSectionCount)
            {
                if (decelStartIndex < _tangentVectors.Length - 2 && decelStartIndex - accelEndIndex < minCVSectionCount)
                {
                    decelStartIndex++;
                }
                if (accelEndIndex > 1 && decelStartIndex - accelEndIndex < minCVSectionCount)
                {
                    accelEndIndex--;
                }
                if (accelEndIndex == 1 && decelStartIndex == _tangentVectors.Length - 2)
                {
                    break;
                }
            }

            // Step 5)
            // Now that we have consolidated the section boundaries, we are free to calculate some velocities. Need to agree that we can reach these values.
            double initialVelocityAtAccelEnd = Utilities.Utilities.GetAccelerationEndVelocity(initialVelocity, accel, _tangentVectors[accelEndIndex].Displacement);
            double endVelocityAtDecelStart = Utilities.Utilities.GetAccelerationEndVelocity(endVelocity, decel, _length - _tangentVectors[decelStartIndex].Displacement);

            // Take the min of what we can get from either of the extremes
            double targetVelocity = Math.Min(initialVelocityAtAccelEnd, endVelocityAtDecelStart);

            // If the target velocity is slower than start or end velocity, bail out and use a generalized solution
            if (targetVelocity < initialVelocity || targetVelocity < endVelocity)
            {
                return TryCreateTwoZoneProfile(tool, shape, initialVelocity, endVelocity, maxAcceleration, maxDeceleration, minCVSectionCount, decelStartIndex, accelEndIndex);
            }

            double distanceAccel = Utilities.Utilities.GetAccelerationDistanceFromVelocity(initialVelocity, targetVelocity, accel);
            double distanceDecel = Utilities.Utilities.GetAccelerationDistanceFromVelocity(targetVelocity, endVelocity, decel);

            double accelFraction = distanceAccel / _length;
            double decelFraction = distanceDecel / _length;
            // This is searching out the case where there are strong differences in the accel and decel profiles.
            // Idea here is that sections where there is a super low requisite acceleration should always be longer.
            // From experimentation thus far, it is counterproductive otherwise.
            //
            if (accelFraction >= TwoZoneMaxAccelLengthFraction && decelFraction <= TwoZoneMinAccelLengthFraction
                || accelFraction <= TwoZoneMinAccelLengthFraction && decelFraction >= TwoZoneMaxAccelLengthFraction)
            {
                return TryCreateTwoZoneProfile(tool, shape, initialVelocity, endVelocity, maxAcceleration, maxDeceleration, minCVSectionCount, decelStartIndex, accelEndIndex);
            }

            // Cruise distance is whatever remains after both ramps, and TimeAtTargetVelocity
            // divides by the cruise speed.
            double distanceAtTargetVelocity = _length - distanceAccel - distanceDecel;

            return new VelocityProfile(initialVelocity, targetVelocity, endVelocity, accel, decel)
            {
                DistanceToAccelerate = distanceAccel,
                TimeToAccelerate = Utilities.Utilities.GetAccelerationTime(initialVelocity, targetVelocity, accel),
                DistanceAtTargetVelocity = distanceAtTargetVelocity,
                TimeAtTargetVelocity = distanceAtTargetVelocity / targetVelocity,
                DistanceToDecelerate = distanceDecel,
                TimeToDecelerate = Utilities.Utilities.GetAccelerationTime(targetVelocity, endVelocity, decel),
            };
        }

        /// <summary>
        /// Sections count from 1 to VectorCount.  Vector indices range from 0 to VectorCount-1.
        /// </summary>
        private int GetDecelerationSections(int decelStartIndex) { return _tangentVectors.Length - 1 - decelStartIndex; }

        /// <summary>
        /// Builds a two-phase profile, hold then decelerate or accelerate then hold, with a short
        /// bisection on the ramp length for concave-up curves. Equal velocities and failed searches
        /// fall through to the single-zone profile.
        /// </summary>
        private VelocityProfile TryCreateTwoZoneProfile(ToolProfile tool, BezierVelocityCurveShape shape, double initialVelocity, double endVelocity, double maxAcceleration, double maxDeceleration, int minCVSectionCount, int decelStartIndex, int accelEndIndex)
        {
            // If the initial velocity is higher than the end velocity, the only way to get a realistic solution is if the acceleration section ends at
            // the 0 slope section of the buffer.  Otherwise there is no point in having a concave curve.
            if (initialVelocity > endVelocity)
            {
                // At this point we aren't sure where the acceleration section ends.
                // It will end at the 0 slope section of the whole buffer if possible, but we don't know this yet.
                // Using the decelStartindex and the minCVSectionCount, we can define the shortest possible acceleration.
                // We can calculate the velocity at that point with that length of acceleration.  We will deal with that in a minute.
                //
                double minAccelLength;

                if (shape.ZeroSlopeEndIndex == -1)
                {
                    double maxVelocityAtEndOfMinAccelSection = Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[minCVSectionCount].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Both);
                    if (initialVelocity >= maxVelocityAtEndOfMinAccelSection)
                    {
                        // Nothing affected this velocity curve.  This bezier is entirely unimportant anyway if it was the video games case.
                        return GetSingleZoneProfile(initialVelocity, endVelocity); 
                    }
                    // Because we need the CV section to exist, we are given this min accel distance.  At this point, we don't know that we
                    // would need it to be longer due to the overall velocity profile requirements.
                    //
                    minAccelLength = _tangentVectors[minCVSectionCount].Displacement;
                }
                else
                {
                    // Because we can stop accelerating at the 0 slope velocity, That is what we should allow.
                    minAccelLength = _tangentVectors[Math.Min(decelStartIndex, shape.ZeroSlopeEndIndex)].Displacement;
                }

                // Get the overall length of the zone that needs to begin at want velocity otherwise.
                double maximumDecelLength = _length - minAccelLength;

                // Despite its name, this holds a distance: the shortest distance that slows from
                // initialVelocity to endVelocity at maxDeceleration. The decel zone is grown to at
                // least that.
                double minFinalVelocityNeeded = Utilities.Utilities.GetAccelerationDistanceFromVelocity(endVelocity, initialVelocity, maxDeceleration);

                if (minFinalVelocityNeeded > maximumDecelLength)
                {
                    maximumDecelLength = minFinalVelocityNeeded;
                    minAccelLength = _length - maximumDecelLength;
                }

                double maximumAccelerationLength = _tangentVectors[minCVSectionCount].Displacement;
                double minimumAccelerationLength = minAccelLength;
                bool  foundSolution = true;

                if (shape.Type == BezierVelocityCurveType.DecreasingConcaveUp)
                {
                    foundSolution = false;
                    // Bisects between the shortest and longest lead-in lengths. A failure on the
                    // first try stops immediately and keeps the starting lengths.
                    for (int i = 0; i < ConstantVelocityAdjustmentTries; i++)
                    {
                        if (ClampInitialVelocityToDecreasingConcaveUpCurve(tool, shape, initialVelocity, endVelocity, maximumDecelLength, out _, out _, 1))
                        {
                            // The solution is possible so we can look at higher velocities.  Set the min acceleration length as the min possible.
                            minimumAccelerationLength = minAccelLength;
                        }
                        else
                        {
                            // We haven't found a solution, so set this as the minimum velocity allowed.
                            // If this is the first iteration, we can't do anything about it anyway, so we need to break and use that.
                            foundSolution = true;
                            if (i == 0)
                            {
                                break;
                            }
                            maximumAccelerationLength = minAccelLength;
                        }
                        // Look at the middle due to the shape of the domain of solutions.  If they say yes, we move up.  No, move down.
                        // It's a semi-linear domain...
                        // I only want to do this because the velocity falls off nonlinearly likely.
                        // First two loops try the extremes.  The rest locate the middle until the value is so high that it comes back too low again.
                        // Convergence in 3 steps */_\* anyway.  It's a totally finite number of steps at this point.
                        //
                        minAccelLength = (minimumAccelerationLength + maximumAccelerationLength) * 0.5;
                        maximumDecelLength = _length - minAccelLength;
                    }
                }

                if (foundSolution)
                {
                    // If the curve has a DI profile (low end concave up), it will never hit the higher velocity solution and therefore
                    // never has a solution associated with it.
                    double needsMoreThanMaxAcceleration = Utilities.Utilities.GetAcceleration(endVelocity, initialVelocity, maximumDecelLength);

                    // Values over the limit by at most 1e-6 are treated as rounding and snapped to
                    // maxDeceleration. Larger excesses still get snapped after the debugger break.
                    if (needsMoreThanMaxAcceleration > maxDeceleration)
                    {
                        // It is close in many cases and there is a rounding error problem that I've not yet resolved.
                        // Undetermined factor in close cases... Sometimes there is no rounding error at all, but when I look at it here,
                        // it is usually a rounding error like the following value.
                        if (Math.Abs(needsMoreThanMaxAcceleration - maxDeceleration) > 0.000001)
                        {
                            Debugger.Break();
                        }

                        // Rounding issue: force a value within acceptable tolerances.
                        needsMoreThanMaxAcceleration = maxDeceleration;
                    }

                    return new VelocityProfile(initialVelocity, initialVelocity, endVelocity, 0, needsMoreThanMaxAcceleration)
                    {
                        DistanceAtTargetVelocity = minAccelLength,
                        TimeAtTargetVelocity = minAccelLength / initialVelocity,
                        DistanceToDecelerate = maximumDecelLength,
                        TimeToDecelerate = Utilities.Utilities.GetAccelerationTime(initialVelocity, endVelocity, needsMoreThanMaxAcceleration)
                    };
                }
            }
            // Reverse this calculation to clamp the high velocity to a lower value.
            else if (initialVelocity < endVelocity)
            {
                int decelerationSectionLength = (_tangentVectors.Length - 1) - minCVSectionCount;
                // At this point we aren't sure where the decel section ends.
                // It will end at the 0 slope section of the whole buffer if possible, but we don't know this yet.
                // Using the decelStartindex and the minCVSectionCount, we can define the shortest possible deceleration.
                // We can calculate the velocity at that point with that length of deceleration.  We will deal with that in a minute.
                //
                double minDecelLength;  // length of minimum deceleration section

                if (shape.ZeroSlopeStartIndex == -1)
                {
                    double maxVelocityAtEndOfMinAccelSection = Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[decelerationSectionLength].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Both);
                    if (endVelocity >= maxVelocityAtEndOfMinAccelSection)
                    {
                        // Nothing affected this velocity curve.  This bezier is entirely unimportant anyway if it was the video games case.
                        return GetSingleZoneProfile(initialVelocity, endVelocity); 
                    }
                    // Because we need the CV section to exist, we are given this min decel distance.  At this point, we don't know that we
                    // would need it to be longer due to the overall velocity profile requirements.
                    //
                    minDecelLength = _tangentVectors[decelerationSectionLength].Displacement;
                }
                else
                {
                    // Because we can't decelerate before xDecelZeroSlopeStartIndex without changing the velocity curve for that would require
                    // that we ignore the section of the buffer from zero to xDecelZeroSlopeStartIndex, we zoom out and abandon this buffer.
                    //
                    minDecelLength = _tangentVectors[Math.Max(accelEndIndex, shape.ZeroSlopeStartIndex)].Displacement;
                }

                // Shortest ramp distance that reaches endVelocity at maxAcceleration; the ramp is
                // never shorter than this.
                double minimumNeededAccelerationLength = Utilities.Utilities.GetAccelerationDistanceFromVelocity(initialVelocity, endVelocity, maxAcceleration);

                if (minimumNeededAccelerationLength > minDecelLength)
                {
                    minDecelLength = minimumNeededAccelerationLength;
                }

                // Up to this point, its just guesswork.  But we know that we can't decelerate in less distance than this.
                // We will adjust this later to reset the velocity profile as well.  First we need to figure out if the velocity can change afterwards.
                // If it can't, then we can't slow down and we will abandon the buffer.
                //
                double minimumAccelLength = _length - minDecelLength;
                double decelAtThisAccelLength = _length - _tangentVectors[decelerationSectionLength].Displacement;
                double maximumAccelLength = minimumAccelLength;
                bool foundSolution = true;

                // Find the tangent vector and increment the deceleration section count until the deceleration curve is satisfied.
                if (shape.Type == BezierVelocityCurveType.IncreasingConcaveUp)
                {
                    foundSolution = false;
                    for (int i = 0; i < ConstantVelocityAdjustmentTries; i++)
                    {
                        if (ClampEndVelocityToIncreasingConcaveUpCurve(tool, shape, initialVelocity, endVelocity, minDecelLength, out _, out _, 1))
                        {
                            // The solution is possible so we can look at higher velocities.  Set the min acceleration length as the min possible.
                            maximumAccelLength = minimumAccelLength;
                        }
                        else
                        {
                            // We haven't found a solution, so set this as the minimum velocity allowed.
                            // If this is the first iteration, we can't do anything about it anyway, so we need to break and use that.
                            foundSolution = true;
                            if (i == 0)
                            {
                                break;
                            }
                            decelAtThisAccelLength = minimumAccelLength;
                        }
                        // Look at the middle due to the shape of the domain of solutions.  If they say yes, we move up.  No, move down.
                        // It's a semi-linear domain...
                        //
                        // I only want to do this because the velocity falls off nonlinearly likely.
                        // First two loops try the extremes.  The rest locate the middle until the value is so high that it comes back too low again.
                        // Convergence in 3 steps */_\* anyway.  It's a totally finite number of steps at this point.
                        //
                        minimumAccelLength = (maximumAccelLength + decelAtThisAccelLength) * 0.5;
                        minDecelLength = _length - minimumAccelLength;
                    }
                }

                // Self explanatory
                // The short deceleration length case extend
                if (foundSolution)
                {
                    double vAccel = Utilities.Utilities.GetAcceleration(initialVelocity, endVelocity, minDecelLength);

                    // This is similarly used from the solution found, but the other dimension matters in this case.
                    // Another rounding issue protection: if the calculated max acceleration ends up we remove the tolerance and use actual max allowed.
                    //
                    if (vAccel > maxAcceleration)
                    {
                        // Undetermined factor in close cases... Sometimes there is no rounding error at all, but when I look at it here,
                        // it is usually a rounding error like the following value.
                        //
                        if (Math.Abs(vAccel - maxAcceleration) > 0.000001)
                        {
                            Debugger.Break();
                        }

                        vAccel = maxAcceleration;
                    }

                    return new VelocityProfile(initialVelocity, endVelocity, endVelocity, vAccel, 0)
                    {
                        DistanceToAccelerate = minDecelLength,
                        TimeToAccelerate = Utilities.Utilities.GetAccelerationTime(initialVelocity, endVelocity, vAccel),
                        DistanceAtTargetVelocity = minimumAccelLength,
                        TimeAtTargetVelocity = minimumAccelLength / endVelocity,
                    };
                }
            }

            // If we fall all the way through, we didn't get any success expanding the buffer to our satisfaction.
            // In these cases, we give up and just make the buffer its own velocity profile because it cannot do any better.
            return GetSingleZoneProfile(initialVelocity, endVelocity);
        }

        /// <summary>
        /// Spreads the whole velocity change uniformly over the full length. Equal nonzero
        /// velocities give a pure cruise.
        /// </summary>
        private VelocityProfile GetSingleZoneProfile(double initialVelocity, double endVelocity)
        {
            if (initialVelocity < endVelocity)
            {
                double accel = Utilities.Utilities.GetAcceleration(initialVelocity, endVelocity, _length);
                return new VelocityProfile(initialVelocity, endVelocity, endVelocity, accel, 0)
                {
                    TimeToAccelerate = Utilities.Utilities.GetAccelerationTime(initialVelocity, endVelocity, accel),
                    DistanceToAccelerate = _length
                };
            }

            if (initialVelocity > endVelocity)
            {
                double decel = Utilities.Utilities.GetAcceleration(initialVelocity, endVelocity, _length);
                return new VelocityProfile(initialVelocity, initialVelocity, endVelocity, 0, decel)
                {
                    TimeToDecelerate = Utilities.Utilities.GetAccelerationTime(initialVelocity, endVelocity, decel),
                    DistanceToDecelerate = _length
                };
            }

            // Equal zero velocities would divide by zero in the cruise time, so they throw.
            if (Math.Abs(initialVelocity) < double.Epsilon)
            {
                Debugger.Break();
                throw new ArgumentOutOfRangeException("Initial and final velocity both zero, but can't do any accel?");
            }

            return new VelocityProfile(initialVelocity, initialVelocity, endVelocity, 0, 0)
            {
                TimeAtTargetVelocity = _length / initialVelocity,
                DistanceAtTargetVelocity = _length
            };
        }

        /// <summary>
        /// Walks backward from the end of the curve with a trial deceleration until the velocity
        /// ramp crosses a point's curvature limit. The deceleration is averaged toward the needed
        /// value up to `tries` times. Returns false when no point is crossed on the first pass, and
        /// leaves newInitialVelocity equal to the input in that case.
        /// </summary>
        private bool ClampInitialVelocityToDecreasingConcaveUpCurve(ToolProfile tool, BezierVelocityCurveShape shape, double initialVelocity, double endVelocity, double accelerationLength, out double newInitialVelocity, out double deceleration, int tries = VelocityClampingTries)
        {
            // The starting guess is the uniform deceleration that joins endVelocity to
            // initialVelocity over accelerationLength.
            deceleration = Utilities.Utilities.GetAcceleration(endVelocity, initialVelocity, accelerationLength);
            double decelerationNeeded = 0;
            newInitialVelocity = initialVelocity;
            bool foundSolution = false;
            double maxEndVelocity = Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[_tangentVectors.Length - 1].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Deceleration);
            for (int convergence = 0; convergence < tries; convergence++)
            {
                bool needMoreAccel = false;
                double virtualAxisVelocity = maxEndVelocity;
                double velocity = endVelocity;
                // A known zero-slope end index bounds the walk, so only the sloped part of the
                // curve near the end is checked.
                int startIndex = (shape.ZeroSlopeEndIndex == -1) ? 0 : shape.ZeroSlopeEndIndex;
                for (int i = _tangentVectors.Length - 2; i >= startIndex; i--)
                {
                    // Once the step's start lies farther from the end than accelerationLength, the
                    // ramp no longer covers it. Forcing convergence to tries-1 makes this the
                    // final pass.
                    if (_length - _tangentVectors[i + 1].Displacement > accelerationLength)
                    {
                        // The step is past the acceleration length, so we don't care.
                        // We can't do anything about this buffer.  It just entirely wasn't an issue.
                        // We now need to stop reducing acceleration.
                        convergence = tries - 1;
                        break;
                    }
                    double displacement = _tangentVectors[i + 1].Displacement - _tangentVectors[i].Displacement;
                    double maximumVelocity = Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[i].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Deceleration);
                    velocity = Utilities.Utilities.GetAccelerationEndVelocity(velocity, deceleration, displacement);

                    // Rounding issue: use a tolerance here too and match the other one.
                    if (velocity - 0.000001 >= maximumVelocity)
                    {
                        needMoreAccel = true;
                        foundSolution = true;
                        // We have found a valid solution.  Store the needed deceleration in case we need it.
                        double needsMoreThanMaxDeceleration = Utilities.Utilities.GetAcceleration(virtualAxisVelocity, maximumVelocity, displacement);
                        if (needsMoreThanMaxDeceleration > decelerationNeeded)
                        {
                            decelerationNeeded = needsMoreThanMaxDeceleration;
                        }
                        // Move the desired deceleration towards this one.
                        deceleration = (decelerationNeeded + deceleration) * 0.5;
                        break;
                    }
                    virtualAxisVelocity = maximumVelocity;
                }

                if (convergence == 0 && !foundSolution)
                {
                    break;
                }
                // On the last pass the averaged value is replaced by the full needed rate, so the
                // result is never below what the worst crossing required.
                if (needMoreAccel && convergence == tries - 1)
                {
                    deceleration = decelerationNeeded;
                }
            }

            if (foundSolution)
            {
                newInitialVelocity = Utilities.Utilities.GetAccelerationEndVelocity(endVelocity, deceleration, accelerationLength);
            }
            return foundSolution;
        }

        /// <summary>
        /// Mirror of ClampInitialVelocityToDecreasingConcaveUpCurve that walks forward from the
        /// start and clamps the end velocity instead of the initial one.
        /// </summary>
        private bool ClampEndVelocityToIncreasingConcaveUpCurve(ToolProfile tool, BezierVelocityCurveShape shape, double initialVelocity, double endVelocity, double accelerationLength, out double newEndVelocity, out double acceleration, int tries = VelocityClampingTries)
        {
            acceleration = Utilities.Utilities.GetAcceleration(initialVelocity, endVelocity, accelerationLength);
            double accelerationNeeded = 0;
            newEndVelocity = endVelocity;
            bool foundSolution = false;
            double maxInitialVelocity = Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[0].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Acceleration);
            for (int convergence = 0; convergence < tries; convergence++)
            {
                bool needMoreAccel = false;
                double virtualAxisVelocity = maxInitialVelocity;
                double velocity = initialVelocity;
                // With no zero-slope start the walk covers the whole curve; otherwise it stops at
                // the start of the flat region.
                int endIndex = (shape.ZeroSlopeStartIndex == -1) ? (_tangentVectors.Length - 1) : shape.ZeroSlopeStartIndex;
                for (int i = 1; i <= endIndex; i++)
                {
                    // A step that begins beyond accelerationLength lies outside the ramp, so this
                    // becomes the final pass.
                    if (_tangentVectors[i - 1].Displacement > accelerationLength)
                    {
                        // The step is past the acceleration length, so we don't care.
                        // We can't do anything about this buffer.  It just entirely wasn't an issue.
                        // We now need to stop reducing acceleration.
                        convergence = tries - 1;
                        break;
                    }
                    double displacement = _tangentVectors[i].Displacement - _tangentVectors[i - 1].Displacement;
                    double maximumVelocity = Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[i].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Acceleration);
                    velocity = Utilities.Utilities.GetAccelerationEndVelocity(velocity, acceleration, displacement);

                    // Rounding issue: use a tolerance here too and match the other one.
                    if (velocity - 0.000001 >= maximumVelocity)
                    {
                        needMoreAccel = true;
                        foundSolution = true;
                        // We have found a valid solution.  Store the needed acceleration in case we need it.
                        double needsMoreThanMaxAcceleration = Utilities.Utilities.GetAcceleration(virtualAxisVelocity, maximumVelocity, displacement);
                        if (needsMoreThanMaxAcceleration > accelerationNeeded)
                        {
                            accelerationNeeded = needsMoreThanMaxAcceleration;
                        }
                        // Move the desired acceleration towards this one.
                        acceleration = (accelerationNeeded + acceleration) * 0.5;
                        break;
                    }
                    virtualAxisVelocity = maximumVelocity;
                }

                if (convergence == 0 && !foundSolution)
                {
                    break;
                }
                if (needMoreAccel && convergence == tries - 1)
                {
                    acceleration = accelerationNeeded;
                }
            }

            if (foundSolution)
            {
                // The end velocity comes from the converged acceleration applied over the full
                // accelerationLength, not from the velocity where the crossing occurred.
                newEndVelocity = Utilities.Utilities.GetAccelerationEndVelocity(initialVelocity, acceleration, accelerationLength);
            }
            return foundSolution;
        }

        private static bool IsIncreasing(BezierVelocityCurveType type)
        {
            return type == BezierVelocityCurveType.IncreasingConcaveUp || type == BezierVelocityCurveType.IncreasingConcaveDown;
        }

        /// <summary>
        /// Slope of the curvature velocity limit per unit displacement between two vectors. Equal
        /// displacements would divide by zero.
        /// </summary>
        private double GetSlope(ToolProfile tool, int startIndex, int endIndex)
        {
            double start = Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[startIndex].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Both);
            double end = Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[endIndex].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Both);
            return (end - start) / (_tangentVectors[endIndex].Displacement - _tangentVectors[startIndex].Displacement);
        }

        /// <summary>
        /// Formal description of the shape of this curve and where the velocity slope curve begins and ends if applicable.
        /// </summary>
        private BezierVelocityCurveShape GetCurveShape(ToolProfile tool)
        {
            // -1 means no zero-slope region was found; callers test for -1 before using these
            // indices.
            int xDecelZeroSlopeStartIndex = -1;
            int xAccelZeroSlopeEndIndex = -1;

            // Evaluate the curve from the beginning.
            double decelSlope = GetSlope(tool, 0, 1);
            // Evaluate the curve from the end.
            double accelSlope = GetSlope(tool, _tangentVectors.Length - 2, _tangentVectors.Length - 1);

            // Zero slope at both ends is classed as constant, and no zero-slope indices are
            // reported.
            if (Math.Abs(decelSlope) < double.Epsilon && Math.Abs(accelSlope) < double.Epsilon)
            {
                return new BezierVelocityCurveShape(BezierVelocityCurveType.Constant, -1, -1);
            }

            if (Math.Abs(decelSlope) < double.Epsilon)
            {
                // Search out the low curvature for a nonzero slope (curvature descends as i increases).
                decelSlope = GetSlope(tool, _tangentVectors.Length - 3, _tangentVectors.Length - 2);
                xAccelZeroSlopeEndIndex = 1;
                double last = accelSlope;
                for (int i = _tangentVectors.Length - 3; i >= 2; i--)
                {
                    double current = GetSlope(tool, i - 1, i);
                    if (current > last)
                    {
                        xAccelZeroSlopeEndIndex = i;
                        break;
                    }
                    last = current;
                }
            }

            if (Math.Abs(accelSlope) < double.Epsilon)
            {
                // Search out the high curvature for a nonzero slope (curvature ascends as i increases).
                accelSlope = GetSlope(tool, 1, 2);
                xDecelZeroSlopeStartIndex = _tangentVectors.Length - 2;
                double last = accelSlope;
                for (int i = 2; i < _tangentVectors.Length - 2; i++)
                {
                    double current = GetSlope(tool, i, i + 1);
                    if (current < last)
                    {
                        xDecelZeroSlopeStartIndex = i;
                        break;
                    }
                    last = current;
                }
            }

            // A starting slope below the ending slope marks the velocity limit as decreasing along
            // the curve, relative to the end.
            bool decreasingVelocity = decelSlope < accelSlope;

            // At this point we know everything we need to know because the curve is constant.
            // First thing we need to decide is whether the curve is roughly concave up or down.
            // This is taken to mean that we check the slope of the first curvature sections.
            // If the increasing curvature section is at the beginning, the curve is "concave up"
            if (_tangentVectors[0].RadiusOfCurvature < _tangentVectors[1].RadiusOfCurvature)
            {
                return new BezierVelocityCurveShape(decreasingVelocity ? BezierVelocityCurveType.IncreasingConcaveUp : BezierVelocityCurveType.IncreasingConcaveDown, xDecelZeroSlopeStartIndex, xAccelZeroSlopeEndIndex);
            }

            // We found the end index.  At this point in the algorithm the index might not be meaningful, but testing shows
            // it helps eliminate odd cases.
            //
            return new BezierVelocityCurveShape(decreasingVelocity ? BezierVelocityCurveType.DecreasingConcaveUp : BezierVelocityCurveType.DecreasingConcaveDown, xDecelZeroSlopeStartIndex, xAccelZeroSlopeEndIndex);
        }

        /// <summary>
        /// Starting at the beginning of the curve, figure out how far along the curve the virtual axis of the limiting end can be a velocity.
        /// </summary>
        private void AccelerateToMaxCurveVelocity(ToolProfile tool, double initialVelocity, double maxAcceleration, out int accelEndIndex)
        {
            accelEndIndex = 0;
            double lastVelocity = initialVelocity;
            int curveIndex = 0; // Index in the current vector, not the local list.
            double velocity = lastVelocity;

            do
            {
                lastVelocity = velocity;

                // Reaching the last vector ends the walk. The increment keeps the later curveIndex
                // - 1 pointing at the last vector.
                if (curveIndex == _tangentVectors.Length - 1)
                {
                    curveIndex++;
                    break;
                }

                double displacement = _tangentVectors[curveIndex + 1].Displacement - _tangentVectors[curveIndex].Displacement;
                velocity = Utilities.Utilities.GetAccelerationEndVelocity(velocity, maxAcceleration, displacement);
                curveIndex++;
            }
            while (velocity - 0.000001 < Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[curveIndex].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Acceleration));

            // If the very first step already exceeds the limit, lastVelocity still equals
            // initialVelocity and the index stays 0. That 0 later sends GetProfile to the two-zone
            // path.
            if (lastVelocity > initialVelocity)
            {
                accelEndIndex = curveIndex - 1;
            }
        }

        /// <summary>
        /// Mirror of AccelerateToMaxCurveVelocity that walks backward from the end at
        /// maxDeceleration. decelStartIndex stays at the last index when no gain is possible, and
        /// that value also triggers the two-zone path.
        /// </summary>
        private void DecelerateToMaxCurveVelocity(ToolProfile tool, double endVelocity, double maxDeceleration, out int decelStartIndex)
        {
            decelStartIndex = _tangentVectors.Length - 1;
            double virtualAxisVelocity = endVelocity;
            int curveIndex = _tangentVectors.Length - 1;
            double velocity = virtualAxisVelocity;
            do
            {
                virtualAxisVelocity = velocity;
                // Decrementing past 0 keeps curveIndex + 1 at 0 when the whole curve was walked.
                if (curveIndex == 0)
                {
                    curveIndex--;
                    break;
                }

                double displacement = _tangentVectors[curveIndex].Displacement - _tangentVectors[curveIndex - 1].Displacement;
                velocity = Utilities.Utilities.GetAccelerationEndVelocity(velocity, maxDeceleration, displacement);
                curveIndex--;
            }
            while (velocity - 0.000001 < Utilities.Utilities.GetMaximumVelocity(tool, Descriptor, _tangentVectors[curveIndex].RadiusOfCurvature, _length, Utilities.Utilities.AccelerationType.Deceleration));

            if (virtualAxisVelocity > endVelocity)
            {
                decelStartIndex = curveIndex + 1;
            }
        }

        public override Point GetTangentVector(ConsumerType type, double displacement)
        {
            BezierTangentVector[] points = SelectLagrangePoints(displacement);

            // The edge case of crossing and angle boundary introduces problems interpolating the tangent angle.
            bool initiallyNegative = false;
            // When the window crosses the angle seam, interpolating raw angles would swing through
            // the wrong side of the circle. Negative angles are lifted by 2π so all four points
            // are continuous.
            if (Utilities.Utilities.AngleWraps(points[0].TangentAngle, points[points.Length - 1].TangentAngle))
            {
                // This looks and feels egregious, but I can't think of another explicitly stateable way to do this.
                for (int i = 0; i < points.Length; i++)
                {
                    if (points[i].TangentAngle < 0)
                    {
                        // The points array is a fresh copy from SelectLagrangePoints, so replacing
                        // entries leaves _tangentVectors untouched.
                        points[i] = new BezierTangentVector(points[i].Displacement, points[i].TangentAngle + 2 * Math.PI, points[i].RadiusOfCurvature);
                        initiallyNegative = true;
                    }
                }
            }

            double angle = LagrangeInterpolation(displacement, points.Select(v => v.Displacement).ToList(), points.Select(v => v.TangentAngle).ToList());
            // Brings a lifted result back into the original range. For example, an interpolated
            // 3.3 rad becomes 3.3 - 2π ≈ -2.98 rad.
            if (initiallyNegative && angle > Math.PI)
            {
                angle -= 2 * Math.PI;
            }

            // The unit tangent comes from the angle alone, so its length is always 1.
            return new Point(Math.Cos(angle), Math.Sin(angle));
        }

        /// <summary>
        /// Called to get the tangent points that should be used to interpolate the tangent vector. 
        /// </summary>
        private BezierTangentVector[] SelectLagrangePoints(double displacement)
        {
            // Scans downward from the second-to-last vector for the first vector whose
            // displacement is at or below the query, so a displacement equal to or past the last
            // vector still lands in the final interval.
            int index = -1;
            for (int i = _tangentVectors.Length - 2; i >= 0; i--)
            {
                if (!(displacement < _tangentVectors[i].Displacement))
                {
                    index = i;
                    break;
                }
            }

            // A displacement below the first vector's displacement matches no interval; this
            // throws rather than extrapolating.
            if (index < 0)
            {
                Debugger.Break();
                throw new InvalidOperationException($"No segments that contain displacement of {displacement}.  Something is wrong.");
            }

            // The first interval has no vector before it, so the window shifts forward to vectors
            // 0..3. This needs at least four tangent vectors.
            if (index == 0)
            {
                return new[]
                {
                    _tangentVectors[0],
                    _tangentVectors[1],
                    _tangentVectors[2],
                    _tangentVectors[3],
                };
            }

            // The last interval has no vector two steps ahead, so the window shifts back to the
            // final four vectors.
            if (index == _tangentVectors.Length - 2)
            {
                return new[]
                {
                    _tangentVectors[_tangentVectors.Length - 4],
                    _tangentVectors[_tangentVectors.Length - 3],
                    _tangentVectors[_tangentVectors.Length - 2],
                    _tangentVectors[_tangentVectors.Length - 1],
                };
            }

            // In the interior the window straddles the interval as one before, the interval's two
            // ends and one after, so the query sits between the middle two points.
            return new[]
            {
                _tangentVectors[index - 1],
                _tangentVectors[index],
                _tangentVectors[index + 1],
                _tangentVectors[index + 2],
            };
        }

        /// <summary>
        /// Cubic Lagrange interpolation through exactly four points; the loops are fixed at 4, so
        /// both lists must hold at least four entries and all x values must be distinct or a
        /// denominator becomes zero.
        /// </summary>
        private static double LagrangeInterpolation(double x, IReadOnlyList<double> xValues, IReadOnlyList<double> yValues)
        {
            double sum = 0;
            for (int i = 0; i < 4; i++)
            {
                double numerator = 1;
                double denominator = 1;
                for (int j = 0; j < 4; j++)
                {
                    if (i != j)
                    {
                        numerator *= x - xValues[j];
                        denominator *= xValues[i] - xValues[j];
                    }
                }
                sum += yValues[i] * numerator / denominator;
            }
            return sum;
        }

        /// <summary>
        /// Bezier segments are always kept separate from neighbouring elements.
        /// </summary>
        public override bool CanTangentElementBeCombined(Element element) { return false; }
    }
}
