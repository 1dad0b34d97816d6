using System.CodeDom.Compiler;
using System.Windows;

namespace Quaneren.PatternSmith.Help
{
	/// <summary>
	/// Provides strongly typed resource keys.
	/// </summary>
	[GeneratedCode("Quaneren Developer Lab", "1.0")]
	public static class Tips
	{
		/// <summary>
		/// The <see cref="CircleToPoint_Tip">Circle To Point</see> tip.
		/// </summary>
		private static ComponentResourceKey _circleToPoint;

		/// <summary>
		/// The <see cref="CombineEntities_Tip">Combine Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _combineEntities;

		/// <summary>
		/// The <see cref="DuplicateEntities_Tip">Duplicate Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _duplicateEntities;

		/// <summary>
		/// The <see cref="FlipEntities_Tip">Flip Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _flipEntities;

		/// <summary>
		/// The <see cref="MergeEntities_Tip">Merge Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _mergeEntities;

		/// <summary>
		/// The <see cref="MoveEntities_Tip">Move Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _moveEntities;

		/// <summary>
		/// The <see cref="ReverseEntities_Tip">Reverse Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _reverseEntities;

		/// <summary>
		/// The <see cref="RotateEntities_Tip">Rotate Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _rotateEntities;

		/// <summary>
		/// The <see cref="ScaleEntities_Tip">Scale Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _scaleEntities;

		/// <summary>
		/// The <see cref="ThinEntities_Tip">Thin Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _thinEntities;

		/// <summary>
		/// The <see cref="Anchors_Tip">Anchors</see> tip.
		/// </summary>
		private static ComponentResourceKey _anchors;

		/// <summary>
		/// The <see cref="Conics_Tip">Conics</see> tip.
		/// </summary>
		private static ComponentResourceKey _conics;

		/// <summary>
		/// The <see cref="Curves_Tip">Curves</see> tip.
		/// </summary>
		private static ComponentResourceKey _curves;

		/// <summary>
		/// The <see cref="Lines_Tip">Lines</see> tip.
		/// </summary>
		private static ComponentResourceKey _lines;

		/// <summary>
		/// The <see cref="Notches_Tip">Notches</see> tip.
		/// </summary>
		private static ComponentResourceKey _notches;

		/// <summary>
		/// The <see cref="Points_Tip">Points</see> tip.
		/// </summary>
		private static ComponentResourceKey _points;

		/// <summary>
		/// The <see cref="Polygons_Tip">Polygons</see> tip.
		/// </summary>
		private static ComponentResourceKey _polygons;

		/// <summary>
		/// The <see cref="Texts_Tip">Texts</see> tip.
		/// </summary>
		private static ComponentResourceKey _texts;

		/// <summary>
		/// The <see cref="OptimizationConfiguration_Tip">Optimization Configuration</see> tip.
		/// </summary>
		private static ComponentResourceKey _optimizationConfiguration;

		/// <summary>
		/// The <see cref="OptimizeCutting_Tip">Optimize Cutting</see> tip.
		/// </summary>
		private static ComponentResourceKey _optimizeCutting;

		/// <summary>
		/// The <see cref="PlotSetup_Tip">Plot Setup</see> tip.
		/// </summary>
		private static ComponentResourceKey _plotSetup;

		/// <summary>
		/// The <see cref="StartElement_Tip">Start Element</see> tip.
		/// </summary>
		private static ComponentResourceKey _startElement;

		/// <summary>
		/// The <see cref="AlignEntities_Tip">Align Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _alignEntities;

		/// <summary>
		/// The <see cref="BreakEntities_Tip">Break Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _breakEntities;

		/// <summary>
		/// The <see cref="ExtendEntities_Tip">Extend Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _extendEntities;

		/// <summary>
		/// The <see cref="AdjustEntityLength_Tip">Adjust Entity Length</see> tip.
		/// </summary>
		private static ComponentResourceKey _adjustEntityLength;

		/// <summary>
		/// The <see cref="MirrorEntities_Tip">Mirror Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _mirrorEntities;

		/// <summary>
		/// The <see cref="Origin_Tip">Origin</see> tip.
		/// </summary>
		private static ComponentResourceKey _origin;

		/// <summary>
		/// The <see cref="AddRemovePoints_Tip">Add Remove Points</see> tip.
		/// </summary>
		private static ComponentResourceKey _addRemovePoints;

		/// <summary>
		/// The <see cref="GridDensity_Tip">Grid Density</see> tip.
		/// </summary>
		private static ComponentResourceKey _gridDensity;

		/// <summary>
		/// The <see cref="GridColorPresets_Tip">Grid Color Presets</see> tip.
		/// </summary>
		private static ComponentResourceKey _gridColorPresets;

		/// <summary>
		/// The <see cref="GridSpacing_Tip">Grid Spacing</see> tip.
		/// </summary>
		private static ComponentResourceKey _gridSpacing;

		/// <summary>
		/// The <see cref="ToggleGrid_Tip">Toggle Grid</see> tip.
		/// </summary>
		private static ComponentResourceKey _toggleGrid;

		/// <summary>
		/// The <see cref="ToggleGridLabels_Tip">Toggle Grid Labels</see> tip.
		/// </summary>
		private static ComponentResourceKey _toggleGridLabels;

		/// <summary>
		/// The <see cref="ToggleGridSnapping_Tip">Toggle Grid Snapping</see> tip.
		/// </summary>
		private static ComponentResourceKey _toggleGridSnapping;

		/// <summary>
		/// The <see cref="Canvas_EraseGuides_Tip">Erase Guides</see> tip.
		/// </summary>
		private static ComponentResourceKey _eraseGuides;

		/// <summary>
		/// The <see cref="Global_CancelPatternChanges_Tip">Cancel Pattern Changes</see> tip.
		/// </summary>
		private static ComponentResourceKey _cancelPatternChanges;

		/// <summary>
		/// The <see cref="Global_SavePatternChanges_Tip">Save Pattern Changes</see> tip.
		/// </summary>
		private static ComponentResourceKey _savePatternChanges;

		/// <summary>
		/// The <see cref="BoxPerimeter_Tip">Box Perimeter</see> tip.
		/// </summary>
		private static ComponentResourceKey _boxPerimeter;

		/// <summary>
		/// The <see cref="ElementsPerimeter_Tip">Elements Perimeter</see> tip.
		/// </summary>
		private static ComponentResourceKey _elementsPerimeter;

		/// <summary>
		/// The <see cref="NoMarkPerimeter_Tip">No-Mark Perimeter</see> tip.
		/// </summary>
		private static ComponentResourceKey _noMarkPerimeter;

		/// <summary>
		/// The <see cref="NoReferencePerimeter_Tip">No-Reference Perimeter</see> tip.
		/// </summary>
		private static ComponentResourceKey _noReferencePerimeter;

		/// <summary>
		/// The <see cref="ArcFit_Tip">Arc Fit</see> tip.
		/// </summary>
		private static ComponentResourceKey _arcFit;

		/// <summary>
		/// The <see cref="ArcOffset_Tip">Arc Offset</see> tip.
		/// </summary>
		private static ComponentResourceKey _arcOffset;

		/// <summary>
		/// The <see cref="ConvertToBezier_Tip">Convert To Bezier</see> tip.
		/// </summary>
		private static ComponentResourceKey _convertToBezier;

		/// <summary>
		/// The <see cref="BezierFit_Tip">Bezier Fit</see> tip.
		/// </summary>
		private static ComponentResourceKey _bezierFit;

		/// <summary>
		/// The <see cref="ArcBezierFillet_Tip">Arc Bezier Fillet</see> tip.
		/// </summary>
		private static ComponentResourceKey _arcBezierFillet;

		/// <summary>
		/// The <see cref="ConvertToSpline_Tip">Convert To Spline</see> tip.
		/// </summary>
		private static ComponentResourceKey _convertToSpline;

		/// <summary>
		/// The <see cref="ClearAlignment_Tip">Clear Alignment</see> tip.
		/// </summary>
		private static ComponentResourceKey _clearAlignment;

		/// <summary>
		/// The <see cref="ClearEntityAsFiducial_Tip">Clear Entity As Fiducial</see> tip.
		/// </summary>
		private static ComponentResourceKey _clearEntityAsFiducial;

		/// <summary>
		/// The <see cref="GroupEntities_Tip">Group Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _groupEntities;

		/// <summary>
		/// The <see cref="Measure_Tip">Measure</see> tip.
		/// </summary>
		private static ComponentResourceKey _measure;

		/// <summary>
		/// The <see cref="OpenCloseGeometry_Tip">Open / Close Geometry</see> tip.
		/// </summary>
		private static ComponentResourceKey _openCloseGeometry;

		/// <summary>
		/// The <see cref="Selector_Tip">Selector</see> tip.
		/// </summary>
		private static ComponentResourceKey _selector;

		/// <summary>
		/// The <see cref="SetEntityAsFiducial_Tip">Set Entity As Fiducial</see> tip.
		/// </summary>
		private static ComponentResourceKey _setEntityAsFiducial;

		/// <summary>
		/// The <see cref="SetEntityAsMasterFiducial_Tip">Set Entity As Master Fiducial</see> tip.
		/// </summary>
		private static ComponentResourceKey _setEntityAsMasterFiducial;

		/// <summary>
		/// The <see cref="SetPrimaryAlignment_Tip">Set Primary Alignment</see> tip.
		/// </summary>
		private static ComponentResourceKey _setPrimaryAlignment;

		/// <summary>
		/// The <see cref="SetSecondaryAlignment_Tip">Set Secondary Alignment</see> tip.
		/// </summary>
		private static ComponentResourceKey _setSecondaryAlignment;

