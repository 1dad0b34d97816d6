using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Properties;

namespace Quaneren.Presentation.Pattern.Elements
{
  ///<summary>An element explorer tree item object controls an item listed in the Elements Explorer.</summary>
  /// <threadsafety static="true" instance="false"/>
  [Obfuscation(Exclude = true)]
  public abstract class ElementExplorerBaseItem : ObservableObject, IContextWithBindImage, IMouseNotifications, Core.Behaviors.IDataGridSynchronizationItem
  {
    public bool EnableMouseEvents { get; set; } = true;

    private bool _isSelected;

    #region constructor

    protected ElementExplorerBaseItem(IPatternEditor editor, EntityVisual visual)
    {
      Editor = editor != null ? editor : throw new ArgumentNullException(nameof(editor));
      // This subscription and the one to the visual keep this item reachable from the editor and
      // the visual; Cleanup must remove both.
      Editor.EditingSource.SettingsSource.LengthUnitsChanged += SettingsSource_LengthUnitsChanged;

      Visual = visual != null ? visual : throw new ArgumentNullException(nameof(visual));
      Visual.IsVirtuallySelectedChanged += Visual_IsVirtuallySelectedChanged;
    }

    public override void Cleanup()
    {
      Visual.IsVirtuallySelectedChanged -= Visual_IsVirtuallySelectedChanged;
      Editor.EditingSource.SettingsSource.LengthUnitsChanged -= SettingsSource_LengthUnitsChanged;

      // Mouse events are disabled so a cleaned-up row no longer takes part in hover or
      // double-click handling.
      EnableMouseEvents = false;
      base.Cleanup();
    }
    #endregion

    #region protected properties

    /// <summary>Gets the Visual's Editor.</summary>
    /// <returns>The Visual's Editor.</returns>
    public IPatternEditor Editor { get; }

    /// <summary>Gets the Visual.</summary>
    /// <returns>The Visual object for this Element.</returns>
    public EntityVisual Visual { get; }
    #endregion

    #region public properties

    /// <summary>Gets the name of the item.</summary>
    /// <returns>The item's name.</returns>
    public abstract string Name { get; }

    /// <summary>Gets the details of the item.</summary>
    /// <returns>The item's details.</returns>
    public abstract string Details { get; }

    /// <summary>Gets the name of the item image.</summary>
    /// <returns>The item's image name.</returns>
    public abstract string ImageName { get; }

    /// <summary>Gets the name of the Visual's Layer tool.</summary>
    /// <returns>The name of the Visual's layer tool.</returns>
    public string ToolName
    {
      get
      {
        var toolMap = Editor.EditingSource.ToolMap;
        if (toolMap == null)
        {
          return string.Empty;
        }

        // A tool map without an entry for the entity's layer is shown as an invalid mapping. A
        // missing tool map altogether gives an empty name instead.
        if (!toolMap.TryGetValue(Visual.Entity.Layer, out var tool))
        {
          return Resources.InvalidToolMapping;
        }

        return tool.Name;
      }
    }

    /// <summary>Gets the Brush of the Visual's Layer Tool.</summary>
    /// <returns>The brush of the Visual's layer tool.</returns>
    public Brush ToolBrush
    {
      get
      {
        var toolMap = Editor.EditingSource.ToolMap;
        if (toolMap == null)
        {
          return Brushes.Transparent;
        }

        // As with ToolName, a missing map gives a transparent brush, while an unmapped layer gives
        // black so the row still shows a swatch.
        if (!toolMap.TryGetValue(Visual.Entity.Layer, out var tool))
        {
          return Brushes.Black;
        }

        return tool.Color.Brush;
      }
    }

    /// <summary>Gets the Brush of the Seam-Layer Tool.</summary>
    /// <returns>The brush of the Seam-Layer tool.</returns>
    public virtual Brush SeamToolBrush
    {
      get
      {
        if (!(Visual.Entity is ContinuousEntity ce))
        {
          return Brushes.Transparent;
        }

        if (ce.HasSeam)
        {
          // The indexer is used here, unlike in ToolBrush, so a seam layer missing from the tool
          // map throws. A null tool map also fails here.
          return Editor.EditingSource.ToolMap[ce.Seam.Layer].Color.Brush;
        }

        return Brushes.Transparent;
      }
    }

    /// <summary>Gets the name of the Seam-Layer Tool.</summary>
    /// <returns>The name of the Seam-Layer tool.</returns>
    public virtual string SeamToolName
    {
      get
      {
        if (!(Visual.Entity is ContinuousEntity ce))
        {
          return string.Empty;
        }

        if (ce.HasSeam)
        {
          // The same indexer lookup as SeamToolBrush applies, with the same failure when the seam
          // layer is unmapped or the map is null.
          return Editor.EditingSource.ToolMap[ce.Seam.Layer].Name;
        }

        return string.Empty;
      }
    }

