using System.Collections.Generic;
using System.Linq;

using Quaneren.Core;

namespace Quaneren.UI
{
    /// <summary>
    /// Undo step that puts several entities in the places of others in an entity list, the i-th
    /// new one where the i-th old one was.
    /// </summary>
    internal class ReplaceMultipleEntitiesTask : Quaneren.UI.Task
    {
        private readonly EntityCollection _owner;
        private Entity[] _current;
        private Entity[] _other;

        public ReplaceMultipleEntitiesTask(EntityCollection owner, IEnumerable<Entity> oldEntities, IEnumerable<Entity> newEntities)
        {
            _owner = owner;
            _current = oldEntities.ToArray();
            _other = newEntities.ToArray();
        }

        public override string Description
        {
            get { return "Edit Entities"; }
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
            for (int i = 0; i < _current.Length && i < _other.Length; i++)
            {
                int index = _owner.IndexOf(_current[i]);
                if (index >= 0)
                    _owner[index] = _other[i];
                else
                    _owner.Add(_other[i]);
            }
            Entity[] t = _current;
            _current = _other;
            _other = t;
        }
    }
}
