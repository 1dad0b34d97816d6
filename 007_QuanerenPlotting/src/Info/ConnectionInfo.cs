/*
 * Describes one plotter connection as a data contract: its display name, the name it was first set
 * up under, its channel, plotter type, device category and controller type. The static Build
 * methods are the entry points, and each decides how the original name, device category and
 * controller are filled in; the protected constructor only stores what it is given. Values are
 * changed by calling With, which returns a new instance, since no property has a setter. The
 * DataMember names, not the field names, define the serialized form.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Plotting.Connections;
namespace Quaneren.Plotting.Info
{
    [DataContract(Name = "Connection", Namespace = "http://quaneren.com/xml/plotting")]
    [Obfuscation(Exclude = true)]
    public class ConnectionInfo
    {
        /// <summary>
        /// Used when only a device category is known: the plotter type is derived from that
        /// category, the connection name is also stored as the original name, and the controller is
        /// always NotKinematix.
        /// </summary>
        public static ConnectionInfo BuildFromNonQuanerenPlotter(string connectionName, ChannelInfo channelInfo, DeviceCategory deviceCategory)
        {
            return new ConnectionInfo(connectionName, connectionName, channelInfo, QuanerenPlotterTypeSupport.DeviceCategoryToPlotterType(deviceCategory), deviceCategory, QuanerenController.NotKinematix);
        }

        /// <summary>
        /// The plotter type is given here and the device category is derived from it; the
        /// connection name is also stored as the original name.
        /// </summary>
        public static ConnectionInfo BuildFromQuanerenPlotter(string connectionName, ChannelInfo channelInfo, QuanerenPlotterType plotterType, QuanerenController controllerType)
        {
            return new ConnectionInfo(connectionName, connectionName, channelInfo, plotterType, QuanerenPlotterTypeSupport.PlotterTypeToDeviceCategory(plotterType), controllerType);
        }

        /// <summary>
        /// The serial number becomes the original name, so GetOriginalName returns it rather than
        /// the connection name, and the controller is always Kinematix.
        /// </summary>
        public static ConnectionInfo BuildFromManualKinematixPlotterSetup(string connectionName, string serialNumber, ChannelInfo channelInfo, QuanerenPlotterType plotterType)
        {
            return new ConnectionInfo(connectionName, serialNumber, channelInfo, plotterType, QuanerenPlotterTypeSupport.PlotterTypeToDeviceCategory(plotterType), QuanerenController.Kinematix);
        }

        /// <summary>
        /// The original name is left null, so GetOriginalName falls back to the current Name,
        /// including after a rename through With.
        /// </summary>
        public static ConnectionInfo BuildFromManualSetup(string connectionName, ChannelInfo channelInfo, QuanerenPlotterType plotterType, QuanerenController controllerType)
        {
            return new ConnectionInfo(connectionName, null, channelInfo, plotterType, QuanerenPlotterTypeSupport.PlotterTypeToDeviceCategory(plotterType), controllerType);
        }

        /// <summary>
        /// Produces a placeholder with an empty name, no channel, Unknown plotter type and device
        /// category, and a NotSet controller.
        /// </summary>
        public static ConnectionInfo BuildForExportOnly()
        {
            return new ConnectionInfo(String.Empty, null, null, QuanerenPlotterType.Unknown, DeviceCategory.Unknown, QuanerenController.NotSet);
        }

        /// <summary>
        /// Stores the values as given, so keeping plotter type and device category consistent is up
        /// to the caller. Data contract deserialization fills the fields without running this
        /// constructor.
        /// </summary>
        protected ConnectionInfo(string connectionName, string originalName, ChannelInfo channelInfo, QuanerenPlotterType plotterType, DeviceCategory deviceCategory, QuanerenController controllerType)
        {
            _name = connectionName;
            _originalName = originalName;
            _channelInfo = channelInfo;
            _plotterType = plotterType;
            _deviceCategory = deviceCategory;
            _controllerType = controllerType;
        }

        /// <summary>
        /// A null argument means "keep the current value", so this method cannot reset a field to
        /// null. The original name is always carried over unchanged.
        /// </summary>
        public ConnectionInfo With(
            string connectionName = null,
            ChannelInfo channelInfo = null,
            QuanerenPlotterType? plotterType = null,
            DeviceCategory? deviceCategory = null,
            QuanerenController? controllerType = null)
        {
            var channelName = connectionName ?? _name;
            var originalName = _originalName;

            var newChannel = channelInfo ?? _channelInfo;

            var newPlotterType = plotterType ?? _plotterType;
            // An explicit device category wins. Otherwise a new plotter type brings its own
            // category, so With(plotterType: T) yields PlotterTypeToDeviceCategory(T). The old
            // category is kept only when neither is given.
            var newDeviceCategory = deviceCategory ??
                                    (plotterType == null ? _deviceCategory : QuanerenPlotterTypeSupport.PlotterTypeToDeviceCategory(plotterType.Value));
            var newControllerType = controllerType ?? _controllerType;

            return new ConnectionInfo(channelName, originalName, newChannel, newPlotterType, newDeviceCategory, newControllerType);
        }

        [DataMember(Name = "OriginalName")]
        private string _originalName;

        [DataMember(Name = "Name")]
        private string _name;

        [DataMember(Name = "Channel")]
        private ChannelInfo _channelInfo;

        [DataMember(Name = "PlotterType")]
        private QuanerenPlotterType _plotterType;

        [DataMember(Name = "DeviceCategory")]
        private DeviceCategory _deviceCategory;

        [DataMember(Name = "ControllerType")]
        private QuanerenController _controllerType;
        
        public string Name
        {
            get { return _name; }
        }

        public ChannelInfo ChannelInfo
        {
            get { return _channelInfo; }
        }

        public QuanerenPlotterType PlotterType
        {
            get { return _plotterType; }
        }

        /// <summary>
        /// Computed from the plotter type on each read and not part of the serialized form;
        /// DeviceCategoryName below works the same way for the category.
        /// </summary>
        public string PlotterTypeName
        {
            get { return QuanerenPlotterTypeSupport.GetName(_plotterType); }
        }

        public DeviceCategory DeviceCategory
        {
            get { return _deviceCategory; }
        }

        public string DeviceCategoryName
        {
            get { return DeviceCategorySupport.GetName(_deviceCategory); }
        }

        public QuanerenController ControllerType
        {
            get { return _controllerType; }
        }

        /// <summary>
        /// An empty original name counts the same as null. For example, after BuildFromManualSetup
        /// or BuildForExportOnly this returns the current Name.
        /// </summary>
        public string GetOriginalName()
        {
            if (String.IsNullOrEmpty(_originalName))
            {
                return _name;
            }
            else
            {
                return _originalName;
            }
        }
    }
}
