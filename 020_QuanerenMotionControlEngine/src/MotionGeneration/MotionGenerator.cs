/*
 * Turns copies of element paths into per-element velocity profiles for each consumer type and
 * hands them out in batches. GeneratePulses sends the settings, rebuilds the shared static
 * container list through CreateVelocityProfiles and resets each configured consumer's read
 * position to 0 before CommandSender.SendInitialElements runs. GetNextElements reads that shared
 * state, so GeneratePulses must run first. CreateVelocityProfiles walks each copy in order: it
 * adjusts gantry tool limits on command tags and pushes entry velocity limits back through runs of
 * tangent elements. It also plans one profile for each run of combinable single-type elements,
 * which ComputeSubZone then slices into each element's share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Quaneren.MotionControl.Engine.Elements;

namespace Quaneren.MotionControl.Engine.MotionGeneration
{
    public static class MotionGenerator
    {
        /// <summary>
        /// Shared by all consumers. Each GeneratePulses call clears and refills it, replacing the
        /// whole plan.
        /// </summary>
        private static readonly List<ElementMotionContainer> _containers = new List<ElementMotionContainer>();
        /// <summary>
        /// Next container index per consumer type. It is null until GeneratePulses runs, and a
        /// consumer type missing from the settings makes GetNextElements throw
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<ConsumerType, int> _currentIndexes;

        /// <summary>
        /// Gets the next element containers for the requested consumer
        /// </summary>
        /// <param name="consumer">The consumer requesting elements</param>
        internal static IReadOnlyCollection<ElementMotionContainer> GetNextElements(ConsumerType consumer)
        {
            var elements = new List<ElementMotionContainer>();
            var index = _currentIndexes[consumer];
            // Once a consumer has read past the end, every later call returns an empty list.
            if (index >= _containers.Count)
            {
                return elements;
            }

            // Collects containers up to and including the next Delay; a Delay at index 0 does not
            // end the batch. Example with [A, Delay, B, C, Delay, E]: the first call returns A and
            // the first Delay and stores 2. The second returns B, C and the second Delay and
            // stores 5. The third returns E and stores 7, and later calls return nothing.
            do
            {
                var container = _containers[index];
                elements.Add(container);
                if (index > 0 && container.Element is Delay)
                {
                    break;
                }

                index++;
            } while (index < _containers.Count);

            // Stores one past the Delay that ended the batch. If the list ran out instead, this
            // stores Count + 1, which still reads as finished.
            _currentIndexes[consumer] = index + 1;
            return elements;
        }
        
        public static void GeneratePulses(IReadOnlyList<Copy> copies, MotionSettings settings)
        {
            // Settings go out before the plan is built. The initial elements are sent only after
            // _containers and _currentIndexes are both ready.
            CommandSender.SendSettings(settings);
            _containers.Clear();
            _currentIndexes = settings.Consumers.ToDictionary(c => c.Type, c => 0);
            var containers = CreateVelocityProfiles(copies, settings);
            _containers.AddRange(containers);
            CommandSender.SendInitialElements();
        }
        
        public static List<ElementMotionContainer> CreateVelocityProfiles(IReadOnlyList<Copy> copies, MotionSettings settings)
        {
            var containers = new List<ElementMotionContainer>();
            var stopwatch = Stopwatch.StartNew();
            // Current velocity per consumer type, starting at 0. It carries from each element to
            // the next, and from the end of one copy into the start of the next.
            var currentIndices = settings.Consumers.ToDictionary(c => c.Type, c => 0d);

            // Gantry limits saved per tool index by tag 12 and put back by tag 13. The cache is
            // shared across all copies.
            var locksAppliedCache = new Dictionary<int, ToolProfileSpeeds>();
            
            //For each copy, for each element in its path
            foreach (var copy in copies)
            {
                // Per-copy state of a combined run: maxIndex is the run's last element index,
                // toolProfilesComplex is the profile planned for the whole run, and totalLength is
                // the displacement already covered inside the run.
                var inComplexGeometry = false;
                var maxIndex = 0;
                Dictionary<ConsumerType, VelocityProfile> toolProfilesComplex = null;
                //Track complex geometry stuff
                var totalLength = 0d;


                var elementOffset = 0;
                var elements = copy.Elements;
                
                for (var i = 0; i < elements.Length; i++)
                {
                    //When I encounter a lock or unlock command, change the settings accordingly
                    var element = elements[i];
                    // Command elements still go through the planning below and get their own
                    // container.
                    if (element is Command cmd)
                    {
                        switch (cmd.CommandTag)
                        {
                            // Tag 12 saves the tool's current gantry limits and caps them at
                            // velocity 5, acceleration 20 and deceleration 20 for the elements
                            // that follow. A repeated tag 12 for the same tool overwrites the
                            // saved entry with the limits in force at that moment.
                            case 12:
                            {
                                var profile = settings.GetConsumer(ConsumerType.Gantry).GetProfile(cmd.AffectedToolIndex);
                                locksAppliedCache[cmd.AffectedToolIndex] = new ToolProfileSpeeds
                                {
                                    MaxVelocity = profile.MaxVelocity,
                                    MaxAcceleration = profile.MaxAcceleration,
                                    MaxDeceleration = profile.MaxDeceleration
                                };
                                profile.MaxVelocity = 5;
                                profile.MaxAcceleration = 20;
                                profile.MaxDeceleration = 20;
                                break;
                            }
                            // Tag 13 puts the saved limits back. Without an earlier tag 12 for
                            // that tool it does nothing, and other tags change nothing here.
                            case 13:
                            {
                                if (locksAppliedCache.TryGetValue(cmd.AffectedToolIndex, out var speed))
                                {
                                    var profile = settings.GetConsumer(ConsumerType.Gantry).GetProfile(cmd.AffectedToolIndex);
                                    profile.MaxVelocity = speed.MaxVelocity;
                                    profile.MaxAcceleration = speed.MaxAcceleration;
                                    profile.MaxDeceleration = speed.MaxDeceleration;
                                }
                                break;
                            }
                        }
                    }

                    // elementOffset skips this back-propagation for elements inside a run that was
                    // already handled, so each run is walked once, from its first element.
                    if (i >= elementOffset)
                    {
                        //Check to see if I'm entering a run of tangent elements
                        var discontinuousIndex = i + 1;
                        // Scans forward from i + 1 while elements are tangent to their successor.
                        // discontinuousIndex stops on the first element that is not, or on the
                        // last element. Example: if elements 0, 1 and 2 are tangent to their next
                        // and 3 is not, i = 0 ends with discontinuousIndex = 3.
                        Element lastElement = element.IsNextElementTangent && discontinuousIndex < elements.Length ? elements[discontinuousIndex] : null;
                        while (discontinuousIndex < elements.Length&&elements[discontinuousIndex].IsNextElementTangent)
                        {
                            lastElement = elements[discontinuousIndex];
                            if (discontinuousIndex >= elements.Length - 1)
                            {
                                break;
                            }

                            discontinuousIndex++;
                        }

                        // Walks the run backwards from its end down to i + 1, starting from zero
                        // exit velocity for the end element's supported types. Each element sets
                        // its maximum entry velocities from the limits after it. Comparing with
                        // the copy taken before the call shows which passed-in values were
                        // lowered, and those are written into the following element's entry
                        // limits. That element's entry limits then become the exit limits for the
                        // one before it. Element i itself is not updated.
                        if (lastElement != null)
                        {
                            elementOffset = discontinuousIndex;
                            var lengths = elements[discontinuousIndex].SupportedTypes.ToDictionary(t => t, t => 0d);
                            while (discontinuousIndex > i)
                            {
                                var oldSupportedTypes = new Dictionary<ConsumerType, double>(lengths);
                                elements[discontinuousIndex].SetMaximumEntryVelocities(settings, lengths);
                                foreach (var pair in lengths)
                                {
                                    if (pair.Value < oldSupportedTypes[pair.Key])
                                    {
                                        elements[discontinuousIndex + 1].MaximumEntryVelocities[pair.Key] = pair.Value;
                                    }
                                }

                                lengths = new Dictionary<ConsumerType, double>(elements[discontinuousIndex].MaximumEntryVelocities);
                                discontinuousIndex--;
                            }
                        }
                    }

                    // The search below decides whether the exit of this element, or of the
                    // combined run, is limited by the next element's entry velocities or forced to
                    // zero.
                    var limitByNextElement = false;
                    var complex = false;
                    var complexIndex = i + 1; //Index of the next element to look at
                    // Starts with this element's own length per supported type. Combined elements
                    // add their lengths, so for a run this becomes the run's total length.
                    var supportedTypes = element.SupportedTypes.ToDictionary(t => t, t => element.GetLength(t));
                    // The run's state is reset once i passes the run's last index.
                    if (inComplexGeometry && i > maxIndex)
                    {
                        inComplexGeometry = false;
                        totalLength = 0;
                    }
                    if (!inComplexGeometry)
                    {
                        // A run grows while each element is tangent to its next, supports exactly
                        // one consumer type and can be combined with the next. An element that is
                        // not tangent, or that supports several types, ends the search with a zero
                        // exit. A tangent element that cannot be combined ends it limited by the
                        // next element. The loop stops before the last index, so a copy's final
                        // element starting the search plans to a zero exit.
                        for (var searchIndex = i; searchIndex < elements.Length - 1; searchIndex++)
                        {
                            if (!(elements[searchIndex].IsNextElementTangent &&
                                  elements[searchIndex].SupportedTypes.Length == 1))
                            {
                                limitByNextElement = false;
                                break;
                            }
                            
                            complexIndex = searchIndex + 1;
                            // The element at complexIndex exists, so a run that stops before it is
                            // limited by it. If the run reaches the last element, the exit is zero.
                            limitByNextElement = true;
                            
                            if (!elements[searchIndex].CanTangentElementBeCombined(elements[complexIndex]))
                            {
                                break;
                            }

                            //Add the element length to our calculation
                            foreach (var type in supportedTypes.Keys.ToList())
                            {
                                supportedTypes[type] += elements[complexIndex].GetLength(type);
                            }

                            complex = true;
                            inComplexGeometry = true;
                            maxIndex = complexIndex;
                            // After a combine, the exit is limited by a following element only if
                            // one exists. The next iteration clears this again when the combined
                            // element is not tangent to its successor.
                            limitByNextElement = complexIndex < elements.Length - 1;
                        }
                    }

                    Dictionary<ConsumerType, VelocityProfile> velocityProfiles;
                    // Inside a run but past its first element, the profile planned for the whole
                    // run is cloned instead of planned again.
                    if (inComplexGeometry && !complex)
                    {
                        velocityProfiles = new Dictionary<ConsumerType, VelocityProfile>();
                        foreach (var abc in toolProfilesComplex)
                        {
                            velocityProfiles.Add(abc.Key, abc.Value.Clone());
                        }
                    }
                    else
                    {
                        // When limited by the next element, exit limits come from
                        // Utilities.Minimize over this element's maximum exit velocity and the
                        // next element's entry limits. Otherwise the exit is 0 for each supported
                        // type.
                        var displacements = limitByNextElement
                            ? Utilities.Utilities.Minimize(element.GetMaximumExitVelocity(settings, currentIndices), elements[complexIndex].MaximumEntryVelocities)
                            : element.SupportedTypes.ToDictionary(t => t, t => 0d);
                        velocityProfiles = element.GetVelocityProfiles(settings, currentIndices, displacements, supportedTypes);
                    }

                    // The run's first element stores clones of the whole-run profiles.
                    // ComputeSubZone then slicing this element's profiles does not alter what the
                    // later run elements start from.
                    if (complex)
                    {
                        toolProfilesComplex =
                            velocityProfiles.ToDictionary(p => p.Key, p => p.Value.Clone());
                    }

                    // Each element in a run, the first included, keeps only its share of the run
                    // profile, from totalLength to totalLength plus its own length.
                    if (inComplexGeometry)
                    {
                        foreach (var pair in velocityProfiles.Keys.ToList())
                        {
                            ComputeSubZone(velocityProfiles[pair], totalLength, element.GetLength(pair), currentIndices[pair]);
                        }
                    }

                    var newContainers = new Dictionary<ConsumerType, VelocityProfileContainer>();
                    foreach (var pair in velocityProfiles)
                    {
                        newContainers.Add(pair.Key, new VelocityProfileContainer(pair.Value));
                    }

                    containers.Add(new ElementMotionContainer(element, newContainers));
                    
                    // Each profile's end velocity becomes the starting velocity for the next
                    // element.
                    foreach (var pair in velocityProfiles)
                    {
                        currentIndices[pair.Key] = pair.Value.EndVelocity;
                    }
                    if (inComplexGeometry)
                    {
                        // Advances the displacement into the run by this element's length along
                        // its first supported type. This happens after slicing, so the slice above
                        // used the previous value.
                        totalLength = totalLength + element.GetLength(element.SupportedTypes[0]);
                    }
                }
            }
            stopwatch.Stop();
            return containers;
        }
        
        /// <summary>
        /// Rewrites a profile planned over a whole run so it covers only [startDisplacement,
        /// startDisplacement + elementLength]. The run profile has zones accelerate [0, Da), cruise
        /// [Da, Da + Dc) and decelerate [Da + Dc, Da + Dc + Dd). The outer branches pick the zone
        /// the slice starts in and the inner ones the zone it ends in. The .Value calls throw
        /// InvalidOperationException if ComputeTimeToAccelerate returns null.
        /// </summary>
        private static void ComputeSubZone(VelocityProfile profile, double startDisplacement, double elementLength, double currentVelocity)
        {
            // Every slice starts at the velocity reached so far. A slice starting beyond all three
            // zones gets only this change.
            profile.InitialVelocity = currentVelocity;
            var totalDisplacement = startDisplacement + elementLength;
            // Slice starts while accelerating. Example with Da = 10, Dc = 20, Dd = 10, start 5 and
            // length 10: the end at 15 falls in the cruise zone. The slice keeps 10 - 5 = 5 of
            // acceleration and 10 - 5 = 5 of cruise and ends at the target velocity.
            if (startDisplacement < profile.DistanceToAccelerate)
            {
                if (totalDisplacement < profile.DistanceToAccelerate) //Just preserve 1 acceleration stage
                {
                    // The whole slice lies in the acceleration zone, so target and end velocity
                    // become the speed reached after accelerating over elementLength from
                    // currentVelocity.
                    profile.DistanceToAccelerate = elementLength;
                    profile.TimeToAccelerate = TimeFunctions.ComputeTimeToAccelerate(profile.DistanceToAccelerate,
                        currentVelocity, profile.Acceleration).Value;
                    profile.TargetVelocity = profile.TimeToAccelerate * profile.Acceleration + currentVelocity;
                    profile.EndVelocity = profile.TargetVelocity;
                    profile.TimeAtTargetVelocity = 0;
                    profile.DistanceAtTargetVelocity = 0;
                    profile.TimeToDecelerate = 0;
                    profile.DistanceToDecelerate = 0;
                }
                else if (totalDisplacement < profile.DistanceToAccelerate + profile.DistanceAtTargetVelocity) //FIRST break even
                {
                    profile.DistanceToAccelerate = profile.DistanceToAccelerate - startDisplacement;
                    profile.TimeToAccelerate = TimeFunctions.ComputeTimeToAccelerate(profile.DistanceToAccelerate,
                        currentVelocity, profile.Acceleration).Value;
                    profile.DistanceAtTargetVelocity = elementLength - profile.DistanceToAccelerate;
                    profile.TimeAtTargetVelocity = profile.DistanceAtTargetVelocity / profile.TargetVelocity;
                    profile.EndVelocity = profile.TargetVelocity;
                    profile.TimeToDecelerate = 0;
                    profile.DistanceToDecelerate = 0;
                }
                else if (totalDisplacement < profile.DistanceToAccelerate + profile.DistanceAtTargetVelocity + profile.DistanceToDecelerate) //SECOND break even
                {
                    profile.DistanceToAccelerate = profile.DistanceToAccelerate - startDisplacement;
                    profile.TimeToAccelerate = TimeFunctions.ComputeTimeToAccelerate(profile.DistanceToAccelerate,
                        currentVelocity, profile.Acceleration).Value;
                    // Keeps the whole cruise zone and takes the rest of the slice from
                    // deceleration. The end velocity is the target minus deceleration times that
                    // time.
                    profile.DistanceToDecelerate = elementLength - profile.DistanceAtTargetVelocity - profile.DistanceToAccelerate;
                    profile.TimeToDecelerate = TimeFunctions.ComputeTimeToAccelerate(profile.DistanceToDecelerate,
                        profile.TargetVelocity, -profile.Deceleration).Value;
                    profile.EndVelocity = profile.TargetVelocity - profile.Deceleration * profile.TimeToDecelerate;
                }
                else
                {
                    // The slice runs past the end of the run profile. Only the acceleration before
                    // the start is trimmed, and cruise and deceleration stay whole.
                    profile.DistanceToAccelerate = profile.DistanceToAccelerate - startDisplacement;
                    profile.TimeToAccelerate = TimeFunctions.ComputeTimeToAccelerate(profile.DistanceToAccelerate,
                        currentVelocity, profile.Acceleration).Value;
                }
            }
            else if (startDisplacement < profile.DistanceToAccelerate + profile.DistanceAtTargetVelocity)
            {
                // Slice starts while cruising. The velocity is already the target, so acceleration
                // is cleared after the cruise share is worked out.
                if (totalDisplacement < profile.DistanceToAccelerate + profile.DistanceAtTargetVelocity)
                {
                    profile.DistanceAtTargetVelocity = elementLength;
                    profile.EndVelocity = profile.TargetVelocity;
                    profile.TimeToDecelerate = 0;
                    profile.DistanceToDecelerate = 0;
                }
                else if (totalDisplacement < profile.DistanceToAccelerate + profile.DistanceAtTargetVelocity + profile.DistanceToDecelerate)
                {
                    // The cruise share is what remains after removing the part before the start,
                    // (startDisplacement - Da). This uses the original Da, which is why Da is
                    // zeroed only after these branches.
                    profile.DistanceAtTargetVelocity = profile.DistanceAtTargetVelocity -
                                                       (startDisplacement - profile.DistanceToAccelerate);
                    profile.DistanceToDecelerate = elementLength - profile.DistanceAtTargetVelocity;
                    profile.TimeToDecelerate = TimeFunctions.ComputeTimeToAccelerate(profile.DistanceToDecelerate, profile.TargetVelocity,
                        -profile.Deceleration).Value;
                    profile.EndVelocity = profile.TargetVelocity -
                                          profile.Deceleration * profile.TimeToDecelerate;
                }
                else
                {
                    profile.DistanceAtTargetVelocity = profile.DistanceAtTargetVelocity -
                                                       (startDisplacement - profile.DistanceToAccelerate);
                }
                
                profile.TimeAtTargetVelocity = profile.DistanceAtTargetVelocity / profile.TargetVelocity;
                
                profile.DistanceToAccelerate = 0;
                profile.TimeToAccelerate = 0;
            }
            else if (startDisplacement < profile.DistanceToAccelerate + profile.DistanceAtTargetVelocity +
                     profile.DistanceToDecelerate)
            {
                // Slice starts while decelerating. The whole slice is deceleration from
                // currentVelocity, and with no cruise the target velocity is reset to the initial
                // velocity.
                if (totalDisplacement < profile.DistanceToAccelerate + profile.DistanceAtTargetVelocity +
                    profile.DistanceToDecelerate)
                {
                    profile.DistanceToDecelerate = elementLength;
                    profile.TimeToDecelerate = TimeFunctions.ComputeTimeToAccelerate(profile.DistanceToDecelerate,
                        currentVelocity,
                        -profile.Deceleration).Value;
                    profile.EndVelocity = currentVelocity - profile.Deceleration * profile.TimeToDecelerate;
                }
                else
                {
                    // The slice runs past the end of the run profile, so EndVelocity keeps its
                    // value from the run plan.
                    profile.DistanceToDecelerate = elementLength;
                    profile.TimeToDecelerate = TimeFunctions.ComputeTimeToAccelerate(profile.DistanceToDecelerate,
                        currentVelocity,
                        -profile.Deceleration).Value;
                }
                
                profile.DistanceToAccelerate = 0;
                profile.TimeToAccelerate = 0;
                profile.DistanceAtTargetVelocity = 0;
                profile.TimeAtTargetVelocity = 0;
                profile.TargetVelocity = profile.InitialVelocity;
            }
        }

        /// <summary>
        /// One tool's saved gantry limits, restored on tag 13.
        /// </summary>
        private class ToolProfileSpeeds
        {
            public double MaxVelocity;
            public double MaxAcceleration;
            public double MaxDeceleration;
        }
    }
}
