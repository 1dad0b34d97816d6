using System.Windows.Controls;

namespace Workflow.ProductCreate.Views
{
    /// <summary>
    /// The product being edited: its properties and tags, its materials with their patterns or
    /// nests, and the project files the patterns or nests are dragged from.
    /// </summary>
    public partial class ProductPropertiesView : UserControl
    {
        public ProductPropertiesView()
        {
            InitializeComponent();
        }
    }
}
