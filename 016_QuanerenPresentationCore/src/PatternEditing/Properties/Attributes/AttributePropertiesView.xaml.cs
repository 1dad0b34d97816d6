using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Attributes
{
    /// <summary>
    /// This user control shows the attributes shared by all entity types.
    /// </summary>
    public partial class AttributePropertiesView : UserControl
    {
        /// <summary>
        /// View for the attributes shared by all entity types; its data context is set by the
        /// caller.
        /// </summary>
        public AttributePropertiesView()
        {
            InitializeComponent();
        }
    }
}
