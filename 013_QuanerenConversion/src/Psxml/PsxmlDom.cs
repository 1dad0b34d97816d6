/*
 * Wraps an XmlDocument and its namespace manager so that one instance either loads a pattern
 * project file and turns it into a PresentationProject, or turns a PresentationProject into a
 * document and saves it. The mode given at construction decides which half is built: reading mode
 * creates the DomReader plus pattern, material/nest and group readers, and writing mode creates
 * the DomWriter and the matching writers. Public methods return false or null when called in the
 * other mode. A reading caller loads with ReadXml and then calls BuildProject; a writing caller
 * calls BuildDom and then WriteXml. Pattern ids tie the passes together: patterns are keyed by
 * their "n" attribute when read, and are given generated ids before material and nest data refer
 * to them when written.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Core.Plotting;
using Quaneren.Conversion.Properties;
using Quaneren.Presentation.Core.Data;
using Group = Quaneren.Core.Group;

namespace Quaneren.Conversion.Psxml
{
  using Project = Quaneren.Core.Project;
  /// <summary>
  /// Wrapper around XMLDocument (XML DOM, Document Object Model)
  /// that also has capabilities for writing/reading Quaneren Pattern files.
  /// </summary>
  public class PsxmlDom
  {
    /// <summary>
    /// Fixed for the lifetime of an instance; it selects which helper objects the constructor
    /// creates and which public methods do any work.
    /// </summary>
    public enum IoMode
    {
      ForReading,
      ForWriting
    }

    /// <summary>
    /// Constructor for creating and loading files.
    /// </summary>
    public PsxmlDom() : this( IoMode.ForWriting, null, null)
    { }

    /// <summary>
    /// Reading mode with a new empty document; importLayers is passed to the pattern reader and is
    /// also needed by BuildProject, which returns null without it.
    /// </summary>
    public PsxmlDom(ImportLayers importLayers) : this( IoMode.ForReading, null, importLayers)
    { }

    /// <summary>
    /// Constructor for setting up the File I/O manager.
    /// </summary>
    public PsxmlDom(IoMode ioMode, XmlDocument doc, ImportLayers importLayers)
    {
      this._ioMode = ioMode;

      // A caller-supplied document is used as it is, so an already loaded XmlDocument can be
      // handed in instead of calling ReadXml.
      if (doc != null)
        _doc = doc;
      else
        _doc = new XmlDocument();      

      _importLayers = importLayers;

      // setup the namespace manager
      _namespaceManager = new XmlNamespaceManager(_doc.NameTable); 
      // The XPath queries in this class spell out these prefixes ("p:", "ui:"), so the names
      // registered here must match them.
      _namespaceManager.AddNamespace( "p",  "http://quaneren.biz/psxml");     // pattern xml
      _namespaceManager.AddNamespace( "ui",  "http://quaneren.biz/psxml/ui");      // user interface data xml
      _namespaceManager.AddNamespace( "ee",  "http://quaneren.biz/encenv");    // environment settings    

      // Only one set of helpers is created and the fields for the other mode stay null, which is
      // why each public method checks _ioMode first.
      if (_ioMode == IoMode.ForReading)
      {
        this._domReader = new DomReader(_namespaceManager, _importLayers, true);
        this._patternReader = new PatternRead(_domReader, _namespaceManager, _importLayers);
        this._materialNestReader = new MaterialNestRead(_domReader, _namespaceManager);
        this._groupReader = new GroupRead(_domReader, _namespaceManager);
      }
      else
      {
        this._domWriter = new DomWriter(_namespaceManager, true, 8);        
        this._patternWriter = new PatternWrite(_domWriter);        
        this._materialNestWriter = new MaterialNestWrite(_domWriter, _namespaceManager);
        this._groupWriter = new GroupWrite(_domWriter);
      }
    }

    /// <summary>
    /// Gets the errors that occured during data transfering in or out
    /// </summary>
    /// <param name="errors">List of errors</param>
    /// <returns>Number of errors occured</returns>
    public int GetErrors(List<string> errors)
    {
      // Only the reader collects errors; in writing mode _domReader is null, so none are reported.
      if (_ioMode != IoMode.ForReading)
        return 0;
      errors.AddRange( _domReader.Errors);
      return _domReader.Errors.Count;
    }

    /// <summary>
    /// Reads XML file from disk into a new DOM (Document Object Model).
    /// </summary>
    /// <param name="strFile">Path to the file on disk to read</param>
    /// <returns>True if successful</returns>
    public bool ReadXml( string strFile)
    {
      // An empty path or a writing-mode instance gives false rather than an exception; file I/O
      // errors reach the caller.
      if (string.IsNullOrEmpty( strFile) || _ioMode == IoMode.ForWriting)
        return false;

      try
      {
        // With no resolver, external resources that the file references, such as a DTD, are not
        // fetched during loading.
        _doc.XmlResolver = null;
        // Unlike the stream overload, this path does not set _domReader.Version from the project
        // element.
        _doc.Load( strFile);
      }
      catch (IOException e)
      {
        throw e;
      }

      return true;
    }

    public bool ReadXml(Stream st)
    {
      if (_ioMode == IoMode.ForWriting)
      {
        return false;
      }

      var readerSettings = new XmlReaderSettings();
      // CheckCharacters makes loading fail on characters outside the allowed XML character range.
      readerSettings.CheckCharacters = true;
      var reader = XmlReader.Create(new StreamReader(st), readerSettings);

      try
      {
        _doc.Load(reader);
        // Must follow Load because the version comes from the loaded root element; it is stored on
        // the DomReader that the pattern, material and group readers share.
        _domReader.Version = ReadProjectVersion();
      }
      catch (IOException e)
      {
        throw e;
      }

      return true;
    }


    /// <summary>
    /// Writes PsxmlDom to an XML file
    /// </summary>
    public bool WriteXml( string fileName)
    {
      if (_ioMode == IoMode.ForReading)
        return false;

      // StreamWriter creates or overwrites the file, and disposing it flushes and closes the file
      // before true is returned.
      using (StreamWriter sw = new StreamWriter(fileName))
      {
        this._doc.Save(sw);
      }

      return true;
    }

    /// <summary>
    /// Reads the version attribute of the root p:project element; a missing root, a missing
    /// attribute or unparsable text all give 1.0, so version="2.3" gives 2.3 and version="abc"
    /// gives 1.0.
    /// </summary>
    private Version ReadProjectVersion()
    {
      var strVersion = "1.0"; // Default to 1.0
      var r = this._doc.SelectSingleNode("/p:project", this._namespaceManager);
      if (r?.Attributes?["version"] != null)
      {
        strVersion = r.Attributes["version"].Value;
      }

      Version ver;
      if (!Version.TryParse(strVersion, out ver))
        return Version.Parse("1.0"); // Default to 1.0
      return ver;
    }

    /// <summary>
    /// Note that this function expects a valid root XML node... &lt;project /&gt;
    /// and will call methods on it to import the data in.
    /// </summary>
    public PresentationProject BuildProject(double materialLength,
      MaterialGroup rootGroup,
      MaterialTemplateSelector materialTemplateSelector = null)
    {
      if (this._ioMode != IoMode.ForReading)
        return null;

      var globalUserData = new ProjectGlobalUserData(materialLength);

      var patterns = new List<Pattern>();

      // Project-wide UI settings are optional; they are read before the material pass so that
      // globalUserData is complete when the material/nest reader receives it.
      var ele = _doc.SelectSingleNode("/p:project/ui:userdata", this._namespaceManager) as XmlElement;
      if (ele != null)
      {
        ReadGlobalProjectUserData(globalUserData, ele);
      }

      XmlNodeList patternNodes = this._doc.SelectNodes( "/p:project/p:pattern", this._namespaceManager);

      if( patternNodes == null)
      {
        throw new FileLoadException(Resources.NoPatternsFoundInFile);
      }

      // Rebuilt on each call so ids from an earlier build do not carry over; the material/nest
      // reader resolves pattern references through it.
      _mapStrToPat = new Dictionary<string, Pattern>();

      foreach( XmlElement patEle in patternNodes)
      {
        string patternId = this._domReader.GetAttribute(patEle, "n");
        // Example: if two patterns both have n="p1", loading stops at the second one; patterns
        // with a blank id are never checked and are never added to the map.
        if (!string.IsNullOrWhiteSpace(patternId) && _mapStrToPat.ContainsKey(patternId) )
        {
          throw new FileLoadException(string.Format(Resources.DuplicatePatternId, patternId));
        }

        Pattern pattern = _patternReader.Read(patEle);

        // A pattern the reader returns as null is dropped and its id is not registered.
        if (pattern != null)
        {
          patterns.Add( pattern);

          if (!string.IsNullOrWhiteSpace(patternId))
          {
            _mapStrToPat.Add( patternId, pattern);
          }
        }
      }

      // The variable is reused for the material elements, which go to the material/nest reader
      // together with the id map so that nests can point at the patterns read above.
      patternNodes = _doc.SelectNodes( "/p:project/p:material", this._namespaceManager);

      var materialNestInfo = this._materialNestReader.Read( patternNodes, globalUserData, _mapStrToPat,
        rootGroup, materialTemplateSelector);
      var materials = new MaterialCollection(materialNestInfo.MaterialTemplates,
          materialNestInfo.MaterialInstances);

      // Without import layers no project is built and null is returned, even though patterns and
      // materials were already read.
      if (this._importLayers == null)
      {
        return null;
      }

      var mapGroupGuidToGroups = new Dictionary<Guid, Group>();

      var groupNodes = _doc.SelectNodes("/p:project/p:group", _namespaceManager);
      if (groupNodes != null)
      {
        foreach (XmlElement groupElem in groupNodes)
        {
          var readGroup = this._groupReader.Read(groupElem);
          // Groups with an empty Guid are skipped, and for a repeated Guid the later element
          // replaces the earlier one.
          if (readGroup != null && readGroup.Id != Guid.Empty)
          {
            mapGroupGuidToGroups[readGroup.Id] = readGroup;
          }
        }
      }

      // Copies the import layer map so that the crease entry added below does not change
      // _importLayers.
      IDictionary<Layer, ToolReference> mapLayerToToolReference = new Dictionary<Layer, ToolReference>(_importLayers.ToolReferenceMap);
      var allEntities = patterns.SelectMany(p => p.Entities);
      foreach (Entity entity in allEntities)
      {
        // Example: an entity on Project.DefaultCreaseLayer whose layer has no entry gets that
        // layer mapped to a crease ToolReference built with 0; entities on other unmapped layers
        // get no entry.
        if (!mapLayerToToolReference.ContainsKey(entity.Layer) &&
            entity.Layer.Equals(Project.DefaultCreaseLayer))
        {
          mapLayerToToolReference[entity.Layer] = new ToolReference(ProcessType.Crease, 0);
        }
      }

      // Prefers the first nest that has copies; MaterialNestRead.Read gives every project at least
      // one nest, so First() always finds one.
      var onSheetNest = materialNestInfo.Nests.FirstOrDefault(n => n.Copies.Any()) ?? materialNestInfo.Nests.First();
      var onSheetMaterialTemplate = onSheetNest?.Material.Template;
      // A freshly loaded project is marked as persisted, so it starts with no unsaved changes.
      return new PresentationProject(
        patterns,
        materials,
        materialNestInfo.Nests,
        mapGroupGuidToGroups,
        new ReadOnlyDictionary<Layer, ToolReference>(mapLayerToToolReference),
        Project.SavedState.Persisted,
        onSheetNest,
        onSheetMaterialTemplate);
    }

    /// <summary>
    /// Copies each ui:entry child into globalUserData, keyed by its n attribute; entries without a
    /// key are skipped.
    /// </summary>
    private void ReadGlobalProjectUserData(ProjectGlobalUserData globalUserData, XmlElement ele)
    {
      var xmlNodeList = ele.SelectNodes("ui:entry", this._namespaceManager);

      if( xmlNodeList == null)
      {
        return;
      }

      foreach( XmlElement userDataEntry in xmlNodeList)
      {
        var key = userDataEntry.GetAttribute("n");

        if (string.IsNullOrEmpty( key))
          continue;

        // Search for CDATA first since user editing can add text/spaces around the XML
        var bCData = false;
        var xmlData = userDataEntry.FirstChild;
        // Only a CDATA node that is the very first child counts; otherwise the whole inner XML is
        // used, and an entry with empty content sets nothing.
        if (xmlData != null && xmlData.NodeType == XmlNodeType.CDATA)
        {
          bCData = true;
          globalUserData.SetGlobalSettings( key, xmlData.InnerText);
        }

        if(!bCData)
        {
          var data = userDataEntry.InnerXml;
          if( !string.IsNullOrEmpty(data))
          {
            globalUserData.SetGlobalSettings( key, data);
          }
        }
      }
    }

    /// <summary>
    /// Expected once per instance on an empty document: it appends the root element and registers
    /// every pattern in _mapPatToStr, so the same patterns cannot be added a second time.
    /// </summary>
    public bool BuildDom(PresentationProject proj)
    {
      if( _ioMode != IoMode.ForWriting)
        return false;

      // Set before any writer runs, because all of the writers share this DomWriter.
      _domWriter.ExportLayers = new ExportLayers(proj.ToolReferences);

      // Schema Level Start
      XmlElement projectElement = this._doc.CreateElement( "", "project", this._namespaceManager.LookupNamespace("p"));
      XmlAttribute versionAttribute = _doc.CreateAttribute("version");
      versionAttribute.Value = "1.0"; // Version is always 1.0 currently
      projectElement.Attributes.Append(versionAttribute);

      this._doc.AppendChild( projectElement);

      // Declares the ui prefix on the root element as an explicit xmlns attribute.
      var attr = _doc.CreateAttribute("xmlns:ui");
      attr.Value = this._namespaceManager.LookupNamespace("ui");
      projectElement.Attributes.Append( attr);

      var p = 1;
      foreach (Pattern pat in proj.Patterns)
      {
        // Ids follow collection order; "####" drops leading zeros, so the ids come out as p1, p2,
        // … p10, without padding.
        this._mapPatToStr.Add( pat, string.Format( CultureInfo.InvariantCulture, "p{0:####}", p++));
      }

      // All ids exist before any pattern is written, and the material/nest writer gets the same
      // map so that it can refer to patterns by id.
      foreach( var pat in proj.Patterns)
      {
        this._patternWriter.Write( projectElement, pat, _mapPatToStr[pat]);
      }

      var materialNestInfo = new MaterialNestInfo(proj.Materials.Templates, proj.Materials.Instances,
        proj.Nests);
      this._materialNestWriter.Write(projectElement, materialNestInfo, _mapPatToStr);

      foreach( var group in proj.PatternGroups.Values)
      {
        this._groupWriter.Write( projectElement, group);
      }

      return true;
    }
    
    private readonly XmlDocument _doc;
    private readonly XmlNamespaceManager _namespaceManager;

    private readonly DomReader _domReader;
    private readonly PatternRead _patternReader;
    private readonly MaterialNestRead _materialNestReader;
    private readonly GroupRead _groupReader;

    private readonly DomWriter _domWriter;
    private readonly PatternWrite _patternWriter;
    private readonly MaterialNestWrite _materialNestWriter;
    private readonly GroupWrite _groupWriter;        

    private readonly IoMode _ioMode;

    private readonly ImportLayers _importLayers;

    /// <summary>
    /// Replaced on each BuildProject call; _mapPatToStr is filled only by BuildDom.
    /// </summary>
    private Dictionary< string, Pattern> _mapStrToPat = new Dictionary<string, Pattern>();
    private readonly Dictionary< Pattern, string> _mapPatToStr = new Dictionary<Pattern, string>();
  }
}