    /// <summary>Gets the seam width value.</summary>
    /// <returns>The seam width value or string.Empty.</returns>
    public virtual string SeamWidth
    {
      get
      {
        if (!(Visual.Entity is ContinuousEntity ce))
        {
          return string.Empty;
        }

        if (!ce.HasSeam)
        {
          return string.Empty;
        }

        // Seam width is shown in the current length units, which is why Details and similar text
        // must refresh when the units change.
        return LengthUnitsConverter.FromNative(ce.Seam.Width);
      }
    }

    /// <summary>Gets the notches count value.</summary>
    /// <returns>The notches count value or string.Empty.</returns>
    public virtual string Notches
    {
      get
      {
        if (!(Visual.Entity is ContinuousEntity ce))
        {
          return string.Empty;
        }

        var count = ce.DynamicEntities.Count(de => de is Quaneren.Core.Entities.Notches.Notch);
        // A count of zero shows as a blank cell rather than "0".
        if (count <= 0)
        {
          return string.Empty;
        }

        return $@"{count}";
      }
    }

    /// <summary>Gets the anchors count value.</summary>
    /// <returns>The anchors count value or string.Empty.</returns>
    public virtual string Anchors
    {
      get
      {
        if (!(Visual.Entity is ContinuousEntity ce))
        {
          return string.Empty;
        }

        // Only the first Anchor among the dynamic entities is used; its own Count is shown, not
        // the number of Anchor entities.
        if (!(ce.DynamicEntities.FirstOrDefault(de => de is Quaneren.Core.Entities.Anchors.Anchor) is Quaneren.Core.Entities.Anchors.Anchor anchor))
        {
          return string.Empty;
        }

        return $@"{anchor.Count}";
      }
    }

    /// <summary>Gets the alignment state.</summary>
    /// <returns>The alignment state or string.Empty.</returns>
    public virtual string Alignment
    {
      get
      {
        // Only the first AlignmentLayer is considered. The primary check wins when both primary
        // and secondary flags are set.
        if (!(Visual.Entity.SecondaryLayers.FirstOrDefault(l => l is AlignmentLayer) is AlignmentLayer layer))
        {
          return string.Empty;
        }

        if (layer.IsPrimary)
        {
          return Quaneren.Presentation.Core.Properties.Resources.Primary;
        }

        if (layer.IsSecondary)
        {
          return Quaneren.Presentation.Core.Properties.Resources.Secondary;
        }

        return string.Empty;
      }
    }

    /// <summary>Gets the visibility of the Register Marker flag.</summary>
    /// <returns>Visibility.Visible if the flag is to be displayed.</returns>
    public virtual Visibility RegisterMarkerVisibility
    {
      get
      {
        bool isFiducial = Quaneren.Core.FiducialLayer.EntityIsFiducial(Visual.Entity, out var _);
        return GetVisibility(isFiducial);
      }
    }

    /// <summary>Gets the visibility of the Grouped flag.</summary>
    /// <returns>Visibility.Visible if the flag is to be displayed.</returns>
    public virtual Visibility GroupedVisibility
    {
      get
      {
        bool grouped = Visual.Entity.SecondaryLayers.Any(l => l is Core.Editors.EntityGroupLayer);
        return GetVisibility(grouped);
      }
    }

    /// <summary>Gets the priority of the Workflow.</summary>
    /// <returns>A valid priority, or an empty string.</returns>
    public virtual string Priority
    {
      get
      {
        // An order of zero or below means no priority, so the cell is left blank.
        if (Visual.Entity.Order <= 0)
        {
          return string.Empty;
        }

        return $@"{Visual.Entity.Order}";
      }
    }

    public virtual Visibility PerimeterVisibility
    {
      get
      {
        // Without a grouping result, or for non-continuous entities, the perimeter flag stays
        // hidden.
        bool isPerimeterEntity = Visual.Entity is ContinuousEntity ce && Editor.EntityGroupResult?.Perimeter.Contains(ce) == true;
        return GetVisibility(isPerimeterEntity);
      }
    }

    /// <summary>Indicates whether a ContinuousEntity is declared to NOT be part of the Workflow's Perimeter calculation.</summary>
    /// <returns>Yes if the ContinuousEntity should NOT be part of the Perimeter calculation, string.Empty otherwise.</returns>
    public virtual string PerimeterExclude
    {
      get
      {
        if (!(Visual.Entity is ContinuousEntity ce))
        {
          return string.Empty;
        }

        if (!ce.ExcludeFromPerimeter)
        {
          return string.Empty;
        }

        return Resources.Yes;
      }
    }

    /// <summary>Gets the width of the item image in pixels.</summary>
    /// <returns>The image width, in pixels.</returns>
    public virtual int ImageWidth => 16;

    /// <summary>Gets the height of the item image in pixels.</summary>
    /// <returns>The image height, in pixels.</returns>
    public virtual int ImageHeight => 16;

    /// <summary>Gets a value indicating whether this item has errors.  The properties used to access the errors are data-bound from the derived classes.</summary>
    /// <returns>True if this item has an error, false otherwise.</returns>
    public bool HasErrors
    {
      get
      {
        return !Visual.Entity.IsValid();
      }
    }

