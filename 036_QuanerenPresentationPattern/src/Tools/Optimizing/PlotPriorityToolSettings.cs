/*
 * Holds the plot-priority tool's persisted settings: a tool mode and a flag for showing element
 * direction. Each setting has a static AtomicElement that names its backing field, default and
 * version-1 XML reader and builder. The ToolMode setter also raises change notices for three
 * boolean views of the mode, which act like radio buttons. Setting one to true switches the mode,
 * while false is ignored except in direction mode. Entering direction mode turns direction display
 * on.
 */
using System;
using GalaSoft.MvvmLight;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;

namespace Quaneren.Presentation.Pattern.Tools.Optimizing
{
    public class PlotPriorityToolSettings : EditingToolSettings
    {
        #region Atomic Elements

        public static readonly PlotPriorityToolMode                ToolModeDefault = PlotPriorityToolMode.AssignPriorityBySelection;
        /// <summary>
        /// Named after the backing field, defaulting to AssignPriorityBySelection, and read as an
        /// enum under version 1.
        /// </summary>
        public static readonly AtomicElement<PlotPriorityToolMode> ToolModeElement =
            new AtomicElement<PlotPriorityToolMode>(nameof(_toolMode), ToolModeDefault,
                                          new AtomicVersion<PlotPriorityToolMode>(1, PlotPriorityToolSettingsXml.Constants.V0001.ToolMode,
                                                                        AtomicReader.ReadAsEnum<PlotPriorityToolMode>,
                                                                        AtomicBuilder.BuildAsIs<PlotPriorityToolMode>));

        public static readonly bool                IsShowingElementDirectionDefault = true;
        /// <summary>
        /// Version-1 boolean element for the direction flag, defaulting to true.
        /// </summary>
        public static readonly AtomicElement<bool> IsShowingElementDirectionElement =
            new AtomicElement<bool>(nameof(_isShowingElementDirection), IsShowingElementDirectionDefault,
                                          new AtomicVersion<bool>(1, PlotPriorityToolSettingsXml.Constants.V0001.IsShowingElementDirection,
                                                                        AtomicReader.ReadAsBoolean,
                                                                        AtomicBuilder.BuildAsIs<bool>));

        #endregion

        /// <summary>
        /// Starts at the same defaults the atomic elements declare.
        /// </summary>
        private PlotPriorityToolMode _toolMode = ToolModeDefault;

        private bool _isShowingElementDirection = IsShowingElementDirectionDefault;

        public PlotPriorityToolSettings() : base()
        {
        }
        

        #region Overrides of EditingToolSettings

        public override Type ToolType => typeof(PlotPriorityTool);

        #endregion


        public PlotPriorityToolMode ToolMode
        {
            get => this._toolMode;
            set
            {
                // The three boolean views are notified on every assignment, even when Set finds
                // the value unchanged.
                this.Set(() => this.ToolMode, ref this._toolMode, value);
                this.RaisePropertyChanged(() => this.IsAssigningPrioritiesBySelection);
                this.RaisePropertyChanged(() => this.IsAssigningPrioritiesByClicking);
                this.RaisePropertyChanged(() => this.IsChangingElementDirection);
                // Direction mode forces direction display on; turning the display off later is
                // still allowed while in this mode.
                if (this._toolMode == PlotPriorityToolMode.ChangingElementDirection)
                {
                    this.IsShowingElementDirection = true;
                }
            }
        }

        public bool IsAssigningPrioritiesBySelection
        {
            get => this._toolMode == PlotPriorityToolMode.AssignPriorityBySelection;

            set
            {
                // A false value is ignored, so unchecking this option never leaves the settings
                // without a mode.
                if (value && this._toolMode != PlotPriorityToolMode.AssignPriorityBySelection)
                {
                    this.ToolMode = PlotPriorityToolMode.AssignPriorityBySelection;
                    this.RaisePropertyChanged(() => this.IsAssigningPrioritiesBySelection);
                }
            }
        }

        public bool IsAssigningPrioritiesByClicking
        {
            get => this._toolMode == PlotPriorityToolMode.AssignPriorityByClicking;

            set
            {
                if (value && this._toolMode != PlotPriorityToolMode.AssignPriorityByClicking)
                {
                    this.ToolMode = PlotPriorityToolMode.AssignPriorityByClicking;
                    this.RaisePropertyChanged(() => this.IsAssigningPrioritiesByClicking);
                }
            }
        }

        public bool IsChangingElementDirection
        {
            get => this._toolMode == PlotPriorityToolMode.ChangingElementDirection;

            set
            {
                // Unchecking direction mode falls back to selection mode. Setting true switches
                // to direction mode; setting false while in another mode is ignored.
                if (!value && this._toolMode == PlotPriorityToolMode.ChangingElementDirection)
                {
                    // Goes through the selection setter, which in turn sets ToolMode and raises
                    // its notices.
                    this.IsAssigningPrioritiesBySelection = true;
                }
                else if (value)
                {
                    this.ToolMode = PlotPriorityToolMode.ChangingElementDirection;
                    this.RaisePropertyChanged(() => this.IsChangingElementDirection);
                }
            }
        }

        public bool IsShowingElementDirection
        {
            get => this._isShowingElementDirection;

            // Independent of the mode, apart from the forced true when direction mode is entered.
            set => this.Set(() => this.IsShowingElementDirection, ref this._isShowingElementDirection, value);
        }
    }
}
