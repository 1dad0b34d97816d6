/*
 * Holds the immutable settings of the date file tag: the enabled flag from FileTag plus a
 * DateFormat. Changes never modify an instance; WithEnabled and WithDateFormat each return a new
 * DateTag carrying the other value unchanged. The two static AtomicElement fields pair each stored
 * field with a default, its version-1 XML name from TagXmlConstants, and reader and builder
 * delegates.
 */
using System.Reflection;
using Quaneren.Core.Serialization;
namespace Workflow.Data.Configuration
{
    [Obfuscation(Exclude = true)]
    public class DateTag : FileTag
    {
        /// <summary>
        /// Defaults to true, matching the parameterless constructor. The string names FileTag's
        /// private _enabled field, which nameof cannot reach from this subclass.
        /// </summary>
        public static readonly AtomicElement<bool> EnabledElement =
            new AtomicElement<bool>(
                "_enabled",
                true,
                new AtomicVersion<bool>(1, TagXmlConstants.V0001.Enabled,
                    AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Shared by the parameterless constructor and DateFormatElement, so both fall back to the
        /// same format.
        /// </summary>
        private static readonly DateFormat DefaultDateFormat = DateFormat.MonthDayTimeSeconds;

        /// <summary>
        /// The format is read back through ReadAsEnum, so it is parsed as a DateFormat value.
        /// </summary>
        public static readonly AtomicElement<DateFormat> DateFormatElement =
            new AtomicElement<DateFormat>(
                nameof(_format),
                DefaultDateFormat,
                new AtomicVersion<DateFormat>(1, TagXmlConstants.V0001.DateFormat,
                    AtomicReader.ReadAsEnum<DateFormat>, AtomicBuilder.BuildAsIs));

        private readonly DateFormat _format;

        public DateTag() : base(true)
        {
            _format = DefaultDateFormat;
        }

        public DateTag(bool enabled, DateFormat format) : base(enabled)
        {
            _format = format;
        }

        public override string Name
        {
            get { return Properties.Resources.Date; }
        }

        public DateFormat Format
        {
            get { return _format; }
        }

        /// <summary>
        /// Keeps the current format, so toggling the flag never resets it to the default.
        /// </summary>
        public override FileTag WithEnabled(bool enabled)
        {
            return new DateTag(enabled, Format);
        }

        /// <summary>
        /// Keeps the current enabled flag and replaces only the format.
        /// </summary>
        public DateTag WithDateFormat(DateFormat format)
        {
            return new DateTag(Enabled, format);
        }
    }
}