    /// <summary>Gets this item's errors, as a multi-line string.  Called by derived classes to access displayed error strings.</summary>
    /// <returns>This Element's errors, as a multi-line string.</returns>
    public virtual string ErrorMessage
    {
      get
      {
        return "";
      }
    }

    /// <summary>Gets a value indicating whether this item has been selected in the workflow editor.</summary>
    /// <returns>True if this item has been selected, false otherwise.</returns>
    public bool IsSelected
    {
      get
      {
        return _isSelected;
      }

      set
      {
        Set(() => IsSelected, ref _isSelected, value);
      }
    }
    #endregion

    #region event handlers

    private void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
    {
      // Details is re-raised because its text depends on the current length units.
      RaisePropertyChanged(() => Details);
    }

    /// <summary>Monitor changes to the underlying EntityVisual's Virtual Selection.</summary>
    /// <remarks>IMPORTANT: This event might not be raised on the UI thread.</remarks>
    private void Visual_IsVirtuallySelectedChanged(object sender, EventArgs e)
    {
      // This runs on whichever thread raised the event, so the IsSelected change notification may
      // also be raised off the UI thread.
      IsSelected = Visual.IsVirtuallySelected;
    }
    #endregion

    #region mouse events

    ///<summary>Notifies the object that the mouse has entered the area controlled by the visual.</summary>
    /// <param name="e">The MouseEventArgs that contains the event data.</param>
    public void OnMouseEnter(MouseEventArgs e)
    {
      // Selected or virtually selected visuals keep their selection appearance; hover highlighting
      // is skipped so it cannot overwrite or clear that state.
      if (Visual.IsSelected || Visual.IsVirtuallySelected) 
      {
        return;
      }

      Visual.HighlightGeometry(Editor.EditingSource.SettingsSource.PatternEditorSettings, true);
      // The canvas may be null, in which case the highlight change is applied to the visual but
      // not redrawn yet.
      Editor.Canvas?.Render();
    }

    ///<summary>Notifies the object that the mouse has exited the area controlled by visual.</summary>
    /// <param name="e">The MouseEventArgs that contains the event data.</param>
    public void OnMouseLeave(MouseEventArgs e)
    {
      // This must mirror the check in OnMouseEnter. Otherwise leaving a row could remove the look
      // of a visual that was selected while the mouse was over it.
      if (Visual.IsSelected || Visual.IsVirtuallySelected) 
      {
        return;
      }

      Visual.HighlightGeometry(Editor.EditingSource.SettingsSource.PatternEditorSettings, false);
      Editor.Canvas?.Render();
    }

    /// <summary>Called when the underlying element in the Workflow Explorer receives a double-click event.</summary>
    /// <param name="e">Event data for the double-click event.</param>
    /// <remarks>
    /// Disables the double-click interaction for right and middle mouse buttons.
    /// On a valid double-click, this method deselects any other selected visuals, and selects only the underlying double-clicked Visual.
    /// </remarks>
    public void OnDoubleClick(MouseButtonEventArgs e)
    {
      // Only a left-button double-click selects; right and middle double-clicks are ignored so
      // they cannot change the selection.
      if (e.ChangedButton != MouseButton.Left)
      {
        return;
      }

      // Invalid entities are never selected from the list; the user gets an error box instead and
      // the selection is left unchanged.
      if (HasErrors)
      {
        Core.UniformMessageBox.ShowError(Editor.EditingSource.EditorWindow, Resources.InvalidElementDataErrorMessage);
        return;
      }

      // This cast assumes the editor is a PatternEditor; any other IPatternEditor implementation
      // throws an InvalidCastException here.
      var pe = (PatternEditor)Editor;
      var entities = new[] { Visual.Entity };
      var report = new SelectEntitiesReport(entities);
      // With nothing selected, toggling the single entity selects it. Otherwise the current
      // selection is replaced, so the double-clicked entity ends up as the only selected one.
      if (pe.EntityVisuals.Selected.Count == 0)
      {
        pe.ToggleEntitySelectionState(entities, report);
      }
      else
      {
        pe.ReplaceEntitySelectionState(entities, report);
      }

      // The panel is refreshed after the selection change so the displayed content matches the new
      // selection.
      pe.RefreshPanelContent();
    }
    #endregion

    #region support methods

    /// <summary>Formats a length in the current length units.</summary>
    /// <param name="length">The length to format.</param>
    /// <returns>String.</returns>
    protected string GetFormattedLengthValue(double length)
    {
      var value = Editor.EditingSource.SettingsSource.LengthConverter.FromNative(length);
      // The number is formatted with the current culture, so the decimal separator follows the
      // user's locale. For example, 1.5 may show as "1,5".
      return value.ToString(LengthUnitsConverter.GetFormat(), CultureInfo.CurrentCulture);
    }
    #endregion
  }
}
