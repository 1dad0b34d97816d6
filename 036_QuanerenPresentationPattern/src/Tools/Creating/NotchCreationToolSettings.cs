/*
 * Settings model for notch creation. It holds the template Notch that tools apply and exposes its
 * style, side, depth, width and distance units as bindable properties. Each setter replaces Notch
 * with a modified copy made through its With methods and raises change notifications. Static
 * AtomicElement fields describe how the notch, the selected tool reference and the labels flag are
 * persisted, each with a default and a version-1 XML reader and builder. Side availability is
 * recomputed when the settings source or the style changes, so the selected side always stays
 * enabled.
 */
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Pattern.Elements.Shared;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.Tools.Guides;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Resources = Quaneren.Presentation.Core.Properties.Resources;

namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    [Obfuscation(Exclude = true)]
    public class NotchCreationToolSettings : EditingToolSettings
    {
        /// <summary>
        /// Keyed "_notch" and defaulting through NotchDefault, which builds a new instance on each
        /// call.
        /// </summary>
        public static readonly AtomicElement<Notch>
            NotchElement = new AtomicElement<Notch>
            (
                "_notch", () => NotchDefault,
                new AtomicVersion<Notch>
                (
                    1, NotchCreationToolSettingsXml.Constants.V0001.Notch, NotchXmlReader.BuildObject, NotchXmlBuilder.BuildElement
                )
            );

        public static readonly AtomicElement<ToolReference>
            SelectedToolReferenceElement = new AtomicElement<ToolReference>
            (
                "_selectedToolReference", () => SelectedToolReferenceDefault,
                new AtomicVersion<ToolReference>
                (
                    1, NotchCreationToolSettingsXml.Constants.V0001.SelectedToolReference,
                    ToolReferenceXml.ObjectBuilder.BuildObject, ToolReferenceXml.ElementBuilder.BuildElement
                )
            );

        /// <summary>
        /// Shared by the persistence element and the field initializer, so both start from true.
        /// </summary>
        public static readonly bool IsLabelsVisibleDefault = true;

        public static readonly AtomicElement<bool>
            IsLabelsVisibleElement = new AtomicElement<bool>
            (
                "_isLabelsVisible", IsLabelsVisibleDefault,
                new AtomicVersion<bool>
                (
                    1, NotchCreationToolSettingsXml.Constants.V0001.IsLabelsVisible,
                    AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>
                )
            );		

        /// <summary>
        /// Starts as its own fresh default copy.
        /// </summary>
        private Notch _notch = NotchDefault;

        /// <summary>
        /// Binds these settings to NotchCreationTool.
        /// </summary>
        public override Type ToolType => typeof (NotchCreationTool);

        private ToolReference _selectedToolReference = SelectedToolReferenceDefault;

        private string _header;

        public virtual string Header
        {
            // While no header has been set, or after null is set, the resource string is returned.
            get { return _header ?? Quaneren.Presentation.Pattern.Properties.Resources.CreateNotches; }
            set { Set(() => Header, ref _header, value); }
        }

        private string _description;

        public virtual string Description
        {
            get { return _description ?? Resources.NotchesPresetDescription; }
            set { Set(() => Description, ref _description, value); }
        }

        /// <summary>
        /// A new settings source may carry a different style, so the enabled side items are
        /// recomputed.
        /// </summary>
        protected override void OnSettingsSourceChanged() => RefreshSideAvailability();

        /// <summary>
        /// Default template: V style, depth 0.25, width 0.25, position 0 from the start in native
        /// units on the internal side.
        /// </summary>
        public static Notch NotchDefault => new Notch
        (
            new Quaneren.Core.Layer(), Style.V, new PositiveDouble(0.25),
            new NonnegativeDouble(0.25), new Position(0, Placement.Start, DistanceUnits.Native, Side.Internal)
        );

        public Notch Notch
        {
            get { return _notch; }
            set { Set(() => Notch, ref _notch, value); }
        }


        private ReadOnlyCollection<NotchStyleItem> _notchStyleItems;

        /// <summary>
        /// Built once on first read, with four styles; SelectedNotchStyleItem's First throws if
        /// Notch has any other style.
        /// </summary>
        public ReadOnlyCollection<NotchStyleItem> NotchStyleItems => _notchStyleItems ?? (_notchStyleItems =
            new List<NotchStyleItem>
            {
                new NotchStyleItem(Style.V),
                new NotchStyleItem(Style.Slit),
                new NotchStyleItem(Style.T),
                new NotchStyleItem(Style.Castle)
            }.AsReadOnly());

        /// <summary>
        /// The getter maps Notch.Style to its item, so the selection always follows the notch
        /// itself.
        /// </summary>
        public NotchStyleItem SelectedNotchStyleItem
        {
            get { return NotchStyleItems.First(i => i.Style == Notch.Style); }
            // Order matters: the style changes first so the side check sees it, and an invalid
            // side is then moved to the first enabled one. Internal is always enabled, so a side is
            // always found.
            set
            {
                Notch = Notch.WithStyle(value.Style);
                RaisePropertyChanged(() => SelectedNotchStyleItem);
                RefreshSideAvailability();
                if (!SelectedSideItem.IsEnabled)
                    SelectedSideItem = SideItems.First(i => i.IsEnabled);
            }
        }

        private ReadOnlyCollection<NotchSideItem> _sideItems;

        /// <summary>
        /// Built once; RefreshSideAvailability changes these items' IsEnabled in place.
        /// </summary>
        public ReadOnlyCollection<NotchSideItem> SideItems => _sideItems ?? (_sideItems =
            new List<NotchSideItem>
            {
                new NotchSideItem(Side.Internal),
                new NotchSideItem(Side.External)
            }.AsReadOnly());

        private NotchSideItem _selectedSideItem;

        public NotchSideItem SelectedSideItem
        {
            // Read from the notch's side, while the setter writes that side back into Notch.
            get { return SideItems.First(i => i.Side == Notch.Position.Side); }
            set
            {
                Set(() => SelectedSideItem, ref _selectedSideItem, value);
                Notch = Notch.WithSide(value.Side);
            }
        }

        /// <summary>
        /// Slit notches may only sit on the internal side; any other side value throws.
        /// </summary>
        protected void RefreshSideAvailability()
        {
            foreach (var item in SideItems)
            {
                switch (item.Side)
                {
                    case Side.Internal:
                        item.IsEnabled = true;
                        break;
                    case Side.External:
                        item.IsEnabled = Notch.Style != Style.Slit;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Values below 0.0195 are raised to it: for example 0 or -1 become 0.0195, while 0.5 stays
        /// 0.5.
        /// </summary>
        public double Depth
        {
            get { return Notch.Depth; }
            set
            {
                Notch = Notch.WithDepth(new PositiveDouble(Math.Max(value, 0.0195)));
                RaisePropertyChanged(() => Depth);
            }
        }

        /// <summary>
        /// Same floor as Depth, so a width of zero is raised to 0.0195 even though the type would
        /// allow zero.
        /// </summary>
        public double Width
        {
            get { return Notch.Width; }
            set
            {
                Notch = Notch.WithWidth(new NonnegativeDouble(Math.Max(value, 0.0195)));
                RaisePropertyChanged(() => Width);
            }
        }

        public bool IsLocationAsDistance => Notch.Position.DistanceUnits == DistanceUnits.Native;

        public bool IsLocationAsPercentage => Notch.Position.DistanceUnits == DistanceUnits.Percentage;

        /// <summary>
        /// Offers native units first, then percentage.
        /// </summary>
        public IEnumerable<DistanceUnits> DistanceUnitsCollection
        {
            get
            {
                yield return DistanceUnits.Native;
                yield return DistanceUnits.Percentage;
            }
        }

        /// <summary>
        /// Units change first, then any distance beyond 0.001 is reset to 0. For example, 3 in
        /// native units becomes 0 in percentage, while 0.0005 is kept.
        /// </summary>
        public DistanceUnits SelectedDistanceUnits
        {
            get { return Notch.Position.DistanceUnits; }
            set
            {
                Notch = Notch.WithPosition(Notch.Position.WithDistanceUnits(value));
                if (Math.Abs(Notch.Position.Distance) > 0.001)
                {
                    Notch = Notch.WithPosition(Notch.Position.WithDistance(0));
                }
                RaisePropertyChanged(() => SelectedDistanceUnits);
            }
        }

        public static ToolReference SelectedToolReferenceDefault => new ToolReference(ProcessType.Notch, 0);        

        /// <summary>
        /// Unlike the other properties, setting this raises no change notification.
        /// </summary>
        public ToolReference SelectedToolReference
        {
            get { return _selectedToolReference; }
            set { _selectedToolReference = value; }
        }

        private bool _isLabelsVisible = IsLabelsVisibleDefault;

        /// <summary>
        /// Starts from IsLabelsVisibleDefault and notifies on change.
        /// </summary>
        public bool IsLabelsVisible
        {
            get { return _isLabelsVisible; }
            set { Set(() => IsLabelsVisible, ref _isLabelsVisible, value); }
        }
    }
}
