/*
 * Holds a fixed list of tools and tracks the current one, matching a Type against each tool's
 * Contains to pick, find or test a tool. Optional callbacks passed at construction let the group
 * raise a property change or set an image without holding the owning objects. SetImage with a name
 * remembers it, so the parameterless overload can replay it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Core.Tools
{
    /// <summary>
    /// A tools group, such as the shapes tool or the graphics tool.
    /// </summary>
    public class ToolGroup
    {
        private readonly IReadOnlyCollection<ToolType> _tools;

        private readonly Action _raisePropertyAction;
        private readonly Action<string> _setImageAction;
        private string _lastImageName;

        public ToolGroup(IEnumerable<ToolType> tools, ToolType currentTool)
        {
            _tools = tools.ToList();
            CurrentTool = currentTool;
        }

        public ToolGroup(IEnumerable<ToolType> tools, ToolType currentTool, Action raisePropertyAction,
            Action<string> setImageAction = null)
        {
            _tools = tools.ToList();
            CurrentTool = currentTool;
            _raisePropertyAction = raisePropertyAction;
            _setImageAction = setImageAction;
        }

        // Action callbacks so we don't need references to actual objects.
        public void RaiseProperty()
        {
            _raisePropertyAction?.Invoke();
        }

        public void SetImage(string name)
        {
            _setImageAction?.Invoke(name);
            // The name is stored even when no image callback was given.
            _lastImageName = name;
        }

        public void SetImage()
        {
            _setImageAction?.Invoke(_lastImageName);
        }

        public ToolType CurrentTool { get; private set; }

        public void SetCurrentTool(Type type)
        {
            // The first tool containing the type wins, and an unmatched type leaves CurrentTool as
            // it was.
            var t = _tools.FirstOrDefault(m => m.Contains(type));
            if (t == null)
            {
                return;
            }

            CurrentTool = t;
            CurrentTool.CurrentType = type;
        }

        public ToolType GetToolFromType(Type type)
        {
            // Throws when no tool contains the type, unlike SetCurrentTool, which ignores it.
            return _tools.First(t => t.Contains(type));
        }

        public bool ContainsType(Type type)
        {
            return _tools.Any(t => t.Contains(type));
        }
    }
}
