/*
 * Base for the editing tool behaviors: each subclass lists its action ids, maps an id to an action
 * that takes ProfileData, and yields the input profiles that trigger it, all acting through the
 * shared tool host.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.DataSources;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    [Obfuscation(Exclude = true)]
    public abstract class Behavior
    {
        /// <summary>
        /// Every subclass reaches the editor through this host, and the constructor rejects null.
        /// </summary>
        protected readonly IToolHost Host;
        public abstract IEnumerable<string> ActionIds { get; }

        protected Behavior(IToolHost host)
        {
            if (host == null)
                throw new NullReferenceException("A required dependency was null.");

            Host = host;
        }

        public abstract IEnumerable<Profile> GetProfiles(string id);

        public abstract Action<ProfileData> GetAction(string id);

        public abstract IEnumerable<Profile> GetProfiles();

        /// <summary>
        /// Serves as the replace callback for PatternManager.Replace in subclasses. The state must
        /// be a VisualSource or the cast throws, and the host then swaps that source's visual for
        /// the new entity.
        /// </summary>
        protected void AddToHost(object state, Entity entity)
        {
            VisualSource source = (VisualSource)state;
            Host.ReplaceVisual(source.Visual, entity, true);
        }
    }
}
