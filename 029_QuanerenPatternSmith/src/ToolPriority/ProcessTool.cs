using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Plotting;

namespace Quaneren.PatternSmith.ToolPriority
{
    /// <summary>
    /// A ProxyTool class providing properties for the tool priority UI.
    /// </summary>
    public class ProcessTool : ObservableObject
    {
        private readonly ProcessGroup _mountType;
        private readonly Tool _coreTool;
        private readonly string _groupName;

        /// <summary>
        /// Wraps one core tool for display in its group.
        /// </summary>
        public ProcessTool(ProcessGroup mountType, Tool coreTool, string groupName)
        {
            _mountType = mountType;
            _coreTool = coreTool;
            _groupName = groupName;
        }

        #region Properties

        /// <summary>
        /// The ProcessType this Tool belongs to.
        /// </summary>
        public ProcessGroup MountType => _mountType;

        /// <summary>
        /// The tool.
        /// </summary>
        public Tool CoreTool => _coreTool;

        /// <summary>
        /// The name of the tool.
        /// </summary>
        public string NameWithMountPoint
        {
            get
            {
                // The mount point is appended only for multi-mount types with a real constraint.
                if (ProcessTypeUtilities.SupportsMultiMountPoints(CoreTool.ProcessType) && CoreTool.ToolMountConstraint != ToolMountConstraint.Any)
                    return $"{CoreTool.Name}  [{ToolMountConstraintUtilities.MountPointString(CoreTool.ToolMountConstraint)}]";

                return CoreTool.Name;
            }
        }

        /// <summary>
        /// The group name this tool belongs to.
        /// </summary>
        public string GroupName => _groupName;

        /// <summary>
        /// The remap visibility for this ProcessType.
        /// </summary>
        public Visibility RemapVisibility
        {
            get
            {
                if (!_coreTool.IsRemapped)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The tool number.
        /// </summary>
        public int Number => _mountType.Tools.IndexOf(this) + 1;

        #endregion

        #region Method

        /// <summary>
        /// A notification method to indicate the number property changed.
        /// </summary>
        public void RaiseNumberChanged()
        {
            RaisePropertyChanged(() => Number);
        }

        #endregion
    }
}
