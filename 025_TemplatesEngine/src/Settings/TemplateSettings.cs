/*
 * Serializable template option that holds one flag for exposing interior points, which
 * GetDefaultSettings sets to false.
 */
using System.Runtime.Serialization;
using System.Reflection;

namespace Templates.Engine.Settings {
    [DataContract]
    [Obfuscation(Exclude = true)]
    public class TemplateSettings {
        /// <summary>
        /// DataContract serialization works through this private field, so the getter-only property
        /// needs no setter.
        /// </summary>
        [DataMember]
        private readonly bool _exposeInteriorPoints;

        public TemplateSettings(bool exposeInteriorPoints) {
            _exposeInteriorPoints = exposeInteriorPoints;
        }

        public bool ExposeInteriorPoints {
            get { return _exposeInteriorPoints; }
        }

        public static TemplateSettings GetDefaultSettings() {
            return new TemplateSettings(false);
        }
    }
}
