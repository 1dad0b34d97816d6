/*
 * Defines immutable PrecedingAction messages. Each message carries the data for one rendering
 * step, plus DebugInformation text describing it. Constructors check their input up front. Where
 * marked, a null description or group is rejected, drag-pan grids must be odd and at least 3 by 3,
 * and description lists are copied into read-only collections. None of the classes acts on its
 * data; each only holds it for whoever receives the action.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    /// <summary>
    /// Adds no data of its own, so its type alone distinguishes it.
    /// </summary>
    public class RebuildRenderBitmaps : PrecedingAction
    {
        public RebuildRenderBitmaps()
        {
        }
    }

    public class AddFlaggedRenderDescription : PrecedingAction
    {
        public AddFlaggedRenderDescription(RenderDescription description)
        {
            // A null description throws ArgumentNullException here, so Description and
            // DebugInformation can dereference it without further checks.
            Description = description ?? throw new ArgumentNullException(nameof(description));
        }

        public RenderDescription Description { get; }

        public override string DebugInformation
        {
            get { return Description.DebugInformation; }
        }
    }

    public class AddRenderingGroup : PrecedingAction
    {
        public AddRenderingGroup(object group)
        {
            // Any non-null object is accepted. Its debug text is the group's ToString output with
            // no label, unlike RemoveRenderingGroup's.
            Group = group ?? throw new ArgumentNullException(nameof(group));
        }

        public object Group { get; }

        public override string DebugInformation
        {
            get { return $"{Group}"; }
        }
    }

    public class BeginDragPan : PrecedingAction
    {
        public BeginDragPan(BitmapDescription description, int maximumRows, int maximumColumns)
        {
            // Size is checked before parity: 1 fails here, 4 passes here but fails the odd check,
            // and 5 passes both. An odd count of 3 or more leaves one middle row and column with
            // neighbors on both sides.
            if (maximumRows < 3 || maximumColumns < 3)
            {
                throw new ArgumentException($"The maximum rows or columns must be 3 or greater.");
            }

            if (maximumRows % 2 == 0 || maximumColumns % 2 == 0)
            {
                throw new ArgumentException("The maximum rows or columns must be an odd number.");
            }

            MaximumRows = maximumRows;
            MaximumColumns = maximumColumns;

            // The description is stored without a null check, unlike in the flagged-description
            // actions.
            Description = description;
        }

        public int MaximumRows { get; }
        public int MaximumColumns { get; }

        public BitmapDescription Description { get; }

        public override string DebugInformation
        {
            get
            {
                return $"{nameof(MaximumRows)}: {MaximumRows}\n" +
                       $"{nameof(MaximumColumns)}: {MaximumColumns}\n" +
                       $"{Description.DebugInformation}";
            }
        }
    }

    public class MutateDescriptions : PrecedingAction
    {
        public MutateDescriptions(IEnumerable<RenderDescription> descriptions, int rows, int columns, bool isBuildingBackgroundGrid)
        {
            // ToList enumerates the source once and copies it, so later changes to the source do
            // not reach the action. A null source becomes an empty collection.
            Descriptions = descriptions?.ToList().AsReadOnly() ?? new ReadOnlyCollection<RenderDescription>(new List<RenderDescription>());
            Rows = rows;
            // Rows and columns are stored without the range or parity checks that BeginDragPan
            // applies.
            Columns = columns;
            IsBuildingBackgroundGrid = isBuildingBackgroundGrid;
        }

        public ReadOnlyCollection<RenderDescription> Descriptions { get; }

        public int Rows { get; }
        public int Columns { get; }
        public bool IsBuildingBackgroundGrid { get; }

        public override string DebugInformation
        {
            get
            {
                // The text has one labeled line each for rows, columns and the flag, then a header
                // with the description count, a blank line, and each description's own text.
                StringBuilder builder = new StringBuilder();

                builder.AppendLine($"{nameof(Rows)}: {Rows}");
                builder.AppendLine($"{nameof(Columns)}: {Columns}");
                builder.AppendLine($"{nameof(IsBuildingBackgroundGrid)}: {IsBuildingBackgroundGrid}");
                builder.AppendLine($"{nameof(Descriptions)} ({Descriptions.Count}):");
                builder.AppendLine();

                foreach (RenderDescription description in Descriptions)
                {
                    builder.AppendLine(description.DebugInformation);
                }

                return builder.ToString();
            }
        }
    }

    public class RaiseUpdatedBitmapChanged : PrecedingAction
    {
        public RaiseUpdatedBitmapChanged(int index)
        {
            // The index is stored as given, with no range check.
            BitmapDescriptionIndex = index;
        }

        public int BitmapDescriptionIndex { get; }

        public override string DebugInformation
        {
            get { return $"{nameof(BitmapDescriptionIndex)}: {BitmapDescriptionIndex}"; }
        }
    }

    public class EndDragPan : PrecedingAction
    {
        public EndDragPan(BitmapDescription description)
        {
            Description = description;
        }

        public BitmapDescription Description { get; }

        public override string DebugInformation
        {
            get { return Description.DebugInformation; }
        }
    }

    public class RemoveFlaggedRenderDescription : PrecedingAction
    {
        public RemoveFlaggedRenderDescription(RenderDescription description)
        {
            // Mirrors AddFlaggedRenderDescription, including its null check.
            Description = description ?? throw new ArgumentNullException(nameof(description));
        }

        public RenderDescription Description { get; }

        public override string DebugInformation
        {
            get { return Description.DebugInformation; }
        }
    }

    public class RemoveRenderingGroup : PrecedingAction
    {
        public RemoveRenderingGroup(object group)
        {
            Group = group ?? throw new ArgumentNullException(nameof(group));
        }

        public object Group { get; }

        public override string DebugInformation
        {
            // Prefixes the value with the Group label, which AddRenderingGroup omits.
            get { return $"{nameof(Group)}: {Group}"; }
        }
    }
}
