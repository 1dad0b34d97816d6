/*
 * Builds the plain-text details for the notch-change undo reports: one header line with the
 * entity's persistent id, then one block of properties per notch. Each notch report class passes
 * its entity and notches to GetDetails and keeps the result as its Details.
 */
namespace Quaneren.Presentation.Pattern.Elements.Shared
{
    using System.Collections.Generic;
    using System.Text;

    using Quaneren.Core.Entities;
    using Quaneren.Core.Entities.Notches;

    /// <summary>
    ///     Class containing common logic used by undo-redo reports.
    /// </summary>
    public static class ChangeNotchReportHelpers
    {
        /// <summary>Gets the details of the report.</summary>
        /// <param name="entity">The entity.</param>
        /// <param name="notches">The notches.</param>
        /// <returns>Gets the details of the operation report.</returns>
        public static string GetDetails(Entity entity, IEnumerable<Notch> notches)
        {
            StringBuilder notchBuilder = new StringBuilder();
            // Each notch adds nine lines plus a blank separator line. An empty sequence adds
            // nothing, leaving only the entity header.
            foreach (Notch notch in notches)
            {
                notchBuilder.AppendLine($"Style: {notch.Style}");
                // F3 prints three decimals, so a width of 2.5 becomes 2.500.
                notchBuilder.AppendLine($"Width: {notch.Width:F3}");
                notchBuilder.AppendLine($"Depth: {notch.Depth:F3}");
                notchBuilder.AppendLine($"Distance: {notch.Position.Distance:F3}");
                notchBuilder.AppendLine($"Distance Units: {notch.Position.DistanceUnits}");
                notchBuilder.AppendLine($"Placement: {notch.Position.Placement}");
                notchBuilder.AppendLine($"Side: {notch.Position.Side}");
                notchBuilder.AppendLine($"ExecutionStyle: {notch.ExecutionStyle}");
                notchBuilder.AppendLine($"Layer: {notch.Layer.Name}, {notch.Layer.Id}");
                notchBuilder.AppendLine();
            }

            var notchInfoString = notchBuilder.ToString();
            // The header is prepended once, above all notch blocks.
            return $"Entity (PID): {entity.PersistentId}\n" + notchInfoString;
        }
    }
}
