/*
 * Holds the single setting of the align-parallel tool, whether the background photo is rotated,
 * and how it is stored. A static AtomicElement, built once in the static constructor, pairs the
 * field name, the version-1 XML constant, a Boolean reader and an as-is builder with the default
 * true, and the instance field starts from that same default.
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
    public class AlignParallelToolSettings : EditingToolSettings
    {
        public static readonly Boolean IsRotatingBackgroundPhotoDefault = true;
        public static readonly AtomicElement<Boolean> IsRotatingBackgroundPhotoElement;


        static AlignParallelToolSettings()
        {
            IsRotatingBackgroundPhotoElement = new AtomicElement<Boolean>("_isRotatingBackgroundPhoto", IsRotatingBackgroundPhotoDefault,
                new AtomicVersion(1,
                    AlignParallelToolSettingsXml.Constants.V0001.IsRotatingBackgroundPhoto,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs)
            );
        }


        /// <summary>
        /// Returns AlignParallelTool's Type, linking these settings to that tool.
        /// </summary>
        public override Type ToolType
        {
            get { return typeof(AlignParallelTool); }
        }

        private Boolean _isRotatingBackgroundPhoto = IsRotatingBackgroundPhotoDefault;
        public Boolean IsRotatingBackgroundPhoto
        {
            get
            {
                return _isRotatingBackgroundPhoto;
            }

            set
            {
                Set(() => this.IsRotatingBackgroundPhoto, ref _isRotatingBackgroundPhoto, value);
            }
        }
    }
}
