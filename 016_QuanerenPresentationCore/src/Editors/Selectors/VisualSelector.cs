/*
 * Works out, for each state, which visuals are enabled and applies that availability to the
 * visuals. A subclass supplies the visuals keyed by TKey, a Guid for each key, rendering and point
 * activation. The constructor supplies a predicate that decides whether a key is valid in a state.
 * ToggleVisualStates fills EnabledMap lazily, so the predicate runs once per key and state.
 * RequeryVisualStates drops a state's cached results so they are computed again, and Cleanup puts
 * every visual back to Normal.
 */
using System;
using System.Collections.Generic;
using Quaneren.Presentation.Core.Editors.Visuals;
using SharpDX;

namespace Quaneren.Presentation.Core.Editors.Selectors
{
    /// <summary>
    /// A visual selector.
    /// </summary>
    /// <typeparam name="TState">The type of the valid state.</typeparam>
    /// <typeparam name="TKey">The visual selector's DrawableEntity mapping key.</typeparam>
    /// <typeparam name="TItem">The visual selector's DrawableEntity mapping value.</typeparam>
    public abstract class VisualSelector<TState, TKey, TItem>
        where TItem : IAvailabilityStateVisual
    {
        /// <summary>
        /// Cache of predicate results, organised as state → (key Guid → enabled). Entries are only
        /// added by ToggleVisualStates and are only removed, a whole state at a time, by
        /// RequeryVisualStates.
        /// </summary>
        public Dictionary<TState, Dictionary<Guid, bool>> EnabledMap { get; } =
            new Dictionary<TState, Dictionary<Guid, bool>>();

        private readonly Func<TKey, TState, bool> _visualValidationFunc;

        protected VisualSelector(Func<TKey, TState, bool> visualValidationFunc)
        {
            _visualValidationFunc = visualValidationFunc;
        }

        public abstract bool TryActivateVisual(Vector2 point, TState state);
        protected abstract IReadOnlyDictionary<TKey, TItem> GetVisuals();
        protected abstract Guid GetKeyId(TKey item);

        public void ToggleVisualStates(TState newState, bool render)
        {
            foreach (var item in GetVisuals())
            {
                // The predicate runs only for keys not yet cached for this state. An existing
                // entry is kept even if the predicate would now answer differently, and two keys
                // with the same Guid share one entry.
                if (EnabledMap.ContainsKey(newState))
                {
                    if (!EnabledMap[newState].ContainsKey(GetKeyId(item.Key)))
                    {
                        EnabledMap[newState].Add(GetKeyId(item.Key), _visualValidationFunc.Invoke(item.Key, newState));
                    }
                }
                else
                {
                    EnabledMap.Add(newState,
                        new Dictionary<Guid, bool> { { GetKeyId(item.Key), _visualValidationFunc.Invoke(item.Key, newState) } });
                }

                var visual = item.Value;

                var state = EnabledMap[newState][GetKeyId(item.Key)]
                    ? VisualAvailabilityState.Enabled
                    : VisualAvailabilityState.Disabled;

                // Each visual is updated without rendering, so the single Render call below draws
                // the whole batch when it is requested.
                visual.SetVisualState(state, SelectionStateRenderOption.DoNotRender);
            }

            if (render)
            {
                Render();
            }
        }

        protected abstract void Render();

        /// <summary>
        /// Removing the state first forces every key to be evaluated again, and the fresh results
        /// are then rendered.
        /// </summary>
        public void RequeryVisualStates(TState newState)
        {
            EnabledMap.Remove(newState);
            ToggleVisualStates(newState, true);
        }

        /// <summary>
        /// Returns true only when at least one visual was not already Normal. The resets are made
        /// without rendering.
        /// </summary>
        public virtual bool Cleanup()
        {
            bool result = false;
            foreach (var visual in GetVisuals().Values)
            {
                if (visual.State != VisualAvailabilityState.Normal)
                {
                    result = true;
                    visual.SetVisualState(VisualAvailabilityState.Normal, SelectionStateRenderOption.DoNotRender);
                }
            }

            return result;
        }
    }
}
