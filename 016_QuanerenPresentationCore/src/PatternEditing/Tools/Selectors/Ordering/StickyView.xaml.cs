/*
 * Defines a user control whose content comes from its XAML, and a small pair object that binds a
 * Sticky to its EntityVisual. A tool holds a StickyGroup and switches it on or off with one call,
 * so the sticky's active flag and the visual's pulsing opacity change together.
 */
using System;
using Quaneren.Presentation.Core.Themes;
using Quaneren.Presentation.Core.VisualModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using System.Windows.Media.Effects;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Selectors.Ordering
{
    /// <summary>
    /// Interaction logic for StickyView.xaml
    /// </summary>
    public partial class StickyView : UserControl
    {
        public StickyView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Represents a sticky and visual group to be manipulated by a tool.
    /// </summary>
    internal class StickyGroup
    {

        private readonly Sticky _sticky;
        private readonly EntityVisual _visual;

        public StickyGroup(Sticky sticky, EntityVisual visual)
        {
            // Both parts are checked here, so the other members can use the fields without null
            // checks.
            if (sticky == null || visual == null)
            {
                throw new NullReferenceException("A required dependency was null.");
            }

            _sticky = sticky;
            _visual = visual;
        }

        /// <summary>
        /// Passing the same flag to both parts keeps the sticky's state and its visual pulse in
        /// step.
        /// </summary>
        public void SetActive(bool active)
        {
            _sticky.IsActive = active;
            _visual.PulsateOpacity(active);
        }

        public Sticky Sticky
        {
            get
            {
                return _sticky;
            }
        }

        public EntityVisual Visual
        {
            get
            {
                return _visual;
            }
        }

    }
}
