/*
 * Editable, change-notifying settings for a group (name, projection label and color), which
 * MakeNewGroup turns into an immutable Group with a fresh Id and no items. The static
 * AtomicElement descriptors pair each private field name with its default value and with a
 * version-1 reader and builder for the Atomic serialization code. GetNextGroupSettings derives
 * numbered defaults from the current group count. RemoveCommand lets a view ask its owner, through
 * RemoveRequested, to remove these settings.
 */
using System;
using System.Reflection;
using System.Windows.Media;
using Quaneren.Core.Serialization;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Core
{
    [Obfuscation(Exclude = true)]
    public class GroupSettings : ObservableObject, IAtomicObject
    {
        public static readonly string NameDefault = Properties.Resources.Group + " 1";
        /// <summary>
        /// The string "_name" matches the private field below, as "_projectionLabel" and "_color"
        /// do in the other two descriptors.
        /// </summary>
        public static readonly AtomicElement<string> NameElement = new AtomicElement<string>("_name", NameDefault, new[]
        {
            new AtomicVersion<string>(1, GroupSettingsXml.Constants.V0001.Name,
                new AtomicValueConverterMethod<string>(AtomicReader.ReadAsString),
                new AtomicObjectConverterMethod<string>(AtomicBuilder.BuildAsIs<string>))
        });

        public static readonly string ProjectionLabelDefault = "1";
        public static readonly AtomicElement<string> ProjectionLabelElement = new AtomicElement<string>("_projectionLabel", ProjectionLabelDefault, new[]
        {
            new AtomicVersion<string>(1, GroupSettingsXml.Constants.V0001.ProjectionLabel,
                new AtomicValueConverterMethod<string>(AtomicReader.ReadAsString),
                new AtomicObjectConverterMethod<string>(AtomicBuilder.BuildAsIs<string>))
        });

        public static readonly HSLColor ColorDefault = PastelColors.DarkColors[0];
        public static readonly AtomicElement<HSLColor> ColorElement = new AtomicElement<HSLColor>("_color", ColorDefault, new[]
        {
            new AtomicVersion<HSLColor>(1, GroupSettingsXml.Constants.V0001.Color,
                new AtomicElementConverterMethod<HSLColor>(HSLColorXmlReader.BuildObject),
                new AtomicObjectConverterMethod<HSLColor>(HSLColorXmlBuilder.BuildElement))
        });



        private string _name = NameDefault;
        public string Name
        {
            get { return _name; }
            set { Set(() => Name, ref _name, value); }
        }

        private string _projectionLabel = ProjectionLabelDefault;
        public string ProjectionLabel
        {
            get { return _projectionLabel; }
            set { Set(() => ProjectionLabel, ref _projectionLabel, value); }
        }

        private HSLColor _color = ColorDefault;
        public HSLColor Color
        {
            get { return _color; }
            set { Set(() => Color, ref _color, value); }
        }

        public System.Windows.Media.Color SelectedMediaColor
        {
            // A null Color shows as black. Setting converts the media color back to HSL and goes
            // through the Color setter, which raises that property's change notification.
            get => Color?.Color ?? Colors.Black;
            set => Color = HSLColor.FromMediaColor(value);
        }

        public GroupSettings() { }

        /// <summary>
        /// Assigns the fields directly, so no change notifications are raised.
        /// </summary>
        public GroupSettings(string name, string projectionLabel, HSLColor color)
        {
            _name = name;
            _projectionLabel = projectionLabel;
            _color = color;
        }

        public void CopyFrom<T>(T dataSource)
        {
            // Any source that is not a GroupSettings is passed on as null.
            AtomicReflectionUtilities.CopyFrom(dataSource as GroupSettings, this);
        }

        public Group MakeNewGroup() => new Group(Guid.NewGuid(), _name, _projectionLabel, _color, new System.Collections.Generic.List<Guid>());

        #region Private Fields

        private RelayCommand _removeCommand;

        #endregion Private Fields

        #region Public Events

        public event EventHandler RemoveRequested;

        #endregion Public Events

        #region Public Properties

        public RelayCommand RemoveCommand => _removeCommand ?? (_removeCommand = new RelayCommand(Remove, false));

        #endregion Public Properties
        #region Private Protected

        private void Remove()
        {
            RemoveRequested?.Invoke(this, EventArgs.Empty);
        }

        public static GroupSettings GetNextGroupSettings(int currentGroupCount)
        {
            string label = (currentGroupCount + 1).ToString();
            string name = Properties.Resources.Group + " " + label;

            // The label counts from 1, while the color index wraps with period DarkColors.Count -
            // 1. For example, with 9 colors, currentGroupCount 3 gives label "4" and index 3, and
            // currentGroupCount 8 gives label "9" and index 0.
            int colorIndex = currentGroupCount % (PastelColors.DarkColors.Count - 1);

            return new GroupSettings(name, label, PastelColors.DarkColors[colorIndex]);
        }

        #endregion Private Protected
    }
}
