/*
 * Holds a settable, change-notifying list of seam presets, together with the serialization element
 * for that list. A new instance starts with five default presets, or with a copy of the presets it
 * is given. Each read of PresetsDefault builds a new list, so instances never share their default
 * list.
 */
using System.Collections.Generic;
using Quaneren.Core;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using System.Linq;

namespace Quaneren.Presentation.Core.Editors
{
  public class SeamPresetCollectionData : ObservableObject
  {
    // objects
    private List<SeamPresetData> _presets = PresetsDefault;

    public SeamPresetCollectionData()
    {
    }


    public SeamPresetCollectionData(IEnumerable<SeamPresetData> presets)
    {
      // ToList copies the sequence, so later changes to the caller's collection do not reach this
      // object. A null argument throws.
      _presets = presets.ToList();
    }


    /// <summary>
    /// Five seams with widths from 0.25 to 1.25 in steps of 0.25, all using mark tool 0. Only the
    /// first one is active.
    /// </summary>
    private static IEnumerable<SeamPresetData> GetDefaultPresets()
    {
      var reference = new ToolReference(ProcessType.Mark, 0);

      yield return new SeamPresetData(Properties.Resources.Seam + " 1", 0.25, reference, true);
      yield return new SeamPresetData(Properties.Resources.Seam + " 2", 0.5, reference);
      yield return new SeamPresetData(Properties.Resources.Seam + " 3", 0.75, reference);
      yield return new SeamPresetData(Properties.Resources.Seam + " 4", 1.0, reference);
      yield return new SeamPresetData(Properties.Resources.Seam + " 5", 1.25, reference);
    }


    public static List<SeamPresetData> PresetsDefault
    {
      get { return GetDefaultPresets().ToList(); }
    }


    public List<SeamPresetData> Presets
    {
      get { return _presets; }
      set { Set(() => Presets, ref _presets, value); }
    }

    /// <summary>
    /// The serialized element is keyed by the field name "_presets". Its default is produced by a
    /// factory, so each use gets a fresh list.
    /// </summary>
    public static readonly AtomicElement<List<SeamPresetData>> PresetsElement = new AtomicElement<List<SeamPresetData>>(
      nameof(_presets),
      () => PresetsDefault,
      new AtomicVersion<List<SeamPresetData>>(1, SeamPresetCollectionDataXml.Constants.V0001.Presets, SeamPresetDataXml.ObjectBuilder.BuildList, SeamPresetDataXml.ElementBuilder.BuildFromList)
    );
  }
}