		/// <summary>
		/// The <see cref="SmoothRoughGeometry_Tip">Smooth Rough Geometry</see> tip.
		/// </summary>
		private static ComponentResourceKey _smoothRoughGeometry;

		/// <summary>
		/// The <see cref="ClearOriginals_Tip">Clear Originals</see> tip.
		/// </summary>
		private static ComponentResourceKey _clearOriginals;

		/// <summary>
		/// The <see cref="DeselectAllEntities_Tip">Deselect All Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _deselectAllEntities;

		/// <summary>
		/// The <see cref="InvertSelection_Tip">Invert Selection</see> tip.
		/// </summary>
		private static ComponentResourceKey _invertSelection;

		/// <summary>
		/// The <see cref="SelectAllEntities_Tip">Select All Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _selectAllEntities;

		/// <summary>
		/// The <see cref="ZoomAllEntities_Tip">Zoom-to-all Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _zoomAllEntities;

		/// <summary>
		/// The <see cref="ZoomBackgroundImage_Tip">Zoom-to-fit Background Image</see> tip.
		/// </summary>
		private static ComponentResourceKey _zoomBackgroundImage;

		/// <summary>
		/// The <see cref="ZoomSelectedEntities_Tip">Zoom-to-fit Selected Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _zoomSelectedEntities;

		/// <summary>
		/// The <see cref="Forge_Tip">Forge</see> tip.
		/// </summary>
		private static ComponentResourceKey _forge;

		/// <summary>
		/// The <see cref="NestFab_Tip">NestFab</see> tip.
		/// </summary>
		private static ComponentResourceKey _nestFab;

		/// <summary>
		/// The <see cref="Scapos_Tip">Scapos</see> tip.
		/// </summary>
		private static ComponentResourceKey _scapos;

		/// <summary>
		/// The <see cref="Copy_Array_Tip">Copy Array</see> tip.
		/// </summary>
		private static ComponentResourceKey _copyArray;

		/// <summary>
		/// The <see cref="MirrorCopy_Tip">Mirror Copy</see> tip.
		/// </summary>
		private static ComponentResourceKey _mirrorCopy;

		/// <summary>
		/// The <see cref="CurrentMaterial_Tip">Current Material</see> tip.
		/// </summary>
		private static ComponentResourceKey _currentMaterial;

		/// <summary>
		/// The <see cref="CurrentTable_Tip">Current Table</see> tip.
		/// </summary>
		private static ComponentResourceKey _currentTable;

		/// <summary>
		/// The <see cref="CurrentTableName_Tip">Current Table</see> tip.
		/// </summary>
		private static ComponentResourceKey _currentTableName;

		/// <summary>
		/// The <see cref="MaterialLibrary_Tip">Material Library</see> tip.
		/// </summary>
		private static ComponentResourceKey _materialLibrary;

		/// <summary>
		/// The <see cref="MaterialWidth_Tip">Material Width</see> tip.
		/// </summary>
		private static ComponentResourceKey _materialWidth;

		/// <summary>
		/// The <see cref="NextTable_Tip">Next Table</see> tip.
		/// </summary>
		private static ComponentResourceKey _nextTable;

		/// <summary>
		/// The <see cref="PreviousTable_Tip">Previous Table</see> tip.
		/// </summary>
		private static ComponentResourceKey _previousTable;

		/// <summary>
		/// The <see cref="AdaptNestLength_Tip">Adapt Nest Length</see> tip.
		/// </summary>
		private static ComponentResourceKey _adaptNestLength;

		/// <summary>
		/// The <see cref="AdaptWhenPlotterChanges_Tip">Adapt When Plotter Changes</see> tip.
		/// </summary>
		private static ComponentResourceKey _adaptWhenPlotterChanges;

		/// <summary>
		/// The <see cref="EdgeSpacing_Tip">Edge Spacing</see> tip.
		/// </summary>
		private static ComponentResourceKey _edgeSpacing;

		/// <summary>
		/// The <see cref="FreeZoom_Tip">Free Zoom</see> tip.
		/// </summary>
		private static ComponentResourceKey _freeZoom;

		/// <summary>
		/// The <see cref="CopySpacing_Tip">Copy Spacing</see> tip.
		/// </summary>
		private static ComponentResourceKey _copySpacing;

		/// <summary>
		/// The <see cref="MoveFreely_Tip">Move Freely</see> tip.
		/// </summary>
		private static ComponentResourceKey _moveFreely;

		/// <summary>
		/// The <see cref="Nestle_Tip">Nestle</see> tip.
		/// </summary>
		private static ComponentResourceKey _nestle;

		/// <summary>
		/// The <see cref="AutoFit_Tip">Auto Fit</see> tip.
		/// </summary>
		private static ComponentResourceKey _autoFit;

		/// <summary>
		/// The <see cref="SnapHorizontal_Tip">Snap Horizontally</see> tip.
		/// </summary>
		private static ComponentResourceKey _snapHorizontal;

		/// <summary>
		/// The <see cref="SnapVertical_Tip">Snap Vertically</see> tip.
		/// </summary>
		private static ComponentResourceKey _snapVertical;

		/// <summary>
		/// The <see cref="ShowOutOfBounds_Tip">Show Out Of Bounds</see> tip.
		/// </summary>
		private static ComponentResourceKey _showOutOfBounds;

		/// <summary>
		/// The <see cref="ShowOverlaps_Tip">Show Overlaps</see> tip.
		/// </summary>
		private static ComponentResourceKey _showOverlaps;

		/// <summary>
		/// The <see cref="StopChecking_Tip">Stop Checking</see> tip.
		/// </summary>
		private static ComponentResourceKey _stopChecking;

		/// <summary>
		/// Pattern array tip.
		/// </summary>
		private static ComponentResourceKey _patternArray;

		/// <summary>
		/// Mirror pattern tip.
		/// </summary>
		private static ComponentResourceKey _mirrorPattern;

		/// <summary>
		/// Create pattern tip.
		/// </summary>
		private static ComponentResourceKey _launchPatternEditor;

		/// <summary>
		/// The <see cref="CombineSelected_Tip">Combine Selected</see> tip.
		/// </summary>
		private static ComponentResourceKey _combineSelected;

		/// <summary>
		/// The <see cref="CreateBoxPattern_Tip">Create Box Pattern</see> tip.
		/// </summary>
		private static ComponentResourceKey _createBoxPattern;

		/// <summary>
		/// The <see cref="ExtractPatterns_Tip">Extract Patterns</see> tip.
		/// </summary>
		private static ComponentResourceKey _extractPatterns;

		/// <summary>
		/// The <see cref="ScaleSelected_Tip">Scale Selected</see> tip.
		/// </summary>
		private static ComponentResourceKey _scaleSelected;

		/// <summary>
		/// The <see cref="ArrangePatternsByGroup_Tip">Arrange Patterns By Group</see> tip.
		/// </summary>
		private static ComponentResourceKey _arrangePatternsByGroup;

		/// <summary>
		/// The <see cref="ConfigurePlacementGroups_Tip">Configure Placement Groups</see> tip.
		/// </summary>
		private static ComponentResourceKey _configurePlacementGroups;

		/// <summary>
		/// The <see cref="SetupCutOptimization_Tip">Setup Cut Optimization</see> tip.
		/// </summary>
		private static ComponentResourceKey _setupCutOptimization;

		/// <summary>
		/// The <see cref="OptimizePatterns_Tip">Optimize Patterns</see> tip.
		/// </summary>
		private static ComponentResourceKey _optimizePatterns;

		/// <summary>
		/// The <see cref="PatternOptimizationConfiguration_Tip">Pattern Optimization Configuration</see> tip.
		/// </summary>
		private static ComponentResourceKey _patternOptimizationConfiguration;

		/// <summary>
		/// The <see cref="ModifyNotches_Tip">Modify Notches</see> tip.
		/// </summary>
		private static ComponentResourceKey _modifyNotches;

		/// <summary>
		/// The <see cref="ModifyRegisterMarkers_Tip">Modify Register Markers</see> tip.
		/// </summary>
		private static ComponentResourceKey _modifyRegisterMarkers;

		/// <summary>
		/// The <see cref="ModifyTextAndBarcodes_Tip">Modify Text And Barcodes</see> tip.
		/// </summary>
		private static ComponentResourceKey _modifyTextAndBarcodes;

		/// <summary>
		/// Add plotter tip.
		/// </summary>
		private static ComponentResourceKey _addPlotter;

		/// <summary>
		/// Export plotters tip.
		/// </summary>
		private static ComponentResourceKey _exportPlotters;

		/// <summary>
		/// Import plotters tip.
		/// </summary>
		private static ComponentResourceKey _importPlotters;

		/// <summary>
		/// Plotter properties tip.
		/// </summary>
		private static ComponentResourceKey _plotterProperties;

		/// <summary>
		/// Remove plotter tip.
		/// </summary>
		private static ComponentResourceKey _removePlotter;

		/// <summary>
		/// Change selected plotter tip.
		/// </summary>
		private static ComponentResourceKey _selectedPlotter;

		/// <summary>
		/// Plot selection tip.
		/// </summary>
		private static ComponentResourceKey _plotCurrentSelection;

		/// <summary>
		/// Plot current table tip.
		/// </summary>
		private static ComponentResourceKey _plotCurrentTable;

		/// <summary>
		/// Enable reordering tip.
		/// </summary>
		private static ComponentResourceKey _enableReordering;

		/// <summary>
		/// The <see cref="OmitLinesOnMaterialEdge_Tip">Omit Lines On Material Edge</see> tip.
		/// </summary>
		private static ComponentResourceKey _omitLinesOnMaterialEdge;

		/// <summary>
		/// Plot options tip.
		/// </summary>
		private static ComponentResourceKey _plotOptions;

