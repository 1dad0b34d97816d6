/*
 * Holds the line creation tool's coordinate mode and describes how it is stored, with Absolute as
 * the default for both a new instance and the stored element.
 */
using Quaneren.Core.Serialization;
using System;
using System.Reflection;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public class LineCreationToolSettings : EditingToolSettings
    {
        public static readonly CoordinateMode CoordinateModeDefault = CoordinateMode.Absolute;

        /// <summary>
        /// Version 1 ties the field named by the fieldName string to the V0001 stored name, reading
        /// it back as a CoordinateMode enum value and building it unchanged.
        /// </summary>
        public static readonly AtomicElement<CoordinateMode> CoordinateModeElement =
            new AtomicElement<CoordinateMode>(
                fieldName: "_coordinateMode",
                defaultValue: CoordinateModeDefault,
                new AtomicVersion<CoordinateMode>(
                    version: 1,
                    name: LineCreationToolSettingsXml.Constants.V0001.CoordinateMode,
                    valueConverter: AtomicReader.ReadAsEnum<CoordinateMode>,
                    AtomicBuilder.BuildAsIs<CoordinateMode>));

        /// <summary>
        /// Starts from the same static default the element declares, so the field and the element
        /// agree unless one of them is edited on its own.
        /// </summary>
        private CoordinateMode _coordinateMode = CoordinateModeDefault;

        public override Type ToolType
        {
            get { return typeof(LineCreationTool); }
        }

        public CoordinateMode CoordinateMode
        {
            get { return _coordinateMode; }
            set
            {
                Set(() => CoordinateMode, ref _coordinateMode, value);
            }
        }
    }
}
