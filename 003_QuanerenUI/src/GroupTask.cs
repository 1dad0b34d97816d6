/*
 * Collects undo steps so they act as one. Redo runs them in the order they were added, and Undo
 * runs them from last to first, so each step is undone against the state it left behind. The group
 * owns its steps and disposes them when it is disposed.
 */
using System;
using System.Collections.Generic;

namespace Quaneren.UI
{
    /// <summary>Several undo steps taken as one: redone in order, undone in reverse order.</summary>
    public class GroupTask : Quaneren.UI.Task
    {
        private readonly string _description;
        private readonly List<Task> _tasks = new List<Task>();

        public GroupTask(string description)
        {
            _description = description;
        }

        public void AddTask(Task task)
        {
            _tasks.Add(task);
        }

        public int TaskCount
        {
            get { return _tasks.Count; }
        }

        public override string Description
        {
            get { return _description; }
        }

        public override void Undo()
        {
            // Walking back from the last step means no step is undone before the steps added after
            // it. An empty group does nothing here or in Redo.
            for (int i = _tasks.Count - 1; i >= 0; i--)
                _tasks[i].Undo();
        }

        public override void Redo()
        {
            foreach (Task task in _tasks)
                task.Redo();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Task task in _tasks)
                    task.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
