/*
 * Holds one list and two entities. Undo and Redo both call Swap, which exchanges the two roles
 * after each call, so the same step reverses itself each time it runs.
 */
using Quaneren.Core;

namespace Quaneren.UI
{
    /// <summary>Undo step that puts one entity in the place of another in an entity list.</summary>
    internal class ReplaceEntityTask : Quaneren.UI.Task
    {
        private readonly EntityCollection _owner;
        private Entity _current;
        private Entity _other;

        public ReplaceEntityTask(EntityCollection owner, Entity oldEntity, Entity newEntity)
        {
            _owner = owner;
            _current = oldEntity;
            _other = newEntity;
        }

        public override string Description
        {
            get { return "Edit Entity"; }
        }

        public override void Undo()
        {
            Swap();
        }

        public override void Redo()
        {
            Swap();
        }

        private void Swap()
        {
            // If the entity to replace is not found, the other is appended at the end, and the
            // missing one stays absent.
            int i = _owner.IndexOf(_current);
            if (i >= 0)
                _owner[i] = _other;
            else
                _owner.Add(_other);
            Entity t = _current;
            _current = _other;
            _other = t;
        }
    }
}
