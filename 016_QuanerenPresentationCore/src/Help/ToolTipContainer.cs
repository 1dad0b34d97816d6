/*
 * Holds the list of help tips plus one flag, and reads and writes them as versioned XML through
 * the atomic element descriptors declared beside each field. Load returns a new container from a
 * file or stream, falling back to an empty container when the input or its root or version
 * attribute is missing. Reload and Reset copy another container's values into this instance, so
 * objects holding a reference to it see the new values. Save writes the current state with
 * CurrentVersion. ToolTipHelper.Initialize uses the stream overload to read tips embedded in
 * assemblies.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Quaneren.Core;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Core.Help
{
    public class ToolTipContainer : ObservableObject
    {
        /// <summary>
        /// Written into saved files and used as the fallback when a file's version attribute cannot
        /// be read.
        /// </summary>
        public static readonly int CurrentVersion = 1;

        #region Constructor(s)

        public ToolTipContainer()
        {
        }

        #endregion

        #region Property(s)

        /// <summary>
        /// Gets or sets the path of the project.
        /// </summary>
        /// <value>The path of the project.</value>
        public string ProjectPath { get; set; }

        /// <summary>
        /// The descriptor names the backing field, takes a factory for the default value and pairs
        /// the version-1 XML element name with ToolTipXml's list reader and writer.
        /// </summary>
        public static readonly AtomicElement<List<ToolTip>> TipsElement = new AtomicElement<List<ToolTip>>(
            nameof(_tips),
            () => TipsDefault,
            new AtomicVersion<List<ToolTip>>(
                1,
                ToolTipContainerXml.Constants.V0001.Tips,
                ToolTipXml.ObjectBuilder.BuildList,
                ToolTipXml.ElementBuilder.BuildFromList));

        /// <summary>
        /// Returns a new list on every read, so containers never share one default list.
        /// </summary>
        public static List<ToolTip> TipsDefault
        {
            get { return new List<ToolTip>(); }
        }

        private List<ToolTip> _tips = TipsDefault;

        /// <summary>
        /// Gets or sets the list of tooltips.
        /// </summary>
        /// <value>The list of tooltips.</value>
        public List<ToolTip> Tips
        {
            get { return _tips; }
            set { Set(() => Tips, ref _tips, value); }
        }

        #region IsPrefixingQuanerenToGeneratedCs property

        public static readonly bool IsPrefixingQuanerenToGeneratedCsDefault = true;

        /// <summary>
        /// A bool needs no factory, so the default value is passed directly.
        /// </summary>
        public static readonly AtomicElement<bool> IsPrefixingQuanerenToGeneratedCsElement =
            new AtomicElement<bool>(
                "_isPrefixingQuanerenToGeneratedCs",
                IsPrefixingQuanerenToGeneratedCsDefault,
                new AtomicVersion<bool>(
                    1,
                    ToolTipContainerXml.Constants.V0001.IsPrefixingQuanerenToGeneratedCs,
                    AtomicReader.ReadAsBoolean,
                    AtomicBuilder.BuildAsIs<bool>));

        private bool _isPrefixingQuanerenToGeneratedCs =
            IsPrefixingQuanerenToGeneratedCsDefault;

        public bool IsPrefixingQuanerenToGeneratedCs
        {
            get { return _isPrefixingQuanerenToGeneratedCs; }
            set
            {
                Set(
                    () => IsPrefixingQuanerenToGeneratedCs,
                    ref _isPrefixingQuanerenToGeneratedCs,
                    value);
            }
        }

        #endregion

        #endregion

        #region Load(s)

        /// <summary>
        /// A missing file is not an error and yields an empty container. From here on, the finally
        /// block writes the collected errors to fileName + ".log" on every path, for example
        /// "tips.xml.log", even when XDocument.Load throws; the exception still reaches the caller.
        /// </summary>
        public static ToolTipContainer Load(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return new ToolTipContainer();
            }

            var errors = new AtomicErrorRecord();

            try
            {
                var document = XDocument.Load(fileName);

                if (document.Root == null)
                {
                    errors.Add("Missing root element.");
                    return new ToolTipContainer();
                }

                var versionAttribute = document.Root.Attribute(ToolTipContainerXml.Constants.Version);

                if (versionAttribute == null)
                {
                    errors.Add(
                        "Missing version attribute on tooltip item collection.");
                    return new ToolTipContainer();
                }

                // An unreadable version value falls back to CurrentVersion (1) and records an
                // error.
                var version = AtomicReader.ReadAsInteger(
                    versionAttribute.Value,
                    () => CurrentVersion,
                    errors);

                return ToolTipContainerXml.ObjectBuilder.BuildObject(
                    document.Root,
                    version,
                    () => new ToolTipContainer(),
                    errors);
            }
            finally
            {
                errors.WriteToFile(fileName + ".log", CurrentVersion.ToString());
            }
        }

        /// <summary>
        /// Follows the same steps as the file overload but records no missing-root or
        /// missing-version error, writes no log and has no try block, so XML parse errors propagate
        /// to the caller.
        /// </summary>
        public static ToolTipContainer Load(Stream stream)
        {
            if (stream == null)
            {
                return new ToolTipContainer();
            }

            var errors = new AtomicErrorRecord();

            var document = XDocument.Load(stream);

            if (document.Root == null)
            {
                return new ToolTipContainer();
            }

            var versionAttribute = document.Root.Attribute(ToolTipContainerXml.Constants.Version);

            if (versionAttribute == null)
            {
                return new ToolTipContainer();
            }

            var version = AtomicReader.ReadAsInteger(
                versionAttribute.Value,
                () => CurrentVersion,
                errors);

            return ToolTipContainerXml.ObjectBuilder.BuildObject(
                document.Root,
                version,
                () => new ToolTipContainer(),
                errors);
        }

        /// <summary>
        /// Copies into this instance instead of replacing it.
        /// </summary>
        private void CopyFrom(ToolTipContainer collection)
        {
            AtomicReflectionUtilities.CopyFrom(collection, this);
            RaisePropertyChanged();
        }

        public void Reload(string fileName)
        {
            // Because a missing file loads as an empty container, reloading a path that no longer
            // exists resets this instance to defaults.
            CopyFrom(Load(fileName));
        }

        public void Reset()
        {
            CopyFrom(new ToolTipContainer());
        }

        /// <summary>
        /// Failures are shown to the user in a message box rather than thrown, so the caller cannot
        /// tell whether the save succeeded.
        /// </summary>
        public void Save(string fileName)
        {
            try
            {
                var element = ToolTipContainerXml.ElementBuilder.BuildElement(
                    ToolTipContainerXml.Constants.Root,
                    this,
                    CurrentVersion);
                var document = new XDocument(element);
                document.Save(fileName);
            }
            catch (System.Exception exception)
            {
                UniformMessageBox.ShowError(exception.Message);
            }
        }

        #endregion
    }
}
