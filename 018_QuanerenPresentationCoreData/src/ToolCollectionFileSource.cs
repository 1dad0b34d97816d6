/*
 * Supplies the tool collection, caching it in memory and storing it as XML in the app data folder.
 * GetToolCollection loads the file on first use or after Reload, cleans it, and falls back to
 * CreateDefaultTools. Add, Remove and Replace change the cached collection and save it. Each then
 * raises its event with the affected tool references.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Quaneren.Core.IO;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.Data
{
    public class ToolCollectionFileSource : IToolCollectionSource
    {
        public const string ToolsFileName = "tools.xml";

        private readonly string _appDataDir;
        private ToolCollection _toolCollection;

        /// <summary>
        /// Returns new tool objects on each call, so each default collection has its own.
        /// </summary>
        public static ReadOnlyCollection<Tool> CreateDefaultTools()
        {
            return new ReadOnlyCollection<Tool>(new List<Tool>
            {
                new MarkingTool(new Guid("{4be229ea-4acd-46c4-b9f0-bd7dadb0b36c}")),  // marking tool
                new CuttingTool(1, CuttingTool.DefaultColor, new Guid("{7a63ab0f-5b5b-4e7e-876e-2452f6a214c2}")).With(toolMountConstraint: ToolMountConstraint.Steered1), // left mounted cutting tool
                new CuttingTool(2, CuttingTool.DefaultColor2, new Guid("{7be49ec5-d155-4f88-84bb-deff9c52c36e}")).With(toolMountConstraint: ToolMountConstraint.Steered2), // right mounted cutting tool
                new NotchTool(new Guid("{e3ac7544-3e98-4f9b-96fe-f757fdaeb0d5}")), // notch tool
                new DrillTool(new Guid("{e48b5bab-3a37-43ae-bace-2c02c88231a7}")), // drilling tool
                new PunchTool(new Guid("{e9f6871d-73e6-4544-a9bb-040d91fc877c}"),  ToolMountConstraint.Steered2) , // punch tool
                new ReferenceTool(new Guid("{b6202e1d-5777-457e-8021-ae05dd0bc358}")) //reference tool
            });
        }

        public ToolCollectionFileSource(string appDataDir)
        {
            _appDataDir = appDataDir ?? Quaneren.Core.Constants.QuanerenPatternSmithDataPath;
        }

        private string XmlFileName => Path.Combine(_appDataDir, ToolsFileName);

        public ToolCollection GetToolCollection()
        {
            if (_toolCollection != null)
            {
                return _toolCollection;
            }

            var existingFile = File.Exists(XmlFileName);
            if (existingFile)
            {
                try
                {
                    _toolCollection = Operations.Read<ToolCollection>(XmlFileName);

                    // Drops entries that have neither a name nor an Id. A reference tool is then
                    // added if the file had none.
                    _toolCollection.RemoveAll(t => t.Name == null && t.Id == Guid.Empty);

                    if (!_toolCollection.Any(t => t.ProcessType == ProcessType.Reference))
                    {
                        _toolCollection.Add(new ReferenceTool());
                    }
                }
                catch
                {
                    // A file that cannot be read is deleted and the defaults are used. Those
                    // defaults are written only when no file existed at the start of the call.
                    _toolCollection = null;
                    FileUtilities.DeleteFile(XmlFileName);
                }
            }

            if (_toolCollection == null)
            {
                _toolCollection = new ToolCollection(CreateDefaultTools());
            }

            if (!existingFile)
            {
                Save(_toolCollection);
            }

            return _toolCollection;
        }

        public ToolCollection GetToolCollection(Func<Tool, bool> predicate)
        {
            // Filters into a separate ToolCollection, so changing the result does not change the
            // cached collection.
            return new ToolCollection(GetToolCollection().Where(predicate));
        }

        public ToolReference GetToolReference(Tool tool)
        {
            var toolCollection = GetToolCollection();

            var processType = tool.ProcessType;
            // For a multi-mount type, the index is the tool's position among tools of that type.
            // Example: with [cutter A, marker, cutter B], cutter B gets (Cut, 1). A tool that is
            // not in the collection gets -1.
            var index = processType.SupportsMultiMountPoints() ? toolCollection.Where(t => t.ProcessType == processType).ToList().IndexOf(tool) : 0;
            return new ToolReference(processType, index);
        }

        public void Add(Tool tool)
        {
            var toolCollection = GetToolCollection();
            // A tool already contained is ignored: nothing is saved and ToolAdded is not raised.
            if (toolCollection.Contains(tool))
            {
                return;
            }

            toolCollection.Add(tool);
            Save();

            ToolAdded?.Invoke(this, new ToolEventArgs(tool, GetToolReference(tool)));
        }

        public event EventHandler<ToolEventArgs> ToolAdded;

        public bool Remove(Tool tool)
        {
            // Reference tools are never removed, which keeps the one that loading ensures.
            if (tool.ProcessType == ProcessType.Reference)
            {
                return false;
            }

            var toolCollection = GetToolCollection();
            // Taken before removal, because it depends on the tool's position among tools of its
            // type.
            var toolReference = toolCollection.GetToolReference(tool);
            if (!toolCollection.Remove(tool))
            {
                return false;
            }

            Save();

            ToolRemoved?.Invoke(this, new ToolEventArgs(tool, toolReference));
            return true;
        }

        public event EventHandler<ToolEventArgs> ToolRemoved;

        public bool Replace(Tool oldTool, Tool newTool)
        {
            if (oldTool.ProcessType == ProcessType.Reference || newTool.ProcessType == ProcessType.Reference)
            {
                return false;
            }

            var toolCollection = GetToolCollection();
            var index = toolCollection.IndexOf(oldTool);
            // Fails, leaving the collection unchanged, if oldTool is absent or newTool is already
            // present.
            if (index == -1 || toolCollection.Contains(newTool))
            {
                return false;
            }

            var oldToolReference = toolCollection.GetToolReference(oldTool);
            // Replacing in place gives the new tool the old tool's position in the collection.
            toolCollection[index] = newTool;

            Save();

            var newToolReference = toolCollection.GetToolReference(newTool);

            ToolReplaced?.Invoke(this, new ToolReplacedEventArgs(oldTool, oldToolReference, newTool, newToolReference));
            return true;
        }

        public event EventHandler<ToolReplacedEventArgs> ToolReplaced;

        public void Save()
        {
            Save(GetToolCollection());
        }
        /// <summary>
        /// Creates the app data folder if needed. Write errors are not caught here.
        /// </summary>
        private void Save(ToolCollection collection)
        {
            if (!Directory.Exists(_appDataDir))
            {
                CommonFolderAccess.CreateAppDataFolder(_appDataDir);
            }

            Operations.Write(collection, XmlFileName);
        }

        public void Reset()
        {
            // Does not save or raise events. The file is recreated by the next Save, or by
            // GetToolCollection after Reload.
            _toolCollection = new ToolCollection(CreateDefaultTools());
            FileUtilities.DeleteFile(XmlFileName);
        }

        public void Reload()
        {
            // Only drops the cache, so the next GetToolCollection call rereads the file.
            _toolCollection = null;
        }
    }
}
