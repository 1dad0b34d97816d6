/*
 * Reads and writes a project's patterns, entities, materials, tables and copies as namespaced XML,
 * with rights checks and an optional encrypted envelope. On load, ReadXml fills the held
 * XmlDocument and ProcessNewDoc checks rights and decrypts an envelope. BuildProject then walks
 * the tree into Pattern, Entity, Material and Table objects, resolving copy links through the
 * pattern IDs recorded while patterns were read. On save, BuildDom builds a fresh tree, numbering
 * patterns so copies can point at them, and WriteXml runs ProcessBeforeWrite (which may encrypt)
 * before saving. All value parsing and formatting goes through one shared type map and the string,
 * color, scalar and vector readers and writers built on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Drawing;
using System.Security;

using Quaneren.Core;
using Quaneren.Mathematics;

namespace Quaneren.Psxml
{
	/// <summary>
	/// One instance carries the state of its read and write passes: the ID maps, the
	/// generated-entity-name counter and the layout offset are never cleared, so reusing an
	/// instance carries them into the next pass.
	/// </summary>
	public class PsxmlDom
	{
		/// <summary>
		/// Passing null makes the other constructor create an empty XmlDocument, which is what
		/// BuildDom needs to append a root.
		/// </summary>
		public PsxmlDom()
			: this(null)
		{}

		/// <summary>
		/// Every XPath query and tag writer in this class resolves the p, ui and ee prefixes
		/// through the namespace manager made here. All eight readers and writers share the one
		/// type map, the same object whose errors GetErrors returns and whose IsVerbose flag the
		/// property forwards to.
		/// </summary>
		public PsxmlDom(XmlDocument doc)
		{
			//the user has given us an existing document
			_doc = doc;

			//make a new document if no document was given
			if (_doc == null)
				_doc = new XmlDocument();

			//AddNamespace is publically exposed off the document...
			// and namespace manager can be used to access a namespace prefix.
			_nsmgr = new XmlNamespaceManager(_doc.NameTable);
			// These prefixes must match those in the query strings below, such as
			// "/p:project/p:pattern" and "/ee:encenv/ee:key"; a different URI here changes which
			// elements those queries match.
			_nsmgr.AddNamespace("p", "http://vendor.example/psxml");
			_nsmgr.AddNamespace("ui", "http://vendor.example/psxml/ui");
			_nsmgr.AddNamespace("ee", "http://vendor.example/encenv");

			//also sets up a default type map.
			_dt = new PsxmlDT(_nsmgr);

			//these readers use the default type map.
			_strReader = new PsxmlDTStringReader(_dt);
			_colorReader = new PsxmlDTColorReader(_dt);
			_scalarReader = new PsxmlDTScalarReader(_dt);
			_vectReader = new PsxmlDTVectorReader(_dt);

			//these writers also use the default type map.
			_strWriter = new PsxmlDTStringWriter(_dt);
			_colorWriter = new PsxmlDTColorWriter(_dt);
			_scalarWriter = new PsxmlDTScalarWriter(_dt);
			_vectWriter = new PsxmlDTVectorWriter(_dt);
		}

		/// <summary>
		/// In this class _key is assigned only on the unencrypted, full-rights path of
		/// ProcessNewDoc, where it becomes NoKey; otherwise it keeps its starting value.
		/// </summary>
		internal Guid KeyID
		{
			get { return _key; }
		}

		/// <summary>
		/// ProcessNewDoc sets this: false only when full-open rights are granted, true after the
		/// read-only fallback or when an unencrypted file is allowed only read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get { return _bReadOnly; }
		}

		/// <summary>
		/// Set only on the encrypted path of ProcessNewDoc, by comparing _key with the tutorial key
		/// ID.
		/// </summary>
		public bool IsTutorial
		{
			get { return _bOpenTutorial; }
		}

		/// <summary>
		/// Gates every ui: read in BuildProject, BuildPSPattern, BuildPSMaterialGroup and
		/// BuildPSMaterial; it starts true, and BuildMaterialProject forces it on for its pass and
		/// then restores it.
		/// </summary>
		public bool CanReadUIExtentions
		{
			get { return _bReadUI; }
			set { _bReadUI = value; }
		}

		/// <summary>
		/// Only when this is true does BuildPSPattern look at the clipboard, centering, perimeter
		/// and alignment flags below; otherwise they have no effect on loading.
		/// </summary>
		public bool OverrideValues
		{
			get { return _bOverride; }
			set { _bOverride = value; }
		}

		/// <summary>
		/// When set (with OverrideValues, not from clipboard), each pattern is centered before its
		/// perimeter is rebuilt.
		/// </summary>
		public bool OverrideCenterPat
		{
			get { return _bCenterPat; }
			set { _bCenterPat = value; }
		}

		/// <summary>
		/// With OverrideValues, chooses MakePerim over MakePerimBox for the override step; the
		/// final perimeter step in BuildPSPattern still follows IsDerivedPerim.
		/// </summary>
		public bool OverridePerimByEntity
		{
			get { return _bPerimByEnt; }
			set { _bPerimByEnt = value; }
		}

		/// <summary>
		/// With OverrideValues, lays loaded patterns out in a row along X using the running offset
		/// _ptOffset.
		/// </summary>
		public bool OverrideAlignPatterns
		{
			get { return _bAlignPatterns; }
			set { _bAlignPatterns = value; }
		}

		/// <summary>
		/// Read in two places: in BuildPSPattern it replaces the center, perimeter and alignment
		/// overrides with a plain MakePerim, and in ProcessBeforeWrite it selects the edit
		/// operation instead of the save operation for rights and encryption.
		/// </summary>
		public bool IsFromClipboard
		{
			get { return _bFromClipboard; }
			set { _bFromClipboard = value; }
		}

		/// <summary>
		/// When set, BuildProject renames loaded patterns through MakeUniqueNames with no existing
		/// set, so only clashes within the file are resolved.
		/// </summary>
		public bool EnforceUniqueNames { get; set; }

		/// <summary>
		/// Gates all ui: output in BuildDom; it starts false, and BuildDomMaterials forces it on
		/// for its pass and then restores it.
		/// </summary>
		public bool WriteUIExtentions
		{
			get { return _bWriteUI; }
			set { _bWriteUI = value; }
		}

		/// <summary>
		/// Stored through the four-argument BuildDom overload.
		/// </summary>
		public int SignificantFigures
		{
			get { return _nSigFigs; }
			set { _nSigFigs = value; }
		}

		/// <summary>
		/// Forwarded to the shared type map, so setting it before a build affects every reader and
		/// writer built on that map.
		/// </summary>
		public bool IsVerbose
		{
			get { return _dt.IsVerbose; }
			set { _dt.IsVerbose = value; }
		}

		// Sets the user-readable error text into the given string list
		// and return the count of errors returned.
		public int GetErrors(List<string> errors)
		{
			// Appends rather than replaces, so entries already in the caller's list stay; the
			// count returned is the type map's total, not the list's new length.
			errors.AddRange(_dt.Errors);
			return _dt.Errors.Count;
		}

		#region read xml
		/// <summary>
		/// The empty path means no loading: the document already held, for example one given to the
		/// constructor, is processed as is.
		/// </summary>
		public bool ReadXml()
		{
			return ReadXml("");
		}

		/// <summary>
		/// A null or empty path skips loading. Any exception from Load reaches the caller, since
		/// the IOException handler rethrows and nothing else is caught. ProcessNewDoc as written
		/// returns true or throws, so this returns true or throws.
		/// </summary>
		public bool ReadXml(string strFile)
		{
			bool bDone = false;
			if (strFile == null || strFile.Length == 0)
				bDone = true; //use the current document
			else
			{
				try
				{
					// A null resolver stops Load from fetching external DTDs or entities named in
					// the file.
					_doc.XmlResolver = null;
					_doc.Load(strFile);
					bDone = true;
				}
				catch (IOException e)
				{
					throw e;
				}
			}
			if (bDone)
			{
				if (ProcessNewDoc()) return true;
			}
			return false;
		}

		/// <summary>
		/// Wraps the stream in a text reader with no resolver, so the same no-external-resource
		/// rule as the path overload applies.
		/// </summary>
		public bool ReadXml(Stream st)
		{
            XmlTextReader xr = new XmlTextReader(st);
            xr.XmlResolver = null;
            return ReadXml(xr);
        }

        /// <summary>
        /// A null reader processes the current document, the same as an empty path in the string
        /// overload.
        /// </summary>
        public bool ReadXml(XmlReader xml)
        {
			bool bDone = false;
			if (xml == null)
				bDone = true; //use current doc
			else
			{
				try
				{
					_doc.Load(xml);
					bDone = true;
				}
				catch (IOException e)
				{
					throw e;
				}
			}
			if (bDone)
			{
				if (ProcessNewDoc()) return true;
			}
			return false;
        }
		#endregion

		/// <summary>
		/// A null key makes the other overload ask PskRights.ChooseRights for one.
		/// </summary>
		private bool ProcessBeforeWrite()
		{
			return ProcessBeforeWrite(null);
		}

		/// <summary>
		/// Trace: ProcessDoc false returns true with no checks or encryption. A null key after the
		/// prompt means the user chose nothing, so it returns false and the caller writes nothing.
		/// A key other than NoKey encrypts _doc in place or throws. NoKey saves plain text only if
		/// the current rights allow NoKey for the operation, otherwise it throws.
		/// </summary>
		private bool ProcessBeforeWrite(Guid? keyOverride)
		{
			if (!ProcessDoc)
				return true;

			// The same operation ID is used for the rights prompt, the key check and the
			// encryption, so a clipboard write is checked as an edit rather than a save.
			Guid op = _bFromClipboard ? PskRights.EditOperation : PskRights.SaveOperation;

			// ask for the rights to use if no key was given
			if (!keyOverride.HasValue)
				keyOverride = PskRights.ChooseRights(op, "Saving");

			if (!keyOverride.HasValue)
				return false;

			// After this branch, _doc holds the envelope returned by Encode, not the plain project
			// tree, and that envelope is what the caller's WriteXml saves.
			if (keyOverride.Value != PskRights.NoKey)
			{
				if (!WriteEncryptedDocument(op, keyOverride.Value))
					throw new SecurityException("Error processing encryption.");
				return true;
			}

			// An unencrypted save is allowed only when the rights permit NoKey for this operation.
			if (!PskRights.Current.IsKeyAllowed(op, keyOverride.Value))
				throw new SecurityException("Key not allowed.");
			return true;
		}

		/// <summary>
		/// The Guid overloads skip the rights prompt by passing the key straight to
		/// ProcessBeforeWrite; each WriteXml writes nothing when that returns false.
		/// </summary>
		public bool WriteXml(string fileName, Guid keyOverride)
		{
			if (!ProcessBeforeWrite(keyOverride))
				return false;

			// The writer replaces any existing file and is disposed by the using block even if
			// Save throws.
			using (StreamWriter s = new StreamWriter(fileName))
				_doc.Save(s);
			return true;
		}

		public bool WriteXml(Stream stream, Guid keyOverride)
		{
			if (!ProcessBeforeWrite(keyOverride))
				return false;

			// The caller owns the stream; the document is written at its current position.
			_doc.Save(stream);
			return true;
		}

		public bool WriteXml(XmlWriter writer, Guid keyOverride)
		{
			if (!ProcessBeforeWrite(keyOverride))
				return false;

			_doc.Save(writer);
			return true;
		}

		/// <summary>
		/// The overloads without a key let ProcessBeforeWrite prompt the user for rights.
		/// </summary>
		public bool WriteXml(string fileName)
		{
			if (!ProcessBeforeWrite())
				return false;

			using (StreamWriter s = new StreamWriter(fileName))
				_doc.Save(s);

			return true;
		}

		public bool WriteXml(Stream stream)
		{
			if (!ProcessBeforeWrite())
				return false;

			_doc.Save(stream);
			return true;
		}

		public bool WriteXml(XmlWriter writer)
		{
			if (!ProcessBeforeWrite())
				return false;

			_doc.Save(writer);
			return true;
		}
		
		/// <summary>
		/// When false, ProcessNewDoc and ProcessBeforeWrite both return true at once: no rights
		/// check, no decryption, no encryption.
		/// </summary>
		public bool ProcessDoc
		{
			get { return _bProcessDoc; }
			set { _bProcessDoc = value; }
		}

		/// <summary>
		/// Classifies the loaded root: an "encenv" root is an encrypted envelope, anything else is
		/// treated as a plain file. Must run after Load and before BuildProject, because decryption
		/// replaces _doc.
		/// </summary>
		public bool ProcessNewDoc()
		{
			if (!ProcessDoc)
				return true;

			// test the document to see if it is an encrypted document
			if (_doc.DocumentElement.LocalName == "encenv")
			{
				// The full-open attempt passes bThrow false, so a refusal falls through to the
				// read-only attempt instead of throwing.
				_bReadOnly = false;
				// try to decrypt it with modify rights
				if (!ReadEncryptedDocument(PskRights.OpenFullOperation, false))
				{
					// no modify rights.  try with read only rights
					_bReadOnly = true;
					// This attempt throws on a missing or disallowed key; a plain false from it,
					// such as a failed signature, reaches the code 0 exception below.
					bool bRetVal = ReadEncryptedDocument(PskRights.OpenReadOnlyOperation, true);
					_bOpenTutorial = (_key == PskRights.TutorialKeyID);
					if (!bRetVal)
						throw new SecurityException("There is no permission to open this document (code 0).");
					return bRetVal;
				}
				else
				{
					_bOpenTutorial = (_key == PskRights.TutorialKeyID);
					return true;
				}
			}
			else
			{
				//this is an old file before encryption.
				_bReadOnly = true;

				// Plain files are checked against NoKey: full-open rights clear the read-only
				// flag, read-only rights keep it, and neither throws.
				if (PskRights.Current.IsKeyAllowed(PskRights.OpenFullOperation, PskRights.NoKey))
				{
					_bReadOnly = false;
					_key = PskRights.NoKey;
				}
				else if (PskRights.Current.IsKeyAllowed(PskRights.OpenReadOnlyOperation, PskRights.NoKey))
				{}
				else
					throw new SecurityException("There is no permission to open this document (code 2).");

				return true;
			}
		}

		/// <summary>
		/// Returns null when the envelope has no ee:key element; otherwise the key ID comes from
		/// that element's "l" attribute.
		/// </summary>
		private Guid? GetKeyID()
		{
			XmlElement eleKey = _doc.SelectSingleNode("/ee:encenv/ee:key", _nsmgr) as XmlElement;
			if (eleKey == null)
				return null;

			return _dt.GetGuidAttribute(eleKey, "l");
		}

		/// <summary>
		/// The rights document's signature is checked first but only acted on after the key ID
		/// checks. Missing key, cleared key and disallowed key each throw or return false according
		/// to bThrow. A bad signature always returns false without throwing, unless the ID is the
		/// tutorial key. On success _doc is replaced by the decoded tree.
		/// </summary>
		private bool ReadEncryptedDocument(Guid op, bool bThrow)
		{
			Quaneren.Security.Unlock.CallabexDecEmbKey dec = new Quaneren.Security.Unlock.CallabexDecEmbKey();
			XmlDocument docKey = PskRights.GetPskDoc();
			bool bValid = PskRights.VerifyPskSignature(docKey);

			//we'll hit this error if the document is one that we don't know about.
			Guid? id = GetKeyID();
			if (id == null)
			{
				if (bThrow)
					throw new IOException("Document is missing key reference.");
				return false;
			}
			//we'll hit this error if the document has been through an utility
			// that clears the private key.
			if (id.Value == new Guid("DEF17128-C129-47c2-A094-43ADB1C99894"))
			{
				if (bThrow)
					throw new IOException("Document is missing a valid key reference.");
				return false;
			}


			//we'll hit this error if the document was encoded with a key
			// that fails the check-sum program.
			bool bOverride = (id == PskRights.TutorialKeyID);
			// Tutorial-key documents are decoded even when the rights signature fails; every other
			// key needs a valid signature.
			if (!bValid && !bOverride)
				return false;

			//this error will be hit if the document was encoded with a
			// valid key, but that key isn't associated with the current machine.
			if (!PskRights.Current.IsKeyAllowed(op, id.Value))
			{
				if (bThrow)
					throw new SecurityException("There is no permission to open this document (code 3).");
				return false;
			}

			// The operation ID's string form is passed to the decoder, and the returned document
			// replaces _doc, so later queries in BuildProject run against the decrypted tree.
			_doc = dec.Decode(_doc, docKey, op.ToString());

			return true;
		}

		/// <summary>
		/// A failed signature returns false, which ProcessBeforeWrite turns into a
		/// SecurityException; a null result from Encode throws here. The key ID and the operation
		/// go to the encoder as strings.
		/// </summary>
		private bool WriteEncryptedDocument(Guid op, Guid idKey)
		{
			Quaneren.Security.Unlock.CallabexEncEmbKey enc = new Quaneren.Security.Unlock.CallabexEncEmbKey();
			XmlDocument docKey = PskRights.GetPskDoc();
			if (!PskRights.VerifyPskSignature(docKey))
				return false;

			_doc = enc.Encode(_doc, docKey, op.ToString(), idKey.ToString());
			if (_doc == null)
				throw new SecurityException("Could not complete encryption.");

			return true;
		}

        #region Dom construction
        /// <summary>
        /// Static events, so a handler sees the builds of every instance; the args carry both the
        /// instance and the project.
        /// </summary>
        public static event EventHandler<BuildEventArgs> PreBuildProject;
        public static event EventHandler<BuildEventArgs> PostBuildProject;

        /// <summary>
        /// The handler list is read once into temp and invoked through ?., so nothing is called
        /// when no handler is attached.
        /// </summary>
        static void OnPreBuildProject(PsxmlDom doc, Project project)
        {
            var temp = PreBuildProject;

			temp?.Invoke(doc, new BuildEventArgs(doc, project));
        }

        static void OnPostBuildProject(PsxmlDom doc, Project project)
        {
            var temp = PostBuildProject;

			temp?.Invoke(doc, new BuildEventArgs(doc, project));
        }

		// the foundation of our dom functionality.
		public void BuildProject(Project proj)
		{
			// PostBuildProject fires from finally, so handlers are told even when reading throws
			// part way through.
			try
			{
				OnPreBuildProject(this, proj);			

				// scan our patterns
				XmlNodeList nlPats = _doc.SelectNodes("/p:project/p:pattern", _nsmgr);
				// Patterns are read before materials because BuildPSPattern records each pattern's
				// "n" ID, and the material copies read afterwards resolve their links against
				// those IDs. A pattern for which BuildPSPattern returns false is not added.
				foreach (XmlElement elePat in nlPats)
				{
					Pattern pat = new Pattern();
					if (BuildPSPattern(pat, elePat))
						proj.Patterns.Add(pat);
				}
			
				// make all the pattern names unique if asked
				if (EnforceUniqueNames)
					PsxmlDom.MakeUniqueNames(null, proj.Patterns);

				// scan our materials
				nlPats = _doc.SelectNodes("/p:project/p:material", _nsmgr);

				// BeginUpdate and EndUpdate bracket the clear, the adds and the current-index
				// change as one update of the collection.
				proj.Materials.BeginUpdate();

				// make a copy of our standard ones.
				List<Material> list = new List<Material>(proj.Materials);
				// Materials already in the project are removed, so afterwards only those read from
				// the file remain, even when the file has none.
				proj.Materials.Clear();
				foreach (XmlElement eleMat in nlPats)
				{
					Material mat = new Material();
					if (BuildPSMaterial(mat, eleMat))
						proj.Materials.Add(mat);
				}

				if (CanReadUIExtentions)
				{
					int? nCur = _dt.GetIntAttribute(_doc.DocumentElement, "ui:CurMtrlIndex");
					if (nCur != null)
					{
						// Zero is excluded along with out-of-range values, so 0 leaves
						// CurrentIndex unchanged; with 3 materials only 1 or 2 are applied.
						if (nCur.Value > 0 && nCur.Value < proj.Materials.Count)
							proj.Materials.CurrentIndex = nCur.Value;
					}
				}
				proj.Materials.EndUpdate();

				if (CanReadUIExtentions)
				{
					// User data is read only with UI extensions on, matching BuildDom, which
					// writes it only when UI extensions are written.
					XmlNode ele = _doc.SelectSingleNode("/p:project/ui:userdata", _nsmgr);
					if (ele != null)
					{
						BuildPSUserData(proj, ele as XmlElement);
					}
				}
			}
			finally
			{
				OnPostBuildProject(this, proj);
			}
		}

		/// <summary>
		/// Entries with a missing or empty "n" are skipped, since GetAttribute returns an empty
		/// string for a missing attribute. A CDATA first child gives the value as its raw text.
		/// Otherwise the entry's InnerXml is used when non-empty, so markup written without CDATA
		/// is kept as markup text.
		/// </summary>
		private void BuildPSUserData(Project proj, XmlElement ele)
		{
			XmlNodeList nl = ele.SelectNodes("ui:entry", _nsmgr);
			foreach (XmlElement child in nl)
			{
				string strName = child.GetAttribute("n");
				if (strName != null && strName.Length > 0)
				{
					bool hasValue = false;
					XmlNode first = child.FirstChild;
					if (first != null)
					{
						if (first.NodeType == XmlNodeType.CDATA)
						{
							hasValue = true;
							proj.UserData.SetUserData(strName, first.InnerText);
						}
					}

					if (!hasValue)
					{
						string strValue = child.InnerXml;
						if (strValue != null && strValue.Length > 0)
							proj.UserData.SetUserData(strName, strValue);
					}
				}
			}
		}

		/// <summary>
		/// Each p:materials group under the root becomes its own collection appended to
		/// materialLists, and materials flagged as defaults are also added to defaultMaterials. UI
		/// reading is forced on because the default flags are ui: attributes.
		/// </summary>
		public void BuildMaterialProject(List<MaterialCollection> materialLists, MaterialCollection defaultMaterials)
		{
			//we composite with the product information.
			bool bUI = CanReadUIExtentions;
			CanReadUIExtentions = true;

			//get all of our material collections
			XmlNodeList nlMats = _doc.SelectNodes("/p:project/p:materials", _nsmgr);
			foreach (XmlElement eleMat in nlMats)
			{
				MaterialCollection list = new MaterialCollection();
				BuildPSMaterialGroup(list, eleMat, defaultMaterials);
				materialLists.Add(list);
			}

			//and put the user setting back
			CanReadUIExtentions = bUI;
		}

		/// <summary>
		/// list.Name is set only when a string child is found. A group flagged ui:isDefault makes
		/// every material in it a default; otherwise each material's own flag decides. Only
		/// materials that BuildPSMaterial accepts are added to either list.
		/// </summary>
		private void BuildPSMaterialGroup(MaterialCollection list, XmlElement ele, MaterialCollection listDefaults)
		{
			//materials have names now.
			string strName = "Default";
			if (_strReader.GetFirstChild(ele, ref strName))
				list.Name = strName;

			bool bMainDefault = (CanReadUIExtentions && _dt.GetBoolAttribute(ele, "ui:isDefault", false));

			//get all of our material collections
			XmlNodeList nlMats = ele.SelectNodes("p:material", _nsmgr);
			foreach (XmlElement eleMat in nlMats)
			{
				Material mat = new Material();
				if (BuildPSMaterial(mat, eleMat))
				{
					list.Add(mat);

					if (bMainDefault || (CanReadUIExtentions && _dt.GetBoolAttribute(eleMat, "ui:isDefault", false)))
						listDefaults.Add(mat);
				}
			}
		}

		/// <summary>
		/// Order matters: position, rotation and name first, then the perimeter and UI attributes,
		/// then the ID mapping, then the entities. The perimeter is rebuilt last because it is
		/// derived from the entities. Returns false only when no entity could be built.
		/// </summary>
		public bool BuildPSPattern(Pattern pat, XmlElement elePat)
		{
			Point2d ptPos = Point2d.Zero;
			// A missing "pos" child leaves the point at zero, which is then assigned.
			_vectReader.GetNamedOrDefaultChild(elePat, ref ptPos, "pos");
			pat.Position = ptPos;

			double dRot = 0d;
			// Rotation is assigned only when present, so the Pattern keeps its own default
			// otherwise.
			if (_scalarReader.GetNamedOrDefaultChild(elePat, ref dRot, "rot"))
				pat.Rotation = dRot;

			string[] strPatInfo = new string[]{"", "", ""};
			string[] strInfoKeys = new string[]{"name", "GradeFileName", "GradeItemName"};
			_strReader.GetNamedOrDefaultChildren(elePat, ref strPatInfo, strInfoKeys);
			pat.Name = strPatInfo[0];
			
			//process to see if there are any attributes to set
			XmlElement eleAttrib = elePat.SelectSingleNode("p:attrib", _nsmgr) as XmlElement;
			if (eleAttrib != null)
				SetPatternAttributes(eleAttrib, pat);

			if (CanReadUIExtentions)
			{
				eleAttrib = elePat.SelectSingleNode("ui:attrib", _nsmgr) as XmlElement;
				if (eleAttrib != null)
					BuildPSPatternUIAttributes(eleAttrib, pat);
			}

			//get the id number for interal mapping
			string strMapID = _dt.GetAttribute(elePat, "n");
			if (strMapID != null)
			{
				// A duplicate ID is logged but not rejected: the later pattern replaces the
				// earlier one in the map, so copies linking to that ID resolve to the later
				// pattern.
				if (_mapStrToPat.ContainsKey(strMapID))
					_dt.LogError(elePat, "n", "Duplicate Pattern ID \"{0}\".", new object[] { strMapID }); 

				_mapStrToPat[strMapID] = pat;
			}

			// The ID is already mapped at this point, even if this returns false and BuildProject
			// drops the pattern.
			if (!BuildPSEntities(pat, elePat))
				return false;

			if (OverrideValues)
			{
				//perim should be taken care of in the optomizer
				if (IsFromClipboard)
					pat.MakePerim();
				else
				{
					if (OverrideCenterPat)
						pat.CenterPattern();

					if (OverridePerimByEntity)
						pat.MakePerim();
					else
						pat.MakePerimBox();

					if (OverrideAlignPatterns)
					{
						//lay patterns out one next to the other for placement
						MinMax mm = pat.MinMax;
						// Worked example with _ptOffset at zero: a pattern 4 wide gives a
						// clearance of 2. The offset moves to 2.2, the pattern's center is moved
						// there, and the offset moves on to 4.2. A next pattern 6 wide gets its
						// center at 4.2+3.3=7.5 and its left edge at 4.5, a gap of 0.3. The move
						// also puts every center at Y 0.
						double dClearance = Math.Abs(mm.Min.X - mm.Max.X) / 2;
						_ptOffset += new Point2d(dClearance * 1.1, 0);
						pat.Move(_ptOffset - pat.Center);
						_ptOffset += new Point2d(dClearance, 0);
					}
				}
			}


			// always keep the perims up to date.
			if (pat.IsDerivedPerim)
				pat.MakePerim();
			else
				pat.MakePerimBox();

            // Counts are kept in the type map per tag name; patterns count under "pat".
            _dt.IncramentCounter("pat");
			return true;
		}

		/// <summary>
		/// Returns true only when at least one entity was added. Only elements in the p namespace
		/// are considered, so ui: children such as ui:attrib are passed over without a log entry.
		/// </summary>
		private bool BuildPSEntities(Pattern pat, XmlElement elePat)
		{
			//we go through the child nodes instead of using selectall
			// because they have to come out in the order they appear.
			foreach (XmlLinkedNode node in elePat.ChildNodes)
			{
				XmlElement eleEnt = node as XmlElement;
				if (eleEnt == null || eleEnt.NamespaceURI != _dt.nsmgr.LookupNamespace("p"))
					continue;
		
				Entity ent = null;
				switch (eleEnt.LocalName)
				{
					case "poly":
						ent = BuildPSPoly(eleEnt);
						break;
					case "ellipse":
						ent = BuildPSEllipse(eleEnt);
						break;
					case "vwpoly":
						_dt.LogError(elePat, "<" + eleEnt.Name + "/>", "Not implemented");
						break;
					case "line":
						ent = BuildPSLine(eleEnt);
						break;
					case "vwline":
						_dt.LogError(elePat, "<" + eleEnt.Name + "/>", "Not implemented");
						break;
					case "arc":
						ent = BuildPSArc(eleEnt);
						break;
					case "point":
						ent = BuildPSPoint(eleEnt);
						break;
					case "bez":
						ent = BuildPSBez(eleEnt);
						break;
					// If the font cannot be built as a single FontEntity, its child elements are
					// read as entities and added flat to the pattern instead. ent stays null, so
					// those children are counted by the nested BuildPSEntities call, not here.
					case "font":
						ent = BuildPSFont(eleEnt);
						if (ent == null)
						{
							EntityCollection cols = BuildPSFontEntities(eleEnt);
							if (cols != null)
							{
								foreach (Entity e in cols)
									pat.Entities.Add(e);
							}
						}
						break;
					case "text":
						ent = BuildPSText(eleEnt);
						break;
					case "rect":
						ent = BuildPSRect(eleEnt);
						break;
					case "dart":
						_dt.LogError(elePat, "<" + eleEnt.Name + "/>", "Not implemented");
						break;
					case "dtdata":
						_dt.LogError(elePat, "<" + eleEnt.Name + "/>", "Not implemented");
						break;
					case "notchpts":
						_dt.LogError(elePat, "<" + eleEnt.Name + "/>", "Not implemented");
						break;
					case "grSizes":
						_dt.LogError(elePat, "<" + eleEnt.Name + "/>", "Not implemented");
						break;
					//known attribute children go in this case
					case "s":
					case "sa":
					case "st":
					case "sta":
					case "v":
					case "va":
					case "c":
					case "ca":
					case "attrib"://perim
						break;
					//unknown children go in the default case
					default:
						_dt.LogError(elePat, "<" + eleEnt.Name + "/>", "Unknown tag");
						break;

				}
				if (ent != null)
				{
					_dt.IncramentCounter(eleEnt.Name);
					pat.Entities.Add(ent);
				}
			}

			return (pat.Entities.Count > 0);
		}

		/// <summary>
		/// A missing location or string is logged, but the entity is still built with a zero point
		/// or an empty string. Height, rotation and character rotation come from the "h", "t" and
		/// "c" children, defaulting to 0.25, 0 and 0, the same defaults BuildDomText writes
		/// against.
		/// </summary>
		private Entity BuildPSText(XmlElement ele)
		{
			string		strText = "";
			Point2d ptLoc = Point2d.Zero;

			//these are kind of trivial
			if (!_vectReader.GetFirstChild(ele, ref ptLoc))
				_dt.LogError(ele, "<va/>", "no center point for text.");
			if (!_strReader.GetFirstChild(ele, ref strText))
				_dt.LogError(ele, "<sta/>", "no string for text.");

			double[] d = new double[]{0.25, 0, 0};
			_scalarReader.GetNamedOrDefaultChildren(ele, ref d, new string[]{"h", "t", "c"});
			TextEntity textEnt = new TextEntity(strText, ptLoc, d[0], d[1], d[2]);

			//set the style the same as any other
			BuildPSE(textEnt, ele);
			return textEnt;
		}

		/// <summary>
		/// Returns null, after logging, on a missing string, a missing location, fewer than three
		/// scalars, or a face not available on the system. That null makes BuildPSEntities fall
		/// back to the element's child entities.
		/// </summary>
		private Entity BuildPSFont(XmlElement ele)
		{
			string strText = "text";
			if (!_strReader.GetFirstChild(ele, ref strText))
			{
				_dt.LogError(ele, "<sta />", "no string for font element.");
				return null;
			}
			Point2d ptLoc = Point2d.Zero;
			if (!_vectReader.GetFirstChild(ele, ref ptLoc))
			{
				_dt.LogError(ele, "<va/>", "no center point for font element.");
				return null;
			}
			string strFace = _dt.GetAttribute(ele, "face", "Arial");
			// The style number maps through PsxmlFontStyle(int): 0 to 3, with any other value read
			// as regular.
			int nStyle = _dt.GetIntAttribute(ele, "style", 0);
			FontStyle style = PsxmlFontStyle(nStyle);
			List<double> listScalars = new List<double>();
			_scalarReader.GetChildren(ele, listScalars);
			if (listScalars.Count < 3)
			{
				_dt.LogError(ele, "<sa/>", "not enought scalars for the font element.");
				return null;
			}

			// The scalars are in the order BuildDomFont writes them: rotation, x scale, height.
			// Indexes 2 and 1 are passed swapped, giving FromPsxml rotation, height, then x scale.
			FontEntity fe = FontEntity.FromPsxml(strText, strFace, style, listScalars[0], listScalars[2], listScalars[1]);
			if (fe == null)
			{
				_dt.LogError(ele, "<sa/>", "The requested font was not on this system.  Using entity representation instead.");
				return null;
			}

			BuildPSE(fe, ele);
			return fe;
		}

		/// <summary>
		/// The new Pattern serves only as a container for the recursive read; null is returned when
		/// the children yield no entity.
		/// </summary>
		private EntityCollection BuildPSFontEntities(XmlElement parent)
		{
			Pattern pat = new Pattern();
			if (BuildPSEntities(pat, parent))
			{
				return pat.Entities;
			}

			return null;
		}

		/// <summary>
		/// Every vector child is taken as a control point, in document order.
		/// </summary>
		private Entity BuildPSBez(XmlElement ele)
		{
			List<Point2d> pnts = new List<Point2d>();
			_vectReader.GetChildren(ele, pnts);
			BezierEntity bez = new BezierEntity(pnts);
			BuildPSE(bez, ele);
			return bez;
		}

		/// <summary>
		/// Defaults a=1, b=1, t=0, stt=0 and swt=2π give a full unit ellipse. The axis lengths are
		/// taken as absolute values, and the "reverse" attribute sets the direction.
		/// </summary>
		private Entity BuildPSEllipse(XmlElement ele)
		{
			List<Point2d> pnts = new List<Point2d>();
			_vectReader.GetChildren(ele, pnts);
			double[] d = new double[] { 1, 1, 0, 0, TWO_PI };
			_scalarReader.GetNamedOrDefaultChildren(ele, ref d, new string[] { "a", "b", "t", "stt", "swt" });
			Ellipse2d e = new Ellipse2d(pnts[0], Math.Abs(d[0]), Math.Abs(d[1]), d[2], d[3], d[4]);
			EllipseEntity eEnt = new EllipseEntity(e);
			eEnt.Ellipse.IsCounterClockwise = _dt.GetBoolAttribute(ele, "reverse", false);
			BuildPSE(eEnt, ele);
			return eEnt;
		}
		
		private Entity BuildPSArc(XmlElement ele)
		{
			List<Point2d> pnts = new List<Point2d>();
			_vectReader.GetChildren(ele, pnts);

            // Defaults r=0, stt=0 and swt=2π mean an arc without a "swt" child is read as a full
            // circle.
            double[] d = new double[] { 0, 0, TWO_PI };
            _scalarReader.GetNamedOrDefaultChildren(ele, ref d, new string[] { "r", "stt", "swt" });

			if (pnts.Count < 1)
			{
				_dt.LogError(ele, "<va/>", "no center point for an arc.");
				return null;
			}

			ArcEntity arcEnt;
			// A sweep within 0.0001 of 2π or -2π is read as a full circle. Any other sweep is converted
			// to a three-point arc through its start, middle and end.
			if (Math.Abs(Math.Abs(d[2]) - TWO_PI) < 0.0001)
			{//this is a full circle
				// Only the center, the radius and the sign of the sweep are kept for a circle; the
				// start angle is dropped.
				arcEnt = new ArcEntity(new Circle2d(pnts[0], d[0], d[2] < 0));
			}
			else
			{
				// For example r=1, stt=0 and swt=π/2 give the start, middle and end points at
				// angles 0, π/4 and π/2, and the three-point arc is built from those.
				CenterRadiusStartSweepArc2d arcTemp = new CenterRadiusStartSweepArc2d(pnts[0], d[0], d[1], d[2]);
				ThreePointArc2d arc = new ThreePointArc2d(arcTemp.Start, arcTemp.Middle, arcTemp.End);
				arcEnt = new ArcEntity(arc);
			}
			BuildPSE(arcEnt, ele);
			return arcEnt;
		}

		/// <summary>
		/// One vector sets the origin only; two or more set the origin and the direction vector,
		/// and any extras are ignored. An explicit IsDrillHole attribute decides the drill-hole
		/// type. Without one, a Cut or Cut2 plot type makes a drill hole. The PlotType test
		/// therefore has to come after BuildPSE has read the plot type.
		/// </summary>
		private Entity BuildPSPoint(XmlElement ele)
		{
			List<Point2d> pnts = new List<Point2d>();
			_vectReader.GetChildren(ele, pnts);
			string strTxt = null;
			_strReader.GetFirstChild(ele, ref strTxt);
			if (pnts.Count < 1)
			{
				_dt.LogError(ele, "<va/>", "not enought points for a point.");
				return null;
			}
			PointEntity pEnt;
			if (pnts.Count >= 2)
				pEnt = new PointEntity(pnts[0], pnts[1], strTxt);
			else
				pEnt = new PointEntity(pnts[0], strTxt);
			BuildPSE(pEnt, ele);

			bool? b = _dt.GetBoolAttribute(ele, "IsDrillHole");
			if (b != null)
			{
				if (b.Value)
					return new DrillHoleEntity(pEnt);
				return pEnt;
			}
			else if (pEnt.PlotType == PlotType.Cut || pEnt.PlotType == PlotType.Cut2)
				return new DrillHoleEntity(pEnt);
			return pEnt;
		}

		/// <summary>
		/// Only the first two vectors are used; fewer than two is logged and yields no entity.
		/// </summary>
		private Entity BuildPSLine(XmlElement ele)
		{
			List<Point2d> pnts = new List<Point2d>();
			_vectReader.GetChildren(ele, pnts);
			if (pnts.Count < 2)
			{
				_dt.LogError(ele, "<va/>", "not enought points for a line.");
				return null;
			}

			LineEntity lEnt = new LineEntity();
			lEnt.Line = new Line2d(pnts[0], pnts[1]);
			BuildPSE(lEnt, ele);

			return lEnt;
		}

		/// <summary>
		/// "closed" is read from the "e" child here only for the spline constructor; for a plain
		/// poly, BuildPSE sets IsClosed. A curved poly becomes a spline only with more than 3
		/// points, so a curved poly of 3 points is read as straight segments.
		/// </summary>
		private Entity BuildPSPoly(XmlElement ele)
		{
			List<Point2d> pnts = new List<Point2d>();
			_vectReader.GetChildren(ele, pnts);
            if (pnts.Count == 0)
            {
                _dt.LogError(ele, "<va/>", "not enough points for a poly line.");
                return null;
            }


			Entity polyEnt;
            XmlElement eleEnt = ele["e"];
            bool closed = false;

            if (eleEnt != null)
            {
                closed = _dt.GetBoolAttribute(eleEnt, "closed", false);
            }

			if (_dt.GetBoolAttribute(ele, "curved", false) && pnts.Count > 3)
				polyEnt = new SplineEntity(pnts, closed);
			else
				polyEnt = new PolyEntity(pnts);
			BuildPSE(polyEnt, ele);

            return polyEnt;
		}

		/// <summary>
		/// The two vectors are opposite corners of a rectangle rotated by "rot". The diagonal is
		/// rotated back into the rectangle's own axes, and each axis component is rotated forward
		/// and added to the first corner. With rot=0, (0,0) and (4,2) give the closed poly
		/// (0,0),(4,0),(4,2),(0,2),(0,0). The result is a PolyEntity, so it is written back as
		/// "poly".
		/// </summary>
		private Entity BuildPSRect(XmlElement ele)
		{
			List<Point2d> pnts = new List<Point2d>();
			_vectReader.GetChildren(ele, pnts);
			if (pnts.Count != 2)
			{
				_dt.LogError(ele, "<va/>", "incorrect number of points for a rect.");
				return null;
			}
			double dRot = 0;
			_scalarReader.GetNamedOrDefaultChild(ele, ref dRot, "rot");
			Point2d ptTL = pnts[0];
			Point2d ptBR = pnts[1];
			Point2d ptBase = (ptBR - ptTL).Rotate(-dRot);
			Point2d pt1 = new Point2d(ptBase.X, 0).Rotate(dRot) + ptTL;
			Point2d pt2 = new Point2d(0, ptBase.Y).Rotate(dRot) + ptTL;
			bool bReverse = _dt.GetBoolAttribute(ele, "reverse", false);
			PolyEntity polyEnt = new PolyEntity(new Point2d[] { ptTL, pt1, ptBR, pt2, ptTL });
			polyEnt.IsClosed = true;
			if (bReverse)
				polyEnt.Reverse();
			BuildPSE(polyEnt, ele);
			return polyEnt;
		}

		/// <summary>
		/// The name comes from the "n" attribute or, failing that, from the generated sequence.
		/// Without a p:e child the entity keeps its constructor defaults. Button and notch children
		/// are kept as raw outer XML on continuous entities and written back verbatim by
		/// BuildDomDynamicEntities.
		/// </summary>
		private void BuildPSE(Entity ent, XmlElement eleEnt)
		{
			if (eleEnt.HasAttribute("n"))
				ent.Name = eleEnt.Attributes["n"].Value;
			else 
				ent.Name = GetNextEntName();

			//This is the same for all possible entites.
			XmlElement eleAttrib = eleEnt.SelectSingleNode("p:e", _nsmgr) as XmlElement;
			if (eleAttrib == null)
				return; //default values are already defined.
			ent.PlotType = _dt.GetPlotTypeAttribute(eleAttrib, "pt", PlotType.Plot);
			ent.IsClosed = _dt.GetBoolAttribute(eleAttrib, "closed", false);
			ent.Layer = _dt.GetIntAttribute(eleAttrib, "layer", 0);
			ent.Align = _dt.GetIntAttribute(eleAttrib, "align", 0);

			foreach (XmlElement child in eleAttrib.ChildNodes)
			{
				switch (child.Name)
				{
					case "button":
                    case "notch":
                        if (ent is ContinuousEntity)
                        {
                            ContinuousEntity continuousEnt = ent as ContinuousEntity;
                            continuousEnt.DynamicEntityStore.Add(child.OuterXml);
                        }
                        break;
					case "grInfo":
						_dt.LogError(eleAttrib, "<" + child.Name + "/>", "Grading is not implemented.");
						break;
					case "grEnd":
						_dt.LogError(eleAttrib, "<" + child.Name + "/>", "Grading is not implemented.");
						break;
					case "seam":
						if (ent is ContinuousEntity)
						{
							SeamStyle st_start = _dt.GetSeamStyleAttribute(child, "ss_start", SeamStyle.Extend);
							SeamStyle st_end = _dt.GetSeamStyleAttribute(child, "ss_end", SeamStyle.Extend);
							PlotType pt;
							//this is the explicit use of a second type of seam format.
							int? d1 = _dt.GetIntAttribute(child, "pt_cut2");
							if (d1 != null)
								pt = (d1.Value == 0 ? PlotType.Cut : PlotType.Cut2);
							else //this is the yet third and final format
								pt = _dt.GetPlotTypeAttribute(child, "pt", PlotType.Cut);
							double[] d = new double[] { 0.25 };
							_scalarReader.GetNamedOrDefaultChild(child, ref d[0], "width");
							ContinuousEntity ce = ent as ContinuousEntity;
							ce.SetSeam(d[0], pt, st_start, st_end);
						}
						else
							_dt.LogError(eleAttrib, "<" + child.Name + "/>", "Seam on a non-continuous entity.");
						break;
					case "yarn":
						_dt.LogError(eleAttrib, "<" + child.Name + "/>", "Yarns are not implemented.");
						break;
					default:
						_dt.LogError(eleAttrib, "<" + child.Name + "/>", "Unknown tag.");
						break;
				}
			}
		}

		/// <summary>
		/// Names are "_e" plus the counter in four-digit lowercase hex: 0 gives "_e0000" and 26
		/// gives "_e001a". The counter only increases over the instance's life.
		/// </summary>
		private string GetNextEntName()
		{
			return String.Format("_e{0:x4}", _nIntName++);
		}

		/// <summary>
		/// Applies only to an element whose qualified name is exactly "ui:attrib". Quota and
		/// multiplier default to 1 and tilt to 0. The two fill colors start from the new constraint
		/// object's own values and are replaced only where "pat" or "copy" children exist.
		/// </summary>
		private void BuildPSPatternUIAttributes(XmlElement ele, Pattern pat)
		{
			// ignore unknown tags
			if (ele.Name != "ui:attrib")
				return;
			pat.IsSelected = _dt.GetBoolAttribute(ele, "ui:selected", false);

			NestingConstraints nc = new NestingConstraints();
			nc.InitialAngleFromPattern = _dt.GetBoolAttribute(ele, "ui:useangle", false);
			nc.Constraint = _dt.GetConstraintAttribute(ele, "ui:constrainby", Constraint.None);
			nc.Quota = _dt.GetIntAttribute(ele, "ui:quota", 1);
			nc.QuotaMultiplier = _dt.GetIntAttribute(ele, "ui:quotamul", 1);
			nc.Tilt = _dt.GetDoubleAttribute(ele, "ui:tilt", 0);
			nc.EnforceLimits = _dt.GetBoolAttribute(ele, "ui:limitcopies", false);
			nc.PatternFillStyle = _dt.GetFillStyleAttribute(ele, "ui:patfilltype", FillStyle.Material);
			nc.CopyFillStyle = _dt.GetFillStyleAttribute(ele, "ui:copyfilltype", FillStyle.None);
			CallabexColor[] colors = new CallabexColor[] { nc.PatternFillColor, nc.CopyFillColor };
			_colorReader.GetNamedOrDefaultChildren(ele, ref colors, new string[] { "pat", "copy" });
			nc.PatternFillColor = colors[0];
			nc.CopyFillColor = colors[1];
			pat.NestingConstraints = nc;
		}

		/// <summary>
		/// The qualified-name check means the element must be written without a prefix to be used
		/// here.
		/// </summary>
		private void SetPatternAttributes(XmlElement ele, Pattern pat)
		{
			// ignore unknown tags
			if (ele.Name != "attrib")
				return;

			XmlElement elePerim = ele.SelectSingleNode("p:perim", _nsmgr) as XmlElement;
			if (elePerim != null)
				SetPatternPerim(elePerim, pat);
		}

		/// <summary>
		/// The presence of a perim element is enough to mark the perimeter as derived, so
		/// BuildPSPattern rebuilds it with MakePerim rather than MakePerimBox. The options are
		/// reset, then NoPlot and NoRef are OR'd in from their attributes.
		/// </summary>
		private void SetPatternPerim(XmlElement ele, Pattern pat)
		{
			// ignore unknown tags
			if (ele.Name != "perim")
				return;

			pat.IsDerivedPerim = true;
			pat.PerimOptions = PerimOptions.None;
			if (_dt.GetBoolAttribute(ele, "NoPlot", false))
				pat.PerimOptions |= PerimOptions.NoPlot;
			if (_dt.GetBoolAttribute(ele, "NoRef", false))
				pat.PerimOptions |= PerimOptions.NoRef;
		}

		/// <summary>
		/// The scalar defaults 60, 35, 40 and 30 and the white color are the same defaults
		/// BuildDomMaterial writes against. There is always at least one table afterwards, and the
		/// method always returns true.
		/// </summary>
		public bool BuildPSMaterial(Material mat, XmlElement ele)
		{
			//widen, cutspeed, plotspeed and textspeed
			double[] d = new double[] { 60, 35, 40, 30 };
			_scalarReader.GetNamedOrDefaultChildren(ele, ref d, new string[] { "width", "CutSpeed", "PlotSpeed", "TextSpeed" });
			mat.Width = d[0];
			mat.CutSpeed = d[1];
			mat.PlotSpeed = d[2];
			mat.TextSpeed = d[3];

			// name
			string strName = "";
			if (_strReader.GetNamedOrDefaultChild(ele, ref strName, "name"))
				mat.Name = strName;

			// file color
			CallabexColor color = new CallabexColor(255, 255, 255);
			if (_colorReader.GetFirstChild(ele, ref color))
				mat.Color = Color.FromArgb(color.R, color.G, color.B);

			XmlNodeList nlTbls = ele.SelectNodes("p:table", _nsmgr);
			bool bTables = false;
			foreach (XmlElement eleTbl in nlTbls)
			{
				Table tbl = new Table(mat);
				if (BuildPSTable(eleTbl, tbl))
				{
					// Tables the Material already holds are cleared once, on the first table read
					// successfully; without any such table they stay.
					if (!bTables)
						mat.Tables.Clear();
					bTables = true;
					mat.Tables.Add(tbl);
					// An unnamed table is named by its 1-based position, so the second one added
					// becomes "Table 2".
					if (tbl.Name == null || tbl.Name.Length == 0)
						tbl.Name = "Table " + mat.Tables.Count.ToString();
				}
			}
			if (mat.Tables.Count == 0)
				mat.Tables.Add(new Table(mat));

			if (CanReadUIExtentions)
			{
				// ui:curtable is 1-based: 2 selects index 1, while a missing value or 0 gives -1,
				// and the check below then falls back to index 0.
				int nCur = _dt.GetIntAttribute(ele, "ui:curtable", 0);
				mat.Tables.CurrentIndex = (nCur - 1);
			}

			if (mat.Tables.CurrentTable == null)
				mat.Tables.CurrentIndex = 0;

			return true;
		}

		/// <summary>
		/// Always returns true; copies that BuildPSCopy rejects are skipped. Copy positions are
		/// shifted by the table width on the Y axis: with a width of 60, a stored (10,-50) becomes
		/// (10,10). BuildDomTable subtracts the same amount on writing.
		/// </summary>
		private bool BuildPSTable(XmlElement ele, Table table)
		{
			string strName = "";
			if (_strReader.GetNamedOrDefaultChild(ele, ref strName, "name"))
				table.Name = strName;

			//we have to flip the sheet from our UL to be inline with WPF 
			Point2d ptUL = new Point2d(0, table.Width);

			XmlNodeList nlCopies = ele.SelectNodes("p:copy", _nsmgr);
			foreach (XmlElement copyEle in nlCopies)
			{ // overwriting the old setting for now.
				// The owner is filled in by BuildPSCopy from the link ID.
				Copy copy = new Copy(null);
				if (BuildPSCopy(copyEle, copy))
				{
					//we have to flip the sheet from our UL to be inline with WPF 
					copy.Position += ptUL;
					table.Copies.Add(copy);
				}
			}
			return true;
		}

		/// <summary>
		/// The "l" link must match an ID recorded by BuildPSPattern earlier in the same instance; a
		/// missing or unknown link is logged and the copy is rejected. A single flip, horizontal or
		/// vertical, marks the copy flipped and negates its rotation, so a rotation of 30 with only
		/// VFlip reads as flipped at -30.
		/// </summary>
		private bool BuildPSCopy(XmlElement eleCopy, Copy copy)
		{
			string strLink = _dt.GetAttribute(eleCopy, "l");
			if (strLink == null)
			{
				_dt.LogError(eleCopy, "<" + eleCopy.Name + "/>", "Missing link.");
				return false;
			}
			Pattern pat = null;
			if(!_mapStrToPat.TryGetValue(strLink, out pat))
			{
				_dt.LogError(eleCopy, "<" + eleCopy.Name + "/>", "Pattern \"{0}\" not found.", new object[] { strLink });
				return false;
			}

			copy.Owner = pat;
	
			Point2d ptPos = Point2d.Zero;
			_vectReader.GetNamedOrDefaultChild(eleCopy, ref ptPos, "pos");
			copy.Position = ptPos;

			double dRot = 0d;
			_scalarReader.GetNamedOrDefaultChild(eleCopy, ref dRot, "rot");
			copy.Rotation = dRot;

			//these can both show up
			bool bHorizFlip = _dt.GetBoolAttribute(eleCopy, "HFlip", false);
			bool bVertFlip = _dt.GetBoolAttribute(eleCopy, "VFlip", false);
			if (bHorizFlip ^ bVertFlip)
			{//if you flip twice you are always on the same side
				copy.Flipped = true;
				copy.Rotation = -copy.Rotation;
			}

			return true;
		}

		/// <summary>
		/// Static events fired around BuildDom, the same way as the build-project pair.
		/// </summary>
		public static event EventHandler<BuildEventArgs> PreBuildDom;
		public static event EventHandler<BuildEventArgs> PostBuildDom;

        static void OnPreBuildDom(PsxmlDom doc, Project project)
        {
            var temp = PreBuildDom;

			temp?.Invoke(doc, new BuildEventArgs(doc, project));
        }

        static void OnPostBuildDom(PsxmlDom doc, Project project)
        {
            var temp = PostBuildDom;

			temp?.Invoke(doc, new BuildEventArgs(doc, project));
        }

		//The DOM is just the project adjusted by anything written.
		public void BuildDom(Project proj)
		{
			// The new root is appended to _doc, and an XmlDocument accepts only one root element,
			// so BuildDom needs a document without one, such as the one made by the parameterless
			// constructor. PostBuildDom fires from finally even if writing throws.
			try
			{
				OnPreBuildDom(this, proj);

				//create a root node
				XmlElement eleRoot = _doc.CreateElement("", "project", _nsmgr.LookupNamespace("p"));
				XmlAttribute attrRoot = _doc.CreateAttribute("version");
				attrRoot.Value = "1.0";
				eleRoot.Attributes.Append(attrRoot);
				_doc.AppendChild(eleRoot);
					
				//don't write this if the psxml information was readonly
				if (WriteUIExtentions)
				{
					// The ui prefix is declared on the root only when ui: tags and attributes will
					// be written.
					attrRoot = _doc.CreateAttribute("xmlns:ui");
					attrRoot.Value = _nsmgr.LookupNamespace("ui");
					eleRoot.Attributes.Append(attrRoot);
				}

				//prepare the pattern name map
				int n = 0;
				// The map is filled before anything is written because BuildDomCopy looks up each
				// copy's owner here; a copy whose owner is not in proj.Patterns makes that lookup
				// throw. With the custom format "####", 0 gives "p", 1 gives "p1" and 12 gives
				// "p12".
				foreach (Pattern pat in proj.Patterns)
					_mapPatToStr[pat] = String.Format("p{0:####}", n++);

				//build each pattern
				foreach (Pattern pat in proj.Patterns)
					BuildDomPattern(eleRoot, pat);

				// add each material to our dom
				foreach (Material mat in proj.Materials)
				{
					BuildDomMaterial(eleRoot, mat);
				}

				if (WriteUIExtentions)
				{
					// Written with default 0, the value BuildProject skips on reading.
					_dt.AddIntAttribute(eleRoot, "ui:CurMtrlIndex", proj.Materials.CurrentIndex, 0);
					if (proj.UserData.Count > 0)
					{
						BuildDomUserData(eleRoot, proj.UserData);
					}
				}
			}
			finally
			{
				OnPostBuildDom(this, proj);
			}
		}

        /// <summary>
        /// These overloads set the flags on the instance, and the flags stay set after the call
        /// returns.
        /// </summary>
        public void BuildDom(Project proj, bool verbose)
        {
            IsVerbose = verbose;
            BuildDom(proj);
        }

        public void BuildDom(Project proj, bool verbose, bool hasUI)
        {
            IsVerbose = verbose;
            WriteUIExtentions = hasUI;
            BuildDom(proj);
        }

        public void BuildDom(Project proj, bool verbose, bool hasUI, int sigFigs)
        {
            IsVerbose = verbose;
            WriteUIExtentions = hasUI;
			SignificantFigures = sigFigs;
			BuildDom(proj);
        }

		/// <summary>
		/// Writes each collection as a p:materials group under a new root, marking members of
		/// defaults with ui:isDefault. It therefore always declares the ui prefix and forces UI
		/// writing on, restoring the flag at the end. Like BuildDom, it needs a document without a
		/// root.
		/// </summary>
		public void BuildDomMaterials(IEnumerable<MaterialCollection> materials, ICollection<Material> defaults)
		{
			//we composite with the product information.
			bool bUI = WriteUIExtentions;
			WriteUIExtentions = true;

			//create a root node
			XmlElement eleRoot = _doc.CreateElement("", "project", _nsmgr.LookupNamespace("p"));
			XmlAttribute attrRoot = _doc.CreateAttribute("version");
			attrRoot.Value = "1.0";
			eleRoot.Attributes.Append(attrRoot);
			_doc.AppendChild(eleRoot);
				
			//don't write this if the psxml information was readonly
			attrRoot = _doc.CreateAttribute("xmlns:ui");
			attrRoot.Value = _nsmgr.LookupNamespace("ui");
			eleRoot.Attributes.Append(attrRoot);

			foreach (MaterialCollection list in materials)
			{
				BuildDomMaterialGroup(eleRoot, list, defaults);
			}

			//and put the user setting back
			WriteUIExtentions = bUI;
		}

		/// <summary>
		/// The group's name is written first, then each material flagged by whether defaults
		/// contains it; BuildPSMaterialGroup reads the name back as the first string child.
		/// </summary>
		private void BuildDomMaterialGroup(XmlElement root, MaterialCollection list, ICollection<Material> defaults)
		{
			XmlElement ele = _dt.AddPsxmlTag(root, "materials");
			//we keep our material list name with the materials that make up the list
			_strWriter.AddDataTag(ele, list.Name, "name");
			foreach (Material mat in list)
			{
				BuildDomMaterial(ele, mat, defaults.Contains(mat));
			}
		}

		/// <summary>
		/// Entities are written in collection order, which BuildPSEntities reads back in document
		/// order. The "n" ID is written only for patterns in the map filled by BuildDom.
		/// </summary>
		private void BuildDomPattern(XmlElement root, Pattern pat)
		{
			XmlElement ele = _dt.AddPsxmlTag(root, "pattern");
			//add the name to the pattern and keep track of it.
			_strWriter.AddDataTag(ele, pat.Name, "name");
			if (_mapPatToStr.ContainsKey(pat))
			{
				string strID = _mapPatToStr[pat];
				_dt.AddAttribute(ele, "n", strID);
			}
			//add the position and rotation
			_vectWriter.AddDataTag(ele, pat.Position, "pos");
			_scalarWriter.AddDataTagWithDefault(ele, pat.Rotation, 0d, "rot");
			BuildDomPatAttributes(ele, pat);
			//add all the entities.
			foreach (Entity ent in pat.Entities)
				BuildEntity(ele, ent);
		}

		/// <summary>
		/// Null means every pattern is written as not dirty.
		/// </summary>
		Func<Pattern, bool> _isDirty = null;

		/// <summary>
		/// Sets a predicate used to determine whether or not a Pattern needs
		/// clean-up in an external application.  The predicate should take a
		/// Pattern and return whether the Pattern is "dirty"
		/// </summary>
		/// <param name="needsCleanup">A predicate used to determine whether or not a Pattern
		/// requires post-processing i clean-up.  Either no predicate or a predicate that 
		/// returns false will result in all Patterns being written as "clean"</param>
		public void SetCleanupPredicate(Func<Pattern, bool> needsCleanup)
		{
			_isDirty = needsCleanup;
		}

		/// <summary>
		/// Indicates whether or not the specified pattern requires additional clean-up
		/// after being loaded from disc.  This is performed by querying the predicate
		/// set in SetCleanupPredicate(Func&lt;Pattern, bool&gt;).  If no predicate has been
		/// set, false will always be returned.
		/// </summary>
		/// <param name="pattern">The pattern to query</param>
		/// <returns>true if the pattern requires additional clean-up upon being loaded.
		/// false otherwise</returns>
		private bool IsDirty(Pattern pattern)
		{
			if (_isDirty != null)
				return _isDirty(pattern);
			return false;
		}

		/// <summary>
		/// The p:attrib element is always written with the dirty flag and, for derived perimeters,
		/// a perim child. The ui:attrib element is added only with UI extensions, and its nesting
		/// values only when the pattern has a constraints object.
		/// </summary>
		private void BuildDomPatAttributes(XmlElement parent, Pattern pat)
		{
			XmlElement ele = _dt.AddPsxmlTag(parent, "attrib");
			_dt.AddBoolAttribute(ele, "dirty", IsDirty(pat), false);
			if (pat.IsDerivedPerim)
				BuildDomPatPerim(ele, pat);

			if (!WriteUIExtentions)
				return;

			ele = _dt.AddUITag(parent, "attrib");

			_dt.AddBoolAttribute(ele, "ui:selected", pat.IsSelected, false);

			NestingConstraints nc = pat.NestingConstraints;
			if (nc != null)
			{
				_dt.AddBoolAttribute(ele, "ui:useangle", nc.InitialAngleFromPattern, false);
				_dt.AddConstraintAttribute(ele, "ui:constrainby", nc.Constraint, Constraint.None);
				_dt.AddIntAttribute(ele, "ui:quota", nc.Quota, 1);
				_dt.AddIntAttribute(ele, "ui:quotamul", nc.QuotaMultiplier, 1);
				_dt.AddDoubleAttribute(ele, "ui:tilt", nc.Tilt, 0);
				_dt.AddBoolAttribute(ele, "ui:limitcopies", nc.EnforceLimits, false);
			}
		}

		/// <summary>
		/// Writing the element at all marks the perimeter as derived when read back, even with
		/// neither option set.
		/// </summary>
		private void BuildDomPatPerim(XmlElement parent, Pattern pat)
		{
			XmlElement ele = _dt.AddPsxmlTag(parent, "perim");

			//reference edge, cutting attribute
			if ((pat.PerimOptions & PerimOptions.NoPlot) != 0)
				_dt.AddBoolAttribute(ele, "NoPlot", true);
			if ((pat.PerimOptions & PerimOptions.NoRef) != 0)
				_dt.AddBoolAttribute(ele, "NoRef", true);
		}

		/// <summary>
		/// Dispatches on the runtime type at the first matching test, so where one entity type
		/// derives from another, the earlier test wins. Types not listed are not written.
		/// </summary>
		private void BuildEntity(XmlElement parent, Entity ent)
		{
			if (ent is TextEntity)
				BuildDomText(parent, ent as TextEntity);
			else if (ent is PointEntity)
				BuildDomPoint(parent, ent as PointEntity);
			else if (ent is DrillHoleEntity)
				BuildDomDrillHole(parent, ent as DrillHoleEntity);
			else if (ent is LineEntity)
				BuildDomLine(parent, ent as LineEntity);
			else if (ent is ArcEntity)
				BuildDomArc(parent, ent as ArcEntity);
			else if (ent is PolyEntity)
				BuildDomPoly(parent, ent as PolyEntity);
			else if (ent is SplineEntity)
				BuildDomSpline(parent, ent as SplineEntity);
			else if (ent is BezierEntity)
				BuildDomBezier(parent, ent as BezierEntity);
			else if (ent is EllipseEntity)
				BuildDomEllipse(parent, ent as EllipseEntity);
			else if (ent is FontEntity)
				BuildDomFont(parent, ent as FontEntity);
		}

		/// <summary>
		/// The "n" name goes on the entity element itself, where BuildPSE reads it, while plot
		/// type, closed, layer and align go on the new "e" child. Each is written against the same
		/// default BuildPSE uses when reading.
		/// </summary>
		private void BuildDomEntTag(XmlElement parent, Entity ent)
		{
			XmlElement ele = _dt.AddPsxmlTag(parent, "e");
			_dt.AddAttribute(parent, "n", ent.Name, "");
			_dt.AddPTAttribute(ele, "pt", ent.PlotType, PlotType.Plot);
			_dt.AddBoolAttribute(ele, "closed", ent.IsClosed, false);
			_dt.AddIntAttribute(ele, "layer", ent.Layer, 0);
			_dt.AddIntAttribute(ele, "align", ent.Align, 0);

			if (ent.HasSeam)
				BuildDomSeam(ele, ent);

			if (ent is ContinuousEntity)
			{
				ContinuousEntity cont = ent as ContinuousEntity;
				if (cont.HasDynamicEntities)
					BuildDomDynamicEntities(ele, cont);
			}
		}



		/// <summary>
		/// Each stored string is parsed back into nodes and appended under "e", where BuildPSE
		/// collected it from.
		/// </summary>
		private void BuildDomDynamicEntities(XmlElement parent, Entity ent)
		{
			ContinuousEntity cont = ent as ContinuousEntity;
			if (cont == null)
				return;

			foreach (string strXml in cont.DynamicEntityStore)
			{
				XmlNode node = MakeNode(strXml);
				if (node != null)
					parent.AppendChild(node);
			}
		}

		/// <summary>
		/// Parsing through a fragment gives the string this document's context; malformed markup
		/// makes the InnerXml setter throw an XmlException. Appending the fragment moves its
		/// children into the parent.
		/// </summary>
		private XmlNode MakeNode(string xml)
		{
			XmlDocumentFragment docFrag = _doc.CreateDocumentFragment();
			docFrag.InnerXml = xml;
			return docFrag;
		}

		/// <summary>
		/// Writes the newer ss_start, ss_end and pt form, and for Cut2 also pt_cut2=1. BuildPSE
		/// checks pt_cut2 first, so a Cut2 seam reads back as Cut2 either way.
		/// </summary>
		private void BuildDomSeam(XmlElement parent, Entity ent)
		{
			XmlElement eleSeam = _dt.AddPsxmlTag(parent, "seam");
			ContinuousEntity cont = ent as ContinuousEntity;
			if (cont == null)
				return;
			//this is the third and final verion of Seam tag supported
			_dt.AddIntAttribute(eleSeam, "ss_start", (int)cont.StartSeamStyle, 0);
			_dt.AddIntAttribute(eleSeam, "ss_end", (int)cont.EndSeamStyle, 0);
			_dt.AddIntAttribute(eleSeam, "pt", (int)cont.SeamPlotType, 1);
			//this is the second version that also must be supported
			if (cont.SeamPlotType == PlotType.Cut2)
				_dt.AddIntAttribute(eleSeam, "pt_cut2", 1);
			_scalarWriter.AddDataTagWithDefault(eleSeam, cont.SeamWidth, 0.25, "width");
		}

		/// <summary>
		/// The "h", "t" and "c" defaults match those BuildPSText reads with.
		/// </summary>
		private void BuildDomText(XmlElement parent, TextEntity ent)
		{
			XmlElement ele = _dt.AddPsxmlTag(parent, "text");
			BuildDomEntTag(ele, ent);
			_strWriter.AddDataTag(ele, ent.Text, "");
			_vectWriter.AddDataTag(ele, ent.Location);
			_scalarWriter.AddDataTags(ele, new double[]{ent.Height, ent.Rotation, ent.CharacterRotation}, new double[]{0.25, 0, 0}, new string[]{"h", "t", "c"});
		}

		private void BuildDomPoint(XmlElement parent, PointEntity ent)
		{
			XmlElement ele = _dt.AddPsxmlTag(parent, "point");
			// IsDrillHole is written as false so that BuildPSPoint keeps this a point even when
			// its plot type is Cut or Cut2.
			_dt.AddBoolAttribute(ele, "IsDrillHole", false);
			BuildDomEntTag(ele, ent);

			_vectWriter.AddArray(ele, new Point2d[] { ent.Origin, ent.Vector });
			_strWriter.AddArray(ele, new string[] { ent.Text });
			//other data is optional
		}

		/// <summary>
		/// Written as a point with IsDrillHole true; no text is written for drill holes.
		/// </summary>
		private void BuildDomDrillHole(XmlElement parent, DrillHoleEntity ent)
		{
			XmlElement ele = _dt.AddPsxmlTag(parent, "point");
			_dt.AddBoolAttribute(ele, "IsDrillHole", true);

			BuildDomEntTag(ele, ent);
			_vectWriter.AddArray(ele, new Point2d[] { ent.Origin, ent.Vector });
		}

		private void BuildDomLine(XmlElement parent, LineEntity ent)
		{
			XmlElement ele = _dt.AddPsxmlTag(parent, "line");
			BuildDomEntTag(ele, ent);
			_vectWriter.AddArray(ele, ent.Line);
		}

		private void BuildDomArc(XmlElement parent, ArcEntity ent)
		{
			XmlElement ele = _dt.AddPsxmlTag(parent, "arc");
			BuildDomEntTag(ele, ent);
			_vectWriter.AddDataTag(ele, ent.Arc.Center);
			// The radius, start and sweep defaults 0, 0 and 2π mirror BuildPSArc's, so a full
			// circle's sweep reads back as 2π.
			_scalarWriter.AddDataTags(ele, new double[] { ent.Arc.Radius, ent.Arc.StartAngle, ent.Arc.Sweep }, new double[] { 0, 0, TWO_PI }, new string[] { "r", "stt", "swt" }); ;
		}

		private void BuildDomPoly(XmlElement parent, PolyEntity ent)
		{
			XmlElement ele = _dt.AddPsxmlTag(parent, "poly");
			BuildDomEntTag(ele, ent);
			// A plain poly has no "curved" attribute, so BuildPSPoly reads it back as a
			// PolyEntity.
			_vectWriter.AddArray(ele, ent.Poly);
		}

		/// <summary>
		/// Written as a poly with curved=true; BuildPSPoly makes it a spline again only if there
		/// are more than 3 control points.
		/// </summary>
		private void BuildDomSpline(XmlElement parent, SplineEntity ent)
		{
			XmlElement ele = _dt.AddPsxmlTag(parent, "poly");
			BuildDomEntTag(ele, ent);
			_dt.AddBoolAttribute(ele, "curved", true);
			_vectWriter.AddArray(ele, ent.SplineControlPoints);
		}

		private void BuildDomBezier(XmlElement parent, BezierEntity ent)
		{
			XmlElement ele = _dt.AddPsxmlTag(parent, "bez");
			BuildDomEntTag(ele, ent);
			_vectWriter.AddArray(ele, ent.Curve.ControlPoints);
		}

		/// <summary>
		/// Regular gives 0, Bold 1 and Italic 2. Any style containing both Bold and Italic gives 3,
		/// so Bold|Italic|Underline gives 3, while Bold|Underline is neither an exact match nor
		/// contains Italic and gives 0.
		/// </summary>
		private int PsxmlFontStyle(FontStyle style)
		{
			if (style == FontStyle.Regular)
				return 0;
			else if (style == FontStyle.Bold)
				return 1;
			else if (style == FontStyle.Italic)
				return 2;

			int bi = (int)(FontStyle.Bold | FontStyle.Italic);
			if (((int)style & bi) == bi)
				return 3;
			return 0;
		}

		/// <summary>
		/// The inverse of the mapping above; unknown numbers read as regular.
		/// </summary>
		private FontStyle PsxmlFontStyle(int nStyle)
		{
			switch (nStyle)
			{
				case 0:
					return FontStyle.Regular;
				case 1:
					return FontStyle.Bold;
				case 2:
					return FontStyle.Italic;
				case 3:
					return FontStyle.Bold | FontStyle.Italic;
			}
			return FontStyle.Regular;
		}

		/// <summary>
		/// The scalars go out as rotation, x scale, height, the order BuildPSFont expects. The
		/// child entities are written too, and BuildPSEntities falls back to them when the font
		/// cannot be built.
		/// </summary>
		private void BuildDomFont(XmlElement parent, FontEntity ent)
		{
			XmlElement ele = _dt.AddPsxmlTag(parent, "font");
			BuildDomEntTag(ele, ent);
			_dt.AddAttribute(ele, "face", ent.Font.FontFamily.Name, "Ariel");
			_dt.AddIntAttribute(ele, "style", PsxmlFontStyle(ent.Font.Style), 0);
			_strWriter.AddDataTagWithDefault(ele, ent.Text, "text");
			double[] d = new double[] { ent.Rotation, ent.XScaleFactor, ent.Height };
			_scalarWriter.AddArray(ele, d);

			foreach (Entity child in ent.Entities)
				BuildEntity(ele, child);
		}

		private void BuildDomEllipse(XmlElement parent, EllipseEntity ent)
		{
			XmlElement ele = _dt.AddPsxmlTag(parent, "ellipse");
			BuildDomEntTag(ele, ent);
			_vectWriter.AddDataTag(ele, ent.Ellipse.Center);
			double[] d = new double[] { ent.Ellipse.A, ent.Ellipse.B, ent.Ellipse.Rotation, ent.Ellipse.StartAngle, ent.Ellipse.SweepAngle };
			_scalarWriter.AddDataTags(ele, d, new double[] { 1, 1, 0, 0, TWO_PI }, new string[] { "a", "b", "t", "stt", "swt" });
			// IsCounterClockwise is written as "reverse", the attribute BuildPSEllipse reads it
			// from.
			_dt.AddBoolAttribute(ele, "reverse", ent.Ellipse.IsCounterClockwise);
		}

		private void BuildDomMaterial(XmlElement parent, Material mat)
		{
			BuildDomMaterial(parent, mat, false);
		}

		/// <summary>
		/// The scalar defaults match those BuildPSMaterial reads with. Only the red, green and blue
		/// channels of the color are written. ui:curtable is written 1-based, so table index 0 is
		/// written as 1.
		/// </summary>
		private void BuildDomMaterial(XmlElement parent, Material mat, bool bDefault)
		{
			XmlElement eleMat = _dt.AddPsxmlTag(parent, "material");
			if (WriteUIExtentions)
				_dt.AddBoolAttribute(eleMat, "ui:isDefault", bDefault, false);

			//add the basic information
			_scalarWriter.AddDataTags(eleMat, new double[] { mat.Width, mat.CutSpeed, mat.PlotSpeed, mat.TextSpeed }, new double[] { 60, 35, 40, 30 }, new string[] { "width", "CutSpeed", "PlotSpeed", "TextSpeed" });
			_strWriter.AddDataTagWithDefault(eleMat, mat.Name, "", "name");
			CallabexColor colorDef = new CallabexColor(255, 255, 255); //white
			_colorWriter.AddDataTagWithDefault(eleMat, new CallabexColor(mat.Color.R, mat.Color.G, mat.Color.B), colorDef);

			//add all the tables.
			foreach (Table tbl in mat.Tables)
			{
				BuildDomTable(eleMat, tbl);
			}
			if (WriteUIExtentions)
				_dt.AddIntAttribute(eleMat, "ui:curtable", mat.Tables.CurrentIndex + 1, 0);
		}

		/// <summary>
		/// Each copy's position is shifted down by the table width just for writing and shifted
		/// back straight after. With a width of 60, (10,10) is written as (10,-50) and the copy is
		/// left at (10,10), the inverse of BuildPSTable's shift.
		/// </summary>
		private void BuildDomTable(XmlElement parent, Table table)
		{
			XmlElement eleTbl = _dt.AddPsxmlTag(parent, "table");
			if (table.Name != null)
				_strWriter.AddDataTagWithDefault(eleTbl, table.Name, "", "name");
			
			_dt.AddDoubleAttribute(eleTbl, "efficiency", table.Efficiency);
			_dt.AddDoubleAttribute(eleTbl, "length", table.Length);
			//we have to flip the sheet from our UL to be inline with WPF 
			Point2d ptUL = new Point2d(0, table.Width);
			//add all the copies.
			foreach (Copy copy in table.Copies)
			{
				//we have to flip the sheet from our UL to be inline with WPF 
				copy.Position -= ptUL;
				BuildDomCopy(eleTbl, copy);
				copy.Position += ptUL;
			}
		}

		/// <summary>
		/// The owner must be in the map filled by BuildDom. A flipped copy is written with VFlip
		/// only and a negated rotation; BuildPSCopy sees a single flip and negates it again, which
		/// restores the value.
		/// </summary>
		private void BuildDomCopy(XmlElement parent, Copy copy)
		{
			XmlElement eleCopy = _dt.AddPsxmlTag(parent, "copy");
			string strLink = _mapPatToStr[copy.Owner];
			_dt.AddAttribute(eleCopy, "l", strLink);
			_vectWriter.AddDataTag(eleCopy, copy.Position, "pos");
			_scalarWriter.AddDataTagWithDefault(eleCopy, (copy.Flipped ? -copy.ActualRotation : copy.ActualRotation), 0d, "rot");
			_dt.AddBoolAttribute(eleCopy, "VFlip", copy.Flipped, false);
		}

		/// <summary>
		/// Every value is written as a CDATA section, the form BuildPSUserData checks for first.
		/// The "n" attribute is written against an empty default.
		/// </summary>
		private void BuildDomUserData(XmlElement parent, IDictionary<string, string> userData)
		{
			XmlElement ele = _dt.AddUITag(parent, "userdata");
			foreach (KeyValuePair<string, string> kvp in userData)
			{
				XmlElement child = _dt.AddUITag(ele, "entry");
				_dt.AddAttribute(child, "n", kvp.Key, "");

				bool hasValue = false;

				if (!hasValue)
				{
					XmlCDataSection cData = _doc.CreateCDataSection(kvp.Value);
					child.AppendChild(cData);
				}
			}
		}
		#endregion

		/// <summary>
		/// Strips trailing digits: "Front12" gives "Front". An all-digit name such as "123" gives
		/// an empty base.
		/// </summary>
		private static string GetNameBase(string name)
		{
			for (int n = name.Length - 1; n > 0; --n)
			{
				if (!char.IsDigit(name[n]))
					return name.Substring(0, n + 1);
			}

			return "";
		}

		/// <summary>
		/// known starts with the existing names, and gens holds every incoming name. Patterns are
		/// handled in turn: an empty name becomes "Pattern1", and a name already known is renamed
		/// base+n from 2 up. Candidates in gens are skipped so a later pattern's name is not taken.
		/// Example "Leg", "Leg", "Leg2": the first keeps "Leg", the second skips "Leg2" and becomes
		/// "Leg3", and the third keeps "Leg2".
		/// </summary>
		public static void MakeUniqueNames(IEnumerable<Pattern> existing, IEnumerable<Pattern> patterns)
		{
			HashSet<string> known = new HashSet<string>();

			if (existing != null)
			{
				foreach (var p in existing)
				{
					Pattern pat = p;
					known.Add(pat.Name);
				}
			}

			HashSet<string> gens = new HashSet<string>();
			foreach (var p in patterns)
			{
				Pattern pat = p;
				gens.Add(pat.Name);
			}


			foreach (var p in patterns)
			{
				Pattern pat = p;
				if (string.IsNullOrEmpty(pat.Name))
					pat.Name = "Pattern1";

				string strBase = GetNameBase(pat.Name);
				int n = 2;

				if (known.Contains(pat.Name))
				{
					do
					{
						// n starts at 2 and rises until the candidate is in neither set, so the
						// loop always ends.
						pat.Name = string.Format("{0}{1}", strBase, n++);
					} while (known.Contains(pat.Name) || gens.Contains(pat.Name));
				}

				known.Add(pat.Name);
			}
		}

		/// <summary>
		/// The default sweep for arcs and ellipses, used on both the read and the write side so
		/// full sweeps match.
		/// </summary>
		private const double TWO_PI = 2 * Math.PI;

		/// <summary>
		/// Replaced whole by decryption on load and by encryption before a save; the load, build
		/// and save methods always act on the current instance.
		/// </summary>
		private XmlDocument _doc;
		private XmlNamespaceManager _nsmgr;
		private PsxmlDT _dt;

		private PsxmlDTStringReader _strReader;
		private PsxmlDTVectorReader _vectReader;
		private PsxmlDTColorReader _colorReader;
		private PsxmlDTScalarReader _scalarReader;

		private PsxmlDTStringWriter _strWriter;
		private PsxmlDTVectorWriter _vectWriter;
		private PsxmlDTColorWriter _colorWriter;
		private PsxmlDTScalarWriter _scalarWriter;

		/// <summary>
		/// Compared with the tutorial key on the encrypted path of ProcessNewDoc.
		/// </summary>
		private Guid _key = Guid.Empty;
		private bool _bReadOnly = false;
		private bool _bOpenTutorial = false;
		/// <summary>
		/// UI reading starts on and UI writing starts off, so loading accepts ui: data by default
		/// while saving leaves it out unless asked.
		/// </summary>
		private bool _bReadUI = true;
		private bool _bWriteUI;
		private int _nSigFigs;
		private bool _bOverride = false;
		private bool _bCenterPat = false;
		private bool _bPerimByEnt = false;
		private bool _bAlignPatterns = false;
		private bool _bFromClipboard = false;
		private bool _bProcessDoc = true;
		/// <summary>
		/// Running X position for OverrideAlignPatterns; it carries over between patterns and
		/// between loads on this instance.
		/// </summary>
		private Point2d _ptOffset = Point2d.Zero;
		/// <summary>
		/// Read-side map from a pattern's "n" ID to the Pattern, filled by BuildPSPattern and read
		/// by BuildPSCopy.
		/// </summary>
		private SortedList<string, Pattern> _mapStrToPat = new SortedList<string, Pattern>();
		/// <summary>
		/// Write-side map from a Pattern to its generated ID, filled by BuildDom and read by
		/// BuildDomPattern and BuildDomCopy.
		/// </summary>
		private Dictionary<Pattern, string> _mapPatToStr = new Dictionary<Pattern, string>();
		/// <summary>
		/// Counter behind GetNextEntName, only increased, so generated names stay distinct within
		/// this instance.
		/// </summary>
		private int _nIntName = 0;
	}
}
