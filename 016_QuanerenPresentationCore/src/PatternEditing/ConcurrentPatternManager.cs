/*
 * Applies add, remove and replace edits to the entity list of the editing source's editable
 * pattern, passing each newly created entity through a fixed chain of post-processing functions
 * first. The Add, Remove and Replace methods call their private task methods directly, so
 * creation, post-processing, the list change, the completion callback and the Completed event run
 * in that order on the calling thread. An entity that creation or any post-process turns into null
 * is not added. The Synchronously methods change the list without raising Completed.
 */
using Quaneren.Core.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;

namespace Quaneren.Presentation.Core.PatternEditing
{
    /// <summary>
    /// Event data that holds only a Type, set once in the constructor.
    /// </summary>
    public class ProcessToolValidationEventArgs : EventArgs
    {
        public ProcessToolValidationEventArgs(Type type)
        {
            Type = type;
        }

        public Type Type { get; private set; }
    }

    public sealed class ConcurrentPatternManager
    {
        private readonly IEditingSource _editingSource;
        /// <summary>
        /// Post-process steps in the order given. ToList copies the params array, so later changes
        /// to the caller's array do not alter the chain.
        /// </summary>
        private readonly ReadOnlyCollection<Func<Entity, Entity>> _postProcesses;

        /// <summary>
        /// Raised by OnCompleted after an Add, Remove or Replace path finishes a change. It is not
        /// raised by the Synchronously methods, when an edit is dropped early, or when Add is given
        /// invokeOnCompleted false.
        /// </summary>
        public event EventHandler Completed;

        public ConcurrentPatternManager(Dispatcher dispatcher, IEditingSource editingSource, params Func<Entity, Entity>[] postProcesses)
        {
            // Every edit goes through this source's EditablePattern, so it must be present from
            // construction on.
            if (editingSource == null)
                throw new ArgumentNullException("editingSource");

            _editingSource = editingSource;
            _postProcesses = postProcesses.ToList().AsReadOnly();
        }

        public Entity RunPostProcesses(Entity entity)
        {
            // Each step gets the previous step's result, starting from entity, so steps f then g
            // give g(f(entity)). With no steps the entity comes back unchanged. A step that
            // returns null does not stop the chain, so later steps receive null and must accept
            // it.
            return _postProcesses.Aggregate(entity, (e, p) => p(e));
        }

        public IEnumerable<Entity> RunPostProcesses(IEnumerable<Entity> entities)
        {
            // An entity that a step turns into null is left out, as the single-entity paths drop it.
            return new EntityCollection(entities.Select(e => _postProcesses.Aggregate(e, (e2, p) => p(e2))).Where(e => e != null));
        }

        private void AddTask(object state, Func<object, Entity> creation, Action<object, Entity> completion, bool invokeOnCompleted = true)
        {
            // A null from creation ends the call silently: nothing is added, no callback runs and
            // no event is raised.
            var entity = creation(state);
            if (entity == null)
                return;

            var processedEntity = RunPostProcesses(entity);
            if (processedEntity == null)
                return;

            // The entity is already in the pattern when completion runs, so the callback can rely
            // on it being present.
            _editingSource.EditablePattern.Entities.Add(processedEntity);
            if (completion != null)
                completion(state, processedEntity);

            // Passing false lets a caller add several entities and then raise Completed once
            // itself through OnCompleted.
            if (invokeOnCompleted)
                OnCompleted();
        }

        public void Add(object state, Func<object, Entity> creation, Action<object, Entity> completion, bool invokeOnCompleted = true)
        {
            AddTask(state, creation, completion, invokeOnCompleted);
        }

        private void AddTask(object state, Func<object, EntityCollection> creation, Action<object, EntityCollection> completion)
        {
            var fromTask = creation(state);
            if (fromTask == null)
                return;

            var processed = RunPostProcesses(fromTask);
            if (processed == null)
                return;

            // The same wrapped collection goes to AddRange and to the completion callback.
            var from = new EntityCollection(processed);
            _editingSource.EditablePattern.Entities.AddRange(from);
            if (completion != null)
                completion(state, from);

            OnCompleted();
        }

        public void Add(object state, Func<object, EntityCollection> creation, Action<object, EntityCollection> completion)
        {
            AddTask(state, creation, completion);
        }

