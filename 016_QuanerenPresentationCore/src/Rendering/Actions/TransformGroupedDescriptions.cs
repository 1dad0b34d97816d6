/*
 * An action that asks for groups of render descriptions to be transformed into one bitmap
 * description per group key. It holds the group dictionary, the row and column counts, and a
 * required callback that receives a dictionary of bitmap descriptions. DebugInformation prints the
 * settings, the group count, and then each group's key, size and description debug text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    /// <summary>
    /// An action that transforms groups of render descriptions into grouped bitmap descriptions.
    /// </summary>
    public class TransformGroupedDescriptions : PrecedingAction
    {
        #region Constructors/Destructors

        public TransformGroupedDescriptions(IDictionary<object, List<RenderDescription>> groups, int rows, int columns, Action<IDictionary<object, BitmapDescription>> completionCallback)
        {
            // The dictionary is stored by reference, not copied, so later changes to it or to its
            // lists are visible through Groups.
            Groups = groups;
            Rows = rows;
            Columns = columns;
            // A null callback throws ArgumentNullException, because the callback receives the
            // grouped results.
            CompletionCallback = completionCallback ?? throw new ArgumentNullException("completionCallback", "There needs to be a completion callback which will return a bitmap description used for doing the transforming.");
        }

        #endregion

        #region Properties

        public IDictionary<object, List<RenderDescription>> Groups { get; }

        public int Rows { get; }

        public int Columns { get; }

        public Action<IDictionary<object, BitmapDescription>> CompletionCallback { get; }

        public override string DebugInformation
        {
            get
            {
                var builder = new StringBuilder();
                builder.AppendLine(string.Format("{0}: {1}", nameof(Rows), Rows));
                builder.AppendLine(string.Format("{0}: {1}", nameof(Columns), Columns));
                builder.AppendLine(string.Format("{0}: {1}", nameof(CompletionCallback), CompletionCallback != null));
                builder.AppendLine(string.Format("{0} ({1}):", nameof(Groups), Groups.Count));
                builder.AppendLine();

                foreach (var group in Groups)
                {
                    // Each group header uses the key's string form and its list size; a key "A"
                    // with two descriptions prints "A (2):".
                    builder.AppendLine(string.Format("{0} ({1}):", group.Key, group.Value.Count));
                    builder.AppendLine();

                    foreach (var description in group.Value)
                    {
                        builder.AppendLine(description.DebugInformation);
                    }
                }

                return builder.ToString();
            }
        }

        #endregion
    }
}
