/*
 * Keeps the anchor creation tool's settings as change-notifying properties, each with a static
 * default and a versioned serialization element. The chosen tool is stored as a ToolReference
 * (process type plus index) and is resolved against SettingsSource.ToolCollection. When it is
 * missing, or when Anchor.CompatibilityMap says its process type doesn't suit the current
 * AnchorStyle, the first compatible tool replaces it. A change of AnchorStyle discards the cached
 * filtered tool view and re-notifies ToolsView and SelectedTool. A change of the reference
 * re-notifies the tool and its brush.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Anchors;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation ( Exclude = true )]
    public class AnchorCreationToolSettings : EditingToolSettings
    {
        #region Public Properties
        public override Type ToolType
        {
            get { return typeof( AnchorCreationTool ); }
        }

        /// <summary>
        /// The filter reads AnchorStyle each time it runs, but the view itself is cached in
        /// _toolsView. InvalidateAvailableTools therefore drops the view so a new one is built for
        /// the new style.
        /// </summary>
        private ICollectionView GetToolsView ( )
        {
            var view = new CollectionViewSource { Source = SettingsSource.ToolCollection }.View;
            view.Filter = ( i ) =>
            {
                var tool = ((Tool)i);
                return Anchor.CompatibilityMap[AnchorStyle].Contains(tool.ProcessType);
            };
            return view;
        }

        public ICollectionView ToolsView
        {
            // The view is built lazily on first read and then reused until _toolsView is set back
            // to null.
            get { return _toolsView ?? (_toolsView = GetToolsView()); }
        }

        private void InvalidateAvailableTools ( )
        {
            // Clearing the cache makes the next ToolsView read rebuild the filtered view.
            // SelectedTool is re-raised because the current selection may not suit the new style,
            // and its getter replaces it with a compatible one.
            _toolsView = null;
            RaisePropertyChanged( ( ) => ToolsView );
            RaisePropertyChanged( ( ) => SelectedTool );
        }

        /// <summary>
        /// Follows the order of the style's compatibility list and returns the first tool in the
        /// collection for the first listed process type that has one; null when none has.
        /// </summary>
        private Tool GetFirstCompatibleTool ( )
        {
            // Example: if the style lists process types [P, Q] and the collection holds only Q
            // tools, the P lookup yields null, the Q lookup yields the first Q tool, and that tool
            // is returned.
            return Anchor.CompatibilityMap[AnchorStyle].Select(processType => SettingsSource.ToolCollection.FirstOrDefault( t => t.ProcessType == processType ) ).FirstOrDefault( t => t != null );
        }

        /// <summary>
        /// Reading this property can change state. If the stored reference doesn't resolve to a
        /// compatible tool, the getter writes a new SelectedToolReference, which raises change
        /// notifications for SelectedTool and SelectedToolBrush.
        /// </summary>
        public Tool SelectedTool
        {
            get
            {
                if ( SettingsSource == null )
                    return null;

                var selectedTool = SettingsSource.ToolCollection.GetTool( _selectedToolReference, null );
                if ( selectedTool == null || !Anchor.CompatibilityMap[AnchorStyle].Contains( selectedTool.ProcessType ) )
                {
                    var newSelectedTool = GetFirstCompatibleTool( );
                    // With no compatible tool in the collection, null is returned and the old
                    // reference stays as it is, so the lookup is tried again on the next read.
                    if ( newSelectedTool == null )
                        return null;
                    // The replacement is stored by the process type and collection index of the
                    // fallback tool, so later reads resolve it directly without going through the
                    // fallback again.
                    SelectedToolReference = new ToolReference( newSelectedTool.ProcessType,
                                                               SettingsSource.ToolCollection.GetToolIndex( newSelectedTool ) );
                    return newSelectedTool;
                }

                return selectedTool;
            }
            set
            {
                // Assigning null is ignored, so the selection can't be cleared this way. The
                // assignment is also ignored while there is no SettingsSource, because no
                // collection index can be computed then.
                if ( value == null || SettingsSource == null )
                    return;

                SelectedToolReference = new ToolReference( value.ProcessType,
                                                           SettingsSource.ToolCollection.GetToolIndex( value ) );
            }
        }

        /// <summary>
        /// A new reference to the Mark process type at index 0 is returned on each call. It serves
        /// as the field's initial value and as the serialization default.
        /// </summary>
        public static ToolReference SelectedToolReferenceDefault
        {
            get { return new ToolReference( ProcessType.Mark, 0 ); }
        }

        public ToolReference SelectedToolReference
        {
            get { return _selectedToolReference; }
            set
            {
                Set( ( ) => SelectedToolReference,
                     ref _selectedToolReference,
                     value );
                // SelectedTool and SelectedToolBrush are both derived from the reference, so they
                // are notified after every assignment, including the ones made inside the
                // SelectedTool getter.
                RaisePropertyChanged( ( ) => SelectedTool );
                RaisePropertyChanged( ( ) => SelectedToolBrush );
            }
        }

        public Brush SelectedToolBrush
        {
            get
            {
                // Transparent stands in whenever no compatible tool can be resolved.
                if ( SelectedTool == null )
                    return Brushes.Transparent;
                return SelectedTool.Color.Brush;
            }
        }

        public AnchorEntityType AnchorStyle
        {
            get { return _anchorStyle; }
            set
            {
                Set( ( ) => AnchorStyle,
                     ref _anchorStyle,
                     value );
                // This runs after every assignment to AnchorStyle, so the tool list and the
                // selection always follow the style.
                InvalidateAvailableTools();
            }
        }

        public double Length
        {
            get { return _length; }
            set
            {
                Set( ( ) => Length,
                     ref _length,
                     value );
            }
        }

        public double Radius
        {
            get { return _radius; }
            set
            {
                Set( ( ) => Radius,
                     ref _radius,
                     value );
            }
        }

        public double DistanceFromStart
        {
            get { return _distanceFromStart; }
            set
            {
                Set( ( ) => DistanceFromStart,
                     ref _distanceFromStart,
                     value );
            }
        }

        public double DistanceFromEnd
        {
            get { return _distanceFromEnd; }
            set
            {
                Set( ( ) => DistanceFromEnd,
                     ref _distanceFromEnd,
                     value );
            }
        }

        /// <summary>
        /// Plain stored value; it defaults to 4 through CountDefault.
        /// </summary>
        public int Count
        {
            get { return _count; }
            set
            {
                Set( ( ) => Count,
                     ref _count,
                     value );
            }
        }

        public bool CreateAsElements
        {
            get { return _createAsElements; }
            set
            {
                Set( ( ) => CreateAsElements,
                     ref _createAsElements,
                     value );
            }
        }

        public bool IsLabelsVisible
        {
            get { return _isLabelsVisible; }
            set
            {
                Set( ( ) => IsLabelsVisible,
                     ref _isLabelsVisible,
                     value );
            }
        }
        #endregion Public Properties

        #region Serialization
        /// <summary>
        /// Each element pairs a name string that matches its backing field, the default value, and
        /// the list of known format versions. Version 1 here reads and writes the reference through
        /// the ToolReference XML object and element builders under the V0001 Tool name.
        /// </summary>
        public static readonly AtomicElement<ToolReference> SelectedToolReferenceElement =
            new AtomicElement<ToolReference>( "_selectedToolReference", SelectedToolReferenceDefault, new[]
            {
                new AtomicVersion<ToolReference>( 1, AnchorCreationToolSettingsXml.Constants.V0001.Tool,
                                                  ToolReferenceXml.ObjectBuilder.BuildObject,
                                                  ToolReferenceXml.ElementBuilder.BuildElement )
            } );

        /// <summary>
        /// AnchorEntityType is read as an enum, so this default is the enum's zero value.
        /// </summary>
        public static readonly AnchorEntityType AnchorStyleDefault = default( AnchorEntityType );
        public static readonly AtomicElement<AnchorEntityType> AnchorStyleElement =
            new AtomicElement<AnchorEntityType>( "_anchorStyle", AnchorStyleDefault, new[]
            {
                new AtomicVersion<AnchorEntityType>( 1, AnchorCreationToolSettingsXml.Constants.V0001.AnchorStyle,
                                                     AtomicReader.ReadAsEnum<AnchorEntityType>,
                                                     AtomicBuilder.BuildAsIs<AnchorEntityType> )
            } );

        /// <summary>
        /// Length and Radius both start at 0.5, and the two distances start at 0.0.
        /// </summary>
        public static readonly double LengthDefault = 0.5;
        public static readonly AtomicElement<double> LengthElement =
            new AtomicElement<double>( "_length", LengthDefault, new[]
            {
                new AtomicVersion<double>( 1, AnchorCreationToolSettingsXml.Constants.V0001.Length,
                                           AtomicReader.ReadAsDouble,
                                           AtomicBuilder.BuildAsIs<double> )
            } );

        public static readonly double RadiusDefault = 0.5;
        public static readonly AtomicElement<double> RadiusElement =
            new AtomicElement<double>( "_radius", RadiusDefault, new[]
            {
                new AtomicVersion<double>( 1, AnchorCreationToolSettingsXml.Constants.V0001.Radius,
                                           AtomicReader.ReadAsDouble,
                                           AtomicBuilder.BuildAsIs<double> )
            } );

        public static readonly double DistanceFromStartDefault = 0.0;
        public static readonly AtomicElement<double> DistanceFromStartElement =
            new AtomicElement<double>( "_distanceFromStart", DistanceFromStartDefault, new[]
            {
                new AtomicVersion<double>( 1, AnchorCreationToolSettingsXml.Constants.V0001.DistanceFromStart,
                                           AtomicReader.ReadAsDouble,
                                           AtomicBuilder.BuildAsIs<double> )
            } );

        public static readonly double DistanceFromEndDefault = 0.0;
        public static readonly AtomicElement<double> DistanceFromEndElement =
            new AtomicElement<double>( "_distanceFromEnd", DistanceFromEndDefault, new[]
            {
                new AtomicVersion<double>( 1, AnchorCreationToolSettingsXml.Constants.V0001.DistanceFromEnd,
                                           AtomicReader.ReadAsDouble,
                                           AtomicBuilder.BuildAsIs<double> )
            } );

        public static readonly int CountDefault = 4;
        public static readonly AtomicElement<int> CountElement =
            new AtomicElement<int>( "_count", CountDefault, new[]
            {
                new AtomicVersion<int>( 1, AnchorCreationToolSettingsXml.Constants.V0001.Count,
                                        AtomicReader.ReadAsInteger,
                                        AtomicBuilder.BuildAsIs<int> )
            } );

        /// <summary>
        /// By default anchors are not created as elements, and labels are shown.
        /// </summary>
        public static readonly bool CreateAsElementsDefault = false;
        public static readonly AtomicElement<bool> CreateAsElementsElement =
            new AtomicElement<bool>( "_createAsElements", CreateAsElementsDefault, new[]
            {
                new AtomicVersion<bool>( 1, AnchorCreationToolSettingsXml.Constants.V0001.CreateAsElements,
                                         AtomicReader.ReadAsBoolean,
                                         AtomicBuilder.BuildAsIs<bool> )
            } );

        public static readonly bool IsLabelsVisibleDefault = true;
        public static readonly AtomicElement<bool> IsLabelsVisibleElement =
            new AtomicElement<bool>( "_isLabelsVisible", IsLabelsVisibleDefault, new[]
            {
                new AtomicVersion<bool>( 1, AnchorCreationToolSettingsXml.Constants.V0001.IsLabelsVisible,
                                         AtomicReader.ReadAsBoolean,
                                         AtomicBuilder.BuildAsIs<bool> )
            } );
        #endregion Serialization

        #region Private Members
        /// <summary>
        /// Null means the filtered view hasn't been built yet or was discarded by
        /// InvalidateAvailableTools.
        /// </summary>
        private ICollectionView _toolsView;
        /// <summary>
        /// Each field starts from the same static default that its serialization element uses.
        /// </summary>
        private ToolReference _selectedToolReference = SelectedToolReferenceDefault;
        private AnchorEntityType _anchorStyle = AnchorStyleDefault;
        private double _length = LengthDefault;
        private double _radius = RadiusDefault;
        private double _distanceFromStart = DistanceFromStartDefault;
        private double _distanceFromEnd = DistanceFromEndDefault;
        private int _count = CountDefault;
        private bool _createAsElements = CreateAsElementsDefault;
        private bool _isLabelsVisible = IsLabelsVisibleDefault;
        #endregion Private Members
    }
}
