/*
 * Attaches a help control to a WPF element as its tooltip. The constructor builds the help control
 * from a type by reflection and assigns its hot keys, OnAttached installs the lazily built tooltip
 * and its timing, and the Loaded and Unloaded handlers add and remove a settings subscription so
 * the initial show delay follows the setting.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Help;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Quaneren.CadShotVision.Help.HelpSystem
{
    public class LinkHelpContentToElement : Behavior<FrameworkElement>
    {
        private object _toolTip;

        public LinkHelpContentToElement(Type contentType)
        {
            if (contentType == null)
            {
                throw new ArgumentNullException("contentType");
            }

            // A public parameterless constructor is required; GetConstructor returns null
            // otherwise.
            var constructor = contentType.GetConstructor(Type.EmptyTypes);
            if (constructor == null)
            {
                throw new NullReferenceException("Help content type needs a default constructor.");
            }

            // The constructor has already run before this check; a type not derived from
            // HelpContentControl gives null here.
            var helpContent = constructor.Invoke(null) as HelpContentControl;
            if (helpContent == null)
            {
                throw new NullReferenceException("Help content type must derive from HelpContentControl.");
            }

            helpContent.HotKey = HelpContentHotKeyManager.GetHotKeys(contentType);

            HelpContent = helpContent;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Reading ToolTip here builds and caches it on first attach.
            AssociatedObject.ToolTip = ToolTip;
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;
            ToolTipService.SetInitialShowDelay(AssociatedObject, Settings.Settings.Default.ToolTipInitialShowDelay);
            // 60000 ms keeps the tooltip open for up to one minute.
            ToolTipService.SetShowDuration(AssociatedObject, 60000);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
            Settings.Settings.Default.ToolTipInitialShowDelayChanged -= Settings_ToolTipInitialShowDelayChanged;
            base.OnDetaching();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing only while loaded, and removing the handler in Unloaded and OnDetaching,
            // lets the static settings object drop its reference to this behavior once the element
            // leaves the tree.
            Settings.Settings.Default.ToolTipInitialShowDelayChanged += Settings_ToolTipInitialShowDelayChanged;
        }

        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            Settings.Settings.Default.ToolTipInitialShowDelayChanged -= Settings_ToolTipInitialShowDelayChanged;
        }

        private void Settings_ToolTipInitialShowDelayChanged(object sender, EventArgs e)
        {
            ToolTipService.SetInitialShowDelay(AssociatedObject, Settings.Settings.Default.ToolTipInitialShowDelay);
        }
        public FrameworkElement Element { get { return AssociatedObject; } }
        public HelpContentControl HelpContent { get; }

        public object ToolTip
        {
            get
            {
                // If the factory returns null, the ?? tries again on the next read instead of
                // caching the null.
                return _toolTip ?? (_toolTip = HelpContentFactory.GetToolTip(HelpContent));
            }
        }
    }
}
