/*
 * Confirmation window for pattern removal. It loads its content from its XAML resource on
 * construction and uses RemovePatternsConfirmationDialog as its data context.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.ProjectEditing.Patterns
{
    public class RemovePatternsConfirmationWindow : UniformWindow, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Once set, this flag makes later InitializeComponent calls return immediately.
        /// </summary>
        private bool _contentLoaded;

        public RemovePatternsConfirmationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the window's XAML content from its relative resource path, at most once per
        /// instance.
        /// </summary>
        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Generated code.")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
                return;
            this._contentLoaded = true;
            Application.LoadComponent((object) this, new System.Uri("/PatternSmith;component/projectediting/patterns/removepatternsconfirmationwindow.xaml", System.UriKind.Relative));
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            // No elements or events are wired here; the method only marks the content as loaded.
            this._contentLoaded = true;
        }
    }
}
