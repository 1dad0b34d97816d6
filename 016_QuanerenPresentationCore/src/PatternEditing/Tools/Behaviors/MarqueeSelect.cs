/*
 * Draws a rubber-band rectangle while the left button is dragged and selects the entities inside
 * it on release. Moves with the button held go to Resize, which stretches the marquee from
 * ClickedPoint to TrackedPosition and, on the first move, captures the mouse and shows the marquee
 * as an overlay. Left mouse-up goes to Select, or to SelectAdd with Shift, and acts only while an
 * overlay is showing, so a click without a drag selects nothing here. On release the overlay is
 * removed, the mouse is freed, and a rectangle goes to the host's plain or "Except" selection
 * method before the optional callback runs.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;

    using Quaneren.Presentation.Core.Inputs;
    using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
    using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
    using Quaneren.Presentation.Core.Overlays;
    using Quaneren.Presentation.Core.VisualModel;

    /// <summary>
    /// A marquee selector which selects and deselects pattern entities.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class MarqueeSelect : Behavior
    {
        #region Constructor(s)

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "host"),
         SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public MarqueeSelect(IToolHost host, VisualInstance visualInstance, HandleInstance handleInstance, Action onSelectedAction = null, Func<EntityVisual, Boolean> cannotSelectVisual = null)
            : base(host)
        {
            if (visualInstance == null)
            {
                throw new ArgumentNullException("visualInstance");
            }

            if (handleInstance == null)
            {
                throw new ArgumentNullException("handleInstance");
            }

            // The host is cast to FrameworkElement for the marquee, so a host of any other type
            // throws InvalidCastException here.
            this._marquee = new RectangularSelectionMarquee((FrameworkElement)host);
            this._visualInstance = visualInstance;
            this._handleInstance = handleInstance;
            this._onSelectedAction = onSelectedAction;
            this._cannotSelectVisual = cannotSelectVisual;
            // The marquee starts enabled; clearing IsEnabled makes the next move remove any
            // visible marquee.
            this.IsEnabled = true;
        }

        #endregion

        #region Utility

        private void Resize(ProfileData data)
        {
            // The drag is handed off when the marquee is disabled, when panning, or when the
            // visual or handle instance holds something. In those cases a visible marquee is torn
            // down and the mouse released once, and later moves return at once.
            if (!this.IsEnabled || this.Host.IsPanning || this._visualInstance.Visual != null || this._handleInstance.Handle != null)
            {
                if (!this._hasOverlay)
                {
                    return;
                }
                
                this.Host.RemoveOverlay(this._marquee.Path);
                this.Host.ReleaseMouseOnView();

                this._hasOverlay = false;

                return;
            }

            // The marquee is resized on every qualifying move, but mouse capture and the overlay
            // are added only the first time, as tracked by _hasOverlay.
            this._marquee.Resize(this.Host.ClickedPoint, this.Host.TrackedPosition);

            if (this._hasOverlay)
            {
                return;
            }

            this._hasOverlay = true;
            this.Host.CaptureMouseOnView();
            this.Host.AddOverlay(this._marquee.Path);
        }

        /// <summary>
        /// Normalises two corners into a rectangle with non-negative size: (30, 10) and (10, 40)
        /// give top-left (10, 10) and a size of 20 by 30.
        /// </summary>
        private static Rect MakeRect(Point point1, Point point2)
        {
            return new Rect(
                new Point(
                    point2.X < point1.X ? point2.X : point1.X,
                    point2.Y < point1.Y ? point2.Y : point1.Y),
                new Size(Math.Abs(point2.X - point1.X), Math.Abs(point2.Y - point1.Y)));
        }

        private void Select(ProfileData data, Action<Rect> action)
        {
            // No overlay means either no drag took place or Resize cancelled it, so the release is
            // ignored.
            if (!this._hasOverlay)
            {
                return;
            }

            this.Host.RemoveOverlay(this._marquee.Path);
            this.Host.ReleaseMouseOnView();
            this._hasOverlay = false;

            if (action != null)
            {
                // The rectangle spans from the press point to the release point.
                action(MakeRect(this.Host.ClickedPoint, this.Host.ReleasedPoint));
            }

            if (this._onSelectedAction != null)
            {
                this._onSelectedAction();
            }
        }

        private void SelectExcept(ProfileData data, Action<Rect, Func<EntityVisual, bool>> action)
        {
            if (!this._hasOverlay)
            {
                return;
            }

            this._hasOverlay = false;
            this.Host.RemoveOverlay(this._marquee.Path);
            this.Host.ReleaseMouseOnView();

            if (action != null)
            {
                // Here the rectangle ends at TrackedPosition, and the filter from the constructor
                // is passed along with it.
                action(MakeRect(this.Host.ClickedPoint, this.Host.TrackedPosition), this._cannotSelectVisual);
            }

            if (this._onSelectedAction != null)
            {
                this._onSelectedAction();
            }
        }

        // Selects entities within the marquee.
        private void Select(ProfileData data)
        {
            // Without a filter the plain host methods are used; with one, the Except variants
            // receive it.
            if (this._cannotSelectVisual == null)
            {
                this.Select(data, this.Host.Select);

                return;
            }

            SelectExcept(data, this.Host.SelectExcept);
        }

        // Adds entities within the marquee to the selection
        private void SelectAdd(ProfileData data)
        {
            if (this._cannotSelectVisual == null)
            {
                this.Select(data, this.Host.AddToSelection);
            }
            else
            {
                this.SelectExcept(data, this.Host.AddToSelectionExcept);
            }
        }

        #endregion

        #region Implementation of IInputController

        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return ResizeId;
                yield return ResizeAddId;
                yield return SelectId;
                yield return SelectAddId;
            }
        }

        public override Action<ProfileData> GetAction(string id)
        {
            // Both resize ids map to the same handler; only the profile that triggers them
            // differs.
            if (id == ResizeId)
            {
                return this.Resize;
            }

            if (id == ResizeAddId)
            {
                return this.Resize;
            }

            if (id == SelectId)
            {
                return this.Select;
            }

            if (id == SelectAddId)
            {
                return this.SelectAdd;
            }

            return null;
        }

        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == ResizeId)
            {
                yield return new MouseProfile(ResizeId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
            }

            if (id == ResizeAddId)
            {
                // The same move as ResizeId, but with either Shift key held.
                yield return new ModifierMouseProfile(ResizeAddId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new [] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
            }

            if (id == SelectId)
            {
                yield return new MouseProfile(SelectId, MouseEvent.MouseUp, MouseButton.Left);
            }

            if (id == SelectAddId)
            {
                yield return new ModifierMouseProfile(SelectAddId, MouseEvent.MouseUp, MouseButton.Left, new [] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
            }
        }

        #endregion

        #region Implementation of IProfileCollection

        public override IEnumerable<Profile> GetProfiles()
        {
            // Only the Resize and Select profiles are listed here; the ResizeAdd and SelectAdd
            // profiles are produced only when requested by id.
            foreach (Profile profile in this.GetProfiles(ResizeId))
            {
                yield return profile;
            }

            foreach (Profile profile in this.GetProfiles(SelectId))
            {
                yield return profile;
            }
        }

        #endregion

        #region Properties

        public Boolean IsEnabled { get; set; }

        #endregion

        #region Fields

        public static readonly String ResizeId = "Resize", ResizeAddId = "ResizeAdd", SelectId = "Select", SelectAddId = "SelectAdd";

        private readonly ISelectionMarquee _marquee;
        private readonly VisualInstance _visualInstance;
        private readonly HandleInstance _handleInstance;
        private readonly Action _onSelectedAction;
        private readonly Func<EntityVisual, Boolean> _cannotSelectVisual; 

        /// <summary>
        /// True while the marquee overlay is on screen and the mouse is captured. Resize, Select
        /// and SelectExcept share it so that each added overlay is removed exactly once.
        /// </summary>
        private Boolean _hasOverlay;

        #endregion
    }
}
