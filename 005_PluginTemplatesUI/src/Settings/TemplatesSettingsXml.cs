/*
 * Maps TemplatesSettings to and from XML under a format version number. Builder writes an element
 * and Reader rebuilds an object. Each looks the version up in a dictionary filled once from its
 * GetBuilders table and hands the work to the library's AtomicBuilder or AtomicReader. Only
 * version 1 exists, and both of its directions go by the settings' properties rather than by
 * hand-written element code. Constants.V0001 holds the element names of version 1.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Plugin.Templates.UI.Settings
{
    /// <summary>
    /// Versioned XML mapping for TemplatesSettings; the builder and reader tables must list the
    /// same version numbers.
    /// </summary>
    public static class TemplatesSettingsXml
    {
        /// <summary>
        /// Writing side: the version the caller passes selects the entry of Builders that fills the
        /// element.
        /// </summary>
        public static class Builder
        {
            /// <summary>
            /// Built from GetBuilders when the class is first used and kept from then on; the keys
            /// are version numbers.
            /// </summary>
            private static readonly AtomicElementBuilderDictionary<TemplatesSettings> Builders =
                new AtomicElementBuilderDictionary<TemplatesSettings>(GetBuilders());

            /// <summary>
            /// Version 1 maps to Build0001. A new format version needs an entry here and the same
            /// number in Reader.GetBuilders, or data written in it can't be read back.
            /// </summary>
            private static Dictionary<int, AtomicElementBuilderMethod<TemplatesSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicElementBuilderMethod<TemplatesSettings>>
                {
                    {1, Build0001}
                };
            }

            /// <summary>
            /// Example: BuildElement(name, settings, 1) picks Build0001 and yields an element
            /// called name built from that method's content.
            /// </summary>
            public static XElement BuildElement(XName name, TemplatesSettings data, int version)
            {
                return AtomicBuilder.BuildElement(Builders, name, data, version);
            }

            /// <summary>
            /// Asks AtomicBuilder for elements made from data's properties, passing 1 so that the
            /// version 1 layout is used.
            /// </summary>
            private static IEnumerable<XElement> Build0001(TemplatesSettings data)
            {
                return AtomicBuilder.BuildPropertyElements(data, 1);
            }
        }

        /// <summary>
        /// Reading side, mirroring Builder: the version passed in selects the reader method.
        /// </summary>
        public static class Reader
        {
            /// <summary>
            /// Filled once from GetBuilders, like Builder.Builders.
            /// </summary>
            private static readonly AtomicObjectBuilderDictionary<TemplatesSettings> Builders =
                new AtomicObjectBuilderDictionary<TemplatesSettings>(GetBuilders());

            /// <summary>
            /// Must carry the same version keys as Builder.GetBuilders.
            /// </summary>
            private static Dictionary<int, AtomicObjectBuilderMethod<TemplatesSettings>> GetBuilders()
            {
                return new Dictionary<int, AtomicObjectBuilderMethod<TemplatesSettings>>
                {
                    {1, Build0001}
                };
            }

            /// <summary>
            /// Looks up the reader for version in Builders through AtomicReader.BuildObject;
            /// errorRecord travels along to that library call.
            /// </summary>
            public static TemplatesSettings BuildObject(XElement element, int version, Func<TemplatesSettings> defaultValueFunction, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject(Builders, element, version, errorRecord);
            }

            /// <summary>
            /// Asks AtomicReader for a TemplatesSettings made from element for version 1.
            /// </summary>
            private static TemplatesSettings Build0001(XElement element, AtomicErrorRecord errorRecord)
            {
                return AtomicReader.BuildObject<TemplatesSettings>(element, 1, errorRecord);
            }
        }

        /// <summary>
        /// XML names of the stored settings, with one nested class per format version.
        /// </summary>
        public static class Constants
        {
            /// <summary>
            /// Element names come from the property names, so renaming a property changes the
            /// stored XML.
            /// </summary>
            public static class V0001
            {
                /// <summary>
                /// The field is named ShowTooltips, but nameof gives the property name, so the
                /// stored name is ShowToolTips.
                /// </summary>
                public static readonly XName ShowTooltips = XName.Get(nameof(TemplatesSettings.ShowToolTips));
                public static readonly XName EnableAutoSuggestion = XName.Get(nameof(TemplatesSettings.EnableAutoSuggestion));
                public static readonly XName SuggestFunctions = XName.Get(nameof(TemplatesSettings.SuggestFunctions));
                public static readonly XName SuggestVariables = XName.Get(nameof(TemplatesSettings.SuggestVariables));
                public static readonly XName ContinuousCheck = XName.Get(nameof(TemplatesSettings.ContinuousCheck));
                public static readonly XName ShowControls = XName.Get(nameof(TemplatesSettings.ShowControls));
                public static readonly XName UseCloserDistanceToDistance = XName.Get(nameof(TemplatesSettings.UseCloserDistanceToDistance));
                public static readonly XName ShowControlInfo = XName.Get(nameof(TemplatesSettings.ShowControlInfo));
                public static readonly XName UseCloserDistanceToVertical = XName.Get(nameof(TemplatesSettings.UseCloserDistanceToVertical));
                public static readonly XName UseCloserDistanceToHorizontal = XName.Get(nameof(TemplatesSettings.UseCloserDistanceToHorizontal));
                /// <summary>
                /// XName.Get with a plain name gives a name with no namespace, so ControlArrowSize
                /// stays just ControlArrowSize.
                /// </summary>
                public static readonly XName ControlArrowSize = XName.Get(nameof(TemplatesSettings.ControlArrowSize));
                public static readonly XName ControlLabelSize = XName.Get(nameof(TemplatesSettings.ControlLabelSize));
                public static readonly XName ShowCancelConfirmation = XName.Get(nameof(TemplatesSettings.ShowCancelConfirmation));
                public static readonly XName ShowRemoveVariableConfirmation = XName.Get(nameof(TemplatesSettings.ShowRemoveVariableConfirmation));
                public static readonly XName RemoveControlsWithVariables = XName.Get(nameof(TemplatesSettings.RemoveControlsWithVariables));
                public static readonly XName ConsecutiveControlCreation = XName.Get(nameof(TemplatesSettings.ConsecutiveControlCreation));
                public static readonly XName ShowRemoveInteriorPointsConfirmation = XName.Get(nameof(TemplatesSettings.ShowRemoveInteriorPointsConfirmation));
                public static readonly XName ShowOriginals = XName.Get(nameof(TemplatesSettings.ShowOriginals));
                public static readonly XName ShowSeams = XName.Get(nameof(TemplatesSettings.ShowSeams));
                public static readonly XName ControlLabelFormat = XName.Get(nameof(TemplatesSettings.ControlLabelFormat));
                public static readonly XName ShowControlLabelUnits = XName.Get(nameof(TemplatesSettings.ShowControlLabelUnits));
                public static readonly XName EnableComplexControlRendering = XName.Get(nameof(TemplatesSettings.EnableComplexControlRendering));
                public static readonly XName CreateSetLabel = XName.Get(nameof(TemplatesSettings.CreateSetLabel));
                public static readonly XName AddVariablesToSetLabel = XName.Get(nameof(TemplatesSettings.AddVariablesToSetLabel));
                public static readonly XName CreatePlacementGroup = XName.Get(nameof(TemplatesSettings.CreatePlacementGroup));
                public static readonly XName UseSetNameAsGroup = XName.Get(nameof(TemplatesSettings.UseSetNameAsGroup));
            }
        }
    }
}
