/*
 * Turns a pass of nested drawing entities into motion-control elements, grouped into MotionCopy
 * blocks. Entities are first flattened into PlottableEntity items, with splines, ellipses,
 * polylines, rectangles and some discrete entities split into simpler pieces. A first pass over
 * that list drops invalid entities and applies repairs. It also picks a print mode and nozzle row
 * for each entity and shifts it for tool offset and print-head offsets. A second pass walks the
 * list while tracking tool up/on state, the last print mode, nozzle row and glyph index, and emits
 * travel moves, turns, tool and printer commands and each entity's geometry. Optional fillets then
 * round corners between consecutive lines, and a job-end command closes the last group.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting;
using Quaneren.Core.Plotting.Printing;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.MotionControl.Engine.Elements;
using System;
using System.Collections.Generic;
using System.Linq;
using Command = Quaneren.MotionControl.Engine.Elements.Command;
using Line = Quaneren.MotionControl.Engine.Elements.Line;
using Point = Quaneren.MotionControl.Engine.Elements.Point;

namespace Quaneren.MotionControl.Engine.ElementGeneration
{
    /// <summary>
    /// Every member is static: the state of a generation run lives in local variables of
    /// GenerateElements and in its ref and out parameters.
    /// </summary>
    public class ElementGenerator
    {
        /// <summary>
        /// GlyphWithPrinter is chosen for outline glyphs on any tool, SinglePrint for other
        /// entities on an inkjet tool, and NotPrinting for the rest. The mode is handed to each
        /// PlottableEntity and read back in the second pass.
        /// </summary>
        public enum PrintMode { GlyphWithPrinter, SinglePrint, NotPrinting }
        /// <summary>
        /// Holds the nozzle row chosen for a printing entity; NotPrinting is used when the entity
        /// does not print. A change of row between printed entities emits the row-switch command.
        /// </summary>
        public enum PrintNozzleRow { RowA, RowB, NotPrinting }


        /// <summary>
        /// Continuous entities are tested first, so they are always split and kept whatever the
        /// config says. Discrete entities are kept only when config.PlotDiscreteEntities is set.
        /// Anything else yields an empty sequence and is dropped from the job.
        /// </summary>
        public static IEnumerable<PlottableEntity> GetPlottableEntities(Entity entity, PlotPatternInfo patternInfo, ElementGeneratorConfig config, ToolMap toolMap)
        {
            if (entity is ContinuousEntity continuous)
                return GetSupportedContinuousEntities(continuous, patternInfo);

            if (config.PlotDiscreteEntities && entity is DiscreteEntity discrete)
                return GetSupportedDiscreteEntities(discrete, toolMap, patternInfo);

            return new PlottableEntity[0];
        }


        /// <summary>
        /// Flattens the pass block by block, pattern element by pattern element and entity by
        /// entity, so the pass's order becomes the plotting order. Each entity keeps the
        /// PatternInfo of the pattern element it came from.
        /// </summary>
        public static List<MotionCopy> GenerateElements(
            TablePass<Entity> pass,
            ToolMap toolMap,
            IPlottingCommandSettings settings,
            ElementGeneratorConfig config,
            List<ToolInstance> toolInstances,
            Dictionary<Layer, int> layerToToolInstanceMap,
            PrinterInfo printerInfo,
            out Point2d finalLocation,
            out Tool finalTool,
            ref Point2d thetaVector,
            bool includeJobEndCommand = true,
            bool skipFirstMove = false)
        {
            // Some source entities become several plottable entities, and this list collects all
            // of them in order.
            var sortedEntities = new List<PlottableEntity>();

            foreach (PatternGroupingList<Entity> block in pass)
                foreach (PatternElements<Entity> patternElement in block)
                    foreach (Entity entity in patternElement)
                        sortedEntities.AddRange(
                            GetPlottableEntities(entity, patternElement.PatternInfo, config, toolMap)
                        );
            
            // The pass's HorizontalVerticalSortingEnabled flag is passed on because vertical-line
            // gripper handling depends on it.
            return GenerateElements(
                sortedEntities, 
                toolMap,
                settings,
                pass.SortingOptions.HorizontalVerticalSortingEnabled,
                config, 
                toolInstances, 
                layerToToolInstanceMap,
                printerInfo,
                out finalLocation, 
                out finalTool, 
                ref thetaVector, 
                includeJobEndCommand, 
                skipFirstMove);
        }

        /// <summary>
        /// Precondition: every entity's Layer must be a key in both layerToToolInstanceMap and
        /// toolMap, and the mapped index must be valid for toolInstances, or the lookups throw.
        /// sortedEntities is changed in place: entries are removed or replaced. With an empty list
        /// this returns an empty list, finalLocation stays at Point2d.Zero and finalTool stays
        /// null.
        /// </summary>
        public static List<MotionCopy> GenerateElements(
            List<PlottableEntity> sortedEntities,
            ToolMap toolMap,
            IPlottingCommandSettings settings,
            bool horizontalVerticalSortingEnabled,
            ElementGeneratorConfig config,
            List<ToolInstance> toolInstances,
            Dictionary<Layer, int> layerToToolInstanceMap,
            PrinterInfo printerInfo,
            out Point2d finalLocation,
            out Tool finalTool,
            ref Point2d thetaVector,
            bool includeJobEndCommand = true,
            bool skipFirstMove = false)
        {
            // A new manager is created on each call, so nozzle and glyph-line progress starts
            // again from settings.SelectedPrinterNozzleRow for every call.
            var printerNozzleManager = new PrinterNozzleManager(settings.SelectedPrinterNozzleRow);

            // Update repaired entities and remove ones that have too many errors
            for (int entityIndex = 0; entityIndex < sortedEntities.Count; entityIndex++)
            {
                // The index is stepped back after each RemoveAt so that the entry that slides into
                // the freed slot is still checked.
                PlottableEntity plottableEntity = sortedEntities[entityIndex];
                // Validity is checked before any repair, so an invalid entity is removed without a
                // repair attempt.
                if (!plottableEntity.Entity.IsValid())
                {
                    sortedEntities.RemoveAt(entityIndex);
                    entityIndex--;
                    continue;
                }

                // If TryRepairEntity returns false the entity is left as it is. If it returns
                // true, a non-null result replaces the entity and a null result removes it.
                if (plottableEntity.Entity is IRepairableEntity repairableEntity
                    && repairableEntity.TryRepairEntity(out ContinuousEntity newEntity))
                {
                    if (newEntity != null)
                    {
                        // The replacement keeps the original ParentPatternInfo. The local is
                        // re-read because the later transform must act on the repaired entity, not
                        // on the old one.
                        sortedEntities[entityIndex] = new PlottableEntity(newEntity, sortedEntities[entityIndex].ParentPatternInfo);
                        plottableEntity = sortedEntities[entityIndex];
                    }
                    else
                    {
                        sortedEntities.RemoveAt(entityIndex);
                        entityIndex--;
                        continue;
                    }
                }

                // The tool instance index from this map is also used as the tool index on every
                // emitted command.
                int entityToolInstanceIndex = layerToToolInstanceMap[plottableEntity.Entity.Layer];
                ToolInstance entityToolInstance = toolInstances[entityToolInstanceIndex];
                Tool entityTool = toolMap[plottableEntity.Entity.Layer];

                bool isInkjet = entityTool.ProcessType == ProcessType.Inkjet;
                // isOutline is checked before isInkjet, so an outline glyph gets GlyphWithPrinter
                // even on an inkjet tool. Only a non-outline entity on an inkjet tool gets
                // SinglePrint.
                bool isGlyph = PrintingUtilities.IsGlyphing(plottableEntity.Entity, entityTool, out bool isOutline);

                PrintMode entityPrintMode;
                if (isOutline)
                    entityPrintMode = PrintMode.GlyphWithPrinter;
                else if (isInkjet)
                    entityPrintMode = PrintMode.SinglePrint;
                else
                    entityPrintMode = PrintMode.NotPrinting;

                // Translations build up in entityTransform. isTransformed records whether any were
                // added, so entities with no shift go through CalculateEntitySettings instead of
                // Transform.
                var entityTransform = new Transform2d();
                bool isTransformed = false;

                // The tool offset is subtracted. For example, an offset of (1, 0.5) moves the
                // entity by (-1, -0.5).
                if (entityToolInstance.Offset.Length > 0)
                {
                    isTransformed = true;
                    entityTransform.Translate(-entityToolInstance.Offset.ToPoint2d());
                }

                int printerGlyphIndex = -1;
                PrintNozzleRow printRowForEntity = PrintNozzleRow.NotPrinting;

                if (entityPrintMode != PrintMode.NotPrinting)
                {
                    // The manager moves on once for each printing entity, before the row is read,
                    // so the row reflects the state after that step.
                    printerNozzleManager.TryGoToNextNozzle();

                    printRowForEntity = printerNozzleManager.IsUsingNozzleRowA ? PrintNozzleRow.RowA : PrintNozzleRow.RowB;

                    // correctPrinterOffsetBug is true when no printer info is given or its Version
                    // is below PrintingUtilities.NozzleRowOffsetFixVersion. It only changes
                    // SinglePrint offsets.
                    bool correctPrinterOffsetBug = printerInfo == null || printerInfo.Version < PrintingUtilities.NozzleRowOffsetFixVersion;

                    switch (entityPrintMode)
                    {
                        case PrintMode.GlyphWithPrinter:

                            // A glyph always gets PrintHeadGlyphOffset. A glyph line index above
                            // zero then adds 0.040 per line in Y, so index 3 adds 0.120 and
                            // indexes 0 and -1 add nothing. Row A adds 0.1575 in X whatever the
                            // printer version.
                            printerGlyphIndex = printerNozzleManager.CurrentGlyphLineIndex;
                            isTransformed = true;
                            entityTransform.Translate(PrintingUtilities.PrintHeadGlyphOffset);
                            if (printerGlyphIndex > 0)
                                entityTransform.Translate(0, 0.040 * printerGlyphIndex);

                            // The distance recorded in the manager is the arc length for
                            // continuous glyph entities. Other glyph entity types record nothing.
                            if (plottableEntity.Entity is ContinuousEntity continuousEntity)
                                printerNozzleManager.AddPrintedDistance(continuousEntity.GetArcLength());

                            if (printRowForEntity == PrintNozzleRow.RowA)
                            {
                                isTransformed = true;
                                entityTransform.Translate(0.1575, 0);
                            }

                            break;

                        case PrintMode.SinglePrint:

                            // The recorded distance is the text width times the number of 0.5-high
                            // bands in the text height. A height of 1.2 gives ceil(2.4) = 3, so
                            // three widths are recorded.
                            if (plottableEntity.Entity is IDiscreteTextEntity discreteText)
                                printerNozzleManager.AddPrintedDistance(discreteText.GetBounds().Width * Math.Ceiling(discreteText.GetTextHeight() / .5));

                            // When correctPrinterOffsetBug holds, row A moves +0.1575 in X and row
                            // B moves -0.1575. Otherwise neither row is shifted, and the break
                            // below leaves the switch early.
                            if (printRowForEntity == PrintNozzleRow.RowA)
                            {
                                if (!correctPrinterOffsetBug)
                                    break;

                                isTransformed = true;
                                entityTransform.Translate(0.1575, 0);
                            }
                            else if (printRowForEntity == PrintNozzleRow.RowB)
                            {
                                if (correctPrinterOffsetBug)
                                {
                                    isTransformed = true;
                                    entityTransform.Translate(-0.1575, 0);
                                }
                            }

                            break;
                    }
                }

                // Only Transform receives the glyph index and nozzle row. An entity goes to
                // CalculateEntitySettings when it does not print, or when it is a SinglePrint
                // entity with correctPrinterOffsetBug false and a zero tool offset.
                if (isTransformed)
                    plottableEntity.Transform(entityTransform, isGlyph, entityPrintMode, printerGlyphIndex, printRowForEntity);
                else
                    plottableEntity.CalculateEntitySettings(isGlyph, entityPrintMode);
            }

            // Second pass. Each MotionCopy is a run of elements joined without a significant gap,
            // and new elements are always appended to the last group.
            var elementGroups = new List<MotionCopy>();

            // This holds the end point of the previous entity, taken from ToElements. It starts at
            // the origin, so the first travel move starts from (0, 0).
            var prevEndVector = Point2d.Zero;
            // True when the previous entity ended tangent to this one with the same tool.
            // TryMoveToElement then skips the stop-and-turn.
            bool lastElementTangent = false;
            // toolIsUp and isToolOn are set together with the commands: 1 and 2 for up and down,
            // and 3 and 4 for on and off.
            bool toolIsUp = true;
            bool isToolOn = false;

            // The three last-printed values are only updated to printing values. They keep their
            // last value across non-printing entities, so a change is detected between printed
            // entities even when plain cuts come between them.
            PrintMode lastPrintedType = PrintMode.NotPrinting;
            bool inSinglePrintRun = false;
            PrintNozzleRow lastPrintedNozzleRow = PrintNozzleRow.NotPrinting;
            int lastPrintedGlyphIndex = -1;

            finalLocation = prevEndVector;
            finalTool = null;
            // This stays -1 until an entity with a steered tool profile has been processed.
            int lastSteeredIndex = -1;

            for (int entityIndex = 0; entityIndex < sortedEntities.Count; entityIndex++)
            {
                PlottableEntity entity = sortedEntities[entityIndex];
                // The gripper is dropped only when sorting was horizontal/vertical, the setting is
                // on and the entity is a vertical line.
                bool dropGripperForElement = horizontalVerticalSortingEnabled && settings.DropGripperWhenPlottingVerticalLines && entity.IsVerticalLine;
                int entityToolInstanceIndex = layerToToolInstanceMap[entity.Entity.Layer];
                ToolInstance entityToolInstance = toolInstances[entityToolInstanceIndex];
                Tool entityTool = toolMap[entity.Entity.Layer];

                bool isLastTriggerOn = false;
                bool colorChanged = false;
                bool nozzleRowChanged = false;

                // Before any steered entity, the instance's full ThetaAdjustment is used. After
                // one, a steered tool that differs from the last steered tool uses the difference:
                // 0.25 minus 0.1 gives 0.15. Every other case uses 0.
                double adjustedThetaAdjustment = entityToolInstance.ThetaAdjustment;

                if (entityIndex > 0)
                {
                    PlottableEntity lastPlottable = sortedEntities[entityIndex - 1];
                    // Tool instance indexes are compared, not layers, so two layers mapped to the
                    // same instance do not count as a colour change.
                    if (layerToToolInstanceMap[lastPlottable.Entity.Layer] != entityToolInstanceIndex)
                        colorChanged = true;

                    if (lastSteeredIndex >= 0)
                    {
                        int lastSteeredToolInstanceIndex = layerToToolInstanceMap[sortedEntities[lastSteeredIndex].Entity.Layer];
                        if (lastSteeredToolInstanceIndex != entityToolInstanceIndex && entityToolInstance.Profile.IsSteered)
                            adjustedThetaAdjustment -= toolInstances[lastSteeredToolInstanceIndex].ThetaAdjustment;
                        else
                            adjustedThetaAdjustment = 0;
                    }

                    // Both glyph indexes must be set (0 or more) and differ. A glyph entity that
                    // follows non-glyph printing therefore does not set this flag.
                    if (entity.PrintMode == PrintMode.GlyphWithPrinter 
                        && lastPrintedGlyphIndex >= 0 
                        && entity.PrinterGlyphIndex >= 0 
                        && lastPrintedGlyphIndex != entity.PrinterGlyphIndex)
                    {
                        isLastTriggerOn = true;
                    }
                    // The row change flag needs a printed row on both sides, so the first printing
                    // entity never sets it.
                    if (entity.PrintMode != PrintMode.NotPrinting
                        && lastPrintedNozzleRow != PrintNozzleRow.NotPrinting
                        && entity.PrintNozzleRow != PrintNozzleRow.NotPrinting
                        && lastPrintedNozzleRow != entity.PrintNozzleRow)
                    {
                        nozzleRowChanged = true;
                    }
                }
                else
                {
                    // if this is the first entity, make sure its color is sent
                    colorChanged = true;
                }

                // Make a new element group if there's a significant gap between entities

                if (entityIndex == 0 || entity.Start.DistanceTo(prevEndVector) > config.LinearPulseDistance)
                    elementGroups.Add(new MotionCopy(new List<MotionElement>(), entity.ParentPatternInfo));

                // Move to start of next entity if needed

                Point2d thetaVectorToUse = entityToolInstance.Profile.IsSteered ? thetaVector : GetZeroThetaVector();
                
                // Steered tools turn from the caller's thetaVector to the entity's StartVector.
                // Other tools pass (1, 0) for both vectors, so their turn amount comes from the
                // theta adjustment. skipFirstMove suppresses only the first entity's travel line,
                // and distanceMoved stays 0 whenever no travel line is added.
                IReadOnlyCollection<MotionElement> elements = TryMoveToElement(config, prevEndVector, entity.Start, thetaVectorToUse, entityToolInstance.Profile.IsSteered ? entity.StartVector : thetaVectorToUse, adjustedThetaAdjustment, lastElementTangent, entityToolInstanceIndex, entityIndex == 0 & skipFirstMove, out double distanceMoved);

                // When there is no travel and no colour, glyph or row change, the entity continues
                // where the previous one ended; the tool is only lowered if it is up.
                if (elements.Any() || colorChanged || isLastTriggerOn || nozzleRowChanged)
                {
                    var entityTool2 = toolMap[entity.Entity.Layer];
                    var isToolProcessTypeInkJet = entityTool2.ProcessType == ProcessType.Inkjet;
                    // The previous entity's tool index and UpDelay are used here because the tool
                    // that must be lifted is the one that drew that entity. The target group may
                    // be the new one just opened, so these commands can start a new group.
                    if (entityIndex > 0 && !toolIsUp)
                    {
                        bool raiseTool = true;

                        PlottableEntity prevEntity = sortedEntities[entityIndex - 1];
                        int prevEntityToolIndex = layerToToolInstanceMap[prevEntity.Entity.Layer];
                        var prevEntityTool = toolMap[prevEntity.Entity.Layer];

                        // After a glyph entity the tool is switched off, with command 4, before it
                        // is lifted. Glyph and inkjet tools are lifted only on a colour change;
                        // any other tool is always lifted.
                        if (prevEntity.IsGlyphing)
                        {
                            elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(4, prevEntityToolIndex, ConsumerType.Gantry), null));
                            isToolOn = false;

                            raiseTool = colorChanged;
                        }
                        else if (prevEntityTool.ProcessType == ProcessType.Inkjet)
                        {
                            raiseTool = colorChanged;
                        }

                        if (raiseTool)
                        {
                            elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(1, prevEntityToolIndex, ConsumerType.Gantry), null));

                            if (config.IncludeToolDelays)
                                elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Delay(toolInstances[prevEntityToolIndex].UpDelay, ConsumerType.Gantry, prevEntityToolIndex), null));

                            toolIsUp = true;
                        }
                    }

                    // Command 8 carries the new instance's Type, and command 9 follows with a DPI
                    // string. A Mark-process InkjetTool sends its DotsPerInch. An inkjet-process
                    // tool sends the printer's DPI, or "600" when printerInfo is null.
                    if (colorChanged)
                    {
                        elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(8, entityToolInstance.Type, 0, entityToolInstanceIndex, ConsumerType.Gantry), null));

                        if (entityTool2.ProcessType == ProcessType.Mark && entityTool2 is InkjetTool inkjetTool)
                        {
                            elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(9, inkjetTool.DotsPerInch.ToString(), 0, entityToolInstanceIndex, ConsumerType.Gantry), null));
                        }
                        else if (isToolProcessTypeInkJet)
                        {
                            // send dpi
                            elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(9, printerInfo?.DPI.ToString() ?? 600.ToString(), 0, entityToolInstanceIndex, ConsumerType.Gantry), null));
                        }
                    }

                    // lastPrintedType is only ever set to a printing mode. printOff can therefore
                    // be true only until a printing entity has passed through this block.
                    bool differentPrintMode = lastPrintedType == PrintMode.GlyphWithPrinter && entity.PrintMode == PrintMode.SinglePrint;
                    bool printTurnedOff = lastPrintedType == PrintMode.SinglePrint && entity.PrintMode == PrintMode.GlyphWithPrinter;
                    bool printOff = lastPrintedType == PrintMode.NotPrinting && isToolProcessTypeInkJet;

                    if (differentPrintMode || printTurnedOff || printOff || isLastTriggerOn || nozzleRowChanged)
                    {
                        // The trigger sequence must start with the tool up, so the current tool is
                        // lifted first if needed.
                        if (!toolIsUp)
                        {
                            elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(1, entityToolInstanceIndex, ConsumerType.Gantry), null));
                            if (config.IncludeToolDelays)
                                elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Delay(toolInstances[entityToolInstanceIndex].UpDelay, ConsumerType.Gantry, entityToolInstanceIndex), null));
                            toolIsUp = true;
                        }

                        // Glyph entities trigger the image number for their glyph index. Every
                        // other print mode uses the fixed trigger "-4". Invariant formatting keeps
                        // the string the same in every culture.
                        string triggerCommand =
                            entity.PrintMode == PrintMode.GlyphWithPrinter
                            ? PrinterNozzleManager.GetCurrentGlyphImageNumber(entity.PrinterGlyphIndex).ToString(System.Globalization.NumberFormatInfo.InvariantInfo)
                            : (-4).ToString(System.Globalization.NumberFormatInfo.InvariantInfo);

                        // A glyph entity reached by a travel of more than 6 counts as an outline
                        // element and always takes the trigger-after-travel branch.
                        bool outlineElement = distanceMoved > 6 && entity.PrintMode == PrintMode.GlyphWithPrinter;

                        // The row-switch command is emitted before the trigger: "-2" for row A and
                        // "-3" for row B.
                        if (nozzleRowChanged)
                        {
                            switch (entity.PrintNozzleRow)
                            {
                                case PrintNozzleRow.RowA:
                                    elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(11, (-2).ToString(System.Globalization.NumberFormatInfo.InvariantInfo), 0, entityToolInstanceIndex, ConsumerType.Gantry), null));
                                    break;

                                case PrintNozzleRow.RowB:
                                    elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(11, (-3).ToString(System.Globalization.NumberFormatInfo.InvariantInfo), 0, entityToolInstanceIndex, ConsumerType.Gantry), null));
                                    break;
                            }
                        }

                        // When travel is 0.4 or more and this is not an outline element, the
                        // trigger and command 3 come before the travel. Otherwise the travel comes
                        // first, followed by a 0.2 shuttle along X. For example, a 3-unit glyph
                        // move takes the first branch, while an 8-unit glyph move or a 0.2 move
                        // takes the second.
                        if (distanceMoved >= 0.4 && !outlineElement)
                        {
                            elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(11, triggerCommand, 0, entityToolInstanceIndex, ConsumerType.Gantry), null));
                            elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(3, entityToolInstanceIndex, ConsumerType.Gantry), null));
                            foreach (MotionElement motionElement in elements)
                                elementGroups[elementGroups.Count - 1].Elements.Add(motionElement);
                        }
                        else
                        {
                            foreach (MotionElement motionElement in elements)
                                elementGroups[elementGroups.Count - 1].Elements.Add(motionElement);
                            elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(11, triggerCommand, 0, entityToolInstanceIndex, ConsumerType.Gantry), null));
                            elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(3, entityToolInstanceIndex, ConsumerType.Gantry), null));

                            // If the print was too short in duration, linear OutlineElements can get stuck.
                            // Move back and forth instead to make sure it doesn't fail.
                            Point linePoint = entity.Start.ToPoint();
                            // The shuttle goes 0.2 in +X from the entity start and then back, so
                            // the head ends where the entity begins.
                            Point lineEnd = linePoint + new Point(.2, 0);
                            elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Line(linePoint, lineEnd, entityToolInstanceIndex, .5), null));
                            elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Line(lineEnd, linePoint, entityToolInstanceIndex, 0), null));
                        }

                        // Every trigger sequence ends with command 4, whichever branch emitted its
                        // elements.
                        elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(4, entityToolInstanceIndex, ConsumerType.Gantry), null));
                    }
                    else
                    {
                        // Without a print transition, only the travel and turn elements are
                        // appended.
                        foreach (MotionElement e in elements)
                            elementGroups[elementGroups.Count - 1].Elements.Add(e);
                    }

                    // Command 12 opens a run of SinglePrint entities and command 13 closes it.
                    // Both are only checked inside this block, so a run is not closed by an entity
                    // that continues without travel or a change.
                    if (entity.PrintMode == PrintMode.SinglePrint && !inSinglePrintRun)
                    {
                        elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(12, entityToolInstanceIndex, ConsumerType.Gantry), null));
                        inSinglePrintRun = true;
                    }
                    else if (entity.PrintMode != PrintMode.SinglePrint && inSinglePrintRun)
                    {
                        elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(13, entityToolInstanceIndex, ConsumerType.Gantry), null));
                        inSinglePrintRun = false;
                    }

                    // The tool is lowered after any print trigger, so the trigger commands run
                    // with the tool up.
                    if (toolIsUp)
                    {
                        elementGroups[elementGroups.Count - 1].Elements.AddRange(EnableAndLowerTool(config, entityToolInstance, entityToolInstanceIndex, dropGripperForElement, ref isToolOn));
                        toolIsUp = false;
                    }

                    // A glyph entity whose tool is off is switched on. For a print glyph, its
                    // image number is sent again just before command 3.
                    if (!isToolOn && entity.IsGlyphing)
                    {
                        if (entity.PrintMode == PrintMode.GlyphWithPrinter)
                        {
                            elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(11, PrinterNozzleManager.GetCurrentGlyphImageNumber(entity.PrinterGlyphIndex).ToString(System.Globalization.NumberFormatInfo.InvariantInfo), 0, entityToolInstanceIndex, ConsumerType.Gantry), null));
                        }
                        elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(3, entityToolInstanceIndex, ConsumerType.Gantry), null));
                        isToolOn = true;
                    }

                    // The last-printed state is only updated inside this block, so an entity that
                    // continues without travel or a change leaves it unchanged.
                    if (entity.PrintMode != PrintMode.NotPrinting)
                        lastPrintedType = entity.PrintMode;

                    if (entity.PrintNozzleRow != PrintNozzleRow.NotPrinting)
                            lastPrintedNozzleRow = entity.PrintNozzleRow;

                    if (entity.PrinterGlyphIndex >= 0)
                        lastPrintedGlyphIndex = entity.PrinterGlyphIndex;
                }
                else if (toolIsUp)
                {
                    // With no travel and no change, the tool is lowered only if it is up, and no
                    // print commands are sent.
                    elementGroups[elementGroups.Count - 1].Elements.AddRange(EnableAndLowerTool(config, entityToolInstance, entityToolInstanceIndex, dropGripperForElement, ref isToolOn));
                    toolIsUp = false;
                }

                // For steered tools, the entity's EndVector is written back through ref
                // thetaVector. The next entity, or the next call, then turns from that heading.
                if (entityToolInstance.Profile.IsSteered)
                {
                    lastSteeredIndex = entityIndex;
                    thetaVector = entity.EndVector;
                }

                // Tangent angle calculations
                bool tangent = false;
                // The next entity counts as tangent only if it uses the same tool instance and
                // starts within LinearPulseDistance. Otherwise the angle change stays 0 and
                // tangent stays false.
                double nextElementAngleChange = 0;
                double distanceToNextElement = 0;
                bool sameTool = false;
                if (entityIndex < sortedEntities.Count - 1)
                {
                    PlottableEntity nextPlottable = sortedEntities[entityIndex + 1];
                    int nextToolIndex = layerToToolInstanceMap[nextPlottable.Entity.Layer];
                    distanceToNextElement = entity.End.DistanceTo(nextPlottable.Start);
                    sameTool = entityToolInstanceIndex == nextToolIndex;
                    if (sameTool && distanceToNextElement < config.LinearPulseDistance)
                    {
                        // The angle from this entity's end heading to the next entity's start
                        // heading is passed to ToRevs. The result is given to ToElements and also
                        // decides tangency.
                        nextElementAngleChange = Utilities.Utilities.ToRevs(GetSignedAngleBetween(entity.EndVector, nextPlottable.StartVector));
                        tangent = Utilities.Utilities.IsWithinTangentTolerance(nextElementAngleChange);
                    }
                }

                // Add this element
                elementGroups[elementGroups.Count - 1].Elements.AddRange(ToElements(entity, config, toolMap, entityToolInstance, entityToolInstanceIndex, nextElementAngleChange, sameTool, distanceToNextElement, ref toolIsUp, ref isToolOn,  out prevEndVector).Select(e => new MotionElement(e, entity)));
                // The entity's elements are tagged with the entity as their parent, which makes
                // them candidates for fillets. ToElements also sets prevEndVector, which is the
                // notch start for a Notch-tool notch.
                lastElementTangent = tangent;
                // Command 14 after the entity pairs with command 15, which EnableAndLowerTool
                // emits before lowering.
                if (dropGripperForElement)
                    elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(14, entityToolInstanceIndex, ConsumerType.Gantry), null));

                // If we're the last entity to be plotted, turn off the tool
                if (entityIndex == sortedEntities.Count - 1)
                {
                    // The last entity switches a glyph tool off and lifts the tool. Only here are
                    // finalLocation and finalTool set.
                    if (entity.IsGlyphing)
                    {
                        elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(4, entityToolInstanceIndex, ConsumerType.Gantry), null));
                        isToolOn = false;
                    }

                    if (!toolIsUp)
                    {
                        elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(1, entityToolInstanceIndex, ConsumerType.Gantry), null));
                        if (config.IncludeToolDelays)
                            elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Delay(entityToolInstance.UpDelay, ConsumerType.Gantry, entityToolInstanceIndex), null));

                        toolIsUp = true;
                    }

                    finalLocation = entity.End;
                    finalTool = entityTool;
                }
            }

            // Fillets are inserted only when enabled and when both the closeness and the minimum
            // radius are above 1e-6.
            if (config.EnableFillets && config.FilletCloseness > 1e-6 && config.FilletMinimumRadius > 1e-6)
            {
                InsertFillets(elementGroups, config);
            }

            // This indexes the last group, so it is only added when at least one group exists. An
            // empty entity list returns an empty job.
            if (includeJobEndCommand && elementGroups.Count > 0)
                elementGroups[elementGroups.Count - 1].Elements.Add(new MotionElement(new Command(0, string.Empty, 0, -1), null));

            // Each group keeps the pattern info of the entity that opened it.
            return elementGroups;
        }

        /// <summary>
        /// The order is: gripper command 15 if requested, then for a tool instance of Type "Drill"
        /// that is off, command 3 with DownDelay, then command 2 with DownDelay. That makes at most
        /// five elements, which matches the list's initial capacity.
        /// </summary>
        private static IReadOnlyCollection<MotionElement> EnableAndLowerTool(ElementGeneratorConfig config, ToolInstance elementTool, int toolIndex, bool dropGripperForElement, ref bool isToolOn)
        {
            var list = new List<MotionElement>(5);

            if (dropGripperForElement)
                list.Add(new MotionElement(new Command(15, toolIndex, ConsumerType.Gantry), null));

            if (!isToolOn && elementTool.Type == "Drill")
            {
                list.Add(new MotionElement(new Command(3, toolIndex, ConsumerType.Gantry), null));
                if (config.IncludeToolDelays)
                    list.Add(new MotionElement(new Delay(elementTool.DownDelay, ConsumerType.Gantry, toolIndex), null));

                isToolOn = true;
            }

            list.Add(new MotionElement(new Command(2, toolIndex, ConsumerType.Gantry), null));
            if (config.IncludeToolDelays)
                list.Add(new MotionElement(new Delay(elementTool.DownDelay, ConsumerType.Gantry, toolIndex), null));

            return list;
        }

        private static IReadOnlyCollection<MotionElement> TryMoveToElement(
            ElementGeneratorConfig config,
            Point2d start,
            Point2d end,
            Point2d initialAngleVector,
            Point2d endAngleVector,
            double thetaAdjustment,
            bool lastElementTangentWithThisElement,
            int affectedToolIndex,
            bool skipXYMove,
            out double distanceMoved)
        {
            var addedElements = new List<MotionElement>();

            // The turn is the angle between the two vectors, passed to ToRevs, plus the theta
            // adjustment. When a travel line is added, it carries this same value.
            double angleChange = Utilities.Utilities.ToRevs(Point.AngleBetween(initialAngleVector.ToPoint(), endAngleVector.ToPoint())) + thetaAdjustment;
            bool addedLine = false;
            distanceMoved = 0;

            double distance = start.DistanceTo(end);
            // Gaps of LinearPulseDistance or less get no travel line and are treated as
            // continuous, matching the grouping test in GenerateElements.
            if (!skipXYMove && distance > config.LinearPulseDistance)
            {
                distanceMoved = distance;
                addedElements.Add(new MotionElement(new InterCopyPath(
                    start.ToPoint(),
                    end.ToPoint(),
                    angleChange,
                    affectedToolIndex), null));
                addedLine = true;
            }

            // A turn of more than 1e-6 gets a StopAndTurn if a travel line was added, if there is
            // any theta adjustment, or if the previous element was not tangent. A tangent
            // continuation with no travel and no adjustment therefore gets no separate turn.
            if (Math.Abs(angleChange) > 1e-6)
            {
                if (addedLine || Math.Abs(thetaAdjustment) > 0 || !lastElementTangentWithThisElement)
                {
                    addedElements.Add(new MotionElement(new StopAndTurn(angleChange, affectedToolIndex), null));
                }
            }

            return addedElements;
        }


        /// <summary>
        /// Each group is scanned for a Line with a parent entity that is not flagged as tangent to
        /// its successor. MetaElements after it are skipped to reach the next drawing element, and
        /// if that is also a Line a fillet is tried. The loop bound is re-read on every step
        /// because the list grows and shrinks.
        /// </summary>
        private static void InsertFillets(IReadOnlyList<MotionCopy> elementGroups, ElementGeneratorConfig config)
        {
            foreach (MotionCopy copy in elementGroups)
            {
                for (int i = 0; i < copy.Elements.Count - 1; i++)
                {
                    MotionElement motionElement = copy.Elements[i];
                    if (motionElement.ParentEntity == null || motionElement.Element.IsNextElementTangent)
                        continue;

                    if (motionElement.Element is Line line)
                    {
                        int index = i + 1;
                        while (index < copy.Elements.Count && copy.Elements[index].Element is MetaElement)
                            index++;

                        // If only MetaElements remain after the line, there is nothing to fillet
                        // and the scan of this group ends.
                        if (index > copy.Elements.Count - 1)
                            break;

                        MotionElement motionElement2 = copy.Elements[index];
                        if (motionElement2.Element is Line line2 && TryCreateTangentArc(config, line, line2, out var first, out var fillet, out var second))
                        {
                            copy.Elements[i] = new MotionElement(first, motionElement.ParentEntity);
                            // On success, both lines are replaced by their trimmed segments and
                            // the MetaElements between them are removed. The arc is inserted after
                            // the first segment, and i is stepped past it so the trimmed second
                            // segment is checked against the line after it.
                            copy.Elements[index] = new MotionElement(second, motionElement2.ParentEntity);
                            if (index - i > 1)
                                copy.Elements.RemoveRange(i + 1, index - i - 1);
                            // The fillet has no parent entity, so it is never the start of a later
                            // fillet.
                            copy.Elements.Insert(i + 1, new MotionElement(fillet, null));
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Attempts to construct a fillet between two lines.
        /// This fillet is tangent to the first entity's direction, and tangent to the second entity's direction.
        /// The fillet is chosen as big as possible while keeping the separation between the fillet's midpoint and the original corner point
        /// within the fillet closeness.
        /// </summary>
        private static bool TryCreateTangentArc(ElementGeneratorConfig config,
            Line first,
            Line second,
            out Line firstSegment,
            out Arc fillet,
            out Line secondSegment)
        {
            // All outputs are set to null first, so every false return leaves them null.
            firstSegment = null;
            fillet = null;
            secondSegment = null;

            // Only lines with the same tool index can be joined by an arc.
            if (first.ToolIndex != second.ToolIndex)
                return false;

            Point start1 = first.Start;
            Point end1 = first.End;
            Point end2 = second.End;

            // The shorter line's length is measured from the corner along the longer line, and the
            // distance from that point to the far end of the shorter line is taken. With
            // (0,0)→(2,0) then (2,0)→(2,5), the point is (2,2) and the result is √8 ≈ 2.83.
            double intSegmentHalfLength;
            if (first.Length < second.Length)
            {
                var a = end1 + (end2 - end1).Unit() * first.Length;
                intSegmentHalfLength = (a - start1).Length;
            }
            else
            {
                var a = end1 + (start1 - end1).Unit() * second.Length;
                intSegmentHalfLength = (a - end2).Length;
            }

            Point u1 = start1 - end1;
            Point u2 = end2 - end1;
            // u1 points back along the first line and u2 forward along the second, so a straight
            // continuation has an angle of π between them and disp becomes 0. A right angle gives
            // disp = π/4.
            double disp = (Math.PI - Math.Abs(Point.AngleBetween(u1, u2))) * .5;
            if (Math.Abs(disp) < double.Epsilon)
                return false;
            // In the example, 0.5 × 2.83 / sin(π/4) gives a radius of 2.0. A minimum radius above
            // this ends the attempt.
            double maxRadiusForLength = .5 * intSegmentHalfLength / Math.Sin(disp);

            double lowerInsertedRadius = maxRadiusForLength - config.FilletMinimumRadius;
            if (lowerInsertedRadius < 0)
                return false;

            // This works out to the midpoint of the minimum and maximum radius: with 2.0 and 0.1,
            // the search starts at t = 1.05.
            double upperInsertedRadius = maxRadiusForLength - lowerInsertedRadius * .5;
            double t = upperInsertedRadius;

            bool stepDownWasHit = false;
            Arc2d bestArc = null;
            // This tries at most five radii. An arc that passes raises t halfway toward the
            // maximum. The first miss drops t to the minimum radius, and later misses move
            // upperInsertedRadius halfway toward the minimum. bestArc is the most recent arc that
            // passed.
            for (int iterations = 0; iterations < 5; iterations++)
            {
                Arc2d.ArcFilletResult test = Arc2d.Fillet(t, start1.ToPoint2d(), end1.ToPoint2d(), end2.ToPoint2d());

                if (!test.Success)
                    break;

                // An arc passes when its midpoint is within FilletCloseness of the corner. If the
                // straight line left on either side would be shorter than LinearPulseDistance, the
                // search stops and keeps the previous bestArc.
                if (test.Geometry.Middle.DistanceTo(end1.ToPoint2d()) <= config.FilletCloseness)
                {
                    if (test.Geometry.Start.DistanceTo(start1.ToPoint2d()) < config.LinearPulseDistance)
                        break;

                    if (test.Geometry.End.DistanceTo(end2.ToPoint2d()) < config.LinearPulseDistance)
                        break;

                    bestArc = test.Geometry;
                    t = upperInsertedRadius + (maxRadiusForLength - upperInsertedRadius) * .5;
                    upperInsertedRadius = t;
                    continue;
                }

                if (!stepDownWasHit)
                {
                    t = config.FilletMinimumRadius;
                    stepDownWasHit = true;
                    continue;
                }

                t = upperInsertedRadius - (upperInsertedRadius - config.FilletMinimumRadius) * .5;
                upperInsertedRadius = t;
            }

            if (bestArc == null)
                return false;

            // The first segment and the arc get an angle change of 0 because each flows
            // tangentially into the next. The second segment keeps the original turn to whatever
            // follows it.
            var arcStart = bestArc.Start.ToPoint();
            var arcEnd = bestArc.End.ToPoint();
            firstSegment = new Line(start1, arcStart, first.ToolIndex, 0);
            fillet = new Arc(arcStart, bestArc.Center.ToPoint(), bestArc.SweepAngle, first.ToolIndex, 0);
            secondSegment = new Line(arcEnd, end2, second.ToolIndex, second.NextElementAngleChange);
            return true;
        }

        /// <summary>
        /// Text on a tool that is not inkjet, and points on a tool that is neither drill nor punch,
        /// are broken into their absolute primitives and split further. Inkjet text and drill or
        /// punch points stay whole for ToElements.
        /// </summary>
        private static IEnumerable<PlottableEntity> GetSupportedDiscreteEntities(DiscreteEntity entity, ToolMap toolMap, PlotPatternInfo patternInfo)
        {
            switch (entity)
            {
                case IDiscreteTextEntity text when toolMap[text.Layer].ProcessType != ProcessType.Inkjet:
                case PointEntity point when toolMap[point.Layer].ProcessType != ProcessType.Drill 
                                     && toolMap[point.Layer].ProcessType != ProcessType.Punch:
                    foreach (ContinuousEntity primitive in entity.AbsolutePrimitives)
                        foreach (PlottableEntity plottable in GetSupportedContinuousEntities(primitive, patternInfo))
                            yield return plottable;
                    // This stops the iterator, so the entity itself is not also yielded after its
                    // primitives.
                    yield break;
            }
            yield return new PlottableEntity(entity, patternInfo);
        }

        /// <summary>
        /// Splines and ellipses become the Bezier converter's continuous pieces, and polylines and
        /// rectangles become the line converter's pieces. Any other continuous entity is kept as it
        /// is.
        /// </summary>
        private static IEnumerable<PlottableEntity> GetSupportedContinuousEntities(ContinuousEntity entity, PlotPatternInfo patternInfo)
        {
            switch (entity)
            {
                case SplineEntity spline:
                    foreach (var continuousEntity in new EntityToBezierConverter()
                        .Convert(spline)
                        .OfType<ContinuousEntity>())
                    {
                        yield return new PlottableEntity(continuousEntity, patternInfo);
                    }

                    yield break;

                case EllipseEntity ellipse:
                    foreach (ContinuousEntity splineEntity in new EntityToBezierConverter()
                        .Convert(ellipse)
                        .OfType<ContinuousEntity>())
                    {
                        yield return new PlottableEntity(splineEntity, patternInfo);
                    }

                    yield break;

                case PolyEntity poly:
                    foreach (ContinuousEntity line in new EntityToLineConverter()
                        .Convert(poly)
                        .OfType<ContinuousEntity>())
                    {
                        yield return new PlottableEntity(line, patternInfo);
                    }

                    yield break;

                case RectangleEntity rect:
                    foreach (ContinuousEntity line in new EntityToLineConverter()
                        .Convert(rect)
                        .OfType<ContinuousEntity>())
                    {
                        yield return new PlottableEntity(line, patternInfo);
                    }

                    yield break;
            }
            yield return new PlottableEntity(entity, patternInfo);
        }

        /// <summary>
        /// Each image row is emitted as: queue the image with command 10, command 3, a straight
        /// line from start to end, then command 4.
        /// </summary>
        private static IEnumerable<Element> GetPrintedTextElements(int toolIndex, Point2d start, Point2d end, string queueTextCommandMessage)
        {
            yield return new Command(10, queueTextCommandMessage, 0, toolIndex, ConsumerType.Gantry);

            yield return new Command(3, toolIndex, ConsumerType.Gantry);
            yield return new Line(start.ToPoint(), end.ToPoint(), toolIndex, 0);
            yield return new Command(4, toolIndex, ConsumerType.Gantry);
        }

        /// <summary>
        /// Throws for text on a tool that is not inkjet, and when no image codes exist for the
        /// text's PrintingId. One row is printed per image code.
        /// </summary>
        private static IReadOnlyCollection<Element> GetElementsForPrinting(PlottableEntity entity, ToolMap toolMap, IDiscreteTextEntity text, int toolIndex)
        {
            Tool tool = toolMap[text.Layer];
            if (tool.ProcessType != ProcessType.Inkjet)
                throw new NotSupportedException(
                    $"{text.GetType().Name} with process type {tool.ProcessType} cannot be printed.");

            if (!PrintedTextUtilities.TryGetImageCodes(entity.PrinterTextInfo.PrintingId, out IReadOnlyList<ImageCodeData> datas))
            {
                System.Diagnostics.Debugger.Break();
                throw new InvalidOperationException($"No printer image data for element: {entity.PrinterTextInfo.PrintingId}");
            }

            List<Element> elements = new List<Element>();

            Point2d start = entity.PrinterTextInfo.StartPosition;
            Point2d end = entity.PrinterTextInfo.EndPosition;
            // Each further image row sits 0.5 lower in Y. Three images starting at y = 10 print at
            // 10, 9.5 and 9.
            Point2d imageOffset = new Point2d(0, -.5);

            for (int imageIndex = 0; imageIndex < datas.Count; imageIndex++)
            {
                string message = PrintingUtilities.GetQueueImageDataString(entity.PrinterTextInfo.PrintingId, imageIndex);
                elements.AddRange(GetPrintedTextElements(toolIndex, start, end, message));

                start += imageOffset;
                
                // Between rows, a travel runs from the end of the current row to the start of the
                // next, so every row is printed in the same direction. No travel follows the last
                // row.
                if (imageIndex < datas.Count - 1)
                {
                    elements.Add(new InterCopyPath(end.ToPoint(), start.ToPoint(), 0, toolIndex));
                    end += imageOffset;
                }
            }

            return elements;
        }

        /// <summary>
        /// end defaults to the entity's End, and the case order matters. Text is matched first.
        /// Point entities are matched by the tool's process type, and any other point throws. A
        /// notch is punched by a Notch tool and cut as a line by any other tool.
        /// </summary>
        private static IReadOnlyCollection<Element> ToElements(
            PlottableEntity entity,
            ElementGeneratorConfig config,
            ToolMap toolMap,
            ToolInstance elementTool,
            int toolIndex,
            double nextElementAngleChange,
            bool isNextElementSameTool,
            double distanceToNextElement,
            ref bool isToolUp,
            ref bool isToolOn,
            out Point2d end)
        {
            end = entity.End;

            switch (entity.Entity)
            {
                case IDiscreteTextEntity text:
                    return GetElementsForPrinting(entity, toolMap, text, toolIndex);

                // The drill dwell is DwellTime × 0.001, so 500 gives a delay of 0.5. The tool is
                // then lifted, and it is switched off unless the next entity uses the same tool
                // within DrillElementKeepOnDistance. Close holes in a row therefore keep it on.
                case PointEntity point when toolMap[point.Layer].ProcessType == ProcessType.Drill:
                    isToolUp = true;
                    var drillList = new List<Element>
                    {
                        new Delay(((DrillTool)toolMap[point.Layer]).DwellTime * .001, ConsumerType.Gantry, toolIndex),
                        new Command(1, toolIndex, ConsumerType.Gantry)
                    };
                    if (config.IncludeToolDelays)
                        drillList.Add(new Delay(elementTool.UpDelay, ConsumerType.Gantry, toolIndex));
                    if (!isNextElementSameTool || distanceToNextElement > config.DrillElementKeepOnDistance)
                    {
                        drillList.Add(new Command(4, toolIndex, ConsumerType.Gantry));
                        isToolOn = false;
                    }
                    return drillList;

                // Each revolution adds a turn of +1 followed by -1, so a Revolutions value of 0
                // adds none. The tool is then lifted; isToolOn is not changed.
                case PointEntity p when toolMap[p.Layer].ProcessType == ProcessType.Punch:
                    isToolUp = true;
                    var punchList = new List<Element>();
                    var punch = (PunchTool) toolMap[p.Layer];
                    for (int i = 0; i < punch.Revolutions; i++)
                    {
                        punchList.Add(new StopAndTurn(1, toolIndex));
                        punchList.Add(new StopAndTurn(-1, toolIndex));
                    }
                    punchList.Add(new Command(1, toolIndex, ConsumerType.Gantry));
                    if (config.IncludeToolDelays)
                        punchList.Add(new Delay(elementTool.UpDelay, ConsumerType.Gantry, toolIndex));

                    return punchList;

                case PointEntity point:
                    throw new NotSupportedException($"Point with process type {toolMap[point.Layer].ProcessType} is not supported yet.");

                // With a Notch tool, no geometry is emitted, only the lift. end is set to the
                // notch start, so the next travel begins there.
                case NotchPrimitive notch when toolMap[notch.Layer].ProcessType == ProcessType.Notch:
                    end = notch.Start;
                    isToolUp = true;
                    var punchSlotList = new List<Element>
                    {
                        new Command(1, toolIndex, ConsumerType.Gantry)
                    };
                    if (config.IncludeToolDelays)
                        punchSlotList.Add(new Delay(elementTool.UpDelay, ConsumerType.Gantry, toolIndex));
                    return punchSlotList;

                case NotchPrimitive notch:
                    return new[] { new Line(notch.A.ToPoint(), notch.B.ToPoint(), toolIndex, nextElementAngleChange) };

                case LineEntity line:
                    return new[]
                    {
                        new Line(line.A.ToPoint(), line.B.ToPoint(), toolIndex, nextElementAngleChange)
                    };

                case ArcEntity arc:
                    return new[] { new Arc(arc.Start.ToPoint(), arc.Center.ToPoint(), arc.SweepAngle, toolIndex, nextElementAngleChange) };

                // A circle is emitted as a single arc using the geometry's full sweep.
                case CircleEntity circle:
                    return new[] { new Arc(circle.Start.ToPoint(), circle.Center.ToPoint(), circle.Geometry.Sweep, toolIndex, nextElementAngleChange) };

                // When subdivision is on, the Bezier is replaced by the segments that
                // BezierSegmentFactory produces.
                case BezierEntity bezier:
                    var bez = ToBezier(bezier.Geometry, toolIndex, nextElementAngleChange);
                    if (config.SubdivideBeziers)
                    {
                        return BezierSegmentFactory.SubdivideBezier(bez, elementTool, config);
                    }
                    return new[] { bez };

                case BezierGroupEntity bezierGroup:
                    return GetBezierGroupElements(toolIndex, bezierGroup.Geometry, elementTool, nextElementAngleChange, config);
            }

            throw new NotSupportedException($"{entity.Entity.GetType()} is not supported yet.");
        }

        /// <summary>
        /// Curves in the group that are not Bezier2d are dropped by OfType. Each inner joint's
        /// angle is found from the end tangent (t = 1) of one curve and the start tangent (t = 0)
        /// of the next. The last curve uses the entity-level angle change.
        /// </summary>
        private static IReadOnlyCollection<Element> GetBezierGroupElements(int toolIndex, BezierGroup2d bezierGroup, ToolInstance elementTool,
            double nextElementAngleChange, ElementGeneratorConfig config)
        {
            var elementList = new List<Element>();
            var curves2 = bezierGroup.Curves.OfType<Bezier2d>().ToList();
            for (var i = 0; i < curves2.Count; i++)
            {
                double angleChange;
                var subElementList = new List<Element>();
                if (i < curves2.Count - 1)
                {
                    var angle1 = Bezier.TangentAtT(curves2[i].Start.ToPoint(),
                        curves2[i].StartHandle.ToPoint(), curves2[i].EndHandle.ToPoint(),
                        curves2[i].End.ToPoint(), 1.0).ToPoint2d();
                    var angle2 = Bezier.TangentAtT(curves2[i + 1].Start.ToPoint(),
                        curves2[i + 1].StartHandle.ToPoint(), curves2[i + 1].EndHandle.ToPoint(),
                        curves2[i + 1].End.ToPoint(), 0.0).ToPoint2d();
                    angleChange = Utilities.Utilities.ToRevs(GetSignedAngleBetween(angle1, angle2));
                    // For steered tools, any turn element from TryInsertTurn goes into
                    // subElementList. That list is appended after the curve's own elements, so the
                    // turn falls at the joint.
                    if (elementTool.Profile.IsSteered)
                        BezierSegmentFactory.TryInsertTurn(angleChange, elementTool.UpDelay,
                            elementTool.DownDelay,
                            toolIndex, subElementList, config.IncludeToolDelays);
                }
                else
                    angleChange = nextElementAngleChange;

                var bez = ToBezier(curves2[i], toolIndex, angleChange);
                if (config.SubdivideBeziers)
                {
                    IReadOnlyList<Element> list = BezierSegmentFactory.SubdivideBezier(bez, elementTool, config);
                    elementList.AddRange(list);
                }
                else
                    elementList.Add(bez);

                elementList.AddRange(subElementList);
            }
            return elementList;
        }

        /// <summary>
        /// Converts the geometry to a Bezier element with the given tool index and the angle change
        /// to what follows.
        /// </summary>
        private static Bezier ToBezier(Bezier2d bez, int toolIndex, double nextElementAngleChange)
        {
            return new Bezier(bez.Start.ToPoint(), bez.StartHandle.ToPoint(), bez.EndHandle.ToPoint(), bez.End.ToPoint(),
                toolIndex, nextElementAngleChange);
        }
        
        /// <summary>
        /// The angle is measured from the previous entity's end heading to the next entity's start
        /// heading, and callers pass the result to ToRevs.
        /// </summary>
        private static double GetSignedAngleBetween(Point2d lastEntityEndVector, Point2d nextEntityStartVector)
        {
            return Point.AngleBetween(lastEntityEndVector.ToPoint(), nextEntityStartVector.ToPoint());
        }

        /// <summary>
        /// (1, 0) is the fixed heading used for tools without a steered profile.
        /// </summary>
        public static Point2d GetZeroThetaVector()
        {
            return new Point2d(1, 0);
        }
    }
}