		/// <summary>
		/// Plot to file tip.
		/// </summary>
		private static ComponentResourceKey _plotToFile;

		/// <summary>
		/// Print shot tip.
		/// </summary>
		private static ComponentResourceKey _printShot;

		/// <summary>
		/// The <see cref="RemoveCommonLines_Tip">Remove Common Lines</see> tip.
		/// </summary>
		private static ComponentResourceKey _removeCommonLines;

		/// <summary>
		/// The <see cref="ResetCutCount_Tip">Reset Cut Count</see> tip.
		/// </summary>
		private static ComponentResourceKey _resetCutCount;

		/// <summary>
		/// The <see cref="PlotQuota_Tip">Plot Quota</see> tip.
		/// </summary>
		private static ComponentResourceKey _plotQuota;

		/// <summary>
		/// The <see cref="PlotAutoFit_Tip">Auto Fit</see> tip.
		/// </summary>
		private static ComponentResourceKey _plotAutoFit;

		/// <summary>
		/// The <see cref="PlotZoomAll_Tip">Zoom-to-fit All</see> tip.
		/// </summary>
		private static ComponentResourceKey _plotZoomAll;

		/// <summary>
		/// The <see cref="CadShotMobile2_Tip">Mobile Vision</see> tip.
		/// </summary>
		private static ComponentResourceKey _cadShotMobile2;

		/// <summary>
		/// The <see cref="CadShotVision_Tip">Vision</see> tip.
		/// </summary>
		private static ComponentResourceKey _cadShotVision;

		/// <summary>
		/// The <see cref="GenerateTemplatePatterns_Tip">Generate Template Patterns</see> tip.
		/// </summary>
		private static ComponentResourceKey _generateTemplatePatterns;

		/// <summary>
		/// Hide image shot tip.
		/// </summary>
		private static ComponentResourceKey _hideShot;

		/// <summary>
		/// The <see cref="EditHideShot_Tip">Edit HideShot</see> tip.
		/// </summary>
		private static ComponentResourceKey _editHideShot;

		/// <summary>
		/// The <see cref="Revolver_Tip">Revolver</see> tip.
		/// </summary>
		private static ComponentResourceKey _revolver;

		/// <summary>
		/// The <see cref="Slicer_Tip">Slicer</see> tip.
		/// </summary>
		private static ComponentResourceKey _slicer;

		/// <summary>
		/// The <see cref="Templates_Tip">Templates</see> tip.
		/// </summary>
		private static ComponentResourceKey _templates;

		/// <summary>
		/// The <see cref="AddMargin_Tip">Add Margin</see> tip.
		/// </summary>
		private static ComponentResourceKey _addMargin;

		/// <summary>
		/// The <see cref="AddMasterMarker_Tip">Add Master Marker</see> tip.
		/// </summary>
		private static ComponentResourceKey _addMasterMarker;

		/// <summary>
		/// The <see cref="AddMissingMarkers_Tip">Add Missing Markers</see> tip.
		/// </summary>
		private static ComponentResourceKey _addMissingMarkers;

		/// <summary>
		/// The <see cref="AddRemoveMarkers_Tip">Add / Remove Markers</see> tip.
		/// </summary>
		private static ComponentResourceKey _addRemoveMarkers;

		/// <summary>
		/// The <see cref="CancelPrintShot_Tip">Cancel Print Shot</see> tip.
		/// </summary>
		private static ComponentResourceKey _cancelPrintShot;

		/// <summary>
		/// The <see cref="HorizontalSeparator_Tip">Horizontal Separator</see> tip.
		/// </summary>
		private static ComponentResourceKey _horizontalSeparator;

		/// <summary>
		/// The <see cref="PlotWithPrintShot_Tip">Plot With Print Shot</see> tip.
		/// </summary>
		private static ComponentResourceKey _plotWithPrintShot;

		/// <summary>
		/// The <see cref="RemoveFalsePositives_Tip">Remove False Positives</see> tip.
		/// </summary>
		private static ComponentResourceKey _removeFalsePositives;

		/// <summary>
		/// The <see cref="RemoveMargin_Tip">Remove Margin</see> tip.
		/// </summary>
		private static ComponentResourceKey _removeMargin;

		/// <summary>
		/// The <see cref="RetakeImage_Tip">RetakeImage</see> tip.
		/// </summary>
		private static ComponentResourceKey _retakeImage;

		/// <summary>
		/// The <see cref="VerticalSeparator_Tip">Vertical Separator</see> tip.
		/// </summary>
		private static ComponentResourceKey _verticalSeparator;

		/// <summary>
		/// The <see cref="Cascade_Tip">Cascade</see> tip.
		/// </summary>
		private static ComponentResourceKey _cascade;

		/// <summary>
		/// The <see cref="ChangeViewStyle_Tip">Change View Style</see> tip.
		/// </summary>
		private static ComponentResourceKey _changeViewStyle;

		/// <summary>
		/// The <see cref="TileHorizontal_Tip">Tile Horizontal</see> tip.
		/// </summary>
		private static ComponentResourceKey _tileHorizontal;

		/// <summary>
		/// The <see cref="TileVertical_Tip">Tile Vertical</see> tip.
		/// </summary>
		private static ComponentResourceKey _tileVertical;

		/// <summary>
		/// The <see cref="ShowLabels_Tip">Show Labels</see> tip.
		/// </summary>
		private static ComponentResourceKey _showLabels;

		/// <summary>
		/// The <see cref="ShowPlacementGroups_Tip">Show Placement Groups</see> tip.
		/// </summary>
		private static ComponentResourceKey _showPlacementGroups;

		/// <summary>
		/// The <see cref="ShowRulers_Tip">Show Rulers</see> tip.
		/// </summary>
		private static ComponentResourceKey _showRulers;

		/// <summary>
		/// The <see cref="ShowTooltips_Tip">Show Tooltips</see> tip.
		/// </summary>
		private static ComponentResourceKey _showTooltips;

		/// <summary>
		/// The <see cref="ResetLayout_Tip">Reset Layout</see> tip.
		/// </summary>
		private static ComponentResourceKey _resetLayout;

		/// <summary>
		/// The <see cref="ZoomAllPatterns_Tip">Zoom-to-fit All Patterns</see> tip.
		/// </summary>
		private static ComponentResourceKey _zoomAllPatterns;

		/// <summary>
		/// The <see cref="ZoomSelectedPatterns_Tip">Zoom-to-fit Selected Patterns</see> tip.
		/// </summary>
		private static ComponentResourceKey _zoomSelectedPatterns;

		/// <summary>
		/// The <see cref="ZoomToPattern_Tip">Zoom-to-fit Pattern</see> tip.
		/// </summary>
		private static ComponentResourceKey _zoomToPattern;

		/// <summary>
		/// The <see cref="SeamCornerStyle_Tip">Seam Corner Style</see> tip.
		/// </summary>
		private static ComponentResourceKey _seamCornerStyle;

		/// <summary>
		/// The <see cref="DigitizePattern_Tip">Digitize Pattern</see> tip.
		/// </summary>
		private static ComponentResourceKey _digitizePattern;

		/// <summary>
		/// The <see cref="ZoomToCopies_Tip">Zoom To Copies</see> tip.
		/// </summary>
		private static ComponentResourceKey _zoomToCopies;

		/// <summary>
		/// The <see cref="Element_FindOverlappingEntities_Tip">Find Overlapping Entities</see> tip.
		/// </summary>
		private static ComponentResourceKey _findOverlappingEntities;

		/// <summary>
		/// The <see cref="SelectAll_Tip">Select All</see> tip.
		/// </summary>
		private static ComponentResourceKey _selectAll;

		/// <summary>
		/// The <see cref="DeselectAll_Tip">Deselect All</see> tip.
		/// </summary>
		private static ComponentResourceKey _deselectAll;

		/// <summary>
		/// The <see cref="NormalGuide_Tip">Normal Guide</see> tip.
		/// </summary>
		private static ComponentResourceKey _normalGuide;

		/// <summary>
		/// The <see cref="AngleGuide_Tip">Angle Guide</see> tip.
		/// </summary>
		private static ComponentResourceKey _angleGuide;

		/// <summary>
		/// The <see cref="TangentGuide_Tip">Tangent Guide</see> tip.
		/// </summary>
		private static ComponentResourceKey _tangentGuide;

		/// <summary>
		/// The <see cref="DistanceGuide_Tip">Distance Guide</see> tip.
		/// </summary>
		private static ComponentResourceKey _distanceGuide;

		/// <summary>
		/// The <see cref="DuplicatePattern_Tip">Duplicate Pattern</see> tip.
		/// </summary>
		private static ComponentResourceKey _duplicatePattern;

		/// <summary>
		/// The <see cref="DuplicateCopy_Tip">Duplicate Copy</see> tip.
		/// </summary>
		private static ComponentResourceKey _duplicateCopy;

		/// <summary>
		/// The <see cref="InvertElementSelection_Tip">Invert Element Selection</see> tip.
		/// </summary>
		private static ComponentResourceKey _invertElementSelection;

		/// <summary>
		/// The <see cref="ResetPatternEditorLayout_Tip">Reset Pattern Editor's Layout</see> tip.
		/// </summary>
		private static ComponentResourceKey _resetPatternEditorLayout;

		/// <summary>
		/// The <see cref="ValidateElementPerimeter_Tip">Validate Element Perimeter</see> tip.
		/// </summary>
		private static ComponentResourceKey _validateElementPerimeter;

		/// <summary>
		/// The <see cref="ProjectSummary_Tip">Project Summary</see> tip.
		/// </summary>
		private static ComponentResourceKey _projectSummary;

