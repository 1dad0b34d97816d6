/*
 * Reads a binary template stream through an archive reader and turns it into a Template. The
 * header is checked and its version kept, then each pattern is read: its entity list, its template
 * points and its controls. After the patterns, the variables are read and the basic ones are split
 * off. Every read is positional, so unsupported or invalid data is still consumed in full to keep
 * later fields aligned. Three pieces of state are shared between calls: the header version, the
 * list version that each entity-list read overwrites, and the archive's cached load list, through
 * which template points find their entities.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Drawing;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Templates.Engine.Controls;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Controls.Constraints;
using Templates.Engine.Controls.Enhancers;
using Templates.Engine.Controls.Extenders;
using Templates.Engine.Exceptions;
using Templates.Engine.Settings;
using Templates.Engine.Utilities;
using Templates.Engine.Variables;

namespace Templates.Engine.IO.Serialization
{
	/// <summary>
	/// Owns the archive wrapped around the given stream and disposes it. One instance reads one
	/// stream from its current position, so ProcessTplFile is meant to be called once, directly
	/// after construction.
	/// </summary>
	class TplImporter : IDisposable
	{
	    /// <summary>
	    /// Object type names as the archive reports them. LoadControl and LoadTemplatePattern
	    /// compare each read class name against these to choose how to decode what follows.
	    /// </summary>
	    const string AngleDimension = "CAngleDimension";
	    const string RadiusDimension = "CRDimension";
	    const string FilletDimension = "CFilletDimension";
	    const string VerticalDimension = "CVDimension";
	    const string YDimension = "CYDimension";
	    const string HorizontalDimension = "CHDimension";
	    const string XDimension = "CXDimension";
	    const string LengthDimension = "CLengthDimension";
	    const string PathDimension = "CPathDimension";
	    const string EllipseDimension = "CREllipseDimension";
        const string TemplatePattern = "CTemplatePattern";
        /// <summary>
        /// The first Int32 of the stream must equal this value, or parsing stops before anything
        /// else is read.
        /// </summary>
        const int MagicNumber = 1415926535;

        /// <summary>
        /// Header version. A value above zero means an extra Int32 follows each pattern header and
        /// the pre-list-version-3 font header uses 64-bit integers.
        /// </summary>
        private short _version;

        /// <summary>
        /// FromEndMask and PercentMask test the notch flags word. NotchStyleMask and
        /// GradeNotchByInc test the separate notch type word, so their overlapping bits never meet.
        /// </summary>
        const uint FromEndMask = 0x0001;
        const uint PercentMask = 0x0010;
        const uint NotchStyleMask = 0x000F;
        const uint GradeNotchByInc = 0x0030;

        /// <summary>
        /// Bit meanings of the last seam flags byte of an entity header; only SeamCut2 is tested
        /// here, to pick the seam's layer.
        /// </summary>
        [Flags]
        public enum SeamFlags
        {
            None = 0,
            SeamInvalid = 0x01,
            SeamClose = 0x02,
            SeamConnects = 0x04,
            SeamMet = 0x08,
            SeamCurve = 0x10,
            SeamCut2 = 0x20
        }

        /// <summary>
        /// Tells LoadControls which list of the ControlCollection a decoded control belongs to.
        /// </summary>
        enum LoadedControlType
        {
            TwoPointControl,
            Adjuster,
            Enhancer,
        }

        /// <summary>
        /// The single reader for all parsing. The order of calls on it must match the stream layout
        /// exactly.
        /// </summary>
        MfcArchive Archive { get; }
	    /// <summary>
	    /// Set by every LoadEntities call, including the nested calls for font entities. Any later
	    /// read that depends on it uses the most recently read list version, not necessarily the
	    /// version of the list being processed.
	    /// </summary>
	    private int ListVersion { get; set; }

        #region Construction

        public TplImporter(System.IO.Stream s)
        {
            Archive = new MfcArchive(s);
        }

        #endregion



        #region Loading 

        /// <summary>
        /// Builds the whole Template: header, patterns, then variables. The file name is passed
        /// through to the Template; nothing is read from it here.
        /// </summary>
        public Template ProcessTplFile(string fileName)
        {

			// Validate the Magic Number.
			if (Archive.ReadInt32() != MagicNumber)	     
                throw new TplParseException("The file has the wrong signature and is not a valid Quaneren TPL file.");
		
			// Must be stored before any pattern is read, since LoadTemplatePattern and the font
			// decoding branch on it.
			_version = Archive.ReadInt16();
            
            // Read as a signed Int16. A zero or negative count makes the loop below add no
            // patterns.
            short patternCount = Archive.ReadInt16();
            List<TemplatePattern> patterns = new List<TemplatePattern>();
            while (patternCount-- > 0)
                patterns.Add(LoadTemplatePattern());

            // Load all variables from the tpl file.
            var variables = LoadVariables();
            // Sorting happens before the split, so both the remaining variables and the basic ones
            // are taken from the sorted order.
            variables.SortByName();

            // Basic variables are collected here and leave the main collection. The loop below
            // runs backwards so that RemoveAt never shifts an index it has yet to visit. For
            // example, with sorted [A, B, C] where A and C are basic, C is moved first, then A,
            // leaving [B].
            VariableCollection basicVariables = new VariableCollection();
            
            // Remove all basic variables from the Template's variables and move them to the basic variables collection.
            for (int idx = variables.Count - 1; idx >= 0; idx--)
            {
                var variable = variables[idx];
                if (variable.IsBasic())
                {
                    // Remove basic variable from collection.
                    variables.RemoveAt(idx);
                    basicVariables.Add(variable);
                }
            }

            // The control list is always empty here, and the interior-points setting comes from
            // the default settings, not from the stream.
            return new Template(patterns, new List<Guid>(), variables, basicVariables, fileName, TemplateSettings.GetDefaultSettings().ExposeInteriorPoints);
        }

    	/// <summary>
    	/// Reads one pattern in stream order: class name, entity list, name, reference point,
    	/// skipped fields, template points, controls and a trailing polyline. The entity list must
    	/// come first because it sets ListVersion and fills the cached load list that the template
    	/// points resolve against.
    	/// </summary>
    	private TemplatePattern LoadTemplatePattern()
		{
			var className = Archive.ReadObjectType();

			if (!className.Equals(TemplatePattern))
				throw new TplParseException($"Class {className} not recognized.");

			EntityCollection entities = LoadEntities();

		    var name = Archive.ReadCString();

            var point2d = Archive.ReadPoint2D();

		    // One header byte is not used. It must still be read to keep the stream aligned.
		    Archive.ReadByte();
		
		    if (_version > 0)
		        Archive.ReadInt32();
		
		    // This dictionary keeps a null entry for every point that could not be mapped. Control
		    // records refer to points by their position in the stream, so the positions must stay
		    // intact.
		    TemplatePointDictionary templatePoints = LoadTemplatePoints(entities);
			// The pattern only receives the points that resolved, with their keys unchanged.
			TemplatePointDictionary templatePointDictionary = new TemplatePointDictionary(templatePoints.Where(p => p.Value != null).ToDictionary(p => p.Key, p => p.Value));

			var pattern = new TemplatePattern(entities, templatePointDictionary, name, point2d);

            // The pattern's own point instances are copied back over the matching keys, while the
            // null placeholders stay in place. LoadControl can therefore index by stream position
            // and still see the pattern's objects, including their ConnectedPoints.
            foreach (var keyValuePair in pattern.TemplatePoints)
            {
                if (templatePoints.ContainsKey(keyValuePair.Key))
                    templatePoints[keyValuePair.Key] = keyValuePair.Value;
            }

            // Load all controls.
            var controlLoadResults = LoadControls(templatePoints);
            // Set the patterns controls.
            pattern = pattern.With(new ControlCollection(controlLoadResults.TwoPointControls, controlLoadResults.Adjusters, new List<Templates.Engine.Controls.Expanders.Expander>(), controlLoadResults.Enhancers, new List<Templates.Engine.Controls.Modifiers.Modifier>()));

		    // The trailing polyline is read and discarded. Its width follows ListVersion, the same
		    // rule that EPoly uses.
		    if (ListVersion < 2)
                Archive.ReadPoly32();
            else
                Archive.ReadPoly64();

		    return pattern;
		}

		/// <summary>
		/// Reads a counted list of variables; a count of zero yields an empty collection.
		/// </summary>
		private VariableCollection LoadVariables()
		{
            VariableCollection variables = new VariableCollection();
			
            int variableCount = Archive.ReadCount();
			
			for (int i = 0; i < variableCount; i++)
                variables.Add(LoadVariable());
			
			return variables;
		}

        /// <summary>
        /// The stream holds only a name and an expression string. The remaining Variable arguments
        /// are fixed, so every imported variable is a length in inches.
        /// </summary>
        private Variable LoadVariable()
		{
		    var name = Archive.ReadCString();
		    var expr = Archive.ReadCString();
		
		    return new Variable(name, expr, false, Engine.Variables.ValueType.Length, LengthUnits.Inches);
		}
        
        /// <summary>
        /// Returns one dictionary entry per stored point, in stream order. Unresolvable points
        /// become a null value under a fresh Guid, so later points keep their stream positions for
        /// LoadControl.
        /// </summary>
        private TemplatePointDictionary LoadTemplatePoints(EntityCollection entities)
		{ 
			int ct = Archive.ReadCount();
			
			TemplatePointDictionary templatePoints = new TemplatePointDictionary();
			
			for (var i = 0; i < ct; i++)
			{ 

				var templatePoint = LoadTemplatePoint(entities);					
									
				if (templatePoint != null) 
					templatePoints.Add(templatePoint);
				else 
					templatePoints.Add(Guid.NewGuid(), null);
			}

			return templatePoints;  
		}

        /// <summary>
        /// Reads a point's position, a key and its entity maps. Each map is a UInt16 index into the
        /// archive's cached load list plus an Int32 point type. The cached entry's Value is the
        /// entity's position in the current entity list, as rewritten by LoadEntities.
        /// </summary>
        private TemplatePoint LoadTemplatePoint(EntityCollection entities)
		{
			var point = Archive.ReadPoint2D();
		
			var key = Archive.ReadInt32();		
			// A key of 4 carries one extra double, which is read and ignored.
			if (key == 4)
			{ 
				// if its control group leader
				Archive.ReadDouble();			// member offset
			}		

			var numEntityMaps = Archive.ReadCount();
			EntityMapCollection entityMaps = new EntityMapCollection(numEntityMaps);
			
			for (var j = 0; j < numEntityMaps; j++)
			{
					var entitytIndex = Archive.ReadUInt16();
					var t = Archive.CachedLoadList[entitytIndex];

				    // A Value of -1 means the point cannot be mapped. The rest of this point's
				    // record is consumed before returning null: the current map's Int32, then an
				    // index and type pair for each remaining map. For example, with three maps and
				    // -1 at the first one, the reader consumes one Int32 and then two more pairs,
				    // ending where the next point begins.
				    if (t.Value == -1)
					{
						Archive.ReadInt32();
						j += 1;
						for (; j < numEntityMaps; j++)
						{
							Archive.ReadUInt16();
							Archive.ReadInt32();
						}
                        //Important—make sure we return null for Decoder ring files so that we have a new style for "unknown" points.
						return null;
					}

					var entity = entities[t.Value];

					var pointType = Archive.ReadInt32();
					
                    // The map is stored against the entity's PersistentId, not its list position,
                    // so the link survives any later reordering of the entities.
                    entityMaps.Add(new PointEntityMap(entity.PersistentId, GetRelationshipFromPointType(pointType)));
			}

			return new TemplatePoint(point, null, null, null, entityMaps, null, false);
		}

        /// <summary>
        /// Type 0 maps to the start point and 1 to the end point. Every other code, listed or not,
        /// maps to the insertion point.
        /// </summary>
        private static EntityPointRelationship GetRelationshipFromPointType(int type)
        {
            switch (type)
            {
                case 0:
                    return EntityPointRelationship.StartPoint;

                case 1:
                    return EntityPointRelationship.EndPoint;

                case 2:
                case 3:
                case 4:
                case 5:
                    return EntityPointRelationship.InsertionPoint;

                default:
                    return EntityPointRelationship.InsertionPoint;
            }
        }

        #region Controls

        /// <summary>
        /// Reads a counted list of controls and sorts each non-null one into the list named by its
        /// reported type. A control that LoadControl skips still has its record consumed, so the
        /// loop stays aligned.
        /// </summary>
        private ControlLoadResult LoadControls(TemplatePointDictionary points)
		{
			var numControls = Archive.ReadCount();
			
			ControlLoadResult loadResult = new ControlLoadResult();

			for (var j = 0; j < numControls; j++)
			{
				LoadedControlType type;

				Control control = LoadControl(points, out type);
				if (control != null)
				{
					switch (type)
					{
					case LoadedControlType.TwoPointControl:
						loadResult.TwoPointControls.Add(control as TwoPointControl);
						break;

					case LoadedControlType.Adjuster:
						loadResult.Adjusters.Add(control as Adjuster);
						break;

					case LoadedControlType.Enhancer:
						loadResult.Enhancers.Add(control as Enhancer);
						break;

					default:
						throw new TplParseException($"Unknown Loaded Control Type {type}.");
					}
				}
			}

            return loadResult;
		}
		
        /// <summary>
        /// Decodes one control record and returns null when it cannot be built. The output type
        /// defaults to TwoPointControl, so extenders, directional constraints and angle constraints
        /// all land in the two-point list.
        /// </summary>
        private Control LoadControl(TemplatePointDictionary points, out LoadedControlType controlType)
        {
            controlType = LoadedControlType.TwoPointControl;

            // The list order matches stream order, which is what the point indices in the control
            // record refer to.
            var templatePoints = points.Values.ToList();

            var controlClass = Archive.ReadObjectType();

            // The second point's index comes before the first in the stream.
            int point2Index = Archive.ReadInt32();
            int point1Index = Archive.ReadInt32();
            
            Archive.ReadInt32();
            Archive.ReadInt32();

            var distance = Archive.ReadDouble();
            
            var expression = Archive.ReadCString();

            // These classes use only the first point; their second index is read but never
            // dereferenced.
            bool isSinglePointControl = (controlClass == AngleDimension ||
                                        controlClass == RadiusDimension ||
                                        controlClass == FilletDimension);

            var point1 = templatePoints[point1Index];

		    // A required point that failed to resolve drops the control. An ellipse record carries
		    // one trailing Int32, which has to be consumed even when the control is dropped.
		    if (point1 == null || (!isSinglePointControl && templatePoints[point2Index] == null))
		    {
			    if (controlClass == EllipseDimension)
				    Archive.ReadInt32();
				
                return null;
		    }

            var guid1 = point1.Id;
            var guid2 = isSinglePointControl ? Guid.Empty : templatePoints[point2Index].Id;
		
            ControlDirection direction;
            switch (controlClass)
            {
            case null:
                throw new TplParseException("Control type cannot be null.");

		    case VerticalDimension:
		    case YDimension:
		    {
                // If the control has no expression and the two points are within 0.0005
                // vertically, or the direction cannot be decided, a DirectionalConstraint is built
                // instead of an Extender. For example, points at Y 1.0 and 1.0003 with an empty
                // expression give a deltaY of 0.0003, so a constraint is returned.
                var deltaY = Math.Abs(templatePoints[point1Index].Y - templatePoints[point2Index].Y);
                direction = EngineUtilities.GetControlDirection(templatePoints[point1Index], templatePoints[point2Index], ControlPositionerType.Vertical);

                if (direction == ControlDirection.Undetermined ||
                    (string.IsNullOrEmpty(expression) && deltaY < 0.0005))
                {
                    return new DirectionalConstraint(guid1, guid2, ControlPositionerType.Vertical, expression, 0, distance);
                }

                return new Extender(guid1, guid2, ControlPositionerType.Vertical, direction, expression, deltaY, distance, true);
		    }
            case XDimension:
            case HorizontalDimension:			
            {
                // Mirrors the vertical case, using the X distance and horizontal direction.
                var deltaX = Math.Abs(templatePoints[point2Index].X - templatePoints[point1Index].X);
                direction = EngineUtilities.GetControlDirection(templatePoints[point1Index], templatePoints[point2Index], ControlPositionerType.Horizontal);
				
                if (direction == ControlDirection.Undetermined ||
                    (string.IsNullOrEmpty(expression) && deltaX < 0.0005))
                {
                    return new DirectionalConstraint(guid1, guid2, ControlPositionerType.Horizontal, expression, 0, distance);
                }

                return new Extender(guid1, guid2, ControlPositionerType.Horizontal, direction, expression, deltaX, distance, true);
		    }	
            case LengthDimension:
            case PathDimension:
			    // Length and path records both become a distance extender with no set direction
			    // and a stored delta of zero.
			    return new Extender(guid1, guid2, ControlPositionerType.Distance, ControlDirection.Undetermined, expression, 0, distance, true);

            case RadiusDimension:
                // The adjuster is attached to the entity found at point1's insertion-point map. If
                // no such entity exists, the control is dropped.
                var guid = points[guid1].EntityMaps.GetEntityFromInsertionPoint();
                controlType = LoadedControlType.Adjuster;
                if (guid == Guid.Empty)
                    return null;
                return new RadiusAdjuster(guid, AdjusterPlacement.Primary, expression, 0);

	        case AngleDimension:
	            // The angle is measured at point1 between exactly two connected points. Any other
	            // count drops the control.
	            if (point1.ConnectedPoints.Count != 2)
	                return null;
	            return new AngleConstraint(guid1, point1.ConnectedPoints.First(), point1.ConnectedPoints.Last(), expression, 0, distance);

	        case FilletDimension:
	            controlType = LoadedControlType.Enhancer;

	            if (point1.ConnectedPoints.Count != 2)
	                return null;

                // Each fillet side is the entity that point1 shares with one of its connected
                // points. guid3 is the entity point1 shares with its first neighbour, and guid4
                // the one it shares with its last.
                var guid3 = point1.EntityMaps.First(m => points[point1.ConnectedPoints.First()].EntityMaps.Exists(map => map.EntityId == m.EntityId)).EntityId;
                var guid4 = point1.EntityMaps.First(m => points[point1.ConnectedPoints.Last()].EntityMaps.Exists(map => map.EntityId == m.EntityId)).EntityId;
                    
	            return new ArcFilletEnhancer(guid3, guid4, guid1, expression, 0);

	        case EllipseDimension:
	            // Ellipse dimensions are not imported. Only their extra Int32 is consumed.
	            Archive.ReadInt32();
                return null;
            
            default:
                throw new TplParseException($"Class \"{controlClass}\" not recognized.");
            }
            
        }

        #endregion

        #region Entities

        /// <summary>
        /// Reads a list version and a counted entity list. Entities that fail with a
        /// TplParseException are left out; every other decoded result is added, including the null
        /// that some types return.
        /// </summary>
        EntityCollection LoadEntities()
        {
            // This overwrites the shared ListVersion, including when the method is called
            // recursively for font sub-entities.
            ListVersion = Archive.ReadUInt16();
            var entityCount = Archive.ReadCount();

            EntityCollection entities = new EntityCollection();

            for (int i = 0; i < entityCount; i++)
            {
                try
                {
                    string entityType;
                    entities.Add(LoadEntity(out entityType));

                    // Replaces the last cached-load entry with the entity's type name paired with
                    // its index in this list, which LoadTemplatePoint later resolves. A skipped
                    // entity never reaches this step, so its cached entry is not rewritten.
                    Archive.CachedLoadList.RemoveAt(Archive.CachedLoadList.Count - 1);
                    Archive.CachedLoadList.Add(new KeyValuePair<string, int>(entityType, entities.Count - 1));
                }
                catch (TplParseException)
                {
                    // Certain TPL files of old Engine format are loading with entities of unsupported types
                    //      (i.e. CVisCtrl,...)
                    // Currently, we just skip those entities and try to load the rest of them.
                    continue;
                }
            }

            return entities;
        }

        /// <summary>
        /// Reads a common header, the entity's dynamic entities and its optional seam length, then
        /// the type-specific body. Header fields that are not used are still read so the body
        /// starts at the right place.
        /// </summary>
        Entity LoadEntity(out string entityType)
        {
            entityType = Archive.ReadObjectType();

            Entity entity = null;

            int style = Archive.ReadByte();
            Archive.ReadUInt32();     
            bool visInTemplate = Archive.ReadInt32() != 0;
            bool visInPart = Archive.ReadInt32() != 0;
            Archive.ReadInt32();
            Archive.ReadInt32();

            int seam1Type = Archive.ReadByte();
            int seam2Type = Archive.ReadByte();
            // Only the SeamCut2 bit of this byte is tested, and only when the entity was saved
            // from V11.
            int lastSeamFlags = Archive.ReadByte();	
            Archive.ReadByte();
            
            var type = Archive.ReadUInt32();			
            Archive.ReadInt32();
            
            bool savedFromV11 = Archive.ReadInt32() != 0;
            var numDynamics = Archive.ReadUInt16();
                      		
            // LoadDynamicEntities is an iterator, so nothing is read until it is enumerated.
            // ToList forces those reads to happen now, before the seam length and geometry.
            // Enumerating it later would read them out of order.
            ReadOnlyCollection<DynamicEntity> dynamics = new ReadOnlyCollection<DynamicEntity>(LoadDynamicEntities().ToList());            
            var saveLength = savedFromV11 ? Archive.ReadPsxmlDouble() : 0;
            var seam = new Quaneren.Core.Entities.Seam(Project.DefaultReferenceLayer, 0, Quaneren.Core.Entities.SeamStyle.Extend, Quaneren.Core.Entities.SeamStyle.Extend);
            // An invalid seam code or plot type is raised only after the geometry is read, so the
            // stream stays aligned for the next entity.
            TplParseException deferredError = null;
            Layer plotType = Project.DefaultPlotLayer;
            try
            {
                // Without this flag the default seam is kept: reference layer, zero length, Extend
                // at both ends. With it, flags of 0x22 give 0x22 & 0x20 = 0x20, so the Cut2 layer
                // is chosen; a value such as 0x02 gives the Cut layer.
                if (savedFromV11)
                {
                    // Create the entities seam.
                    seam = new Quaneren.Core.Entities.Seam((lastSeamFlags & ((int) SeamFlags.SeamCut2)) == ((int) SeamFlags.SeamCut2) ? Project.DefaultCut2Layer : Project.DefaultCutLayer, saveLength,
                        GetSeamStyle(seam1Type),
                        GetSeamStyle(seam2Type));
                }
                // If GetSeamStyle throws first, this line is skipped and plotType stays the
                // default plot layer until the deferred error is raised.
                plotType = GetPlotType(type);
            }
            catch (TplParseException e)
            {
                deferredError = e;
            }
            switch (entityType)
			{
                case null:
                    throw new TplParseException("Entity cannot be null");

                #region EArc
                case "EArc":
                    double arcCenterX = Archive.ReadPsxmlDouble();
                    double arcCenterY = Archive.ReadPsxmlDouble();
                    double arcRadius = Archive.ReadPsxmlDouble();
                    double arcStartAngleX = Archive.ReadPsxmlDouble();
                    double arcStartAngleY = Archive.ReadPsxmlDouble();
                    double arcSweepRadians = Archive.ReadPsxmlDouble();

                    Archive.ReadPsxmlDouble(); // Short Cuts
                    Archive.ReadPsxmlDouble(); // Link Indicator

                    // A sweep within 0.0001 of a full turn, in either direction, becomes a circle
                    // whose direction comes from the sweep's sign. Any other sweep becomes an arc
                    // starting at the angle of the stored start vector.
                    if (Math.Abs(Math.Abs(arcSweepRadians) - Math.PI * 2) < 0.0001) // full circle
                    {
                        var center = new Point2d(arcCenterX, arcCenterY);
                        var radius = arcRadius;
                        var direction = arcSweepRadians < 0 ? CircularDirection.Clockwise : CircularDirection.Counterclockwise;

                        entity = new CircleEntity(plotType, Project.DefaultSecondaryLayers, new Circle2d(center, radius, direction), seam, dynamics);
                    }
                    else // arc
                    {
                        // The start vector is turned into an angle with the same orientation as
                        // the sweep. VectorToAngle gives a non-positive angle for a clockwise
                        // sweep and a non-negative one otherwise.
                        Arc2d arc = new Arc2d(new Point2d(arcCenterX, arcCenterY), arcRadius, VectorToAngle(arcStartAngleX, arcStartAngleY, arcSweepRadians < 0), arcSweepRadians, false);
                        entity = new ArcEntity(plotType, Project.DefaultSecondaryLayers, arc, seam, dynamics);
                    }
                    break;
                #endregion
                #region EBezier
                case "EBezier":
                    var bezierNodeCount = Archive.ReadUInt16();
                    var bezierPoints = new List<Point2d>();
                    
                    // Reconstruct Archved Bezier Structure into array of points.
                    if (bezierNodeCount == 2)
                    {
                        var point1X = Archive.ReadPsxmlDouble();
                        var point1Y = Archive.ReadPsxmlDouble();

                        Archive.ReadUInt16();

                        Archive.ReadPsxmlDouble(); // 16
                        Archive.ReadPsxmlDouble(); // 24

                        // The second control point is stored as an offset from the first node's
                        // position and is made absolute here.
                        var point2X = point1X + Archive.ReadPsxmlDouble(); // 32
                        var point2Y = point1Y + Archive.ReadPsxmlDouble(); // 40
                        var point3X = Archive.ReadPsxmlDouble(); // 48
                        var point3Y = Archive.ReadPsxmlDouble(); // 56

                        Archive.ReadUInt16(); // 58

                        // The end node's control point is likewise an offset from the end node.
                        var point4X = point3X + Archive.ReadPsxmlDouble(); // 66
                        var point4Y = point3Y + Archive.ReadPsxmlDouble(); // 74

                        Archive.ReadPsxmlDouble(); // 82
                        Archive.ReadPsxmlDouble(); // 90

                        // Array order is start, start control, end control, end. The end node's
                        // offset point is therefore added before the end node itself.
                        bezierPoints.Add(new Point2d(point1X, point1Y));
                        bezierPoints.Add(new Point2d(point2X, point2Y));
                        bezierPoints.Add(new Point2d(point4X, point4Y));
                        bezierPoints.Add(new Point2d(point3X, point3Y));
                    }
                    else
                    {
                        // Each node stores an anchor and two offsets: p2 on the incoming side and
                        // p3 on the outgoing side. The first node contributes anchor and p3,
                        // middle nodes p2, anchor and p3, and the last node p2 and anchor. This
                        // gives 3n − 2 points; for example, three nodes give seven points forming
                        // two cubic segments that share the middle anchor.
                        if (bezierNodeCount > 2)
                        {
                            for (var t = 0; t < bezierNodeCount; t++)
                            {
                                var point1x = Archive.ReadPsxmlDouble();
                                var point1y = Archive.ReadPsxmlDouble();

                                Archive.ReadUInt16();

                                var p2x = point1x + Archive.ReadPsxmlDouble();
                                var p2y = point1y + Archive.ReadPsxmlDouble();

                                var p3x = point1x + Archive.ReadPsxmlDouble();
                                var p3y = point1y + Archive.ReadPsxmlDouble();

                                if (t == 0)
                                {
                                    bezierPoints.Add(new Point2d(point1x, point1y));
                                    bezierPoints.Add(new Point2d(p3x, p3y));
                                }
                                else if (t < bezierNodeCount - 1)
                                {
                                    bezierPoints.Add(new Point2d(p2x, p2y));
                                    bezierPoints.Add(new Point2d(point1x, point1y));
                                    bezierPoints.Add(new Point2d(p3x, p3y));
                                }
                                else
                                {
                                    bezierPoints.Add(new Point2d(p2x, p2y));
                                    bezierPoints.Add(new Point2d(point1x, point1y));
                                }
                            }
                        }
                    }

                    // One trailing UInt16 follows the nodes in every case.
                    Archive.ReadUInt16();

                    // Exactly two nodes make a single Bezier. Any other count builds a group, and
                    // a count of 0 or 1 reads no node data and leaves the group's point list
                    // empty.
                    if (bezierNodeCount == 2)
                    {
                        var bezier = new Bezier2d(bezierPoints.ToArray());
                        entity = new BezierEntity(plotType, Project.DefaultSecondaryLayers, bezier, seam, dynamics);
                    }
                    else
                    {
                        var bezierGroup = new BezierGroup2d(bezierPoints);
                        entity = new BezierGroupEntity(plotType, Project.DefaultSecondaryLayers, bezierGroup, seam, dynamics);
                    }

                    break;
                #endregion
                // Empty, placeholder entity - skipping
                #region EDart
                case "EDart":
                    // No entity is built for a dart. Its polyline, a byte, six doubles and, for
                    // list versions above 1, a byte and a double are consumed so the stream stays
                    // aligned.
                    if (ListVersion < 2)
                        Archive.ReadPoly32();
                    else
                        Archive.ReadPoly64();

                    Archive.ReadByte();
                    Archive.ReadPsxmlDouble();	// 32 -> 24, 8
                    Archive.ReadPsxmlDouble();	// 36 -> 32, 8
                    Archive.ReadPsxmlDouble();	// 40 -> 40, 8
                    Archive.ReadPsxmlDouble();	// 48 -> 48
                    Archive.ReadPsxmlDouble();	// 56 -> 56
                    Archive.ReadPsxmlDouble();
                    if (ListVersion > 1)
                    {
                        Archive.ReadByte();
                        Archive.ReadPsxmlDouble();
                    }
                    //Version >= 4 Default		nothing to read
                    break;
                #endregion
                #region EEllipse
                case "EEllipse":
                    double ellipseCenterX = Archive.ReadPsxmlDouble();
                    double ellipseCenterY = Archive.ReadPsxmlDouble();
                    double ellipseRadiusX = Archive.ReadPsxmlDouble();
                    double ellipseRadiusY = Archive.ReadPsxmlDouble();
                    double ellipseAngle = Archive.ReadPsxmlDouble();
                    Archive.ReadInt32();

                    // The stream holds no direction for ellipses, so counterclockwise is always
                    // used.
                    var ellipse = new Ellipse2d(new Point2d(ellipseCenterX, ellipseCenterY), ellipseRadiusX, ellipseRadiusY, ellipseAngle, CircularDirection.Counterclockwise);
                    entity = new EllipseEntity(plotType, Project.DefaultSecondaryLayers, ellipse, seam, dynamics);
                    break;
                #endregion
                #region EFont
                case "EFont":
                    // The nested entity list is read recursively, which resets ListVersion. All
                    // the version checks below therefore use the nested list's version.
                    var fontSubEntities = LoadEntities();

                    #region Get Font Center Point
                    double minX = double.MaxValue;
                    double maxX = double.MinValue;
                    double minY = double.MaxValue;
                    double maxY = double.MinValue;
                    foreach (
                        var bounds in fontSubEntities.Select(ent => ent.GetBounds()))
                    {
                        if (bounds.Min.X < minX)
                            minX = bounds.Min.X;
                        if (bounds.Min.Y < minY)
                            minY = bounds.Min.Y;
                        if (bounds.Max.X > maxX)
                            maxX = bounds.Max.X;
                        if (bounds.Max.Y > maxY)
                            maxY = bounds.Max.Y;
                    }

                    // The font is placed at the middle of the box that covers all nested entities.
                    // A NaN in either coordinate falls back to the origin.
                    Point2d fontCenter = new Point2d(minX + ((maxX - minX) / 2), minY + ((maxY - minY) / 2));
                    if (double.IsNaN(fontCenter.X) || double.IsNaN(fontCenter.Y))
                        fontCenter = Point2d.Zero;
                    #endregion

                    // This second nested list is read only to keep the stream aligned; it is
                    // discarded.
                    if (ListVersion > 5 && style > 4)
                    {
                        var subEntities = LoadEntities();
                    }
                    long fontWeight = 0;
                    var italic = false;
                    // Older lists carry five integers before the italic byte, 64-bit when the
                    // header version is above zero, otherwise 32-bit. Only the fifth integer, the
                    // weight, is kept.
                    if (ListVersion < 3)
                    { 		
                        if (_version > 0)
                        {
                            //32bit to 64bit (tpl11)
                            Archive.ReadInt64();
                            Archive.ReadInt64();
                            Archive.ReadInt64();
                            Archive.ReadInt64();
                            fontWeight = Archive.ReadInt64();
                        }
                        else
                        {
                            Archive.ReadInt32();
                            Archive.ReadInt32();
                            Archive.ReadInt32();
                            Archive.ReadInt32();
                            fontWeight = Archive.ReadInt32();
                        }
                        italic = Archive.ReadByte() != 0;
                        Archive.ReadByte();
                        Archive.ReadByte();
                        Archive.ReadByte();
                        Archive.ReadByte();
                        Archive.ReadByte();
                        Archive.ReadByte();
                        Archive.ReadByte();
                    }
                    //Version >= 1.2 font includes italic
                    string fontName = Archive.ReadCString();
                    // Newer lists store weight and italic after the font name, and these override
                    // any values read earlier.
                    if (ListVersion > 5)
                    {
                        //windows beta build
                        fontWeight = Archive.ReadUInt32();
                        italic = Archive.ReadByte() != 0;
                    }
                    //Version >= 2.2 font included weigh
                    Archive.ReadUInt32();
                    //Version >= 3.5 font weight was unsigned
                    string eString = Archive.ReadCString();
                    Archive.ReadUInt32();//font fixed pitch
                                         //Version >= 3.7 read the above, prior read 111 here
                    var fontHeight = Archive.ReadPsxmlDouble();//font height
                    var fontAngle = Archive.ReadPsxmlDouble();//rot
                    var fontScaleY = Archive.ReadPsxmlDouble();//scaley
                    Archive.ReadPsxmlDouble();				    //spacing
                    Archive.ReadPsxmlDouble();				    //paragraphspacing
                                                        

                    // A weight of 700 or more gives bold, so 400 stays regular. Italic is added on
                    // top of either.
                    var fontStyle = fontWeight >= 700 ? FontStyle.Bold : FontStyle.Regular;
                    
                    if(italic)
                        fontStyle |= FontStyle.Italic;

					// The font size in points is the Y scale multiplied by the points-per-inch
					// constant.
					entity = new FontEntity(plotType, Project.DefaultSecondaryLayers, fontCenter, fontAngle, eString, new Font(fontName, (float) (fontScaleY*Quaneren.Core.Constants.POINTS_PER_INCH), fontStyle), new Point2d(1, 1), true, null);
                    break;
                #endregion
                #region EInsert/EPlotGroup
                // No data follows the header for these types, so the entity stays null.
                case "EInsert"://top level entity for snapshot
                case "EPlotGroup"://child object that has plot entities
                    break;
                #endregion
                #region ELine
                case "ELine":
                    double startX = Archive.ReadPsxmlDouble();
                    double startY = Archive.ReadPsxmlDouble();
                    double endX = Archive.ReadPsxmlDouble();
                    double endY = Archive.ReadPsxmlDouble();
                    var startPt = new Point2d(startX, startY);
                    var endPt = new Point2d(endX, endY);

                    // The throw comes after all four coordinates are read, so LoadEntities can
                    // skip the line with the stream still aligned.
                    if(startPt.IsWithinCircle(endPt,0.01))
                        throw new TplParseException("Line entity points cannot be the same.");

                    var line = new Quaneren.Core.Geometry.Line2d(startPt, endPt);
                    entity = new LineEntity(plotType, Project.DefaultSecondaryLayers, line, seam, dynamics);
                    break;
                #endregion
                #region EPoint/CHandle/CPHandle
                case "EPoint":	// point type
                case "CHandle":	// control handle
                case "CPHandle":
                    double x = Archive.ReadPsxmlDouble();
                    double y = Archive.ReadPsxmlDouble();
                    double ang = Archive.ReadPsxmlDouble();
                    double deflection = Archive.ReadPsxmlDouble();
                    char pointCharacter = Archive.ReadChar();
                    char underline = Archive.ReadChar();

                    // Handles carry two extra UInt32 fields, which are skipped.
                    if (entityType == "CHandle" || entityType == "CPHandle")
                    {
                        Archive.ReadUInt32();	// Group Number
                        Archive.ReadUInt32();	// Tube ID
                    }

                    // The layer comes from GetPointPlotType, where codes 1 and 3 map to the drill
                    // layer. This call is outside the deferred try, so an invalid code throws
                    // here, after the point's data has been read.
                    entity = new PointEntity(GetPointPlotType(type), Project.DefaultSecondaryLayers, new Point2d(x, y), ang, new NonnegativeDouble(deflection), GetPointEntityString(pointCharacter, underline));
                        break;
                #endregion
                #region EPoly
                case "EPoly":
                    Poly2d poly;
                    if (ListVersion >= 2)
                        poly = Archive.ReadPoly64();
                    else
                        poly = Archive.ReadPoly32();
                       
                   // If the entity was saved from V11 and the polyline has at least four points,
                   // it becomes a spline; otherwise a polyline needs at least two points. A null
                   // or single-point polyline leaves the entity null.
                   if (poly != null)
					{
						// Check for spline
						if (savedFromV11 && poly.Count >= 4)
							entity = new SplineEntity(plotType, Project.DefaultSecondaryLayers, poly, visInTemplate, seam, dynamics);
						else if (poly.Count > 1)
							entity = new PolyEntity(plotType, Project.DefaultSecondaryLayers, poly, seam, dynamics);
					}
                    
                    // Style 1 polylines carry two extra UInt16 fields after the points.
                    if (style == 1)
                    {
                        Archive.ReadUInt16();
                        Archive.ReadUInt16();
                    }
                    break;
                #endregion
                #region ERect
                case "ERect": 	// rectangle type
                double rx1 = Archive.ReadPsxmlDouble();
                double ry1 = Archive.ReadPsxmlDouble();
                double rx2 = Archive.ReadPsxmlDouble();
                double ry2 = Archive.ReadPsxmlDouble();

                Archive.ReadPsxmlDouble();	// rotation
                Archive.ReadInt32();	// reversed

                // The two stored corners become a closed five-point outline, starting and ending
                // at (rx1, ry2). The stored rotation and reversed flag are read but not applied.
                Poly2d poly2 = new Poly2d
                {
                    new Point2d(rx1, ry2),
                    new Point2d(rx2, ry2),
                    new Point2d(rx2, ry1),
                    new Point2d(rx1, ry1),
                    new Point2d(rx1, ry2)
                };

                entity = new PolyEntity(plotType, Project.DefaultSecondaryLayers, poly2, seam, dynamics);
                break;
                #endregion
                #region EText
                case "EText":
                    var tText = Archive.ReadCString();
                    var t2X = Archive.ReadPsxmlDouble();
                    var t2Y = Archive.ReadPsxmlDouble();
                    var t2Ang = Archive.ReadPsxmlDouble();
                    Archive.ReadPsxmlDouble();
                    var t2Height = Archive.ReadPsxmlDouble();
                    Archive.ReadPsxmlDouble();	//width
                    Archive.ReadPsxmlDouble();  //spacing
                    var t2ScaleY = Archive.ReadPsxmlDouble();
                    Archive.ReadPsxmlDouble();   //paragraphspacing
                    Archive.ReadPsxmlDouble();   //unknown2

                    // The entity is first built at the origin with no rotation, so that
                    // GetBounds().Min gives the corner's offset from the center. For example, if
                    // Min is (−1, −0.2) and the angle is 0, a baseline point of (5, 5) gives a
                    // center of (6, 5.2).
                    var textEntity = new TextEntity(plotType, Project.DefaultSecondaryLayers, Point2d.Zero, 0, tText, t2Height);
                    // The file stores the baseline point, and the entity is re-anchored at its
                    // center, which lies from the start of the base line as the centre of the
                    // unturned text lies from its lower left corner.
                    entity = textEntity.With(center: new Point2d(t2X, t2Y) - textEntity.GetBounds().Min.Rotate(t2Ang), rotation: t2Ang);
                    break;
                #endregion

                default:
					throw new TplParseException($"Unknown entity type: '{entityType}'.");
            }

            // Raised only now, with the whole entity consumed, so LoadEntities can skip the entity
            // and read the next one.
            if (deferredError != null)
                throw deferredError;

            return entity;			
        }

        /// <summary>
        /// Lazily reads a counted list of dynamic records and yields only notches. GRInfo,
        /// GRInfoEnd and EButtons records are read and dropped. An unknown type throws, and because
        /// LoadEntity enumerates this eagerly, the throw makes LoadEntities skip the whole entity.
        /// </summary>
        IEnumerable<DynamicEntity> LoadDynamicEntities()
		{
			var count = Archive.ReadUInt16();
			
			for (int i = 0; i < count; i++)
			{
				Archive.ReadInt32();
                var str = Archive.ReadCString();
                // The first word of the string is the record type. close is 0 when the string is a
                // single word; otherwise it holds the code of the string's last character, which
                // selects the long notch layout.
                var type = str.Split(' ');
                var dynamicType = type[0];
				var close = type.Length == 1 ? 0 : str[str.Length - 1];
				switch (dynamicType)
				{
					case "GRInfo":
					{
                        var pointCount = Archive.ReadUInt16();
						var points = new Point2d[pointCount];
                        
                        for (var j = 0; j < pointCount; j++)
						{
							var x = Archive.ReadPsxmlDouble();
							var y = Archive.ReadPsxmlDouble();
							points[j] = new Point2d(x, y);
						}

						Archive.ReadCString();
						var count2 = Archive.ReadUInt16();
                        var numbers = new double[count2];
						for (var j = 0; j < count2; j++)
							numbers[j] = Archive.ReadPsxmlDouble();
						Archive.ReadCString();
						break;
					}
					case "GRInfoEnd":
					{
						var pointCount = Archive.ReadUInt16();
						var points = new Point2d[pointCount];
						for (var l = 0; l < pointCount; ++l)
						{
							var x = Archive.ReadPsxmlDouble();
							var y = Archive.ReadPsxmlDouble();
							points[l] = new Point2d(x, y);
						}
						Archive.ReadCString();
						break;
					}
					case "ENotch":
					{                       
                        var tpt = Archive.ReadPsxmlDouble();
                        var dist = 0;
                        bool fromEnd = true;
                        bool percent = false;
                        double notchSize = .25;
                        double notchDepth = .25;
                        // The short layout carries four ignored doubles. The defaults above are
                        // then used, including a distance code of 0, which gives the start
                        // placement.
                        if (close == 0)
                        {
                            Archive.ReadPsxmlDouble();
                            Archive.ReadPsxmlDouble();
                            Archive.ReadPsxmlDouble();
                            Archive.ReadPsxmlDouble();
                        }
                        else
                        {
                            dist = Archive.ReadInt32();

                            var flags = Archive.ReadUInt32();
                            fromEnd = ((flags & FromEndMask) != 0);
                            percent = ((flags & PercentMask) != 0);

                            notchSize = Archive.ReadPsxmlDouble();
                            notchDepth = Archive.ReadPsxmlDouble();
                            Archive.ReadUInt32();	// lines
                        }
                        
                        // Set the notch type.
                        var notchType = Archive.ReadUInt32();

						
                        // Any bit of 0x30 in the type word adds one trailing double. For example,
                        // 0x22 has bit 0x20 set, so the double is read, and its low four bits, 2,
                        // give a V notch.
                        if ((notchType & GradeNotchByInc) != 0)
                            Archive.ReadPsxmlDouble();
					
						// Every notch cuts into the piece (Side.Internal); its size is the width.
						// Distance codes other than 1 and 2 give Placement.Start.
						var notch = new Quaneren.Core.Entities.Notches.Notch(GetNotchLayer(GetNotchType(notchType & NotchStyleMask), null), GetNotchType(notchType & NotchStyleMask), new PositiveDouble(notchDepth), new NonnegativeDouble(notchSize), new Quaneren.Core.Entities.Notches.Position(tpt, GetNotchPlacementType(dist), percent ? Quaneren.Core.Entities.Notches.DistanceUnits.Percentage : Quaneren.Core.Entities.Notches.DistanceUnits.Native, Quaneren.Core.Entities.Notches.Side.Internal, -1), Quaneren.Core.Entities.Notches.ExecutionStyle.Discrete);
                        yield return notch;
                        break;
					}
					case "EButtons":
					{
						Archive.ReadInt32();
						Archive.ReadUInt32();
						Archive.ReadUInt32();
						Archive.ReadPsxmlDouble();
						Archive.ReadPsxmlDouble();
						Archive.ReadPsxmlDouble();
						Archive.ReadPsxmlDouble();
						Archive.ReadInt32();
						Archive.ReadInt32();
					}
						break;

					default:
						throw new TplParseException($"Unknown dynamic entity type: '{dynamicType}'.");
				}
			}
		}

	    /// <summary>
	    /// Each of the two characters is kept only if it is a letter, digit or punctuation. For
	    /// example, 'A' followed by a NUL gives "A", and a space is dropped.
	    /// </summary>
	    private static string GetPointEntityString(char c1, char c2)
        {
            Func<char, bool> IsValid = c => (char.IsLetterOrDigit(c) || char.IsPunctuation(c));

            string s = "";
		    if (IsValid(c1))
			    s += c1.ToString();
		    if (IsValid(c2))
			    s += c2.ToString();
            return s;
        }

        /// <summary>
        /// Codes 1 to 4 give slit, V, T and castle; every other code, including 0, gives slit.
        /// </summary>
        private static Quaneren.Core.Entities.Notches.Style GetNotchType(uint notchType)
        {
            switch(notchType)
            {
                case 1:
                    return Quaneren.Core.Entities.Notches.Style.Slit;

                case 2:
                    return Quaneren.Core.Entities.Notches.Style.V;

                case 3:
                    return Quaneren.Core.Entities.Notches.Style.T;

                case 4:
                    return Quaneren.Core.Entities.Notches.Style.Castle;

                default:
                    return Quaneren.Core.Entities.Notches.Style.Slit;
            }
        }
        private static Quaneren.Core.Entities.Notches.Placement GetNotchPlacementType(int notchPlaceType)
        {
            switch (notchPlaceType)
            {
                case 1:
                    return Quaneren.Core.Entities.Notches.Placement.Start;

                case 2:
                    return Quaneren.Core.Entities.Notches.Placement.End;

                default:
                    return Quaneren.Core.Entities.Notches.Placement.Start;
            }
        }

        /// <summary>
        /// With no parent entity, the notch style picks the layer. With a parent, notches on the
        /// plot or reference layer stay on that layer, and all others go to the notch layer.
        /// </summary>
        private static Layer GetNotchLayer(Quaneren.Core.Entities.Notches.Style notchStyle, Quaneren.Core.Entities.ContinuousEntity parentEntity)
        {
            if (parentEntity == null)
            {
                switch (notchStyle)
                {
                    case Quaneren.Core.Entities.Notches.Style.Slit:
                    case Quaneren.Core.Entities.Notches.Style.V:
                        return Project.DefaultNotchLayer;

                    case Quaneren.Core.Entities.Notches.Style.T:
                        return Project.DefaultPlotLayer;

                    case Quaneren.Core.Entities.Notches.Style.Castle:
                        return Project.DefaultCutLayer;

                    default:
                        return Project.DefaultNotchLayer;
                }
            }

            if (parentEntity.Layer == Project.DefaultPlotLayer)
                return Project.DefaultPlotLayer;

            if (parentEntity.Layer == Project.DefaultReferenceLayer)
                return Project.DefaultReferenceLayer;

            return Project.DefaultNotchLayer;
        }

        private static double VectorToAngle(double deltaX, double deltaY, bool clockwise = false)
        {
            // Round any really small differences (less then thousandths of degree accuracy) to zero
            if (Math.Abs(deltaX - 0) < 0.0000001 && Math.Abs(deltaY - 0) < 0.0000001)
                return deltaX;

            // Atan2 returns a value in (−π, π]. Counterclockwise results are moved into [0, 2π)
            // and clockwise results into (−2π, 0]; each loop adds or subtracts at most one full
            // turn. For example, (0, −1) counterclockwise gives −π/2 + 2π = 3π/2, and (0, 1)
            // clockwise gives π/2 − 2π = −3π/2.
            var angle = Math.Atan2(deltaY, deltaX);

            while (angle < 0)
            {
                if (!clockwise)
                    angle += 2 * Math.PI;
                else
                    break; // new angle== atan2 val
            }
            while (angle > 0)
            {
                if (clockwise)
                    angle -= 2 * Math.PI;
                else
                    break; //new angle== atan2 val
            }

            return angle;
        }

		/// <summary>
		/// Codes 0 to 4 map to seam styles. Any other code throws, and LoadEntity defers that throw
		/// until the geometry has been read.
		/// </summary>
		private static Quaneren.Core.Entities.SeamStyle GetSeamStyle(int value)
        {
            switch (value)
            {
            case 0:
                return Quaneren.Core.Entities.SeamStyle.Extend;
            case 1:
                return Quaneren.Core.Entities.SeamStyle.Slant;
            case 2:
                return Quaneren.Core.Entities.SeamStyle.Square;
            case 3:
                return Quaneren.Core.Entities.SeamStyle.Mirror;
            case 4:
				return Quaneren.Core.Entities.SeamStyle.Return;
            default:
                throw new TplParseException("Invalid seam value.");
            }
        }

		/// <summary>
		/// Codes 0 to 3 map to the plot, cut, reference and cut2 layers. Any other code throws, and
		/// LoadEntity defers that throw.
		/// </summary>
		private static Layer GetPlotType(uint value)
		{
			switch (value)
			{
				case 0:
					return Project.DefaultPlotLayer;
				case 1:
					return Project.DefaultCutLayer;
				case 2:
					return Project.DefaultReferenceLayer;
				case 3:
					return Project.DefaultCut2Layer;
			    default:
			        throw new TplParseException("Invalid plot type.");
			}
		}

		/// <summary>
		/// Point entities use a separate table in which codes 1 and 3 both mean the drill layer.
		/// </summary>
		private static Layer GetPointPlotType(uint value)
		{
			switch (value)
			{
				case 0:
					return Project.DefaultPlotLayer;

				case 1:
					return Project.DefaultDrillLayer;

				case 2:
					return Project.DefaultReferenceLayer;

				case 3:
					return Project.DefaultDrillLayer;

			    default:
			        throw new TplParseException("Invalid plot type.");
			}
		}

		#endregion

        #endregion

        #region Disposal

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the archive is released, and only on an explicit Dispose, since no finalizer calls
        /// this method.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Archive != null)
                    Archive.Dispose();
            }
        }

        #endregion
	}
}
