using System.Windows.Controls;

namespace Workflow.ProductCreate.Views
{
    /// <summary>
    /// The products tab while no product is edited: the saved products, searchable and filtered by
    /// tag.
    /// </summary>
    public partial class ProductList : UserControl
    {
        public ProductList()
        {
            InitializeComponent();
        }
    }
}