        //This is useful when wanting to synchronously add an entity and still process its post-processes
        //in one line. This allows us to have its return value and not have to supply a callback.
        public Entity AddSynchronously(Entity entity, bool postProcess)
        {
            // With postProcess false the entity is added exactly as given.
            var processedEntity = postProcess ? _postProcesses.Aggregate(entity, (e, p) => p(e)) : entity;

            // A null result, from the input or from a step, adds nothing and is returned as null.
            if (processedEntity != null)
                _editingSource.EditablePattern.Entities.Add(processedEntity);

            return processedEntity;
        }

        public bool RemoveSynchronously(Entity entity)
        {
            // Raises no event and runs no callback; the result is whatever the entity list's
            // Remove reports.
            return _editingSource.EditablePattern.Entities.Remove(entity);
        }

        private void RemoveEntityTask(Entity entity, Action completion)
        {
            _editingSource.EditablePattern.Entities.Remove(entity);
            if (completion != null)
                completion();

            OnCompleted();
        }

        public bool Remove(Entity entity, Action completion = null)
        {
            // An entity that is not in the pattern returns false with no callback and no Completed
            // event.
            if (!_editingSource.EditablePattern.Entities.Contains(entity))
                return false;

            RemoveEntityTask(entity, completion);
            return true;
        }

        private void RemoveEntitiesTask(EntityCollection entities, Action<EntityCollection> completion)
        {
            // No membership check is made here, so the callback and Completed run even if none of
            // the entities were present.
            foreach (var entity in entities)
                _editingSource.EditablePattern.Entities.Remove(entity);

            if (completion != null)
                completion(entities);

            OnCompleted();
        }

        public void Remove(EntityCollection entities, Action<EntityCollection> completion = null)
        {
            RemoveEntitiesTask(entities, completion);
        }

        private void ReplaceTask(object state, Func<object, Entity> creation, Entity entity, Action<object, Entity> completion)
        {
            // A null result leaves the old entity in place and raises nothing.
            var fromCreation = creation(state);
            if (fromCreation == null)
                return;

            var fromPostProcesses = RunPostProcesses(fromCreation);
            if (fromPostProcesses == null)
                return;

            _editingSource.EditablePattern.Entities.ReplaceEntity(entity, fromPostProcesses);

            if (completion != null)
                completion(state, fromPostProcesses);

            OnCompleted();
        }

        public void Replace(Entity entity, object state, Func<object, Entity> creation, Action<object, Entity> completion)
        {
            ReplaceTask(state, creation, entity, completion);
        }

        public void Wait()
        {
        }

        public void Cancel()
        {
        }

        public IEditingSource EditingSource
        {
            get { return _editingSource; }
        }

        private void ReplaceTask(IConcurrentBatchProvider batchProvider, Func<IConcurrentBatchProvider, IEnumerable<ConcurrentReplaceEntityContainer>> createMethod, Action<IEnumerable<ConcurrentReplaceEntityContainer>> finishMethod)
        {
            // ToList enumerates the provider's result once and gives an indexable list whose items
            // can be swapped below. An empty batch ends here without calling finishMethod or
            // raising Completed.
            var entities = createMethod(batchProvider).ToList();
            if (entities.Count == 0)
                return;

            for (var i = 0; i < entities.Count; i++)
            {
                // The old entity is removed before the new one is checked, so a container with a
                // null new entity acts as a plain deletion.
                if (entities[i].OldEntity != null)
                    _editingSource.EditablePattern.Entities.Remove(entities[i].OldEntity);

                if (entities[i].NewEntity == null)
                    continue;

                // The container is rebuilt with the post-processed entity, so finishMethod sees
                // what was actually added, or null when a step dropped it.
                entities[i] = new ConcurrentReplaceEntityContainer(entities[i].Visual, entities[i].OldEntity,
                    RunPostProcesses(entities[i].NewEntity));
                if (entities[i].NewEntity != null)
                    _editingSource.EditablePattern.Entities.Add(entities[i].NewEntity);
            }

            finishMethod(entities);
            OnCompleted();
        }

        public void Replace(IConcurrentBatchProvider state, Func<IConcurrentBatchProvider, IEnumerable<ConcurrentReplaceEntityContainer>> createMethod, Action<IEnumerable<ConcurrentReplaceEntityContainer>> finishMethod)
        {
            // All three arguments are required; any null ends the call before anything is created
            // or removed.
            if (state == null || createMethod == null || finishMethod == null)
                throw new NullReferenceException("A required argument was null.");

            ReplaceTask(state, createMethod, finishMethod);
        }

        public void OnCompleted()
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the check and the call cannot leave a null to invoke.
            var handler = Completed;
            if (handler == null)
                return;

            handler(this, new EventArgs());
        }
    }
}
