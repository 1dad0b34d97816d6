/*
 * Gives a WPF element a rich tooltip described in the help tip data. The constructor finds the tip
 * in ToolTipHelper.Containers by the key's assembly full name and resource id, so
 * ToolTipHelper.Initialize must have run first or the tip is not found. On attach, the element
 * gets a lazily built UniformToolTip, and its initial delay follows the shared
 * ToolTipHelper.Default value. When the tip has a help URL name, hovering the element also sets
 * the current help URL.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.MarkupExtensions;

namespace Quaneren.Presentation.Core.Help
{
    public class ToolTipBehavior : Behavior<FrameworkElement>
    {
        private object _view;

        /// <summary>
        /// If the key has no assembly or that assembly has no registered container, ToolTip stays
        /// null; otherwise it holds the first tip whose Name equals the resource id, or null if
        /// none matches.
        /// </summary>
        public ToolTipBehavior(ComponentResourceKey key)
        {
            if (key.Assembly == null || !ToolTipHelper.Containers.ContainsKey(key.Assembly.FullName))
            {
                return;
            }

            ToolTip = ToolTipHelper.Containers[key.Assembly.FullName].Tips.FirstOrDefault(
                    t => t.Name.Equals(key.ResourceId));
        }

        #region Tooltip item property(s)

        public ToolTip ToolTip { get; }

        #endregion

        #region View convenience property

        /// <summary>
        /// Fills the view from the tip's resolved title and description texts, with the icon bound
        /// at 32 by 32.
        /// </summary>
        private UniformToolTip GetView()
        {
            if (ToolTip == null)
            {
                return null;
            }

            return new UniformToolTip
                {
                    DataContext = new BindImagePseudoContext(ToolTip.Icon, 32, 32),
                    Header = ToolTip.TitleValue,
                    Hotkey = ToolTip.Hotkeys,
                    Description = ToolTip.DescriptionValue,
                    IsShowingF1Help = ToolTip.IsShowingF1
                };
        }

        /// <summary>
        /// The view is built once and cached; while ToolTip is null, GetView returns null each time
        /// and nothing is cached.
        /// </summary>
        public object View => _view ?? (_view = GetView());

        #endregion

        #region Event handling

        private void ToolTipHelper_InitialShowDelayChanged(object sender, EventArgs e)
        {
            ToolTipService.SetInitialShowDelay(AssociatedObject, ToolTipHelper.Default.InitialShowDelay);
        }

        private void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
        {
            // Reachable only when ToolTip is non-null, because OnAttached subscribes this handler
            // only in that case.
            WebHelpManager.RemoveCurrentFeatureUrl(ToolTip.HelpUrl);
        }

        private void AssociatedObject_MouseEnter(object sender, MouseEventArgs e)
        {
            WebHelpManager.SetCurrentFeatureUrl(ToolTip.HelpUrl);
        }

        #endregion

        #region Update

        protected override void OnAttached()
        {
            base.OnAttached();
            // Null when no tip was found, which leaves the element without a tooltip.
            AssociatedObject.ToolTip = View;
            if (ToolTip != null && !string.IsNullOrWhiteSpace(ToolTip.HelpUrlName))
            {
                AssociatedObject.MouseEnter += AssociatedObject_MouseEnter;
                AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;
            }

            // The value 32767 is supposed to be infinity but it is not infinity.
            // The values must be: 0 <= InitialShowDelay and InitialShowDelay <= AutoPopDelay <= 60000
            ToolTipService.SetShowDuration(AssociatedObject, 60000);
            ToolTipService.SetInitialShowDelay(AssociatedObject, ToolTipHelper.Default.InitialShowDelay);

            // The shared helper is a long-lived singleton, so this subscription keeps the behavior
            // alive until OnDetaching removes it.
            ToolTipHelper.Default.InitialShowDelayChanged += ToolTipHelper_InitialShowDelayChanged;
        }

        protected override void OnDetaching()
        {
            ToolTipHelper.Default.InitialShowDelayChanged -= ToolTipHelper_InitialShowDelayChanged;
            // Repeats the OnAttached condition so that only handlers that were actually added are
            // removed.
            if (ToolTip != null && !string.IsNullOrWhiteSpace(ToolTip.HelpUrlName))
            {
                AssociatedObject.MouseEnter -= AssociatedObject_MouseEnter;
                AssociatedObject.MouseLeave -= AssociatedObject_MouseLeave;
            }
            base.OnDetaching();
        }

        #endregion
    }
}
