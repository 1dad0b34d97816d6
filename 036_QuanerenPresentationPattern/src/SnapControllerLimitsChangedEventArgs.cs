/*
 * Holds event data telling whether snap points are limited. Also defines an abstract base for snap
 * controller modes, whose flags and allowed modifier keys are set at construction and cannot
 * change.
 */
using System;
using JetBrains.Annotations;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Pattern;
using SharpDX;

namespace Quaneren.Presentation.Pattern
{
    public class SnapControllerLimitsChangedEventArgs : EventArgs
    {
        public SnapControllerLimitsChangedEventArgs(bool isSnapPointsLimited)
        {
            IsSnapPointsLimited = isSnapPointsLimited;
        }

        public bool IsSnapPointsLimited { get; }
    }
    public abstract class SnapControllerMode
    {
        /// <summary>
        /// By default, interactive points outside the show distance are hidden and Ctrl is the
        /// allowed modifier; derived modes pass other values to change these.
        /// </summary>
        protected SnapControllerMode(SnapControllerFlags flags = SnapControllerFlags.HideInteractivePointsOutsideShowDistance, ModifierFlags allowedModifierKeys = ModifierFlags.Ctrl)
        {
            Flags = flags;
            AllowedModifierKeys = allowedModifierKeys;
        }

        [PublicAPI]
        public SnapControllerFlags Flags { get; }

        [PublicAPI]
        public ModifierFlags AllowedModifierKeys { get; }
    }
}