		/// <summary>
		/// Gets the resource key for the <see cref="CircleToPoint_Tip">Circle To Point</see> tip.
		/// </summary>
		public static ResourceKey CircleToPoint => _circleToPoint ??= new ComponentResourceKey(typeof(Tips), nameof(CircleToPoint));

		/// <summary>
		/// Gets the resource key for the <see cref="CombineEntities_Tip">Combine Entities</see> tip.
		/// </summary>
		public static ResourceKey CombineEntities => _combineEntities ??= new ComponentResourceKey(typeof(Tips), nameof(CombineEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="DuplicateEntities_Tip">Duplicate Entities</see> tip.
		/// </summary>
		public static ResourceKey DuplicateEntities => _duplicateEntities ??= new ComponentResourceKey(typeof(Tips), nameof(DuplicateEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="FlipEntities_Tip">Flip Entities</see> tip.
		/// </summary>
		public static ResourceKey FlipEntities => _flipEntities ??= new ComponentResourceKey(typeof(Tips), nameof(FlipEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="MergeEntities_Tip">Merge Entities</see> tip.
		/// </summary>
		public static ResourceKey MergeEntities => _mergeEntities ??= new ComponentResourceKey(typeof(Tips), nameof(MergeEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="MoveEntities_Tip">Move Entities</see> tip.
		/// </summary>
		public static ResourceKey MoveEntities => _moveEntities ??= new ComponentResourceKey(typeof(Tips), nameof(MoveEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="ReverseEntities_Tip">Reverse Entities</see> tip.
		/// </summary>
		public static ResourceKey ReverseEntities => _reverseEntities ??= new ComponentResourceKey(typeof(Tips), nameof(ReverseEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="RotateEntities_Tip">Rotate Entities</see> tip.
		/// </summary>
		public static ResourceKey RotateEntities => _rotateEntities ??= new ComponentResourceKey(typeof(Tips), nameof(RotateEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="ScaleEntities_Tip">Scale Entities</see> tip.
		/// </summary>
		public static ResourceKey ScaleEntities => _scaleEntities ??= new ComponentResourceKey(typeof(Tips), nameof(ScaleEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="ThinEntities_Tip">Thin Entities</see> tip.
		/// </summary>
		public static ResourceKey ThinEntities => _thinEntities ??= new ComponentResourceKey(typeof(Tips), nameof(ThinEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="Anchors_Tip">Anchors</see> tip.
		/// </summary>
		public static ResourceKey Anchors => _anchors ??= new ComponentResourceKey(typeof(Tips), nameof(Anchors));

		/// <summary>
		/// Gets the resource key for the <see cref="Conics_Tip">Conics</see> tip.
		/// </summary>
		public static ResourceKey Conics => _conics ??= new ComponentResourceKey(typeof(Tips), nameof(Conics));

		/// <summary>
		/// Gets the resource key for the <see cref="Curves_Tip">Curves</see> tip.
		/// </summary>
		public static ResourceKey Curves => _curves ??= new ComponentResourceKey(typeof(Tips), nameof(Curves));

		/// <summary>
		/// Gets the resource key for the <see cref="Lines_Tip">Lines</see> tip.
		/// </summary>
		public static ResourceKey Lines => _lines ??= new ComponentResourceKey(typeof(Tips), nameof(Lines));

		/// <summary>
		/// Gets the resource key for the <see cref="Notches_Tip">Notches</see> tip.
		/// </summary>
		public static ResourceKey Notches => _notches ??= new ComponentResourceKey(typeof(Tips), nameof(Notches));

		/// <summary>
		/// Gets the resource key for the <see cref="Points_Tip">Points</see> tip.
		/// </summary>
		public static ResourceKey Points => _points ??= new ComponentResourceKey(typeof(Tips), nameof(Points));

		/// <summary>
		/// Gets the resource key for the <see cref="Polygons_Tip">Polygons</see> tip.
		/// </summary>
		public static ResourceKey Polygons => _polygons ??= new ComponentResourceKey(typeof(Tips), nameof(Polygons));

		/// <summary>
		/// Gets the resource key for the <see cref="Texts_Tip">Texts</see> tip.
		/// </summary>
		public static ResourceKey Texts => _texts ??= new ComponentResourceKey(typeof(Tips), nameof(Texts));

		/// <summary>
		/// Gets the resource key for the <see cref="OptimizationConfiguration_Tip">Optimization Configuration</see> tip.
		/// </summary>
		public static ResourceKey OptimizationConfiguration => _optimizationConfiguration ??= new ComponentResourceKey(typeof(Tips), nameof(OptimizationConfiguration));

		/// <summary>
		/// Gets the resource key for the <see cref="OptimizeCutting_Tip">Optimize Cutting</see> tip.
		/// </summary>
		public static ResourceKey OptimizeCutting => _optimizeCutting ??= new ComponentResourceKey(typeof(Tips), nameof(OptimizeCutting));

		/// <summary>
		/// Gets the resource key for the <see cref="PlotSetup_Tip">Plot Setup</see> tip.
		/// </summary>
		public static ResourceKey PlotSetup => _plotSetup ??= new ComponentResourceKey(typeof(Tips), nameof(PlotSetup));

		/// <summary>
		/// Gets the resource key for the <see cref="StartElement_Tip">Start Element</see> tip.
		/// </summary>
		public static ResourceKey StartElement => _startElement ??= new ComponentResourceKey(typeof(Tips), nameof(StartElement));

		/// <summary>
		/// Gets the resource key for the <see cref="AlignEntities_Tip">Align Entities</see> tip.
		/// </summary>
		public static ResourceKey AlignEntities => _alignEntities ??= new ComponentResourceKey(typeof(Tips), nameof(AlignEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="BreakEntities_Tip">Break Entities</see> tip.
		/// </summary>
		public static ResourceKey BreakEntities => _breakEntities ??= new ComponentResourceKey(typeof(Tips), nameof(BreakEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="ExtendEntities_Tip">Extend Entities</see> tip.
		/// </summary>
		public static ResourceKey ExtendEntities => _extendEntities ??= new ComponentResourceKey(typeof(Tips), nameof(ExtendEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="AdjustEntityLength_Tip">Adjust Entity Length</see> tip.
		/// </summary>
		public static ResourceKey AdjustEntityLength => _adjustEntityLength ??= new ComponentResourceKey(typeof(Tips), nameof(AdjustEntityLength));

		/// <summary>
		/// Gets the resource key for the <see cref="MirrorEntities_Tip">Mirror Entities</see> tip.
		/// </summary>
		public static ResourceKey MirrorEntities => _mirrorEntities ??= new ComponentResourceKey(typeof(Tips), nameof(MirrorEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="Origin_Tip">Origin</see> tip.
		/// </summary>
		public static ResourceKey Origin => _origin ??= new ComponentResourceKey(typeof(Tips), nameof(Origin));

		/// <summary>
		/// Gets the resource key for the <see cref="AddRemovePoints_Tip">Add Remove Points</see> tip.
		/// </summary>
		public static ResourceKey AddRemovePoints => _addRemovePoints ??= new ComponentResourceKey(typeof(Tips), nameof(AddRemovePoints));

		/// <summary>
		/// Gets the resource key for the <see cref="GridDensity_Tip">Grid Density</see> tip.
		/// </summary>
		public static ResourceKey GridDensity => _gridDensity ??= new ComponentResourceKey(typeof(Tips), nameof(GridDensity));

		/// <summary>
		/// Gets the resource key for the <see cref="GridColorPresets_Tip">Grid Color Presets</see> tip.
		/// </summary>
		public static ResourceKey GridColorPresets => _gridColorPresets ??= new ComponentResourceKey(typeof(Tips), nameof(GridColorPresets));

		/// <summary>
		/// Gets the resource key for the <see cref="GridSpacing_Tip">Grid Spacing</see> tip.
		/// </summary>
		public static ResourceKey GridSpacing => _gridSpacing ??= new ComponentResourceKey(typeof(Tips), nameof(GridSpacing));

		/// <summary>
		/// Gets the resource key for the <see cref="ToggleGrid_Tip">Toggle Grid</see> tip.
		/// </summary>
		public static ResourceKey ToggleGrid => _toggleGrid ??= new ComponentResourceKey(typeof(Tips), nameof(ToggleGrid));

		/// <summary>
		/// Gets the resource key for the <see cref="ToggleGridLabels_Tip">Toggle Grid Labels</see> tip.
		/// </summary>
		public static ResourceKey ToggleGridLabels => _toggleGridLabels ??= new ComponentResourceKey(typeof(Tips), nameof(ToggleGridLabels));

		/// <summary>
		/// Gets the resource key for the <see cref="ToggleGridSnapping_Tip">Toggle Grid Snapping</see> tip.
		/// </summary>
		public static ResourceKey ToggleGridSnapping => _toggleGridSnapping ??= new ComponentResourceKey(typeof(Tips), nameof(ToggleGridSnapping));

		/// <summary>
		/// Gets the resource key for the <see cref="Canvas_EraseGuides_Tip">Erase Guides</see> tip.
		/// </summary>
		public static ResourceKey EraseGuides => _eraseGuides ??= new ComponentResourceKey(typeof(Tips), nameof(EraseGuides));

		/// <summary>
		/// Gets the resource key for the <see cref="Global_CancelPatternChanges_Tip">Cancel Pattern Changes</see> tip.
		/// </summary>
		public static ResourceKey CancelPatternChanges => _cancelPatternChanges ??= new ComponentResourceKey(typeof(Tips), nameof(CancelPatternChanges));

		/// <summary>
		/// Gets the resource key for the <see cref="Global_SavePatternChanges_Tip">Save Pattern Changes</see> tip.
		/// </summary>
		public static ResourceKey SavePatternChanges => _savePatternChanges ??= new ComponentResourceKey(typeof(Tips), nameof(SavePatternChanges));

		/// <summary>
		/// Gets the resource key for the <see cref="BoxPerimeter_Tip">Box Perimeter</see> tip.
		/// </summary>
		public static ResourceKey BoxPerimeter => _boxPerimeter ??= new ComponentResourceKey(typeof(Tips), nameof(BoxPerimeter));

		/// <summary>
		/// Gets the resource key for the <see cref="ElementsPerimeter_Tip">Elements Perimeter</see> tip.
		/// </summary>
		public static ResourceKey ElementsPerimeter => _elementsPerimeter ??= new ComponentResourceKey(typeof(Tips), nameof(ElementsPerimeter));

		/// <summary>
		/// Gets the resource key for the <see cref="NoMarkPerimeter_Tip">No-Mark Perimeter</see> tip.
		/// </summary>
		public static ResourceKey NoMarkPerimeter => _noMarkPerimeter ??= new ComponentResourceKey(typeof(Tips), nameof(NoMarkPerimeter));

		/// <summary>
		/// Gets the resource key for the <see cref="NoReferencePerimeter_Tip">No-Reference Perimeter</see> tip.
		/// </summary>
		public static ResourceKey NoReferencePerimeter => _noReferencePerimeter ??= new ComponentResourceKey(typeof(Tips), nameof(NoReferencePerimeter));

		/// <summary>
		/// Gets the resource key for the <see cref="ArcFit_Tip">Arc Fit</see> tip.
		/// </summary>
		public static ResourceKey ArcFit => _arcFit ??= new ComponentResourceKey(typeof(Tips), nameof(ArcFit));

		/// <summary>
		/// Gets the resource key for the <see cref="ArcOffset_Tip">Arc Offset</see> tip.
		/// </summary>
		public static ResourceKey ArcOffset => _arcOffset ??= new ComponentResourceKey(typeof(Tips), nameof(ArcOffset));

		/// <summary>
		/// Gets the resource key for the <see cref="ConvertToBezier_Tip">Convert To Bezier</see> tip.
		/// </summary>
		public static ResourceKey ConvertToBezier => _convertToBezier ??= new ComponentResourceKey(typeof(Tips), nameof(ConvertToBezier));

		/// <summary>
		/// Gets the resource key for the <see cref="BezierFit_Tip">Bezier Fit</see> tip.
		/// </summary>
		public static ResourceKey BezierFit => _bezierFit ??= new ComponentResourceKey(typeof(Tips), nameof(BezierFit));

		/// <summary>
		/// Gets the resource key for the <see cref="ArcBezierFillet_Tip">Arc Bezier Fillet</see> tip.
		/// </summary>
		public static ResourceKey ArcBezierFillet => _arcBezierFillet ??= new ComponentResourceKey(typeof(Tips), nameof(ArcBezierFillet));

		/// <summary>
		/// Gets the resource key for the <see cref="ConvertToSpline_Tip">Convert To Spline</see> tip.
		/// </summary>
		public static ResourceKey ConvertToSpline => _convertToSpline ??= new ComponentResourceKey(typeof(Tips), nameof(ConvertToSpline));

		/// <summary>
		/// Gets the resource key for the <see cref="ClearAlignment_Tip">Clear Alignment</see> tip.
		/// </summary>
		public static ResourceKey ClearAlignment => _clearAlignment ??= new ComponentResourceKey(typeof(Tips), nameof(ClearAlignment));

		/// <summary>
		/// Gets the resource key for the <see cref="ClearEntityAsFiducial_Tip">Clear Entity As Fiducial</see> tip.
		/// </summary>
		public static ResourceKey ClearEntityAsFiducial => _clearEntityAsFiducial ??= new ComponentResourceKey(typeof(Tips), nameof(ClearEntityAsFiducial));

		/// <summary>
		/// Gets the resource key for the <see cref="GroupEntities_Tip">Group Entities</see> tip.
		/// </summary>
		public static ResourceKey GroupEntities => _groupEntities ??= new ComponentResourceKey(typeof(Tips), nameof(GroupEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="Measure_Tip">Measure</see> tip.
		/// </summary>
		public static ResourceKey Measure => _measure ??= new ComponentResourceKey(typeof(Tips), nameof(Measure));

		/// <summary>
		/// Gets the resource key for the <see cref="OpenCloseGeometry_Tip">Open / Close Geometry</see> tip.
		/// </summary>
		public static ResourceKey OpenCloseGeometry => _openCloseGeometry ??= new ComponentResourceKey(typeof(Tips), nameof(OpenCloseGeometry));

		/// <summary>
		/// Gets the resource key for the <see cref="Selector_Tip">Selector</see> tip.
		/// </summary>
		public static ResourceKey Selector => _selector ??= new ComponentResourceKey(typeof(Tips), nameof(Selector));

		/// <summary>
		/// Gets the resource key for the <see cref="SetEntityAsFiducial_Tip">Set Entity As Fiducial</see> tip.
		/// </summary>
		public static ResourceKey SetEntityAsFiducial => _setEntityAsFiducial ??= new ComponentResourceKey(typeof(Tips), nameof(SetEntityAsFiducial));

		/// <summary>
		/// Gets the resource key for the <see cref="SetEntityAsMasterFiducial_Tip">Set Entity As Master Fiducial</see> tip.
		/// </summary>
		public static ResourceKey SetEntityAsMasterFiducial => _setEntityAsMasterFiducial ??= new ComponentResourceKey(typeof(Tips), nameof(SetEntityAsMasterFiducial));

		/// <summary>
		/// Gets the resource key for the <see cref="SetPrimaryAlignment_Tip">Set Primary Alignment</see> tip.
		/// </summary>
		public static ResourceKey SetPrimaryAlignment => _setPrimaryAlignment ??= new ComponentResourceKey(typeof(Tips), nameof(SetPrimaryAlignment));

		/// <summary>
		/// Gets the resource key for the <see cref="SetSecondaryAlignment_Tip">Set Secondary Alignment</see> tip.
		/// </summary>
		public static ResourceKey SetSecondaryAlignment => _setSecondaryAlignment ??= new ComponentResourceKey(typeof(Tips), nameof(SetSecondaryAlignment));

		/// <summary>
		/// Gets the resource key for the <see cref="SmoothRoughGeometry_Tip">Smooth Rough Geometry</see> tip.
		/// </summary>
		public static ResourceKey SmoothRoughGeometry => _smoothRoughGeometry ??= new ComponentResourceKey(typeof(Tips), nameof(SmoothRoughGeometry));

		/// <summary>
		/// Gets the resource key for the <see cref="ClearOriginals_Tip">Clear Originals</see> tip.
		/// </summary>
		public static ResourceKey ClearOriginals => _clearOriginals ??= new ComponentResourceKey(typeof(Tips), nameof(ClearOriginals));

		/// <summary>
		/// Gets the resource key for the <see cref="DeselectAllEntities_Tip">Deselect All Entities</see> tip.
		/// </summary>
		public static ResourceKey DeselectAllEntities => _deselectAllEntities ??= new ComponentResourceKey(typeof(Tips), nameof(DeselectAllEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="InvertSelection_Tip">Invert Selection</see> tip.
		/// </summary>
		public static ResourceKey InvertSelection => _invertSelection ??= new ComponentResourceKey(typeof(Tips), nameof(InvertSelection));

		/// <summary>
		/// Gets the resource key for the <see cref="SelectAllEntities_Tip">Select All Entities</see> tip.
		/// </summary>
		public static ResourceKey SelectAllEntities => _selectAllEntities ??= new ComponentResourceKey(typeof(Tips), nameof(SelectAllEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="ZoomAllEntities_Tip">Zoom-to-all Entities</see> tip.
		/// </summary>
		public static ResourceKey ZoomAllEntities => _zoomAllEntities ??= new ComponentResourceKey(typeof(Tips), nameof(ZoomAllEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="ZoomBackgroundImage_Tip">Zoom-to-fit Background Image</see> tip.
		/// </summary>
		public static ResourceKey ZoomBackgroundImage => _zoomBackgroundImage ??= new ComponentResourceKey(typeof(Tips), nameof(ZoomBackgroundImage));

		/// <summary>
		/// Gets the resource key for the <see cref="ZoomSelectedEntities_Tip">Zoom-to-fit Selected Entities</see> tip.
		/// </summary>
		public static ResourceKey ZoomSelectedEntities => _zoomSelectedEntities ??= new ComponentResourceKey(typeof(Tips), nameof(ZoomSelectedEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="Forge_Tip">Forge</see> tip.
		/// </summary>
		public static ResourceKey Forge => _forge ??= new ComponentResourceKey(typeof(Tips), nameof(Forge));

		/// <summary>
		/// Gets the resource key for the <see cref="NestFab_Tip">NestFab</see> tip.
		/// </summary>
		public static ResourceKey NestFab => _nestFab ??= new ComponentResourceKey(typeof(Tips), nameof(NestFab));

		/// <summary>
		/// Gets the resource key for the <see cref="Scapos_Tip">Scapos</see> tip.
		/// </summary>
		public static ResourceKey Scapos => _scapos ??= new ComponentResourceKey(typeof(Tips), nameof(Scapos));

		/// <summary>
		/// Gets the resource key for the <see cref="Copy_Array_Tip">Copy Array</see> tip.
		/// </summary>
		public static ResourceKey CopyArray => _copyArray ??= new ComponentResourceKey(typeof(Tips), nameof(CopyArray));

		/// <summary>
		/// Gets the resource key for the <see cref="MirrorCopy_Tip">Mirror Copy</see> tip.
		/// </summary>
		public static ResourceKey MirrorCopy => _mirrorCopy ??= new ComponentResourceKey(typeof(Tips), nameof(MirrorCopy));

		/// <summary>
		/// Gets the resource key for the <see cref="CurrentMaterial_Tip">Current Material</see> tip.
		/// </summary>
		public static ResourceKey CurrentMaterial => _currentMaterial ??= new ComponentResourceKey(typeof(Tips), nameof(CurrentMaterial));

		/// <summary>
		/// Gets the resource key for the <see cref="CurrentTable_Tip">Current Table</see> tip.
		/// </summary>
		public static ResourceKey CurrentTable => _currentTable ??= new ComponentResourceKey(typeof(Tips), nameof(CurrentTable));

		/// <summary>
		/// Gets the resource key for the <see cref="CurrentTableName_Tip">Current Table</see> tip.
		/// </summary>
		public static ResourceKey CurrentTableName => _currentTableName ??= new ComponentResourceKey(typeof(Tips), nameof(CurrentTableName));

		/// <summary>
		/// Gets the resource key for the <see cref="MaterialLibrary_Tip">Material Library</see> tip.
		/// </summary>
		public static ResourceKey MaterialLibrary => _materialLibrary ??= new ComponentResourceKey(typeof(Tips), nameof(MaterialLibrary));

		/// <summary>
		/// Gets the resource key for the <see cref="MaterialWidth_Tip">Material Width</see> tip.
		/// </summary>
		public static ResourceKey MaterialWidth => _materialWidth ??= new ComponentResourceKey(typeof(Tips), nameof(MaterialWidth));

		/// <summary>
		/// Gets the resource key for the <see cref="NextTable_Tip">Next Table</see> tip.
		/// </summary>
		public static ResourceKey NextTable => _nextTable ??= new ComponentResourceKey(typeof(Tips), nameof(NextTable));

		/// <summary>
		/// Gets the resource key for the <see cref="PreviousTable_Tip">Previous Table</see> tip.
		/// </summary>
		public static ResourceKey PreviousTable => _previousTable ??= new ComponentResourceKey(typeof(Tips), nameof(PreviousTable));

		/// <summary>
		/// Gets the resource key for the <see cref="AdaptNestLength_Tip">Adapt Nest Length</see> tip.
		/// </summary>
		public static ResourceKey AdaptNestLength => _adaptNestLength ??= new ComponentResourceKey(typeof(Tips), nameof(AdaptNestLength));

		/// <summary>
		/// Gets the resource key for the <see cref="AdaptWhenPlotterChanges_Tip">Adapt When Plotter Changes</see> tip.
		/// </summary>
		public static ResourceKey AdaptWhenPlotterChanges => _adaptWhenPlotterChanges ??= new ComponentResourceKey(typeof(Tips), nameof(AdaptWhenPlotterChanges));

		/// <summary>
		/// Gets the resource key for the <see cref="EdgeSpacing_Tip">Edge Spacing</see> tip.
		/// </summary>
		public static ResourceKey EdgeSpacing => _edgeSpacing ??= new ComponentResourceKey(typeof(Tips), nameof(EdgeSpacing));

		/// <summary>
		/// Gets the resource key for the <see cref="FreeZoom_Tip">Free Zoom</see> tip.
		/// </summary>
		public static ResourceKey FreeZoom => _freeZoom ??= new ComponentResourceKey(typeof(Tips), nameof(FreeZoom));

		/// <summary>
		/// Gets the resource key for the <see cref="CopySpacing_Tip">Copy Spacing</see> tip.
		/// </summary>
		public static ResourceKey CopySpacing => _copySpacing ??= new ComponentResourceKey(typeof(Tips), nameof(CopySpacing));

		/// <summary>
		/// Gets the resource key for the <see cref="MoveFreely_Tip">Move Freely</see> tip.
		/// </summary>
		public static ResourceKey MoveFreely => _moveFreely ??= new ComponentResourceKey(typeof(Tips), nameof(MoveFreely));

		/// <summary>
		/// Gets the resource key for the <see cref="Nestle_Tip">Nestle</see> tip.
		/// </summary>
		public static ResourceKey Nestle => _nestle ??= new ComponentResourceKey(typeof(Tips), nameof(Nestle));

		/// <summary>
		/// Gets the resource key for the <see cref="AutoFit_Tip">Auto Fit</see> tip.
		/// </summary>
		public static ResourceKey AutoFit => _autoFit ??= new ComponentResourceKey(typeof(Tips), nameof(AutoFit));

		/// <summary>
		/// Gets the resource key for the <see cref="SnapHorizontal_Tip">Snap Horizontally</see> tip.
		/// </summary>
		public static ResourceKey SnapHorizontal => _snapHorizontal ??= new ComponentResourceKey(typeof(Tips), nameof(SnapHorizontal));

		/// <summary>
		/// Gets the resource key for the <see cref="SnapVertical_Tip">Snap Vertically</see> tip.
		/// </summary>
		public static ResourceKey SnapVertical => _snapVertical ??= new ComponentResourceKey(typeof(Tips), nameof(SnapVertical));

		/// <summary>
		/// Gets the resource key for the <see cref="ShowOutOfBounds_Tip">Show Out Of Bounds</see> tip.
		/// </summary>
		public static ResourceKey ShowOutOfBounds => _showOutOfBounds ??= new ComponentResourceKey(typeof(Tips), nameof(ShowOutOfBounds));

		/// <summary>
		/// Gets the resource key for the <see cref="ShowOverlaps_Tip">Show Overlaps</see> tip.
		/// </summary>
		public static ResourceKey ShowOverlaps => _showOverlaps ??= new ComponentResourceKey(typeof(Tips), nameof(ShowOverlaps));

		/// <summary>
		/// Gets the resource key for the <see cref="StopChecking_Tip">Stop Checking</see> tip.
		/// </summary>
		public static ResourceKey StopChecking => _stopChecking ??= new ComponentResourceKey(typeof(Tips), nameof(StopChecking));

		/// <summary>
		/// Gets the resource key for the Pattern array tip.
		/// </summary>
		public static ResourceKey PatternArray => _patternArray ??= new ComponentResourceKey(typeof(Tips), nameof(PatternArray));

		/// <summary>
		/// Gets the resource key for the Mirror pattern tip.
		/// </summary>
		public static ResourceKey MirrorPattern => _mirrorPattern ??= new ComponentResourceKey(typeof(Tips), nameof(MirrorPattern));

		/// <summary>
		/// Gets the resource key for the Create pattern tip.
		/// </summary>
		public static ResourceKey LaunchPatternEditor => _launchPatternEditor ??= new ComponentResourceKey(typeof(Tips), nameof(LaunchPatternEditor));

		/// <summary>
		/// Gets the resource key for the <see cref="CombineSelected_Tip">Combine Selected</see> tip.
		/// </summary>
		public static ResourceKey CombineSelected => _combineSelected ??= new ComponentResourceKey(typeof(Tips), nameof(CombineSelected));

		/// <summary>
		/// Gets the resource key for the <see cref="CreateBoxPattern_Tip">Create Box Pattern</see> tip.
		/// </summary>
		public static ResourceKey CreateBoxPattern => _createBoxPattern ??= new ComponentResourceKey(typeof(Tips), nameof(CreateBoxPattern));

		/// <summary>
		/// Gets the resource key for the <see cref="ExtractPatterns_Tip">Extract Patterns</see> tip.
		/// </summary>
		public static ResourceKey ExtractPatterns => _extractPatterns ??= new ComponentResourceKey(typeof(Tips), nameof(ExtractPatterns));

		/// <summary>
		/// Gets the resource key for the <see cref="ScaleSelected_Tip">Scale Selected</see> tip.
		/// </summary>
		public static ResourceKey ScaleSelected => _scaleSelected ??= new ComponentResourceKey(typeof(Tips), nameof(ScaleSelected));

		/// <summary>
		/// Gets the resource key for the <see cref="ArrangePatternsByGroup_Tip">Arrange Patterns By Group</see> tip.
		/// </summary>
		public static ResourceKey ArrangePatternsByGroup => _arrangePatternsByGroup ??= new ComponentResourceKey(typeof(Tips), nameof(ArrangePatternsByGroup));

		/// <summary>
		/// Gets the resource key for the <see cref="ConfigurePlacementGroups_Tip">Configure Placement Groups</see> tip.
		/// </summary>
		public static ResourceKey ConfigurePlacementGroups => _configurePlacementGroups ??= new ComponentResourceKey(typeof(Tips), nameof(ConfigurePlacementGroups));

		/// <summary>
		/// Gets the resource key for the <see cref="SetupCutOptimization_Tip">Setup Cut Optimization</see> tip.
		/// </summary>
		public static ResourceKey SetupCutOptimization => _setupCutOptimization ??= new ComponentResourceKey(typeof(Tips), nameof(SetupCutOptimization));

		/// <summary>
		/// Gets the resource key for the <see cref="OptimizePatterns_Tip">Optimize Patterns</see> tip.
		/// </summary>
		public static ResourceKey OptimizePatterns => _optimizePatterns ??= new ComponentResourceKey(typeof(Tips), nameof(OptimizePatterns));

		/// <summary>
		/// Gets the resource key for the <see cref="PatternOptimizationConfiguration_Tip">Pattern Optimization Configuration</see> tip.
		/// </summary>
		public static ResourceKey PatternOptimizationConfiguration => _patternOptimizationConfiguration ??= new ComponentResourceKey(typeof(Tips), nameof(PatternOptimizationConfiguration));

		/// <summary>
		/// Gets the resource key for the <see cref="ModifyNotches_Tip">Modify Notches</see> tip.
		/// </summary>
		public static ResourceKey ModifyNotches => _modifyNotches ??= new ComponentResourceKey(typeof(Tips), nameof(ModifyNotches));

		/// <summary>
		/// Gets the resource key for the <see cref="ModifyRegisterMarkers_Tip">Modify Register Markers</see> tip.
		/// </summary>
		public static ResourceKey ModifyRegisterMarkers => _modifyRegisterMarkers ??= new ComponentResourceKey(typeof(Tips), nameof(ModifyRegisterMarkers));

		/// <summary>
		/// Gets the resource key for the <see cref="ModifyTextAndBarcodes_Tip">Modify Text And Barcodes</see> tip.
		/// </summary>
		public static ResourceKey ModifyTextAndBarcodes => _modifyTextAndBarcodes ??= new ComponentResourceKey(typeof(Tips), nameof(ModifyTextAndBarcodes));

		/// <summary>
		/// Gets the resource key for the Add plotter tip.
		/// </summary>
		public static ResourceKey AddPlotter => _addPlotter ??= new ComponentResourceKey(typeof(Tips), nameof(AddPlotter));

		/// <summary>
		/// Gets the resource key for the Export plotters tip.
		/// </summary>
		public static ResourceKey ExportPlotters => _exportPlotters ??= new ComponentResourceKey(typeof(Tips), nameof(ExportPlotters));

		/// <summary>
		/// Gets the resource key for the Import plotters tip.
		/// </summary>
		public static ResourceKey ImportPlotters => _importPlotters ??= new ComponentResourceKey(typeof(Tips), nameof(ImportPlotters));

		/// <summary>
		/// Gets the resource key for the Plotter properties tip.
		/// </summary>
		public static ResourceKey PlotterProperties => _plotterProperties ??= new ComponentResourceKey(typeof(Tips), nameof(PlotterProperties));

		/// <summary>
		/// Gets the resource key for the Remove plotter tip.
		/// </summary>
		public static ResourceKey RemovePlotter => _removePlotter ??= new ComponentResourceKey(typeof(Tips), nameof(RemovePlotter));

		/// <summary>
		/// Gets the resource key for the Change selected plotter tip.
		/// </summary>
		public static ResourceKey SelectedPlotter => _selectedPlotter ??= new ComponentResourceKey(typeof(Tips), nameof(SelectedPlotter));

		/// <summary>
		/// Gets the resource key for the Plot selection tip.
		/// </summary>
		public static ResourceKey PlotCurrentSelection => _plotCurrentSelection ??= new ComponentResourceKey(typeof(Tips), nameof(PlotCurrentSelection));

		/// <summary>
		/// Gets the resource key for the Plot current table tip.
		/// </summary>
		public static ResourceKey PlotCurrentTable => _plotCurrentTable ??= new ComponentResourceKey(typeof(Tips), nameof(PlotCurrentTable));

		/// <summary>
		/// Gets the resource key for the Enable reordering tip.
		/// </summary>
		public static ResourceKey EnableReordering => _enableReordering ??= new ComponentResourceKey(typeof(Tips), nameof(EnableReordering));

		/// <summary>
		/// Gets the resource key for the <see cref="OmitLinesOnMaterialEdge_Tip">Omit Lines On Material Edge</see> tip.
		/// </summary>
		public static ResourceKey OmitLinesOnMaterialEdge => _omitLinesOnMaterialEdge ??= new ComponentResourceKey(typeof(Tips), nameof(OmitLinesOnMaterialEdge));

		/// <summary>
		/// Gets the resource key for the Plot options tip.
		/// </summary>
		public static ResourceKey PlotOptions => _plotOptions ??= new ComponentResourceKey(typeof(Tips), nameof(PlotOptions));

		/// <summary>
		/// Gets the resource key for the Plot to file tip.
		/// </summary>
		public static ResourceKey PlotToFile => _plotToFile ??= new ComponentResourceKey(typeof(Tips), nameof(PlotToFile));

		/// <summary>
		/// Gets the resource key for the Print shot tip.
		/// </summary>
		public static ResourceKey PrintShot => _printShot ??= new ComponentResourceKey(typeof(Tips), nameof(PrintShot));

		/// <summary>
		/// Gets the resource key for the <see cref="RemoveCommonLines_Tip">Remove Common Lines</see> tip.
		/// </summary>
		public static ResourceKey RemoveCommonLines => _removeCommonLines ??= new ComponentResourceKey(typeof(Tips), nameof(RemoveCommonLines));

		/// <summary>
		/// Gets the resource key for the <see cref="ResetCutCount_Tip">Reset Cut Count</see> tip.
		/// </summary>
		public static ResourceKey ResetCutCount => _resetCutCount ??= new ComponentResourceKey(typeof(Tips), nameof(ResetCutCount));

		/// <summary>
		/// Gets the resource key for the <see cref="PlotQuota_Tip">Plot Quota</see> tip.
		/// </summary>
		public static ResourceKey PlotQuota => _plotQuota ??= new ComponentResourceKey(typeof(Tips), nameof(PlotQuota));

		/// <summary>
		/// Gets the resource key for the <see cref="PlotAutoFit_Tip">Auto Fit</see> tip.
		/// </summary>
		public static ResourceKey PlotAutoFit => _plotAutoFit ??= new ComponentResourceKey(typeof(Tips), nameof(PlotAutoFit));

		/// <summary>
		/// Gets the resource key for the <see cref="PlotZoomAll_Tip">Zoom-to-fit All</see> tip.
		/// </summary>
		public static ResourceKey PlotZoomAll => _plotZoomAll ??= new ComponentResourceKey(typeof(Tips), nameof(PlotZoomAll));

		/// <summary>
		/// Gets the resource key for the <see cref="CadShotMobile2_Tip">Mobile Vision</see> tip.
		/// </summary>
		public static ResourceKey CadShotMobile2 => _cadShotMobile2 ??= new ComponentResourceKey(typeof(Tips), nameof(CadShotMobile2));

		/// <summary>
		/// Gets the resource key for the <see cref="CadShotVision_Tip">Vision</see> tip.
		/// </summary>
		public static ResourceKey CadShotVision => _cadShotVision ??= new ComponentResourceKey(typeof(Tips), nameof(CadShotVision));

		/// <summary>
		/// Gets the resource key for the <see cref="GenerateTemplatePatterns_Tip">Generate Template Patterns</see> tip.
		/// </summary>
		public static ResourceKey GenerateTemplatePatterns => _generateTemplatePatterns ??= new ComponentResourceKey(typeof(Tips), nameof(GenerateTemplatePatterns));

		/// <summary>
		/// Gets the resource key for the Hide image shot tip.
		/// </summary>
		public static ResourceKey HideShot => _hideShot ??= new ComponentResourceKey(typeof(Tips), nameof(HideShot));

		/// <summary>
		/// Gets the resource key for the <see cref="EditHideShot_Tip">Edit HideShot</see> tip.
		/// </summary>
		public static ResourceKey EditHideShot => _editHideShot ??= new ComponentResourceKey(typeof(Tips), nameof(EditHideShot));

		/// <summary>
		/// Gets the resource key for the <see cref="Revolver_Tip">Revolver</see> tip.
		/// </summary>
		public static ResourceKey Revolver => _revolver ??= new ComponentResourceKey(typeof(Tips), nameof(Revolver));

		/// <summary>
		/// Gets the resource key for the <see cref="Slicer_Tip">Slicer</see> tip.
		/// </summary>
		public static ResourceKey Slicer => _slicer ??= new ComponentResourceKey(typeof(Tips), nameof(Slicer));

		/// <summary>
		/// Gets the resource key for the <see cref="Templates_Tip">Templates</see> tip.
		/// </summary>
		public static ResourceKey Templates => _templates ??= new ComponentResourceKey(typeof(Tips), nameof(Templates));

		/// <summary>
		/// Gets the resource key for the <see cref="AddMargin_Tip">Add Margin</see> tip.
		/// </summary>
		public static ResourceKey AddMargin => _addMargin ??= new ComponentResourceKey(typeof(Tips), nameof(AddMargin));

		/// <summary>
		/// Gets the resource key for the <see cref="AddMasterMarker_Tip">Add Master Marker</see> tip.
		/// </summary>
		public static ResourceKey AddMasterMarker => _addMasterMarker ??= new ComponentResourceKey(typeof(Tips), nameof(AddMasterMarker));

		/// <summary>
		/// Gets the resource key for the <see cref="AddMissingMarkers_Tip">Add Missing Markers</see> tip.
		/// </summary>
		public static ResourceKey AddMissingMarkers => _addMissingMarkers ??= new ComponentResourceKey(typeof(Tips), nameof(AddMissingMarkers));

		/// <summary>
		/// Gets the resource key for the <see cref="AddRemoveMarkers_Tip">Add / Remove Markers</see> tip.
		/// </summary>
		public static ResourceKey AddRemoveMarkers => _addRemoveMarkers ??= new ComponentResourceKey(typeof(Tips), nameof(AddRemoveMarkers));

		/// <summary>
		/// Gets the resource key for the <see cref="CancelPrintShot_Tip">Cancel Print Shot</see> tip.
		/// </summary>
		public static ResourceKey CancelPrintShot => _cancelPrintShot ??= new ComponentResourceKey(typeof(Tips), nameof(CancelPrintShot));

		/// <summary>
		/// Gets the resource key for the <see cref="HorizontalSeparator_Tip">Horizontal Separator</see> tip.
		/// </summary>
		public static ResourceKey HorizontalSeparator => _horizontalSeparator ??= new ComponentResourceKey(typeof(Tips), nameof(HorizontalSeparator));

		/// <summary>
		/// Gets the resource key for the <see cref="PlotWithPrintShot_Tip">Plot With Print Shot</see> tip.
		/// </summary>
		public static ResourceKey PlotWithPrintShot => _plotWithPrintShot ??= new ComponentResourceKey(typeof(Tips), nameof(PlotWithPrintShot));

		/// <summary>
		/// Gets the resource key for the <see cref="RemoveFalsePositives_Tip">Remove False Positives</see> tip.
		/// </summary>
		public static ResourceKey RemoveFalsePositives => _removeFalsePositives ??= new ComponentResourceKey(typeof(Tips), nameof(RemoveFalsePositives));

		/// <summary>
		/// Gets the resource key for the <see cref="RemoveMargin_Tip">Remove Margin</see> tip.
		/// </summary>
		public static ResourceKey RemoveMargin => _removeMargin ??= new ComponentResourceKey(typeof(Tips), nameof(RemoveMargin));

		/// <summary>
		/// Gets the resource key for the <see cref="RetakeImage_Tip">RetakeImage</see> tip.
		/// </summary>
		public static ResourceKey RetakeImage => _retakeImage ??= new ComponentResourceKey(typeof(Tips), nameof(RetakeImage));

		/// <summary>
		/// Gets the resource key for the <see cref="VerticalSeparator_Tip">Vertical Separator</see> tip.
		/// </summary>
		public static ResourceKey VerticalSeparator => _verticalSeparator ??= new ComponentResourceKey(typeof(Tips), nameof(VerticalSeparator));

		/// <summary>
		/// Gets the resource key for the <see cref="Cascade_Tip">Cascade</see> tip.
		/// </summary>
		public static ResourceKey Cascade => _cascade ??= new ComponentResourceKey(typeof(Tips), nameof(Cascade));

		/// <summary>
		/// Gets the resource key for the <see cref="ChangeViewStyle_Tip">Change View Style</see> tip.
		/// </summary>
		public static ResourceKey ChangeViewStyle => _changeViewStyle ??= new ComponentResourceKey(typeof(Tips), nameof(ChangeViewStyle));

		/// <summary>
		/// Gets the resource key for the <see cref="TileHorizontal_Tip">Tile Horizontal</see> tip.
		/// </summary>
		public static ResourceKey TileHorizontal => _tileHorizontal ??= new ComponentResourceKey(typeof(Tips), nameof(TileHorizontal));

		/// <summary>
		/// Gets the resource key for the <see cref="TileVertical_Tip">Tile Vertical</see> tip.
		/// </summary>
		public static ResourceKey TileVertical => _tileVertical ??= new ComponentResourceKey(typeof(Tips), nameof(TileVertical));

		/// <summary>
		/// Gets the resource key for the <see cref="ShowLabels_Tip">Show Labels</see> tip.
		/// </summary>
		public static ResourceKey ShowLabels => _showLabels ??= new ComponentResourceKey(typeof(Tips), nameof(ShowLabels));

		/// <summary>
		/// Gets the resource key for the <see cref="ShowPlacementGroups_Tip">Show Placement Groups</see> tip.
		/// </summary>
		public static ResourceKey ShowPlacementGroups => _showPlacementGroups ??= new ComponentResourceKey(typeof(Tips), nameof(ShowPlacementGroups));

		/// <summary>
		/// Gets the resource key for the <see cref="ShowRulers_Tip">Show Rulers</see> tip.
		/// </summary>
		public static ResourceKey ShowRulers => _showRulers ??= new ComponentResourceKey(typeof(Tips), nameof(ShowRulers));

		/// <summary>
		/// Gets the resource key for the <see cref="ShowTooltips_Tip">Show Tooltips</see> tip.
		/// </summary>
		public static ResourceKey ShowTooltips => _showTooltips ??= new ComponentResourceKey(typeof(Tips), nameof(ShowTooltips));

		/// <summary>
		/// Gets the resource key for the <see cref="ResetLayout_Tip">Reset Layout</see> tip.
		/// </summary>
		public static ResourceKey ResetLayout => _resetLayout ??= new ComponentResourceKey(typeof(Tips), nameof(ResetLayout));

		/// <summary>
		/// Gets the resource key for the <see cref="ZoomAllPatterns_Tip">Zoom-to-fit All Patterns</see> tip.
		/// </summary>
		public static ResourceKey ZoomAllPatterns => _zoomAllPatterns ??= new ComponentResourceKey(typeof(Tips), nameof(ZoomAllPatterns));

		/// <summary>
		/// Gets the resource key for the <see cref="ZoomSelectedPatterns_Tip">Zoom-to-fit Selected Patterns</see> tip.
		/// </summary>
		public static ResourceKey ZoomSelectedPatterns => _zoomSelectedPatterns ??= new ComponentResourceKey(typeof(Tips), nameof(ZoomSelectedPatterns));

		/// <summary>
		/// Gets the resource key for the <see cref="ZoomToPattern_Tip">Zoom-to-fit Pattern</see> tip.
		/// </summary>
		public static ResourceKey ZoomToPattern => _zoomToPattern ??= new ComponentResourceKey(typeof(Tips), nameof(ZoomToPattern));

		/// <summary>
		/// Gets the resource key for the <see cref="SeamCornerStyle_Tip">Seam Corner Style</see> tip.
		/// </summary>
		public static ResourceKey SeamCornerStyle => _seamCornerStyle ??= new ComponentResourceKey(typeof(Tips), nameof(SeamCornerStyle));

		/// <summary>
		/// Gets the resource key for the <see cref="DigitizePattern_Tip">Digitize Pattern</see> tip.
		/// </summary>
		public static ResourceKey DigitizePattern => _digitizePattern ??= new ComponentResourceKey(typeof(Tips), nameof(DigitizePattern));

		/// <summary>
		/// Gets the resource key for the <see cref="ZoomToCopies_Tip">Zoom To Copies</see> tip.
		/// </summary>
		public static ResourceKey ZoomToCopies => _zoomToCopies ??= new ComponentResourceKey(typeof(Tips), nameof(ZoomToCopies));

		/// <summary>
		/// Gets the resource key for the <see cref="Element_FindOverlappingEntities_Tip">Find Overlapping Entities</see> tip.
		/// </summary>
		public static ResourceKey FindOverlappingEntities => _findOverlappingEntities ??= new ComponentResourceKey(typeof(Tips), nameof(FindOverlappingEntities));

		/// <summary>
		/// Gets the resource key for the <see cref="SelectAll_Tip">Select All</see> tip.
		/// </summary>
		public static ResourceKey SelectAll => _selectAll ??= new ComponentResourceKey(typeof(Tips), nameof(SelectAll));

		/// <summary>
		/// Gets the resource key for the <see cref="DeselectAll_Tip">Deselect All</see> tip.
		/// </summary>
		public static ResourceKey DeselectAll => _deselectAll ??= new ComponentResourceKey(typeof(Tips), nameof(DeselectAll));

		/// <summary>
		/// Gets the resource key for the <see cref="NormalGuide_Tip">Normal Guide</see> tip.
		/// </summary>
		public static ResourceKey NormalGuide => _normalGuide ??= new ComponentResourceKey(typeof(Tips), nameof(NormalGuide));

		/// <summary>
		/// Gets the resource key for the <see cref="AngleGuide_Tip">Angle Guide</see> tip.
		/// </summary>
		public static ResourceKey AngleGuide => _angleGuide ??= new ComponentResourceKey(typeof(Tips), nameof(AngleGuide));

		/// <summary>
		/// Gets the resource key for the <see cref="TangentGuide_Tip">Tangent Guide</see> tip.
		/// </summary>
		public static ResourceKey TangentGuide => _tangentGuide ??= new ComponentResourceKey(typeof(Tips), nameof(TangentGuide));

		/// <summary>
		/// Gets the resource key for the <see cref="DistanceGuide_Tip">Distance Guide</see> tip.
		/// </summary>
		public static ResourceKey DistanceGuide => _distanceGuide ??= new ComponentResourceKey(typeof(Tips), nameof(DistanceGuide));

		/// <summary>
		/// Gets the resource key for the <see cref="DuplicatePattern_Tip">Duplicate Pattern</see> tip.
		/// </summary>
		public static ResourceKey DuplicatePattern => _duplicatePattern ??= new ComponentResourceKey(typeof(Tips), nameof(DuplicatePattern));

		/// <summary>
		/// Gets the resource key for the <see cref="DuplicateCopy_Tip">Duplicate Copy</see> tip.
		/// </summary>
		public static ResourceKey DuplicateCopy => _duplicateCopy ??= new ComponentResourceKey(typeof(Tips), nameof(DuplicateCopy));

		/// <summary>
		/// Gets the resource key for the <see cref="InvertElementSelection_Tip">Invert Element Selection</see> tip.
		/// </summary>
		public static ResourceKey InvertElementSelection => _invertElementSelection ??= new ComponentResourceKey(typeof(Tips), nameof(InvertElementSelection));

		/// <summary>
		/// Gets the resource key for the <see cref="ResetPatternEditorLayout_Tip">Reset Pattern Editor's Layout</see> tip.
		/// </summary>
		public static ResourceKey ResetPatternEditorLayout => _resetPatternEditorLayout ??= new ComponentResourceKey(typeof(Tips), nameof(ResetPatternEditorLayout));

		/// <summary>
		/// Gets the resource key for the <see cref="ValidateElementPerimeter_Tip">Validate Element Perimeter</see> tip.
		/// </summary>
		public static ResourceKey ValidateElementPerimeter => _validateElementPerimeter ??= new ComponentResourceKey(typeof(Tips), nameof(ValidateElementPerimeter));

		/// <summary>
		/// Gets the resource key for the <see cref="ProjectSummary_Tip">Project Summary</see> tip.
		/// </summary>
		public static ResourceKey ProjectSummary => _projectSummary ??= new ComponentResourceKey(typeof(Tips), nameof(ProjectSummary));
	}
}
