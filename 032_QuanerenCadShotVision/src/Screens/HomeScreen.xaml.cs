using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Interactivity;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.CadShotVision.Screens
{
    /// <summary>
    ///     Represents the view for the buttons on the home screen.
    /// </summary>
    public class HomeView : UserControl, System.Windows.Markup.IComponentConnector
    {
        private bool _contentLoaded;

        /// <summary>
        ///     Initializes a new instance of the HomeView class.
        /// </summary>
        public HomeView()
        {
            InitializeComponent();
        }

        /// <summary>
        ///     Initializes the user control.
        /// </summary>
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            var resourceLocater =
                new System.Uri("/CadShotVision;component/screens/homeview.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            _contentLoaded = true;
        }
    }
}
