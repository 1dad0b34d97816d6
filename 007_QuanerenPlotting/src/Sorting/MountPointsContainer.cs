using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Plotting;
using Quaneren.Plotting.Plotters;

namespace Quaneren.Plotting.Sorting
{
    /// <summary>
    /// Tracks which mount points hold tools. InUse is the committed state; TempInUse is a scratch
    /// state used to try a whole set of tools before committing.
    /// </summary>
    public class MountPointsContainer
    {
        private class MountPointItem
        {
            public MountPointItem(MountPoint mountPoint)
            {
                MountPoint = mountPoint;
                InUse = false;
            }

            public MountPoint MountPoint { get; private set; }

            /// <summary>
            /// Shared by both states: the temporary state may overwrite it, and ClearTemp puts back
            /// the constraint the point was committed with.
            /// </summary>
            public ToolMountConstraint ToolConstraint { get; private set; }
            private ToolMountConstraint _inUseConstraint;

            // Contains a boolean indicating if the mount point is in use.
            public bool InUse { get; private set; }
            public bool SetInUse(ToolMountConstraint constraint = ToolMountConstraint.Any)
            {
                if (InUse) return false;
                ToolConstraint = _inUseConstraint = constraint;
                InUse = true;
                return true;
            }

            // Contains a boolean indicating if the mount point is temporarily in use.
            public bool TempInUse { get; private set; }
            public bool SetTempInUse(ToolMountConstraint constraint = ToolMountConstraint.Any)
            {
                if (TempInUse) return false;
                ToolConstraint = constraint;
                TempInUse = true;
                return true;
            }

            public void Clear(bool keepSteered = false)
            {
                // Steering mount points keep their state when keepSteered is set.
                if (keepSteered && MountPoint.MountPointType == MountPointType.Steering) return;
                InUse = false;
                TempInUse = false;
                ToolConstraint = ToolMountConstraint.Any;
            }

            public void ClearTemp()
            {
                TempInUse = false;
                ToolConstraint = InUse ? _inUseConstraint : ToolMountConstraint.Any;
            }

            public void SyncTemp()
            {
                TempInUse = InUse;
            }
        }

        /// <summary>
        /// Indexes into _mountPointItems of Steering mount points, in list order; the first is
        /// treated as the steered slot and the second as the steering slot.
        /// </summary>
        private readonly List<int> _steeredMountPoints;

        private readonly List<MountPointItem> _mountPointItems; 

        public MountPointsContainer(IEnumerable<MountPoint> mountPoints)
        {
            _steeredMountPoints = new List<int>();

            // Convert the given mount points to a "MountPointItem" list
            _mountPointItems = new List<MountPointItem>();

            foreach (var mountPoint in mountPoints)
            {
                _mountPointItems.Add(new MountPointItem(mountPoint));
                
                if(_mountPointItems[_mountPointItems.Count - 1].MountPoint.MountPointType == MountPointType.Steering)
                    _steeredMountPoints.Add(_mountPointItems.Count - 1);
            }
        }

        /// <summary>
        /// Marks all of the tools free
        /// </summary>
        /// <param name="keepSteered">Indicates if the tools holding steered tools should be kept in use or not</param>
        public void ClearMountPoints(bool keepSteered = false)
        {
            foreach (var mpItem in _mountPointItems)
            {
                mpItem.Clear(keepSteered);
            }
        }

        /// <summary>
        /// Checks if there is a mountPoint available
        /// </summary>
        /// <returns>True if there is a mountPoint available, False if all mountPoints are in use</returns>
        public bool HasAvailableMountPoints()
        {
            return AvailableMountPoints() > 0;
        }

        public bool MountTool(Tool tool)
        {
            int indexMpItemSelected = CanMountTool(tool);
            if (indexMpItemSelected < 0) return false;
            _mountPointItems[indexMpItemSelected].SetInUse(tool.ToolMountConstraint);
            return true;
        }
        /// <summary>
        /// Fails with a null dictionary when any tool can't be placed. If a mount point can't be
        /// found afterwards, it returns false with a partly filled dictionary that includes that
        /// tool mapped to null.
        /// </summary>
        public bool CreateMountPointDictionary(IEnumerable<Tool> tools,
            out Dictionary<Tool, MountPoint> mpDictionary)
        {
            // Initialize the mount point list
            ClearMountPoints();

            // Only a few tools could need to be mounted but this method is used to evaluate whether all
            // tools can be mounted so attempt to mount them all if possible
            var toolsList = tools as IList<Tool> ?? tools.ToList();
            foreach (var tool in toolsList)
            {
                int indexMpItemSelected = CanMountTool(tool, true);
                
                if(indexMpItemSelected < 0)
                {
                    mpDictionary = null;
                    return false;
                }

                _mountPointItems[indexMpItemSelected].SetTempInUse(tool.ToolMountConstraint);
            }

            // Prepare the dictionary of selected mount points
            mpDictionary = new Dictionary<Tool, MountPoint>();
            // This second pass commits the state and matches on type and constraint, so a tool
            // gets the first free point with the same constraint that the first pass set.
            foreach (var tool in toolsList)
            {
                var mpType = Plotters.MountPoint.GetMountPointType(tool.ProcessType);

                // Retrieve an available mount point and mount it in the tool
                // Only a specific tool is used to "steer" another tool so there isn't an option
                // to mount another tool in this tool.
                var mp = FindMountPoint(mpType, tool.ToolMountConstraint);
                mpDictionary.Add(tool, mp);
                if (mp == null)
                {
                    return false;
                }
            }
            return true;
        }

