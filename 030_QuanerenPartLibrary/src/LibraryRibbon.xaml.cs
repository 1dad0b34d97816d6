/*
 * Ribbon control for the part library whose content comes from its markup, loaded by the
 * constructor.
 */
using ActiproSoftware.Windows.Controls.Ribbon;
using Quaneren.Presentation.Core;

namespace Quaneren.PartLibrary
{
    /// <summary>
    /// Interaction logic for LibraryRibbon.xaml
    /// </summary>
    public partial class LibraryRibbon : Ribbon
    {
        public LibraryRibbon()
        {
            InitializeComponent();
        }
    }
}
