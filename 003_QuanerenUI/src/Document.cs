/*
 * Holds one editable project for a Windows Forms front end and routes nearly every change to it
 * through a task manager so the change can be undone and redone. The constructor checks the
 * calling assembly's signature and loads rights from a key file in the shared data folder; edit,
 * copy, cut and paste then check those rights against the project's opening key. Loading, saving
 * and the clipboard all go through PsxmlDom XML, and clipboard data also carries a 128x128 preview
 * bitmap. Edits build a task and either apply it with Redo before AddTask or pass it straight to
 * AddTask. Project, material, table, copy and task events are re-raised as this class's own
 * events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Quaneren.Core;
using Quaneren.Mathematics;
using Quaneren.Psxml;

namespace Quaneren.UI
{
	/// <summary>
	/// Disposal releases only the open display-settings dialog and the task manager.
	/// </summary>
	public sealed class Document
		: IDisposable
	{
		#region Constructors

		/// <summary>
		/// Steps run in a fixed order: check the caller, load rights, then subscribe to events. A
		/// new empty project is started only when the registration callback last reported Valid.
		/// </summary>
		public Document(AuthorizeHandler authorizedHandler, Quaneren.Core.RightsChooser rightsChooser, Quaneren.Core.RegistrationDisplay registrationDisplay)
		{
			// GetCallingAssembly is the assembly that invoked this constructor. A mismatch throws
			// before rights are loaded or any handlers are attached.
			VerifyCallingAssembly(Assembly.GetCallingAssembly());

			// Set by the wrapper below each time rights initialization reports a display mode. If
			// the callback never runs, it keeps the enum's default value.
			RegistrationDisplayMode valid = default(RegistrationDisplayMode);
			PskRights.Initialize(PskFilePath, rightsChooser, delegate(string s, RegistrationDisplayMode m)
			{
				valid = m;
				registrationDisplay(s, m);
			});

			_funcAuth = authorizedHandler;

			_taskman.TaskChanged += new EventHandler<TaskChangedEventArgs>(OnTaskmanTaskChanged);

			InitializePlotterInformation();

			_proj.Materials.CurrentMaterialChanged += new EventHandler<MaterialChangedEventArgs>(Materials_CurrentMaterialChanged);
			// Only the current material's tables are hooked here. Later materials are hooked and
			// unhooked by Materials_CurrentMaterialChanged.
			if (_proj.Materials.CurrentMaterial != null)
				_proj.Materials.CurrentMaterial.Tables.CurrentTableChanged += new EventHandler(Tables_CurrentTableChanged);

			if (valid == RegistrationDisplayMode.Valid)
				_proj.NewProject();
		}

		/// <summary>
		/// An assembly's FullName ends with "PublicKeyToken=…", so this matches the caller's
		/// strong-name token against four fixed values. An unsigned caller ends with
		/// "PublicKeyToken=null" and is rejected.
		/// </summary>
		internal void VerifyCallingAssembly(Assembly assembly)
		{
			string strSignature = assembly.FullName;

			if (strSignature.EndsWith("PublicKeyToken=6480a27e7521399a") ||
				strSignature.EndsWith("PublicKeyToken=e2bfcc72b45871ed") ||
				strSignature.EndsWith("PublicKeyToken=d62e91e7ce0d4e2") ||
				strSignature.EndsWith("PublicKeyToken=64d5811a9a017789"))
				return;

			throw new SecurityException("Execution is not allowed on\n" + strSignature);
		}

		#endregion

		#region Private members

		/// <summary>
		/// Returns false when no handler was supplied; otherwise returns whatever the handler
		/// answers on each read.
		/// </summary>
		private bool IsAuthorized
		{
			get
			{
				if (_funcAuth != null)
					return _funcAuth( );
				return false;
			}
		}

		private const string _companyName = "Quaneren";
		private const string _productFolder = "CadShot";
		private const string _pskName = "CadShotv20.psk";

		/// <summary>
		/// Gets the data folder for CadShot.
		/// </summary>
		public static string DataPath
		{
			get
			{
				// Every read creates the two fixed subfolders under the machine-wide application
				// data folder if they are missing, so reading this property touches the disk.
				string str = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
				str = Path.Combine(str, _companyName);
				if (!Directory.Exists(str))
					Directory.CreateDirectory(str);
				str = Path.Combine(str, _productFolder);
				if (!Directory.Exists(str))
					Directory.CreateDirectory(str);
				return str;
			}
		}

		/// <summary>
		/// Gets the data folder for CadShot.
		/// </summary>
		public static string UserDataPath
		{
			get
			{
				// Same layout as DataPath, but under the current user's roaming application data
				// folder, and it also creates the folders on each read.
				string str = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
				str = Path.Combine(str, _companyName);
				if (!Directory.Exists(str))
					Directory.CreateDirectory(str);
				str = Path.Combine(str, _productFolder);
				if (!Directory.Exists(str))
					Directory.CreateDirectory(str);
				return str;
			}
		}

		/// <summary>
		/// Gets the file path of the PSK file for CadShot.
		/// </summary>
		public static string PskFilePath
		{
			get
			{
				// Goes through DataPath, so reading it also creates the data folders.
				return Path.Combine(DataPath, _pskName);
			}
		}

		/// <summary>
		/// Gets the file where plot log information is saved.
		/// </summary>
		public static string PlotLogFilePath
		{
			get
			{
				// Creates a "Log files" subfolder of DataPath on demand; the log file itself is
				// not created here.
				string dir = Path.Combine(DataPath, "Log files");
				if (!Directory.Exists(dir))
					Directory.CreateDirectory(dir);
				return Path.Combine(dir, "Plot.log");
			}
		}

		void Tables_CurrentTableChanged(object sender, EventArgs e)
		{
			OnCurrentTableChanged(e);
		}

		/// <summary>
		/// Moves the table and copy subscriptions from the old material to the new one, so only the
		/// current material's tables raise events here. The code expects each material's
		/// Tables.CurrentTable to be non-null.
		/// </summary>
		void Materials_CurrentMaterialChanged(object sender, MaterialChangedEventArgs e)
		{
			if (e.Old != null)
			{
				e.Old.Tables.CurrentTableChanged -= new EventHandler(Tables_CurrentTableChanged);
				e.Old.Tables.CurrentTable.Copies.CopiesChanged -= new EventHandler(OnCurrentCopiesChanged);
			}
			if (e.New != null)
			{
				e.New.Tables.CurrentTableChanged += new EventHandler(Tables_CurrentTableChanged);
				e.New.Tables.CurrentTable.Copies.CopiesChanged += new EventHandler(OnCurrentCopiesChanged);
			}

			// This also raises CurrentTableChanged, because OnCurrentMaterialChanged forwards to
			// Tables_CurrentTableChanged.
			OnCurrentMaterialChanged(e);
		}

		void OnTaskmanTaskChanged(object sender, TaskChangedEventArgs e)
		{
			// rebroadcast event
			OnTaskChanged(e);
		}

		public delegate bool AuthorizeHandler();

		private AuthorizeHandler _funcAuth;
		private Quaneren.Core.Project _proj = new Quaneren.Core.Project();
		private string _strFilePath;
		#endregion

		#region Public members

		public Quaneren.Core.Project Project
		{
			get
			{
				return _proj;
			}
			set
			{
				_proj = value;
			}
		}

		public string FilePath
		{
			get
			{
				return _strFilePath;
			}
			set
			{
				// Raises FilePathChanged only on a real change. Setting the same path again,
				// including null to null, raises nothing.
				if (_strFilePath != value)
				{
					_strFilePath = value;
					OnFilePathChange(this, EventArgs.Empty);
				}
			}
		}
		public event EventHandler FilePathChanged;
		void OnFilePathChange(object sender, EventArgs e)
		{
			EventHandler handler = FilePathChanged;
			if (handler != null)
				handler(this, e);
		}

		public string Title
		{
			get
			{
				// For example, a path ending in "\jobs\shirt.xml" gives "shirt". A null or empty
				// path gives "Untitled".
				if (!String.IsNullOrEmpty(_strFilePath))
					return Path.GetFileNameWithoutExtension(_strFilePath);
				return "Untitled";
			}
		}

		public event EventHandler FinishedTask;
		void OnFinshedTask(EventArgs e)
		{
			EventHandler handler = FinishedTask;
			if (handler != null)
				handler(this, e);

		}

		#endregion

		#region TaskManager

		private TaskManager _taskman = new TaskManager();

		public TaskManager TaskManager { get { return _taskman; } }

		public void AddTask(Task t)
		{
			_taskman.AddTask(t);
		}

		/// <summary>
		/// Only FinishTask raises FinishedTask; cancelling a task raises no event of this class.
		/// </summary>
		public void FinishTask() { _taskman.FinishTask(); OnFinshedTask(EventArgs.Empty); }
		public void CancelTask() { _taskman.CancelTask(); }
		public void PushTaskContext() { _taskman.PushContext(); }
		public void PopTaskContext() { _taskman.PopContext(); }

		public void Undo() { _taskman.Undo(); }
		public bool CanUndo { get { return _taskman.CanUndo; } }
		public String UndoDescription { get { return _taskman.UndoDescription; } }

		public void Redo() { _taskman.Redo(); }
		public bool CanRedo { get { return _taskman.CanRedo; } }
		public String RedoDescription { get { return _taskman.RedoDescription; } }

		public event EventHandler<TaskChangedEventArgs> TaskChanged;
		void OnTaskChanged(TaskChangedEventArgs e)
		{
			EventHandler<TaskChangedEventArgs> handler = TaskChanged;
			if (handler != null)
				handler(this, e);
		}
		#endregion

		#region Repository

		private string _idRep = null;
		private string _strRepTitle = null;

		#endregion

		#region Load and Save

		/// <summary>
		/// Reads material library and project information from an XML file.
		/// </summary>
		/// <param name="filename">
		/// Path to an XML file that contains preset material library and/or
		/// project information.
		/// </param>
		public bool Read(string filename, List<string> errors)
		{
			// Resets the project and clears undo history first, so reading replaces the document
			// rather than merging into it. FilePath is set before parsing, so it stays set even if
			// ReadXml throws.
			NewDocument();
			FilePath = filename;

			PsxmlDom dom = new PsxmlDom();
			// Duplicate names found in the file are made unique while reading.
			dom.EnforceUniqueNames = true;
			dom.ReadXml(filename);
			dom.BuildProject(Project);
			UpdateFromUserData();
			// The setter compares values, so this second assignment raises FilePathChanged only if
			// something changed the path in between.
			FilePath = filename;
			// The project keeps whatever BuildProject produced even when false is returned;
			// reported errors go into the caller's list.
			if (dom.GetErrors(errors) > 0)
				return false;

			return true;
		}

		/// <summary>
		/// Reads material library and project information from an XML file.
		/// </summary>
		/// <param name="filename">
		/// Path to an XML file that contains preset material library and/or
		/// project information.
		/// </param>
		public bool Read(XmlReader reader, List<string> errors)
		{
			// Unlike the file overload, this does not set FilePath or enforce unique names.
			// NewDocument clears FilePath whenever NewProject succeeds.
			NewDocument();

			PsxmlDom dom = new PsxmlDom();
			dom.ReadXml(reader);
			dom.BuildProject(Project);
			UpdateFromUserData();
			if (dom.GetErrors(errors) > 0)
				return false;

			return true;
		}

		/// <summary>
		/// Writes data library and project information to an XML file.
		/// </summary>
		/// <param name="fileName">
		/// Path to an XML file where material library and/or project information
		/// is saved.
		/// </param>
		public void Write(string fileName)
		{
			// A null encoding makes XmlTextWriter write UTF-8. The using block closes the file
			// even if writing throws.
			using (XmlTextWriter writer = new XmlTextWriter(fileName, null))
			{
				Write(writer);
			}
		}

		/// <summary>
		/// Writes material library and project information to an XML file.
		/// </summary>
		/// <param name="writer">
		/// A writer that is responsible for outputting material library and
		/// project document as XML.
		/// </param>
		public void Write(XmlWriter writer)
		{
			UpdateToUserData();
			PsxmlDom doc = new PsxmlDom();
			doc.BuildDom(Project, false, true, 0);
			doc.WriteXml(writer);
		}

		void UpdateFromUserData()
		{
		}

		void UpdateToUserData()
		{
			StringBuilder updates = new StringBuilder();
		}

		public string RepositoryId
		{
			get
			{
				return _idRep;
			}
		}

		public String RepositoryFileTitle
		{
			get
			{
				return _strRepTitle;
			}
		}

		#endregion

		#region Patterns

		public PatternCollection Patterns
		{
			get
			{
				return _proj.Patterns;
			}
		}

		Form MainForm
		{
			get
			{
				// The first open form serves as the owner for modal dialogs. It is null before any
				// form opens, and ShowDialog then runs without an owner.
				if (Application.OpenForms.Count > 0)
					return Application.OpenForms[0];
				return null;
			}
		}

		public bool ShowPatternProperties(IEnumerable<Pattern> patterns, PatternPropertyPage startPage)
		{
			PatternProperties dlg = new PatternProperties(this, startPage, patterns);
			if (dlg.ShowDialog(MainForm) == DialogResult.OK)
				return true;
			return false;
		}

		public void ReplacePattern(Pattern old, Pattern @new)
		{
			Task task = EditTask.BuildEditTaskWithCopyUpdate(
				Project.Patterns, old, @new, ProxyMaterials);

			task.Redo();
			_taskman.AddTask(task);
		}

		public void AddPatterns(IEnumerable<Pattern> patterns, string taskName)
		{
			// Renames the incoming patterns before any task is built, so added names do not clash
			// with existing ones. All additions share one GroupTask, so a single undo removes them
			// all.
			PsxmlDom.MakeUniqueNames(Project.Patterns, patterns);
			GroupTask task = new GroupTask(taskName);
			foreach (Pattern pattern in patterns)
			{
				EditTask add = new EditTask(Project.Patterns, null, pattern);
				task.AddTask(add);
			}
			task.Redo();
			AddTask(task);
		}

		public bool ShowCreateBoxPattern()
		{
			BoxPattern dlg = new BoxPattern();
			if (dlg.ShowDialog(MainForm) == DialogResult.OK)
			{
				EditTask task = new EditTask(Project.Patterns, null, dlg.Pattern);
				task.Redo();
				_taskman.AddTask(task);

				return true;
			}
			return false;
		}

		public bool BlockFuse(IEnumerable<Copy> copies)
		{
			throw new NotImplementedException("Block fuse is not implemented.");
		}

		public void DeleteSelectedPatterns()
		{
			// Snapshots the selection because deleting changes the collection. Without edit rights
			// or a selection, the method does nothing and reports nothing.
			List<Pattern> selected = new List<Pattern>(Project.Patterns.Selected);
			if (selected.Count > 0 && PskRights.Current.IsKeyAllowed(PskRights.EditOperation, Project.OpeningKey))
			{
				GroupTask task = new GroupTask("Delete Patterns");
				foreach (Pattern s in selected)
				{
					Task delete = EditTask.BuildEditTaskWithCopyUpdate(
						Project.Patterns, s, null, ProxyMaterials);
					task.AddTask(delete);
				}
				task.Redo();
				AddTask(task);
			}
		}

		public void DuplicateSelectedPatterns()
		{
			List<Pattern> selected = new List<Pattern>(Project.Patterns.Selected);
			if (selected.Count > 0 && PskRights.Current.IsKeyAllowed(PskRights.EditOperation, Project.OpeningKey))
			{
				GroupTask task = new GroupTask("Duplicate Patterns");
				foreach (Pattern s in selected)
				{
					// Each clone gets its own add task, all inside one group so a single undo
					// removes every duplicate.
					Pattern dup = s.Clone();
					EditTask duplicate = new EditTask(Project.Patterns, null, dup);
					task.AddTask(duplicate);
				}
				task.Redo();
				AddTask(task);
			}
		}

		public void ShowDuplicate()
		{
			List<Pattern> dups = new List<Pattern>();
			Transform2d matFlipX = new Transform2d();
			// Scale(-1, 1) mirrors across the Y axis, so each clone is a left-right mirror image.
			// Its rotation is negated to stay visually consistent.
			matFlipX.Scale(-1, 1);

			foreach (Pattern s in Project.Patterns.Selected)
			{
				Pattern pat = s;
				Pattern dup = pat.Clone();
				dups.Add(dup);

				foreach (Entity e in dup.Entities)
					e.Transform(matFlipX);
				dup.Rotation = -pat.Rotation;
				// Moves the mirror so its left edge lands on the original's right edge. Example:
				// original right edge X=30, mirrored clone still at the original position with
				// left edge X=12, so dx=18 and the clone shifts right by 18.
				double dx = pat.MinMax.Max.X - dup.MinMax.Min.X;
				dup.Position = new Point2d(pat.Position.X + dx, pat.Position.Y);
			}

			// running them here so the evil update stuff doesn't get called all over.

			foreach (Pattern d in dups)
			{
				Pattern pat = d;
				// Each mirror is added as its own undoable task, not as a group.
				ReplacePattern(null, pat);
			}
		}

		public void CombineSelectedPatterns()
		{
			List<Pattern> selected = new List<Pattern>(Project.Patterns.Selected);
			// Needs at least two selected patterns as well as edit rights.
			if (selected.Count > 1 && PskRights.Current.IsKeyAllowed(PskRights.EditOperation, Project.OpeningKey))
			{
				// The centre of the selection's combined bounds becomes the origin of the merged
				// pattern.
				MinMax minMax = new MinMax(selected);
				Pattern outPattern = new Pattern
				{
					Position = minMax.Center
				};

				GroupTask task = new GroupTask("Combine Patterns");
				for (int i = 0; i < selected.Count; i++)
				{
					Pattern pat = selected[i];
					Pattern combined = pat.Clone();

					// Bakes each pattern's placement into its entity coordinates in the order
					// flip, rotate, then translate relative to the new origin. Example: a pattern
					// at (100,50) with centre (80,40) has its entities shifted by (20,10).
					Transform2d xform = new Transform2d();
					if (combined.Flipped)
						xform.Scale(-1, 1);
					xform.Rotate(pat.Rotation);
					xform.Translate(pat.Position - outPattern.Position);
					combined.Entities.Transform(xform);

					// Entities come from clones, so the originals stay intact for undo. Their
					// delete tasks are queued before the single add task for the merged pattern.
					foreach (Entity ie in combined.Entities)
						outPattern.Entities.Add(ie);

					Task newTask = EditTask.BuildEditTaskWithCopyUpdate(
						Project.Patterns, pat, null, ProxyMaterials);

					task.AddTask(newTask);
				}
				outPattern.MakePerimBox();
				task.AddTask(new EditTask(Project.Patterns, null, outPattern));
				task.Redo();
				AddTask(task);
			}
		}

		/// <summary>
		/// Picks the lowest unused positive group number. Existing groups {0,1,3} give maxGroup 4
		/// and the first free number 2; groups {0,1,2} give 3. Group 0 means ungrouped, which is
		/// what UngroupSelectedPatterns assigns.
		/// </summary>
		public void GroupSelectedPatterns()
		{
			int nGroup = 1;
			int maxGroup = 0;
			List<int> allGroups = new List<int>();
			foreach (Pattern pat in Patterns)
			{
				if (!allGroups.Contains(pat.Group))
					allGroups.Add(pat.Group);
				if (pat.Group > maxGroup)
					maxGroup = pat.Group;
			}

			maxGroup++;
			nGroup = maxGroup;

			// find the first free space
			for (int i = 1; i < maxGroup; i++)
				if (!allGroups.Contains(i))
				{
					nGroup = i;
					break;
				}

			GroupPatterns(Patterns.Selected, nGroup);
		}

		public void UngroupSelectedPatterns()
		{
			GroupPatterns(Patterns.Selected, 0);
		}

		/// <summary>
		/// One delegate serves both undo and redo by swapping the stored value with the current
		/// one. Example: a pattern in group 2 set to 5 stores 2, and the next run puts 2 back and
		/// stores 5. An empty selection adds no task.
		/// </summary>
		void GroupPatterns(IEnumerable<Pattern> patterns, int group)
		{
			List<Pattern> pats = new List<Pattern>(patterns);
			if (pats.Count == 0)
				return;
			int[] groups = new int[pats.Count];
			for (int i = 0; i < pats.Count; i++)
				groups[i] = group;
			AnonymousTask at = new AnonymousTask(
				group == 0 ? "Ungroup Patterns" : "Group Patterns",
				delegate()
				{
					for (int i = 0; i < pats.Count; i++)
					{
						int old = pats[i].Group;
						pats[i].Group = groups[i];
						groups[i] = old;
					}
				}
			);
			AddTask(at);
		}

		/// <summary>
		/// A theta of 0 means reset: it adds the negated current rotation so the result is zero.
		/// Each item gets a task whose delegate flips its own sign after every run, so runs
		/// alternate between applying and reverting.
		/// </summary>
		void RotateSelected(double theta, System.Collections.IEnumerable selected, AnonymousTask.Doer invalidater, string singleTitle, string multipleTitle)
		{
			List<Task> tasks = new List<Task>();
			// Each selected object is cast to ILocation2d by the foreach, so a selection holding
			// anything else throws InvalidCastException.
			foreach (ILocation2d pat in selected)
			{
				ILocation2d locpat = pat;
				double localTheta = theta != 0 ? theta : -pat.Rotation;
				AnonymousTask at = new AnonymousTask(
					singleTitle,
					delegate()
					{
						locpat.Rotation += localTheta;
						localTheta = -localTheta;
						if (Double.IsNaN(locpat.Rotation))
							locpat.Rotation = 0;
						// Keeps rotation within [-2π, 2π]. Example: 6.0 + 0.5 = 6.5 becomes about
						// 0.217, so reverting gives an equivalent angle (about -0.283) rather than
						// the original number. NaN is reset to 0.
						while (locpat.Rotation > Math.PI * 2)
							locpat.Rotation -= Math.PI * 2;
						while (locpat.Rotation < -Math.PI * 2)
							locpat.Rotation += Math.PI * 2;
						invalidater();
					}
				);
				tasks.Add(at);
			}
			// A single rotation is added unwrapped; several are grouped under the plural title; an
			// empty selection adds nothing.
			if (tasks.Count == 1)
				AddTask(tasks[0]);
			else if (tasks.Count > 1)
			{
				GroupTask group = new GroupTask(multipleTitle);
				foreach (Task t in tasks)
					group.AddTask(t);
				AddTask(group);
			}
		}

		/// <summary>
		/// The delegate undoes itself. With horizontal set, rotation 0 and not flipped, one run
		/// gives flipped and π, and the next gives not flipped and 0.
		/// </summary>
		public void FlipSelectedPatterns(bool horizontal)
		{
			PatternCollection pats = new PatternCollection();
			foreach (Pattern pat in _proj.Patterns.Selected)
				pats.Add(pat);
			if (pats.Count == 0)
				return;
			AnonymousTask at = new AnonymousTask(
				pats.Count == 1 ? "Flip Pattern" : "Flip Patterns",
				delegate()
				{
					foreach (Pattern pat in pats)
					{
						pat.Flipped = !pat.Flipped;
						if (horizontal)
							pat.Rotation += pat.Flipped ? Math.PI : -Math.PI;
					}
					_proj.Patterns.InvalidatePatterns();
				}
			);
			AddTask(at);
		}

		public void RotateSelectedPatterns(double theta)
		{
			PatternCollection patterns = Project.Patterns;
			RotateSelected(theta, Project.Patterns.Selected, delegate() { patterns.InvalidatePatterns(); },
				"Rotate Pattern", "Rotate Patterns");
		}

		public void MoveSelectedPatterns(Point2d v, IToolHost host)
		{
			MoveTask task = new MoveTask(v, host, Project.Patterns.Selected);
			task.Redo();
			AddTask(task);

			// Finishing immediately also raises FinishedTask.
			FinishTask();
		}

		public void MoveSelectedCopies(Point2d v, IToolHost host)
		{
			MoveTask task = new MoveTask(v, host, CurrentCopies.Selected);
			task.Redo();
			AddTask(task);

			FinishTask();
		}
		#endregion

		#region Clipboard

		/// <summary>
		/// The patterns are added by reference to a throwaway project used only to build the XML.
		/// </summary>
		void CopyPatternsToClipboard(IEnumerable<Pattern> patterns)
		{
			Project project = new Project();
			foreach (Pattern pat in patterns)
				project.Patterns.Add(pat);

			MemoryStream strJob = new MemoryStream();
			PsxmlDom dom = new PsxmlDom();
			dom.IsFromClipboard = true;
			dom.BuildDom(project);
			// The clipboard is touched only if serialization succeeds. The preview fits the
			// patterns' bounds into a 128x128 bitmap and uses the display options when
			// UpdateSettings has supplied any.
			if (dom.WriteXml(strJob))
			{
				Size size = new Size(128, 128);
				GdiTransform2d tx = new GdiTransform2d();
				MinMax mm = project.Patterns.MinMax;
				tx.SetView(new Rectangle(0, 0, size.Width, size.Height), mm.Min, mm.Max);

				PatternDrawer drawer = new PatternDrawer(tx);
				if (_opts != null)
					drawer.SetOptions(_opts);

				Bitmap image = new Bitmap(size.Width, size.Height);
				Graphics g = Graphics.FromImage(image);
				drawer.DrawPatterns(g, project.Patterns);

				// Puts the XML stream under the custom format name and also a bitmap, so
				// applications that cannot read the format can still paste a picture.
				DataObject strConverter = new DataObject(_strClipboardFormat, strJob);
				strConverter.SetImage(image);
				Clipboard.SetDataObject(strConverter);
			}
		}

		/// <summary>
		/// Wraps the entities in one unnamed pattern and uses a separate clipboard format, so
		/// entity data and pattern data are told apart on paste.
		/// </summary>
		public void CopyEntitiesToClipboard(IEnumerable<Entity> entities)
		{
			Pattern pat = new Pattern( );
			pat.Entities.AddRange(entities);

			Project project = new Project();
			project.Patterns.Add(pat);

			MemoryStream strJob = new MemoryStream();
			PsxmlDom dom = new PsxmlDom();
			dom.IsFromClipboard = true;
			dom.BuildDom(project);
			if (dom.WriteXml(strJob))
			{
				Size size = new Size(128, 128);
				GdiTransform2d tx = new GdiTransform2d();
				MinMax mm = pat.EntitiesMinMax;
				tx.SetView(new Rectangle(0, 0, size.Width, size.Height), mm.Min, mm.Max);

				EntityDrawer drawer = new EntityDrawer();
				if (_opts != null)
					drawer.SetOptions(_opts);
				drawer.Transform = tx;

				Bitmap image = new Bitmap(size.Width, size.Height);
				Graphics g = Graphics.FromImage(image);
				foreach (Entity entity in pat.Entities)
					drawer.DrawEntity(g, entity);
				DataObject strConverter = new DataObject(_strClipboardFormatEntities, strJob);
				strConverter.SetImage(image);
				Clipboard.SetDataObject(strConverter);
			}
		}

		/// <summary>
		/// Without edit rights the copy fails and nothing is deleted. DeleteSelectedPatterns checks
		/// the rights again itself.
		/// </summary>
		public bool CutSelectedPatterns()
		{
			if (!CopySelectedPatterns())
				return false;
			DeleteSelectedPatterns();
			return true;
		}

		public bool CopySelectedPatterns()
		{
			if (!PskRights.Current.IsKeyAllowed(PskRights.EditOperation, Project.OpeningKey))
				return false;
			CopyPatternsToClipboard(_proj.Patterns.Selected);
			return true;
		}

		public static void CopySelectedCopies()
		{
			throw new NotImplementedException( );
		}

		public bool IsClipboardDataAvailable
		{
			get
			{
				return Clipboard.ContainsData(_strClipboardFormat);
			}
		}

		public bool IsClipboardEntityDataAvailable
		{
			get
			{
				return Clipboard.ContainsData(_strClipboardFormatEntities);
			}
		}

		/// <summary>
		/// Returns true once a stream is read, even if it held no patterns. Returns false without
		/// rights, without the format, or when the data is not a Stream.
		/// </summary>
		public bool PastePatterns()
		{
			if (!PskRights.Current.IsKeyAllowed(PskRights.EditOperation, Project.OpeningKey))
				return false;
			if (IsClipboardDataAvailable)
			{
				object obj = Clipboard.GetData(_strClipboardFormat);
				Stream strData = obj as Stream;
				if (strData != null)
				{
					PsxmlDom dom = new PsxmlDom();
					dom.IsFromClipboard = true;
					dom.EnforceUniqueNames = true;
					dom.ReadXml(strData);
					Project project = new Project();
					dom.BuildProject(project);

					PastePatterns(project.Patterns);
					return true;
				}
			}
			return false;
		}

		public void PastePatterns(IEnumerable<Pattern> patterns)
		{
			List<Pattern> pats = new List<Pattern>(patterns);
			// Pasted patterns are placed beside the existing layout and then added as one undoable
			// "Paste Patterns" group.
			Point2d delta = AlignBottomRight(Patterns.MinMax, new MinMax(pats));
			foreach (Pattern pat in pats)
				pat.Position += delta;
			AddPatterns(pats, "Paste Patterns");
		}

		/// <summary>
		/// Example: existing bounds X 0..100, Y 5..50 and pasted minimum (20,30) give delta
		/// (101-20, 5-30) = (81,-25). The pasted block then starts one unit right of the layout,
		/// level with its bottom. An empty layout gives a zero delta.
		/// </summary>
		static Point2d AlignBottomRight(MinMax mmExisting, MinMax mmNew)
		{
			if (!mmExisting.HasAtLeastOnePoint)
				return Point2d.Zero;
			return new Point2d(mmExisting.Max.X + 1, mmExisting.Min.Y) - new Point2d(mmNew.Min.X, mmNew.Min.Y);
		}

		/// <summary>
		/// Takes entities only from the first pattern in the data. Returns true whenever a stream
		/// was read, even if no entities were added.
		/// </summary>
		public bool GetClipboardEntities(ICollection<Entity> ents)
		{
			if (!PskRights.Current.IsKeyAllowed(PskRights.EditOperation, Project.OpeningKey))
				return false;
			if (IsClipboardEntityDataAvailable)
			{
				object obj = Clipboard.GetData(_strClipboardFormatEntities);
				Stream strData = obj as Stream;
				if (strData != null)
				{
					PsxmlDom dom = new PsxmlDom();
					dom.IsFromClipboard = true;
					dom.ReadXml(strData);
					Project project = new Project();
					dom.BuildProject(project);
					foreach (Pattern pat in project.Patterns)
					{
						foreach (Entity e in pat.Entities)
						{
							ents.Add(e);
						}
						break;
					}
					return true;
				}
			}
			return false;
		}

		string _strClipboardFormat = "Patterns";
		string _strClipboardFormatEntities = "Quaneren.PS8.Entities";

		#endregion

		#region Current Data

		MaterialCollection _proxy = null;

		#region Materials

		public MaterialCollection Materials
		{
			get
			{
				return _proj.Materials;
			}
		}

		/// <summary>
		/// While no proxy is set, this falls back to the project's materials, and assigning null
		/// restores that fallback.
		/// </summary>
		public MaterialCollection ProxyMaterials
		{
			get
			{
				if (_proxy == null)
					return Materials;
				return _proxy;
			}
			set
			{
				_proxy = value;
			}
		}

		/// <summary>
		/// The getter can change the project. With no current material it selects index 0, and if
		/// the collection is empty it first adds the library defaults, or one blank material if
		/// there are none.
		/// </summary>
		public Material CurrentMaterial
		{
			get
			{
				// There should always be a material, and no master table.
				Material mat = Materials.CurrentMaterial;
				if (mat == null)
				{
					// Maybe load some new defaults
					if (Materials.Count == 0)
					{
						Materials.AddRange(MaterialLibrary.GetNewDefaultMaterials());
						if (Materials.Count == 0)
							Materials.Add(new Material());
					}
					Materials.CurrentIndex = 0;
					mat = Materials.CurrentMaterial;
				}
				return mat;
			}
		}

		public event EventHandler CurrentMaterialChanged;
		void OnCurrentMaterialChanged(EventArgs e)
		{
			EventHandler handler = CurrentMaterialChanged;
			if (handler != null)
				handler(this, e);
			// The current table belongs to the material, so a material change also raises
			// CurrentTableChanged.
			Tables_CurrentTableChanged(this, EventArgs.Empty);
		}

		#endregion

		#region Tables

		public TableCollection CurrentTables
		{
			get
			{
				if (CurrentMaterial != null)	// will always return some mat.
					return CurrentMaterial.Tables;
				return null;
			}
		}

		public Table CurrentTable
		{
			get
			{
				TableCollection tables = CurrentTables;
				if (tables != null)
					return tables.CurrentTable;
				return null;
			}
		}

		public event EventHandler CurrentTableChanged;
		void OnCurrentTableChanged(EventArgs e)
		{
			EventHandler handler = CurrentTableChanged;
			if (handler != null)
				handler(this, e);
		}

		public event EventHandler CurrentTableNameChanged;
		void OnCurrentTableNameChanged(EventArgs e)
		{
			EventHandler handler = CurrentTableNameChanged;
			if (handler != null)
				handler(this, e);
		}
		#endregion

		#region Copies

		/// <summary>
		/// Null when there is no current table.
		/// </summary>
		public CopyCollection CurrentCopies
		{
			get
			{
				Table table = CurrentTable;
				if (table != null)
					return table.Copies;
				return null;
			}
		}

		public event EventHandler CurrentCopiesChanged;
		/// <summary>
		/// Passes the original sender through, unlike the other re-raised events here, which pass
		/// this document.
		/// </summary>
		void OnCurrentCopiesChanged(object sender, EventArgs e)
		{
			EventHandler handler = CurrentCopiesChanged;
			if (handler != null)
				handler(sender, e);
		}

		#endregion

		public event EventHandler NestingModeChanged;
		private NestingMode _nestMode = NestingMode.Lengthwise;
		public NestingMode NestingMode
		{
			get
			{
				return _nestMode;
			}
			set
			{
				// Raises NestingModeChanged only when the value actually changes.
				if (_nestMode != value)
				{
					_nestMode = value;
					EventHandler handler = NestingModeChanged;
					if (handler != null)
						handler(this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler PanModeChanged;
		private PanMode _panMode = PanMode.PanOff;
		public PanMode PanMode
		{
			get
			{
				return _panMode;
			}
			set
			{
				if (_panMode != value)
				{
					_panMode = value;
					EventHandler handler = PanModeChanged;
					if (handler != null)
						handler(this, EventArgs.Empty);
				}
			}
		}
		#endregion

		#region Editing Current Copies

		public void DeleteSelectedCopies()
		{
			// Needs a current table. The copy collection is captured, so later undo and redo act
			// on this table even if the current table changes.
			CopyCollection tableCopies = CurrentTable.Copies;
			List<Copy> selected = new List<Copy>(tableCopies.Selected);
			if (selected.Count > 0)
			{
				GroupTask task = new GroupTask("Delete Copies");
				foreach (Copy copy in selected)
				{
					Copy c = copy;
					// The first delegate puts the copy back (undo) and the second removes it
					// (redo). The Contains checks make running either one twice harmless.
					AnonymousTask delete = new AnonymousTask(
						"Delete Copy", delegate()
						{
							if (!tableCopies.Contains(c))
								tableCopies.Add(c);
							tableCopies.InvalidateCopies();
						},
						delegate()
						{
							if (tableCopies.Contains(c))
								tableCopies.Remove(c);
							tableCopies.InvalidateCopies();
						}
					);
					task.AddTask(delete);
				}
				task.Redo();
				AddTask(task);
			}
		}

		#endregion

		#region Plotting

		private Stopwatch _swPlot = new Stopwatch();

		/// <summary>
		/// Displays plotter configuration window. 
		/// </summary>
		/// <returns>
		/// True if plotter configuration window is successfully displayed;
		/// False if the user cancels the operation.
		/// </returns>
		/// <example>
		/// The following code demonstrates the displaying of plotter 
		/// configuration window.
		/// <code>
		/// if (!Document.ShowPlotterSetup() )
		///    return;
		/// </code>
		/// </example>
		public static bool ShowPlotterSetup()
		{
			return ShowPlotterSetup(null, PlotterSetupPropertyPage.Configuration);
		}

		/// <summary>
		/// Displays plotter configuration window. 
		/// </summary>
		/// <param name="owner">Associates the plotter setup 
		/// window with a Windows window that owns it. May be null.</param>
		/// <returns>
		/// True if plotter configuration window is successfully displayed;
		/// False if the user cancels the operation.
		/// </returns>
		/// <example>
		/// The following code demonstrates the displaying of plotter 
		/// configuration window.
		/// <code>
		/// if (!Document.ShowPlotterSetup() )
		///    return;
		/// </code>
		/// </example>
		public static bool ShowPlotterSetup(IWin32Window owner)
		{
			return ShowPlotterSetup(owner, PlotterSetupPropertyPage.Configuration);
		}

		/// <summary>
		/// Displays plotter configuration window. 
		/// </summary>
		/// <param name="owner">Associates the plotter setup 
		/// window with a Windows window that owns it. May be null.</param>
		/// <param name="startPage">Specifies the property page that appears first when the 
		/// user opens the plotter setup window.</param>
		/// <returns>
		/// True if plotter configuration window is successfully displayed;
		/// False if the user cancels the operation.
		/// </returns>
		/// <example>
		/// The following code demonstrates the displaying of the plotter 
		/// configuration window with a specified start page.
		/// <code>
		/// if (! Document.ShowPlotterSetup(PlotterSetupPropertyPage.Configuration))
		///   return;
		/// </code>
		/// </example>
		public static bool ShowPlotterSetup(IWin32Window owner, PlotterSetupPropertyPage startPage)
		{
			return false;
		}

		void InitializePlotterInformation()
		{
		}

		public bool ShowVirtualKeypad()
		{
			return false;
		}

		public bool StartPlotting(Table table)
		{
			return true;
		}

		public bool StartPlotting(Table table, int nRepeat)
		{
			throw new NotImplementedException("Plotting is not implemented.");
		}

		public bool StartPlotting(IEnumerable<Copy> copies, PlotStartSelection startPosition)
		{
			throw new NotImplementedException("Plotting is not implemented.");
		}

		public bool StartPlotting(IEnumerable<Copy> copies, PlotStartAtThisCopy startOption)
		{
			throw new NotImplementedException("Plotting is not implemented.");
		}

		public bool HidePlotterWindow()
		{
			throw new NotImplementedException("Plotting is not implemented.");
		}

		#region PlotUpdate event

		public event EventHandler<PlotUpdateEventArgs> PlotUpdate;

		void OnPlotUpdate(object sender, PlotUpdateEventArgs e)
		{
			EventHandler<PlotUpdateEventArgs> handler = PlotUpdate;
			if (handler != null)
				handler(sender, e);
		}
		#endregion

		#endregion

		#region Settings

		/// <summary>
		/// Displays Material Library window. The window displays all materials
		/// defined in Material Library (right) and lets the user make changes 
		/// to the library, such as adding new material, changing parameters, 
		/// saving preset material library information, and exiting the window. 
		/// The window also displays all materials and varieties defined in the
		/// current job (left), and lets the user copy or delete material and 
		/// variety information from and to Material Library. 
		/// </summary>
		/// <returns>
		/// True if the user's changes take effect in the current project; 
		/// False otherwise.
		/// </returns>
		public bool ShowMaterialLibrary()
		{
			// The dialog edits clones, so cancelling leaves the project's materials untouched.
			MaterialCollection projMats = new MaterialCollection();
			foreach (Material mat in _proj.Materials)
				projMats.Add(mat.Clone());
			MaterialMover dlg = new MaterialMover(projMats);
			if (dlg.ShowDialog(MainForm) == DialogResult.OK)
			{
				// The list is reused to hold the current, pre-dialog materials for undo. The first
				// delegate restores them and the second installs the dialog's result, each inside
				// BeginUpdate/EndUpdate.
				projMats.Clear();
				projMats.AddRange(_proj.Materials);
				MaterialCollection newMats = dlg.ProjectMaterials;
				AnonymousTask task = new AnonymousTask(
					"Material Settings",
					delegate()
					{
						_proj.Materials.BeginUpdate();
						_proj.Materials.Clear();
						_proj.Materials.AddRange(projMats);
						_proj.Materials.EndUpdate();
					},
					delegate()
					{
						_proj.Materials.BeginUpdate();
						_proj.Materials.Clear();
						_proj.Materials.AddRange(newMats);
						_proj.Materials.EndUpdate();
					}
				);
				_taskman.AddTask(task);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Displays Nest Settings window. 
		/// </summary>
		/// <returns>
		/// True if the settings are successfully applied;
		/// False if the user cancels changes or the setup fails.
		/// </returns>
		public bool ShowNestSettings()
		{
			NestSettings dlg = new NestSettings();
			if (dlg.ShowDialog(MainForm) == DialogResult.OK)
				return true;
			return false;
		}

		/// <summary>
		/// Displays extended nest settings.
		/// </summary>
		public bool ShowExtendedNestSettings()
		{
			NestSettings dlg = new NestSettings(true);
			if (dlg.ShowDialog(MainForm) == DialogResult.OK)
				return true;
			return false;
		}

		/// <summary>
		/// Displays specialized nest settings.
		/// </summary>
		public bool ShowHideShotNestSettings()
		{
			NestSettings dlg = new NestSettings(NestSettings.Product.HideShot);
			return dlg.ShowDialog(MainForm) == DialogResult.OK;
		}

		/// <summary>
		/// Displays display settings. 
		/// </summary>
		public void ShowDisplaySettings(params IDrawerHost[] hosts)
		{
			// Keeps a single modeless instance. The hosts and options are used only when the
			// window is created; closing it clears the field so the next call builds a new one.
			if (_dlgDisplaySettings == null)
			{
				_dlgDisplaySettings = new DisplaySettings(_opts, hosts);
				_dlgDisplaySettings.FormClosed += new FormClosedEventHandler(_dlgDisplaySettings_FormClosed);
			}
			_dlgDisplaySettings.Show();
		}

		DisplaySettings _dlgDisplaySettings;

		void _dlgDisplaySettings_FormClosed(object sender, FormClosedEventArgs e)
		{
			_dlgDisplaySettings = null;
		}
		#endregion

		#region QuickNest

		/// <summary>
		/// Nest to a single row or the full width of the table.
		/// </summary>
		/// <param name="patterns">
		/// Patterns to be placed on the table.
		/// </param>
		/// <returns>
		/// True if patterns are added on Table; false if no positions are available 
		/// or the user cancels the operation.
		/// </returns>
		public bool QuickNest(IEnumerable<Pattern> patterns)
		{
			return QuickNest(patterns, true);
		}

		/// <summary>
		/// Patterns containing any DXF text entity are left out of nesting.
		/// </summary>
		bool IsValidNestPattern(Pattern pat)
		{
			foreach (Entity entity in pat.Entities)
			{
				if (entity.PlotType == PlotType.DxfText)
					return false;
			}
			return true;
		}

		public bool QuickNest(IEnumerable<Pattern> patterns, bool useQuota)
		{
			// Negative height as the key sorts tallest first. Equal heights share one list in
			// input order: heights 5, 12, 5 give keys -12 and -5, so the 12-high pattern is nested
			// first, then both 5s.
			SortedDictionary<double, List<Pattern>> sorted = new SortedDictionary<double, List<Pattern>>();
			foreach (Pattern pat in patterns)
			{
				if (!IsValidNestPattern(pat))
					continue;
				List<Pattern> sameHeight;
				if (!sorted.TryGetValue(-pat.MinMax.Height, out sameHeight))
				{
					sameHeight = new List<Pattern>();
					sorted.Add(-pat.MinMax.Height, sameHeight);
				}
				sameHeight.Add(pat);
			}

			double y = 0;
			Point2d dx = new Point2d(-1, 0);
			Point2d dy = new Point2d(0, -1);

			// Clears the selection so NestSelection moves only the copy just added, which is
			// selected alone.
			CurrentTable.Copies.ClearSelection();
			List<Copy> nested = new List<Copy>();
			CopyCollection allCopies = new CopyCollection();

			foreach (List<Pattern> sameHeight in sorted.Values)
			foreach (Pattern pat in sameHeight)
			{
				// With useQuota, QuotaTotal copies are made. Otherwise the loop starts at
				// QuotaTotal-1, so a total of 3 starts at 2 and makes one copy.
				int nStart = useQuota ? 0 : pat.QuotaTotal - 1; // if exporting, add one copy of each type
				for (int nCount = nStart; nCount < pat.QuotaTotal; nCount++)
				{
					Copy copy = new Copy(pat);
					allCopies.Add(copy);
					copy.Rotation = pat.Rotation;
					// Each copy starts at the far corner of the table and is then pushed along dx
					// (left) and dy (down) until it meets other copies.
					copy.Position = new Point2d(Table.TotalLength - copy.MinMax.Max.X, CurrentTable.Width - copy.MinMax.Max.Y);
					copy.IsSelected = true;
					CurrentTable.Copies.Add(copy);
					nested.Add(copy);

					// y is the top of the last placed copy. If the new copy would not fit above
					// it, it is pushed down first and then left, starting a new column; otherwise
					// it is pushed left and then down.
					if (copy.MinMax.Height + y > CurrentTable.Width)
					{
						y = 0;
						CurrentTable.NestSelection(dy, true, true);
						CurrentTable.NestSelection(dx, true, true);
					}
					else
					{
						CurrentTable.NestSelection(dx, true, true);
						CurrentTable.NestSelection(dy, true, true);
					}
					copy.IsSelected = false;
					y = copy.MinMax.Max.Y;
				}
			}

			if (nested.Count > 0)
			{
				// The copies are already on the table; the task records them so undo can take them
				// off again.
				MakeCopyTask task = new MakeCopyTask(CurrentTable.Copies, nested, _proj.Patterns);
				AddTask(task);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets the standard quick nest to current or default settings.
		/// </summary>
		public void MemorizeMarker()
		{
			throw new NotImplementedException("Memorize marker is not implemented.");
		}

		/// <summary>
		/// Sets the standard quick nest to current or default settings.
		/// </summary>
		public void MemorizeNest()
		{
			throw new NotImplementedException("Memorize nest is not implemented.");
		}
		#endregion

		#region Flipping and Rotating Copies

		public void FlipSelectedCopies(bool horizontal)
		{
			CopyCollection copies = new CopyCollection();
			foreach (Copy copy in CurrentTable.Copies.Selected)
				copies.Add(copy);
			if (copies.Count == 0)
				return;
			AnonymousTask at = new AnonymousTask(
				copies.Count == 1 ? "Flip Copy" : "Flip Copies",
				delegate()
				{
					foreach (Copy copy in copies)
					{
						copy.Flipped = !copy.Flipped;
						if (horizontal)
							copy.Rotation += copy.Flipped ? Math.PI : -Math.PI;
					}
					CurrentTable.Copies.InvalidateCopies();
					_proj.Patterns.InvalidatePatterns();
				}
			);
			AddTask(at);
		}

		public void RotateSelectedCopies(double theta)
		{
			CopyCollection copies = CurrentTable.Copies;
			RotateSelected(theta, CurrentTable.Copies.Selected, delegate()
			{
				copies.InvalidateCopies();
			}, "Rotate Copy", "Rotate Copies");
		}

		#endregion

		/// <summary>
		/// Clears undo history and the repository id and title before resetting the project.
		/// </summary>
		public void NewDocument()
		{
			InitializePlotterInformation();
			_idRep = null;
			_strRepTitle = null;
			_taskman.Clear();
			if (_proj.NewProject())	// may fail if unauthorized
				FilePath = null;
		}

		DrawerOptions _opts;

		/// <summary>
		/// Saves display settings information to DrawerOptions object.
		/// </summary>
		public void UpdateSettings(DrawerOptions opts)
		{
			// The stored options are used for clipboard previews and for the display settings
			// window when it is first created.
			_opts = opts;
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_dlgDisplaySettings != null)
					_dlgDisplaySettings.Dispose();
				if (_taskman != null)
					_taskman.Dispose();
			}
		}
		#endregion
	}
}
