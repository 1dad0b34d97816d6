using System.Collections.Generic;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Entities;

namespace Quaneren.Presentation.Core.Data
{
    /// <summary>
    /// Settings for cutting printed material: marker detection, repeat layout and margins.
    /// </summary>
    public interface IPrintedGraphicsSettings
    {
        IPresentationSettingsSource SettingsSource { get; set; }

        /// <summary>
        /// Gets or sets the type of the material.
        /// </summary>
        /// <value>
        /// The type of the material.
        /// </value>
        MaterialType MaterialType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [show user nest warning].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show user nest warning]; otherwise, <c>false</c>.
        /// </value>
        bool ShowUserNestWarning { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [remove nest after plotting].
        /// </summary>
        /// <value>
        /// <c>true</c> if [remove nest after plotting]; otherwise, <c>false</c>.
        /// </value>
        bool RemoveNestAfterPlotting { get; set; }

        /// <summary>
        /// Gets or sets the percentage of the material that can be missed and still considered a success.
        /// </summary>
        /// <value>
        /// The allowed percentage missed.
        /// </value>
        int AllowedPercentageMissed { get; set; }

        /// <summary>
        /// Gets the maximum allowed percentage missed.
        /// </summary>
        /// <value>
        /// The maximum allowed percentage missed.
        /// </value>
        int MaxAllowedPercentageMissed { get; }

        /// <summary>
        /// Gets or sets the repeated print rows.
        /// </summary>
        /// <value>
        /// The repeated print rows.
        /// </value>
        int RepeatedPrintRows { get; set; }

        /// <summary>
        /// Gets or sets the horizontal separator locations.
        /// </summary>
        /// <value>
        /// The horizontal separator locations.
        /// </value>
        List<double> HorizontalSeparatorLocations { get; set; }

        /// <summary>
        /// Gets or sets the repeated print columns.
        /// </summary>
        /// <value>
        /// The repeated print columns.
        /// </value>
        int RepeatedPrintColumns { get; set; }

        /// <summary>
        /// Gets or sets the vertical separator locations.
        /// </summary>
        /// <value>
        /// The vertical separator locations.
        /// </value>
        List<double> VerticalSeparatorLocations { get; set; }

        /// <summary>
        /// Gets or sets the material rigidity.
        /// </summary>
        /// <value>
        /// The material rigidity.
        /// </value>
        int MaterialRigidity { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether [automatically set material width to table width].
        /// </summary>
        /// <value>
        /// <c>true</c> if [automatically set material width to table width]; otherwise, <c>false</c>.
        /// </value>
        bool AutomaticallySetMaterialWidthToTableWidth { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [show material width confirmation].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show material width confirmation]; otherwise, <c>false</c>.
        /// </value>
        bool ShowMaterialWidthConfirmation { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether [include margin].
        /// </summary>
        /// <value>
        /// <c>true</c> if [include margin]; otherwise, <c>false</c>.
        /// </value>
        bool IncludeMargin { get; set; }

        /// <summary>
        /// Gets or sets the run count.
        /// </summary>
        /// <value>
        /// The run count.
        /// </value>
        int RunCount { get; set; }

        /// <summary>
        /// Gets or sets the margin start point.
        /// </summary>
        /// <value>
        /// The margin start point.
        /// </value>
        Point MarginStartPoint { get; set; }

        /// <summary>
        /// Gets or sets the margin end point.
        /// </summary>
        /// <value>
        /// The margin end point.
        /// </value>
        Point MarginEndPoint { get; set; }
        
        /// <summary>
        /// When markers are added during automatic startup, should false positives be removed.
        /// </summary>
        /// <value>
        /// <c>true</c> if [remove false positives on start]; otherwise, <c>false</c>.
        /// </value>
        bool RemoveFalsePositivesOnStart { get; }

        /// <summary>
        /// When markers are added during automatic startup, should missing markers be added.
        /// </summary>
        /// <value>
        /// <c>true</c> if [add missing markers on start]; otherwise, <c>false</c>.
        /// </value>
        bool AddMissingMarkersOnStart { get; }

        /// <summary>
        /// Gets or sets the maximum tolerance percentage.
        /// </summary>
        /// <value>
        /// The maximum tolerance percentage.
        /// </value>
        int MaximumTolerancePercentage { get; set; }

        /// <summary>
        /// Indicates whether the checkbox to "Keep the material cutting window open while plotting" is checked.
        /// </summary>
        /// <value>
        /// <c>true</c> if [always show editor during automation]; otherwise, <c>false</c>.
        /// </value>
        bool AlwaysShowEditorDuringAutomation { get; set; }

        /// <summary>
        /// Indicates whether the first page of the Welcome dialog is displayed when opening a printed project.
        /// </summary>
        /// <value>
        /// <c>true</c> if [show welcome dialog]; otherwise, <c>false</c>.
        /// </value>
        bool ShowWelcomeDialog { get; set; }

        /// <summary>
        /// Places an oversized pattern from one image instead of in slices.
        /// </summary>
        bool PlaceLargeSinglePatternUsingSingleImage { get; }

        /// <summary>
        /// When set, PatternSliceLength replaces the computed slice length.
        /// </summary>
        bool OverridePatternSliceLength { get; }

        double PatternSliceLength { get; }
    }
}
