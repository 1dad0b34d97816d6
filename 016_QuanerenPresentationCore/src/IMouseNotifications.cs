/*
 * Lets an object receive mouse enter, leave and double-click notifications, with a settable switch
 * to enable them.
 */
using System.Windows;
using System.Windows.Input;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core
{
    public interface IMouseNotifications
    {
        bool EnableMouseEvents { get; set; }
        void OnMouseEnter(MouseEventArgs e);
        void OnMouseLeave(MouseEventArgs e);
        void OnDoubleClick(MouseButtonEventArgs e);
    }
}
