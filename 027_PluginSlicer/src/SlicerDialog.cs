using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Cycles;
using Quaneren.Core.ExtendedProperties;
using Quaneren.Core.Geometry;
using Quaneren.Core.Graphs;
using Quaneren.Core.Imaging;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Slicer;
using Quaneren.Presentation.Core;
using Plugin.Slicer.Composition;
using Plugin.Slicer.Model;
using Plugin.Slicer.Properties;
using Unity;
using Unity.Lifetime;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Plugin.Slicer {

    /// <summary>
    /// Entry point for slicing: checks the pattern's perimeter, then runs the modal slicer window
    /// and returns the pieces.
    /// </summary>
    public class SlicerDialog {

        /// <summary>
        /// This validates that the specified pattern is valid for slicing
        /// </summary>
        public static Pattern GetPatternValidForSlicing(Pattern pattern, ReadOnlyDictionary<Quaneren.Core.Layer, ToolReference> toolReferences) {

            // Conjecture is that if the perimeter type is not closed we are good to go
            if (pattern.PerimeterType == PerimeterType.Box) {
                // A pattern with no perimeter type is passed through unchecked.
                return pattern;
            }

            // Measure perimeter
            var perimeterResult = pattern.GetGroupedEntities(DirectionConstraint.None, CycleGroups.Perimeter, 0.011);
            var perimeter       = perimeterResult.Perimeter;
            if (!perimeterResult.PerimeterIsClosed) {
                UniformMessageBox.ShowInformation(Resources.CantSlicePatternNoPerimeter);
                return null;
            }
            
            // If we found an entity that doesn't have tool data that indicates it's a perimeter entity, give the user the chance to 
            // fix that, or proceed with things as they are.  Note that we're only checking the visible layer, so when a seam is present
            // the seam's first or second layer must have the perimeter set.
            bool foundNonPerimeterEntity = perimeter.Any((e) => e.HasSeam && (!toolReferences.ContainsKey(e.Seam.Layer) || toolReferences[e.Seam.Layer].ProcessType != ProcessType.Cut) ||
                                                               !e.HasSeam && (!toolReferences.ContainsKey(e.Layer)     || toolReferences[e.Layer].ProcessType     != ProcessType.Cut)   );

            if (foundNonPerimeterEntity) {

                MessageBoxResult result = UniformMessageBox.ShowConfirmation(Resources.CantSlicePatternWrongPerimeter, MessageBoxButton.YesNo, null);
                if (result == MessageBoxResult.No) {
                    return null;
                }

                // The fix is applied to a clone, so the caller's pattern stays unchanged if
                // slicing is later cancelled.
                var clonedPattern = pattern.Clone();

                // Get the perimeter entity layer
                Quaneren.Core.Layer perimeterLayer;
                // Reuses the layer of the first entity already on a perimeter tool, so the whole
                // perimeter ends up on one layer.
                var firstPerimeterEntityFound = perimeter.FirstOrDefault((e) => e.HasSeam && toolReferences.ContainsKey(e.Seam.Layer) && toolReferences[e.Seam.Layer].ProcessType == ProcessType.Cut ||
                                                                               !e.HasSeam && toolReferences.ContainsKey(e.Layer)     && toolReferences[e.Layer].ProcessType     == ProcessType.Cut );
                // If we didn't find a perimeter entity, just apply it to the first one we can.  We know it's close because the perimeter measured as closed, so
                // we can apply it anywhere.
                if (firstPerimeterEntityFound == null) {
                    // If no tool reference has the perimeter process type, the user is told and nothing is sliced.
                    perimeterLayer = toolReferences.FirstOrDefault((t) => t.Value.ProcessType == ProcessType.Cut).Key;
                    if (perimeterLayer == null) {
                        UniformMessageBox.ShowInformation(string.Format(Resources.CantSlicePattern, pattern.Name));
                        return null;
                    }
                }
                // We found a perimeter, so use that layer
                else {
                    perimeterLayer = firstPerimeterEntityFound.HasSeam ? firstPerimeterEntityFound.Seam.Layer : firstPerimeterEntityFound.Layer;
                }

                SlicerUtilities.ConvertPerimeterLayer(clonedPattern, perimeterLayer, toolReferences);
                return clonedPattern;
            }

            return pattern;
        }

        /// <summary>
        /// Replaces every seamed entity with plain entities for both sides, using the grouped
        /// cycles of all groups.
        /// </summary>
        private static Pattern PatternWithSeamsAsEntities(Pattern pattern) {

            // Get pattern perimeter
            var perimeterResult = pattern.GetGroupedEntities(DirectionConstraint.None, CycleGroups.All, 0.011);

            // Now get all of the entities that have seams
            var seams = pattern.Entities.ContinuousEntities.Where((e) => e.HasSeam);

            // Convert seams into entities for both sides
            (var originalEntites, var convertedEntities) = Seam.ConvertSeamsToEntities(perimeterResult, seams);

            // Now remove the original entities and add the new entities
            var newEntities = pattern.Entities;
            // Originals are removed before the converted entities are added, so no seam appears
            // twice.
            newEntities.RemoveRange(originalEntites);
            newEntities.AddRange(convertedEntities);
            
            // Return the pattern with the new entities
            return pattern.With(entities: newEntities);

        }

        /// <summary>
        /// Asks the user for the slicing parameters and then runs slicing on the specified pattern
        /// </summary>
        /// <param name="dataContainer"></param>
        /// <param name="pattern">Pattern to slice</param>
        /// <param name="contentRenderedHandler">(optional) When specified will be called after the slicer dialog is displayed</param>
        public static ReadOnlyCollection<Pattern> ShowDialog(SlicerDataContainer dataContainer, Pattern pattern, EventHandler contentRenderedHandler) {

            // Update pattern to reflect seams as entities in the perimeter.  Currently the Slicer only supports slicing up to a maximum number of entities, and it's
            // far easier to determine the number of convex faces created by slicing using seamless entities as opposed to converting entities into seams.
            pattern = PatternWithSeamsAsEntities(pattern);
            
            // Assemble view model context
            var dialogContext = new SlicerWindowContext(dataContainer, pattern);

            // Assemble view
            var dialog = new SlicerWindow {
                DataContext = dialogContext
            };

            // The context needs the window reference before the window is set up and shown.
            dialogContext.SlicerWindow = dialog;
            // The ribbon and the slice view are handed to the context, which keeps the view and
            // binds the ribbon manager to the ribbon.
            dialogContext.InterfaceWithView("SlicerWindowRibbon", dialog.Ribbon);
            dialogContext.InterfaceWithView("SlicerViewToViewModel", dialog.Dock.Workspace.SlicerView);

            dialog.SetupWindow(dataContainer.Settings);

            // Registered as container-controlled singletons so commands resolving these types get
            // this dialog and context.
            ((IUnityContainer)ApplicationContainer.Default).RegisterInstance(typeof(SlicerWindow),        null, dialog,        new ContainerControlledLifetimeManager());
            ((IUnityContainer)ApplicationContainer.Default).RegisterInstance(typeof(SlicerWindowContext), null, dialogContext, new ContainerControlledLifetimeManager());
            ApplicationContainer.Default.CurrentWindow = dialog;

            if (contentRenderedHandler != null) {
                // Attached before ShowDialog, because ShowDialog blocks until the window closes.
                dialog.ContentRendered += contentRenderedHandler;
            }

            // Show view
            bool? dialogResult = dialog.ShowDialog();
            // Return the sliced pattern if the user ran Slice; otherwise return null
            if (dialogResult == true) {
                // The slices are stored on the seam-converted pattern, not on the one the caller
                // passed in.
                pattern.Slices = dialogContext.SlicerModel.Slices;
                return dialogContext.SlicedPattern.AsReadOnly();
            }
            // Null means the user closed without slicing.
            return null;
        }

    }

}