        private MountPoint FindMountPoint(MountPointType mountPointType, ToolMountConstraint constraint)
        {
            foreach (var mpItem in _mountPointItems)
            {
                if (mpItem.MountPoint.MountPointType == mountPointType && mpItem.ToolConstraint == constraint && !mpItem.InUse)
                {
                    mpItem.SetInUse(constraint);

                    return mpItem.MountPoint;
                }
            }

            return null;
        }

        public bool AreToolsMountable(IEnumerable<Tool> tools, out List<Tool> notMountable)
        {
            notMountable = new List<Tool>();
            var mountable = true;
            Tool markerTool = null;

            ClearMountPoints();
            // Tools are checked against a cleared state without being mounted, so each check sees
            // every point free; only two marking tools together make the set fail here.
            foreach (var tool in tools)
            {
                // If the tool type is Reference then it wont be mounted
                if (tool.ProcessType == ProcessType.Reference) continue;

                // Check if the tool can be mounted
                if (CanMountTool(tool) < 0)
                {
                    mountable = false;
                    notMountable.Add(tool);
                    continue;
                }

                // Check if there is more than one marker
                if (!ProcessTypeUtilities.IsMarkingProcess(tool.ProcessType))
                    continue;

                if (markerTool == null)
                    markerTool = tool;
                else
                {
                    mountable = false;

                    // Add the first marker tool to the list if needed
                    if (!notMountable.Contains(markerTool))
                    {
                        notMountable.Add(markerTool);
                    }

                    // Add the second marker tool to the list
                    notMountable.Add(tool);
                }
            }

            return mountable;
        }

        /// <summary>
        /// Marks the needed mount points as in use
        /// </summary>
        /// <param name="tools">List of tool needed to be mounted.</param>
        /// <returns>True if the method was able to mount all of the tools needed. False if the method is unable to mount them.</returns>
        public bool MountTools(IEnumerable<Tool> tools)
        {
            // Initialize the mount points list and store current state
            SyncMountPointsTemps();
            var toolsList = tools as IList<Tool> ?? tools.ToList();

            // Iterate through the tools to mount
            foreach (var tool in toolsList)
            {
                int indexMpItemSelected = CanMountTool(tool, true);

                if (indexMpItemSelected < 0)
                {
                    // When the tool can't be mounted undo temporary status changes
                    ClearMountPointsTemps();
                    return false;
                }

                _mountPointItems[indexMpItemSelected].SetTempInUse(tool.ToolMountConstraint);
            }
            // Only temporary marks are cleared; committed points get back the constraint they
            // were mounted with.
            ClearMountPointsTemps();

            // Mount the tools as all tools are able to be mounted
            foreach (var tool in toolsList)
            {
                // The search is repeated on the committed state; if the trial succeeded it is
                // assumed to succeed here too.
                int indexMpItemSelected = CanMountTool(tool, false);
                _mountPointItems[indexMpItemSelected].SetInUse(tool.ToolMountConstraint);
            }
            return true;
        }

        private void ClearMountPointsTemps()
        {
            foreach (var mpItem in _mountPointItems)
            {
                mpItem.ClearTemp();
            }
        }

        private void SyncMountPointsTemps()
        {
            foreach (var mpItem in _mountPointItems)
            {
                mpItem.SyncTemp();
            }
        }

