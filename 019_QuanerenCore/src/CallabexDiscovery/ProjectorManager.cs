/*
 * Tracks projectors by IP address in two shared lists guarded by one lock. Active projectors have
 * been turned on, and inactive ones are still powered but had only their display turned off.
 * Activation puts a projector in the active list and either turns its display back on, if it was
 * inactive, or powers it on. Deactivation either turns only the display off and moves it to the
 * inactive list, or powers it off and drops it from tracking. The device commands run in parallel
 * through ProcessProjectorOperations. Each batch sits between StartCommandGroup and
 * EndCommandGroup, and the lists are updated before the commands are sent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Quaneren.Core.CallabexDiscovery
{
    public static class ProjectorManager
    {
        /// <summary>
        /// Guards both lists; the methods below take it before reading or changing them.
        /// </summary>
        private static readonly object _projectorLock = new object();
        /// <summary>
        /// Projectors turned on by ActivateProjectors, matched everywhere by HasIpAddress rather
        /// than by object identity.
        /// </summary>
        private static List<IProjectorController> ActiveProjectors { get; } = new List<IProjectorController>();
        /// <summary>
        /// Projectors whose display was turned off while left powered, so a later activation only
        /// needs a display command.
        /// </summary>
        private static List<IProjectorController> InactiveProjectors { get; } = new List<IProjectorController>();

        /// <summary>
        /// Power maps to SetPowerState and Display to SetDisplayState in
        /// ProcessProjectorOperations.
        /// </summary>
        internal enum ProjectorOperation
        {
            Power,
            Display
        }

        public static IProjectorController GetActiveProjectorFromIpAddress(string ipAddress)
        {
            lock (_projectorLock)
            {
                // Searches only the active list and returns null when no entry matches.
                return ActiveProjectors.Find(p => p.HasIpAddress(ipAddress));
            }
        }

        /// <summary>
        /// Retrieve the projector controller from a string IP address.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns>IProjector object created when projector was activated. null if device not found</returns>
        public static IProjectorController GetProjectorFromIpAddress(string ipAddress)
        {
            lock (_projectorLock)
            {
                // The active list is searched first, then the inactive one.
                return ActiveProjectors.Find(p => p.HasIpAddress(ipAddress)) ??
                       InactiveProjectors.Find(p => p.HasIpAddress(ipAddress));
            }
        }

        /// <summary>
        /// Test to see if this projector is in the list of active projectors.
        /// </summary>
        /// <param name="projector"></param>
        /// <returns>ture if projector is currently active, else false</returns>
        public static bool IsActive(IProjectorController projector)
        {
            lock (_projectorLock)
            {
                // Matched by IP string, so a different controller object with the same address
                // also counts as active.
                return ActiveProjectors.Any(p => p.HasIpAddress(projector.IpAddressStr));
            }
        }

        /// <summary>
        /// Test to see if this projector is in the list of active projectors.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <returns>ture if projector is currently active, else false</returns>
        public static bool IsActive(string ipAddress)
        {
            lock (_projectorLock)
            {
                return ActiveProjectors.Any(p => p.HasIpAddress(ipAddress));
            }
        }

        public static bool IsPoweredOn(string ipAddress)
        {
            lock (_projectorLock)
            {
                // Being tracked in either list counts as powered. A projector this class never
                // turned on reports false whatever its real state.
                return ActiveProjectors.Any(p => p.HasIpAddress(ipAddress)) ||
                       InactiveProjectors.Any(p => p.HasIpAddress(ipAddress));
            }
        }

        public static bool ActivateProjectors(IReadOnlyList<IProjectorController> newProjectors, CancellationToken? cancellationToken = null)
        {
            var operations = new Dictionary<IProjectorController, ProjectorOperation>();
            bool returnValue;

            CallabexDiscoveryHelpers.StartCommandGroup();
            lock (_projectorLock)
            {
                foreach (var newProjector in newProjectors)
                {
                    // Projectors already active are skipped, and no command is sent to them.
                    if (!ActiveProjectors.Any(p => p.HasIpAddress(newProjector.IpAddressStr)))
                    {
                        // The projector is added before its command is sent and is taken back out
                        // if the command fails.
                        ActiveProjectors.Add(newProjector);

                        // A projector found in the inactive list is already powered and needs only
                        // its display turned on. Any other projector gets a full power-on.
                        var inactiveProjector = InactiveProjectors.Find(p => p.HasIpAddress(newProjector.IpAddressStr));
                        if (inactiveProjector != null)
                        {
                            InactiveProjectors.Remove(inactiveProjector);
                            operations.Add(newProjector, ProjectorOperation.Display);
                            LogDebugMessage("Turning on inactive projector display", newProjector);
                        }
                        else
                        {
                            operations.Add(newProjector, ProjectorOperation.Power);
                            LogDebugMessage("Turning on projector power & display", newProjector);
                        }
                    }
                }

                var failed = new ConcurrentList<IProjectorController>();
                // Each projector is sent its own single-entry batch, so a failure can be traced to
                // that projector. The ConcurrentList collects failures from the worker threads.
                Parallel.ForEach(operations, o =>
                {
                    var single = new Dictionary<IProjectorController, ProjectorOperation> { { o.Key, o.Value } };
                    if (!ProcessProjectorOperations(single, ProjectorController.ProjectorStateType.ProjectorOn, cancellationToken))
                    {
                        failed.Add(o.Key);
                    }
                });

                // True only when no command failed. An empty input, or one whose projectors were
                // all already active, gives true.
                returnValue = !failed.Any();
                foreach (var failedProjector in failed)
                {
                    ActiveProjectors.Remove(failedProjector);
                    // Rollback: a failed display command returns the projector to the inactive
                    // list, while a failed power-on leaves it untracked.
                    if (operations[failedProjector] == ProjectorOperation.Display)
                    {
                        InactiveProjectors.Add(failedProjector);
                    }
                }
            }

            CallabexDiscoveryHelpers.EndCommandGroup();
            return returnValue;
        }

        public static bool ActivateProjector(IProjectorController projector, CancellationToken? cancellationToken = null)
        {
            // A null projector returns false without opening a command group.
            return projector != null && ActivateProjectors(new[] { projector }, cancellationToken);
        }

        private static bool DeactivateProjectors(IReadOnlyList<IProjectorController> projectors, bool powerOffDisplays, CancellationToken? cancellationToken = null)
        {
            var operations = new Dictionary<IProjectorController, ProjectorOperation>();
            bool returnValue;

            CallabexDiscoveryHelpers.StartCommandGroup();
            lock (_projectorLock)
            {
                // The loop runs backwards so RemoveAt does not shift entries not yet visited.
                for (var i = ActiveProjectors.Count - 1; i >= 0; i--)
                {
                    var activeProjector = ActiveProjectors[i];

                    if (projectors.Any(p => p.HasIpAddress(activeProjector.IpAddressStr)))
                    {
                        ActiveProjectors.RemoveAt(i);

                        if (powerOffDisplays)
                        {
                            operations.Add(activeProjector, ProjectorOperation.Power);
                            LogDebugMessage("Powering off active projector", activeProjector);
                        }
                        else
                        {
                            // Display-only: the projector stays tracked as inactive so that a
                            // later activation sends only a display command.
                            InactiveProjectors.Add(activeProjector);
                            operations.Add(activeProjector, ProjectorOperation.Display);
                            LogDebugMessage("Turning off active projector display", activeProjector);
                        }
                    }
                }

                // A full shutdown also powers off matching inactive projectors and any requested
                // projector that neither list holds.
                if (powerOffDisplays)
                {
                    for (var i = InactiveProjectors.Count - 1; i >= 0; i--)
                    {
                        var inactiveProjector = InactiveProjectors[i];

                        if (projectors.Any(p => p.HasIpAddress(inactiveProjector.IpAddressStr)))
                        {
                            InactiveProjectors.RemoveAt(i);
                            operations.Add(inactiveProjector, ProjectorOperation.Power);
                            LogDebugMessage("Powering off inactive projector", inactiveProjector);
                        }
                    }

                    foreach (var projector in projectors)
                    {
                        // This skips projectors already queued from either list, so none gets two
                        // power commands.
                        if (!operations.Any(p => p.Key.HasIpAddress(projector.IpAddressStr)))
                        {
                            operations.Add(projector, ProjectorOperation.Power);
                            LogDebugMessage("Powering off non-maintained projector", projector);
                        }
                    }
                }

                // Returns false if any command fails. Unlike activation, the list changes made
                // above are kept whatever the outcome.
                returnValue = ProcessProjectorOperations(operations, ProjectorController.ProjectorStateType.ProjectorOff, cancellationToken);
            }

            CallabexDiscoveryHelpers.EndCommandGroup();
            return returnValue;
        }

        /// <summary>
        /// Deactivates the given projector by turning off its display
        /// </summary>
        /// <param name="projector"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>true if successful, otherwise false</returns>
        public static bool DeactivateProjector(IProjectorController projector, CancellationToken? cancellationToken = null)
        {
            // Turns off only the display, leaving the projector powered and moved to the inactive
            // list.
            return DeactivateProjectors(new[] { projector }, false, cancellationToken);
        }

        /// <summary>
        /// Deactivates the given projector by turning off its display
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>true if successful, false if not found or unsuccessful</returns>
        public static bool DeactivateProjector(string ipAddress, CancellationToken? cancellationToken = null)
        {
            var projector = GetActiveProjectorFromIpAddress(ipAddress);
            // Looks only among active projectors, so an unknown or inactive address returns false.
            return projector != null && DeactivateProjector(projector, cancellationToken);
        }

        /// <summary>
        /// Deactivates the given projector by turning off its display in a new thread
        /// </summary>
        /// <param name="projector"></param>
        /// <param name="cancellationToken"></param>
        public static void DeactivateProjectorAsync(IProjectorController projector, CancellationToken? cancellationToken = null)
        {
            // The task is not awaited and its result is discarded, so the caller learns nothing
            // about success.
            Task.Run(() => DeactivateProjectors(new[] { projector }, false, cancellationToken));
        }

        /// <summary>
        /// Deactivates all active projectors.
        /// </summary>
        /// <returns>true if successful, otherwise false</returns>
        public static bool DeactivateAllProjectors(CancellationToken? cancellationToken = null)
        {
            // Targets every active projector, turning each display off and moving it to the
            // inactive list.
            return DeactivateProjectors(ActiveProjectors, false, cancellationToken);
        }

        public static bool ShutDownProjector(IProjectorController projector, CancellationToken? cancellationToken = null)
        {
            // Passing true powers the projector off instead of only its display.
            return DeactivateProjectors(new[] { projector }, true, cancellationToken);
        }

        public static bool ShutDownProjector(string ipAddress, CancellationToken? cancellationToken = null)
        {
            // Searches both lists, so an inactive projector can also be shut down by address.
            var projector = GetProjectorFromIpAddress(ipAddress);
            return projector != null && ShutDownProjector(projector, cancellationToken);
        }

        public static bool ShutDownAllProjectors(CancellationToken? cancellationToken = null)
        {
            List<IProjectorController> snapshot;
            lock (_projectorLock)
            {
                // The combined list is copied under the lock so it stays fixed while
                // DeactivateProjectors removes entries from both lists.
                snapshot = ActiveProjectors.Concat(InactiveProjectors).ToList();
            }

            return DeactivateProjectors(snapshot, true, cancellationToken);
        }

        public static void UpdateProjectorAddress(string oldIpAddress, IProjectorController newController)
        {
            lock (_projectorLock)
            {
                // The active list is checked first and the method returns after replacing the
                // first match there, keeping its active or inactive status. If neither list holds
                // the old address, nothing changes.
                var device = ActiveProjectors.Find(p => p.HasIpAddress(oldIpAddress));
                if (device != null)
                {
                    ActiveProjectors.Remove(device);
                    ActiveProjectors.Add(newController);
                    LogDebugMessage("Updating active projector", newController);
                    return;
                }

                device = InactiveProjectors.Find(p => p.HasIpAddress(oldIpAddress));
                if (device != null)
                {
                    InactiveProjectors.Remove(device);
                    InactiveProjectors.Add(newController);
                    LogDebugMessage("Updating inactive projector", newController);
                }
            }
        }

        internal static bool ProcessProjectorOperations(IReadOnlyDictionary<IProjectorController, ProjectorOperation> operations, 
                                                        ProjectorController.ProjectorStateType state, CancellationToken? cancellationToken = null)
        {
            // Holds one result for each operation, added from parallel worker threads.
            var results = new ConcurrentList<bool>();

            Parallel.ForEach(operations, o =>
            {
                switch (o.Value)
                {
                    case ProjectorOperation.Power:
                        results.Add(o.Key.SetPowerState(state, cancellationToken));
                        break;

                    case ProjectorOperation.Display:
                        results.Add(o.Key.SetDisplayState(state, cancellationToken));
                        break;

                    default:
                        // An unknown operation throws inside the worker, which Parallel.ForEach
                        // surfaces as an AggregateException.
                        throw new System.ArgumentOutOfRangeException();
                }
            });

            // True only when every call succeeded. An empty operations set gives true.
            return results.All(r => r);
        }

        private static void LogDebugMessage(string action, IProjectorController projector)
        {
        }
    }
}
