using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Quaneren.Core.CallabexDiscovery
{
    public class CallabexNetworkSearchResults<T>
    {
        private readonly Func<CallabexUdpDevice, T> _deviceFunc;
        private readonly Func<T, CallabexUdpDevice> _lookupFunc;

        public CallabexNetworkSearchResults(Func<CallabexUdpDevice, T> deviceFunc, Func<T, CallabexUdpDevice> lookupFunc)
        {
            _deviceFunc = deviceFunc;
            _lookupFunc = lookupFunc;
        }

        public ObservableCollection<T> Devices { get; } = new ObservableCollection<T>();

        /// <summary>
        /// Each read rebuilds the device through the lookup function. Each write replaces the item
        /// at that index with a new one made from the device.
        /// </summary>
        public CallabexUdpDevice this[int index]
        {
            get => _lookupFunc(Devices[index]);
            set => Devices[index] = _deviceFunc(value);
        }

        public void Add(CallabexUdpDevice device)
        {
            Devices.Add(_deviceFunc(device));
        }

        public int IndexOf(CallabexUdpDevice device)
        {
            // Matching uses ==, so the reference equality of CallabexUdpDevice applies unless it
            // overloads it. With no match, FirstOrDefault gives null, and -1 is returned. A null
            // item in Devices also gives -1.
            var tempVar = Devices.FirstOrDefault(d => _lookupFunc(d) == device);
            return tempVar == null ? -1 : Devices.IndexOf(tempVar);
        }

        public void Clear()
        {
            Devices.Clear();
        }
    }
}
