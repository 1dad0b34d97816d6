/*
 * Collects the text, barcode and font entities from the given patterns and wraps each in a
 * properties context. It then shows them in a modal editing window owned by the main window. If
 * there are no such entities, it shows an information message instead. The edited contexts come
 * back only when the window closes with OK.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Project.Properties;
using PatternConst = Quaneren.Core.Pattern;

namespace Quaneren.Presentation.Project.Features.ModifyText
{
  public static class ModifyTextEntitiesDialog
  {
    public static bool ShowDialog(IReadOnlyList<PatternConst> patterns, IPresentationSettingsSource settingsSource, IToolCollectionSource toolCollectionSource, ReadOnlyDictionary<Quaneren.Core.Layer, ToolReference> toolReferences, out IReadOnlyList<ModifyTextEntitiesPropertiesContext> results)
    {
      // Each kind of entity is gathered across every pattern, so entities from all patterns are
      // edited together.
      var textEntities = patterns.SelectMany(p => p.Entities.OfType<TextEntity>()).ToList();
      var barcodeEntities = patterns.SelectMany(p => p.Entities.OfType<BarcodeEntity>()).ToList();
      var fontEntities = patterns.SelectMany(p => p.Entities.OfType<FontEntity>()).ToList();

      // In the empty case the window is never created, results is null and the caller gets false.
      if (!textEntities.Any() && !barcodeEntities.Any() && !fontEntities.Any())
      {
        UniformMessageBox.ShowInformation(Application.Current.MainWindow, Resources.NoTextEntitiesOnPatterns);
        results = null;
        return false;
      }

      var tools = toolCollectionSource.GetToolCollection();
      // The contexts are ordered text first, then barcode, then font. All of them share the one
      // tool collection fetched above.
      var entityContexts = textEntities
        .Select(e => new ModifyTextEntitiesPropertiesContext(e, toolReferences, tools))
        .Concat(barcodeEntities.Select(e => new ModifyTextEntitiesPropertiesContext(e, toolReferences, tools)))
        .Concat(fontEntities.Select(e => new ModifyTextEntitiesPropertiesContext(e, toolReferences, tools)))
        .ToList();

      var windowContext = new ModifyTextEntitiesWindowContext(settingsSource, entityContexts, tools);

      var window = new ModifyTextEntitiesWindow
      {
        DataContext = windowContext,
        Owner = Application.Current.MainWindow
      };

      // A dialog closed without accepting returns null, which counts as cancel.
      bool okPressed = window.ShowDialog() ?? false;
      results = okPressed ? windowContext.Items : null;

      // Cleanup runs on both the OK and cancel paths. It runs only after Items has been read into
      // results.
      windowContext.Cleanup();

      return okPressed;
    }
  }
}
