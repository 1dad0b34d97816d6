/*
 * Holds the align tool's one setting, whether alignment is horizontal, and how it is stored. The
 * static constructor builds a version-1 Boolean AtomicElement from the field name, the V0001 XML
 * constant, ReadAsBoolean and BuildAsIs, with true as its default.
 */
using System;
using System.Reflection;

using Quaneren.Core.Mathematics;
using Quaneren.Core.Serialization;
using Quaneren.Core.Tools;

using AtomicVersion = Quaneren.Core.Serialization.AtomicVersion<bool>;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    [Obfuscation(Exclude = true)]
    public class AlignToolSettings : EditingToolSettings
    {
        public static readonly Boolean IsAlignmentHorizontalDefault = true;
        public static readonly AtomicElement<Boolean> IsAlignmentHorizontalElement;


        static AlignToolSettings()
        {
            IsAlignmentHorizontalElement = new AtomicElement<Boolean>("_isAlignmentHorizontal", IsAlignmentHorizontalDefault,
                new AtomicVersion(1, 
                    AlignToolSettingsXml.Constants.V0001.IsAlignmentHorizontal, 
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
            );
        }

        public override Type ToolType
        {
            get { return typeof(AlignTool); }
        }

        /// <summary>
        /// Starts at true, the same default the element holds, and changes only through the setter
        /// below.
        /// </summary>
        private Boolean _isAlignmentHorizontal = IsAlignmentHorizontalDefault;
        public Boolean IsAlignmentHorizontal
        {
            get
            {
                return _isAlignmentHorizontal;
            }

            set
            {
                Set(() => this.IsAlignmentHorizontal, ref _isAlignmentHorizontal, value);
            }
        }
    }
}
