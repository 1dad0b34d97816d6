/*
 * Supplies the plot priority list, caching it in memory and storing it as XML in the app data
 * folder. GetPriorityList loads the file on first use or after SettingsManager.PlotPriorityChanged
 * clears the cache, and falls back to a fresh copy of DefaultPriorityList. It then runs
 * ValidatePriorityList against the tool collection, so each configured tool gets a reference in
 * the list. Update replaces the cache and writes the file. Reset returns to the defaults and
 * deletes the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Core.Plotting.Sorting.Collections;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.Data
{
    public class PriorityListFileSource : IPriorityListSource
    {
        public const string FileName = "prioritylist.xml";

        /// <summary>
        /// Template for the default order: marking, punching, drilling, notching, then cutting on
        /// mount points 0 and 1. CreateDefaultPriorityList builds new containers from these items
        /// instead of handing out this field.
        /// </summary>
        public static readonly PriorityListContainer DefaultPriorityList = new ToolReferencePriorityListContainer(new ToolReferencePriorityList(new ProcessListItem[]
        {
            new ToolReference(ProcessType.Mark, 0),
            new ToolReference(ProcessType.Punch, 0),
            new ToolReference(ProcessType.Drill, 0),
            new ToolReference(ProcessType.Notch, 0),
            new ToolReference(ProcessType.Cut, 0),
            new ToolReference(ProcessType.Cut, 1),
        }), SortingOptionsFileSource.DefaultSortingOptions);

        /// <summary>
        /// Cached list; null means the next GetPriorityList call loads it again.
        /// </summary>
        private PriorityListContainer _priorityList;
        private readonly string _appDataDir;
        /// <summary>
        /// Supplies the tools that ValidatePriorityList checks against; when it is null, validation
        /// accepts any list.
        /// </summary>
        private readonly IToolCollectionSource _toolCollection;

        public PriorityListFileSource(string appDataDir, IToolCollectionSource toolCollection)
        {
            _toolCollection = toolCollection;
            _appDataDir = appDataDir ?? Quaneren.Core.Constants.QuanerenPatternSmithDataPath;
            // An application-wide preferences change clears the cache, so the next GetPriorityList
            // call rereads the file.
            SettingsManager.PlotPriorityChanged += SettingsManager_OnPlotPriorityChanged;
        }

        private void SettingsManager_OnPlotPriorityChanged(object sender, EventArgs e)
        {
            _priorityList = null;
        }

        private string XmlFileName => Path.Combine(_appDataDir, FileName);

        public PriorityListContainer GetPriorityList()
        {
            if (_priorityList != null)
            {
                return _priorityList;
            }

            // Captured before loading, so a list built while no file exists is written at the end
            // of this call.
            bool existingFile = File.Exists(XmlFileName);
            if (existingFile)
            {
                try
                {
                    var priorityListWrapper = Operations.Read<PriorityListWrapper>(XmlFileName);
                    _priorityList = priorityListWrapper.PriorityList;
                    // Duplicates, as judged by the items' own equality, are dropped, and the
                    // cleaned list is written straight back.
                    var uniqueItems = _priorityList.Contents.Distinct().ToList();
                    if (uniqueItems.Count != _priorityList.Contents.Count)
                    {
                        _priorityList.Contents.Clear();
                        _priorityList.Contents.AddRange(uniqueItems);
                        Update(_priorityList);
                    }
                }
                catch (Exception)
                {
                    // If reading or cleaning the file fails, Reset replaces the cache with
                    // defaults and deletes the file.
                    Reset();
                }
            }

            if (_priorityList == null)
            {
                _priorityList = CreateDefaultPriorityList();
            }

            // Validation edits the list in place, and a false result means the list changed, so it
            // is saved. A list that was already valid is written only when no file existed at the
            // start of the call.
            if (!ValidatePriorityList(_priorityList))
            {
                Update(_priorityList);
            }
            else if (!existingFile)
            {
                Update(_priorityList);
            }

            return _priorityList;
        }

        /// <summary>
        /// Repairs the list in place and returns false if anything was removed or added. First it
        /// drops references with a nonzero index whose process type lacks multiple mount points.
        /// Then it appends a reference for each non-reference tool that is not yet covered.
        /// </summary>
        private bool ValidatePriorityList(PriorityListContainer priorityList)
        {
            if (priorityList == null || _toolCollection == null)
                return true;

            if (!(priorityList.Contents is ToolReferencePriorityList))
                return true;

            bool valid = true;

            // Built lazily, the first time an unconstrained multi-mount tool needs a reference.
            List<ToolReference> defaultListToolReferences = null;

            // Lookup copy of the list's references. Each new reference is added here as well, so a
            // second tool of the same type does not add another one.
            List<ToolReference> toolReferences = new List<ToolReference>(priorityList.Contents.OfType<ToolReference>());
            for (int i = toolReferences.Count - 1; i >= 0; i--)
            {
                if (toolReferences[i].Index != 0 && !toolReferences[i].ProcessType.SupportsMultiMountPoints())
                {
                    valid = false;
                    // Removal here affects the local lookup copy. The container's contents are
                    // cleaned after the loop, and the false result causes a save.
                    toolReferences.RemoveAt(i);
                }
            }

            if (!valid)
            {
                var keptItems = priorityList.Contents.Where(x => !(x is ToolReference r && r.Index != 0 && !r.ProcessType.SupportsMultiMountPoints())).ToList();
                priorityList.Contents.Clear();
                priorityList.Contents.AddRange(keptItems);
            }

            foreach (Tool tool in _toolCollection.GetToolCollection())
            {
                if (tool.ProcessType == ProcessType.Reference)
                    continue;

                bool multiMount = tool.ProcessType.SupportsMultiMountPoints();
                ToolReference toolReference;
                // A constrained multi-mount tool needs a reference for its exact mount point.
                // Example: the default right cutting tool is Steered2, so targetMP is 1, and the
                // existing (Cut, 1) reference covers it.
                if (multiMount && tool.ToolMountConstraint != ToolMountConstraint.Any)
                {
                    // A Steered1 constraint maps to mount point 0, and any other constraint maps to 1.
                    var targetMP = tool.ToolMountConstraint == ToolMountConstraint.Steered1 ? 0 : 1;
                    toolReference = toolReferences.FirstOrDefault(x => x.ProcessType == tool.ProcessType && x.Index == targetMP);
                    if (toolReference != null)
                        continue;

                    toolReference = new ToolReference(tool.ProcessType, targetMP);
                }
                else
                {
                    // An unconstrained or single-mount tool is covered by any reference of its
                    // process type, whatever its index.
                    if (toolReferences.FirstOrDefault(x => x.ProcessType == tool.ProcessType) != null)
                        continue;

                    if (!multiMount)
                    {
                        toolReference = new ToolReference(tool.ProcessType, 0);
                    }
                    else
                    {
                        defaultListToolReferences ??=
                            new List<ToolReference>(DefaultPriorityList.Contents.OfType<ToolReference>());

                        // Takes the default list's reference for this type, for example (Cut, 0),
                        // and uses index 0 when the default list has none.
                        toolReference =
                            defaultListToolReferences.FirstOrDefault(x => x.ProcessType == tool.ProcessType) ??
                            new ToolReference(tool.ProcessType, 0);
                    }
                }

                priorityList.Contents.Add(toolReference);
                toolReferences.Add(toolReference);
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Sets the cache before writing, so GetPriorityList returns the new list even if the write
        /// throws. Write errors are not caught here.
        /// </summary>
        public void Update(PriorityListContainer newPriorityList)
        {
            _priorityList = newPriorityList;

            if (!Directory.Exists(_appDataDir))
            {
                CommonFolderAccess.CreateAppDataFolder(_appDataDir);
            }

            var wrapper = new PriorityListWrapper { PriorityList = newPriorityList };
            Operations.Write(wrapper, XmlFileName);
        }

        public void Reset()
        {
            // The cache is set before the file is deleted, so the GetPriorityList call below
            // returns this list instead of reading the disk.
            _priorityList = CreateDefaultPriorityList();

            FileUtilities.DeleteFile(XmlFileName);
            // The default is a copy owned by this instance, so validation appends missing tools to
            // that copy only.
            ValidatePriorityList(GetPriorityList());
        }

        private static PriorityListContainer CreateDefaultPriorityList()
        {
            return new ToolReferencePriorityListContainer(new ToolReferencePriorityList(DefaultPriorityList.Contents.OfType<ProcessListItem>().ToArray()), SortingOptionsFileSource.DefaultSortingOptions);
        }

        [Obfuscation(Exclude = true)]
        [DataContract(Name = "PriorityListWrapper")]
        private class PriorityListWrapper
        {
            [DataMember]
            public PriorityListContainer PriorityList;
        }
    }
}
