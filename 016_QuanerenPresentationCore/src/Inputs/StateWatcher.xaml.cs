/*
 * Code-behind for a control that exposes a bindable Source sequence, such as a group's profiles.
 * Beyond loading its component, it has no logic of its own.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Inputs
{
    /// <summary>
    /// Interaction logic for StateWatcher.xaml
    ///   <controls:StateWatcher Source="{Binding Path=Inputs.AutoSaveGroup.Profiles}" />
    /// </summary>
    public partial class StateWatcher
    {
        /// <summary>
        /// Registered with a null default and no change callback, so setting Source runs no code in
        /// this class.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source",
            typeof(IEnumerable), typeof(StateWatcher), new PropertyMetadata(null));

        public StateWatcher()
        {
            InitializeComponent();
        }

        public IEnumerable Source
        {
            get => (IEnumerable) GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }
}
