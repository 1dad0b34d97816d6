/*
 * Routes motion data between the motion generator and one pulse generator per consumer type, kept
 * in a shared static list. SendSettings builds or updates that list from the settings.
 * SendInitialElements hands each generator its first elements, and each generator then reports
 * back through FinishedInitialProcessing. Once every generator has reported, Start runs them all
 * together. Pulses, created pulse paths and job ends come back through the internal methods and
 * are raised as public events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.MotionControl.Engine.Elements;
using Quaneren.MotionControl.Engine.MotionGeneration;
using Quaneren.MotionControl.Engine.PulseGeneration;

namespace Quaneren.MotionControl.Engine
{
    public static class CommandSender
    {
        /// <summary>
        /// Generators are looked up by their Type, so when settings are sent again, the existing
        /// generator for a type is updated rather than replaced.
        /// </summary>
        private static readonly List<PulseGenerator> _generators = new List<PulseGenerator>();

        /// <summary>
        /// Counts the generators that have finished initial processing since the last SendSettings;
        /// FinishedInitialProcessing compares it with the list size to decide when to start.
        /// </summary>
        private static int _consumersInitialized;

        public static ConsumerType TypeFilter { get; set; }

        internal static void SendSettings(MotionSettings settings)
        {
            // Reset here so that a new settings run waits again for every generator to report
            // before Start runs.
            _consumersInitialized = 0;

            if (!_generators.Any())
            {
                //No need to cleanup, since there are no pulsegenerators in _generators
                //Create one for all consumers
                foreach (var consumer in settings.Consumers)
                {
                    var newGenerator = new PulseGenerator(settings, consumer.Type, GetMotionType(consumer.Type));
                    _generators.Add(newGenerator);
                }
            }
            else
            {
                //Update _generators
                foreach (var consumer in settings.Consumers)
                {
                    var existingGenerator = _generators.FirstOrDefault(g => g.Type == consumer.Type);
                    if (existingGenerator != null)
                    {
                        existingGenerator.SetSettings(settings);
                    }
                    else
                    {
                        _generators.Add(new PulseGenerator(settings, consumer.Type, GetMotionType(consumer.Type)));
                    }
                }
            }

            //Clean Up
            for (var i = _generators.Count - 1; i >= 0; i--)
            {
                // The loop walks backwards so RemoveAt does not shift entries that have not been
                // checked yet; any generator whose type is missing from the new consumers is
                // cleaned up and dropped.
                var generator = _generators[i];
                if (settings.Consumers.Any(c => c.Type == generator.Type)) continue;
                generator.Cleanup();
                _generators.RemoveAt(i);
            }
        }

        public static event EventHandler ProfilesGenerated;

        internal static void SendInitialElements()
        {
            ProfilesGenerated?.Invoke(null, EventArgs.Empty);

            foreach (var pulseGenerator in _generators)
            {
                // Each generator pulls its own batch of elements for its own consumer type.
                pulseGenerator.SetInitialElements(RequestNextElements(pulseGenerator.Type));
            }
        }

        internal static void FinishedInitialProcessing()
        {
            _consumersInitialized++;
            // This is an equality test. With a gantry and a conveyor generator, Start runs on the
            // second call only, and any calls past the count do not start the generators again.
            if (_consumersInitialized == _generators.Count) Start();
        }

        public static void Start()
        {
            foreach (var generator in _generators)
            {
                generator.Start();
            }
        }

        public static void Pause()
        {
            return;
        }

        internal static IReadOnlyCollection<ElementMotionContainer> RequestNextElements(ConsumerType type)
        {
            var nextElements = MotionGenerator.GetNextElements(type);
            var clonedElements = new List<ElementMotionContainer>();
            foreach (var container in nextElements)
            {
                var clonedProfiles = new Dictionary<ConsumerType, VelocityProfileContainer>();
                foreach (var profile in container.Profiles)
                {
                    // Each profile gets a fresh VelocityProfileContainer around the same Profile
                    // value, so the containers a generator receives are not the ones
                    // MotionGenerator returned; the Element itself is passed on unchanged.
                    clonedProfiles.Add(profile.Key, new VelocityProfileContainer(profile.Value.Profile));
                }
                clonedElements.Add(new ElementMotionContainer(container.Element, clonedProfiles));
            }
            return clonedElements;
        }

        public static event EventHandler<HeartbeatPulse> PulsesSentToMotor;

        internal static void SendPulseToMotor(PulseGenerator generator, HeartbeatPulse pulse)
        {
            // The consumer type, not the generator, is passed as the event sender.
            PulsesSentToMotor?.Invoke(generator.Type, pulse);
        }

        public static event EventHandler<PathPulseCollection> PulsesCreated;

        internal static void CreatedPulses(PulseGenerator generator, PathPulseCollection pulses)
        {
            // Only pulses from the generator whose type matches TypeFilter are raised; pulses of
            // any other type are dropped without notice.
            if (generator.Type != TypeFilter) return;
            PulsesCreated?.Invoke(null, pulses);
        }

        public static event EventHandler JobEnded;

        internal static void EndJob(PulseGenerator generator)
        {
            JobEnded?.Invoke(generator.Type, EventArgs.Empty);
        }

        private static MotionType GetMotionType(ConsumerType type)
        {
            switch (type)
            {
                case ConsumerType.Gantry:
                    // A gantry drives three axes, so its motion type combines the X, Y and Theta
                    // flags. Any type other than gantry or conveyor throws, which makes
                    // SendSettings fail for that consumer.
                    return MotionType.X | MotionType.Y | MotionType.Theta;
                case ConsumerType.Conveyor:
                    return MotionType.Convey;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
