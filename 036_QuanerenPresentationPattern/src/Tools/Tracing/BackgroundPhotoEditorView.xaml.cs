/*
 * Code-behind for the background photo editor view; it only loads the control's markup through
 * InitializeComponent.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Pattern.Tools.Tracing
{
    public partial class BackgroundPhotoEditorView : UserControl
    {
        public BackgroundPhotoEditorView()
        {
            InitializeComponent();
        }
    }
}
