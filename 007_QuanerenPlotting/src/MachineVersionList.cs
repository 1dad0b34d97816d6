/*
 * Holds the known machine firmware versions as an XML-serializable list. It can load the list from
 * the embedded resource, a file or a stream, and save it to a file. FirmwareNeedsUpdate uses the
 * list to judge a queried machine against its matching entry.
 */
using Quaneren.Core.IO;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;


namespace Quaneren.Plotting
{
	[Serializable]
	[XmlRoot("VersionList")]
	public class MachineVersionList : List<MachineVersionInfo>
	{
		public MachineVersionInfo FindVersionInfo(QueryMachineInfoResult query)
		{
			return Find(i => i.IsMachineEqual(query));
		}

		/// <summary>
		/// The checks run in a fixed order. A null or unsupported query needs an update. A query
		/// that is not validated against a version does not. A machine that already flags a
		/// suggested or required update needs one. Otherwise the first matching entry decides, and
		/// no match means no update.
		/// </summary>
		public bool FirmwareNeedsUpdate(QueryMachineInfoResult query)
		{
			if (query == null || !query.IsQueryMachineSupported)
				return true;

			if (!query.ValidateAgainstVersion)
				return false;

			if (query.FirmwareUpdateIsSuggested || query.FirmwareUpdateIsRequired)
				return true;

			MachineVersionInfo result = FindVersionInfo(query);
			if (result != null)
			{
				return result.NeedsUpdate(query);
			}
			return false;
		}

		/// <summary>
		/// Any deserialization error is swallowed and null is returned, so every Load method can
		/// yield null.
		/// </summary>
		public static MachineVersionList LoadXml(XmlReader reader)
		{
			try
			{
				XmlSerializer s = new XmlSerializer(typeof(MachineVersionList), new Type[] { typeof(MachineVersionInfo) });
				return (MachineVersionList)s.Deserialize(reader);
			}
			catch (Exception)
			{ }
			return null;
		}

		public static MachineVersionList LoadInternalXml()
		{
			using (StringReader stringReader = new StringReader(Resources.MachineVers))
			{
				return LoadXml(XmlReader.Create(stringReader));
			}
		}

		public static MachineVersionList LoadExternalXml(string path)
		{
			// The file is opened read-write with no sharing, so the load fails while another
			// process holds the file.
			using (FileUtilities.OpenStreamResult osr = FileUtilities.CallabexOpenStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 3, 100, true))
				return LoadXml(XmlReader.Create(osr.Stream));
		}

		public static MachineVersionList LoadExternalXml(Stream stream)
		{
			var toReturn = LoadXml(XmlReader.Create(stream));
			// The caller's stream is disposed here, after reading and whether or not the load
			// succeeded.
			stream.Dispose();
			return toReturn;
		}

		public void SaveToExternalXml(string path)
		{
			// The file is opened in overwrite mode before serializing; serialization errors are
			// swallowed, so the caller gets no failure signal.
			using (TextWriter writer = new StreamWriter(path, false))
			{
				try
				{
					XmlSerializer s = new XmlSerializer(typeof(MachineVersionList), new Type[] { typeof(MachineVersionInfo) });
					s.Serialize(writer, this);
					writer.Close();
					return;
				}
				catch (Exception)
				{ }
			}
		}
	}
}
