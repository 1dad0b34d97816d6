/*
 * Holds the user settings of the evenly spaced notch tool and describes how each one is stored.
 * There are two distances and a count, and each has a bool flag of the same stem. Each of the six
 * settings has a backing field, a public property, and a static pair made of a default value and
 * an AtomicElement descriptor. The static constructor fills every default and descriptor before
 * any instance exists, so the instance field initializers pick up those defaults. Each descriptor
 * names its backing field, its default, its version 1 XML name and the converters used to read and
 * build the value.
 */
using Quaneren.Core.Serialization;
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Notches.EvenlySpaced
{
	[Obfuscation(Exclude = true)]
	public class ToolSettings : ToolSettingsBase
    {
		#region Fields

        /// <summary>
        /// Each setting has a Default and an Element field, and both are assigned in the static
        /// constructor rather than inline, so a new setting needs both added there.
        /// </summary>
        public static readonly double DistanceFromStartDefault;
        public static readonly AtomicElement<double> DistanceFromStartElement;
        public static readonly bool DistanceFromStartUpdateDefault;
        public static readonly AtomicElement<bool> DistanceFromStartUpdateElement;
        public static readonly double DistanceFromEndDefault;
        public static readonly AtomicElement<double> DistanceFromEndElement;
        public static readonly bool DistanceFromEndUpdateDefault;
        public static readonly AtomicElement<bool> DistanceFromEndUpdateElement;
        public static readonly int CountDefault;
        public static readonly AtomicElement<int> CountElement;
        public static readonly bool CountUpdateDefault;
        public static readonly AtomicElement<bool> CountUpdateElement;

        /// <summary>
        /// These initializers copy the static defaults, which are already set because the static
        /// constructor finishes before the first instance is built. A fresh instance therefore
        /// starts with both distances at 0.0, Count at 2 and all three flags true.
        /// </summary>
        private double _distanceFromStart = DistanceFromStartDefault;
        private bool _distanceFromStartUpdate = DistanceFromStartUpdateDefault;
        private double _distanceFromEnd = DistanceFromEndDefault;
        private bool _distanceFromEndUpdate = DistanceFromEndUpdateDefault;
        private int _count = CountDefault;
        private bool _countUpdate = CountUpdateDefault;

		#endregion

		#region PublicProperties

		/// <summary>
		/// Title and Category are read from localized resources each time they are accessed.
		/// </summary>
		public override string Title => Quaneren.Presentation.Core.Properties.Resources.EvenlySpacedNotches;
        /// <summary>
        /// Points at the Tool class of this same namespace, tying these settings to that tool.
        /// </summary>
        public override Type ToolType => typeof(Tool);
        public override string Category => Quaneren.Presentation.Core.Properties.Resources.CreateGroupLabel;

        /// <summary>
        /// Every setter goes through the base Set with an expression naming the property and the
        /// backing field passed by reference, so Set can assign the field.
        /// </summary>
        public double DistanceFromStart { get => _distanceFromStart; set => Set(() => DistanceFromStart, ref _distanceFromStart, value); }
        public bool DistanceFromStartUpdate { get => _distanceFromStartUpdate; set => Set(() => DistanceFromStartUpdate, ref _distanceFromStartUpdate, value); }

        public double DistanceFromEnd { get => _distanceFromEnd; set => Set(() => DistanceFromEnd, ref _distanceFromEnd, value); }
        public bool DistanceFromEndUpdate { get => _distanceFromEndUpdate; set => Set(() => DistanceFromEndUpdate, ref _distanceFromEndUpdate, value); }

        /// <summary>
        /// Count is an int with no range check here; zero or a negative value is stored exactly as
        /// given.
        /// </summary>
        public int Count { get => _count; set => Set(() => Count, ref _count, value); }
        public bool CountUpdate { get => _countUpdate; set => Set(() => CountUpdate, ref _countUpdate, value); }

		#endregion

		#region MemberConstructors

		/// <summary>
		/// Each default is assigned just before the descriptor that receives it, because the
		/// descriptor takes the value when it is constructed. If the two lines were swapped, the
		/// descriptor would get the field's unassigned value: 0.0, false or 0.
		/// </summary>
		static ToolSettings() // All Setting Elements have their Defaults and XmlStatic Initialized Here
		{
            DistanceFromStartDefault = 0.0;
            // Every descriptor has the same shape. The fieldName spells the private field exactly,
            // then comes the default, then an array with one entry per format version. Here only
            // version 1 exists, read with ReadAsDouble and built with BuildAsIs.
            DistanceFromStartElement = new AtomicElement<double>(fieldName: "_distanceFromStart",
                                                            defaultValue: DistanceFromStartDefault,
                                                            new AtomicVersion<double>[]
                                                            {
                                                                new AtomicVersion<double>(version: 1,
                                                                                                    name: ToolSettingsXmlConstants.V0001.DistanceFromStart,
                                                                                                    valueConverter: AtomicReader.ReadAsDouble,
                                                                                                    objectConverter: AtomicBuilder.BuildAsIs)
                                                           }); 

            // All three flags default to true.
            DistanceFromStartUpdateDefault = true;
            DistanceFromStartUpdateElement = new AtomicElement<bool>(fieldName: "_distanceFromStartUpdate",
                                                            defaultValue: DistanceFromStartUpdateDefault,
                                                            new AtomicVersion<bool>[]
                                                            {
                                                                new AtomicVersion<bool>(version: 1,
                                                                                                    name: ToolSettingsXmlConstants.V0001.DistanceFromStartUpdate,
                                                                                                    valueConverter: AtomicReader.ReadAsBoolean,
                                                                                                    objectConverter: AtomicBuilder.BuildAsIs)
                                                           }); 
            
            
            // The end distance mirrors the start distance, with the same 0.0 default and the same
            // double converter.
            DistanceFromEndDefault = 0.0;
            DistanceFromEndElement = new AtomicElement<double>(fieldName: "_distanceFromEnd",
                                                            defaultValue: DistanceFromEndDefault,
                                                            new AtomicVersion<double>[]
                                                            {
                                                                new AtomicVersion<double>(version: 1,
                                                                                                    name: ToolSettingsXmlConstants.V0001.DistanceFromEnd,
                                                                                                    valueConverter: AtomicReader.ReadAsDouble,
                                                                                                    objectConverter: AtomicBuilder.BuildAsIs)
                                                           }); 
                            
            DistanceFromEndUpdateDefault = true;
            DistanceFromEndUpdateElement = new AtomicElement<bool>(fieldName: "_distanceFromEndUpdate",
                                                            defaultValue: DistanceFromEndUpdateDefault,
                                                            new AtomicVersion<bool>[]
                                                            {
                                                                new AtomicVersion<bool>(version: 1,
                                                                                                    name: ToolSettingsXmlConstants.V0001.DistanceFromEndUpdate,
                                                                                                    valueConverter: AtomicReader.ReadAsBoolean,
                                                                                                    objectConverter: AtomicBuilder.BuildAsIs)
                                                           }); 


            // Count defaults to 2 and is read with the integer converter instead of the double
            // one.
            CountDefault = 2;
            CountElement = new AtomicElement<int>(fieldName: "_count",
                                                            defaultValue: CountDefault,
                                                            new AtomicVersion<int>[]
                                                            {
                                                                new AtomicVersion<int>(version: 1,
                                                                                                    name: ToolSettingsXmlConstants.V0001.Count,
                                                                                                    valueConverter: AtomicReader.ReadAsInteger,
                                                                                                    objectConverter: AtomicBuilder.BuildAsIs)
                                                           }); 

                    
            // The last flag follows the same pattern as the other two.
            CountUpdateDefault = true;
            CountUpdateElement = new AtomicElement<bool>(fieldName: "_countUpdate",
                                                            defaultValue: CountUpdateDefault,
                                                            new AtomicVersion<bool>[]
                                                            {
                                                                new AtomicVersion<bool>(version: 1,
                                                                                                    name: ToolSettingsXmlConstants.V0001.CountUpdate,
                                                                                                    valueConverter: AtomicReader.ReadAsBoolean,
                                                                                                    objectConverter: AtomicBuilder.BuildAsIs)
                                                           });                   


        }

		#endregion
	}
}
