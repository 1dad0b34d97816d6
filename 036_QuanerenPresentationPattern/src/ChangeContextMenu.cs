/*
 * Acts as a trigger action that looks up a ContextMenu resource named by ResourceName from the
 * attached UserControl. It binds the menu to the panel content of the editor in the control's
 * DataContext and passes it to that editor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Pattern.Tools;

namespace Quaneren.Presentation.Pattern
{
    public class ChangeContextMenu : TriggerAction<UserControl>
    {
        #region Dependency properties
        public static readonly DependencyProperty ResourceNameProperty = DependencyProperty.Register(nameof(ResourceName), typeof(string), typeof(ChangeContextMenu), new PropertyMetadata(null));
        #endregion

        #region Methods
        protected override void Invoke(object parameter)
        {
            // The DataContext must implement both IEditor and IPatternEditor, or these casts throw
            // InvalidCastException.
            IEditor editor = (IEditor)AssociatedObject.DataContext;
            ContextMenu contextMenu = AssociatedObject.TryFindResource(ResourceName) as ContextMenu;
            
            // A missing resource, or one that is not a ContextMenu, yields null, and that null is
            // still passed to SetContextMenu.
            if(!(contextMenu is null))
                contextMenu.DataContext = ((IPatternEditor)editor).PanelContent;

            ((IPatternEditor)editor).SetContextMenu(contextMenu);
        }
        #endregion

        #region Properties
        public string ResourceName
        {
            get { return (string)GetValue(ResourceNameProperty); }
            set { SetValue(ResourceNameProperty, value); }
        }
        #endregion
    }
}
