// Stand-in for the Actipro DockSiteLayoutSerializer, which no registry serves: saves the state of a
// dock site's tool windows as XML and loads it back. The layout reads
//   <DockSiteLayout xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" Version="1">
//     <UIElement xsi:type="Workspace" />
//     <ToolWindows>
//       <ToolWindow SerializationId="..." State="Docked|AutoHide|Document" Side="Left|Top|Right|Bottom"
//                   IsOpen="true" IsSelected="false" ContainerDockedSize="250,200" ContainerAutoHideSize="250,200" />
//     </ToolWindows>
//   </DockSiteLayout>
// in the order the windows show; a window is found by its SerializationId (or Name). Windows the
// layout names that the dock site lacks are skipped; windows it does not name keep their state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using ActiproSoftware.Windows.Serialization;

namespace ActiproSoftware.Windows.Controls.Docking.Serialization
{
    public class DockSiteLayoutSerializer
    {
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        private const string RootName = "DockSiteLayout";
        private const int Version = 1;

        public void SaveToStream(Stream stream, DockSite dockSite)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false), CloseOutput = false };
            using (var writer = XmlWriter.Create(stream, settings))
            {
                Save(dockSite).Save(writer);
            }
        }

        public void LoadFromStream(Stream stream, DockSite dockSite)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            Load(XDocument.Load(stream), dockSite);
        }

        public void LoadFromString(string layout, DockSite dockSite)
        {
            if (layout == null)
            {
                throw new ArgumentNullException(nameof(layout));
            }

            Load(XDocument.Parse(layout), dockSite);
        }

        /// <summary>
        /// This stub saves only a flat list of tool windows after a fixed Workspace element, unlike
        /// Actipro, whose layout also records the split containers and tool window containers the
        /// windows sit in.
        /// </summary>
        private static XDocument Save(DockSite dockSite)
        {
            if (dockSite == null)
            {
                throw new ArgumentNullException(nameof(dockSite));
            }

            var toolWindows = new XElement("ToolWindows");
            foreach (var window in dockSite.ToolWindows.Where(w => !string.IsNullOrEmpty(w.LayoutKey)))
            {
                toolWindows.Add(new XElement("ToolWindow",
                                             new XAttribute("SerializationId", window.LayoutKey),
                                             new XAttribute("State", window.CurrentState),
                                             new XAttribute("Side", window.CurrentSide),
                                             new XAttribute("IsOpen", window.IsOpen),
                                             new XAttribute("IsSelected", window.IsSelected),
                                             new XAttribute("ContainerDockedSize", LayoutXml.FormatSize(window.ContainerDockedSize)),
                                             new XAttribute("ContainerAutoHideSize", LayoutXml.FormatSize(window.ContainerAutoHideSize))));
            }

            // The documents area is part of every dock site.
            return new XDocument(new XElement(RootName,
                                              new XAttribute(XNamespace.Xmlns + "xsi", Xsi.NamespaceName),
                                              new XAttribute("Version", Version.ToString(CultureInfo.InvariantCulture)),
                                              new XElement("UIElement", new XAttribute(Xsi + "type", "Workspace")),
                                              toolWindows));
        }

        private static void Load(XDocument document, DockSite dockSite)
        {
            if (dockSite == null)
            {
                throw new ArgumentNullException(nameof(dockSite));
            }

            var root = document.Root;
            if (root == null || root.Name.LocalName != RootName)
            {
                throw new InvalidDataException("The text is no dock site layout.");
            }

            var entries = new List<LayoutEntry>();
            foreach (var element in root.Elements("ToolWindows").Elements("ToolWindow"))
            {
                var id = (string)element.Attribute("SerializationId");
                var window = dockSite.ToolWindows.FirstOrDefault(w => w.LayoutKey == id);
                if (window == null || entries.Any(e => e.Window == window))
                {
                    continue;
                }

                entries.Add(new LayoutEntry
                {
                    Window = window,
                    State = LayoutXml.Read(element, "State", window.CurrentState),
                    Side = LayoutXml.Read(element, "Side", window.CurrentSide),
                    IsOpen = LayoutXml.Read(element, "IsOpen", window.IsOpen),
                    IsSelected = LayoutXml.Read(element, "IsSelected", window.IsSelected),
                    DockedSize = LayoutXml.ReadSize(element, "ContainerDockedSize", window.ContainerDockedSize),
                    AutoHideSize = LayoutXml.ReadSize(element, "ContainerAutoHideSize", window.ContainerAutoHideSize),
                });
            }

            dockSite.ApplyLayout(entries);
        }
    }
}

namespace ActiproSoftware.Windows.Serialization
{
    /// <summary>
    /// Reads and writes the attribute values of a saved layout; a value that does not parse throws,
    /// a missing one keeps the current value.
    /// </summary>
    internal static class LayoutXml
    {
        public static string FormatSize(Size size)
        {
            return size.Width.ToString("R", CultureInfo.InvariantCulture) + "," + size.Height.ToString("R", CultureInfo.InvariantCulture);
        }

        public static Size ReadSize(XElement element, string name, Size current)
        {
            var text = (string)element.Attribute(name);
            if (text == null)
            {
                return current;
            }

            var parts = text.Split(',');
            if (parts.Length != 2)
            {
                throw new FormatException($"{name} is no size: {text}");
            }

            return new Size(double.Parse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture),
                            double.Parse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        public static T Read<T>(XElement element, string name, T current) where T : struct
        {
            var text = (string)element.Attribute(name);
            if (text == null)
            {
                return current;
            }

            if (typeof(T) == typeof(bool))
            {
                return (T)(object)XmlConvert.ToBoolean(text);
            }

            if (!Enum.TryParse(text, false, out T value) || !Enum.IsDefined(typeof(T), value))
            {
                throw new FormatException($"{name} is no {typeof(T).Name}: {text}");
            }

            return value;
        }
    }
}
