/*
 * Duplicates a template pattern's entities into a rectangular grid of copies. Four child controls
 * supply the row count, column count, X spacing and Y spacing, and each holds a variable name and
 * a value. ModifyPattern resolves those controls through the helper's measured lengths and finds
 * the source entities, either a group keyed by the insertion point id or the single entity mapped
 * from that point. It then adds translated, rotated copies for every grid cell except the first.
 * Fields are readonly, so the With overloads and ReplaceVariableMentions return new instances that
 * share any unchanged child controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Point2d = Quaneren.Core.Geometry.Point2d;

namespace Templates.Engine.Controls.Modifiers
{
    /// <summary>
    /// Persisted through DataContract, so the DataMember names below are the stored keys and must
    /// stay stable for existing data to load.
    /// </summary>
    [Serializable]
    [DataContract]
    [Obfuscation( Exclude = true )]
    public sealed class ArrayModifier
        : Modifier, IMultiVariableControl
    {
        /// <summary>
        /// The resolved value is cast to int in ModifyPattern, and its sign sets the direction in
        /// which rows are laid out.
        /// </summary>
        [DataMember( Name = "Rows" )]
        private readonly ChildControl _rowControl;

        [DataMember( Name = "Columns" )]
        private readonly ChildControl _columnControl;

        [DataMember( Name = "SpacingX" )]
        private readonly ChildControl _xSpacingControl;

        [DataMember( Name = "SpacingY" )]
        private readonly ChildControl _ySpacingControl;

        /// <summary>
        /// Keys both the template point lookup and the group lookup in ModifyPattern and GetBounds.
        /// </summary>
        [DataMember( Name = nameof( InsertionPointId ) )]
        private readonly Guid _insertionPointId;

        /// <summary>
        /// Used both for the end point in GetBounds and for the rotation applied to every copy.
        /// </summary>
        [DataMember( Name = nameof( Angle ) )]
        private readonly double _angle;

        /// <summary>
        /// Builds all four child controls through MakeControl, so each gets the orientation that
        /// matches its role. The base receives an empty name and zero.
        /// </summary>
        public ArrayModifier( Guid insertionPointId, double angle, string rowsVariableName, double rowsValue,
            string columnsVariableName, double columnsValue, string xSpacingVariableName, double xSpacingValue,
            string ySpacingVariableName, double ySpacingValue )
            : base( "", 0.0 )
        {
            _insertionPointId = insertionPointId;
            _angle = angle;
            _rowControl = MakeControl( ChildType.Rows, rowsVariableName, rowsValue );
            _columnControl = MakeControl( ChildType.Columns, columnsVariableName, columnsValue );
            _xSpacingControl = MakeControl( ChildType.SpacingX, xSpacingVariableName, xSpacingValue );
            _ySpacingControl = MakeControl( ChildType.SpacingY, ySpacingVariableName, ySpacingValue );
        }

        /// <summary>
        /// Reuses existing child control objects as given; the With overloads use it to carry
        /// unchanged controls over without rebuilding them.
        /// </summary>
        private ArrayModifier( Guid insertionPointId, double angle, ChildControl rowControl, ChildControl columnControl, ChildControl xSpacingControl, ChildControl ySpacingControl )
            : base( "", 0.0 )
        {
            _insertionPointId = insertionPointId;
            _angle = angle;
            _rowControl = rowControl;
            _columnControl = columnControl;
            _xSpacingControl = xSpacingControl;
            _ySpacingControl = ySpacingControl;
        }

        public Guid InsertionPointId
        {
            get
            {
                return _insertionPointId;
            }
        }

        public double Angle
        {
            get
            {
                return _angle;
            }
        }

        public string RowsVariableName
        {
            get
            {
                return _rowControl.VariableName;
            }
        }

        public double RowsValue
        {
            get
            {
                return _rowControl.Value;
            }
        }

        public string ColumnsVariableName
        {
            get
            {
                return _columnControl.VariableName;
            }
        }

        public double ColumnsValue
        {
            get
            {
                return _columnControl.Value;
            }
        }

        public string XSpacingVariableName
        {
            get
            {
                return _xSpacingControl.VariableName;
            }
        }

        public double XSpacingValue
        {
            get
            {
                return _xSpacingControl.Value;
            }
        }

        public string YSpacingVariableName
        {
            get
            {
                return _ySpacingControl.VariableName;
            }
        }

        public double YSpacingValue
        {
            get
            {
                return _ySpacingControl.Value;
            }
        }

        public override ControlPositionerType ControlType
        {
            get
            {
                return ControlPositionerType.Duplicate;
            }
        }

        /// <summary>
        /// Bounds span the insertion point and a point one unit away along the angle. For example,
        /// point (2,3) at angle 0 gives the span (2,3) to (3,3). The result then passes through
        /// CheckBounds.
        /// </summary>
        public override RectangularBounds GetBounds( TemplatePattern pattern )
        {
            TemplatePoint point = pattern.TemplatePoints[_insertionPointId];

            return CheckBounds( new RectangularBounds( new[] { (Point2d)point, GetEndPoint( point, _angle ) } ) );
        }

        /// <summary>
        /// Rotates the unit vector (1,0) by the angle and adds it to the point.
        /// </summary>
        public static Point2d GetEndPoint( TemplatePoint point, double angle )
        {
            return (Point2d)point + new Point2d( 1.0, 0.0 ).Rotate( angle );
        }

        internal override void ModifyPattern( TemplatePattern pattern, MeasuredValueHelper helper )
        {
            // The int cast truncates toward zero, so 2.9 gives 2 rows and -1.5 gives -1.
            int row = (int)helper.MeasuredLengths.GetControlValue( helper.PatternId, _rowControl ),
                column = (int)helper.MeasuredLengths.GetControlValue( helper.PatternId, _columnControl );
            double xSpacing = helper.MeasuredLengths.GetControlValue( helper.PatternId, _xSpacingControl ),
                ySpacing = helper.MeasuredLengths.GetControlValue( helper.PatternId, _ySpacingControl );
            // A negative count means "lay out in the negative direction". For example, rows = -3
            // becomes 3 rows with a sign of -1, so the Y offsets are 0, -ySpacing and -2·ySpacing.
            double startingRowSign = 1.0;
            if ( row < 0 )
            {
                startingRowSign = -1.0;
                row = Math.Abs( row );
            }

            double startingColumnSign = 1.0;
            if ( column < 0 )
            {
                startingColumnSign = -1.0;
                column = Math.Abs( column );
            }

            List<Entity> entities;

            // A group registered under the insertion point id takes precedence; otherwise only the
            // one entity mapped from the point is copied.
            Groups.Group group = pattern.Groups.GetGroup( _insertionPointId );

            if ( group != null )
            {
                // Group ids are mapped in group order. First throws InvalidOperationException if
                // an id has no matching entity in the pattern.
                entities = group.Entities.Select( id => pattern.Entities.First( e => e.PersistentId == id ) )
                    .ToList();
            }
            else
            {
                TemplatePoint point = pattern.TemplatePoints[_insertionPointId];
                Guid entityId = point.EntityMaps.GetEntityFromInsertionPoint();
                entities = new List<Entity> { pattern.Entities.First( e => e.PersistentId == entityId ) };
            }

            // Math.Max(…, 1) keeps at least one pass on each axis, so a zero count on one axis
            // still lets the other repeat. For example, rows 0 and columns 3 yield cells (0,1) and
            // (0,2). Rows 2 and columns 3 yield 6 cells, of which 5 receive copies.
            for ( int rowNo = 0; rowNo < Math.Max( row, 1 ); rowNo++ )
            for ( int columnNo = 0; columnNo < Math.Max( column, 1 ); columnNo++ )
            {
                // Cell (0,0) is where the originals already sit, so skipping it avoids stacking a
                // duplicate on them.
                if ( rowNo == 0 && columnNo == 0 )
                    continue;

                // Copies go into pattern.Entities, not into entities, so these bounds always
                // describe the originals and every cell is offset from the same center.
                var bounds = new RectangularBounds( entities.Select( e => e.GetBounds() ) );
                foreach ( Entity entity in entities )
                {
                    Entity copy = entity.Copy();
                    // The offset grows linearly with the cell index. For example, rowNo 2,
                    // ySpacing 5 and sign -1 give y = -10.
                    double y = rowNo * ySpacing * startingRowSign;
                    double x = columnNo * xSpacing * startingColumnSign;
                    // The translations by minus the center and back by the center surround the
                    // offset and the rotation by _angle, so the rotation is taken about the center
                    // of the originals' bounds rather than the coordinate origin.
                    var transform = new Transform2d();
                    transform.Translate( -bounds.Center );
                    transform.Translate( x, y );
                    transform.Rotate( _angle );
                    transform.Translate( bounds.Center );
                    copy.Transform( transform );
                    pattern.Entities.Add( copy );
                }
            }
        }

        /// <summary>
        /// Rows and SpacingY become vertical controls, while Columns and SpacingX become horizontal
        /// ones. Any value outside the four enum members throws ArgumentOutOfRangeException.
        /// </summary>
        private ChildControl MakeControl( ChildType key, string variableName, double value )
        {
            switch ( key )
            {
                case ChildType.Rows:
                    return new ChildControl( ControlPositionerType.Vertical, true, variableName, value );

                case ChildType.Columns:
                    return new ChildControl( ControlPositionerType.Horizontal, true, variableName, value );

                case ChildType.SpacingX:
                    return new ChildControl( ControlPositionerType.Horizontal, true, variableName, value );

                case ChildType.SpacingY:
                    return new ChildControl( ControlPositionerType.Vertical, true, variableName, value );

                default:
                    throw new ArgumentOutOfRangeException( nameof(key), key, null );
            }
        }

        /// <summary>
        /// Returns true if any of the four child controls has this variable name.
        /// </summary>
        public override bool UsesVariableName( string variableName )
        {
            return RowsVariableName == variableName
                   || ColumnsVariableName == variableName
                   || XSpacingVariableName == variableName
                   || YSpacingVariableName == variableName;
        }

        /// <summary>
        /// Both arguments are ignored. The result is a new instance holding the same insertion
        /// point, angle and child control objects.
        /// </summary>
        public override Control With( string variableName = null, double? value = null )
        {
            return new ArrayModifier( _insertionPointId, _angle, _rowControl, _columnControl, _xSpacingControl, _ySpacingControl );
        }

        /// <summary>
        /// Each control is rebuilt only if its name or value is supplied, and a missing part is
        /// filled from the current control; otherwise the existing control object is reused. For
        /// example, With(rowsValue: 4) creates a rows control with the old name and value 4, and
        /// shares the other three.
        /// </summary>
        public ArrayModifier With( double? angle = null, string rowsVariableName = null, double? rowsValue = null,
            string columnsVariableName = null, double? columnsValue = null, string xSpacingVariableName = null, double? xSpacingValue = null,
            string ySpacingVariableName = null, double? ySpacingValue = null )
        {
            var rowControl =
                ( rowsVariableName == null && rowsValue == null
                    ? null
                    : MakeControl( ChildType.Rows, rowsVariableName ?? _rowControl.VariableName, rowsValue ?? _rowControl.Value ) );
            var columnControl =
                ( columnsVariableName == null && columnsValue == null
                    ? null
                    : MakeControl( ChildType.Columns, columnsVariableName ?? _columnControl.VariableName,
                        columnsValue ?? _columnControl.Value ) );
            var xSpacingControl =
                ( xSpacingVariableName == null && xSpacingValue == null
                    ? null
                    : MakeControl( ChildType.SpacingX, xSpacingVariableName ?? _xSpacingControl.VariableName,
                        xSpacingValue ?? _xSpacingControl.Value ) );
            var ySpacingControl = 
                ( ySpacingVariableName == null && ySpacingValue == null
                    ? null
                    : MakeControl( ChildType.SpacingY, ySpacingVariableName ?? _ySpacingControl.VariableName, 
                        ySpacingValue ?? _ySpacingControl.Value ) );
            return new ArrayModifier( _insertionPointId, angle ?? _angle,
                              rowControl ?? _rowControl, columnControl ?? _columnControl, xSpacingControl ?? _xSpacingControl, ySpacingControl ?? _ySpacingControl );
        }

        /// <summary>
        /// Only controls whose name equals oldVariableName receive newVariableName. The others get
        /// null, so With keeps them as they are, and if none match the result is an equivalent new
        /// instance.
        /// </summary>
        public IMultiVariableControl ReplaceVariableMentions( string oldVariableName, string newVariableName )
        {
            string newRowsVariableName = RowsVariableName == oldVariableName ? newVariableName : null;
            string newColumnsVariableName = ColumnsVariableName == oldVariableName ? newVariableName : null;
            string newXSpacingVariableName = XSpacingVariableName == oldVariableName ? newVariableName : null;
            string newYSpacingVariableName = YSpacingVariableName == oldVariableName ? newVariableName : null;

            return With( rowsVariableName: newRowsVariableName, columnsVariableName: newColumnsVariableName, xSpacingVariableName: newXSpacingVariableName, ySpacingVariableName: newYSpacingVariableName );
        }

        /// <summary>
        /// Selects the orientation MakeControl assigns to each child control.
        /// </summary>
        private enum ChildType
        {
            Rows,
            Columns,
            SpacingX,
            SpacingY,
        }
    }
}
