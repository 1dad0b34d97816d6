using System.Windows.Controls;

namespace Quaneren.MaterialLibrary.Editor.Grouping
{
    /// <summary>
    /// Represents the view of a <see cref="MaterialGroupItem"/> in the <see cref="MaterialGroupingView"/> or in another instance of <see cref="MaterialGroupItemView"/>.
    /// </summary>
    public partial class MaterialGroupItemView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes an instance of the <see cref="MaterialGroupItemView"/> class.
        /// </summary>
        public MaterialGroupItemView()
        {
            // The data context is expected to be a MaterialGroupItem, since the markup binds to
            // Name and AddGroupCommand.
            InitializeComponent();
        }

        #endregion Constructors
    }
}