        // Returns the index of a mount point able to hold the given tool, or -1 if none is available.
        // Steered and steering tools may swap the "in use" status of the steering mount points to make room.
        private int CanMountTool(Tool tool, bool useTemp = false)
        {
            var mountPointTypeNeeded = MountPoint.GetMountPointType(tool.ProcessType);
            var normalIndex = HasMountPointTypeAvailable(mountPointTypeNeeded, useTemp);

            // If the type of mount point we need isn't steered nor in use, we don't need to do anything else
            if (mountPointTypeNeeded != MountPointType.Steering || normalIndex < 0)
                return normalIndex;

            // Handle the tool's mount constraint
            switch (tool.ToolMountConstraint)
            {
                case ToolMountConstraint.Steered1:
                    // If there is no available steered tool, we can swap the "in use" status of the normal tool
                    // with a surface mounted tool
                    if (_steeredMountPoints.Count >= 1) //We have at least one steered MP
                    {
                        MountPointItem mpItem0 = _mountPointItems[_steeredMountPoints[0]];

                        if (useTemp)
                        {

                            if (!mpItem0.TempInUse)
                            {
                                return _steeredMountPoints[0];
                            }

                            // The first steered point holds a plain tool, so that tool moves to
                            // the second point to free the first for the steered tool.
                            if (_steeredMountPoints.Count >= 2 && mpItem0.ToolConstraint == ToolMountConstraint.Any) //We have a second steered MP, it isn't in use and there is a normal tool in the first steered MP
                            {
                                MountPointItem mpItem1 = _mountPointItems[_steeredMountPoints[1]];

                                if (!mpItem1.TempInUse)
                                {
                                    mpItem1.SetTempInUse(mpItem0.ToolConstraint);
                                    mpItem0.ClearTemp();
                                    return _steeredMountPoints[0];
                                }
                            }
                        }
                        else
                        {
                            if (!mpItem0.InUse)
                            {
                                return _steeredMountPoints[0];
                            }

                            if (_steeredMountPoints.Count >= 2 && mpItem0.ToolConstraint == ToolMountConstraint.Any) //We have a second steered MP, it isn't in use and there is a normal tool in the first steered MP
                            {
                                MountPointItem mpItem1 = _mountPointItems[_steeredMountPoints[1]];

                                if (!mpItem1.InUse)
                                {
                                    mpItem1.SetInUse(mpItem0.ToolConstraint);
                                    // Clear also resets the temporary flag of the freed point.
                                    mpItem0.Clear();
                                    return _steeredMountPoints[0];
                                }
                            }
                        }
                    }
                    break;

                case ToolMountConstraint.Steered2:
                    // If there isn't an available steeringTool and a steered tool is using a normal tool
                    // we can swap the "inUse" state of the normal and the steered tools mount points
                    if (_steeredMountPoints.Count >= 2)
                    {
                        MountPointItem mpItem1 = _mountPointItems[_steeredMountPoints[1]];

                        if (useTemp)
                        {
                            if (!mpItem1.TempInUse) //Steering tool isn't in use
                            {
                                return _steeredMountPoints[1];
                            }

                            // This mirrors the steered case: the plain tool in the steering slot
                            // moves to the first point.
                            if (mpItem1.ToolConstraint == ToolMountConstraint.Any)
                            {
                                MountPointItem mpItem0 = _mountPointItems[_steeredMountPoints[0]];

                                if (!mpItem0.TempInUse)
                                {
                                    mpItem0.SetTempInUse(mpItem1.ToolConstraint);
                                    mpItem1.ClearTemp();
                                    return _steeredMountPoints[1];
                                }
                            }
                        }
                        else
                        {
                            if (!mpItem1.InUse) //Steering tool isn't in use
                            {
                                return _steeredMountPoints[1];
                            }

                            if (mpItem1.ToolConstraint == ToolMountConstraint.Any)
                            {
                                MountPointItem mpItem0 = _mountPointItems[_steeredMountPoints[0]];

                                if (!mpItem0.InUse)
                                {
                                    mpItem0.SetInUse(mpItem1.ToolConstraint);
                                    mpItem1.Clear();
                                    return _steeredMountPoints[1];
                                }
                            }

                        }
                        break;
                    }
                    // With fewer than two steering points a steering tool falls back to the first
                    // free steering point.
                    return normalIndex;

                default:
                    return normalIndex;
            }

            // None of the previous swaps was feasible
            return -1;
        }
        private int AvailableMountPoints()
        {
            // Counts only committed use; temporary marks are ignored.
            return _mountPointItems.Count(mpItem => !mpItem.InUse);
        }

        /// <summary>
        /// Returns the index of the first free mount point of the type, in the chosen state, or -1.
        /// </summary>
        private int HasMountPointTypeAvailable(MountPointType mpType, bool useTemp = false)
        {
            int indexItem = 0;

            foreach (MountPointItem mpItem in _mountPointItems)
            {
                if (mpItem.MountPoint.MountPointType == mpType)
                {
                    if (useTemp)
                    {
                        if (!mpItem.TempInUse) return indexItem;
                    }
                    else
                    {
                        if (!mpItem.InUse) return indexItem;
                    }
                }

                ++indexItem;
            }

            // The selected mount point is already in use
            return -1;
        }

    }
}
