#pragma warning disable 1591

namespace Quaneren.Presentation.Pattern.Tools.Replacing {
    /// <summary>
    /// ArcFilletToolPanelView
    /// </summary>
    public partial class ArcFilletToolPanelView : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Quaneren.Presentation.Pattern;component/tools/replacing/arcfillettoolpanelview." +
                    "xaml", System.UriKind.Relative);
            
            #line 1 "..\..\tools\Replacing\ArcFilletToolPanelView.xaml"
            global::System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            this._contentLoaded = true;
        }
    }
}

namespace Quaneren.Presentation.Pattern.Tools.Replacing {
    /// <summary>
    /// ArcFilletToolPanelView
    /// </summary>
    public partial class ArcFilletToolPanelView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 7 "..\..\tools\Replacing\ArcFilletToolPanelView.xaml"
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return global::System.Delegate.CreateDelegate(delegateType, this, handler);
        }
    }
}

#pragma warning restore 1591
